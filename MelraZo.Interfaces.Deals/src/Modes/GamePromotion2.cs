/*
 * Lighter promotion record with only an ID, a title and a description as plain settable values; it
 * carries no counts or times.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class GamePromotion2
    {
        private long _id;
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
