/*
 * Shared base for detect modules. Initlize gives each module a folder and a capture service, and
 * subclasses override SerializeAvroDataToFileAync and Clear. It also supplies a default save that
 * does nothing, a save wrapper that logs and reports success, and a hotkey formatting helper.
 */
using System;
using System.Threading.Tasks;
using MelraZo.Common.Logging;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    abstract class BaseDetectModule : IDetectModule
    {
        private string id = Guid.NewGuid().ToString();

        public string Id => id;

        public string Directory { get; private set; }

        protected Ixtelin.DCS.DataCaptureService dcsService;

        public BaseDetectModule()
        {
            // Overwrites the GUID with the type name minus "DetectModule", e.g.
            // ApplicationLifecycleDetectModule gives Id "ApplicationLifecycle"; the service uses
            // it in folder names such as m_ApplicationLifecycle.
            id = this.GetType().Name.Replace("DetectModule", "");
        }

        /// <summary>
        /// Can be called more than once; the service calls it again with a new folder each upload
        /// cycle, replacing both values.
        /// </summary>
        public virtual void Initlize(Ixtelin.DCS.DataCaptureService service, string directory)
        {
            this.dcsService = service;
            this.Directory = directory;
        }

        public virtual Task SerializeAvroDataToFileAync()
        {
            return Task.FromResult((object)null);
        }

        /// <summary>
        /// Turns any exception from the save into a logged false result instead of letting it
        /// propagate to the caller.
        /// </summary>
        public virtual async Task<bool> TrySerializeAvroDataToFileAync()
        {
            try
            {
                await SerializeAvroDataToFileAync();
                LogService.Info($"SerializeAvroDataToFileAync Success {Directory} ");
                return true;
            } catch (Exception e)
            {
                LogService.Error($"SerializeAvroDataToFileAync Failed, directory:{Directory}\r\n{e} ");
                return false;
            }
        }

        public abstract void Clear();

        /// <summary>
        /// Turns a stored hotkey ("modifiers+virtual key" numbers, as HotkeyService writes it)
        /// into WPF names; e.g. "2+112" gives "Control+F1". A hotkey that does not read gives
        /// null, and a key with no modifier gives the key alone.
        /// </summary>
        protected string GetHotkeyString(string key)
        {
            var hotkey = Ixtelin.Common.Hotkey.HotkeyService.TransferToHotkey(key);
            if (hotkey.Item2 == System.Windows.Input.Key.None) return null;
            return hotkey.Item1 == System.Windows.Input.ModifierKeys.None ? hotkey.Item2.ToString() : $"{hotkey.Item1}+{hotkey.Item2}";
        }

    }
}
