using Ixtelin.Toolkit.Common;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using MelraZo.Common.Common;
using System.Windows.Threading;

namespace MelraZo.Modules.Deals.Controls
{
    /// <summary>
    /// A promotion expiration timer panel.
    /// </summary>
    public partial class PromotionExpirationTimer : UserControl
    {
        /// <summary>
		/// A timer fires upon interval ticked and refreshes IsExpired status.
		/// </summary>
		private DispatcherTimer _timer;

        /// <summary>
        /// Defines contract of the deals service.
        /// </summary>
        private IDealsService _dealsService;

        /// <summary>
        /// Initialize a new instance of the PromotionExpirationTimer class.
        /// </summary>
        public PromotionExpirationTimer()
        {
            InitializeComponent();

            // The service is only resolved at run time; in design mode it stays null and the tick
            // falls back to local time.
            if (!DesignerHelper.IsDesignMode)
                _dealsService = IocService.GetInstance<IDealsService>();

			// Creating version of timer, that raises an event on the dispatcher of the thread specified in the Dispatcher property
			// so the updating of the status will be executed in xaml thread
			_timer = new DispatcherTimer();
            // Ticks once per second so the hh:mm:ss countdown updates every second.
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += _timer_Tick;
        }

        #region IsExpired

        /// <summary>
        /// Gets or sets a promotion's expiration time.
        /// </summary>
        public DateTime ExpirationTime
        {
            get { return (DateTime)GetValue(ExpirationTimeProperty); }
            set { SetValue(ExpirationTimeProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ExpirationTime"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty ExpirationTimeProperty =
            DependencyProperty.Register("ExpirationTime", typeof(DateTime), typeof(PromotionExpirationTimer),
            new PropertyMetadata(DateTime.MinValue, ExpirationTimeChanged));

        private static void ExpirationTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((PromotionExpirationTimer)obj).OnExpirationTimeChanged((DateTime)e.NewValue, (DateTime)e.OldValue);
        }

        protected virtual void OnExpirationTimeChanged(DateTime newValue, DateTime oldValue)
        {
            // MinValue means no expiry is set, and such a promotion is treated as expired.
            if (newValue == DateTime.MinValue)
                IsExpired = true;

            // This only starts the timer once the control is loaded; otherwise Loaded starts it
            // later.
            StartTimerIfNeed();
        }

        /// <summary>
        /// Gets or sets whether a promotion was expired.
        /// </summary>
        public bool IsExpired
        {
            get { return (bool)GetValue(IsExpiredProperty); }
            protected set { SetValue(IsExpiredPropertyKey, value); }
        }
        /// <summary>
        /// Defaults to true, so the control reads as expired until a later expiry time is set and
        /// the first tick runs.
        /// </summary>
        protected static readonly DependencyPropertyKey IsExpiredPropertyKey =
            DependencyProperty.RegisterReadOnly("IsExpired", typeof(bool), typeof(PromotionExpirationTimer),
            new PropertyMetadata(true, IsExpiredChanged));
        /// <summary>
        /// Identifies the <see cref="IsExpired"/>  <see cref="IsExpiredProperty"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty IsExpiredProperty = IsExpiredPropertyKey.DependencyProperty;
       

        private static void IsExpiredChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((PromotionExpirationTimer)obj).OnIsExpiredChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        protected virtual void OnIsExpiredChanged(bool newValue, bool oldValue)
        {
            
        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartTimerIfNeed();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The timer is restarted by Loaded, so a control that is unloaded and loaded again
            // resumes ticking.
            _timer.Stop();
        }

        private void StartTimerIfNeed()
        {
            if (!IsLoaded)
                return;

            if (ExpirationTime == DateTime.MinValue)
                return;

            // Ticks at once so the text is right before the first one-second interval passes.
            _timer_Tick(_timer, EventArgs.Empty);
            // The timer keeps running after expiry and goes on writing "0" every second until the
            // control is unloaded.
            _timer.Start();
        }

		private void _timer_Tick(object sender, EventArgs e)
		{
			var now = DateTime.Now;

			// Server time is used so the countdown does not depend on the local clock.
			if (!DesignerHelper.IsDesignMode)
				now = _dealsService.GetServerTime();

			var expr = ExpirationTime;
			if (expr == DateTime.MinValue || expr <= now)
			{
				IsExpired = true;
				RunExpiration.Text = "0";
			}
			else
			{
				IsExpired = false;
				TimeSpan span = expr - now;
				// Each unit rounds up, so 366 days shows 2 years and 8 days shows 2 weeks.
				if (span.TotalDays > 365)
				{
					var str = LanguageService.GetText("Years", Ixtelin.Toolkit.Controls.TextCases.Title);

					RunExpiration.Text = string.Format("{0} {1}", Math.Ceiling(span.TotalDays / 365), str);
				}
				else if (span.TotalDays > 30)
				{
					var str = LanguageService.GetText("Months", Ixtelin.Toolkit.Controls.TextCases.Title);

					RunExpiration.Text = string.Format("{0} {1}", Math.Ceiling(span.TotalDays / 30), str);
				}
				else if (span.TotalDays > 7)
				{
					var str = LanguageService.GetText("Weeks", Ixtelin.Toolkit.Controls.TextCases.Title);

					RunExpiration.Text = string.Format("{0} {1}", Math.Ceiling(span.TotalDays / 7), str);
				}
				else if (span.TotalDays > 1)
				{
					var str = LanguageService.GetText("Days", Ixtelin.Toolkit.Controls.TextCases.Title);

					RunExpiration.Text = string.Format("{0} {1}", Math.Ceiling(span.TotalDays), str);
				}
				else
					RunExpiration.Text = span.ToString(@"hh\:mm\:ss");
			}
		}
    }
}
