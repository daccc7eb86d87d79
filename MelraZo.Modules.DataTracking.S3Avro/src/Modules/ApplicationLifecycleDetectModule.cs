/*
 * Records application start and quit events as ApplicationLifecycle records held in memory, and
 * writes them to an Avro file in the folder the owning service assigns. Startup, QuitViaMainUI and
 * QuitViaSystray each append one timestamped record. SerializeAvroDataToFileAync saves the list
 * and Clear empties it.
 */
using MelraZo.Modules.DataTracking.S3Avro.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class ApplicationLifecycleDetectModule : BaseDetectModule, IApplicationLifecycleDetectModule
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process: once any instance records a
        /// startup, later Startup calls on any instance add nothing.
        /// </summary>
        private static bool IsStarted = false;

        private const string AvroDataFileName = "ApplicationLifecycle.avro";

        private IList<ApplicationLifecycle> _datas = new List<ApplicationLifecycle>();

        public override Task SerializeAvroDataToFileAync()
        {
            // Nothing is written when no events were recorded, so no empty file appears in the
            // module folder.
            if (_datas.Count == 0) return Task.FromResult((object)null);
            string savePath = Path.Combine(this.Directory, AvroDataFileName);
            // Saves under the folder set by Initlize with the fixed file name, and tags the file
            // with the shared S3AvroService.Metas.
            return dcsService.SerializeAvroDataToFileAync(_datas, S3AvroService.Metas, savePath);
        }

        public override void Clear()
        {
            this._datas.Clear();
        }

        public void Startup(bool isProVersion)
        {
            if (IsStarted)
                return;
            var data = new ApplicationLifecycle
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = ApplicationLifecycleActionTypes.Startup,
                UIType = UITypes.Auto,
                IsProVersion = isProVersion
            };
            this._datas.Add(data);
            IsStarted = true;
        }

        public void QuitViaMainUI()
        {
            var data = new ApplicationLifecycle()
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = ApplicationLifecycleActionTypes.Quit,
                UIType = UITypes.MainUI
            };
            this._datas.Add(data);
        }

        public void QuitViaSystray()
        {
            var data = new ApplicationLifecycle()
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = ApplicationLifecycleActionTypes.Quit,
                UIType = UITypes.Systray
            };
            this._datas.Add(data);
        }
    }
}
