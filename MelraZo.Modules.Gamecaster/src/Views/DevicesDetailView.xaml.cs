/*
 * Code-behind for a device settings view that previews a webcam inside a hosted WinForms panel and
 * writes combo box, slider and radio button choices straight into the shared Gamecaster config.
 * The constructor registers a hotkey check, a webcam selection handler and a webcam-list change
 * handler. Release undoes those registrations and closes the webcam, so it has to be called when
 * the view is discarded. Picking a webcam opens the camera on the panel's window handle and stores
 * the returned frame size. UPdateWebcamSize uses that size to fit the host into its container
 * again on each render resize. Radio buttons switch the realsense and chromakey flags and show
 * runtime-install tips.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Modules.Gamecaster.ViewModels;
using MelraZo.Toolkit.ValidationRules;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Device;

namespace MelraZo.Modules.Gamecaster.Views
{
    /// <summary>
    /// Interaction logic for DevicesDetailView.xaml
    /// </summary>
    [Export("Gamecaster_DeviceDetail")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DevicesDetailView : IRelease
    {
        readonly DevicesDetailViewModel _vm;
        /// <summary>
        /// Frame size returned by the last camera open; while it is null, UPdateWebcamSize does
        /// nothing.
        /// </summary>
        DeviceSizeData _lastSizeData;

        [ImportingConstructor]
        public DevicesDetailView(DevicesDetailViewModel vm)
        {
            InitializeComponent();
            DataContext = _vm = vm;
            // Release removes this same delegate, so the add and the remove must stay paired.
            HotKeyValidationRule.AddFunc(_vm.GamecasterModule.CheckHotkey);
            cbWebcams.SelectionChanged += CbWebcams_SelectionChanged;
            _vm.GamecasterModule.Config.WebcamConfig.PropertyChanged += WebcamConfig_PropertyChanged;
        }

        async public void Release()
        {
            // Every unsubscribe step runs synchronously before the await below, so it is done by
            // the time Release returns to its caller.
            HideWinform();

            wfHostContainer.Children.Clear();
            cbWebcams.SelectionChanged -= CbWebcams_SelectionChanged;
            _vm.GamecasterModule.Config.WebcamConfig.PropertyChanged -= WebcamConfig_PropertyChanged;
            HotKeyValidationRule.RemoveFunc(_vm.GamecasterModule.CheckHotkey);

            await _vm.CloseWebcamAsync();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UPdateWebcamSize();
        }
        void WebcamConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the webcam list is replaced, the selection is reset to -1, which the selection
            // handler ignores. The binding is then set again so the index comes from
            // SelectedWebcamIndex.
            if (e.PropertyName == "Webcams")
            {
                cbWebcams.SelectedIndex = -1;
                cbWebcams.SetBinding(Selector.SelectedIndexProperty, "GamecasterModule.Config.WebcamConfig.SelectedWebcamIndex");
            }
        }

        void CbWebcams_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            // -1 means nothing is selected, as after the reset above, and is skipped.
            if (cb.SelectedIndex < 0) return;
            _vm.GamecasterModule.Config.WebcamConfig.SelectedWebcamIndex = cb.SelectedIndex;
            // Index 0 shows the placeholder image instead of a camera; any other index opens the
            // camera.
            if (cb.SelectedIndex == 0)
            {
                wfPanel.Invalidate();
                wfHost.Visibility = Visibility.Collapsed;
                defaultWebcam.Visibility = Visibility.Visible;
            }
            else
            {
                OpenWebcam();
            }
            // A realsense camera shows its effect options, and Original is checked when no effect
            // is chosen yet. Any other camera clears the realsense choice and shows the tips and
            // the pro settings instead.
            if (_vm.GamecasterModule.Config.WebcamConfig.SelectedWebcam.IsRealSense)
            {
                if (rbtnOriginal.IsChecked == false && rbtnChromakey.IsChecked == false && rbtnRealsense.IsChecked == false)
                    rbtnOriginal.IsChecked = true;
                realsenseContainer.Visibility = Visibility.Visible;
                proTips.Visibility = Visibility.Collapsed;
            }
            else
            {
                rbtnRealsense.IsChecked = false;
                realsenseContainer.Visibility = Visibility.Collapsed;
                proTips.Visibility = Visibility.Visible;
                proContainer.Visibility = Visibility.Visible;
            }
        }

        void HideWinform()
        {
            defaultWebcam.Visibility = Visibility.Visible;
            wfHost.Visibility = Visibility.Collapsed;
        }

        void ShowWinform()
        {
            // Hidden, unlike Collapsed, keeps the placeholder's layout space.
            defaultWebcam.Visibility = Visibility.Hidden;
            wfHost.Visibility = Visibility.Visible;
        }

        async void OpenWebcam()
        {
            // The host is shown before the handle is passed, so the camera draws into a visible
            // panel.
            ShowWinform();
            var size = await _vm.OpenCameraAsync(wfPanel.Handle);
            _lastSizeData = size;
            UPdateWebcamSize();
        }

        public void UPdateWebcamSize()
        {
            try
            {
                if (_lastSizeData == null)
                    return;
                var imageWidth = _lastSizeData.Width;
                var imageHight = _lastSizeData.Height;
                // Despite its name, newHeight holds the scaled width. For a 1280x720 image in an
                // 800x450 container, rate = 450/720 = 0.625, so the width is 800 and the host
                // becomes 800x450.
                var rateForImageByContainer = wfHostContainer.ActualHeight / imageHight;
                var newWidth = wfHostContainer.ActualWidth;
                var newHeight = imageWidth * rateForImageByContainer;
                var newWinformhight = wfHostContainer.ActualHeight;
                // Too wide for the container: shrink the height in proportion. In a 600x450
                // container the width 800 is capped to 600, and the height becomes 450*600/800 =
                // 337.5, truncated to 337.
                if (newHeight > newWidth)
                {
                    newWinformhight = newWinformhight * newWidth / newHeight;
                    newHeight = newWidth;
                }
                // A container with zero height gives a width of 0 and returns here, so the host is
                // never sized to zero.
                if (newHeight <= 0)
                    return;
                LogService.Info($"UPdateWebcamSize {newHeight} {newWinformhight}");
                wfHost.Width = (int)newHeight;
                wfHost.Height = (int)newWinformhight;
            }
            catch (Exception ex)
            {
                LogService.Error($"UPdateWebcamSize ex {ex}");
            }
        }

        void audioComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            // The raw combo index is stored as the selected speaker; -1 is skipped.
            if (cb.SelectedIndex < 0) return;
            _vm.GamecasterModule.Config.DeviceConfig.SelectedSpeakerIndex = cb.SelectedIndex;
        }

        void micComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            // The raw combo index is stored as the selected microphone; -1 is skipped.
            if (cb.SelectedIndex < 0) return;
            _vm.GamecasterModule.Config.DeviceConfig.SelectedMicrophoneIndex = cb.SelectedIndex;
        }

        void slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var slider = sender as Slider;
            // The threshold is only committed on mouse release, not while dragging, and is
            // truncated to an int.
            _vm.GamecasterModule.Config.WebcamConfig.ChromaThreshold = (int)slider.Value;
        }

        private void rbtn_Orginal(object sender, RoutedEventArgs e)
        {
            // Both null checks let this handler run before the constructor assigns _vm, as when it
            // fires during InitializeComponent.
            if (proContainer != null)
                proContainer.Visibility = Visibility.Collapsed;

            if (_vm == null)
                return;
            var webcam = _vm.GamecasterModule.Config.WebcamConfig;
            if (webcam.IsRealsenseEnable)
            {
                webcam.IsRealsenseEnable = false;
            }
            if (webcam.IsChromakeyEnable)
            {
                webcam.IsChromakeyEnable = false;
            }
        }

        private async void rbtn_Realsense(object sender, RoutedEventArgs e)
        {
            proContainer.Visibility = Visibility.Collapsed;
            var rb = sender as RadioButton;
            var webcamConfig = _vm.GamecasterModule.Config.WebcamConfig;
            // The realsense flag follows the button's checked state. When set, both buttons are
            // disabled until the runtime and device checks below finish.
            webcamConfig.IsRealsenseEnable = (bool)rb.IsChecked;
            if (webcamConfig.IsRealsenseEnable)
            {
                rbtnOriginal.IsEnabled = rbtnRealsense.IsEnabled = false;
                var installed = await _vm.GamecasterModule.GameCasterService.CheckRealsenseRuntimeInstalled();
                // The runtime tip and install button show only when the runtime is missing.
                noRuntimeTips.Visibility = btnInstallRuntimeTip.Visibility = installed ? Visibility.Collapsed : Visibility.Visible;
                if (installed)
                {
                    var available = await _vm.GamecasterModule.GameCasterService.CheckWebcamRealSenseAvailable();
                    if (!available)
                    {
                        // A second query is made once; the no-component tip appears only after two
                        // failed checks.
                        available = await _vm.GamecasterModule.GameCasterService.CheckWebcamRealSenseAvailable();
                        if (!available)
                            noComponentTips.Visibility = btnInstallRuntimeTip.Visibility = available ? Visibility.Collapsed : Visibility.Visible;
                    }
                }
                rbtnOriginal.IsEnabled = rbtnRealsense.IsEnabled = true;
            }
        }

        private void btnInstallRuntime_Click(object sender, RoutedEventArgs e)
        {
            // The popup is closed before the install starts.
            popupTip.IsOpen = false;
            _vm.GamecasterModule.GameCasterService.InstallRealsenseRunTime();
        }

        private void rbtn_RealsenseUnChecked(object sender, RoutedEventArgs e)
        {
            popupTip.Visibility = btnInstallRuntimeTip.Visibility = Visibility.Collapsed;
        }

        private void rbtn_Chromakey(object sender, RoutedEventArgs e)
        {
            // Chromakey shows the pro settings panel, and the chromakey flag follows the checked
            // state.
            proContainer.Visibility = Visibility.Visible;
            var rb = sender as RadioButton;
            _vm.GamecasterModule.Config.WebcamConfig.IsChromakeyEnable = (bool)rb.IsChecked;
        }

        private void btnFindmore_Click(object sender, RoutedEventArgs e)
        {
            _vm.GamecasterModule.GameCasterService.NavigateRealsenseQAWeb();
        }

        private void btnTip_Click(object sender, RoutedEventArgs e)
        {
            popupTip.IsOpen = !popupTip.IsOpen;
        }

        private void btnCloseTip_Click(object sender, RoutedEventArgs e)
        {
            popupTip.IsOpen = false;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var elem = sender as Grid;
            // Making the grid focusable lets a click on empty area take keyboard focus away from
            // the input controls.
            elem.Focusable = true;
            elem.Focus();
        }
    }
}
