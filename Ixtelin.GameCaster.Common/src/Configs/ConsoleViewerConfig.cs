/*
 * Holds console viewer window, device and audio settings as plain auto-properties without change
 * notification, so assignments are not announced to listeners. AllConfig.CreateDefaultConfig sets
 * only SendAudioToStreamOnly and KeepAspectRatio, and the rest stay at their type defaults.
 * Equality is delegated to JsonHelper.PublicInstancePropertiesEqual.
 */
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class ConsoleViewerConfig
    {
        public bool SendAudioToStreamOnly { get; set; }
        public bool KeepAspectRatio { get; set; }
        public string DeviceDescription { get; set; }
        public string Device { get; set; }
        public string Input { get; set; }
        public double WindowWidth { get; set; }
        public double WindowHeight { get; set; }
        public int AudioType { get; set; }
        public int WindowState { get; set; }

        public string Theme { get; set; }


        /// <summary>
        /// The checks use the is-null pattern so they do not reenter this operator. Two nulls are
        /// equal, one null is unequal, and otherwise Equals decides.
        /// </summary>
        public static bool operator ==(ConsoleViewerConfig m1, ConsoleViewerConfig m2)
        {
            if (m1 is null && m2 is null)
            {
                return true;
            }
            else if ((m1 is null && m2 is not null) || (m1 is not null && m2 is null))
            {
                return false;
            }
            return m1.Equals(m2);
        }

        public static bool operator !=(ConsoleViewerConfig m1, ConsoleViewerConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ConsoleViewerConfig))
                return false;

            return JsonHelper.PublicInstancePropertiesEqual<ConsoleViewerConfig>(this, (ConsoleViewerConfig)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
