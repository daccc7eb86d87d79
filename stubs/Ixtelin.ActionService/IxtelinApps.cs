// Stand-in for the maker's Ixtelin.ActionService library: the applications the centre host knows.
namespace Ixtelin.ActionService
{
    public enum IxtelinApps
    {
        ClientApp,
        ClientOnly,
        Cortex,
    }
}
