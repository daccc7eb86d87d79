/*
 * Action kinds for application lifecycle records: startup or quit.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum ApplicationLifecycleActionTypes
    {
        Startup,
        Quit
    }
}
