/*
 * Contract for objects that free their resources through a single Release call.
 */
namespace MelraZo.Common.Common
{
    public interface IRelease
    {
        void Release();
    }
}
