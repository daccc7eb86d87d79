/*
 * Wraps an update client in a shared exported service so the rest of the application can check
 * for, show and read product updates. InitializeAsync builds and registers the client on a worker
 * thread, marks the service ready and publishes an initialized event. It then starts a background
 * lookup that either publishes an update-available event or asks the client for a fresh check.
 * Every public query calls CheckInitialized first, so InitializeAsync must finish before
 * CheckUpdate, ShowUpdate or GetUpdateInfo are used. Client failures are rethrown as
 * AccountSDKException, but the not-initialized error is thrown before each try block and stays a
 * plain Exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Threading.Tasks;
using Ixtelin.Updater;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using System.IO;
using Ixtelin.Common.Storage;
using MelraZo.Common.Logging;

namespace MelraZo.Services.Account
{
    [Export(typeof(IIxtelinUpdateService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class IxtelinUpdateService : IIxtelinUpdateService
    {
        /// <summary>
        /// Created in InitializeAsync and used by every later call; it stays null until
        /// initialization runs.
        /// </summary>
        private UpdateClient _updateClient;
        private bool _isInitialized;
        /// <summary>
        /// True only while InitializeAsync is running; the finally block clears it whether
        /// registration succeeds or throws.
        /// </summary>
        private bool _isInitializing;
        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        public bool IsInitializing
        {
            get
            {
                return _isInitializing;
            }
        }

        public async Task InitializeAsync()
        {
            try
            {
                _isInitializing = true;
                // Creation, subscription and registration run on a thread-pool thread so the
                // caller is not blocked. The handler is attached before RegisterForUpdates so it
                // is in place whenever the client reports updates.
                await Task.Run(() =>
                {
                    _updateClient = new UpdateClient();
                    _updateClient.UpdatesAvailable += _updateClient_UpdatesAvailable;
                    // GetUpdateInfo matches update items against this same literal, so the two
                    // must change together.
                    string productName = "GameBooster2";
                    // The installed version comes from the entry assembly, which is also what the
                    // UpdatesAvailable handler compares offered versions against.
                    Version productVersion = Assembly.GetEntryAssembly().GetName().Version;
                    string s = StorageService.GetFolderPath(StorageFolders.Common);
                    string strIconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppIcon.ico");
                    _updateClient.RegisterForUpdates(new ProductDetails(productName)
                    {
                        CurrentVersion = productVersion,
                        StorageLocation = s,
                        IconPath = strIconPath
                    });
                    _updateClient.AddModule(productName, productName, productVersion, null);
                });

                // Set only after the worker finishes without throwing, so a failed registration
                // leaves the service uninitialized.
                _isInitialized = true;
                EventService.GetEvent<IxtelinUpdateServiceInitializedEvent>().Publish(null);
                // Not awaited: CallCheckUpdate is async void and catches its own errors, so
                // InitializeAsync returns without waiting for the lookup. It must come after
                // _isInitialized is set, or GetUpdateInfo would throw.
                CallCheckUpdate();
            }
            catch (Exception ex)
            {
                throw new AccountSDKException(ex);
            }
            finally
            {
                _isInitializing = false;
            }
        }

        public async Task CheckUpdate()
        {
            CheckInitialized();
            try
            {
                await Task.Run(() => { _updateClient.CheckForUpdates(); });
            }
            catch (Exception ex)
            {
                throw new AccountSDKException(ex);
            }
        }

        public async Task ShowUpdate()
        {
            CheckInitialized();
            try
            {
                await Task.Run(() => { _updateClient.ShowUpdates(); });
            }
            catch (Exception ex)
            {
                throw new AccountSDKException(ex);
            }
        }

        public async Task<UpdateInfo> GetUpdateInfo()
        {
            CheckInitialized();
            List<UpdateItem> updateItems = null;

            try
            {
                updateItems = await Task.Run<List<UpdateItem>>(() => { return _updateClient.GetUpdates(); });
            }
            catch (Exception ex)
            {
                throw new AccountSDKException(ex);
            }

            // A null or empty list means there is nothing to offer, and the method returns null
            // instead of an UpdateInfo.
            if (updateItems == null || updateItems.Count == 0)
            {
                return null;
            }
            UpdateInfo updateInfo = null;
            // Prefers the item named like the product, compared case-insensitively. For items
            // named Helper and the product in any casing, the product item wins. For Helper and
            // Tools alone, the fallback below takes Helper.
            foreach(var item in updateItems)
            {
                if(string.Equals(item.Name,"GameBooster2",StringComparison.OrdinalIgnoreCase))
                {
                    updateInfo = UpdateItemToUpdateInfo(item);
                    break;
                }
            }
            if (updateInfo == null)
                updateInfo = UpdateItemToUpdateInfo(updateItems[0]);

            return updateInfo;
        }

        private void CheckInitialized()
        {
            if (!_isInitialized)
            {
                throw new Exception("Not initialized.");
            }
        }

        /// <summary>
        /// Runs after initialization. An update the client already knows about is published
        /// straight away without a version comparison. Otherwise a fresh check is requested, and
        /// its results arrive through _updateClient_UpdatesAvailable. Errors from either step are
        /// caught and logged because nothing awaits this method.
        /// </summary>
        private async void CallCheckUpdate()
        {
            UpdateInfo updateInfo = null;
            try
            {
                updateInfo = await GetUpdateInfo();
            }
            catch(Exception ex)
            {
                LogService.Error($"GetUpdateInfo failed.\r\n{ex}");
            }
            if (updateInfo != null)
            {
                LogService.Info($"Publish IxtelinUpdateAvailableEvent:{updateInfo}");
                EventService.GetEvent<IxtelinUpdateAvailableEvent>().Publish(updateInfo);
            }
            else
            {
                try
                {
                    await CheckUpdate();
                }
                catch(Exception ex)
                {
                    LogService.Error($"Check update failed.\r\n{ex}");
                }
            }
        }

        private void _updateClient_UpdatesAvailable(object sender, UpdatesAvailableEventArgs e)
        {
            if (e.Updates == null || e.Updates.Count == 0)
            {
                LogService.Warn("Update items is null or empty.");
                return;
            }
            // Only the first reported item is examined; any later items are ignored.
            var item = e.Updates[0];
            Version productVersion = Assembly.GetEntryAssembly().GetName().Version;
            if (item == null || item.NewVersion == null || item.NewVersion <= productVersion)
            {
                LogService.Warn($"New version not valid:{item?.NewVersion}");
                return;
            }
            var updateInfo = UpdateItemToUpdateInfo(item);
            LogService.Info($"Publish IxtelinUpdateAvailableEvent:{updateInfo}");
            EventService.GetEvent<IxtelinUpdateAvailableEvent>().Publish(updateInfo);
        }

        /// <summary>
        /// Version is the offered version, NewVersion, the one the handler above checks against
        /// the installed version.
        /// </summary>
        private UpdateInfo UpdateItemToUpdateInfo(UpdateItem item)
        {
            UpdateInfo info = new UpdateInfo()
            {
                Name = item.Name,
                Version = item.NewVersion,
                Size = item.Size,
                Description = item.Description,
            };
            return info;
        }
    }
}
