/*
 * Holds three image references, Full, Big and Small, as plain strings. None is required, so any
 * can be null, and nothing falls back from one to another.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class GameCover
    {
        private string _full;
        public string Full
        {
            get { return _full; }
            set { _full = value; }
        }

        private string _big;
        public string Big
        {
            get { return _big; }
            set { _big = value; }
        }

        private string _small;
        public string Small
        {
            get { return _small; }
            set { _small = value; }
        }
    }
}
