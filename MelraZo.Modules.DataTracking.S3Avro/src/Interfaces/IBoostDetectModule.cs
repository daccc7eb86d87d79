/*
 * Tracking contract for game boosting and its settings. BeginBoost and Restore name a game by name
 * and entry id, each with its own trigger type, and RecordBoost carries two plain counts. The
 * boost settings are reported by an Init method and a Change method of identical signature: an
 * automatic flag, three hotkeys, a custom flag and three string lists.
 */
using System.Collections.Generic;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IBoostDetectModule : IDetectModule
    {
        void BeginBoost(string gameName, string gameEntryID, BoostTypes type);
        void RecordBoost(int suspendedProcessCount, int freedRAM);
        void Restore(string gameName, string gameEntryID, RestoreTypes type);

        void InitBoostSetting(bool AutomaticBoost,
            string BoostHotkey,
            string RestoreHotkey,
            string ExitGameDesktopHotkey,
            bool isCustom,
            IList<string> BoostProcesses,
            IList<string> BoostServices,
            IList<string> OtherSettings);

        void ChangeBoostSetting(bool AutomaticBoost,
            string BoostHotkey,
            string RestoreHotkey,
            string ExitGameDesktopHotkey,
            bool isCustom,
            IList<string> BoostProcesses,
            IList<string> BoostServices,
            IList<string> OtherSettings);
    }
}
