/*
 * Defrag action kinds: a defrag run or an added custom folder.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum DefragActionTypes
    {
        PerformDefrag, 
        AddedCustomFolder
    }
}
