/*
 * Keeps a set of on/off initialization flags for data tracking and persists them as a small XML
 * file named DCSConfig.xml in the roaming storage folder. The first read of Instance builds the
 * object through LoadConfig, which starts from all-false defaults and overlays whatever valid
 * values the file holds; later reads return that same object. Setters change only the in-memory
 * values, so a change lasts across runs only after Save writes every flag back. Storage and parse
 * failures are logged rather than thrown, so callers always get a usable object.
 */
using Ixtelin.Common.Storage;
using MelraZo.Common.Logging;
using System;
using System.Xml.Linq;

namespace MelraZo.Modules.DataTracking.S3Avro
{
    public class DataTrackingConfig
    {
        /// <summary>
        /// Stays null until the first Instance read; after that it holds the object LoadConfig
        /// returned, which is never null.
        /// </summary>
        private static DataTrackingConfig _instance = null;
        public static DataTrackingConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = LoadConfig();
                }
                return _instance;
            }
        }

        #region 定义配置项
        /// <summary>
        /// Each of these constants is the XML element name used both by Save and by the matching
        /// branch in LoadConfig, so renaming one changes the file format and makes older files fall
        /// back to false for that flag.
        /// </summary>
        private const string ConfigFiledName_IsBasicDataInitialized = "IsBasicDataInitialized";
        /// <summary>
        /// Every flag field starts false, which is also the value kept when the file is missing,
        /// unreadable or lacks the element.
        /// </summary>
        private bool _isBasicDataInitialized = false;
        public bool IsBasicDataInitialized
        {
            get
            {
                return _isBasicDataInitialized;
            }
            set
            {
                _isBasicDataInitialized = value;
            }
        }

        private const string ConfigFieldName_IsGameInitialized = "IsGameInitialized";
        private bool _isGameInitialized = false;
        public bool IsGameInitialized
        {
            get
            {
                return _isGameInitialized;
            }
            set
            {
                _isGameInitialized = value;
            }
        }

        private const string ConfigFieldName_IsScreenshotSettingInitialized = "IsScreenshotSettingInitialized";
        private bool _isScreenshotSettingInitialized = false;
        public bool IsScreenshotSettingInitialized
        {
            get
            {
                return _isScreenshotSettingInitialized;
            }
            set
            {
                _isScreenshotSettingInitialized = value;
            }
        }

        private const string ConfigFieldName_IsVideoSettingInitialized = "IsVideoSettingInitialized";
        private bool _isVideoSettingInitialized = false;
        public bool IsVideoSettingInitialized
        {
            get
            {
                return _isVideoSettingInitialized;
            }
            set
            {
                _isVideoSettingInitialized = value;
            }
        }

        private const string ConfigFieldName_IsProfileInitialized = "IsProfileInitialized";
        private bool _isProfileInitialized = false;
        public bool IsProfileInitialized
        {
            get
            {
                return _isProfileInitialized;
            }
            set
            {
                _isProfileInitialized = value;
            }
        }

        private const string ConfigFieldName_IsBoostSettingInitialized = "IsBoostSettingInitialized";
        private bool _isBoostSettingInitialized = false;
        public bool IsBoostSettingInitialized
        {
            get
            {
                return _isBoostSettingInitialized;
            }
            set
            {
                _isBoostSettingInitialized = value;
            }
        }

        private const string ConfigFieldName_IsDealsInitialized = "IsDealsInitialized";
        private bool _isDealsInitialized = false;
        public bool IsDealsInitialized
        {
            get
            {
                return _isDealsInitialized;
            }
            set
            {
                _isDealsInitialized = value;
            }
        }
        #endregion

        #region 保存文件
        /// <summary>
        /// Same as Save(false); use the overload when the storage call should receive isFlush set
        /// to true.
        /// </summary>
        public void Save()
        {
            this.Save(false);
        }

        public void Save(bool isFlush)
        {
            // The whole document is rebuilt from the current field values each time, so the file
            // always holds all seven flags in this fixed order, whatever the previous file
            // contained.
            XDocument configDocument = new XDocument();

            XElement configRoot = new XElement("DCSConfig");
            configDocument.Add(configRoot);

            // bool.ToString gives "True" or "False", and bool.TryParse in LoadConfig accepts these
            // case-insensitively, so a saved file reads back to the same values.
            configRoot.Add(new XElement(ConfigFiledName_IsBasicDataInitialized, _isBasicDataInitialized.ToString()));
            configRoot.Add(new XElement(ConfigFieldName_IsGameInitialized, _isGameInitialized.ToString()));
            configRoot.Add(new XElement(ConfigFieldName_IsScreenshotSettingInitialized, _isScreenshotSettingInitialized.ToString()));
            configRoot.Add(new XElement(ConfigFieldName_IsVideoSettingInitialized, _isVideoSettingInitialized.ToString()));
            configRoot.Add(new XElement(ConfigFieldName_IsProfileInitialized, _isProfileInitialized.ToString()));
            configRoot.Add(new XElement(ConfigFieldName_IsBoostSettingInitialized, _isBoostSettingInitialized.ToString()));
            configRoot.Add(new XElement(ConfigFieldName_IsDealsInitialized, _isDealsInitialized.ToString()));

            try
            {
                // The file name must match the one in LoadConfig; isFlush is passed straight to
                // the storage service.
                StorageService.SaveFile(StorageFolders.Roaming, "DCSConfig.xml", configDocument.ToString(), isFlush);
            }
            catch (Exception e)
            {
                // A failed write is only logged: the caller gets no exception or result, and the
                // in-memory flags stay as set, so memory and file can differ until the next
                // successful Save.
                LogService.Error(string.Format("Save file failed.\r\n{0}", e));
                return;
            }
        }

        /// <summary>
        /// Returns a new object each call: defaults first, then each recognized element in the file
        /// overwrites its flag.
        /// </summary>
        private static DataTrackingConfig LoadConfig()
        {
            DataTrackingConfig config = new DataTrackingConfig();

            string content;
            try
            {
                content = StorageService.GetFile(StorageFolders.Roaming, "DCSConfig.xml");
            }
            catch (Exception e)
            {
                // If reading throws, the all-false defaults are returned and nothing is parsed.
                LogService.Error(string.Format("Get file failed.\r\n{0}", e));
                return config;
            }

            // A null or empty result skips parsing and yields the defaults without any log entry.
            if (!string.IsNullOrEmpty(content))
            {
                try
                {
                    // Malformed XML throws here and lands in the outer catch, leaving every flag
                    // at its default. The root element's name is not checked, so any root works as
                    // long as its children carry the expected names.
                    XDocument configDocument = XDocument.Parse(content);

                    // Children are matched by local name only, so a namespace does not matter;
                    // unknown elements are skipped silently, and if a name appears twice the last
                    // one read wins.
                    foreach (XElement configElement in configDocument.Root.Elements())
                    {
                        if (ConfigFiledName_IsBasicDataInitialized == configElement.Name.LocalName)
                        {
                            bool fieldValue;
                            // Example: <IsBasicDataInitialized>true</IsBasicDataInitialized> sets
                            // the flag to true, while a value such as yes fails TryParse, is
                            // logged with the field name and leaves the flag at false; the
                            // remaining elements are still processed.
                            if (bool.TryParse(configElement.Value, out fieldValue))
                            {
                                config.IsBasicDataInitialized = fieldValue;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field parse failed: Field={0}", ConfigFiledName_IsBasicDataInitialized));
                            }
                        }
                        else if (ConfigFieldName_IsGameInitialized == configElement.Name.LocalName)
                        {
                            // This and the following branches repeat the same parse-or-log pattern
                            // for one flag each; adding a flag needs a constant, field and
                            // property, a line in Save and a branch here.
                            bool fieldValue;
                            if (bool.TryParse(configElement.Value, out fieldValue))
                            {
                                config.IsGameInitialized = fieldValue;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field parse failed: Field={0}", ConfigFieldName_IsGameInitialized));
                            }
                        }
                        else if (ConfigFieldName_IsScreenshotSettingInitialized == configElement.Name.LocalName)
                        {
                            bool fieldValue;
                            if (bool.TryParse(configElement.Value, out fieldValue))
                            {
                                config.IsScreenshotSettingInitialized = fieldValue;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field parse failed: Field={0}", ConfigFieldName_IsScreenshotSettingInitialized));
                            }
                        }
                        else if (ConfigFieldName_IsVideoSettingInitialized == configElement.Name.LocalName)
                        {
                            bool fieldValue;
                            if (bool.TryParse(configElement.Value, out fieldValue))
                            {
                                config.IsVideoSettingInitialized = fieldValue;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field parse failed: Field={0}", ConfigFieldName_IsVideoSettingInitialized));
                            }
                        }
                        else if (ConfigFieldName_IsProfileInitialized == configElement.Name.LocalName)
                        {
                            bool fieldValue;
                            if (bool.TryParse(configElement.Value, out fieldValue))
                            {
                                config.IsProfileInitialized = fieldValue;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field parse failed: Field={0}", ConfigFieldName_IsProfileInitialized));
                            }
                        }
                        else if (ConfigFieldName_IsBoostSettingInitialized == configElement.Name.LocalName)
                        {
                            bool fieldValue;
                            if (bool.TryParse(configElement.Value, out fieldValue))
                            {
                                config.IsBoostSettingInitialized = fieldValue;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field parse failed: Field={0}", ConfigFieldName_IsBoostSettingInitialized));
                            }
                        }
                        else if (ConfigFieldName_IsDealsInitialized == configElement.Name.LocalName)
                        {
                            bool fieldValue;
                            if (bool.TryParse(configElement.Value, out fieldValue))
                            {
                                config.IsDealsInitialized = fieldValue;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field parse failed: Field={0}", ConfigFieldName_IsDealsInitialized));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Parse failures are logged only; the method still returns config, so a
                    // corrupt file behaves like an empty one apart from the log entry.
                    LogService.Error(string.Format("Parse content failed.\r\n{0}", e));
                }
            }

            return config;
        }
        #endregion
    }
}
