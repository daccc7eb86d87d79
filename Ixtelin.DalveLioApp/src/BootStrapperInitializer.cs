/*
 * Builds a new BootStrapper on each call and runs it with the given flags.
 */
namespace Ixtelin.DalveLioApp
{
    public static class BootStrapperInitializer
    {
        public static void Initialize(bool isUninstall, bool canShowDevice)
        {
            var bootStrapper = new BootStrapper();
            bootStrapper.RunWithUninstall(isUninstall, canShowDevice);
        }
    }
}
