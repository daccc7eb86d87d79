/*
 * Backs a dialog that adds a game from a chosen path. Setting GamePath starts InitGameIcon, which
 * extracts the file's icon, picks a background brush (from the games service, or else derived from
 * the icon) and a palette, and writes them into the shared GameCover. SetBackground and
 * SetCustomCover let the view change that cover afterwards, and SetDefault rebuilds the icon-based
 * cover. AddGameCommand builds a Game from the path and cover, passes it to
 * IGamesService.AddGameAsync and closes the dialog through CloseAddGameDialog with a result flag.
 * Each command has an IsDuring flag that disables it while it runs, and the flag is re-checked
 * through RaiseCanExecuteChanged.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Modules.Games.Models;

namespace MelraZo.Modules.Games.ViewModels
{
    /// <summary>
    /// With the NonShared creation policy, each import receives a new instance, so every dialog
    /// starts with a fresh cover, path and flags.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddGameViewModel : DialogBase
    {


        #region Field
        /// <summary>
        /// Used twice: to look up a default background for the path, and to store the finished
        /// game.
        /// </summary>
        IGamesService service;
        /// <summary>
        /// Becomes true once the user picks a background or a custom cover, and it gates
        /// SetDefaultCommand. Only SetDefault clears it; changing GamePath leaves it as it is.
        /// </summary>
        bool hasChanged;
        #endregion

        #region Constructor

        [ImportingConstructor]
        public AddGameViewModel(IGamesService service)
        {
            this.service = service;
            // The cover exists before any path is chosen, so bindings, SetBackground and
            // SetCustomCover have an object to work on. It stays transparent until an icon has
            // been loaded.
            this._gameCover = new GameCover();
            this._gameCover.CoverType = GameCoverTypes.Icon;
            this._gameCover.IconBackground = new SolidColorBrush(Colors.Transparent);
            PaletteColors = PaletteColorsFactory.GetDefaultPaletteColors();
        }

        #endregion

        #region Properties

        public const string GamePathPropertyName = "GamePath";
        private string _gamePath;
        public string GamePath
        {
            get
            {
                return _gamePath;
            }
            set
            {
                // Setting the same path again returns here, so icon extraction is not started a
                // second time.
                if (_gamePath == value)
                {
                    return;
                }

                _gamePath = value;
                // InitGameIcon is async void and returns at its first await. The cover is filled
                // in later, after the notifications below have fired, and InitGameIcon raises the
                // GameCover change itself.
                InitGameIcon();
                OnPropertyChanged(GamePathPropertyName);
                // CanAddGame reads GamePath, so the command must be re-evaluated whenever the path
                // changes.
                RaiseAddGameCanExecuteChanged();
                // HasPath is derived from GamePath and has no setter of its own, so its change is
                // raised here.
                OnPropertyChanged("HasPath");
            }
        }

        public bool HasPath
        {
            get 
            { 
                return !string.IsNullOrEmpty(GamePath);
            }
        }

        public const string GameCoverPropertyName = "GameCover";
        private GameCover _gameCover;
        public GameCover GameCover
        {
            get
            {
                return _gameCover;
            }
            set
            {
                if (_gameCover == value)
                {
                    return;
                }

                _gameCover = value;
                OnPropertyChanged(GameCoverPropertyName);
            }
        }

        public const string PaletteColorsPropertyName = "PaletteColors";
        /// <summary>
        /// Starts as an empty array so a binding never sees null.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Color> _paletteColors = new Color[] { };
        public System.Collections.Generic.IEnumerable<Color> PaletteColors
        {
            get
            {
                return _paletteColors;
            }
            set
            {
                if (_paletteColors != value)
                {
                    _paletteColors = value;
                    OnPropertyChanged(PaletteColorsPropertyName);
                }
            }
        }

        public const string IsDuringAddGamePropertyName = "IsDuringAddGame";
        private bool _isDuringAddGame = false;
        /// <summary>
        /// Read-only. It changes only through SetIsDuringAddGame, which keeps the notification and
        /// the command's CanExecute in step.
        /// </summary>
        public bool IsDuringAddGame
        {
            get
            {
                return _isDuringAddGame;
            }
        }
        #endregion

        #region Command

        #region AddGameCommand

        private DelegateCommand _addGameCommand;
        public ICommand AddGameCommand
        {
            get
            {
                // The command is created on first read. For this reason the
                // Raise...CanExecuteChanged helpers check for null: before the view reads the
                // command there is nothing to notify.
                if (_addGameCommand == null)
                    _addGameCommand = new DelegateCommand(AddGame, CanAddGame);

                return _addGameCommand;
            }
        }

        /// <summary>
        /// async void, so every failure must be caught here. With an empty path nothing is added
        /// and the dialog stays open, although the busy flag is still toggled.
        /// </summary>
        private async void AddGame()
        {
            try
            {
                SetIsDuringAddGame(true);
                if (!string.IsNullOrEmpty(GamePath))
                {
                    var game = new Game();
                    
                    game.Cover = GameCover;
                    // A path that contains ".url" anywhere, once lowercased, is read as a text
                    // shortcut file. The shortcut itself becomes LaunchPath and its URL line
                    // becomes LaunchUrl.
                    if (GamePath.ToLower().Contains(".url"))
                    {
                        game.LaunchPath = GamePath;
                        var txt = File.ReadAllText(GamePath);
                        var startIndex = txt.IndexOf("URL=");
                        var endIndex = txt.IndexOf("IconFile=");
                        // If either marker is missing, LaunchUrl stays unset, but the game is
                        // still added with its LaunchPath.
                        if (startIndex != -1 && endIndex != -1)
                        {
                            // The substring skips the four characters of "URL=" and also drops the
                            // two characters just before "IconFile=". For "URL=abc\r\nIconFile=",
                            // startIndex is 0 and endIndex is 9, so Substring(4, 9-0-6) returns
                            // "abc".
                            game.LaunchUrl = txt.Substring(startIndex + 4, endIndex - startIndex - 6);
                        }
                    }
                    else if(File.Exists(GamePath))
                    {
                        var file = new FileInfo(GamePath);
                        game.LaunchPath = GamePath;
                        // The working directory is the folder that contains the chosen file.
                        game.WorkDirectory = file.Directory.FullName;
                    }
                    else
                    {
                        // The throw sends control to the catch below, which logs the error and
                        // closes the dialog with false.
                        throw new Exception("file does not exist");
                    }
                   // The custom cover image is passed separately from the Game so the service
                   // receives it even though Game.Cover also references it.
                   await service.AddGameAsync(game, GameCover.CustomCoverSource);
                    // The dialog closes only after the service call has completed.
                    CloseAddGameDialog(true);
                }
            }
            catch (Exception e)
            {
                // Any failure, whether reading the shortcut, a missing file or the service call,
                // ends here. The dialog closes with result false.
                LogService.Error("Add Game Failed:" + e.Message + e.StackTrace);
                CloseAddGameDialog(false);
            }
            finally
            {
                // Runs on both the success path and the failure path, re-enabling the command.
                SetIsDuringAddGame(false);
            }
        }

        private bool CanAddGame()
        {
            // Example: with GamePath "C:\g.exe" and no add running, this returns true. While
            // AddGame is awaiting, it returns false, which blocks double submission.
            return !_isDuringAddGame && !string.IsNullOrEmpty(GamePath);
        }

        /// <summary>
        /// During add game, should not do anything
        /// </summary>
        private void SetIsDuringAddGame(bool isDuring)
        {
            _isDuringAddGame = isDuring;

            RaiseAddGameCanExecuteChanged();
            OnPropertyChanged(IsDuringAddGamePropertyName);
        }

        private void RaiseAddGameCanExecuteChanged()
        {
            // The command is created lazily, so before the view has read it there is nothing to
            // notify.
            if (_addGameCommand != null)
                _addGameCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region CancelCommand

        public const string IsDuringCancelPropertyName = "IsDuringCancel";
        private bool _isDuringCancel = false;
        public bool IsDuringCancel
        {
            get
            {
                return _isDuringCancel;
            }
        }

        private DelegateCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new DelegateCommand(Cancel, CanCancel);

                return _cancelCommand;
            }
        }

        /// <summary>
        /// Cancel also closes with result true, the same flag a successful add sets. The busy flag
        /// around it disables the command while it runs.
        /// </summary>
        private void Cancel()
        {
            try
            {
                SetIsDuringCancel(true);
                CloseAddGameDialog(true);
            }
            catch (Exception e)
            {
                // A failure is only logged, and the dialog stays open. The finally block still
                // clears the flag.
                LogService.Error("cancel failed" + e.Message + e.StackTrace);
                return;
            }
            finally
            {
                SetIsDuringCancel(false);
            }
        }
        private bool CanCancel()
        {
            return !_isDuringCancel;
        }

        private void SetIsDuringCancel(bool isDuring)
        {
            _isDuringCancel = isDuring;

           
            RaiseCancelCanExecuteChanged();
            OnPropertyChanged(IsDuringCancelPropertyName);
        }

        private void RaiseCancelCanExecuteChanged()
        {
            if (_cancelCommand != null)
                _cancelCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Set Default Command

        public const string IsDuringSetDefaultPropertyName = "IsDuringSetDefault";
        private bool _isDuringSetDefault = false;
        public bool IsDuringSetDefault
        {
            get
            {
                return _isDuringSetDefault;
            }
        }

        private DelegateCommand _setDefaultCommand;
        public ICommand SetDefaultCommand
        {
            get
            {
                if (_setDefaultCommand == null)
                    _setDefaultCommand = new DelegateCommand(SetDefault, CanSetDefault);

                return _setDefaultCommand;
            }
        }

        /// <summary>
        /// Re-runs InitGameIcon on the current path, which resets the cover type, icon, background
        /// and palette. Because InitGameIcon returns at its first await, the busy flag covers only
        /// the synchronous start of that work.
        /// </summary>
        private void SetDefault()
        {
            try
            {
                SetIsDuringSetDefault(true);
                InitGameIcon();
                // Cleared before the finally block raises CanExecuteChanged, so the command turns
                // off until the user changes the cover again.
                hasChanged = false;
            }
            catch (Exception e)
            {
                LogService.Error("set default cover error:" + e.Message + e.StackTrace);
                return;
            }
            finally
            {
                SetIsDuringSetDefault(false);
            }
        }
        private bool CanSetDefault()
        {
            // Example: after SetBackground, hasChanged is true, so this returns true. After
            // SetDefault, it returns false.
            return !_isDuringSetDefault && hasChanged;
        }

        private void SetIsDuringSetDefault(bool isDuring)
        {
            _isDuringSetDefault = isDuring;


            RaiseSetDefaultCanExecuteChanged();
            OnPropertyChanged(IsDuringSetDefaultPropertyName);
        }

        private void RaiseSetDefaultCanExecuteChanged()
        {
            if (_setDefaultCommand != null)
                _setDefaultCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #endregion

        #region Method

        /// <summary>
        /// Freezing makes the brush read-only so it can be shared across threads. WPF throws
        /// InvalidOperationException if the brush cannot be frozen. The cover is modified in place
        /// and its type is left as it is, so the GameCover change has to be raised by hand.
        /// </summary>
        public void SetBackground(SolidColorBrush background)
        {
            background.Freeze();
            GameCover.IconBackground = background;
            OnPropertyChanged(GameCoverPropertyName);
            hasChanged = true;
            RaiseSetDefaultCanExecuteChanged();
        }

        public void SetCustomCover(System.Windows.Media.Imaging.BitmapSource source)
        {
            // Freezing the bitmap makes it read-only. Switching the type to CustomCover makes this
            // image the cover's active look.
            source.Freeze();
            GameCover.CoverType = GameCoverTypes.CustomCover;
            GameCover.CustomCoverSource = source;
            OnPropertyChanged(GameCoverPropertyName);
            hasChanged = true;
            RaiseSetDefaultCanExecuteChanged();
            OnPropertyChanged(GameCoverPropertyName);
        }

        /// <summary>
        /// Icon extraction and fallback colour extraction run on the thread pool through Task.Run.
        /// When this is called from the UI thread, each await resumes there, so the cover is
        /// updated on the UI thread. If the icon is null, the cover is left unchanged.
        /// </summary>
        private async void InitGameIcon()
        {
            try
            {
                if (!string.IsNullOrEmpty(GamePath))
                {
                    var icon = await Task.Run(() => { return FileIconHelper.GetGameIcon(GamePath); });
                                    
                    if (icon != null)
                    {
                        SolidColorBrush background = null;
                        try
                        {
                            // A service failure is logged on its own so that the icon-derived
                            // fallback below still runs.
                            background = await service.GetDefaultBackground(GamePath);
                        }
                        catch (Exception ex)
                        {
                            LogService.Error("GetDefaultBackground failed " + GamePath + ex.Message + ex.StackTrace);
                        }
                        // Reached when the service returned null or failed. The background is then
                        // computed from the icon's own colours.
                        if (background == null)
                        {
                            background = await Task.Run(() => { return FileIconHelper.GetGameIconBackground(icon); });
                        }
                        GameCover.CoverType = GameCoverTypes.Icon;
                        GameCover.IconSource = icon;
                        GameCover.IconBackground = background;
                        // The palette offered to the user is built from the same icon.
                        PaletteColors = PaletteColorsFactory.CreatePaletteColors(icon);
                        this.OnPropertyChanged(GameCoverPropertyName);  
                    }                   
                }
            }
            catch (Exception e)
            {
                // Any other failure is logged, and the cover keeps whatever values it had before.
                LogService.Error("get icon failed: " + e.Message + e.StackTrace);
            }
        }

        private void CloseAddGameDialog(bool result)
        {
            // The result is recorded only when the inherited Notification is an
            // AddGameNotification; for any other notification type it is dropped.
            if (Notification != null && Notification is AddGameNotification)
            {
                (Notification as AddGameNotification).Result = result;
            }

            // FinishInteraction is the inherited callback that ends the dialog. If it is not set,
            // the result is stored but nothing closes.
            if (base.FinishInteraction != null)
            {
                base.FinishInteraction();
            }
        }

        #endregion
    }
}
