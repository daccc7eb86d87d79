/*
 * Debug output hook whose Print has an empty body, so every message passed to it is discarded.
 */
namespace RestrictionsChannel.Commons
{
    public static class DebugHelper
    {
        public static void Print(string msg)
        {
        }
    }
}
