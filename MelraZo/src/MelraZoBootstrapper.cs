using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using CefSharp;
using Microsoft.Practices.Prism.MefExtensions;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Toolkit.Images;
using MelraZo.Views;
using Ixtelin.Theme;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using Ixtelin.Language;
using Ixtelin.Common.Logging;
using Ixtelin.Common.Storage;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;

namespace MelraZo
{
  public class MelraZoBootstrapper : MefBootstrapper
  {
    public bool IsForceSoftwareRendering
    {
      get
      {
        return (RenderCapability.Tier >> 16) < 2;
      }
    }

    protected override Microsoft.Practices.Prism.Logging.ILoggerFacade CreateLogger()
    {
      MelraZoLogger logger = new MelraZoLogger();
      LogService.Initialize(logger);
      StorageService.SetLogger(logger);
      this.FixDllMissing();
      return (Microsoft.Practices.Prism.Logging.ILoggerFacade)logger;
    }

    protected override IModuleCatalog CreateModuleCatalog()
    {
      return (IModuleCatalog)new ConfigurationModuleCatalog();
    }

    protected override void ConfigureAggregateCatalog()
    {
      base.ConfigureAggregateCatalog();
      this.AggregateCatalog.Catalogs.Add((ComposablePartCatalog)new AssemblyCatalog(Assembly.GetEntryAssembly()));
      this.AggregateCatalog.Catalogs.Add((ComposablePartCatalog)new AssemblyCatalog(AppDomainHelper.GetAssembly("MelraZo.Common")));
    }

    protected override void ConfigureContainer()
    {
      base.ConfigureContainer();
      IServiceLocator service = this.Container.GetExportedValue<IServiceLocator>();
      IocService.Initialize(service);
      AppService.Initialize(System.Windows.Application.Current, service, new Func<Task>(((MelraZoBootstrapper) this).ReleaseModules), new Func<ThemeNames>(((MelraZoBootstrapper) this).GetTheme));
      AppService.IsStartedWithWindows = (System.Windows.Application.Current as App).IsStartedWithWindow;
    }

