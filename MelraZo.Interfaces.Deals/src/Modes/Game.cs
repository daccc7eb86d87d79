/*
 * Game record holding identity, cover images, type flags, a genre list, developer and publisher,
 * per-user flags, a URL, all known deals and one chosen best deal. The Genres and Deals lists are
 * created with the object and have no setters, so they are never null and are filled in place.
 */
using System.Collections.Generic;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class Game
    {
        private long _id;
        public long ID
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

        private GameCover _cover;
        public GameCover Cover
        {
            get { return _cover; }
            set { _cover = value; }
        }

        /// <summary>
        /// IsDLC, IsBundle and IsHumbleBundle are independent booleans; nothing stops more than one
        /// from being true.
        /// </summary>
        private bool _isDLC;
        public bool IsDLC
        {
            get { return _isDLC; }
            set { _isDLC = value; }
        }

        private bool _isBundle;
        public bool IsBundle
        {
            get { return _isBundle; }
            set { _isBundle = value; }
        }

        private bool _isHumbleBundle;
        public bool IsHumbleBundle
        {
            get { return _isHumbleBundle; }
            set { _isHumbleBundle = value; }
        }

        private List<GameGenres> _genres = new List<GameGenres>();
        public List<GameGenres> Genres
        {
            get { return _genres; }
        }

        private string _developer;
        public string Developer
        {
            get { return _developer; }
            set { _developer = value; }
        }

        private string _publisher;
        public string Publisher
        {
            get { return _publisher; }
            set { _publisher = value; }
        }

        private bool _isUserInterested;
        public bool IsUserInterested
        {
            get { return _isUserInterested; }
            set { _isUserInterested = value; }
        }

        private bool _isUserOwned;
        public bool IsUserOwned
        {
            get { return _isUserOwned; }
            set { _isUserOwned = value; }
        }
        
        private string _url;
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        private List<GameDeal> _deals = new List<GameDeal>();
        public List<GameDeal> Deals
        {
            get { return _deals; }
        }

        /// <summary>
        /// A separate reference with no link to Deals. Nothing here makes it a member of that list
        /// or updates it when the list changes.
        /// </summary>
        private GameDeal _bestDeal;
        public GameDeal BestDeal
        {
            get { return _bestDeal; }
            set { _bestDeal = value; }
        }
    }
}
