/*
 * Navigation bar actions; the only one is a change of current page.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum NavigationBarActionTypes
    {
        CurrentPageChanged
    }
}
