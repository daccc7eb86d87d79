/*
 * Lazy singleton holding the user's language. It is read from and written to UserConfig2.xml in
 * StorageFolders.CortexFolder as a UserConfig root with one Language element. Load and save
 * failures are logged and swallowed, so a missing, unreadable or malformed file yields the default
 * language. A failed save leaves the in-memory value unchanged.
 */
using Ixtelin.Common.Storage;
using MelraZo.Common.Logging;
using System;
using System.Xml.Linq;

namespace MelraZo.Interfaces.Account
{
    public class UserConfig
    {
        #region 私有域
        /// <summary>
        /// LoadConfig creates this on the first Instance access, and the static field keeps it
        /// afterwards.
        /// </summary>
        private static UserConfig _instance;
        /// <summary>
        /// Starts as LanguageTags.system; LoadConfig replaces it only with a non-empty Language
        /// element.
        /// </summary>
        private string _language = MelraZo.Common.Common.LanguageTags.system;
        #endregion

        #region 各个参数名称，供xml解析使用
        /// <summary>
        /// The same name is written by Save and matched in LoadConfig's switch, so renaming it
        /// stops existing files from being read.
        /// </summary>
        public const string ConfigFieldName_Language = "Language";
        #endregion

        #region 方法属性

        /// <summary>
        /// 单例属性
        /// </summary>
        public static UserConfig Instance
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

        /// <summary>
        /// 语言
        /// </summary>
        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void Save()
        {
            Save(false);
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void Save(bool isFlush)
        {
            // Rebuilds the whole document from current fields each time, so any other elements in
            // an existing file are dropped on save.
            var doc = new XDocument();
            var docRoot = new XElement("UserConfig");
            doc.Add(docRoot);
            docRoot.Add(new XElement(ConfigFieldName_Language, _language));
            try
            {
                // Exceptions are logged and swallowed, so callers get no signal that the save
                // failed.
                StorageService.SaveFile(StorageFolders.CortexFolder, "UserConfig2.xml", doc.ToString(), isFlush);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Save file failed.\r\n{0}", ex));
            }

        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 载入配置文件
        /// </summary>
        /// <returns></returns>
        private static UserConfig LoadConfig()
        {
            #region 默认
            // Starts from the field initializer defaults; every return path hands back this
            // object.
            var result = new UserConfig
            {
            };
            #endregion

            string fileContent;
            try
            {
                // A read exception returns the defaults at once, and null or empty content skips
                // parsing and returns them as well.
                fileContent = StorageService.GetFile(StorageFolders.CortexFolder, "UserConfig2.xml");
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Get file failed.\r\n{0}", ex));
                return result;
            }

            if (!String.IsNullOrEmpty(fileContent))
            {
                try
                {
                    var doc = XDocument.Parse(fileContent);
                    var docRoot = doc.Root;

                    // The root's name is not checked and only its direct children are scanned. If
                    // several Language elements appear, the last non-empty one wins.
                    foreach (var field in docRoot.Elements())
                    {
                        switch (field.Name.LocalName)
                        {
                            case ConfigFieldName_Language: //语言
                                // An empty Language element is logged and ignored, keeping the
                                // earlier value.
                                if (!string.IsNullOrEmpty(field.Value))
                                {
                                    result.Language = field.Value;
                                }
                                else
                                {
                                    LogService.Error(string.Format("Field can not be empty: Field={0}", ConfigFieldName_Language));
                                }

                                break;
                            default:    //do nothing
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Malformed XML throws inside XDocument.Parse before any field is applied, so
                    // the defaults are returned.
                    LogService.Error(string.Format("Parse content failed.\r\n{0}", ex));
                }
            }
            return result;
        }
        #endregion
    }
}
