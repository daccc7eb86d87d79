using Ixtelin.AccountManager;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Holds the one account manager client of the process, so the account and third-party
    /// services share its session and its events.
    /// </summary>
    public class NatashaClients
    {
        private static readonly NatashaClients instance = new NatashaClients();

        private NatashaClients()
        {
            AccountManagerClient = new AccountManagerClient();
        }

        public static NatashaClients Instance { get { return instance; } }

        public AccountManagerClient AccountManagerClient { get; private set; }
    }
}
