using System;
using System.Threading.Tasks;
using MelraZo.Common.Logging;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    /// <summary>
    /// Common base for detect modules: holds the service and target directory assigned on each
    /// directory switch.
    /// </summary>
    abstract class BaseDetectModule : IDetectModule
    {
        private string id = Guid.NewGuid().ToString();

        public string Id => id;

        public string Directory { get; private set; }

        protected Ixtelin.DCS.DataCaptureService dcsService;

        public BaseDetectModule()
        {
            // The id is the type name without "DetectModule", e.g. GameDetectModule gives "Game";
            // it names the m_<id> folder, so renaming a module class moves its data.
            id = this.GetType().Name.Replace("DetectModule", "");
        }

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
        /// Swallows serialization errors and reports them as false, so one failing module does not
        /// stop the rest.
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
        /// Normalises "Modifier+Key" text through the WPF enums; e.g. "Control+F1" stays
        /// "Control+F1", and a part that does not parse is left out.
        /// </summary>
        protected string GetHotkeyString(string key)
        {
            Tuple<string, string> hotkey = GetHotkey(key);
            if (hotkey == null) return null;
            System.Windows.Input.ModifierKeys modifierKeys;
            System.Windows.Input.Key k;

            bool modifierKeysParseResult = Enum.TryParse(hotkey.Item1, out modifierKeys);
            bool keyParseResult = Enum.TryParse(hotkey.Item2, out k);
            return $"{(modifierKeysParseResult ? modifierKeys.ToString() : null)}{(modifierKeysParseResult ? "+" : null)}{(keyParseResult ? k.ToString() : null)}";
        }

        private Tuple<string, string> GetHotkey(string key)
        {
            // Empty input or a trailing "+" yields null; with no "+", the whole string is taken as
            // the key with no modifier.
            if (string.IsNullOrEmpty(key) || key.EndsWith("+")) return null;
            string[] keySplit = key.Split('+');
            if (keySplit.Length > 1)
                return new Tuple<string, string>(keySplit[0], keySplit[1]);
            return new Tuple<string, string>(null, keySplit[0]);
        }

    }
}
