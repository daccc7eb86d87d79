/*
 * Captures one hardware and OS snapshot each time PerformDiagnose runs, and writes all queued
 * snapshots to a single Avro file. The snapshot combines PCInfoHelper queries, the runtime's
 * processor count and the WPF SystemParameters screen sizes. Byte counts are converted to
 * megabytes or gigabytes before they are stored. Any null text from PCInfoHelper becomes an empty
 * string. The queue stays after a write and is emptied by Clear.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class DiagnoseDetectModule : BaseDetectModule, IDiagnoseDetectModule
    {
        #region Constants

        const string DiagnoseAvroFileName = "Diagnose.avro";

        #endregion // Constants

        #region Fields

        IList<Diagnose> _diagnose = new List<Diagnose>();

        #endregion // Fields

        #region Overrides

        public override Task SerializeAvroDataToFileAync()
        {
            // If nothing is queued, an already completed task is returned and dcsService is not
            // called.
            if (_diagnose.Count <= 0)
            {
                return Task.FromResult(default(bool));
            }

            string avroPath = System.IO.Path.Combine(Directory, DiagnoseAvroFileName);
            return dcsService.SerializeAvroDataToFileAync(_diagnose, S3AvroService.Metas, avroPath);
        }

        public override void Clear()
        {
            _diagnose.Clear();
        }

        #endregion // Overrides

        #region Methods

        public void PerformDiagnose()
        {
            string osName = PCInfoHelper.GetOsName();
            string osVersion = PCInfoHelper.GetOsVersion();
            // The value is cast to long before dividing, so both divisions are whole-number
            // divisions and any partial megabyte is dropped. For example, 8,589,934,592 bytes
            // becomes 8192.
            long systemRAMMB = (long)PCInfoHelper.GetMemorySize() / 1024 / 1024;
            string cpuName = PCInfoHelper.GetCPUInfo();
            // This takes the processor count the runtime reports.
            int physicalCPUCount = Environment.ProcessorCount;
            string graphicCardName = PCInfoHelper.GetGPUInfo();
            int graphicCardCount = PCInfoHelper.GetGPUCount();
            // Dividing by 1024.0 makes the result a double, so fractions are kept. For example,
            // 500,107,862,016 bytes comes to about 465.76.
            double totalHardDriveSpaceGB = PCInfoHelper.GetTotalSpace() / 1024.0 / 1024.0 / 1024.0;
            double freeHardDriveSpaceGB = PCInfoHelper.GetFreeSpace() / 1024.0 / 1024.0 / 1024.0;

            Diagnose diagnose = new Diagnose
            {
                DiagnoseTimestamp = S3AvroFormater.GetUtcNow(),
                OperationSystemName = osName ?? string.Empty,
                OperationSystemVersion = osVersion ?? string.Empty,
                SystemRAM = systemRAMMB,
                CPUName = cpuName ?? string.Empty,
                PhysicalCPUCount = physicalCPUCount,
                GraphicCardName = graphicCardName ?? string.Empty,
                GraphicCardCount = graphicCardCount,
                PrimaryDisplayResolutionWidth = (long)SystemParameters.PrimaryScreenWidth,
                PrimaryDisplayResolutionHeight = (long)SystemParameters.PrimaryScreenHeight,
                MultiMonitorDesktopResolutionWidth = (long)SystemParameters.VirtualScreenWidth,    // multiple monitor
                MultiMonitorDesktopResolutionHeight = (long)SystemParameters.VirtualScreenHeight,  // multiple monitor
                FreeHardDriveSpace = freeHardDriveSpaceGB,
                TotalHardDriveSpace = totalHardDriveSpaceGB
            };

            // Each call adds a new snapshot, so running the diagnosis twice before a write stores
            // two records.
            _diagnose.Add(diagnose);
        }

        #endregion // Methods
    }
}
