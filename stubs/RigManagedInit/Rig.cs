// Stands in for RigManagedInit.Rig, the managed entry of the maker's native RIG library, which loads
// and unloads the native DLLs the in-game layer depends on. Plain stand-in: there is no native
// library here, so there is nothing to load or unload.
namespace RigManagedInit
{
    public static class Rig
    {
        public static void Managed_IGL_LoadDependencies()
        {
        }

        public static void Managed_IGL_UnloadDependencies()
        {
        }
    }
}
