// Stand-in for Ixtelin.Emily.Common.MachineID of the maker's Ixtelin.Emily.Common library: the facts
// that identify a machine, as Ixtelin.License.Commons reads them; no part makes one.
namespace Ixtelin.Emily.Common
{
    public class MachineID
    {
        public string MacAddress { get; }

        public string VolumeSerialNumber { get; }

        public string SystemOSId { get; }
    }
}
