// Stand-in for the maker's account manager SDK: linking of third-party accounts (the centre host
// runs each site's OAuth). No host runs here, so no account is ever linked: a connect or token
// refresh completes at once with LoginResult.Failed, a disconnect completes at once.
using System;
using System.Collections.Generic;

namespace Ixtelin.AccountManager.ConnectedAccounts
{
    public class ConnectedAccountCredentials
    {
        public ConnectedAccount Account { get; set; }
        public bool Expired { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
        public string RefreshToken { get; set; }
        public string UserName { get; set; }
        public string UserID { get; set; }
        public string ClientKey { get; set; }
        public string ClientSecret { get; set; }
    }

    public class ConnectCompletedEventArgs : EventArgs
    {
        public LoginResult Result { get; set; }
        public ConnectedAccountCredentials Credentals { get; set; }
    }

    public class DisconnectEventArgs : EventArgs
    {
        public ConnectedAccount Account { get; set; }
    }

    public class ConnectedAccountClient
    {
        public event EventHandler<ConnectCompletedEventArgs> ConnectComplete;
        public event EventHandler<DisconnectEventArgs> DisconnectComplete;

        public bool IsConnected(ConnectedAccount account)
        {
            return false;
        }

        public ConnectedAccountCredentials GetCredentials(ConnectedAccount account)
        {
            return null;
        }

        public void StartConnect(ConnectedAccount account, List<string> permissions, bool showUI)
        {
            ConnectComplete?.Invoke(this, new ConnectCompletedEventArgs { Result = LoginResult.Failed });
        }

        public void StartRefreshToken(ConnectedAccount account, string refreshToken)
        {
            ConnectComplete?.Invoke(this, new ConnectCompletedEventArgs { Result = LoginResult.Failed });
        }

        public void Disconnect(ConnectedAccount account)
        {
            DisconnectComplete?.Invoke(this, new DisconnectEventArgs { Account = account });
        }
    }
}
