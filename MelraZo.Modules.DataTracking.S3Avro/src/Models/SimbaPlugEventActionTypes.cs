/*
 * Device plug event actions: plugged in or plugged out.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum SimbaPlugEventActionTypes
    {
        PlugIn,
        PlugOut
    }
}
