/*
 * Base contract that every tracking module here extends. A module is set up with a capture service
 * and a directory. It writes its Avro data to file asynchronously, either directly or through a
 * Try variant that returns success as a bool, and it can be cleared.
 */
using System.Threading.Tasks;

using Ixtelin.DCS;

namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IDetectModule
    {
        void Initlize(DataCaptureService service, string directory);

        Task SerializeAvroDataToFileAync();

        Task<bool> TrySerializeAvroDataToFileAync();

        void Clear();

        string Id { get; }

        string Directory { get; }
    }
}