    protected override DependencyObject CreateShell()
    {
      LogService.Info("Initialize event service", nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 107);
      EventService.Initialize(this.Container.GetExportedValue<IEventAggregator>());
      LogService.Info("Initialize langauge service", nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 112);
      try
      {
        LanguageService.Initialize("/Languages", LanguageLocateModes.File);
        if (((IEnumerable<string>) new string[10]
        {
          "de",
          "en",
          "es",
          "fr",
          "ja",
          "ko",
          "pt",
          "ru",
          "zh-cht",
          "zh-cn"
        }).Any<string>((Func<string, bool>) (lang => !LanguageService.IsSupported(lang))))
          throw new Exception("Get local language file failed.");
      }
      catch (Exception ex)
      {
        LogService.Error(string.Format("Initialize LanguageService with local file failed. Reinitialize with embedded langauges.\r\n{0}", ex), nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 126);
        LanguageService.Initialize("/MelraZo.Toolkit;component/Languages", LanguageLocateModes.Embedded);
      }
      string systemLangauge = LanguageTags.system;
      LogService.Info(string.Format("Set language to system default:{0}", systemLangauge), nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 131);
      if (LanguageService.IsSupported(systemLangauge))
      {
        LanguageService.SetLanguageTag(systemLangauge);
      }
      else
      {
        LogService.Info(string.Format("System language {0} not support, set to {1}.", systemLangauge, "en"), nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 138);
        LanguageService.SetLanguageTag("en");
      }
      if (this.IsForceSoftwareRendering)
      {
        LogService.Info("Need ForceSoftwareRendering, set ProcessRenderMode to SoftwareOnly.", nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 145);
        RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
      }
      else
        LogService.Info("No need ForceSoftwareRendering.", nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 150);
      LogService.Info("Create shell.", nameof (CreateShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 154);
      return this.Container.GetExportedValue<Shell>();
    }

    protected override async void InitializeShell()
    {
      LogService.Info("Load modules", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 162);
      base.InitializeModules();
      LogService.Info("Initialize ModuleService", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 166);
      IModuleManager exportedValue = this.Container.GetExportedValue<IModuleManager>();
      IServiceLocator service = this.Container.GetExportedValue<IServiceLocator>();
      ModuleService.Default.Initialize(exportedValue, this.ModuleCatalog, service);
      LogService.Info("Call modules InitializeBeforeLogin", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 173);
      ModuleService.Default.InitializeModulesBeforeLogin();
      LogService.Info("Login with Natasha", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 176);
      IAccountService accountService = this.Container.GetExportedValue<IAccountService>();
      User user = (User) null;
      if (accountService.GetServiceMode() == AccountServiceModes.Outside)
      {
        try
        {
          await accountService.LoginAsync((string) null, (string) null, true);
        }
        catch (Exception ex)
        {
          LogService.Error(string.Format("Login failed, shutdown.\r\n{0}", ex), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 188);
          System.Windows.MessageBox.Show("Cortex start failed, please try again.", "MelraZo", MessageBoxButton.OK, MessageBoxImage.Hand);
          AppService.Shutdown();
          return;
        }
        user = accountService.GetCurrentUser();
      }
      if (user == null)
      {
        LogService.Error("Login failed, User is null", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 201);
        throw new ApplicationException("Login failed, User is null");
      }
      LogService.Info("Login success.", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 207);
      AppService.IsAccountServiceInitialized = true;
      EventService.GetEvent<UserLanguageChangedEvent>().Subscribe(new Action<string>(((MelraZoBootstrapper) this).OnUserLanguageChanged), ThreadOption.UIThread);

      LogService.Info("Set StorageService user account", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 215);
      StorageService.SetUserAccount(user.Account);
      AppConfig appConfig = AppConfig.Instance;
      UserConfig userConfig = UserConfig.Instance;
      string serviceLanguageTag = userConfig.Language;
      LogService.Info(string.Format("Get language from AppConfig:{0}", serviceLanguageTag), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 225);
      try
      {
        serviceLanguageTag = accountService.GetServiceLanguage();
        LogService.Info(string.Format("Get language from AccountService:{0}", serviceLanguageTag), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 229);
      }
      catch (Exception ex)
      {
        LogService.Error(string.Format("GetServiceLanguage failed.\r\n{0}", ex), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 233);
      }
      string currentLanguageTag = LanguageService.Resource.CurrentLanguageTag;
      if (!string.Equals(serviceLanguageTag, currentLanguageTag, StringComparison.InvariantCultureIgnoreCase))
      {
        LogService.Info(string.Format("Default language is:{0}, pre set language to:{1}", currentLanguageTag, serviceLanguageTag), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 239);
        if (LanguageService.IsSupported(serviceLanguageTag))
        {
          LanguageService.SetLanguageTag(serviceLanguageTag);
          userConfig.Language = LanguageService.Resource.CurrentLanguageTag;
          userConfig.Save();
          LogService.Info(string.Format("Set language success:{0}", serviceLanguageTag), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 245);
        }
        else
          LogService.Warn(string.Format("Language service not support:{0}", serviceLanguageTag), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 249);
      }
      else
        LogService.Info(string.Format("The language from settings is as same as default:{0}", currentLanguageTag), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 254);
      LogService.Info("Start initialize theme.", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 258);
      App app = System.Windows.Application.Current as App;
      ThemeNames currentTheme = app.GetTheme();
      ThemeNames preSetTheme = appConfig.Theme;
      LogService.Info(string.Format("Get config theme:{0}", preSetTheme), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 262);
      ThemeNames centerTheme = ThemeNames.Dark;
      try
      {
        centerTheme = accountService.GetUITheme();
        preSetTheme = centerTheme;
        LogService.Info(string.Format("Get theme from IxtelinCenter:{0}", centerTheme), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 268);
      }
      catch (Exception ex)
      {
        LogService.Warn(string.Format("Get IxtelinCenter theme failed.\r\n{0}", ex), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 272);
      }
      if (appConfig.ForceDarkTheme)
      {
        preSetTheme = ThemeNames.Dark;
        appConfig.ForceDarkTheme = false;
        appConfig.Save(true);
        LogService.Info("Need force theme to Dark.", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 282);
      }
      if (preSetTheme != centerTheme)
      {
        accountService.SetUIThemeAsync(preSetTheme);
        LogService.Info(string.Format("Set IxtelinCenter theme to {0}", preSetTheme), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 290);
      }
      if (preSetTheme == currentTheme)
      {
        LogService.Info(string.Format("PreSetTheme theme({0}) as same as current theme, no need change.", preSetTheme), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 296);
      }
      else
      {
        LogService.Info(string.Format("Set theme from {0} to PreSetTheme theme({1})", currentTheme, preSetTheme), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 300);
        app.SetTheme(preSetTheme);
      }
      if (preSetTheme != appConfig.Theme)
      {
        appConfig.Theme = preSetTheme;
        appConfig.Save();
      }
      EventService.GetEvent<IxtelinCenterUIThemeChangedEvent>().Subscribe(new Action<ThemeNames>(((MelraZoBootstrapper) this).OnIxtelinCenterThemeChanged), ThreadOption.UIThread);

      LogService.Info("Clear cache.", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 313);
      this.ClearCache();
      LogService.Info("Initialize cef", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 315);
      this.InitializeCef();
      LogService.Info("Add CortexIconProvider to Icon", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 319);
      Icon.RegisterIconProvider((IIconProvider) new CortexIconProvider());
      ThemeResourceManager.TryToLoadNotStableResource();
      Window shell = this.Shell as Window;
      System.Windows.Size shellSize = appConfig.ShellSize;
      WindowState shellState = appConfig.ShellState;
      System.Windows.Size minimumShellSize = new System.Windows.Size(1024.0, 640.0);
      System.Windows.Size largeShellSize = new System.Windows.Size(1366.0, 728.0);
      int screenWidth = (int) SystemParameters.PrimaryScreenWidth;
      int screenHeight = (int) SystemParameters.PrimaryScreenHeight;
      LogService.Info(string.Format("Set shell state:{0}", shellState), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 332);
      shell.WindowState = shellState;
      if (shellSize.Width >= minimumShellSize.Width && shellSize.Height >= minimumShellSize.Height && (shellSize.Width <= screenWidth && shellSize.Height <= screenHeight))
      {
        LogService.Info(string.Format("Set shell size to previous:{0}", shellSize), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 338);
        shell.Width = shellSize.Width;
        shell.Height = shellSize.Height;
      }
      else
      {
        LogService.Info(string.Format("Previous size={0} not valid: screen={1}", shellSize, new System.Windows.Size(screenWidth, screenHeight)), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 344);
        if (screenWidth < 1920.0)
        {
          LogService.Info(string.Format("Screen with={0}, set shell size to:{1}", screenWidth, minimumShellSize), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 348);
          shell.Width = minimumShellSize.Width;
          shell.Height = minimumShellSize.Height;
          appConfig.ShellSize = minimumShellSize;
        }
        else
        {
          LogService.Info(string.Format("Screen with={0}, set shell size to:{1}", screenWidth, largeShellSize), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 355);
          shell.Width = largeShellSize.Width;
          shell.Height = largeShellSize.Height;
          appConfig.ShellSize = largeShellSize;
        }
        appConfig.Save();
      }
      bool isStartedWithWindow = (System.Windows.Application.Current as App).IsStartedWithWindow;
      bool isStartedFromSystray = (System.Windows.Application.Current as App).IsStartedFromSystray;
      LogService.Info(string.Format("Show shell: IsAutoHide={0}, IsStartedWithWindow={1}", appConfig.IsAutoHide, isStartedWithWindow), nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 367);
      System.Windows.Application.Current.MainWindow = shell;
      shell.WindowStartupLocation = WindowStartupLocation.CenterScreen;
      if (appConfig.IsAutoHide & isStartedWithWindow)
      {
        shell.ShowInTaskbar = false;
        shell.WindowState = WindowState.Minimized;
        shell.Show();
        shell.Hide();
        shell.ShowInTaskbar = true;
      }
      else
      {
        if (isStartedFromSystray)
          ShellData.SetOpenTrigger((DependencyObject) shell, ShellOpenTriggers.Systray);
        shell.Show();
        shell.Activate();
      }
      LogService.Info("Initialize shell regions", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 392);
      IRegionManager regionManager = this.Container.GetExportedValue<IRegionManager>();
      regionManager.Regions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Regions_CollectionChanged);
      RegionManager.SetRegionManager(((this.Shell as Window).Tag as DependencyObject), regionManager);
      LogService.Info("Initialize NavigationService", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 398);
      NavigationService.Initialize(regionManager, regionManager.Regions["Main"], regionManager.Regions["FirstNavigationBar"], regionManager.Regions["SecondNavigationBar"], regionManager.Regions["FirstToolbar"], regionManager.Regions["SecondToolbar"]);
      LogService.Info("Load modules in ModuleManager", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 409);
      ModuleService.Default.LoadModules();
      if (accountService.GetServiceMode() == AccountServiceModes.Inside)
      {
        EventService.GetEvent<UserLoggedInEvent>().Subscribe(new Action<User>(((MelraZoBootstrapper) this).OnUserFirstLoggedIn));
      }
      else
      {
        LogService.Info("Initialize modules", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 421);
        this.InitializeModulesInner();
        EventService.GetEvent<UserLogoutStartedEvent>().Subscribe(new Action<object>(((MelraZoBootstrapper) this).OnUserLogoutStarted), ThreadOption.UIThread);

        EventService.GetEvent<UserLoggedOutEvent>().Subscribe(new Action<User>(((MelraZoBootstrapper) this).OnUserLoggedOut), ThreadOption.UIThread);

        EventService.GetEvent<UserLoggedInEvent>().Subscribe(new Action<User>(((MelraZoBootstrapper) this).OnUserLoggedIn), ThreadOption.UIThread);

        EventService.GetEvent<AppShutdownStartedEvent>().Subscribe(new Action<object>(((MelraZoBootstrapper) this).OnAppShutdownStarted), ThreadOption.UIThread);

        NavigationService.SetFirstNavigationBar(typeof (FirstNavigationBarView).FullName);
        NavigationService.SetSecondNavigationBar(typeof (SecondNavigationBarView).FullName);
        NavigationService.SetFirstToolbar(typeof (FirstToolbarView).FullName);
        NavigationService.SetSecondToolbar(typeof (SecondToolbarView).FullName);
        LogService.Info("Show default page", nameof (InitializeShell), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 435);
        NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames");
      }
    }

