using System;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using RestrictionsChannel;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Tells the Pro channel that this machine uses a Pro function, and raises
    /// OnProFunctionOcuppy when another machine of the same user takes it over. The channel is
    /// RestrictionsChannel's ProMonitor, reached through the server in the ProChannelServer setting.
    /// </summary>
    public class ProMessageService
    {
        private static readonly ProMessageService instance = new ProMessageService();

        private IProMonitor _monitor;
        private string _monitorUserID;

        private ProMessageService()
        {
        }

        public static ProMessageService Instance { get { return instance; } }

        public event EventHandler OnProFunctionOcuppy;

        public async Task UseProFunction()
        {
            var monitor = GetMonitor();
            if (monitor != null)
            {
                await monitor.UsePro();
            }
        }

        public async Task StopUseProFunction()
        {
            var monitor = _monitor;
            if (monitor != null)
            {
                await monitor.UnusePro();
            }
        }

        /// <summary>
        /// One monitor per signed-in user; a new user gets a new monitor.
        /// </summary>
        private IProMonitor GetMonitor()
        {
            var userID = CommonPaths.CurrentUserID;
            if (_monitor != null && string.Equals(_monitorUserID, userID))
            {
                return _monitor;
            }

            if (_monitor != null)
            {
                _monitor.ProOccupiedEvent -= Monitor_ProOccupiedEvent;
                _monitor = null;
            }

            try
            {
                var user = IocService.GetInstance<IAccountService>()?.GetCurrentUser();
                var settings = Properties.Settings.Default;
                var monitor = new ProMonitor();
                monitor.PrintLogEvent += (sender, e) => LogService.Error(e.Message);
                monitor.Init(settings.ProChannelServer, userID, user?.Token, settings.ProChannelClientID);
                monitor.ProOccupiedEvent += Monitor_ProOccupiedEvent;
                _monitor = monitor;
                _monitorUserID = userID;
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Init pro monitor failed.\r\n{0}", ex));
            }
            return _monitor;
        }

        private void Monitor_ProOccupiedEvent(object sender, EventArgs e)
        {
            OnProFunctionOcuppy?.Invoke(this, EventArgs.Empty);
        }
    }
}
