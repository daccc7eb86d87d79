/*
 * Binds the FPS chart dialog to its view model and lends it the chart control, a render-to-file
 * delegate and the two dialog sizes. Through GetFpsChartImgPath the view model can obtain the
 * current chart as a PNG file path.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Modules.Games.Controls;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// FPS chart dialog: the chart with its background settings, copy, save and share.
    /// </summary>
    [Export("Games_FPSOperation")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FpsChartOperationView : UserControl
    {
        private FpsChartOperationViewModel vm;

        public FpsChartOperationView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public FpsChartOperationView(FpsChartOperationViewModel vm)
            : this()
        {
            DataContext = vm;
            this.vm = vm;
            // The chart must be handed over before the dialog sets the notification, which fills it.
            vm.FpsChart = FpsChart;
            vm.GetFPSChartTempImgPath = GetFpsChartImgPath;
            // The two sizes differ only in height: 420 against 520.
            vm.NormalSize = new Size(870, 420);
            vm.SettingSize = new Size(870, 520);
        }

        private void SimpleColorPicker_ColorClick(object sender, SimpleColorPickerColorClickEventArgs e)
        {
            // The colour is passed as its string form, such as #FF000000 for opaque black.
            vm.UpdateBackgroundColor(e.Color.ToString());
        }

        /// <summary>
        /// Renders the chart to CommonPaths.ConfigDirectory\fpsChart.tmp (PNG) and gives that path,
        /// or "" when it fails.
        /// </summary>
        private Task<string> GetFpsChartImgPath()
        {
            // Runs on the thread pool, but the render itself is sent back to the UI thread because
            // spFPSChart is a WPF element.
            return Task.Run(async () =>
            {
                try
                {
                    string tempPath = string.Format("{0}\\fpsChart.tmp", CommonPaths.ConfigDirectory);
                    // FileMode.Create overwrites an earlier fpsChart.tmp, so every call reuses one
                    // file.
                    using (var fsChartImg = new FileStream(tempPath, FileMode.Create))
                    {
                        // Awaited inside the using block so the stream stays open until the PNG
                        // has been written.
                        await Dispatcher.InvokeAsync(() =>
                        {
                            // The size comes from ActualWidth and ActualHeight truncated to int;
                            // for example 870.6 becomes 870.
                            BitmapSource chartImage = FileIconHelper.RenderVisaulToBitmap(spFPSChart, (int)spFPSChart.ActualWidth, (int)spFPSChart.ActualHeight);
                            if (chartImage != null)
                            {
                                FileIconHelper.GenerateImage(chartImage, FileIconHelper.ImageFormat.PNG, fsChartImg);
                            }
                        });
                    }
                    return tempPath;
                }
                catch (Exception ex)
                {
                    // Failures from creating the file or from rendering all end up here.
                    LogService.Error("genarate fps chart failed:" + ex.Message + ex.StackTrace);
                    return "";
                }
            });
        }
    }
}
