/*
 * Records basic environment data when it is first set and again on each change. Both steps accept
 * either an app config object or the same facts as separate values: version, OS name and version,
 * MAC address and three startup or UI flags.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IBasicDataDetectModule : IDetectModule
    {
        void Init(Common.Common.AppConfig appConfig);
        void Init(string cortexVersion, string osName, string osVersion, string macAddress, bool startWithWindows, bool minmumToSystemTray, bool enableSound);

        void Change(Common.Common.AppConfig appConfig);
        void Change(string cortexVersion, string osName, string osVersion, string macAddress, bool startWithWindows, bool minmumToSystemTray, bool enableSound);
    }
}
