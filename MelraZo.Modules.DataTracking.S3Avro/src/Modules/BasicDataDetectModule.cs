/*
 * Keeps a queue of snapshots of the running application and machine, and writes that queue as one
 * Avro file on request. Each Init or Change call builds a new BasicData record and adds it to the
 * queue; the record holds a UTC timestamp, the entry assembly version, OS name and version, the
 * machine's network hardware address and three startup or sound flags. SerializeAvroDataToFileAync
 * gives the whole queue to dcsService with S3AvroService.Metas and a path under Directory. The
 * queue is kept after a write and is emptied only when Clear is called.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class BasicDataDetectModule : BaseDetectModule, IBasicDataDetectModule
    {
        #region Constants

        const string BasicDataAvroFileName = "BasicData.avro";

        #endregion // Constants

        #region Fields

        /// <summary>
        /// Grows by one record for every Init or Change call, and duplicates are kept. Writing the
        /// file does not shrink it; only Clear does.
        /// </summary>
        IList<BasicData> _basicDatas = new List<BasicData>();

        #endregion // Fields

        #region Methods

        public override Task SerializeAvroDataToFileAync()
        {
            // With nothing queued this returns a task that has already completed, and dcsService
            // is not called, so no path is built.
            if (_basicDatas.Count <= 0)
            {
                return Task.FromResult(default(bool));
            }

            string avroPath = System.IO.Path.Combine(Directory, BasicDataAvroFileName);
            return dcsService.SerializeAvroDataToFileAync(_basicDatas, S3AvroService.Metas, avroPath);
        }

        public override void Clear()
        {
            _basicDatas.Clear();
        }

        public void Init(AppConfig appConfig)
        {
            // The version comes from the entry assembly, not from this library's own assembly, so
            // it reports whatever executable hosts the module.
            string cortexVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            string osName = PCInfoHelper.GetOsName();
            string osVersion = PCInfoHelper.GetOsVersion();
            string macAddress = PCInfoHelper.GetMacAddress();

            // The AppConfig overloads always pass false for enableSound, so records made this way
            // never show sound as enabled.
            Init(
                cortexVersion,
                osName,
                osVersion,
                macAddress,
                appConfig.IsAutoStart,
                appConfig.IsAutoHide,
                false);
        }

        /// <summary>
        /// Any null string is stored as an empty string. This overload and the matching Change
        /// overload are the same except for the ActionType they set.
        /// </summary>
        public void Init(
            string cortexVersion,
            string osName,
            string osVersion,
            string macAddress,
            bool startWithWindows,
            bool minmumToSystemTray,
            bool enableSound)
        {
            BasicData basicData = new BasicData();
            basicData.Timestamp = S3AvroFormater.GetUtcNow();
            basicData.CortexVersion = cortexVersion ?? string.Empty;
            basicData.OperationSystemName = osName ?? string.Empty;
            basicData.OperationSystemVersion = osVersion ?? string.Empty;
            basicData.MacAddress = macAddress ?? string.Empty;
            basicData.StartWithWindows = startWithWindows;
            basicData.MinmumToSystemTrayWhenStartWithWindows = minmumToSystemTray;
            basicData.EnableSound = enableSound;
            basicData.ActionType = BasicDataActionTypes.Init;

            _basicDatas.Add(basicData);
        }

        public void Change(AppConfig appConfig)
        {
            string cortexVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            string osName = PCInfoHelper.GetOsName();
            string osVersion = PCInfoHelper.GetOsVersion();
            string macAddress = PCInfoHelper.GetMacAddress();

            Change(
                cortexVersion,
                osName,
                osVersion,
                macAddress,
                appConfig.IsAutoStart,
                appConfig.IsAutoHide,
                false);
        }

        /// <summary>
        /// Each call adds a new Changed record rather than replacing an earlier one. Three calls
        /// therefore leave three records in the next write, alongside any Init records.
        /// </summary>
        public void Change(
            string cortexVersion,
            string osName,
            string osVersion,
            string macAddress,
            bool startWithWindows,
            bool minmumToSystemTray,
            bool enableSound)
        {
            BasicData basicData = new BasicData();
            basicData.Timestamp = S3AvroFormater.GetUtcNow();
            basicData.CortexVersion = cortexVersion ?? string.Empty;
            basicData.OperationSystemName = osName ?? string.Empty;
            basicData.OperationSystemVersion = osVersion ?? string.Empty;
            basicData.MacAddress = macAddress ?? string.Empty;
            basicData.StartWithWindows = startWithWindows;
            basicData.MinmumToSystemTrayWhenStartWithWindows = minmumToSystemTray;
            basicData.EnableSound = enableSound;
            basicData.ActionType = BasicDataActionTypes.Changed;

            _basicDatas.Add(basicData);
        }

        #endregion // Methods
    }
}
