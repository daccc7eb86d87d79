// Stand-in for the maker's account manager SDK: linking of third-party accounts (the centre host
// runs each site's OAuth). No site is asked: a connect links the site for the signed-in user,
// with fresh tokens and that user's name and ID, and completes at once with LoginResult.Success
// (Failed when nobody is signed in). A token refresh renews the access token of the link whose
// refresh token it names; a disconnect unlinks. Links are kept in memory, per user.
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
        private readonly Func<IxtelinUser> _currentUser;
        private readonly Dictionary<string, ConnectedAccountCredentials> _links = new Dictionary<string, ConnectedAccountCredentials>();

        internal ConnectedAccountClient(Func<IxtelinUser> currentUser)
        {
            _currentUser = currentUser;
        }

        public event EventHandler<ConnectCompletedEventArgs> ConnectComplete;
        public event EventHandler<DisconnectEventArgs> DisconnectComplete;

        public bool IsConnected(ConnectedAccount account)
        {
            return GetCredentials(account) != null;
        }

        public ConnectedAccountCredentials GetCredentials(ConnectedAccount account)
        {
            var key = Key(account);
            lock (_links)
            {
                ConnectedAccountCredentials credentials;
                return key != null && _links.TryGetValue(key, out credentials) ? credentials : null;
            }
        }

        public void StartConnect(ConnectedAccount account, List<string> permissions, bool showUI)
        {
            var user = _currentUser();
            ConnectedAccountCredentials credentials = null;
            if (user != null)
            {
                credentials = new ConnectedAccountCredentials
                {
                    Account = account,
                    AccessToken = NewToken(),
                    AccessTokenSecret = NewToken(),
                    RefreshToken = NewToken(),
                    UserName = user.LoginID,
                    UserID = user.UUID,
                    ClientKey = NewToken(),
                    ClientSecret = NewToken(),
                };
                lock (_links)
                {
                    _links[user.UUID + "/" + account] = credentials;
                }
            }
            Complete(credentials);
        }

        public void StartRefreshToken(ConnectedAccount account, string refreshToken)
        {
            var credentials = GetCredentials(account);
            if (credentials != null && credentials.RefreshToken == refreshToken)
            {
                credentials.AccessToken = NewToken();
                credentials.Expired = false;
            }
            else
            {
                credentials = null;
            }
            Complete(credentials);
        }

        public void Disconnect(ConnectedAccount account)
        {
            var key = Key(account);
            lock (_links)
            {
                if (key != null)
                {
                    _links.Remove(key);
                }
            }
            DisconnectComplete?.Invoke(this, new DisconnectEventArgs { Account = account });
        }

        private void Complete(ConnectedAccountCredentials credentials)
        {
            ConnectComplete?.Invoke(this, new ConnectCompletedEventArgs
            {
                Result = credentials != null ? LoginResult.Success : LoginResult.Failed,
                Credentals = credentials,
            });
        }

        private string Key(ConnectedAccount account)
        {
            var user = _currentUser();
            return user == null ? null : user.UUID + "/" + account;
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