    private async void OnIxtelinCenterThemeChanged(ThemeNames theme)
    {
      App app = (App) System.Windows.Application.Current;
      AppConfig appConfig = AppConfig.Instance;
      ThemeNames currentTheme = app.GetTheme();
      if (currentTheme == theme)
      {
        LogService.Info(string.Format("IxtelinCenter theme changed to {0}, as same as current theme, no need changed.", theme), nameof (OnIxtelinCenterThemeChanged), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 447);
      }
      else
      {
        LogService.Info(string.Format("Set theme from {0} to IxtelinCenter theme({1})", currentTheme, theme), nameof (OnIxtelinCenterThemeChanged), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 451);
        app.SetTheme(theme);
        appConfig.Theme = theme;
        appConfig.Save();
        await Task.Delay(500);
        System.Windows.Application.Current.MainWindow.UpdateLayout();
      }
    }

    private void OnUserLanguageChanged(string languageTag)
    {
      if (string.Equals(LanguageService.Resource.CurrentLanguageTag, languageTag, StringComparison.InvariantCultureIgnoreCase) || !LanguageService.IsSupported(languageTag))
        return;
      LogService.Info(string.Format("Change language: lang={0}", languageTag), nameof (OnUserLanguageChanged), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 467);
      LanguageService.SetLanguageTag(languageTag);
    }

