/*
 * Code-behind for a game dashboard control that ties a view model to edit dialogs, two widget
 * regions, an FPS chart and a video player. The constructor hands the view model its callbacks
 * (chart image export, chart reference, stop playback), subscribes to its events and gives the two
 * regions names that are unique to this instance. Widgets are navigated into those regions once
 * the control is loaded and a game is present. Playback is driven by buttons and media events, and
 * a 500 ms timer copies the player position onto a progress bar and a label. Release removes both
 * regions from the region manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using MelraZo.Modules.Games.ViewModels;
using System.Timers;
using System.ComponentModel.Composition;
using MelraZo.Common.Common;
using System.Threading.Tasks;
using MelraZo.Common.Navigation;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Modules.Games.Models;
using MelraZo.Toolkit;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// GameDashboardView.xaml 的交互逻辑
    /// </summary>
    [Export("Games_GameDashboard"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GameDashboardView : UserControl, IRelease
    {
        /// <summary>
        /// deals info widget 的 region 名称
        /// </summary>
        private readonly string DealsInfoWidgetRegionName = "GameDashboardView_DealsInfoWidget";

        /// <summary>
        /// 构造函数
        /// </summary>
        [ImportingConstructor]
        public GameDashboardView(GameDashboardViewModel vm, IRegionManager regionManager)
        {
            InitializeComponent();
            DataContext = vm;
            this.vm = vm;
            // Lets the view model ask for the FPS chart as a PNG file; the returned task yields
            // the file path, or an empty string if creating the file failed.
            this.vm.GetFPSChartTempImgPath = GetFpsChartImgPath;
            this.vm.Fpschart = FpsChart;
            _regionManager = regionManager;

            // When FPS data arrives, the chart is filled on a worker task.
            vm.OnFpsDatasLoaded += this.Vm_OnFpsDatasLoaded;
            // The edit requests open the edit-game and edit-cover dialogs; their end calls the request back.
            vm.ShowEditGameRequest.Raised += (s, e) =>
                DialogService.Show(typeof(EditGameView), WindowStartupLocation.CenterOwner, (EditGameNotification)e.Context, n => e.Callback());
            vm.ShowEditGameCoverRequest.Raised += (s, e) =>
                DialogService.Show(typeof(EditGameCoverView), WindowStartupLocation.CenterOwner, (EditGameNotification)e.Context, n => e.Callback());
            // A change of Game can trigger the widget loads that the Loaded handler skipped
            // because no game was set yet.
            vm.PropertyChanged += Vm_PropertyChanged;
            // Gives the view model a way to stop playback and restore the poster view.
            vm.StopPlay = () => StopMedia();
            //根据时间刷新
            timer = new Timer();
            // With 500 ms, the played-time label and the progress bar refresh about twice a second
            // while the timer runs.
            timer.Interval = 500;
            timer.Elapsed += Timer_Elapsed;

            //不用的时候关闭
            Unloaded += (s, o) =>
            {
                timer.Stop();
            };

            //用时间做区别，防止重复
            DealsInfoWidgetRegionName = DealsInfoWidgetRegionName + DateTime.Now.Ticks;
            // Because the export is NonShared, each instance registers its own region; the tick
            // suffix keeps one instance's names from clashing with another's.
            RegionManager.SetRegionName(DealsInfoWidget, DealsInfoWidgetRegionName);

            zsilverWidgetRegionName = "Deals_GameRewardWidget" + DateTime.Now.Ticks;
            RegionManager.SetRegionName(zsilverContainer, zsilverWidgetRegionName);

            // Makes the region manager pick up the names just attached, so the later SetWidget
            // calls can find these regions.
            RegionManager.UpdateRegions();
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Release()
        {
            // The names must match the tick-suffixed ones built in the constructor, or the regions
            // stay registered.
            _regionManager.Regions.Remove(DealsInfoWidgetRegionName);
            _regionManager.Regions.Remove(zsilverWidgetRegionName);
        }

        private GameDashboardViewModel vm;
        private Timer timer;

        /// <summary>
        /// Hours appear only when the span reaches one hour, using TotalHours so they do not wrap
        /// at a day: 65 seconds gives "01:05", 1 h 5 min 7 s gives "01:05:07", 25 h gives
        /// "25:00:00".
        /// </summary>
        private string GetTimeString(TimeSpan time)
        {
            string ts = string.Empty;
            if (time.TotalHours >= 1)
            {
                ts = ts + ((int)time.TotalHours).ToString("00") + ":";
            }
            ts = ts + time.Minutes.ToString("00") + ":";
            ts += time.Seconds.ToString("00");
            return ts;
        }

        private Task<string> GetFpsChartImgPath()
        {
            return Task.Run(async () =>
             {
                 FileStream fsChartImg = null;
                 try
                 {
                     string tempPath = string.Format("{0}\\fpsChart.tmp", CommonPaths.ConfigDirectory);
                     // The stream is opened on the worker thread, but the chart is rendered and
                     // written on the UI thread below.
                     fsChartImg = new FileStream(tempPath, FileMode.OpenOrCreate);

                     // Rendering a visual must run on the dispatcher thread, so the render and the
                     // PNG write are marshalled there and awaited before the path is returned.
                     await Dispatcher.InvokeAsync(() =>
                     {
                         BitmapSource chartImage = null;
                         // A width of 0 means the chart has not been laid out yet, so a fixed
                         // 1366x434 size is used instead.
                         if (spFPSChart.ActualWidth > 0)
                         {
                             chartImage = FileIconHelper.RenderVisaulToBitmap(spFPSChart, (int)spFPSChart.ActualWidth, (int)spFPSChart.ActualHeight);
                         }
                         else
                         {
                             chartImage = FileIconHelper.RenderVisaulToBitmap(spFPSChart, 1366, 434);
                         }
                         if (chartImage != null)
                         {
                             FileIconHelper.GenerateImage(chartImage, FileIconHelper.ImageFormat.PNG, fsChartImg);
                             fsChartImg.Close();
                         }
                     });
                     return tempPath;
                 }
                 catch (Exception ex)
                 {
                     // Any failure, including one inside the UI-thread step, ends in an empty path
                     // for the caller to check.
                     Common.Logging.LogService.Error("genarate fps chart failed:" + ex.Message + ex.StackTrace);
                     return "";
                 }
                 finally
                 {
                     // Closes the stream whether or not the UI-thread step ran.
                     if (fsChartImg != null)
                     {
                         fsChartImg.Close();
                     }
                 }
             });
        }

        private void Vm_OnFpsDatasLoaded(object sender, EventArgs e)
        {
            // Nothing happens when no data is present.
            if (vm != null && vm.FPSDatas != null)
            {
                Common.Logging.LogService.Info("FPSChart  init Data count: " + vm.FPSDatas.Count);
                try
                {
                    // Init runs inside the worker task, so its exceptions are caught and logged
                    // there; the outer catch only covers starting the task.
                    Task.Run(() =>
                    {
                        FpsChart.LastPlayedTime = vm.Game.LastPlayedTime;

                        try
                        {
                            FpsChart.Init(vm.FPSDatas);
                        }
                        catch (Exception ex)
                        {
                            Common.Logging.LogService.Error("FpsChart.Init failed" + ex.Message + ex.StackTrace);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Common.Logging.LogService.Error("FpsChart.Init failed" + ex.Message + ex.StackTrace);
                }
            }
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Game matters here; each loader has its own flag, so later changes
            // do not navigate again once a widget is loaded.
            if (e.PropertyName == "Game")
            {
                LoadDealsGameInfoWidget();
                LoadZsilverWidget();
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadDealsGameInfoWidget();
            LoadZsilverWidget();
        }

        /// <summary>
        /// Set once the deals widget has been navigated into its region; never cleared.
        /// </summary>
        bool _isDealsInfoWidgetLoaded;
        /// <summary>
        /// 加载 deals game info widget
        /// </summary>
        private void LoadDealsGameInfoWidget()
        {
            // Called from both the Loaded handler and a Game change. The flag is set only after
            // these checks pass, so a call that finds no game can be retried later.
            if (!IsLoaded || _isDealsInfoWidgetLoaded)
            {
                return;
            }
            if (vm.Game == null)
            {
                return;
            }
            _isDealsInfoWidgetLoaded = true;

            var parameters = new NavigationParameters();
            // The widget receives the game name and is told the game is installed.
            parameters.Add("IsInstalledGame", true);
            parameters.Add("GameName", vm.Game.Name);
            NavigationService.SetWidget(DealsInfoWidgetRegionName, "Deals_GameInfoWidget", parameters);
        }

        /// <summary>
        /// Set once the zsilver widget has been navigated into its region; never cleared.
        /// </summary>
        bool _isZsilverWidgetLoaded;

        /// <summary>
        /// 加载游戏 zsilver 
        /// </summary>
        private void LoadZsilverWidget()
        {
            if (!IsLoaded || _isZsilverWidgetLoaded)
            {
                return;
            }
            if (vm.Game == null)
            {
                return;
            }
            // The widget needs a GameGUID, which is only reachable when Source is a Game; for any
            // other source the flag stays false and a later Game change tries again.
            if (vm.Game.Source is Game)
            {
                _isZsilverWidgetLoaded = true;

                var parameters = new NavigationParameters();
                parameters.Add("GameEntryID", ((Game)vm.Game.Source).ID.GameGUID);
                NavigationService.SetWidget(zsilverWidgetRegionName, "Deals_GameRewardWidget", parameters);
            }
        }

        private IRegionManager _regionManager;

        string zsilverWidgetRegionName;


        #region media

        private void mediaPlayer_MediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            StopMedia();
        }

        private void mediaPlayer_MediaFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            // StopMedia queues the same visibility changes through the dispatcher; setting them
            // here as well applies them at once.
            StopMedia();
            gdMediaBackground.Visibility = System.Windows.Visibility.Visible;
            gdMediaInfo.Visibility = System.Windows.Visibility.Visible;
            gdMediaPlayer.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void mediaPlayer_MediaOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // NaturalDuration.TimeSpan throws when the media has no known duration, hence the
                // try. Maximum is in seconds to match the Value set by Timer_Elapsed: a 2:30 clip
                // gives 150 and the label shows "02:30".
                pbProgress.Maximum = mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                TimeSpan ts = mediaPlayer.NaturalDuration.TimeSpan;
                textTotalTime.Text = GetTimeString(ts);
            }
            catch (Exception ex)
            {
                Common.Logging.LogService.Error("media open error :" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reached from the media end and failure events and from the view model's StopPlay
        /// delegate; the visibility changes go through BeginInvoke so they run on the UI thread.
        /// </summary>
        private void StopMedia()
        {
            //停止
            mediaPlayer?.Stop();
            timer?.Stop();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                gdMediaBackground.Visibility = System.Windows.Visibility.Visible;
                gdMediaInfo.Visibility = System.Windows.Visibility.Visible;
                gdMediaPlayer.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        private void PauseMedia()
        {
            mediaPlayer.Pause();
        }

        #endregion

        //触发play后播放
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // Hides the poster and info panels, shows the player, starts playback and the position
            // timer, and swaps the play button for pause.
            gdMediaBackground.Visibility = System.Windows.Visibility.Collapsed;
            gdMediaInfo.Visibility = System.Windows.Visibility.Collapsed;
            gdMediaPlayer.Visibility = System.Windows.Visibility.Visible;
            mediaPlayer.Play();
            btnPause.Visibility = System.Windows.Visibility.Visible;
            btnPlay.Visibility = System.Windows.Visibility.Collapsed;
            timer.Start();
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            // Swaps pause back to play; playback resumes through Button_Click, which also restarts
            // the timer.
            PauseMedia();
            btnPause.Visibility = System.Windows.Visibility.Collapsed;
            btnPlay.Visibility = System.Windows.Visibility.Visible;
        }

        private void gdMediaPlayer_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The player's control overlay is shown only while the pointer is over the player.
            gdMediaOperate.Visibility = System.Windows.Visibility.Visible;
        }

        private void gdMediaPlayer_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            gdMediaOperate.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so reading the player
            // position and updating controls is marshalled to the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //更新
                TimeSpan ts = mediaPlayer.Position;
                // Value is set in seconds, the same unit as the Maximum set in
                // mediaPlayer_MediaOpened.
                textPlayedTime.Text = GetTimeString(ts);
                pbProgress.Value = ts.TotalSeconds;
            }));
        }

        private void btnRemoveConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup that Button_Click_2 opens; this handler does nothing else.
            rzPopupRemoveStreamingAccount.IsOpen = false;
        }

        //删除游戏
        private void Button_Click_2(object sender, System.Windows.RoutedEventArgs e)
        {
            rzPopupRemoveStreamingAccount.IsOpen = true;
        }

        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The cover overlay is shown only while the pointer is over its grid.
            bdCover.Visibility = Visibility.Visible;
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            bdCover.Visibility = Visibility.Collapsed;
        }

        private void Grid_MouseEnter_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The FPS chart overlay is shown only while the pointer is over its grid.
            bdFpsCover.Visibility = Visibility.Visible;
        }

        private void Grid_MouseLeave_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            bdFpsCover.Visibility = Visibility.Collapsed;
        }
    }
}
