/*
 * Persists the SDK's game-capture settings as one JSON file in the roaming storage folder, and
 * keeps the last loaded or merged AllConfig in a static field. LoadConfigAsync reads the file and
 * caches the result. SaveConfigAsync merges one named section into that cache and writes the whole
 * AllConfig back. Initialize must be called before GetDefaultLogo and GetDefaultBRB return
 * anything but null.
 */
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System;
using System.Linq;
using System.Reflection;
using MelraZo.Common.Logging;
using Ixtelin.Common.Storage;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Services.Gamecaster
{
    [Export(typeof(IConfigManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ConfigManagerForSDK : IConfigManager
    {
        /// <summary>
        /// Static, so every instance shares the same cached configuration; sections are updated in
        /// place on this object.
        /// </summary>
        private static AllConfig lastAllConfig;
        private const string folderName = "Gamecaster";
        private const string configName = "Config";

        public ConfigManagerForSDK()
        {
        }

        private string _defaultBRB;
        private string _defaultLogo;

        public void Initialize(string defaultLogo, string defaultBRB)
        {
            this._defaultBRB = defaultBRB;
            this._defaultLogo = defaultLogo;
        }

        /// <summary>
        /// Any exception from reading, parsing or setting the language is logged and turned into a
        /// null result.
        /// </summary>
        public async Task<AllConfig> LoadConfigAsync()
        {
            try
            {
                var json = await Task.Run(() => {
                    return StorageService.GetFile(StorageFolders.Roaming, folderName, configName);
                });
                var obj = await JsonHelper.JsonDeserializeAsync<AllConfig>(json);
                lastAllConfig = obj;
                // The stored language is replaced with the current UI language on every load, so
                // the next save writes that language.
                lastAllConfig.CommonConfig.LanguageType = GamecasterServiceModule.ConvertLanguageType(LanguageService.Resource.CurrentLanguageTag);
                return obj;
            }
            catch (Exception ex)
            {
                LogService.Warn($"LoadGamecasterConfigAsync ex:{ex}");
                return null;
            }
        }

        public async Task SaveConfigAsync(ConfigCarrier config)
        {
            try
            {
                if (config == null) return;
                // Loading first keeps a one-section merge from dropping the other sections stored
                // on disk; if loading still fails, defaults are used instead.
                if (lastAllConfig == null)
                {
                    await LoadConfigAsync();
                }
                if (lastAllConfig == null)
                {
                    lastAllConfig = AllConfig.CreateDefaultConfig();
                }
                string json = null;
                // ConfigTypeName picks which section is overwritten. An unknown name merges
                // nothing, but the cached config is still serialized and saved.
                switch (config.ConfigTypeName)
                {
                    case "AllConfig":
                        // For AllConfig every writable top-level property is replaced, which swaps
                        // whole section objects rather than their fields.
                        InputDataFromObj<AllConfig>(lastAllConfig, config.Config);
                        break;
                    case "CommonConfig":
                        InputDataFromObj<CommonConfig>(lastAllConfig.CommonConfig, config.Config);
                        break;
                    case "FPSConfig":
                        InputDataFromObj<FPSConfig>(lastAllConfig.FPSConfig, config.Config);
                        break;
                    case "ScreenshotConfig":
                        InputDataFromObj<ScreenshotConfig>(lastAllConfig.ScreenshotConfig, config.Config);
                        break;
                    case "ShortcutKeyConfig":
                        InputDataFromObj<ShortcutKeyConfig>(lastAllConfig.ShortcutKeyConfig, config.Config);
                        break;
                    case "StreamingConfig":
                        InputDataFromObj<StreamingConfig>(lastAllConfig.StreamingConfig, config.Config);
                        break;
                    case "VideoCaptureConfig":
                        InputDataFromObj<VideoCaptureConfig>(lastAllConfig.VideoCaptureConfig, config.Config);
                        break;
                    case "WebcamConfig":
                        InputDataFromObj<WebcamConfig>(lastAllConfig.WebcamConfig, config.Config);
                        break;
                    case "DeviceConfig":
                        InputDataFromObj<DeviceConfig>(lastAllConfig.DeviceConfig, config.Config);
                        break;
                    case "ConsoleViewerConfig":
                        InputDataFromObj<ConsoleViewerConfig>(lastAllConfig.ConsoleViewerConfig, config.Config);
                        break;
                    default:
                        break;
                }
                json = await JsonHelper.JsonSerializeAsync(lastAllConfig);
                await Task.Run(() =>
                {
                    StorageService.SaveFile(StorageFolders.Roaming, folderName, configName, json);
                });
            }
            catch (Exception ex)
            {
                LogService.Warn($"SaveGamecasterConfigAsync ex:{ex}");
            }
        }

        /// <summary>
        /// A JSON round trip turns the incoming object, whatever its runtime type, into a fresh T.
        /// Its values are then copied onto the cached section so that section's reference stays the
        /// same. A property absent from the incoming data is overwritten with whatever the new T
        /// holds for it.
        /// </summary>
        private void InputDataFromObj<T>(T source, object target)
        {
            var str = JsonHelper.JsonSerialize(target);
            var data = JsonHelper.JsonDeserialize<T>(str);
            InputData<T>(source, data);
        }

        private void InputData<T>(T source, T data)
        {
            var typeOfConfigs = typeof(T);
            // Only public instance properties with a setter are copied; read-only ones keep their
            // current values. The copy is shallow, so nested objects are shared with the new T.
            var pros = typeOfConfigs.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(m => m.CanWrite);
            foreach (var prop in pros)
            {
                var res = prop.GetValue(data);
                prop.SetValue(source, res);
            }
        }

        public Task<string> GetDefaultBRB()
        {
            return Task.FromResult(_defaultBRB);
        }

        public Task<string> GetDefaultLogo()
        {
            return Task.FromResult(_defaultLogo);
        }
    }
}
