/*
 * Settable category record with an int ID, separate Name and Title strings, and an IsVisible flag
 * that starts false. A new instance is therefore not visible until the flag is set.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class GameCategory
    {
        private int _id;
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
    }
}
