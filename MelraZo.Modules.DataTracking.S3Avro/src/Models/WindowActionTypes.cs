/*
 * Window actions; the order and spelling match the WindowActionTypes symbols in Window's schema.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum WindowActionTypes
    {
        Maximum, 
        Minmum,
        Normal,
        Hide,
        Show
    }
}
