/*
 * Resolve kinds JsToCortex, FpsToCortex and ConsoleViewerToCortex, numbered 0 to 2.
 */
namespace Ixtelin.GameCaster.Models
{
    enum ResolveHandleType
    {
        JsToCortex,
        FpsToCortex,
        ConsoleViewerToCortex
    }
}
