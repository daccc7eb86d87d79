/*
 * Gives T a lazily created shared instance. The first read of Instance builds it with
 * double-checked locking, so racing threads get one object. The setter can replace it, and later
 * reads return the new value.
 */
namespace Ixtelin.GameCaster.Common
{
    public class SingletonBase<T> where T : new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {

                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new T();
                        }
                    }
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }

        }

        private static readonly object locker = new object();
    }
}
