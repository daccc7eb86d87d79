/*
 * Browses media files in a flip view, plays videos in a MediaElement with a timeline slider, and
 * deletes files while an animation runs. Playback handlers share isPaused, timer and
 * ignoreValueChangedOnce. The timer writes the slider position with the flag set, so the slider's
 * change handler does not seek back into the player. The view model's BeforeDispose hook stops
 * playback and detaches the data context. On its first Loaded event the view switches its window
 * to software rendering.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Modules.Gamecaster.ViewModels;
using MelraZo.Toolkit.Controls;

namespace MelraZo.Modules.Gamecaster.Views
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public partial class MediaInfoView : UserControl
	{
		private MediaInfoViewModel _vm;
		/// <summary>
		/// The last non-negative selected index, restored when a deletion leaves the flip view with
		/// no selection.
		/// </summary>
		private int oldIndex;
		/// <summary>
		/// Created by StartMediaTimer and null whenever the timer is stopped.
		/// </summary>
		private DispatcherTimer timer;
		/// <summary>
		/// True only after Pause; StopMedia resets it, so the next press on the play image starts
		/// from the beginning rather than resuming.
		/// </summary>
		private bool isPaused;
		/// <summary>
		/// Set just before the timer writes the slider so SeekToMediaPosition skips that one
		/// change.
		/// </summary>
		private bool ignoreValueChangedOnce;

		public MediaInfoView()
		{
			InitializeComponent();
		}


		[ImportingConstructor]
		public MediaInfoView(MediaInfoViewModel vm)
			: this()
		{
			_vm = vm;
			this.DataContext = vm;
			// Run by the view model: it closes the media and clears DataContext so the bindings
			// let go of the view model.
			_vm.BeforeDispose = () =>
				{
					this.StopMedia();
					this.DataContext = null;
				};

			Loaded += MediaInfoView_Loaded;
		}

		private void MediaInfoView_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing first makes this run once. RenderMode is set on the hosting window's
			// CompositionTarget, so software rendering applies to the whole window, not just this
			// control.
			Loaded -= MediaInfoView_Loaded;

			//hardwareacceleration issue
			PresentationSource source = PresentationSource.FromVisual(this) as HwndSource;
			(source as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			deleteContainer.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// delete the file
		/// </summary>
		private async void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (_vm.SelectedItem == null)
				return;

			// The player is stopped and closed before the path check, so playback ends even when
			// the delete goes no further.
			this.mediaElement.Stop();
			this.mediaElement.Close();

			string fullPath = _vm.SelectedItem.FullPath;
			if (fullPath == null)
				return;

			Button btn = sender as Button;
			// The button stays disabled across the awaits so a second click cannot start another
			// delete of the same file.
			btn.IsEnabled = false;
			VideoFileInfo video = _vm.SelectedItem as VideoFileInfo;
			// Videos animate their thumbnail; other items animate the file itself as an image.
			this.Animation(video != null ? video.Thumbnail : fullPath);

			// Awaiting 100 ms lets the UI thread start the storyboard before the delete runs.
			await Task.Delay(100);

			await _vm.DeleteFileAsync(fullPath);

			btn.IsEnabled = true;
			deleteContainer.Visibility = Visibility.Hidden;
		}

		private void Animation(string fullPath)
		{
			// Any failure, such as a relative path rejected by new Uri or a missing storyboard
			// resource, is swallowed, and the delete goes ahead without the animation.
			try
			{
				if (string.IsNullOrEmpty(fullPath))
				{
					return;
				}

				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.UriSource = new Uri(fullPath);
				bitmapImage.CreateOptions = BitmapCreateOptions.None;
				// OnLoad reads the whole image during EndInit and closes the file, so the image
				// being shown does not keep the file to be deleted open.
				bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapImage.EndInit();
				bitmapImage.Freeze();
				DeleteAnimationImage.Source = bitmapImage;

				DeleteAnimationTarget.Visibility = Visibility.Visible;

				var storyboard = this.FindResource("Storyboard_DeleteFile") as Storyboard;
				storyboard.Begin(DeleteAnimationTarget, true);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// when the currently selected item has been deleted,the flipview will be selection initialized to null.
		/// so onpurpose select the old position item.to avoid the flipview selection become null
		/// </summary>
		private void FlipView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			deleteContainer.Visibility = Visibility.Hidden;
			// Any selection change closes the delete panel and stops playback.
			this.StopMedia();

			FlipView flipView = sender as FlipView;
			// Example: with 5 items and index 4 deleted, 4 items remain and oldIndex 4 is out of
			// range, so index 0 is selected. The return skips recording -1, and the reassignment
			// raises this handler again, which records the new index.
			if (flipView.Items != null && flipView.Items.Count > 0 && flipView.SelectedIndex < 0)
			{
				if (oldIndex >= 0 && oldIndex < flipView.Items.Count)
					flipView.SelectedIndex = oldIndex;
				else
					flipView.SelectedIndex = 0;

				return;
			}

			oldIndex = flipView.SelectedIndex;
		}

		#region meida control
		private void StartMediaTimer()
		{
			// Stopping first ensures only one timer ticks; it also resets the slider to 0.
			this.StopMediaTimer();

			timer = new DispatcherTimer();
			timer.Tick += Timer_Tick;
			timer.Interval = TimeSpan.FromMilliseconds(1000);
			timer.Start();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			ignoreValueChangedOnce = true;
			// The slider works in milliseconds, matching the Maximum set in
			// mediaElement_MediaOpened; one tick per second moves it once a second.
			timelineSlider.Value = this.mediaElement.Position.TotalMilliseconds;
		}

		private void StopMedia()
		{
			this.mediaElement.Stop();
			this.mediaElement.Close();
			mediaElementContainer.Visibility = Visibility.Hidden;
			isPaused = false;

			this.StopMediaTimer();
		}

		private void StopMediaTimer()
		{
			if (timer != null)
			{
				timer.Tick -= Timer_Tick;
				timer.Stop();
				timer = null;
			}

			timelineSlider.Value = 0;
		}

		private void SeekToMediaPosition(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (ignoreValueChangedOnce)
			{
				ignoreValueChangedOnce = false;
				return;
			}

			// The fraction is truncated: a slider value of 65432.7 becomes 65432 ms, a position of
			// 65.432 s.
			int sliderValue = (int)timelineSlider.Value;
			TimeSpan targetPosition = new TimeSpan(0, 0, 0, 0, sliderValue);
			this.mediaElement.Position = targetPosition;
		}

		private void timelineSlider_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Pressing the slider pauses playback during the drag; releasing it resumes whenever
			// playback is paused, even if it was paused before the drag.
			if (!this.isPaused)
				this.Pause();
		}

		private void timelineSlider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (isPaused)
				this.Play();
		}

		private void Play()
		{
			imgPlay.Visibility = Visibility.Hidden;
			mediaElement.Play();
			isPaused = false;
		}

		private void Pause()
		{
			imgPlay.Visibility = Visibility.Visible;
			mediaElement.Pause();
			isPaused = true;
		}

		private void media_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (isPaused)
				this.Play();
			else
				this.Pause();

		}

		private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
		{
			// Automatic means the duration is not known, so the previous slider Maximum is kept.
			if (mediaElement.NaturalDuration == Duration.Automatic)
				return;

			timelineSlider.Maximum = mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
		}

		private void mediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
		{
			this.StopMedia();
		}

		private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
		{
			this.StopMedia();
		}

		private void PlayImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Before a play or after StopMedia, isPaused is false, so playback restarts at zero
			// with a new timer; after a Pause it resumes in place and keeps the running timer.
			bool wasPaused = this.isPaused;

			mediaElementContainer.Visibility = Visibility.Visible;
			this.Play();

			if (!wasPaused)
			{
				//show from begining
				mediaElement.Position = new TimeSpan();
				this.StartMediaTimer();
			}
		}
		#endregion

		private void btnNext_Click(object sender, RoutedEventArgs e)
		{
			flipView.Next();
		}

		private void btnPre_Click(object sender, RoutedEventArgs e)
		{
			flipView.Pre();
		}

		private void mediaElementContainer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Wheel up (positive delta) goes to the previous item and wheel down to the next.
			if (e.Delta > 0)
				flipView.Pre();
			else
				flipView.Next();
			base.OnPreviewMouseWheel(e);
		}
		private void btnDeleteContainer_Click(object sender, RoutedEventArgs e)
		{
			// The same button both opens and closes the delete panel.
			if (deleteContainer.Visibility == Visibility.Visible)
			{
				deleteContainer.Visibility = Visibility.Hidden;
				return;
			}

			deleteContainer.Visibility = Visibility.Visible;
		}

	}
}
