/*
 * Exposes the global on/off switch for notifications, plus separate switches for ZSilver and game
 * launch notifications, as bindable properties. Each getter reads straight from
 * AppConfig.Instance.SystemNotificationSettings, and the view model holds no copy of its own. Each
 * setter writes back there, saves the whole configuration, and only then raises PropertyChanged.
 */
using System.ComponentModel.Composition;
using MelraZo.Common.Common;
using MelraZo.Common.Navigation;

namespace MelraZo.ViewModels
{
	/// <summary>
	/// 通知の有効無効の全体設定用のViewModel
	/// </summary>
	[Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class SettingsNotificationViewModel : PageBase
	{
		/// <summary>
		/// 通知の有効無効の設定を参照するプロパティ名
		/// </summary>
		public const string EnabledPropertyName = "Enabled";
		/// <summary>
		/// 通知の有効無効の設定
		/// </summary>
		public bool Enabled
		{
			get
			{
				return GetSettings().Enabled;
			}
			set
			{
				var settings = GetSettings();
				// Assigning the current value returns here without saving or raising
				// PropertyChanged, so repeated binding updates don't rewrite the configuration.
				if (settings.Enabled == value)
					return;
				settings.Enabled = value;
				SaveSettings();
				OnPropertyChanged(EnabledPropertyName);
			}
		}

		/// <summary>
		/// ZSilver関連の通知の有効無効を参照するプロパティ名
		/// </summary>
		public const string ZSilverRelatedEnabledPropertyName = "ZSilverRelatedEnabled";
		/// <summary>
		/// ZSilver関連の通知の有効無効
		/// </summary>
		public bool ZSilverRelatedEnabled
		{
			get
			{
				return GetSettings().ZSilverRelatedEnabled;
			}
			set
			{
				var settings = GetSettings();
				if (settings.ZSilverRelatedEnabled == value)
					return;
				settings.ZSilverRelatedEnabled = value;
				SaveSettings();
				OnPropertyChanged(ZSilverRelatedEnabledPropertyName);
			}
		}

		/// <summary>
		/// ゲーム起動関連の通知の有効無効を参照するプロパティ名
		/// </summary>
		public const string GameLaunchRelatedEnabledPropertyName = "GameLaunchRelatedEnabled";
		/// <summary>
		/// ゲーム起動関連の通知の有効無効
		/// </summary>
		public bool GameLaunchRelatedEnabled
		{
			get
			{
				return GetSettings().GameLaunchRelatedEnabled;
			}
			set
			{
				var settings = GetSettings();
				if (settings.GameLaunchRelatedEnabled == value)
					return;
				settings.GameLaunchRelatedEnabled = value;
				SaveSettings();
				OnPropertyChanged(GameLaunchRelatedEnabledPropertyName);
			}
		}

		/// <summary>
		/// このモジュールの設定情報を返します。
		/// </summary>
		/// <returns>設定情報</returns>
		private SystemNotificationSettings GetSettings()
		{
			// Fetched anew on every access, so if AppConfig.Instance holds a different settings
			// object later, the next read or write uses it.
			return AppConfig.Instance.SystemNotificationSettings;
		}

		/// <summary>
		/// 設定情報をディスクに保存します。
		/// </summary>
		private void SaveSettings()
		{
			// Persists the entire AppConfig instance, not only the notification settings.
			AppConfig.Instance.Save();
		}
	}
}
