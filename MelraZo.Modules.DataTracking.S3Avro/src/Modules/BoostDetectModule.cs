/*
 * Collects three separate streams of boost activity: boost events, restore events and snapshots of
 * boost settings. Each stream is written to its own Avro file. A boost is recorded in two steps.
 * BeginBoost adds the record at once and remembers it in _boost, and RecordBoost later fills in
 * its counts on that same object, so the counts appear in the stored record.
 * SerializeAvroDataToFileAync writes the three lists one after another and skips any list that is
 * empty. Clear empties all three lists but leaves _boost as it is.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class BoostDetectModule : BaseDetectModule, IBoostDetectModule
    {
        #region Constants

        const string BoostAvroFileName = "Boost.avro";
        const string RestoreAvroFileName = "Restore.avro";
        const string BoostSettingAvroFileName = "BoostSetting.avro";

        #endregion // Constants

        #region Fields

        /// <summary>
        /// The three lists hold separate record types and go to three separate files. An empty list
        /// produces no write for its file.
        /// </summary>
        IList<Boost> _boosts = new List<Boost>();
        IList<Restore> _restores = new List<Restore>();
        IList<BoostSetting> _boostSettings = new List<BoostSetting>();

        /// <summary>
        /// The record of the boost in progress, which RecordBoost completes with its counts.
        /// </summary>
        Boost _boost;

        #endregion // Fields

        #region Methods

        /// <summary>
        /// The writes are awaited one at a time, in the order boost, restore, setting. If one write
        /// throws, the exception ends the method and the later files are not written.
        /// </summary>
        public override async Task SerializeAvroDataToFileAync()
        {
            if (_boosts.Count > 0)
            {
                string boostPath = System.IO.Path.Combine(Directory, BoostAvroFileName);
                await dcsService.SerializeAvroDataToFileAync(_boosts, S3AvroService.Metas, boostPath);
            }

            if (_restores.Count > 0)
            {
                string restorePath = System.IO.Path.Combine(Directory, RestoreAvroFileName);
                await dcsService.SerializeAvroDataToFileAync(_restores, S3AvroService.Metas, restorePath);
            }

            if (_boostSettings.Count > 0)
            {
                string boostSettingPath = System.IO.Path.Combine(Directory, BoostSettingAvroFileName);
                await dcsService.SerializeAvroDataToFileAync(_boostSettings, S3AvroService.Metas, boostSettingPath);
            }
        }

        public override void Clear()
        {
            _boosts.Clear();
            _restores.Clear();
            _boostSettings.Clear();
        }

        /// <summary>
        /// If BeginBoost is called twice before RecordBoost, the second call replaces _boost. The
        /// first record stays in _boosts with default counts. A write that runs between BeginBoost
        /// and RecordBoost stores the record with default counts as well.
        /// </summary>
        public void BeginBoost(string gameName, string gameEntryID, BoostTypes type)
        {
            // The counts stay at their defaults until RecordBoost reports this boost's result.
            var boost = new Boost();
            _boost = boost;

            boost.ActionType = type;
            boost.GameName = gameName ?? string.Empty;
            boost.GameEntryID = gameEntryID ?? string.Empty;
            boost.Timestamp = S3AvroFormater.GetUtcNow();

            _boosts.Add(boost);
        }

        /// <summary>
        /// The counts go into the record the last BeginBoost added, which the next write carries;
        /// clearing the field stops one boost from taking two sets of counts.
        /// </summary>
        public void RecordBoost(int suspendedProcessCount, int freedRAM)
        {
            Boost boost = _boost;
            _boost = null;
            // If there is no boost in progress, the counts are dropped. This covers a second
            // RecordBoost call for the same boost. It also covers a call before any BeginBoost.
            // Clear does not reset _boost, so after Clear the counts go into a record that is no
            // longer in the list.
            if (boost == null) return;
            boost.SuspendedProcessCount = suspendedProcessCount;
            boost.FreedRAM = freedRAM;
        }

        /// <summary>
        /// Restores are stand-alone events with no begin and end pairing, unlike boosts.
        /// </summary>
        public void Restore(string gameName, string gameEntryID, RestoreTypes type)
        {
            Restore restore = new Restore();
            restore.GameName = gameName ?? string.Empty;
            restore.GameEntryID = gameEntryID ?? string.Empty;
            restore.ActionType = type;
            restore.Timestamp = S3AvroFormater.GetUtcNow();

            _restores.Add(restore);
        }

        /// <summary>
        /// Each hotkey string is passed through GetHotkeyString before it is stored. The three
        /// lists are stored as given.
        /// </summary>
        public void InitBoostSetting(
            bool AutomaticBoost,
            string BoostHotkey,
            string RestoreHotkey,
            string ExitGameDesktopHotkey,
            bool isCustom,
            IList<string> BoostProcesses,
            IList<string> BoostServices,
            IList<string> OtherSettings)
        {
            BoostSetting boostSetting = new BoostSetting();
            boostSetting.ActionType = BoostSettingActionTypes.Init;
            boostSetting.AutomaticBoost = AutomaticBoost;
            boostSetting.BoostHotkey = GetHotkeyString(BoostHotkey);
            // Any non-custom setting is recorded as Recommend mode.
            boostSetting.BoostMode = isCustom ? BoostModes.Custom : BoostModes.Recommend;
            boostSetting.BoostProcesses = BoostProcesses;
            boostSetting.BoostServices = BoostServices;
            boostSetting.ExitGameDesktopHotkey = GetHotkeyString(ExitGameDesktopHotkey);
            boostSetting.OtherSettings = OtherSettings;
            boostSetting.RestoreHotkey = GetHotkeyString(RestoreHotkey);
            boostSetting.Timestamp = S3AvroFormater.GetUtcNow();

            _boostSettings.Add(boostSetting);
        }

        /// <summary>
        /// This builds the same record as InitBoostSetting but marks it Changed. Every call adds a
        /// new record, so a run of setting edits produces one record per edit.
        /// </summary>
        public void ChangeBoostSetting(
            bool AutomaticBoost,
            string BoostHotkey,
            string RestoreHotkey,
            string ExitGameDesktopHotkey,
            bool isCustom,
            IList<string> BoostProcesses,
            IList<string> BoostServices,
            IList<string> OtherSettings)
        {
            BoostSetting boostSetting = new BoostSetting();
            boostSetting.ActionType = BoostSettingActionTypes.Changed;
            boostSetting.AutomaticBoost = AutomaticBoost;
            boostSetting.BoostHotkey = GetHotkeyString(BoostHotkey);
            boostSetting.BoostMode = isCustom ? BoostModes.Custom : BoostModes.Recommend;
            boostSetting.BoostProcesses = BoostProcesses;
            boostSetting.BoostServices = BoostServices;
            boostSetting.ExitGameDesktopHotkey = GetHotkeyString(ExitGameDesktopHotkey);
            boostSetting.OtherSettings = OtherSettings;
            boostSetting.RestoreHotkey = GetHotkeyString(RestoreHotkey);
            boostSetting.Timestamp = S3AvroFormater.GetUtcNow();

            _boostSettings.Add(boostSetting);
        }

        #endregion // Methods
    }
}
