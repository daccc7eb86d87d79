/*
 * Backs a game detail page. It receives a local library game or a deals game through navigation,
 * wraps it in a GameItem, and exposes bindable details, the newest captured media, FPS records and
 * a set of commands. OnNavigatedTo loads the game, starts background loading of media, capture
 * config, reward support and FPS records, builds cover images, and subscribes to game deleted,
 * hidden, ended and setting-changed events. OnNavigatedFrom clears the cover images and undoes
 * those subscriptions. Each command pairs a private in-progress flag with its CanExecute, so a
 * command is disabled while its own earlier run is still going. Code outside this class supplies
 * the chart, a delegate that renders the chart to a temporary image file, and a StopPlay action,
 * and sharing, saving and the chart dialog all rely on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Gamecaster.Interfaces;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Modules.Games.Controls;
using MelraZo.Modules.Games.Models;
using MelraZo.Toolkit.Interactivity;

using GameMode = MelraZo.Interfaces.Deals.Modes;
using Deals = MelraZo.Interfaces.Deals;
using GameCasterCommon = Ixtelin.GameCaster.Common;

namespace MelraZo.Modules.Games.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for every import request instead of reusing one, so
    /// the state below belongs to a single page instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GameDashboardViewModel : PageBase
    {
        private IGamesService gameService;
        /// <summary>
        /// Imported with AllowDefault, so it can be null when no implementation is exported.
        /// InitDashBoardDatas skips the reward lookup in that case.
        /// </summary>
        private Deals.Interfaces.IDealsService dealsService;
        /// <summary>
        /// Also imported with AllowDefault. When it is null, InitDashBoardDatas skips both the
        /// media scan and the capture config copy.
        /// </summary>
        private IGameCaster gamecasterService;
        /// <summary>
        /// The constructor initialises this client for the imgur platform. For an Imgur share, the
        /// client's ShareCompleted event marks the end of the share, not the awaited SharePicture
        /// call.
        /// </summary>
        private IShareClient _imgurShareClient;
        /// <summary>
        /// Used for Twitter and Facebook. There, the awaited SharePicture call alone marks the end
        /// of the share, so those commands clear their flags in finally.
        /// </summary>
        private IShareService _shareService;
        private GameCasterCommon.InputInterface.IConfigManager _gamecasterConfigManager;
        /// <summary>
        /// True only while OnNavigatedTo copies the game's stored overlay state into IsOverlayOn.
        /// This keeps that first sync from being written back through ModifyGameOverlayOnState.
        /// </summary>
        private bool isSetting;
        private FPSChart fpschart;
        /// <summary>
        /// Chart control set from outside. The view model calls LoadBackground on it and reads CPU,
        /// GPU, Memory, Resolution, AVG, MIN and MAX from it for CSV export. Background loads use
        /// null-conditional calls, but SaveCSV needs it set.
        /// </summary>
        public FPSChart Fpschart
        {
            get { return fpschart; }
            set { fpschart = value; }
        }
        /// <summary>
        /// Asynchronously returns the path of a temporary image of the chart. Imgur, Twitter,
        /// Facebook and SaveImage all call it, and each stops without sharing or copying when it is
        /// null or returns an empty path.
        /// </summary>
        public Func<Task<string>> GetFPSChartTempImgPath;

        public  Action<FPSBackground> SetFpsBackground;

        /// <summary>
        /// Invoked when the main window becomes hidden and when leaving the page. Every call site
        /// uses a null-conditional call, so leaving it unset is allowed.
        /// </summary>
        public  Action StopPlay;

        /// <summary>
        /// The games service and both share parts are required imports, while the deals, capture
        /// and config imports may be null. FPSDatas starts as an empty list, so SaveCSV and
        /// FpsOperation see a non-null list before any records load.
        /// </summary>
        [ImportingConstructor]
        public GameDashboardViewModel(IGamesService gameService, IShareClient imgurShareClient, IShareService shareService,
            [Import(AllowDefault = true)] Deals.Interfaces.IDealsService dealsService,
            [Import(AllowDefault = true)] IGameCaster gamecasterService,
            [Import(AllowDefault = true)] GameCasterCommon.InputInterface.IConfigManager gamecastConfigService)
        {
            this.gameService = gameService;
            this.dealsService = dealsService;
            this.gamecasterService = gamecasterService;
            _gamecasterConfigManager = gamecastConfigService;
            FPSDatas = new List<FPSRecord>();
            _shareService = shareService;
            _imgurShareClient = imgurShareClient;
            // Init has to come before any SharePicture call on this client. The handler attached
            // next stays attached for the instance until OnNavigatedFrom removes it.
            _imgurShareClient.Init(ThirdpartPlatforms.Imgur);
            _imgurShareClient.ShareCompleted += _imgurShareClient_ShareCompleted;
        }

        /// <summary>
        /// The <see cref="FPSAvailable" /> property's name.
        /// </summary>
        public const string FPSAvailablePropertyName = "FPSAvailable";

        private bool _fpsAvailable = false;

        /// <summary>
        /// Sets and gets the FPSAvailable property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool FPSAvailable
        {
            get
            {
                return _fpsAvailable;
            }
            set
            {
                // Assigning the same value returns early, so PropertyChanged fires only on a real
                // change. Every settable property in this class follows this pattern.
                if (_fpsAvailable == value)
                {
                    return;
                }
                _fpsAvailable = value;
                OnPropertyChanged(FPSAvailablePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="GamecasterConfig" /> property's name.
        /// </summary>
        public const string GamecasterConfigPropertyName = "GamecasterConfig";

        /// <summary>
        /// Filled from the capture service's Config during dashboard loading. It stays null when
        /// that service was not imported.
        /// </summary>
        private GameCasterCommon.Configs.AllConfig _gamecasterConfig = null;

        /// <summary>
        /// Sets and gets the GamecasterConfig property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public GameCasterCommon.Configs.AllConfig GamecasterConfig
        {
            get
            {
                return _gamecasterConfig;
            }
            set
            {
                if (_gamecasterConfig == value)
                {
                    return;
                }
                _gamecasterConfig = value;
                OnPropertyChanged(GamecasterConfigPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsVideo" /> property's name.
        /// </summary>
        public const string IsVideoPropertyName = "IsVideo";

        /// <summary>
        /// Set by InitDashBoardDatas. It is true when the newest media file is a VideoFileInfo and
        /// false for any other media type.
        /// </summary>
        private bool _isVideo = false;

        /// <summary>
        /// Sets and gets the IsVideo property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsVideo
        {
            get
            {
                return _isVideo;
            }

            set
            {
                if (_isVideo == value)
                {
                    return;
                }
                _isVideo = value;
                OnPropertyChanged(IsVideoPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Game" /> property's name.
        /// </summary>
        public const string GamePropertyName = "Game";

        /// <summary>
        /// The wrapped item for the page. Nearly every command and event handler dereferences it
        /// and its Source, which holds either a local Game or a deals game, so most of them expect
        /// navigation to have set it.
        /// </summary>
        private GameItem _game = null;

        /// <summary>
        /// Sets and gets the Game property.
        /// </summary>
        public GameItem Game
        {
            get
            {
                return _game;
            }
            set
            {
                if (_game == value)
                {
                    return;
                }
                _game = value;
                OnPropertyChanged(GamePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="GameName" /> property's name.
        /// </summary>
        public const string GameNamePropertyName = "GameName";

        /// <summary>
        /// Set in OnNavigatedTo to the item's name converted with ToUpper, e.g. a name "Half Moon"
        /// is shown as "HALF MOON".
        /// </summary>
        private string _gameName = null;

        /// <summary>
        /// Sets and gets the GameName property.
        /// </summary>
        public string GameName
        {
            get
            {
                return _gameName;
            }
            set
            {
                if (_gameName == value)
                {
                    return;
                }
                _gameName = value;
                OnPropertyChanged(GameNamePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DealsGame" /> property's name.
        /// </summary>
        public const string DealsGamePropertyName = "DealsGame";

        /// <summary>
        /// OnNavigatedTo writes this field directly, so navigation does not raise a DealsGame
        /// change notification.
        /// </summary>
        private GameMode.Game _dealsGame = null;

        /// <summary>
        /// Sets and gets the DealsGame property.
        /// </summary>
        public GameMode.Game DealsGame
        {
            get
            {
                return _dealsGame;
            }
            set
            {
                if (_dealsGame == value)
                {
                    return;
                }
                _dealsGame = value;
                OnPropertyChanged(DealsGamePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsOverlayOn" /> property's name.
        /// </summary>
        public const string IsOverlayOnPropertyName = "IsOverlayOn";

        private bool _isOverlayOn = false;

        /// <summary>
        /// Sets and gets the IsOverlayOn property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsOverlayOn
        {
            get
            {
                return _isOverlayOn;
            }
            set
            {
                if (_isOverlayOn == value)
                {
                    return;
                }
                _isOverlayOn = value;
                // The service is written only outside the first sync from navigation and only when
                // the service exists. A failed write is logged, and the new value stays in place
                // and is still announced below.
                if (!isSetting && gameService != null)
                {

                    try
                    {
                        gameService.ModifyGameOverlayOnState(Game.Source as Game, _isOverlayOn);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("Modify isOverlayOn failed:" + Game.Name + "   " + ex.Message + ex.StackTrace);
                    }

                }
                OnPropertyChanged(IsOverlayOnPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="FPSDatas" /> property's name.
        /// </summary>
        public const string FPSDatasPropertyName = "FPSDatas";

        /// <summary>
        /// InitFPSDatas replaces this list with whatever the service returns, which can be null.
        /// SaveCSV and FpsOperation check for null before using it.
        /// </summary>
        private List<FPSRecord> _fpsDatas = null;

        /// <summary>
        /// Sets and gets the FPSDatas property.
        /// </summary>
        public List<FPSRecord> FPSDatas
        {
            get
            {
                return _fpsDatas;
            }
            set
            {
                if (_fpsDatas == value)
                {
                    return;
                }
                _fpsDatas = value;
                OnPropertyChanged(FPSDatasPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="HasFPSDatas" /> property's name.
        /// </summary>
        public const string HasFPSDatasPropertyName = "HasFPSDatas";

        /// <summary>
        /// Derived in InitFPSDatas. It is true only when the loaded records span at least five
        /// seconds from the first record.
        /// </summary>
        private bool _hasFPSDatas = false;

        /// <summary>
        /// Sets and gets the HasFPSDatas property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool HasFPSDatas
        {
            get
            {
                return _hasFPSDatas;
            }
            set
            {
                if (_hasFPSDatas == value)
                {
                    return;
                }
                _hasFPSDatas = value;
                OnPropertyChanged(HasFPSDatasPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="GPU" /> property's name.
        /// </summary>
        public const string GPUPropertyName = "GPU";

        /// <summary>
        /// These four system fields start as "-". SaveCSV writes the chart's own CPU, GPU, memory
        /// and resolution values, not these properties.
        /// </summary>
        private string _gpu = "-";

        /// <summary>
        /// The <see cref="CPU" /> property's name.
        /// </summary>
        public const string CPUPropertyName = "CPU";

        private string _cpu = "-";

        /// <summary>
        /// The <see cref="Resolution" /> property's name.
        /// </summary>
        public const string ResolutionPropertyName = "Resolution";

        private string _resolution = "-";

        /// <summary>
        /// The <see cref="Memory" /> property's name.
        /// </summary>
        public const string MemoryPropertyName = "Memory";

        private string _memory = "-";

        /// <summary>
        /// Sets and gets the GPU property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string GPU
        {
            get
            {
                return _gpu;
            }
            set
            {
                if (_gpu == value)
                {
                    return;
                }
                _gpu = value;
                OnPropertyChanged(GPUPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the CPU property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CPU
        {
            get
            {
                return _cpu;
            }
            set
            {
                if (_cpu == value)
                {
                    return;
                }
                _cpu = value;
                OnPropertyChanged(CPUPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the Resolution property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Resolution
        {
            get
            {
                return _resolution;
            }
            set
            {
                if (_resolution == value)
                {
                    return;
                }
                _resolution = value;
                OnPropertyChanged(ResolutionPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the Memory property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Memory
        {
            get
            {
                return _memory;
            }
            set
            {
                if (_memory == value)
                {
                    return;
                }
                _memory = value;
                OnPropertyChanged(MemoryPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="HasMedia" /> property's name.
        /// </summary>
        public const string HasMediaPropertyName = "HasMedia";

        /// <summary>
        /// InitDashBoardDatas fills this and the media fields below from the newest existing
        /// capture file. A later scan that finds nothing does not clear them, so earlier values
        /// remain.
        /// </summary>
        private bool _hasMedia = false;

        /// <summary>
        /// The <see cref="MediaPath" /> property's name.
        /// </summary>
        public const string MediaPathPropertyName = "MediaPath";

        private string _mediaPath = null;

        /// <summary>
        /// The <see cref="MediaThumb" /> property's name.
        /// </summary>
        public const string MediaThumbPropertyName = "MediaThumb";

        /// <summary>
        /// For a video, this is the thumbnail the capture service reports, which may be null. For a
        /// picture, it is the picture's own path.
        /// </summary>
        private string _mediaThumb = null;

        /// <summary>
        /// The <see cref="MediaName" /> property's name.
        /// </summary>
        public const string MediaNamePropertyName = "MediaName";

        private string _mediaName = null;

        /// <summary>
        /// The <see cref="MediaCreateTime" /> property's name.
        /// </summary>
        public const string MediaCreateTimePropertyName = "MediaCreateTime";

        /// <summary>
        /// Holds default(DateTime) until a media file is found. After that it takes the file's
        /// creation time as read from the file system.
        /// </summary>
        private DateTime _mediaCreateTiem = default(DateTime);

        /// <summary>
        /// Sets and gets the HasMedia property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool HasMedia
        {
            get
            {
                return _hasMedia;
            }
            set
            {
                if (_hasMedia == value)
                {
                    return;
                }
                _hasMedia = value;
                OnPropertyChanged(HasMediaPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the MediaPath property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string MediaPath
        {
            get
            {
                return _mediaPath;
            }
            set
            {
                if (_mediaPath == value)
                {
                    return;
                }
                _mediaPath = value;
                OnPropertyChanged(MediaPathPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the MediaThumb property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string MediaThumb
        {
            get
            {
                return _mediaThumb;
            }
            set
            {
                if (_mediaThumb == value)
                {
                    return;
                }
                _mediaThumb = value;
                OnPropertyChanged(MediaThumbPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the MediaName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string MediaName
        {
            get
            {
                return _mediaName;
            }
            set
            {
                if (_mediaName == value)
                {
                    return;
                }
                _mediaName = value;
                OnPropertyChanged(MediaNamePropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the MediaCreateTime property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public DateTime MediaCreateTime
        {
            get
            {
                return _mediaCreateTiem;
            }
            set
            {
                if (_mediaCreateTiem == value)
                {
                    return;
                }
                _mediaCreateTiem = value;
                OnPropertyChanged(MediaCreateTimePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsZsilverSupported" /> property's name.
        /// </summary>
        public const string IsZsilverSupportedPropertyName = "IsZsilverSupported";

        /// <summary>
        /// Asked of the deals service by the game's GUID during dashboard loading. It stays false
        /// when that service was not imported.
        /// </summary>
        private bool _isZsilverSupported = false;

        /// <summary>
        /// Sets and gets the IsZsilverSupported property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsZsilverSupported
        {
            get
            {
                return _isZsilverSupported;
            }
            set
            {
                if (_isZsilverSupported == value)
                {
                    return;
                }
                _isZsilverSupported = value;
                OnPropertyChanged(IsZsilverSupportedPropertyName);
            }
        }

        /// <summary>
        /// Handlers of this request receive an EditGameNotification carrying the current Game. They
        /// can set its Result to false to report failure, which EditGameCover turns into a message
        /// box.
        /// </summary>
        private readonly InteractionRequest<EditGameNotification> _showEditGameCoverRequest = new InteractionRequest<EditGameNotification>();
        public InteractionRequest<EditGameNotification> ShowEditGameCoverRequest
        {
            get { return _showEditGameCoverRequest; }
        }

        /// <summary>
        /// Same contract as the cover request, raised by EditGameCommand with the edit-game title.
        /// </summary>
        private readonly InteractionRequest<EditGameNotification> _showEditGameRequest = new InteractionRequest<EditGameNotification>();
        public InteractionRequest<EditGameNotification> ShowEditGameRequest
        {
            get { return _showEditGameRequest; }
        }

        #region Remove

        /// <summary>
        /// The <see cref="IsDuringRemove" /> property's name.
        /// </summary>
        public const string IsDuringRemovePropertyName = "IsDuringRemove";

        /// <summary>
        /// While true, CanRemove disables RemoveCommand, including across the awaited service calls
        /// inside Remove.
        /// </summary>
        private bool _isDuringRemove = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="RemoveCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringRemove
        {
            // Read-only for bindings. Only SetIsDuringRemove changes it, and that setter also
            // re-queries the command and raises PropertyChanged.
            get
            {
                return _isDuringRemove;
            }
        }

        /// <summary>
        /// The <see cref="RemoveCommand" /> property's name.
        /// </summary>
        public const string RemoveCommandPropertyName = "RemoveCommand";

        private DelegateCommand _removeCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="RemoveCommand" /> property.
        /// </summary>
        public ICommand RemoveCommand
        {
            // Created on first read. Until then, RaiseRemoveCanExecuteChanged has no command to
            // notify.
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new DelegateCommand(Remove, CanRemove);
                }
                return _removeCommand;
            }
        }

        /// <summary>
        /// Async void so the command can start it. Every exception is caught, and the finally
        /// clears the flag only after the awaited service call completes, not when the first await
        /// yields.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// Remove the game.
        /// </summary>
        private async void Remove()
        {
            try
            {
                SetIsDuringRemove(true);
                // A deals game is not deleted here: it is marked as not owned, and the page then
                // goes back. A local game goes to RemoveGameAsync with no navigation here;
                // OnGameDeleted goes back when a GameDeletedEvent for this game arrives.
                var dealsGame = Game.Source as GameMode.Game;
                if (dealsGame != null)
                {
                    try
                    {
                        //sligthly change to remove deals method, we just set is owned to false
                        await dealsService.SetGameIsUserOwnedAsync(dealsGame, false);

                        // Goes back only when the history allows it. Otherwise the page stays open
                        // after the deals game has been marked not owned.
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                            NavigationService.ClearForward();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("Remove deals Game failed " + dealsGame.Name + ex.Message + ex.StackTrace);
                    }
                }
                else
                {
                    var g = Game.Source as Game;
                    if (g != null)
                    {
                        try
                        {
                            // A failure of this service call is logged under the game's name and
                            // does not propagate. The outer catch covers failures before the
                            // branch, such as a Game that is null.
                            await gameService.RemoveGameAsync(g);
                        }
                        catch (Exception ex)
                        {
                            LogService.Error("RemoveGame failed " + g.Name + ex.Message + ex.StackTrace);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                LogService.Error("Remove Game Failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringRemove(false);
            }
        }

        private bool CanRemove()
        {
            // Only the in-progress flag decides; the kind of game does not affect availability.
            return !_isDuringRemove;
        }

        /// <summary>
        /// Sets and gets the <see cref="IsDuringRemove" />.
        /// </summary>
        private void SetIsDuringRemove(bool isDuring)
        {
            // The field is set before CanExecuteChanged is raised, so CanRemove reads the new
            // value when the command re-queries it.
            _isDuringRemove = isDuring;
            RaiseRemoveCanExecuteChanged();
            OnPropertyChanged(IsDuringRemovePropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="RemoveCommand"/> to be raised.
        /// </summary>
        private void RaiseRemoveCanExecuteChanged()
        {
            // The command is null only if RemoveCommand was never read, in which case no binding
            // is waiting on it.
            if (_removeCommand != null)
            {
                _removeCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region EditGameCover

        /// <summary>
        /// The <see cref="IsDuringEditGameCover" /> property's name.
        /// </summary>
        public const string IsDuringEditGameCoverPropertyName = "IsDuringEditGameCover";

        /// <summary>
        /// While true, CanEditGameCover disables the cover command.
        /// </summary>
        private bool _isDuringEditGameCover = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="EditGameCoverCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringEditGameCover
        {
            get
            {
                return _isDuringEditGameCover;
            }
        }

        /// <summary>
        /// The <see cref="EditGameCoverCommand" /> property's name.
        /// </summary>
        public const string EditGameCoverCommandPropertyName = "EditGameCoverCommand";

        private DelegateCommand _editGameCoverCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="EditGameCoverCommand" /> property.
        /// </summary>
        public ICommand EditGameCoverCommand
        {
            get
            {
                if (_editGameCoverCommand == null)
                {
                    // The command is built lazily here and re-queried by
                    // RaiseEditGameCoverCanExecuteChanged.
                    _editGameCoverCommand = new DelegateCommand(EditGameCover, CanEditGameCover);
                }
                return _editGameCoverCommand;
            }
        }

        /// <summary>
        /// obj.Result starts as true, so a handler that leaves it untouched counts as success. Only
        /// a handler that sets it to false brings up the localized failure message. The flag is
        /// cleared right after Raise returns, whether or not the callback has run by then.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]
        /// <summary>
        /// Open the edit cover dialog
        /// </summary>
        private void EditGameCover()
        {
            try
            {
                SetIsDuringEditGameCover(true);

                var obj = new MelraZo.Modules.Games.Models.EditGameNotification();
                obj.Result = true;
                obj.Item = Game;

                obj.Title = LanguageService.GetText("Games_EditCover", TextCases.FirstUpper);

                ShowEditGameCoverRequest.Raise(obj, n =>
                {
                    if (!n.Result)
                    {
                        var notification = new Notification { Title = LanguageService.GetText("Games_EditCover"), Content = LanguageService.GetText("Games_AddGameFailed") };
                        MelraZoMessageBox.Show(notification);
                    }
                }
                );
            }
            catch (Exception ex)
            {
                LogService.Error("open edit game cover win failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringEditGameCover(false);
            }
        }

        private bool CanEditGameCover()
        {
            // Besides the flag, it needs a loaded Game whose Cover is set. With no game yet, the
            // command is disabled instead of failing.
            return !_isDuringEditGameCover && Game != null && Game.Cover != null;
        }

        /// <summary>
        /// Sets and gets the IsDuringEditGameCover.
        /// </summary>
        private void SetIsDuringEditGameCover(bool isDuring)
        {
            _isDuringEditGameCover = isDuring;
            RaiseEditGameCoverCanExecuteChanged();
            OnPropertyChanged(IsDuringEditGameCoverPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="EditGameCoverCommand"/> to be raised.
        /// </summary>
        private void RaiseEditGameCoverCanExecuteChanged()
        {
            if (_editGameCoverCommand != null)
            {
                _editGameCoverCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region EditGame

        /// <summary>
        /// The <see cref="IsDuringEditGame" /> property's name.
        /// </summary>
        public const string IsDuringEditGamePropertyName = "IsDuringEditGame";

        /// <summary>
        /// While true, CanEditGame disables the edit-game command.
        /// </summary>
        private bool _isDuringEditGame = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="EditGameCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringEditGame
        {
            get
            {
                return _isDuringEditGame;
            }
        }

        /// <summary>
        /// The <see cref="EditGameCommand" /> property's name.
        /// </summary>
        public const string EditGameCommandPropertyName = "EditGameCommand";

        private DelegateCommand _editGameCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="EditGameCommand" /> property.
        /// </summary>
        public ICommand EditGameCommand
        {
            get
            {
                if (_editGameCommand == null)
                {
                    _editGameCommand = new DelegateCommand(EditGame, CanEditGame);
                }
                return _editGameCommand;
            }
        }
        /// <summary>
        /// Same flow as EditGameCover, but with the edit-game title and request. It shows the same
        /// add-game-failed text when the handler reports Result false. Unlike the cover command,
        /// CanEditGame does not look at Game.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]
        /// <summary>
        /// Open the edit game dialog.
        /// </summary>
        private void EditGame()
        {
            try
            {
                SetIsDuringEditGame(true);

                var obj = new MelraZo.Modules.Games.Models.EditGameNotification();
                obj.Result = true;
                obj.Item = Game;

                obj.Title = LanguageService.GetText("Games_EditGame", TextCases.FirstUpper);

                ShowEditGameRequest.Raise(obj, n =>
                {
                    if (!n.Result)
                    {
                        var notification = new Notification { Title = LanguageService.GetText("Games_EditGame"), Content = LanguageService.GetText("Games_AddGameFailed") };
                        MelraZoMessageBox.Show(notification);
                    }
                }
                );
            }
            catch (Exception ex)
            {
                LogService.Error("open edit game win failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringEditGame(false);
            }
        }

        private bool CanEditGame()
        {
            // Only the flag decides, so the command stays enabled even before Game is set.
            return !_isDuringEditGame;
        }

        /// <summary>
        /// Sets and gets the IsDuringEditGame.
        /// </summary>
        private void SetIsDuringEditGame(bool isDuring)
        {
            _isDuringEditGame = isDuring;
            RaiseEditGameCanExecuteChanged();
            OnPropertyChanged(IsDuringEditGamePropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="EditGameCommand"/> to be raised.
        /// </summary>
        private void RaiseEditGameCanExecuteChanged()
        {
            if (_editGameCommand != null)
            {
                _editGameCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Install

        /// <summary>
        /// The <see cref="IsDuringInstall" /> property's name.
        /// </summary>
        public const string IsDuringInstallPropertyName = "IsDuringInstall";

        /// <summary>
        /// While true, CanInstall disables InstallCommand.
        /// </summary>
        private bool _isDuringInstall = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="InstallCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringInstall
        {
            get
            {
                return _isDuringInstall;
            }
        }

        /// <summary>
        /// The <see cref="InstallCommand" /> property's name.
        /// </summary>
        public const string InstallCommandPropertyName = "InstallCommand";

        private DelegateCommand _installCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="InstallCommand" /> property.
        /// </summary>
        public ICommand InstallCommand
        {
            get
            {
                if (_installCommand == null)
                {
                    _installCommand = new DelegateCommand(Install, CanInstall);
                }
                return _installCommand;
            }
        }
        /// <summary>
        /// Opens the best deal's source URL with explorer.exe, for deals games only. For a local
        /// game, or a deal without a source URL, the method only sets and clears the flag.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// jump to sourceUrl to Install this deal game.
        /// </summary>
        private void Install()
        {
            try
            {
                SetIsDuringInstall(true);
                var dealsGame = Game.Source as GameMode.Game;
                if (dealsGame != null&&!string.IsNullOrEmpty(dealsGame.BestDeal.SourceUrl))
                {
                    Process.Start("explorer.exe", dealsGame.BestDeal.SourceUrl);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Open game install url failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringInstall(false);
            }
        }

        private bool CanInstall()
        {
            // Disabled for a deals game whose best deal has an empty source URL. A local game's
            // Source fails the as-cast, so for it only the flag decides. It reads Game, so Game is
            // expected to be set whenever the command is queried.
            var deal = Game.Source as GameMode.Game;
            if (deal != null && string.IsNullOrEmpty(deal.BestDeal.SourceUrl))
                return false;
            return !_isDuringInstall;
        }

        /// <summary>
        /// Sets and gets the IsDuringInstall.
        /// </summary>
        private void SetIsDuringInstall(bool isDuring)
        {
            _isDuringInstall = isDuring;
            RaiseInstallCanExecuteChanged();
            OnPropertyChanged(IsDuringInstallPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="InstallCommand"/> to be raised.
        /// </summary>
        private void RaiseInstallCanExecuteChanged()
        {
            if (_installCommand != null)
            {
                _installCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region InstallSteam

        /// <summary>
        /// The <see cref="IsDuringInstallSteam" /> property's name.
        /// </summary>
        public const string IsDuringInstallSteamPropertyName = "IsDuringInstallSteam";

        /// <summary>
        /// While true, CanInstallSteam disables InstallSteamCommand.
        /// </summary>
        private bool _isDuringInstallSteam = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="InstallSteamCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringInstallSteam
        {
            get
            {
                return _isDuringInstallSteam;
            }
        }

        /// <summary>
        /// The <see cref="InstallSteamCommand" /> property's name.
        /// </summary>
        public const string InstallSteamCommandPropertyName = "InstallSteamCommand";

        private DelegateCommand _installSteamCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="InstallSteamCommand" /> property.
        /// </summary>
        public ICommand InstallSteamCommand
        {
            get
            {
                if (_installSteamCommand == null)
                {
                    _installSteamCommand = new DelegateCommand(InstallSteam, CanInstallSteam);
                }
                return _installSteamCommand;
            }
        }
        /// <summary>
        /// Install flow for Steam deals. If a Steam client is present and the source URL has the
        /// expected shape, it starts a steam install link directly. Otherwise it falls back to
        /// opening the source URL with explorer.exe. The finally clears the flag on every path,
        /// including the early return.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// InstallSteam
        /// </summary>
        private void InstallSteam()
        {
            try
            {
                SetIsDuringInstallSteam(true);
                var dealsGame = Game.Source as GameMode.Game;
                if (dealsGame != null)
                {
                    // Only deals whose best deal is on the Steam platform are handled. Other
                    // platforms, and local games, do nothing.
                    if (dealsGame.BestDeal.Platform == GameMode.GamePlatforms.Steam)//steamkey
                    {
                        // The install link is tried only when PCInfoHelper reports Steam as
                        // installed. The method returns right after a successful start, and the
                        // finally still runs.
                        if (PCInfoHelper.SteamInstalled())
                        {
                            string url = @"steam://install/{0}";
                            if (!string.IsNullOrEmpty(dealsGame.BestDeal.SourceUrl))
                            {
                                string[] temp = dealsGame.BestDeal.SourceUrl.Split('/');
                                if (temp.Length == 6)
                                {
                                    url = string.Format(url, temp[4]);
                                    try
                                    {
                                        Process.Start(url);
                                        return;
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed start of the steam link is logged, and control
                                        // falls through to opening the source URL.
                                        LogService.Error("Install steam error :" + url + ex.Message + ex.StackTrace);
                                    }
                                }
                            }
                        }
                        // Reached when Steam is not detected, the URL does not split into six
                        // parts, or the steam link failed to start.
                        if (!string.IsNullOrEmpty(dealsGame.BestDeal.SourceUrl))
                        {
                            Process.Start("explorer.exe", dealsGame.BestDeal.SourceUrl);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogService.Error("InstallSteam failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringInstallSteam(false);
            }
        }

        private bool CanInstallSteam()
        {
            return !_isDuringInstallSteam;
        }

        /// <summary>
        /// Sets and gets the IsDuringInstallSteam.
        /// </summary>
        private void SetIsDuringInstallSteam(bool isDuring)
        {
            _isDuringInstallSteam = isDuring;
            RaiseInstallSteamCanExecuteChanged();
            OnPropertyChanged(IsDuringInstallSteamPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="InstallSteamCommand"/> to be raised.
        /// </summary>
        private void RaiseInstallSteamCanExecuteChanged()
        {
            if (_installSteamCommand != null)
            {
                _installSteamCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Navigate

        /// <summary>
        /// The <see cref="IsDuringNavigate" /> property's name.
        /// </summary>
        public const string IsDuringNavigatePropertyName = "IsDuringNavigate";

        /// <summary>
        /// While true, CanNavigate disables NavigateCommand for every parameter value.
        /// </summary>
        private bool _isDuringNavigate = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="NavigateCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringNavigate
        {
            get
            {
                return _isDuringNavigate;
            }
        }

        /// <summary>
        /// The <see cref="NavigateCommand" /> property's name.
        /// </summary>
        public const string NavigateCommandPropertyName = "NavigateCommand";

        private DelegateCommand<string> _navigateCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="NavigateCommand" /> property.
        /// </summary>
        public ICommand NavigateCommand
        {
            get
            {
                if (_navigateCommand == null)
                {
                    // The command takes a string parameter from the binding, which Navigate
                    // matches against fixed view names.
                    _navigateCommand = new DelegateCommand<string>(Navigate, CanNavigate);
                }
                return _navigateCommand;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// Navigate to vedios or screenshots
        /// </summary>
        private void Navigate(string e)
        {
            try
            {
                SetIsDuringNavigate(true);

                // The parameter is matched case-sensitively against "Media" and "Gamecaster". Any
                // other string does nothing, and a null parameter throws inside the try and is
                // logged.
                if (e.Equals("Media"))
                {
                    NavigationService.Navigate("Gamecaster", "Gamecaster_Media", "Gamecaster_Media");
                }
                else if (e.Equals("Gamecaster"))
                {
                    NavigationService.Navigate("Gamecaster", "Gamecaster_InGame", "Gamecaster_InGame");
                }
            }
            catch (Exception ex)
            {
                LogService.Error("navigate failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringNavigate(false);
            }
        }

        private bool CanNavigate(string e)
        {
            // The parameter is ignored; only the flag decides.
            return !_isDuringNavigate;
        }

        /// <summary>
        /// Sets and gets the IsDuringNavigate.
        /// </summary>
        private void SetIsDuringNavigate(bool isDuring)
        {
            _isDuringNavigate = isDuring;
            RaiseNavigateCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigatePropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="NavigateCommand"/> to be raised.
        /// </summary>
        private void RaiseNavigateCanExecuteChanged()
        {
            if (_navigateCommand != null)
            {
                _navigateCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region NavigateDetailDLC

        /// <summary>
        /// The <see cref="IsDuringNavigateDetailDLC" /> property's name.
        /// </summary>
        public const string IsDuringNavigateDetailDLCPropertyName = "IsDuringNavigateDetailDLC";

        private bool _isDuringNavigateDetailDLC = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="NavigateDetailDLCCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringNavigateDetailDLC
        {
            get
            {
                return _isDuringNavigateDetailDLC;
            }
        }

        /// <summary>
        /// The <see cref="NavigateDetailDLCCommand" /> property's name.
        /// </summary>
        public const string NavigateDetailDLCCommandPropertyName = "NavigateDetailDLCCommand";

        private DelegateCommand<object> _navigateDetailDLCCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="NavigateDetailDLCCommand" /> property.
        /// </summary>
        public ICommand NavigateDetailDLCCommand
        {
            get
            {
                if (_navigateDetailDLCCommand == null)
                {
                    _navigateDetailDLCCommand = new DelegateCommand<object>(NavigateDetailDLC, CanNavigateDetailDLC);
                }
                return _navigateDetailDLCCommand;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]
        /// <summary>
        /// NavigateDetailDLC
        /// </summary>
        private void NavigateDetailDLC(object e)
        {
            try
            {
                SetIsDuringNavigateDetailDLC(true);
            }
            catch (Exception ex)
            {
                LogService.Error("NavigateDetailDLC failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringNavigateDetailDLC(false);
            }
        }

        private bool CanNavigateDetailDLC(object e)
        {
            return !_isDuringNavigateDetailDLC;
        }

        /// <summary>
        /// Sets and gets the IsDuringNavigateDetailDLC.
        /// </summary>
        private void SetIsDuringNavigateDetailDLC(bool isDuring)
        {
            _isDuringNavigateDetailDLC = isDuring;
            RaiseNavigateDetailDLCCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateDetailDLCPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="NavigateDetailDLCCommand"/> to be raised.
        /// </summary>
        private void RaiseNavigateDetailDLCCanExecuteChanged()
        {
            if (_navigateDetailDLCCommand != null)
            {
                _navigateDetailDLCCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region NavigateDetailDeals

        /// <summary>
        /// The <see cref="IsDuringNavigateDetailDeals" /> property's name.
        /// </summary>
        public const string IsDuringNavigateDetailDealsPropertyName = "IsDuringNavigateDetailDeals";

        private bool _isDuringNavigateDetailDeals = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="NavigateDetailDealsCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringNavigateDetailDeals
        {
            get
            {
                return _isDuringNavigateDetailDeals;
            }
        }

        /// <summary>
        /// The <see cref="NavigateDetailDealsCommand" /> property's name.
        /// </summary>
        public const string NavigateDetailDealsCommandPropertyName = "NavigateDetailDealsCommand";

        private DelegateCommand<object> _navigateDetailDealsCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="NavigateDetailDealsCommand" /> property.
        /// </summary>
        public ICommand NavigateDetailDealsCommand
        {
            get
            {
                if (_navigateDetailDealsCommand == null)
                {
                    _navigateDetailDealsCommand = new DelegateCommand<object>(NavigateDetailDeals, CanNavigateDetailDeals);
                }
                return _navigateDetailDealsCommand;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// NavigateDetailDeals
        /// </summary>
        private void NavigateDetailDeals(object e)
        {
            try
            {
                SetIsDuringNavigateDetailDeals(true);
            }
            catch (Exception ex)
            {
                LogService.Error("NavigateDetailDeals failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringNavigateDetailDeals(false);
            }
        }

        private bool CanNavigateDetailDeals(object e)
        {
            return !_isDuringNavigateDetailDeals;
        }

        /// <summary>
        /// Sets and gets the IsDuringNavigateDetailDeals.
        /// </summary>
        private void SetIsDuringNavigateDetailDeals(bool isDuring)
        {
            _isDuringNavigateDetailDeals = isDuring;
            RaiseNavigateDetailDealsCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateDetailDealsPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="NavigateDetailDealsCommand"/> to be raised.
        /// </summary>
        private void RaiseNavigateDetailDealsCanExecuteChanged()
        {
            if (_navigateDetailDealsCommand != null)
            {
                _navigateDetailDealsCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Launch

        /// <summary>
        /// The <see cref="IsDuringLaunch" /> property's name.
        /// </summary>
        public const string IsDuringLaunchPropertyName = "IsDuringLaunch";

        /// <summary>
        /// While true, CanLaunch disables LaunchCommand, and it stays true until the awaited launch
        /// returns.
        /// </summary>
        private bool _isDuringLaunch = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="LaunchCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringLaunch
        {
            get
            {
                return _isDuringLaunch;
            }
        }

        /// <summary>
        /// The <see cref="LaunchCommand" /> property's name.
        /// </summary>
        public const string LaunchCommandPropertyName = "LaunchCommand";

        private DelegateCommand _launchCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="LaunchCommand" /> property.
        /// </summary>
        public ICommand LaunchCommand
        {
            get
            {
                if (_launchCommand == null)
                {
                    _launchCommand = new DelegateCommand(Launch, CanLaunch);
                }
                return _launchCommand;
            }
        }
        /// <summary>
        /// Async void started by the command. The flag is cleared in finally only after the awaited
        /// launch call finishes or fails.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// Launch game
        /// </summary>
        private async void Launch()
        {
            try
            {
                SetIsDuringLaunch(true);
                // Nothing happens when LaunchEnabled is false. A Source that is not a local Game
                // throws here and reaches the outer catch, so it is logged and the game is not
                // launched.
                if (Game.LaunchEnabled)
                {
                    var game = Game.Source as Game;
                    if (game == null)
                    {
                        throw new Exception("game is null");
                    }
                    try
                    {
                        // The started event is published before the launch, with the launch button
                        // as the trigger source. A failure while publishing is logged and does not
                        // stop the launch.
                        var ge = MelraZo.Common.Events.EventService.GetEvent<GameStartedFromCortexEvent>();
                        var gameStartItem = new GameStartedFromCortexData();
                        gameStartItem.GameName = game.Name;
                        gameStartItem.TriggerSource = TriggerSources.LaunchButton;
                        if (ge != null)
                        {
                            ge.Publish(gameStartItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("record launch game big data error" + ex.Message + ex.StackTrace);
                    }
                    // Failures from the games service land in the outer catch and are only logged,
                    // with no message shown.
                    await gameService.LaunchGame(game);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("launchGame failed: " + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringLaunch(false);
            }
        }

        private bool CanLaunch()
        {
            return !_isDuringLaunch;
        }

        /// <summary>
        /// Sets and gets the IsDuringLaunch.
        /// </summary>
        private void SetIsDuringLaunch(bool isDuring)
        {
            _isDuringLaunch = isDuring;
            RaiseLaunchCanExecuteChanged();
            OnPropertyChanged(IsDuringLaunchPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="LaunchCommand"/> to be raised.
        /// </summary>
        private void RaiseLaunchCanExecuteChanged()
        {
            if (_launchCommand != null)
            {
                _launchCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region EditFavourite

        /// <summary>
        /// The <see cref="IsDuringEditFavourite" /> property's name.
        /// </summary>
        public const string IsDuringEditFavouritePropertyName = "IsDuringEditFavourite";

        /// <summary>
        /// While true, CanEditFavourite disables EditFavouriteCommand.
        /// </summary>
        private bool _isDuringEditFavourite = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="EditFavouriteCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringEditFavourite
        {
            get
            {
                return _isDuringEditFavourite;
            }
        }

        /// <summary>
        /// The <see cref="EditFavouriteCommand" /> property's name.
        /// </summary>
        public const string EditFavouriteCommandPropertyName = "EditFavouriteCommand";

        private DelegateCommand<string> _editFavouriteCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="EditFavouriteCommand" /> property.
        /// </summary>
        public ICommand EditFavouriteCommand
        {
            get
            {
                if (_editFavouriteCommand == null)
                {
                    _editFavouriteCommand = new DelegateCommand<string>(EditFavourite, CanEditFavourite);
                }
                return _editFavouriteCommand;
            }
        }
        /// <summary>
        /// The string parameter selects the state: "1" marks the game as favourite, and any other
        /// value, e.g. "0", unmarks it. Deals games are skipped by the as-cast, and a null
        /// parameter throws and is logged.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// EditFavourite
        /// </summary>
        private void EditFavourite(string e)
        {
            try
            {
                SetIsDuringEditFavourite(true);
                // The call is synchronous, so the flag is set and cleared within this one
                // invocation.
                if (gameService != null)
                {
                    var game = Game.Source as Game;
                    if (game != null)
                    {
                        gameService.ModifyGameFavoriteState(game, e.Equals("1"));
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("edit favourite failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringEditFavourite(false);
            }
        }

        private bool CanEditFavourite(string e)
        {
            return !_isDuringEditFavourite;
        }

        /// <summary>
        /// Sets and gets the IsDuringEditFavourite.
        /// </summary>
        private void SetIsDuringEditFavourite(bool isDuring)
        {
            _isDuringEditFavourite = isDuring;
            RaiseEditFavouriteCanExecuteChanged();
            OnPropertyChanged(IsDuringEditFavouritePropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="EditFavouriteCommand"/> to be raised.
        /// </summary>
        private void RaiseEditFavouriteCanExecuteChanged()
        {
            if (_editFavouriteCommand != null)
            {
                _editFavouriteCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Imgur

        /// <summary>
        /// The <see cref="IsDuringImgur" /> property's name.
        /// </summary>
        public const string IsDuringImgurPropertyName = "IsDuringImgur";

        /// <summary>
        /// Unlike the other flags, this one is not cleared in a finally. See Imgur and
        /// _imgurShareClient_ShareCompleted for where it is cleared.
        /// </summary>
        private bool _isDuringImgur = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="ImgurCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringImgur
        {
            get
            {
                return _isDuringImgur;
            }
        }

        /// <summary>
        /// The <see cref="ImgurCommand" /> property's name.
        /// </summary>
        public const string ImgurCommandPropertyName = "ImgurCommand";

        private DelegateCommand _imgurCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="ImgurCommand" /> property.
        /// </summary>
        public ICommand ImgurCommand
        {
            get
            {
                if (_imgurCommand == null)
                {
                    _imgurCommand = new DelegateCommand(Imgur, CanImgur);
                }
                return _imgurCommand;
            }
        }
        /// <summary>
        /// When GetFPSChartTempImgPath is null, the command does nothing and the flag is never set.
        /// Otherwise the chart is rendered to a temporary image and handed to the imgur client.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// Imgur
        /// </summary>
        private async void Imgur()
        {
            try
            {
                if (GetFPSChartTempImgPath != null)
                {
                    // There is no finally here. The flag set here stays set until
                    // _imgurShareClient_ShareCompleted clears it, no image path comes back, or an
                    // exception is caught below.
                    SetIsDuringImgur(true);
                    // If rendering throws, the catch below shows the failure message and clears
                    // the flag.
                    string path = await GetFPSChartTempImgPath.Invoke();

                    if (!string.IsNullOrEmpty(path))
                    {
                        // The outcome arrives through ShareCompleted, not from this await, which
                        // is why no finally clears the flag here.
                        await _imgurShareClient.SharePicture(path, string.Empty);
                    }
                    else
                    {
                        SetIsDuringImgur(false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Imgur failed:" + ex.Message + ex.StackTrace);
                // A failure shows the same localized share-failed message that ShareCompleted
                // shows for an unsuccessful share, and then clears the flag.
                var notification = new Notification { Title = Ixtelin.Toolkit.Language.LanguageService.GetText("Information"), Content = LanguageService.GetText("Games_ShareImgurFailed") };
                MelraZoMessageBox.Show(notification);

                SetIsDuringImgur(false);
            }
        }

        private bool CanImgur()
        {
            return !_isDuringImgur;
        }

        /// <summary>
        /// Sets and gets the IsDuringImgur.
        /// </summary>
        private void SetIsDuringImgur(bool isDuring)
        {
            _isDuringImgur = isDuring;
            RaiseImgurCanExecuteChanged();
            OnPropertyChanged(IsDuringImgurPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="ImgurCommand"/> to be raised.
        /// </summary>
        private void RaiseImgurCanExecuteChanged()
        {
            if (_imgurCommand != null)
            {
                _imgurCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Twitter

        /// <summary>
        /// The <see cref="IsDuringTwitter" /> property's name.
        /// </summary>
        public const string IsDuringTwitterPropertyName = "IsDuringTwitter";

        /// <summary>
        /// While true, CanTwitter disables TwitterCommand.
        /// </summary>
        private bool _isDuringTwitter = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="TwitterCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringTwitter
        {
            get
            {
                return _isDuringTwitter;
            }
        }

        /// <summary>
        /// The <see cref="TwitterCommand" /> property's name.
        /// </summary>
        public const string TwitterCommandPropertyName = "TwitterCommand";

        private DelegateCommand _twitterCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="TwitterCommand" /> property.
        /// </summary>
        public ICommand TwitterCommand
        {
            get
            {
                if (_twitterCommand == null)
                {
                    _twitterCommand = new DelegateCommand(Twitter, CanTwitter);
                }
                return _twitterCommand;
            }
        }
        /// <summary>
        /// The flag is set before the delegate check and cleared in finally. This keeps the command
        /// disabled from the start of rendering until the awaited share call returns. A missing
        /// delegate or empty path just ends the run, and errors are only logged, with no message
        /// shown, unlike Imgur.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// Twitter
        /// </summary>
        private async void Twitter()
        {
            try
            {
                SetIsDuringTwitter(true);
                if (GetFPSChartTempImgPath != null)
                {
                    string path = await GetFPSChartTempImgPath.Invoke();
                    if (!string.IsNullOrEmpty(path))
                    {
                        await _shareService.SharePicture(path, ThirdpartPlatforms.Twitter);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Twitter failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringTwitter(false);
            }
        }

        private bool CanTwitter()
        {
            return !_isDuringTwitter;
        }

        /// <summary>
        /// Sets and gets the IsDuringTwitter.
        /// </summary>
        private void SetIsDuringTwitter(bool isDuring)
        {
            _isDuringTwitter = isDuring;
            RaiseTwitterCanExecuteChanged();
            OnPropertyChanged(IsDuringTwitterPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="TwitterCommand"/> to be raised.
        /// </summary>
        private void RaiseTwitterCanExecuteChanged()
        {
            if (_twitterCommand != null)
            {
                _twitterCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Facebook

        /// <summary>
        /// The <see cref="IsDuringFacebook" /> property's name.
        /// </summary>
        public const string IsDuringFacebookPropertyName = "IsDuringFacebook";

        /// <summary>
        /// While true, CanFacebook disables FacebookCommand.
        /// </summary>
        private bool _isDuringFacebook = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="FacebookCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringFacebook
        {
            get
            {
                return _isDuringFacebook;
            }
        }

        /// <summary>
        /// The <see cref="FacebookCommand" /> property's name.
        /// </summary>
        public const string FacebookCommandPropertyName = "FacebookCommand";

        private DelegateCommand _facebookCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="FacebookCommand" /> property.
        /// </summary>
        public ICommand FacebookCommand
        {
            get
            {
                if (_facebookCommand == null)
                {
                    _facebookCommand = new DelegateCommand(Facebook, CanFacebook);
                }
                return _facebookCommand;
            }
        }
        /// <summary>
        /// Same sequence as Twitter, but passing the Facebook platform value to the share service.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// Facebook
        /// </summary>
        private async void Facebook()
        {
            try
            {
                SetIsDuringFacebook(true);
                if (GetFPSChartTempImgPath != null)
                {
                    string path = await GetFPSChartTempImgPath.Invoke();
                    if (!string.IsNullOrEmpty(path))
                    {
                        await _shareService.SharePicture(path, ThirdpartPlatforms.Facebook);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Facebook failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringFacebook(false);
            }
        }

        private bool CanFacebook()
        {
            return !_isDuringFacebook;
        }

        /// <summary>
        /// Sets and gets the IsDuringFacebook.
        /// </summary>
        private void SetIsDuringFacebook(bool isDuring)
        {
            _isDuringFacebook = isDuring;
            RaiseFacebookCanExecuteChanged();
            OnPropertyChanged(IsDuringFacebookPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="FacebookCommand"/> to be raised.
        /// </summary>
        private void RaiseFacebookCanExecuteChanged()
        {
            if (_facebookCommand != null)
            {
                _facebookCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region SaveCSV

        /// <summary>
        /// The <see cref="IsDuringSaveCSV" /> property's name.
        /// </summary>
        public const string IsDuringSaveCSVPropertyName = "IsDuringSaveCSV";

        /// <summary>
        /// While true, CanSaveCSV disables SaveCSVCommand.
        /// </summary>
        private bool _isDuringSaveCSV = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="SaveCSVCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringSaveCSV
        {
            get
            {
                return _isDuringSaveCSV;
            }
        }

        /// <summary>
        /// The <see cref="SaveCSVCommand" /> property's name.
        /// </summary>
        public const string SaveCSVCommandPropertyName = "SaveCSVCommand";

        private DelegateCommand _saveCSVCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="SaveCSVCommand" /> property.
        /// </summary>
        public ICommand SaveCSVCommand
        {
            get
            {
                if (_saveCSVCommand == null)
                {
                    _saveCSVCommand = new DelegateCommand(SaveCSV, CanSaveCSV);
                }
                return _saveCSVCommand;
            }
        }
        /// <summary>
        /// Writes the loaded FPS records, with a header taken from the chart, to a file chosen in a
        /// save dialog. Any failure is logged, and no message is shown.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// SaveCSV
        /// </summary>
        private void SaveCSV()
        {
            try
            {
                SetIsDuringSaveCSV(true);
                // Requires Game.Source to be a local Game and Fpschart to be set. Otherwise this
                // dereference throws before the dialog opens, and the outer catch logs it.
                string gamename = (Game.Source as Game).Name;
                string cpu = string.Format("CPU: {0}", fpschart.CPU);
                string gpu = string.Format("GPU: {0}", fpschart.GPU);
                string ram = string.Format("RAM: {0}", fpschart.Memory);
                string resolution = string.Format("Resolution: {0}", fpschart.Resolution);
                // With AVG 58, MIN 30 and MAX 75, this line reads "FPS average: 58  min: 30  max:
                // 75", keeping two spaces between the fields.
                string avgminmax = string.Format("FPS average: {0}  min: {1}  max: {2}", fpschart.AVG, fpschart.MIN, fpschart.MAX);
                // Suggests FpsData.csv on the desktop. This call's result is written through its
                // Stream, and a null Stream skips writing entirely.
                var result = FileDialogHelper.ShowSaveFileDialog("FpsData.csv", @"CSV(.csv)|*.csv", ".csv", System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), true);
                if (result.Stream != null)
                {
                    StreamWriter sw = null;
                    try
                    {
                        // The file starts with seven free-text lines (name, CPU, GPU, RAM,
                        // resolution, a fixed text line and the FPS summary) and then the
                        // dateTime,FPS column header. A CSV reader therefore has to skip eight
                        // lines to reach the data.
                        sw = new StreamWriter(result.Stream, Encoding.UTF8);
                        sw.WriteLine(gamename);
                        sw.WriteLine(cpu);
                        sw.WriteLine(gpu);
                        sw.WriteLine(ram);
                        sw.WriteLine(resolution);
                        sw.WriteLine("Powered by Cortex");
                        sw.WriteLine(avgminmax);
                        sw.WriteLine("dateTime,FPS");
                        if (FPSDatas != null)
                        {
                            foreach (var record in FPSDatas)
                            {
                                // Each row is the record's time from ToLongTimeString, then a
                                // comma and the FPS value, e.g. 14:03:27,60 under a 24-hour
                                // culture. The format depends on the current culture, and the date
                                // part is dropped.
                                string info = record.DateTime.ToLongTimeString() + "," + record.Fps;
                                sw.WriteLine(info);
                            }
                        }
                        // The writer is closed before the dialog's stream, on both the success
                        // path and the failure path below.
                        sw.Close();
                        result.Stream.Close();
                    }
                    catch (Exception ex)
                    {
                        // On a write failure, both are closed before the exception goes on to the
                        // outer catch, which logs it.
                        sw?.Close();
                        result.Stream?.Close();
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("SaveCSV failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringSaveCSV(false);
            }
        }

        private bool CanSaveCSV()
        {
            return !_isDuringSaveCSV;
        }

        /// <summary>
        /// Sets and gets the IsDuringSaveCSV.
        /// </summary>
        private void SetIsDuringSaveCSV(bool isDuring)
        {
            _isDuringSaveCSV = isDuring;
            RaiseSaveCSVCanExecuteChanged();
            OnPropertyChanged(IsDuringSaveCSVPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="SaveCSVCommand"/> to be raised.
        /// </summary>
        private void RaiseSaveCSVCanExecuteChanged()
        {
            if (_saveCSVCommand != null)
            {
                _saveCSVCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region SaveImage

        /// <summary>
        /// The <see cref="IsDuringSaveImage" /> property's name.
        /// </summary>
        public const string IsDuringSaveImagePropertyName = "IsDuringSaveImage";

        /// <summary>
        /// While true, CanSaveImage disables SaveImageCommand.
        /// </summary>
        private bool _isDuringSaveImage = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="SaveImageCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringSaveImage
        {
            get
            {
                return _isDuringSaveImage;
            }
        }

        /// <summary>
        /// The <see cref="SaveImageCommand" /> property's name.
        /// </summary>
        public const string SaveImageCommandPropertyName = "SaveImageCommand";

        private DelegateCommand _saveImageCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="SaveImageCommand" /> property.
        /// </summary>
        public ICommand SaveImageCommand
        {
            get
            {
                if (_saveImageCommand == null)
                {
                    _saveImageCommand = new DelegateCommand(SaveImage, CanSaveImage);
                }
                return _saveImageCommand;
            }
        }
        /// <summary>
        /// The save dialog runs before the chart is rendered. An empty FileName returns early, and
        /// the finally still clears the flag. The chart is rendered to a temporary file, which is
        /// then copied to the chosen path.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// SaveImage
        /// </summary>
        private async void SaveImage()
        {
            try
            {
                SetIsDuringSaveImage(true);
                // Suggests FpsData.png on the desktop. Only the chosen FileName is used from this
                // result.
                var result = FileDialogHelper.ShowSaveFileDialog("FpsData.png", @"PNG(.png)|*.png", ".png", System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), false);
                if (string.IsNullOrEmpty(result.FileName))
                {
                    return;
                }
                if (GetFPSChartTempImgPath != null)
                {
                    string path = await GetFPSChartTempImgPath.Invoke();
                    if (!string.IsNullOrEmpty(path))
                    {
                        // The dialog has already confirmed replacing an existing file.
                        File.Copy(path, result.FileName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("SaveImage failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringSaveImage(false);
            }
        }

        private bool CanSaveImage()
        {
            return !_isDuringSaveImage;
        }

        /// <summary>
        /// Sets and gets the IsDuringSaveImage.
        /// </summary>
        private void SetIsDuringSaveImage(bool isDuring)
        {
            _isDuringSaveImage = isDuring;
            RaiseSaveImageCanExecuteChanged();
            OnPropertyChanged(IsDuringSaveImagePropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="SaveImageCommand"/> to be raised.
        /// </summary>
        private void RaiseSaveImageCanExecuteChanged()
        {
            if (_saveImageCommand != null)
            {
                _saveImageCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region FpsOperation

        /// <summary>
        /// The <see cref="IsDuringFpsOperation" /> property's name.
        /// </summary>
        public const string IsDuringFpsOperationPropertyName = "IsDuringFpsOperation";

        /// <summary>
        /// While true, CanFpsOperation disables FpsOperationCommand.
        /// </summary>
        private bool _isDuringFpsOperation = false;

        /// <summary>
        /// Gets a value indicating whether the execution of <see cref="FpsOperationCommand"/> command is in progress.
        /// </summary>
        public bool IsDuringFpsOperation
        {
            get
            {
                return _isDuringFpsOperation;
            }
        }

        /// <summary>
        /// The <see cref="FpsOperationCommand" /> property's name.
        /// </summary>
        public const string FpsOperationCommandPropertyName = "FpsOperationCommand";

        private DelegateCommand _fpsOperationCommand = null;

        /// <summary>
        /// Sets and gets the <see cref="FpsOperationCommand" /> property.
        /// </summary>
        public ICommand FpsOperationCommand
        {
            get
            {
                if (_fpsOperationCommand == null)
                {
                    _fpsOperationCommand = new DelegateCommand(FpsOperation, CanFpsOperation);
                }
                return _fpsOperationCommand;
            }
        }

        /// <summary>
        /// Opens the FPS chart dialog with the game's name, last played time, current records and
        /// stored background. Result starts as false, so the callback acts only when the dialog
        /// sets it to true.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All Exceptions from Presentation Layer should be liked.")]

        /// <summary>
        /// FpsOperation
        /// </summary>
        private void FpsOperation()
        {
            try
            {
                SetIsDuringFpsOperation(true);
                // Returns before opening anything when no record list is loaded, and the finally
                // still clears the flag. An empty but non-null list still opens the dialog.
                if (FPSDatas == null)
                {
                    return;
                }

                FpsChartOperationNotification chartSetting = new FpsChartOperationNotification();
                chartSetting.Result = false;
                chartSetting.Title = string.Format("{0}", LanguageService.GetText("Games_FPSChart", TextCases.FirstUpper));
                // The background is keyed by the game's GUID string. The callback compares the
                // dialog's background against the same key before reloading.
                chartSetting.Background = gameService.GetFPSBackground((Game.Source as Game).ID.GameGUID.ToString());
                chartSetting.GameName = (Game.Source as Game).Name;
                chartSetting.LastPlayedTime = Game.LastPlayedTime;
                chartSetting.Datas = FPSDatas;

                DialogService.Show("Games_FPSOperation", WindowStartupLocation.CenterOwner, chartSetting, n =>
                {
                    if (n.Result)
                    {
                        // Acts only when the returned background belongs to this page's game,
                        // matched by comparing GUID strings.
                        if (n.Background.Guid.Equals((Game.Source as Game).ID.GameGUID.ToString()))
                        {
                            // The background is read again from the games service instead of being
                            // taken from the dialog. It is then applied to the chart through the
                            // application dispatcher.
                            var bg = gameService.GetFPSBackground((Game.Source as Game).ID.GameGUID.ToString());
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Fpschart?.LoadBackground(bg);
                            }));
                        }

                    }
                });


            }
            catch (Exception ex)
            {
                LogService.Error("FpsOperation failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringFpsOperation(false);
            }
        }

        private bool CanFpsOperation()
        {
            return !_isDuringFpsOperation;
        }

        /// <summary>
        /// Sets and gets the IsDuringFpsOperation.
        /// </summary>
        private void SetIsDuringFpsOperation(bool isDuring)
        {
            _isDuringFpsOperation = isDuring;
            RaiseFpsOperationCanExecuteChanged();
            OnPropertyChanged(IsDuringFpsOperationPropertyName);
        }

        /// <summary>
        /// Forces CanExecuteChanged event of <see cref="FpsOperationCommand"/> to be raised.
        /// </summary>
        private void RaiseFpsOperationCanExecuteChanged()
        {
            if (_fpsOperationCommand != null)
            {
                _fpsOperationCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        /// <summary>
        /// Raised with null EventArgs, and only after InitFPSDatas finds records spanning at least
        /// five seconds. When a stored background exists, it has already been loaded into the chart
        /// by then.
        /// </summary>
        public event EventHandler OnFpsDatasLoaded;
        private void RaiseFpsDatasLoaded()
        {
            if (OnFpsDatasLoaded != null)
            {
                OnFpsDatasLoaded(this, null);
            }
        }

        #region events

        /// <summary>
        /// subscribe of game setting changed
        /// </summary>
        private void SubscribeGameSettingChangedEvent()
        {
            // Subscribed without a ThreadOption, so Prism calls OnGameSettingChanged on the
            // publisher's thread.
            EventService.GetEvent<GameSettingChangedEvent>().Subscribe(OnGameSettingChanged);
        }

        private void UnSubscribeGameSettingChangedEvent()
        {
            EventService.GetEvent<GameSettingChangedEvent>().Unsubscribe(OnGameSettingChanged);
        }

        /// <summary>
        /// Events for other games are ignored by comparing IDs, and a deals game never matches
        /// because its Source is not a Game. Setting values are copied into the item first. A cover
        /// change then rebuilds the images, and a running-state change reloads the whole dashboard.
        /// </summary>
        private void OnGameSettingChanged(GameSettingChangedEventArgs e)
        {

            if (Game.Source is Game && (Game.Source as Game).ID == e.Game.ID)
            {
                Game.ChangeSetting(e.Game);
                if (e.PropertyName.Equals(MelraZo.Interfaces.Games.Models.Game.CoverPropertyName))
                {
                    //refresh cover
                    InitCover();
                }
                if (e.PropertyName.Equals(MelraZo.Interfaces.Games.Models.Game.IsRunningPropertyName))
                {
                    InitDashBoardDatas(e.Game);
                }
            }
        }
        /// <summary>
        /// subscribe gameDeletedEvent
        /// if game is deleted , navi to library
        /// </summary>
        private void SubscribeGameDeletedEvent()
        {
            var ge = EventService.GetEvent<GameDeletedEvent>();
            // Delivered on the UI thread, so OnGameDeleted can navigate directly. The
            // null-conditional skips subscribing when no event is returned.
            ge?.Subscribe(OnGameDeleted, ThreadOption.UIThread);
        }

        private void UnSubscribeGameDeletedEvent()
        {
            var ge = EventService.GetEvent<GameDeletedEvent>();
            ge?.Unsubscribe(OnGameDeleted);
        }

        private void OnGameDeleted(Game e)
        {
            // Goes back only for the game shown on this page, and only when the history allows it.
            if (Game.Source is Game && (Game.Source as Game).ID == e.ID)
            {
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                    NavigationService.ClearForward();
                }
            }
        }

        /// <summary>
        /// subscribe gameHidedEvent
        /// if game is Hided , navi to library
        /// </summary>
        private void SubscribeGameHidedEvent()
        {
            var ge = EventService.GetEvent<GameHidedEvent>();
            // Also delivered on the UI thread, for the same direct navigation in OnGameHided.
            ge?.Subscribe(OnGameHided, ThreadOption.UIThread);
        }

        private void UnSubscribeGameHidedEvent()
        {
            var ge = EventService.GetEvent<GameHidedEvent>();
            ge?.Unsubscribe(OnGameHided);
        }

        private void OnGameHided(Game e)
        {
            // Same rule as for a deleted game: only this page's local game, and only when going
            // back is possible.
            if (Game.Source is Game && (Game.Source as Game).ID == e.ID)
            {
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                    NavigationService.ClearForward();
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Async void whose whole body runs inside Task.Run, so callers do not wait and the
        /// property setters below run on a thread-pool thread. The steps run in order: newest
        /// media, capture config, reward support, then FPS records. A failed media scan is logged,
        /// and the later steps still run.
        /// </summary>
        private async void InitDashBoardDatas(Game game)
        {
            await Task.Run(async () =>
            {
                //get last media file
                if (gamecasterService != null)
                {
                    try
                    {
                        var result = gamecasterService.GetMediaFiles(game.Name, MediaType.Auto);
                        MediaFileInfo lastMedia = null;
                        // lastTime starts at 1970-01-01, so a file is picked only if its creation
                        // time is later than the current pick. For files created at 10:00 and
                        // 10:05, the 10:05 file wins, and on a tie the first file seen is kept.
                        var lastTime = new DateTime(1970, 1, 1);

                        foreach (var item in result)
                        {
                            // if has nonexistent file, ignore it.
                            if (!File.Exists(item.FullPath))
                            {
                                continue;
                            }
                            var fileInfo = new FileInfo(item.FullPath);
                            if (fileInfo.CreationTime > lastTime)
                            {
                                lastMedia = item;
                                lastTime = fileInfo.CreationTime;
                            }
                        }
                        if (lastMedia != null)
                        {
                            // The file is checked again just before use. If it is gone by then,
                            // the media properties keep their earlier values.
                            if (lastMedia is VideoFileInfo)
                            {
                                if (File.Exists(lastMedia.FullPath))
                                {
                                    HasMedia = true;
                                    IsVideo = true;
                                    MediaPath = lastMedia.FullPath;
                                    MediaThumb = (lastMedia as VideoFileInfo)?.Thumbnail;
                                    var fileInfo = new FileInfo(MediaPath);
                                    MediaName = Path.GetFileNameWithoutExtension(MediaPath);
                                    MediaCreateTime = fileInfo.CreationTime;
                                }
                            }
                            else
                            {
                                if (File.Exists(lastMedia.FullPath))
                                {
                                    HasMedia = true;
                                    IsVideo = false;
                                    MediaPath = lastMedia.FullPath;
                                    MediaThumb = lastMedia.FullPath;
                                    var fileInfo = new FileInfo(MediaPath);
                                    MediaName = Path.GetFileNameWithoutExtension(MediaPath);
                                    MediaCreateTime = fileInfo.CreationTime;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("gamecasterService.GetMediaFiles failed" + ex.Message + ex.StackTrace);
                    }
                }
                //get gamecaster config
                if (gamecasterService != null)
                {
                    // Assigned after the media scan, even when that scan failed.
                    GamecasterConfig = gamecasterService.Config;
                }
                //get Zsilver info
                if (dealsService != null)
                {
                    // The lookup uses the game's GUID directly, not its string form.
                    IsZsilverSupported = dealsService.IsGameSupportRewardZSilver(game.ID.GameGUID);
                }
                //get fps datas
                try
                {
                    // Awaited inside the Task.Run lambda, so its exceptions are caught and logged
                    // here and do not reach the caller.
                    await InitFPSDatas();
                }
                catch (Exception ex)
                {
                    LogService.Error("InitFPSDatas failed" + ex.Message + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Called from dashboard loading and from OnGameEnded. Records for the page's game replace
        /// FPSDatas, HasFPSDatas is derived from them, and the chart background load and loaded
        /// event follow only for usable data.
        /// </summary>
        private async Task InitFPSDatas()
        {
            FPSDatas = await gameService.GetFpsRecords(Game.Source as Game);
            if (FPSDatas == null || FPSDatas.Count == 0)
            {
                HasFPSDatas = false;
                return;
            }
            bool has5sData = false;
            // Walks from the last record back toward the first and stops at the first one at least
            // five seconds after the first record. For records at 0 s, 2 s and 6 s, the 6 s record
            // gives 6 ≥ 5, so the data is usable. For 0 s, 1 s and 3 s, no record qualifies.
            for (int i = FPSDatas.Count - 1; i >= 0; i--)
            {
                if (FPSDatas[i] != null)
                {
                    if ((FPSDatas[i].DateTime - FPSDatas[0].DateTime).TotalSeconds >= 5)
                    {
                        has5sData = true;
                        break;
                    }
                }
            }
            // The chart shows the latest run only, so a later shorter or empty run hides it.
            HasFPSDatas = has5sData;
            if (!has5sData)
            {
                //datas need 5 seconds at least
                return;
            }
            // The stored background, looked up by the game's GUID string, is applied only when one
            // exists.
            var bgday = gameService.GetFPSBackground((Game.Source as Game).ID.GameGUID.ToString());
            if (bgday != null)
            {
                // The dispatcher operation is awaited, so RaiseFpsDatasLoaded fires only after the
                // background has been applied. With no stored background, the event still fires.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Fpschart?.LoadBackground(bgday);
                }));
            }
            RaiseFpsDatasLoaded();

        }

        /// <summary>
        /// Turns the cover and icon paths on Game.Cover into image sources, then raises the
        /// cover-changed notification. An empty path leaves the matching source as it was. Called
        /// on navigation, after a deals cover download, and when the cover setting changes.
        /// </summary>
        private void InitCover()
        {
            if (Game.Cover == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(Game.Cover.CustomCover))
            {
                Game.Cover.CustomCoverSource = FileIconHelper.CreateThumbnail(Game.Cover.CustomCover, 600);
            }
            if (!string.IsNullOrEmpty(Game.Cover.DefaultCover))
            {
                Game.Cover.DefaultCoverSource = FileIconHelper.CreateThumbnail(Game.Cover.DefaultCover, 600);
            }
            if (!string.IsNullOrEmpty(Game.Cover.Icon))
            {
                // Paths containing DefaultGameCover.png are loaded with CreateThumbnail, and any
                // other icon path goes through GetGameIcon.
                if (Game.Cover.Icon.Contains("DefaultGameCover.png"))
                {
                    Game.Cover.IconSource = FileIconHelper.CreateThumbnail(Game.Cover.Icon);
                }
                else
                {
                    Game.Cover.IconSource = FileIconHelper.GetGameIcon(Game.Cover.Icon);
                }
            }
            // Raised even when none of the paths were set, so bindings re-read the cover every
            // time this method gets past the null check.
            Game.RaiseCoverChangedEvent();
        }
        #endregion

        #region Navigation

        /// <summary>
        /// The item arrives as the navigation parameter named Game. A local Game or a deals game is
        /// wrapped in a GameItem. Any other parameter type, or no parameter, is logged, and nothing
        /// is loaded or subscribed.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            var temp = navigationContext.Parameters[GamePropertyName];

            if (temp != null)
            {
                GameItem data = null;
                if (temp is Game)
                {
                    data = new GameItem((Game)temp);
                }
                else if (temp is GameMode.Game)
                {
                    _dealsGame = (GameMode.Game)temp;
                    data = new GameItem(_dealsGame);
                    // The deals cover is downloaded in the background without waiting for it.
                    // InitCover runs afterwards to pick up the result, and a failure is only
                    // logged.
                    Task.Run(async () =>
                    {
                        try
                        {
                            await FileIconHelper.DownloadUninstalledGameCoverAsync(data, ((GameMode.Game)temp).Cover.Big);
                            InitCover();
                        }
                        catch (Exception ex)
                        {
                            LogService.Error(string.Format("Navigate failed: download cover failed: {0}  ", data.Name) + ex.Message +ex.StackTrace);
                        }
                    });
                }

                if (data != null)
                {
                    Game = data;
                    GameName = data.Name.ToUpper();
                    // Only local games get the dashboard load of media, capture config, reward
                    // support and FPS records.
                    if (temp is Game)
                    {
                        InitDashBoardDatas(temp as Game);
                    }
                    // The flag must be cleared right after the assignment. Otherwise later user
                    // toggles would also skip the service write.
                    isSetting = true;
                    IsOverlayOn = Game.IsOverlayON;
                    isSetting = false;
                    InitCover();
                    // These subscriptions are added on every navigation to this page and removed
                    // in OnNavigatedFrom, so the two lists must stay paired.
                    SubscribeGameDeletedEvent();
                    SubscribeGameHidedEvent();
                    SubscribeGameEndedEvent();
                    SubscribeGameSettingChangedEvent();
                    // Hiding the main window stops playback through StopPlay, until
                    // OnNavigatedFrom removes this handler.
                    Application.Current.MainWindow.IsVisibleChanged += MainWindow_IsVisibleChanged;

                }
                else
                {
                    LogService.Error("Navigate failed: param type is invalid");
                }
            }
            else
            {
                LogService.Error("Navigate failed: param is null");
            }
        }



        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to hidden acts; the window becoming visible again does nothing.
            if (!Application.Current.MainWindow.IsVisible)
            {
                StopPlay?.Invoke();
            }
        }

        /// <summary>
        /// Clears the cover image sources while the page is not shown, and InitCover rebuilds them
        /// on the next navigation here. The event subscriptions and window handler added in
        /// OnNavigatedTo are removed, playback is stopped, and the Imgur completion handler
        /// attached in the constructor is detached.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            if (Game.Cover != null && Game.Cover.CustomCoverSource != null)
            {
                Game.Cover.CustomCoverSource = null;
            }
            if (Game.Cover != null && Game.Cover.DefaultCoverSource != null)
            {
                Game.Cover.DefaultCoverSource = null;
            }
            base.OnNavigatedFrom(navigationContext);
            UnSubscribeGameDeletedEvent();
            UnSubscribeGameHidedEvent();
            UnSubscribeGameEndedEvent();
            UnSubscribeGameSettingChangedEvent();
            Application.Current.MainWindow.IsVisibleChanged -= MainWindow_IsVisibleChanged;
           
            StopPlay?.Invoke();
            StopPlay?.Invoke();

            _imgurShareClient.ShareCompleted -= _imgurShareClient_ShareCompleted;
        }

        #endregion
        #region game ended
        private void SubscribeGameEndedEvent()
        {
            // Subscribed without a ThreadOption, so OnGameEnded runs on the publisher's thread.
            EventService.GetEvent<GameEndedEvent>().Subscribe(OnGameEnded);
        }

        private void UnSubscribeGameEndedEvent()
        {
            EventService.GetEvent<GameEndedEvent>().Unsubscribe(OnGameEnded);
        }

        private async void OnGameEnded(Game e)
        {
            // When the shown game ends, its FPS records are reloaded so the page reflects the run
            // that just finished. Other games are ignored, and errors are logged.
            if (Game.Source is Game && ((Game)Game.Source).ID == e.ID)
            {
                try
                {
                    await InitFPSDatas();
                }
                catch (Exception ex)
                {
                    LogService.Error("InitFPSDatas failed" + ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Ends an Imgur share started by Imgur. On success it opens the image page in the browser
        /// through the dispatcher. On failure it shows the localized message. In both cases the
        /// flag is then cleared.
        /// </summary>
        private void _imgurShareClient_ShareCompleted(object sender, ShareResult e)
        {
            if (e.IsSuccess)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        var imageUrl = e.ErrorMessage.Split('.')[2].Split('/')[1];
                        Process.Start("explorer.exe", "http://imgur.com/" + imageUrl);
                    }
                    catch { }
                }));
            }
            else
            {
                var notification = new Notification { Title = Ixtelin.Toolkit.Language.LanguageService.GetText("Information"), Content = LanguageService.GetText("Games_ShareImgurFailed") };
                MelraZoMessageBox.Show(notification);
            }

            // Runs for both outcomes, which re-enables ImgurCommand at the end of the share that
            // Imgur started.
            SetIsDuringImgur(false);
        }
        #endregion
    }
}
