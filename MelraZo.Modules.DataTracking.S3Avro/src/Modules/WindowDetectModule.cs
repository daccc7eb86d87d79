/*
 * Records how the main window was maximized, restored, hidden or shown, and through which part of
 * the UI, as timestamped Window records written to Window.avro. Each public method appends one
 * record with a fixed pair of action and UI source. Serialization skips an empty list, and Clear
 * empties it.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    /// <summary>
    ///     页面模块
    /// </summary>
    internal class WindowDetectModule : BaseDetectModule, IWindowDetectModule
    {
        private const string AvroDataFileName = "Window.avro";

        /// <summary>
        /// Filled by the seven event methods, read by serialization and emptied only by Clear.
        /// </summary>
        private IList<Window> _windows = new List<Window>();

        /// <summary>
        ///     序列化数据到本地磁盘
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            // No records means no write and a completed task, so callers await either case alike.
            if (this._windows.Count == 0)
            {
                return Task.FromResult<object>(null);
            }

            // The file name is fixed, so every serialization targets the same path in Directory.
            var path = Path.Combine(Directory, WindowDetectModule.AvroDataFileName);
            return this.dcsService.SerializeAvroDataToFileAync(this._windows, S3AvroService.Metas, path);
        }

        /// <summary> 清空数据列表 </summary>
        public override void Clear()
        {
            this._windows.Clear();
        }

        /// <summary>
        /// Maximum and Normal are only ever recorded with MainUI as the source.
        /// </summary>
        public void MaximumViaMainUI()
        {
            var model = new Window
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = WindowActionTypes.Maximum,
                UIType = UITypes.MainUI
            };
            this._windows.Add(model);
        }

        public void NormalSizeViaMainUI()
        {
            var model = new Window
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = WindowActionTypes.Normal,
                UIType = UITypes.MainUI
            };
            this._windows.Add(model);
        }

        /// <summary>
        /// Hide has two sources, MainUI here and Auto in HideViaAuto. Both use the Hide action, so
        /// only UIType tells them apart.
        /// </summary>
        public void HideViaMainUI()
        {
            var model = new Window
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = WindowActionTypes.Hide,
                UIType = UITypes.MainUI
            };
            this._windows.Add(model);
        }

        public void HideViaAuto()
        {
            var model = new Window
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = WindowActionTypes.Hide,
                UIType = UITypes.Auto
            };
            this._windows.Add(model);
        }

        /// <summary>
        /// Show has three sources, Systray, SystrayMiniWindow and Auto, each recorded by its own
        /// method.
        /// </summary>
        public void ShowViaSystray()
        {
            var model = new Window
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = WindowActionTypes.Show,
                UIType = UITypes.Systray
            };
            this._windows.Add(model);
        }

        public void ShowViaSystrayMinWindow()
        {
            var model = new Window
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = WindowActionTypes.Show,
                UIType = UITypes.SystrayMiniWindow
            };
            this._windows.Add(model);
        }

        /// <summary>
        /// Pairs Show with Auto, matching HideViaAuto on the hide side.
        /// </summary>
        public void ShowViaAuto()
        {
            var model = new Window
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ActionType = WindowActionTypes.Show,
                UIType = UITypes.Auto
            };
            this._windows.Add(model);
        }
    }
}
