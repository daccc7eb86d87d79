/*
 * Drives the post-game summary dialog. When a PostGameNotification arrives, Init runs on a worker
 * thread and gathers the played game's peak FPS, the screenshots and videos captured since its
 * last play, and its Zsilver state. Those results pick a localized summary sentence and decide
 * which panels are shown, filling at most two slots and giving the second one a separator. The
 * Close and Navigate commands both end the interaction through CloseDialog, and they differ only
 * in whether the notification keeps its GameItem. When there is nothing to report, Init closes the
 * dialog itself on the UI thread.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Gamecaster.Interfaces;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Modules.Games.Models;
using Ixtelin.Toolkit.Language;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MelraZo.Modules.Games.ViewModels
{

    /// <summary>
    /// A new instance is created for each import, so each dialog starts with its own counts and
    /// visibility flags. The view reads these through property change notifications.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PostGameViewModel : DialogBase, ISystemNotification, IInteractionRequestAware, IRelease
    {
        /// <summary>
        /// Source of the peak FPS and of an FPS-based last played time. Init skips it when it is
        /// null.
        /// </summary>
        private IGamesService gamesService;

        /// <summary>
        /// Imported with AllowDefault, so it is null when nothing exports it. In that case both
        /// media counts stay at zero.
        /// </summary>
        private IGameCaster gamecasterService;

        /// <summary>
        /// Consulted only when Zsilver notifications are enabled in the configuration.
        /// </summary>
        private IDealsService dealsService;

        #region ZsilverSupported
        public const string ZsilverSupportedPropertyName = "ZsilverSupported";

        private bool _ZsilverSupported = false;

        #endregion

        #region IsShowFPSSpliter

        /// <summary>
        /// The splitter flags mark the panel that lands in the second visible slot and therefore
        /// needs a separator before it.
        /// </summary>
        public const string IsShowFPSSpliterPropertyName = "IsShowFPSSpliter";

        private bool _isShowFPSSpliter = false;


        #endregion

        #region IsShowVideoSpliter

        public const string IsShowVideoSpliterPropertyName = "IsShowVideoSpliter";

        private bool _isShowVideoSpliter = false;


        #endregion

        #region IsShowPicSpliter

        public const string IsShowPicSpliterPropertyName = "IsShowPicSpliter";

        private bool _isShowPicSpliter = false;

        #endregion

        #region IsShowFPS

        public const string IsShowFPSPropertyName = "IsShowFPS";

        private bool _isShowFPS = false;


        #endregion

        #region IsShowVideo

        public const string IsShowVideoPropertyName = "IsShowVideo";

        private bool _isShowVideo = false;


        #endregion

        #region IsShowPic

        public const string IsShowPicPropertyName = "IsShowPic";

        private bool _isShowPic = false;

        #endregion
        #region VideoStr

        public const string VideoStrPropertyName = "VideoStr";

        private string _videoStr;


        #endregion

        #region ScreenShotStr

        public const string ScreenShotStrPropertyName = "ScreenShotStr";

        private string _screenshotStr;

        #endregion

        #region Cover

        public const string CoverPropertyName = "Cover";

        private GameCover _cover;

        #endregion

        #region MaxFps

        public const string MaxFpsPropertyName = "MaxFps";

        /// <summary>
        /// Zero means there is no FPS record, and Init then leaves out both the FPS panel and the
        /// FPS part of the summary.
        /// </summary>
        private int _maxFps = 0;

        #endregion

        #region ScreenShotCount

        public const string ScreenShotCountPropertyName = "ScreenShotCount";

        private int _screenShotCount = 0;

        #endregion

        #region VideoCount

        public const string VideoCountPropertyName = "VideoCount";

        private int _videoCount = 0;

        #endregion

        #region Conclusion

        public const string ConclusionPropertyName = "Conclusion";

        /// <summary>
        /// Localized summary sentence. An empty value, together with no Zsilver support, makes Init
        /// close the dialog.
        /// </summary>
        private string _conclusion;

        #endregion

        #region IsDuringClose


        public const string IsDuringClosePropertyName = "IsDuringClose";

        /// <summary>
        /// True only while Close runs. This disables CloseCommand so a second close cannot
        /// re-enter.
        /// </summary>
        private bool _isDuringClose = false;


        #endregion

        #region CloseCommand

        private DelegateCommand _closeCommand = null;

        #endregion
        #region IsDuringNavigate


        public const string IsDuringNavigatePropertyName = "IsDuringNavigate";

        private bool _isDuringNavigate = false;


        #endregion

        #region NavigateCommand

        private DelegateCommand _navigateCommand = null;

        #endregion

        /// <summary>
        /// Only the games service is required. The gamecaster and deals services use AllowDefault,
        /// so either may arrive as null.
        /// </summary>
        [ImportingConstructor]
        public PostGameViewModel(IGamesService gameservice, [Import(AllowDefault = true)]IGameCaster gamecasterService, [Import(AllowDefault = true)]IDealsService dealsService) : base()
        {
            this.gamecasterService = gamecasterService;
            this.gamesService = gameservice;
            this.dealsService = dealsService;
        }

        #region Properties

        /// <summary>
        /// Every setter in this region compares against the stored value and raises a notification
        /// only on a real change. Repeated runs of Init with equal data therefore cause no extra UI
        /// updates.
        /// </summary>
        public bool ZsilverSupported
        {
            get { return _ZsilverSupported; }
            set { if (_ZsilverSupported != value) { _ZsilverSupported = value; OnPropertyChanged(ZsilverSupportedPropertyName); } }
        }

        public bool IsShowFPSSpliter
        {
            get { return _isShowFPSSpliter; }
            set { if (_isShowFPSSpliter != value) { _isShowFPSSpliter = value; OnPropertyChanged(IsShowFPSSpliterPropertyName); } }
        }

        public bool IsShowVideoSpliter
        {
            get { return _isShowVideoSpliter; }
            set { if (_isShowVideoSpliter != value) { _isShowVideoSpliter = value; OnPropertyChanged(IsShowVideoSpliterPropertyName); } }
        }

        public bool IsShowPicSpliter
        {
            get { return _isShowPicSpliter; }
            set { if (_isShowPicSpliter != value) { _isShowPicSpliter = value; OnPropertyChanged(IsShowPicSpliterPropertyName); } }
        }

        public bool IsShowFPS
        {
            get { return _isShowFPS; }
            set { if (_isShowFPS != value) { _isShowFPS = value; OnPropertyChanged(IsShowFPSPropertyName); } }
        }

        public bool IsShowVideo
        {
            get { return _isShowVideo; }
            set { if (_isShowVideo != value) { _isShowVideo = value; OnPropertyChanged(IsShowVideoPropertyName); } }
        }

        public bool IsShowPic
        {
            get { return _isShowPic; }
            set { if (_isShowPic != value) { _isShowPic = value; OnPropertyChanged(IsShowPicPropertyName); } }
        }

        public string VideoStr
        {
            get { return _videoStr; }
            set { if (_videoStr != value) { _videoStr = value; OnPropertyChanged(VideoStrPropertyName); } }
        }

        public string ScreenShotStr
        {
            get { return _screenshotStr; }
            set { if (_screenshotStr != value) { _screenshotStr = value; OnPropertyChanged(ScreenShotStrPropertyName); } }
        }

        public GameCover Cover
        {
            get { return _cover; }
            // Compared by reference through object casts, so any different GameCover instance
            // raises a notification even if its own equality would call it equal.
            set { if ((object)_cover != (object)value) { _cover = value; OnPropertyChanged(CoverPropertyName); } }
        }

        public int MaxFps
        {
            get { return _maxFps; }
            set { if (_maxFps != value) { _maxFps = value; OnPropertyChanged(MaxFpsPropertyName); } }
        }

        public int ScreenShotCount
        {
            get { return _screenShotCount; }
            set { if (_screenShotCount != value) { _screenShotCount = value; OnPropertyChanged(ScreenShotCountPropertyName); } }
        }

        public int VideoCount
        {
            get { return _videoCount; }
            set { if (_videoCount != value) { _videoCount = value; OnPropertyChanged(VideoCountPropertyName); } }
        }

        public string Conclusion
        {
            get { return _conclusion; }
            set { if (_conclusion != value) { _conclusion = value; OnPropertyChanged(ConclusionPropertyName); } }
        }

        #endregion


        #region IsDuringClose

        /// <summary>
        /// There is no setter; the value changes only through SetIsDuringClose.
        /// </summary>
        public bool IsDuringClose
        {
            get { return _isDuringClose; }
        }
        #endregion

        #region CloseCommand

        /// <summary>
        /// Created lazily on first access. RaiseCloseCanExecuteChanged relies on the field staying
        /// null until then.
        /// </summary>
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
        /// Closes without a result. CloseDialog(false) clears the notification's GameItem, so the
        /// receiver sees no game to act on.
        /// </summary>
        private void Close()
        {
            try
            {
                SetIsDuringClose(true);
                this.CloseDialog(false);
            }
            catch (Exception ex)
            {
                LogService.Error("Close failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                // Runs even after a logged failure, so the command is re-enabled in every case.
                SetIsDuringClose(false);
            }
        }

        private bool CanClose()
        {
            return !_isDuringClose;
        }

        private void SetIsDuringClose(bool isDuring)
        {
            // The field is set before CanExecuteChanged fires, so CanClose already sees the new
            // value when the command re-queries it.
            _isDuringClose = isDuring;
            RaiseCloseCanExecuteChanged();
            OnPropertyChanged(IsDuringClosePropertyName);
        }

        private void RaiseCloseCanExecuteChanged()
        {
            if (_closeCommand != null)
            {
                _closeCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion
        #region IsDuringNavigate

        public bool IsDuringNavigate
        {
            get { return _isDuringNavigate; }
        }
        #endregion

        #region NavigateCommand

        public ICommand NavigateCommand
        {
            get
            {
                if (_navigateCommand == null)
                {
                    _navigateCommand = new DelegateCommand(Navigate, CanNavigate);
                }
                return _navigateCommand;
            }
        }

        /// <summary>
        /// Same flow as Close but passes true, so the notification keeps its GameItem for whoever
        /// handles the finished interaction.
        /// </summary>
        private void Navigate()
        {
            try
            {
                SetIsDuringNavigate(true);
                this.CloseDialog(true);
            }
            catch (Exception ex)
            {
                LogService.Error("Navigate failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringNavigate(false);
            }
        }

        private bool CanNavigate()
        {
            return !_isDuringNavigate;
        }

        private void SetIsDuringNavigate(bool isDuring)
        {
            _isDuringNavigate = isDuring;
            RaiseNavigateCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigatePropertyName);
        }

        private void RaiseNavigateCanExecuteChanged()
        {
            if (_navigateCommand != null)
            {
                _navigateCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        /// <summary>
        /// Nothing awaits this async void override, so exceptions from Init must be caught here. A
        /// failed Init closes the dialog as a dismissal.
        /// </summary>
        protected override async void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            base.OnNotificationChanged(oldValue, newValue);       
            if (newValue is PostGameNotification)
            {
                try
                {
                    await Init();
                }
                catch (Exception ex)
                {
                    LogService.Error("init post game failed:" + ex.Message + ex.StackTrace);
                    this.CloseDialog(false);
                }
            }
            else
            {
                // Any other notification type cannot be summarised, so the dialog is dismissed
                // straight away.
                this.CloseDialog(false);
            }
           
        }

        private void CloseDialog(bool result)
        {
            // Marks the notification as closed through this view model on every path that calls
            // this method, including the automatic close from Init.
            if (this.Notification != null &&
              this.Notification is PostGameNotification)
            {
                (this.Notification as PostGameNotification).IsCloseByClick = true;
                // A false result clears the game so the receiver treats the close as a dismissal.
                if (!result)
                {
                    (this.Notification as PostGameNotification).GameItem = null;
                }
            }

            // Ends the interaction only when the host has assigned a callback.
            if (FinishInteraction != null)
            {
                FinishInteraction();
            }
        }


        /// <summary>
        /// Everything runs on a thread-pool thread, so property updates raise notifications off the
        /// UI thread. Only the final automatic close is marshalled back to the dispatcher.
        /// </summary>
        private async Task Init()
        {
            await Task.Run(() =>
            {
                AppConfig cfg = AppConfig.Instance;

                // Each flag needs the master notification switch plus its own category switch.
                // isShowGameData gates the FPS, screenshot and video parts, and isShowZsilver
                // gates the deals lookup.
                bool isShowGameData = cfg.SystemNotificationSettings.Enabled && cfg.SystemNotificationSettings.GameLaunchRelatedEnabled;
                bool isShowZsilver = cfg.SystemNotificationSettings.Enabled && cfg.SystemNotificationSettings.ZSilverRelatedEnabled;

                // The cast relies on OnNotificationChanged calling Init only for a
                // PostGameNotification.
                var game = (Notification as PostGameNotification).GameItem;
                Cover = game.Cover;

                // Sentinel earlier than the year 2000. If the games service fails or returns any
                // year before 2000, the game's own LastPlayedTime is used when counting media.
                DateTime lastPlayedTime = new DateTime(1990, 1, 1);

                if (gamesService != null)
                {
                    try
                    {
                        MaxFps = gamesService.GetMaxFps(game);
                        lastPlayedTime = gamesService.GetFpsLastplayedTime(game);

                    }
                    catch (Exception e)
                    {
                        LogService.Error("Get GetFpsRecords count failed" + e.Message + e.StackTrace);
                    }
                }

                if (gamecasterService != null)
                {
                    try
                    {
                        // Media are looked up by game name, not by game ID.
                        IEnumerable<MediaFileInfo> files = gamecasterService.GetMediaFiles(game.Name, MediaType.Auto);

                        if (files.Count() > 0)
                        {
                            // Same threshold as the sentinel, so any year before 2000 counts as
                            // having no FPS-based time.
                            if (lastPlayedTime.Year < 2000)
                            {
                                lastPlayedTime = game.LastPlayedTime;
                            }
                            // Only files created strictly after the last played time count, which
                            // excludes captures from earlier sessions. Anything that is not a
                            // VideoFileInfo counts as a screenshot.
                            IEnumerable<MediaFileInfo> pics = files.Where(i => i.CreationTime > lastPlayedTime && !(i is VideoFileInfo));
                            ScreenShotCount = pics.Count();

                            IEnumerable<MediaFileInfo> videos = files.Where(i => i.CreationTime > lastPlayedTime && (i is VideoFileInfo));
                            VideoCount = videos.Count();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("Get screenshot count failed" + ex.Message + ex.StackTrace);
                    }
                }

                // When Zsilver is disabled, ZsilverSupported is forced to false, so a value set by
                // an earlier notification cannot keep the Zsilver slot.
                if (isShowZsilver)
                {
                    try
                    {
                        ZsilverSupported = dealsService.IsGamePreClaimOrDuringClaimOrCliamed(game.ID.GameGUID);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("Get zsilver state failed" + ex.Message + ex.StackTrace);
                    }
                }
                else
                {
                    ZsilverSupported = false;
                }     

                Conclusion = string.Empty;
                // validCount works as a bit mask: FPS adds 4, screenshots add 2 and videos add 1.
                // Each of the seven non-empty combinations therefore selects its own resource
                // string.
                int validCount = 0;
                int datacount = 0;//Records count
                string videoRecords = string.Empty;
                string imageRecords = string.Empty;
                int[] pageIndexArray = new int[4] { 0, 0, 0, 0 /*0 index for zsilver;
                                                                  1 index for maxFps;
                                                                  2 index for video;
                                                               3 index for screenshot*/ };

                // datas holds the format arguments in the fixed order FPS, screenshots, videos,
                // and the placeholders of the selected resource string must follow that order.
                List<string> datas = new List<string>();
                // Zsilver takes a display slot but adds nothing to the summary sentence.
                if (ZsilverSupported)
                {
                    pageIndexArray[0] = 1;
                }
                if (MaxFps > 0 && isShowGameData)
                {                  
                    validCount += 4;
                    datacount++;
                    datas.Add(MaxFps.ToString());

                    pageIndexArray[1] = 1;
                }
                if (ScreenShotCount > 0 && isShowGameData)
                {
                    pageIndexArray[3] = 1;
                    validCount += 2;
                    datacount++;
                    // Singular wording for exactly one item and plural otherwise; for example, 3
                    // gives "3 " followed by the plural screenshot text.
                    imageRecords = ScreenShotCount.ToString() + " " +
                        (ScreenShotCount == 1 ? LanguageService.GetText("Gamecaster_ScreenShot") : LanguageService.GetText("Gamecaster_Recordings_Sceenshots"));
                    // Uppercase form of the same wording, used as the panel label.
                    ScreenShotStr = ScreenShotCount == 1 ? LanguageService.GetText("Gamecaster_ScreenShot", Ixtelin.Toolkit.Controls.TextCases.Upper)
                        : LanguageService.GetText("Gamecaster_Recordings_Sceenshots", Ixtelin.Toolkit.Controls.TextCases.Upper);
                    datas.Add(imageRecords);
                }
                if (VideoCount > 0 && isShowGameData) 
                {
                    pageIndexArray[2] = 1;
                    validCount += 1;
                    datacount++;
                    videoRecords = VideoCount.ToString() + " " +
                        (VideoCount == 1 ? LanguageService.GetText("Games_Video") : LanguageService.GetText("Gamecaster_Recordings_Videos"));
                    VideoStr = VideoCount == 1 ? LanguageService.GetText("Games_Video", Ixtelin.Toolkit.Controls.TextCases.Upper)
                        : LanguageService.GetText("Gamecaster_Recordings_Videos", Ixtelin.Toolkit.Controls.TextCases.Upper);
                    datas.Add(videoRecords);
                }
                // Example: MaxFps 60 and 2 videos with no screenshots give validCount 5. That
                // selects the key Games_PostGameInfo5 with the arguments "60" and "2" followed by
                // the plural video text.
                if (validCount != 0)
                {         
                    string desc = LanguageService.GetText(string.Format("Games_PostGameInfo{0}", validCount), Ixtelin.Toolkit.Controls.TextCases.None);
                    Conclusion = string.Format(desc, datas.ToArray());
                }

                // The panel flags are reset so the slot loop can derive them again.
                IsShowFPS = false;
                IsShowVideo = false;
                IsShowPic = false;

                int index = 0;
                // Walks the slots in the order Zsilver, FPS, video, screenshot, and shows the
                // first two that are flagged. This puts video before screenshots, unlike the
                // sentence arguments. Example: with no Zsilver and FPS, video and screenshots all
                // flagged, FPS comes first, video comes second with its splitter, and the
                // screenshot panel stays hidden.
                for (int i = 0; i < pageIndexArray.Length; i++)
                {
                    if (pageIndexArray[i] == 1)
                    {
                        index++;
                        // Slot 0 only takes up a position; Zsilver visibility comes from
                        // ZsilverSupported itself.
                        if (i != 0)
                        {
                            if (i == 1)
                            {
                                // A panel in the second slot gets the separator that divides it
                                // from the first.
                                if (index == 2)
                                {
                                    IsShowFPSSpliter = true;
                                }
                                IsShowFPS = true;
                            }

                            else if (i == 2)
                            {
                                if (index == 2)
                                {
                                    IsShowVideoSpliter = true;
                                }
                                IsShowVideo = true;
                            }
                            else if (i == 3)
                            {
                                if (index == 2)
                                {
                                    IsShowPicSpliter = true;
                                }
                                IsShowPic = true;
                            }
                        }
                        
                    }
                    // Stops once two slots are filled, so when Zsilver is present only one stat
                    // panel can appear.
                    if (index == 2)
                    {
                        break;
                    }
                }

                // With no sentence and no Zsilver there is nothing to show, so the dialog
                // dismisses itself.
                if (string.IsNullOrEmpty(Conclusion) && !ZsilverSupported)
                {
                    // CloseDialog calls FinishInteraction, so it is queued on the UI dispatcher
                    // rather than run on this worker thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => 
                    {
                        this.CloseDialog(false);
                    }));
                }
            });
         
        }
    }
}
