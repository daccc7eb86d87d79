/*
 * Coordinates startup and shutdown of the modules resolved from a service locator, and handles the
 * module whose catalog name is "AccountServiceModule" separately from the others. Initialize must
 * run first, because every module lookup reads the catalog and locator it stores. Initialization
 * starts each module's InitializeEx concurrently and records the returned task. Release can then
 * wait, for up to ten seconds, for a module's initialization before calling its Release. One lock
 * guards the four state flags and the task dictionary.
 */
using System;
using System.Collections.Generic;
using MelraZo.Common.Logging;
using Microsoft.Practices.Prism.Modularity;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using MelraZo.Common.Modularity;

namespace MelraZo
{
    public class ModuleService
    {
        #region --Fileds--

        private IModuleManager _moduleManager;
        private IModuleCatalog _moduleCatalog;
        private IServiceLocator _serviceLocator;

        /// <summary>
        /// Created once by the static constructor; the private constructor keeps Default the only
        /// instance.
        /// </summary>
        private static ModuleService _default;

        private readonly object _lock = new object();
        private bool _isInitializing;
        private bool _isInitialized;
        private bool _isReleasing;
        private bool _isReleased;

        /// <summary>
        /// Filled by InitializeModuleAsync and read by ReleaseModuleAsync. If the same module is
        /// initialized twice, Add throws, and the catch in InitializeModuleAsync handles that
        /// exception.
        /// </summary>
        private Dictionary<IMelraZoModule, Task> _moduleInitializeTasks = new Dictionary<IMelraZoModule, Task>();

        #endregion

        static ModuleService()
        {
            _default = new ModuleService();
        }

        private ModuleService()
        {
        }

        #region --Public Properties--

        public static ModuleService Default
        {
            get
            {
                return _default;
            }
        }

