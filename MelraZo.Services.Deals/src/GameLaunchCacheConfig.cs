/*
 * Keeps a single in-memory list of GameLaunchItem records and persists it as GameLaunchCache.xml
 * in the Data storage folder. The first read of Instance loads and parses that file once, and
 * later reads return the same object. Callers change the list returned by Items and then call
 * Save, which rewrites the whole file from the current list. Storage and parse errors are logged
 * and swallowed, so loading yields an empty or partial list and saving may silently not persist.
 */
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Games.Models;
using Ixtelin.Common.Storage;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace MelraZo.Services.Deals
{
    /// <summary>
    /// 游戏启动加载缓存配置
    /// </summary>
    public class GameLaunchCacheConfig
    {
        /// <summary>
        /// Stays null until the first Instance access, then holds the loaded config for the life of
        /// the process.
        /// </summary>
        static GameLaunchCacheConfig _instance;

        /// <summary>
        /// Element names shared by Save and LoadConfig; renaming one changes the file format, and
        /// items in files already written would no longer read back into that field.
        /// </summary>
        public const string FieldName_RewardID = "RewardID";
        public const string FieldName_Item = "GameLaunchItem";
        public const string FieldName_GameName = "Name";
        public const string FieldName_Platform = "Platform";
        public const string FieldName_EntryID = "EntryID";
        public const string FieldName_SessionID = "SessionID";
        public const string FieldName_StartTime = "StartTime";
        public const string FieldName_ExpectClaimTime = "ExpectClaimTime";
        public const string FieldName_LastSendTime = "LastSendTime";
        public const string FieldName_MaybeEarnedZSilver = "MaybeEarnedZSilver";
        public const string FieldName_IsSendStartSuccessed = "IsSendStartSuccessed";
        public const string FieldName_isSendEndSuccessed = "IsSendEndSuccessed";

        /// <summary>
        /// The live list handed out by Items; Save writes exactly what is in it at call time.
        /// </summary>
        List<GameLaunchItem> _items = new List<GameLaunchItem>();


        /// <summary>
        /// Private, so instances come only from LoadConfig through Instance.
        /// </summary>
        GameLaunchCacheConfig()
        {

        }

        public static GameLaunchCacheConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Load failures never surface here: LoadConfig always returns a config,
                    // possibly with no items.
                    _instance = LoadConfig();
                }

                return _instance;
            }
        }



        /// <summary>
        /// Returns the list itself, not a copy; additions and removals by callers are what Save
        /// later writes.
        /// </summary>
        public List<GameLaunchItem> Items
        {
            get { return _items; }
        }

        public void Save()
        {
            // Passes isFlush as false to StorageService.SaveFile.
            Save(false);
        }

        /// <summary>
        /// Serializes every item into a new document on each call, replacing the previous file
        /// content rather than appending.
        /// </summary>
        public void Save(bool isFlush)
        {
            var doc = new XDocument();
            var cacheItem = new XElement("GameLaunchCache");

            foreach (var item in _items)
            {
                // Times use a pattern without fractions or time zone, so a StartTime with
                // milliseconds reloads with them dropped. Guids use the "D" form (hyphenated, no
                // braces), enums their name and bools "True"/"False", all of which the matching
                // TryParse calls in LoadConfig accept.
                var eItem = new XElement(
                    FieldName_Item,
                    new XElement(FieldName_RewardID, item.RewardID),
                    new XElement(FieldName_GameName, item.Name ?? string.Empty),
                    new XElement(FieldName_Platform, item.Platform.ToString()),
                    new XElement(FieldName_EntryID, item.EntryID.ToString("D")),
                    new XElement(FieldName_SessionID, item.SessionID.ToString("D")),
                    new XElement(FieldName_StartTime, item.StartTime.ToString("yyyy-MM-dd HH:mm:ss")),
                    new XElement(FieldName_ExpectClaimTime, item.ExpectClaimTime.ToString("yyyy-MM-dd HH:mm:ss")),
                    new XElement(FieldName_LastSendTime, item.LastSendTime.ToString("yyyy-MM-dd HH:mm:ss")),
                    new XElement(FieldName_MaybeEarnedZSilver, item.MaybeEarnedZSilver.ToString()),
                    new XElement(FieldName_IsSendStartSuccessed, item.IsSendStartSuccessed.ToString()),
                    new XElement(FieldName_isSendEndSuccessed, item.IsSendEndSuccessed.ToString()));

                cacheItem.Add(eItem);
            }

            doc.Add(cacheItem);

            try
            {
                // The isFlush flag is forwarded to the storage call unchanged.
                StorageService.SaveFile(StorageFolders.Data, "GameLaunchCache.xml", doc.ToString(), isFlush);
            }
            catch (Exception ex)
            {
                // The error is only logged; the caller is not told the save failed and the
                // in-memory list is unchanged.
                LogService.Error(string.Format("Save file failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// Builds the config from disk, returning an empty one when the file can't be read, is
        /// empty, or is not well-formed XML.
        /// </summary>
        static GameLaunchCacheConfig LoadConfig()
        {
            var config = new GameLaunchCacheConfig();
            string content;

            // 读取游戏启动缓存数据xml文件内容
            try
            {
                content = StorageService.GetFile(StorageFolders.Data, "GameLaunchCache.xml");
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Get file failed.\r\n{0}", ex));
                // A read error yields an empty item list instead of an exception.
                return config;
            }

            // A missing or empty file yields an empty list.
            if (string.IsNullOrEmpty(content))
            {
                return config;
            }


            try
            {   
                // 解析GameLaunchCache.xml中缓存数据
                var doc = XDocument.Parse(content);
                // The root element's name is not checked; only its direct children are read.
                var items = doc.Root.Elements();

                foreach (var r in items)
                {
                    // Children with any other name are skipped, so unrelated elements under the
                    // root do not create items.
                    if (r.Name.LocalName != FieldName_Item)
                    {
                        continue;
                    }

                    var item = new GameLaunchItem();
                    // The item is added before its fields are read, so an element with missing,
                    // unknown or unparsable children still yields an item, with default values in
                    // those fields.
                    config.Items.Add(item);

                    // Child elements are matched by name in any order; unknown names are ignored,
                    // and if a name repeats, the last parsable value wins.
                    foreach (var p in r.Elements())
                    {
                        if (p.Name.LocalName == FieldName_RewardID)
                        {
                            int rewardID;
                            // A value that is not a valid int leaves RewardID at its default
                            // instead of failing the whole load.
                            if (int.TryParse(p.Value, out rewardID))
                            {
                                item.RewardID = rewardID;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_GameName)
                        {
                            item.Name = p.Value ?? string.Empty;
                        }
                        else if (p.Name.LocalName == FieldName_Platform)
                        {
                            GamePlatforms platform;
                            // Enum.TryParse accepts the enum name written by Save, or a numeric
                            // string.
                            if (Enum.TryParse<GamePlatforms>(p.Value ?? string.Empty, out platform))
                            {
                                item.Platform = platform;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_EntryID)
                        {
                            Guid entryID;
                            if (Guid.TryParse(p.Value ?? string.Empty, out entryID))
                            {
                                item.EntryID = entryID;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_SessionID)
                        {
                            Guid sessionID;
                            if (Guid.TryParse(p.Value ?? string.Empty, out sessionID))
                            {
                                item.SessionID = sessionID;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_StartTime)
                        {
                            DateTime time;
                            if (DateTime.TryParse(p.Value ?? string.Empty, out time))
                            {
                                item.StartTime = time;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_ExpectClaimTime)
                        {
                            DateTime time;
                            if (DateTime.TryParse(p.Value ?? string.Empty, out time))
                            {
                                item.ExpectClaimTime = time;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_LastSendTime)
                        {
                            DateTime time;
                            if (DateTime.TryParse(p.Value ?? string.Empty, out time))
                            {
                                item.LastSendTime = time;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_MaybeEarnedZSilver)
                        {
                            bool isEarned;
                            if (bool.TryParse(p.Value ?? string.Empty, out isEarned))
                            {
                                item.MaybeEarnedZSilver = isEarned;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_IsSendStartSuccessed)
                        {
                            bool isSuccessed;
                            if (bool.TryParse(p.Value ?? string.Empty, out isSuccessed))
                            {
                                item.IsSendStartSuccessed = isSuccessed;
                            }
                        }
                        else if (p.Name.LocalName == FieldName_isSendEndSuccessed)
                        {
                            bool isSuccessed;
                            if (bool.TryParse(p.Value ?? string.Empty, out isSuccessed))
                            {
                                item.IsSendEndSuccessed = isSuccessed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only XDocument.Parse is expected to throw here, and that happens before any item
                // is added, so malformed XML gives an empty list.
                LogService.Error(string.Format("Parse content failed.\r\n{0}", ex));
            }

            return config;
        }
    }
}
