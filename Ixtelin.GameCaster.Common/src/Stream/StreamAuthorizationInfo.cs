/*
 * Base for per-platform credential records. InputData returns the argument itself when it is
 * already a T. Otherwise it builds a new T and lets that type's ImportData copy fields from the
 * argument.
 */
using System.Linq;

namespace Ixtelin.GameCaster.Common.Stream
{
    public abstract class StreamAuthorizationInfo
    {
        public abstract string AccoutName { get; set; }
        public abstract void ImportData(object obj);

        public static T InputData<T>(object from) where T : StreamAuthorizationInfo, new()
        {
            T result = null;
            if (from is T)
            {
                result = from as T;
            }
            else
            {
                result = new T();
                result.ImportData(from);
            }
            return result;
        }
    }
}