        public bool IsInitializing
        {
            get
            {
                return _isInitializing;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        public bool IsReleasing
        {
            get
            {
                return _isReleasing;
            }
        }

        public bool IsReleased
        {
            get
            {
                return _isReleased;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Only stores the references and leaves every flag untouched, so a later call replaces
        /// them.
        /// </summary>
        public void Initialize(IModuleManager moduleManager, IModuleCatalog moduleCatalog, IServiceLocator serviceLocator)
        {
            lock (_lock)
            {
                _moduleManager = moduleManager;
                _moduleCatalog = moduleCatalog;
                _serviceLocator = serviceLocator;
            }
        }

        /// <summary>
        /// Passes isCatch false, so an initialization failure reaches the caller. It also throws if
        /// the catalog has no AccountServiceModule entry. No state flag is set.
        /// </summary>
        public async Task InitializeAccountServiceModuleAsync()
        {
            IMelraZoModule module = GetAccountServiceModule();
            if (module != null)
            {
                await InitializeModuleAsync(module, false);
            }
        }

        /// <summary>
        /// Runs synchronously under the lock for every module, the account module included. It
        /// checks the flags but never sets them. One module's failure is logged and the loop
        /// continues.
        /// </summary>
        public void InitializeModulesBeforeLogin()
        {
            LogService.Info("Start all modules initialize before login.");

            lock (_lock)
            {
                if (_isInitializing || _isInitialized)
                {
                    throw new Exception("Already initialize.");
                }

                foreach (IMelraZoModule module in GetModules(true))
                {
                    try
                    {
                        module.InitializeBeforeLogin();
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(string.Format("Call InitializeBeforeLogin failed: module={0}\r\n{1}", module.GetType().Name, ex));
                    }
                }
            }
        }

        public async Task InitializeModulesAsync()
        {
            LogService.Info("Start initilize modules.");

            List<Task> tasks = new List<Task>();

            lock (_lock)
            {
                if (_isInitializing || _isInitialized)
                {
                    throw new Exception("Already initialize.");
                }
                // Set inside the lock before any task starts, so a concurrent second call sees it
                // and throws.
                _isInitializing = true;

                // Initialize modules will not wait. we want execute the same time.
                foreach (IMelraZoModule module in GetModules(true))
                {
                    // Each call runs synchronously up to its first await, which includes its own
                    // lock on _lock. Monitor locks are re-entrant on the same thread, so this
                    // nested lock does not deadlock.
                    Task task = InitializeModuleAsync(module, true);
                    tasks.Add(task);
                }
            }

            // With isCatch true, module failures are logged inside InitializeModuleAsync and not
            // rethrown, so WhenAll waits for every module.
            await Task.WhenAll(tasks);
            
            LogService.Info("Initilize modules completed.");

            lock (_lock)
            {
                _isInitializing = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Calls PreRelease(false) on every module without any lock or flag check. An exception
        /// stops the loop and reaches the caller.
        /// </summary>
        public void PreReleaseModules()
        {
            foreach (var mudule in GetModules(true))
            {
                mudule.PreRelease(false);
            }
        }

        /// <summary>
        /// 释放所有模块资源
        /// </summary>
        public async Task ReleaseModulesAsync()
        {
            LogService.Info("Start release modules.");

            List<Task> releaseModuleTasks = new List<Task>();

            lock (_lock)
            {
                // A release requested while initialization is still running goes ahead;
                // ReleaseModuleAsync waits on each recorded initialization task.
                if (!_isInitialized && !_isInitializing)
                {
                    LogService.Info("Application not start initialize, return directly.");
                    return;
                }

                if (_isReleasing || _isReleased)
                {
                    LogService.Info("Application has released, return directly.");
                    return;
                }
                _isReleasing = true;

                // GetModules(false) leaves out the account module, which is released below only
                // after all the others finish.
                foreach (IMelraZoModule module in GetModules(false))
                {
                    Task releaseTask = ReleaseModuleAsync(module);
                    releaseModuleTasks.Add(releaseTask);
                }
            }
            await Task.WhenAll(releaseModuleTasks);

            LogService.Info("Start release AccountService.");

            IMelraZoModule accountServiceModule = GetAccountServiceModule();
            if (accountServiceModule != null)
            {
                await ReleaseModuleAsync(accountServiceModule);
            }

            LogService.Info("Release modules completed.");

            lock (_lock)
            {
                _isReleasing = false;
                _isReleased = true;
            }
        }

        /// <summary>
        /// Loads every catalog entry by name except AccountServiceModule.
        /// </summary>
        public void LoadModules()
        {
            foreach (ModuleInfo module in _moduleCatalog.Modules)
            {
                if (module.ModuleName != "AccountServiceModule")
                {
                    _moduleManager.LoadModule(module.ModuleName);
                }
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// 必须捕获异常，确保模块每个实例的初始化。
        /// 如果模块告诉我们要捕获，那就捕获。
        /// </summary>
        private async Task InitializeModuleAsync(IMelraZoModule module, bool isCatch)
        {
            string moduleName = module.GetType().Name;

            LogService.Info(string.Format("Initialize module: {0}", moduleName));
            
            try
            {
                // If InitializeEx throws before returning a task, nothing is recorded, and a later
                // release skips the wait.
                Task task = module.InitializeEx();

                lock (_lock)
                {
                    _moduleInitializeTasks.Add(module, task);
                }

                await task;
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Initialize module failed, module={0}.\r\n{1}", moduleName, ex));

                if (!isCatch)
                {
                    throw ex;
                }
            }

            // Logged even after a caught failure.
            LogService.Info(string.Format("Initialize completed module: {0}", moduleName));
        }

        private async Task ReleaseModuleAsync(IMelraZoModule module)
        {
            string moduleName = module.GetType().Name;

            LogService.Info(string.Format("Release module: {0}", moduleName));

            // Stays null for a module that never started initializing, so its release proceeds at
            // once.
            Task initTask = null;

            lock (_lock)
            {
                if (_moduleInitializeTasks.ContainsKey(module))
                {
                    initTask = _moduleInitializeTasks[module];
                }
            }

            // Check module already initialize.
            if (initTask != null)
            {
                LogService.Info(string.Format("Wait module initialize complete: {0}", moduleName));
                
                try
                {
                    // Task.Run moves the blocking wait to a pool thread. Wait(10000) gives up
                    // after 10 seconds and returns false without throwing, so a slow
                    // initialization is followed by release anyway. A faulted task makes Wait
                    // throw, which skips Release for that module.
                    await Task.Run(() =>
                    {
                        return initTask.Wait(10000);
                    });
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("Initialize failed no need release, module={0}.\r\n{1}", moduleName, ex));
                    return;
                }
            }

            // Initialize completed or not initialize, we can released directly.
            LogService.Info(string.Format("Start release module: {0}", moduleName));

            try
            {
                // Has the same 10-second cap. A timeout is not reported, and the completion
                // message is still logged.
                Task releaseTask = module.Release();

                await Task.Run(() =>
                {
                    return releaseTask.Wait(10000);
                });
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Release failed, module={0}.\r\n{1}", moduleName, ex));
            }

            LogService.Info(string.Format("Release completed module: {0}", moduleName));
        }

        /// <summary>
        /// Asks the locator for all IModule instances on every call and drops those that are not
        /// IMelraZoModule. The account module is matched by exact runtime type and kept only when
        /// the flag is true.
        /// </summary>
        private List<IMelraZoModule> GetModules(bool isContainsAccountServiceModule)
        {
            Type accountServiceModuleType = GetAccountServiceModuleType();

            List<IMelraZoModule> modules = new List<IMelraZoModule>();

            foreach (IModule module in _serviceLocator.GetAllInstances<IModule>())
            {
                if (module is IMelraZoModule)
                {
                    if (module.GetType() == accountServiceModuleType)
                    {
                        if (isContainsAccountServiceModule)
                        {
                            modules.Add(module as IMelraZoModule);
                        }

                        continue;
                    }

                    modules.Add(module as IMelraZoModule);
                }
            }
            return modules;
        }

        /// <summary>
        /// Returns the first module of the catalog's account type, or null if none is resolved.
        /// </summary>
        private IMelraZoModule GetAccountServiceModule()
        {
            Type accountServiceModuleType = GetAccountServiceModuleType();
            foreach (IMelraZoModule module in GetModules(true))
            {
                if (module.GetType() == accountServiceModuleType)
                {
                    return module;
                }
            }

            return null;
        }

        private Type GetAccountServiceModuleType()
        {
            foreach (ModuleInfo moduleInfo in _moduleCatalog.Modules)
            {
                if (moduleInfo.ModuleName == "AccountServiceModule")
                {
                    // Type.GetType(string) returns null when the name cannot be resolved. No
                    // module type then equals it, so the account module would be treated like any
                    // other.
                    return Type.GetType(moduleInfo.ModuleType);
                }
            }

            // Reached when the catalog lists no AccountServiceModule. Every caller of GetModules
            // or GetAccountServiceModule then fails.
            throw new Exception("Can not find AccountServiceModule");
        }

        #endregion
    }
}
