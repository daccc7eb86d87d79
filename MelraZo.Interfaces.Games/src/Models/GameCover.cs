using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelraZo.Interfaces.Games.Models
{
    /// <summary>
    /// Holds the cover paths, loaded images and icon brush for one game; CoverType picks which of
    /// the three covers is shown.
    /// </summary>
    public class GameCover
    {
        #region PROPERTIES

        /// <summary>
        /// Gets or sets the type of the cover.
        /// </summary>
        public GameCoverTypes CoverType { get; set; }

        /// <summary>
        /// Gets or sets the default cover.
        /// </summary>
        public string DefaultCover { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the custom cover.
        /// </summary>
        public string CustomCover { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Icon of the game.
        /// </summary>
        public string Icon { get; set; } = @"./Images/Games/DefaultGameCover.png";

        /// <summary>
        /// Gets or sets the source of Default cover.
        /// </summary>
        public BitmapSource DefaultCoverSource { get; set; }

        /// <summary>
        /// Gets or sets the source of Custom cover.
        /// </summary>
        public BitmapSource CustomCoverSource { get; set; }

        /// <summary>
        /// Gets or sets the source of icon.
        /// </summary>
        public BitmapSource IconSource { get; set; }

        /// <summary>
        /// Gets or sets the background brush of game's icon.
        /// </summary>
        public Brush IconBackground { get; set; }


        #endregion

        #region METHODS

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public GameCover Clone()
        {
            // A new instance starts with empty cover strings and the default icon path, so null
            // values in the source leave those defaults in place.
            GameCover gameCover = new GameCover();

            gameCover.CoverType = this.CoverType;
            if (this.DefaultCover != null)
            {
                gameCover.DefaultCover = this.DefaultCover;
            }

            if (this.CustomCover != null)
            {
                gameCover.CustomCover = this.CustomCover;
            }

            if (this.Icon != null)
            {
                gameCover.Icon = this.Icon;
            }

            if (this.IconBackground != null)
            {
                // The brush is cloned and then frozen, so the copy cannot be changed and can be
                // used from threads other than the one that created it.
                gameCover.IconBackground = this.IconBackground.Clone();
                gameCover.IconBackground.Freeze();
            }

            return gameCover;
        }

        #endregion
    }
}
