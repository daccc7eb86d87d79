/*
 * The three places a deals game entry can be clicked.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum DealsGameClickTypes
    {
        DetailClicked, 
        ImageOrVideoClicked, 
        ComparePriceClicked
    }
}
