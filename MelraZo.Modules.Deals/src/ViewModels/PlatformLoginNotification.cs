/*
 * Prism notification that carries login data between the code raising a platform login request and
 * the dialog handling it. The login view models here read Platform from it and write the entered
 * or detected UserID back before finishing the interaction.
 */
using MelraZo.Interfaces.Deals.Modes;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
namespace MelraZo.Modules.Deals.ViewModels
{
    public class PlatformLoginNotification : Notification
    {
        private string _originalPlatform;
        private GamePlatforms _platform;
        private string _userID;

        public string OriginalPlatform
        {
            get
            {
                return this._originalPlatform;
            }
            set
            {
                this._originalPlatform = value;
            }
        }

        public GamePlatforms Platform
        {
            get
            {
                return this._platform;
            }
            set
            {
                this._platform = value;
            }
        }

        public string UserID
        {
            get
            {
                return this._userID;
            }
            set
            {
                this._userID = value;
            }
        }
    }
}
