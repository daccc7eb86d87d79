/*
 * Shows one Ixtelin notification: Initialize calls Refresh, which reads the preview text and
 * background from the wrapped notification and publishes them through change-notifying properties.
 * A background given as an in-memory bitmap is converted at once, while one given as a URL is
 * loaded asynchronously. A cancellation source is kept for that load so that Refresh or Release
 * can abandon it while it is pending. CloseCommand ends the interaction and disables itself while
 * doing so.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Toolkit.Controls;
using Ixtelin.Toolkit.Common;

namespace MelraZo.ViewModels
{
	[Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class IxtelinNotificationViewModel : AppNotificationBase
	{
		/// <summary>
		/// Identity of the most recent URL load; OnLoadCompleted compares against it to drop
		/// results of superseded requests.
		/// </summary>
		private AsyncBitmapRequest _bitmapRequest = null;
		private CancellationTokenSource _loadCancellationSource = null;

		#region BackgroundImage

		public const string BackgroundImagePropertyName = "BackgroundImage";
		private ImageSource _backgroundImage = null;
		public ImageSource BackgroundImage
		{
			get { return _backgroundImage; }
			private set
			{
				if (_backgroundImage == value)
					return;
				_backgroundImage = value;
				this.OnPropertyChanged(BackgroundImagePropertyName);
			}
		}
		#endregion

		#region PreviewText
		public const string PreviewTextPropertyName = "PreviewText";
		private string _previewText = null;
		public string PreviewText
		{
			get { return _previewText; }
			private set
			{
				if (_previewText == value)
					return;
				_previewText = value;
				this.OnPropertyChanged(PreviewTextPropertyName);
			}
		}
		#endregion

		#region Command
		/// <summary>
		/// 実行中フラグ
		/// </summary>
		public const string IsDuringClosePropertyName = "IsDuringClose";
		/// <summary>
		/// 実行中フラグ
		/// </summary>
		private bool _isDuringClose = false;
		public bool IsDuringClose
		{
			get { return _isDuringClose; }
		}

		private DelegateCommand _closeCommand = null;
		public ICommand CloseCommand
		{
			get
			{
				if (_closeCommand == null)
				{
					_closeCommand = new DelegateCommand(Close, CanClose);
				}
				return _closeCommand;
			}
		}
		/// <summary>
		/// Exceptions from FinishInteraction are logged and swallowed; the finally block re-enables
		/// the command even when it throws.
		/// </summary>
		private void Close()
		{
			try
			{
				// Setting the flag first makes CanClose false, so a second execution while
				// FinishInteraction runs is refused.
				SetIsDuringClose(true);
				if (FinishInteraction != null)
				{
					FinishInteraction();
				}
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString(), "Close");
			}
			finally
			{
				SetIsDuringClose(false);
			}
		}
		private bool CanClose()
		{
			return !_isDuringClose;
		}
		/// <summary>
		/// Both the command and bound views hear of the change, so controls bound to CloseCommand
		/// are disabled while closing.
		/// </summary>
		private void SetIsDuringClose(bool isDuring)
		{
			_isDuringClose = isDuring;
			RaiseCloseCanExecuteChanged();
			this.OnPropertyChanged(IsDuringClosePropertyName);
		}
		private void RaiseCloseCanExecuteChanged()
		{
			if (_closeCommand != null)
			{
				_closeCommand.RaiseCanExecuteChanged();
			}
		}
		#endregion

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			this.Refresh();
		}

		/// <summary>
		/// 解放
		/// </summary>
		public override void Release()
		{
			base.Release();
			if (_loadCancellationSource != null &&
				!_loadCancellationSource.IsCancellationRequested)
			{
				_loadCancellationSource.Cancel();
			}
		}

		/// <summary>
		/// 表示を更新
		/// </summary>
		public void Refresh()
		{
			// Cancels any load still pending from an earlier Refresh before a new background
			// source is chosen.
			if (_loadCancellationSource != null &&
				!_loadCancellationSource.IsCancellationRequested)
			{
				_loadCancellationSource.Cancel();
			}

			// Assumes the notification is an IxtelinNotificationWrapper with a non-null
			// IxtelinNotification; any other type throws here.
			var wrap = this.Notification as IxtelinNotificationWrapper;
			var ixtelinNotification = wrap.IxtelinNotification;

			//Preview Text
			this.PreviewText = ixtelinNotification.PreviewText;

			//Preview Background
			if (ixtelinNotification.PreviewBackground != null)
			{
				// An in-memory bitmap takes priority over PreviewBackgroundUrl; if conversion
				// fails, the warning is logged and BackgroundImage keeps its previous value.
				try
				{
					this.BackgroundImage = BitmapHelper.BitmapToBitmapSource(ixtelinNotification.PreviewBackground);
				}
				catch (Exception e)
				{
					LogService.Warn(string.Format("Convert PreviewBackground to ImageSource failed.\r\n{0}", e), "Refresh");
				}
			}
			else if (!string.IsNullOrEmpty(ixtelinNotification.PreviewBackgroundUrl))
			{
				AsyncBitmapRequest request = new AsyncBitmapRequest();
				try
				{
					// UriKind.Absolute rejects relative or malformed URLs; Refresh then logs the
					// error and returns without starting a load, leaving the preview text already
					// set.
					request.UriSource = new Uri(ixtelinNotification.PreviewBackgroundUrl, UriKind.Absolute);
				}
				catch (Exception e)
				{
					LogService.Error(string.Format("Create uri for PreviewBackgroundUrl failed.\r\n{0}", e), "Refresh");
					return;
				}
				// Recorded before LoadAsync so that a completion for this request matches
				// _bitmapRequest in OnLoadCompleted.
				_bitmapRequest = request;
				_loadCancellationSource = new CancellationTokenSource();
				AsyncBitmapLoader.Default.LoadAsync(request, OnLoadCompleted, _loadCancellationSource.Token, null);
			}
		}

		private void OnLoadCompleted(AsyncBitmapResult obj)
		{
			// Results for any request other than the latest are ignored. Clearing both fields
			// marks no load as pending, so Release and Refresh have nothing left to cancel; a
			// failed load sets BackgroundImage to null.
			if (obj.Request == _bitmapRequest)
			{
				_bitmapRequest = null;
				_loadCancellationSource = null;
				if (obj.IsSuccessStatus)
				{
					this.BackgroundImage = obj.Bitmap;
				}
				else
				{
					this.BackgroundImage = null;
				}
			}
		}
	}
}