    private void Regions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action != NotifyCollectionChangedAction.Remove)
        return;
      foreach (IRegion oldItem in e.OldItems)
      {
        foreach (object activeView in oldItem.ActiveViews.ToArray<object>())
          oldItem.Deactivate(activeView);
        foreach (object view in oldItem.Views.ToArray<object>())
          oldItem.Remove(view);
      }
    }

    protected override void InitializeModules()
    {
    }

    private Task ReleaseModules()
    {
      ModuleService.Default.PreReleaseModules();
      return ModuleService.Default.ReleaseModulesAsync();
    }

    private void OnUserFirstLoggedIn(User user)
    {
      EventService.GetEvent<UserLoggedOutEvent>().Subscribe(new Action<User>(((MelraZoBootstrapper) this).OnUserLogoutStarted), ThreadOption.UIThread);
      EventService.GetEvent<UserLoggedOutEvent>().Subscribe(new Action<User>(((MelraZoBootstrapper) this).OnUserLoggedOut), ThreadOption.UIThread);
      EventService.GetEvent<UserLoggedInEvent>().Unsubscribe(new Action<User>(((MelraZoBootstrapper) this).OnUserFirstLoggedIn));
      EventService.GetEvent<UserLoggedInEvent>().Subscribe(new Action<User>(((MelraZoBootstrapper) this).OnUserLoggedIn), ThreadOption.UIThread);
      NavigationService.SetFirstNavigationBar(typeof (FirstNavigationBarView).FullName);
      NavigationService.SetSecondNavigationBar(typeof (SecondNavigationBarView).FullName);
      NavigationService.SetFirstToolbar(typeof (FirstToolbarView).FullName);
      NavigationService.SetSecondToolbar(typeof (SecondToolbarView).FullName);
      NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames");
      this.InitializeModulesInner();
    }

    private async void InitializeModulesInner()
    {
      try
      {
        await ModuleService.Default.InitializeModulesAsync();
      }
      catch (Exception ex)
      {
        LogService.Error(string.Format("Initialize modules failed, shutdown application.\r\n{0}", ex), nameof (InitializeModulesInner), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 533);
        AppService.Shutdown();
      }
    }

    private void OnUserLoggedIn(User user)
    {
    }

    private void OnUserLogoutStarted(object e)
    {
      this.ShutdownApp();
    }

    private void OnUserLoggedOut(User user)
    {
      this.ShutdownApp();
    }

    private void ShutdownApp()
    {
      AppService.IsShutdownFromSystray = true;
      AppService.Shutdown();
    }

    private void OnAppShutdownStarted(object e)
    {
      (this.Shell as Shell).OnAppShutdownStarted(e);
    }

    private void ClearCache()
    {
      try
      {
        string path = "Cache";
        if (!Directory.Exists(path))
          return;
        Directory.Delete(path, true);
      }
      catch (Exception ex)
      {
        LogService.Error(ex.ToString(), nameof (ClearCache), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 582);
      }
    }

    private ThemeNames GetTheme()
    {
      return (System.Windows.Application.Current as App).GetTheme();
    }

    private void InitializeCef()
    {
      string cefCache = CommonPaths.CefCache;
      try
      {
        if (!Directory.Exists(cefCache))
          Directory.CreateDirectory(cefCache);
      }
      catch (Exception ex)
      {
        ((IIxtelinLogger) this.Logger).Error(string.Format("Create CefCache failed.\r\n{0}", ex), nameof (InitializeCef), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 604);
      }
      CefSettings settings = new CefSettings();
#if DEBUG
      settings.RemoteDebuggingPort = 8088;
#endif
      settings.CachePath = cefCache;
      settings.MultiThreadedMessageLoop = true;
      settings.WindowlessRenderingEnabled = true;
      settings.BrowserSubprocessPath = "CefSharp.BrowserSubprocess.exe";
      settings.SetOffScreenRenderingBestPerformanceArgs();
      settings.UserAgent = string.Format("MelraZo PC/{0} ({1}; {2}; {3})", Assembly.GetEntryAssembly().GetName().Version, Environment.OSVersion.Platform.ToString(), Environment.OSVersion.Version.ToString(), Environment.OSVersion.VersionString);
      if (!Cef.Initialize(settings, true, true))
        throw new Exception("Unable to Initialize Cef");
    }

    private void FixDllMissing()
    {
      LogService.Info("Check and fix dll missing.", nameof (FixDllMissing), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 649);
      string directoryName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
      string dllPath = Path.Combine(directoryName, "d3dcompiler_47.dll");
      string appletDllPath = Path.Combine(directoryName, "RzFpsApplet", "d3dcompiler_47.dll");
      if (File.Exists(dllPath))
      {
        LogService.Info(string.Format("{0} exist.", dllPath), nameof (FixDllMissing), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 656);
      }
      else
      {
        LogService.Info(string.Format("{0} not exist.", dllPath), nameof (FixDllMissing), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 659);
        if (!File.Exists(appletDllPath))
        {
          LogService.Info(string.Format("{0} not exist.", appletDllPath), nameof (FixDllMissing), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 660);
        }
        else
        {
          File.Copy(appletDllPath, dllPath);
          LogService.Info(string.Format("Copy {0} to {1}", appletDllPath, dllPath), nameof (FixDllMissing), "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\MelraZo\\MelraZoBootstrapper.cs", 664);
        }
      }
    }
  }
}
