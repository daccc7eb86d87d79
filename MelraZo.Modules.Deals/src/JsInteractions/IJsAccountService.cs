using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Deals.Interfaces;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the user management service.
    /// </summary>
    public interface IJsAccountService
    {
        /// <summary>
        /// Gets the current user.
        /// </summary>
        JsUser CurrentUser { get; }

        /// <summary>
        /// Refreshes the current user token.
        /// </summary>
        void RefreshToken();

        /// <summary>
        /// Given a sdk generated auth token and login to ixtelin account
        /// </summary>
        /// <param name="args"></param>
        void ThirdpartyAuthenticate(string args);

        /// <summary>
        /// Call this when the authentication to ixtelin account failed
        /// </summary>
        /// <param name="args"></param>
        void OnAuthenticationFailed(string args);

        /// <summary>
        /// Refresh user zsilver notification
        /// </summary>
        void RefreshUserZSilverNotification();

        /// <summary>
        ///  Call this when user claims zsilver reward
        /// </summary>
        /// <param name="args"></param>
        void OnUserClaimedZSilverReward(string args);
    }
}
