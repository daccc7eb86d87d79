/*
 * Keeps the deals region setting in one lazily created instance that is stored as XML in
 * DealsConfig.xml in the Settings storage folder. The first read of Instance loads and parses the
 * file. Region changes stay in memory until Save writes the whole document back. Storage and parse
 * failures are logged and never thrown, so callers always get an object. The region falls back to
 * the default "US" when reading fails, the file text is empty, or the Region element is empty.
 */
using Ixtelin.Common.Storage;
using MelraZo.Common.Logging;
using System;
using System.Xml.Linq;

namespace MelraZo.Interfaces.Deals
{
    public class DealsConfig
    {
        /// <summary>
        /// Created on the first Instance get and reused after that; nothing here resets it.
        /// </summary>
        private static DealsConfig _instance;
        private string _region = "US";
        /// <summary>
        /// The same element name is used for writing and for matching on load, so renaming it means
        /// values in existing files are no longer read.
        /// </summary>
        public const string FieldName_Region = "Region";

        public static DealsConfig Instance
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

        public string Region
        {
            get { return _region; }
            set { _region = value; }
        }

        public void Save()
        {
            Save(false);
        }

        /// <summary>
        /// Builds the document from scratch each time, so any other elements in the stored file are
        /// dropped. isFlush goes straight to StorageService.SaveFile. A null region is written as
        /// an empty element, which LoadConfig then rejects, keeping the default.
        /// </summary>
        public void Save(bool isFlush)
        {
            XDocument doc = new XDocument();
            XElement rootEle = new XElement("DealsConfig");
            doc.Add(rootEle);
            XElement regionEle = new XElement(FieldName_Region, _region ?? string.Empty);
            rootEle.Add(regionEle);
            try
            {
                StorageService.SaveFile(StorageFolders.Settings, "DealsConfig.xml", doc.ToString(), isFlush);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Save file failed.\r\n{0}", ex));
            }
        }
        /// <summary>
        /// Starts from a default instance and overwrites only what it finds with non-empty text.
        /// Matching uses the local name, so a namespaced Region element still matches and unknown
        /// elements are ignored. If Region appears twice, the last non-empty one wins.
        /// </summary>
        private static DealsConfig LoadConfig()
        {
            DealsConfig dealsConfig = new DealsConfig();
            string xmlStr;
            try
            {
                xmlStr = StorageService.GetFile(StorageFolders.Settings, "DealsConfig.xml");
            }
            catch( Exception ex)
            {
                LogService.Error( string.Format("Get file failed.\r\n{0}", ex));
                return dealsConfig;
            }
            if (!string.IsNullOrEmpty(xmlStr))
            {
                try
                {
                    XDocument doc = XDocument.Parse(xmlStr);
                    foreach (XElement ele in doc.Root.Elements())
                    {
                        if (FieldName_Region == ele.Name.LocalName)
                        {
                            if (!string.IsNullOrEmpty(ele.Value))
                            {
                                dealsConfig._region = ele.Value;
                            }
                            else
                            {
                                LogService.Error(string.Format("Field can not be empty: Field={0}", FieldName_Region));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("Parse content failed.\r\n{0}", ex));
                }
            }
            return dealsConfig;
        }
    }
}
