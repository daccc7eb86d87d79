/*
 * A dialog view model that lets the user change a game's cover: pick a custom image, recolour the
 * icon background, revert to the default, then apply or cancel. When the dialog's notification
 * arrives, OnNotificationChanged copies the game's cover into a new GameCover. That object's
 * setter runs InitCover, which loads thumbnails, the icon, its palette, the default background and
 * the default cover path. SetBackground and SetCustomCover edit only that copy and set change
 * flags, which the CanExecute checks of SetDefaultCommand and ChangeCoverCommand read. ChangeCover
 * sends the differences to IGamesService and closes the dialog, leaving the result on the
 * notification.
 */
using System.Security.AccessControl;
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Modules.Games.Models;
using MelraZo.Toolkit;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MelraZo.Modules.Games.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EditGameCoverViewModel:DialogBase
    {
        /// <summary>
        /// The entry being edited, taken from the notification. Its Source is cast to Game, and its
        /// Cover holds the saved state that CanChangeCover and ChangeCover compare GameCover
        /// against.
        /// </summary>
        private GameItem item;
        private IGamesService service;
        /// <summary>
        /// True when the current icon background differs from defaultBackground by string form.
        /// SetBackground and InitCover set it, and SetGameDefaultCover and SetDefault clear it.
        /// </summary>
        private bool backgroundChanged;
        /// <summary>
        /// Set only by SetCustomCover and cleared only by SetDefault; ChangeCover uploads the
        /// custom image only while it is true.
        /// </summary>
        private bool customCoverChanged;
        /// <summary>
        /// Null until InitCover resolves it, either from the service or by computing it from the
        /// icon.
        /// </summary>
        private SolidColorBrush defaultBackground;
        /// <summary>
        /// Assigned only when the prescribed PNG file exists; SetGameDefaultCover falls back to the
        /// icon while this stays empty.
        /// </summary>
        private string defaultCoverPath;

        public const string GameCoverPropertyName = "GameCover";
        private GameCover _gameCover;

        public const string PaletteColorsPropertyName = "PaletteColors";
        /// <summary>
        /// Starts as an empty array. The constructor replaces it with the default palette, and
        /// InitCover replaces that with one built from the icon.
        /// </summary>
        private IEnumerable<Color> _paletteColors = new Color[] { };

        /// <summary>
        /// Constructor.
        /// </summary>
        [ImportingConstructor]
        public EditGameCoverViewModel(IGamesService service)
        {
            this.service = service;
            this.PaletteColors = PaletteColorsFactory.GetDefaultPaletteColors();
        }

        public GameCover GameCover
        {
            get { return _gameCover; }
            set
            {
                // Reference comparison, so assigning the same instance again does not rerun
                // InitCover.
                if (_gameCover == value)
                {
                    return;
                }

                _gameCover = value;
                // InitCover is async void and runs synchronously up to its first await.
                // Thumbnails, icon and palette are therefore set before the property change is
                // raised, but the default background arrives later.
                InitCover();
                this.OnPropertyChanged(EditGameCoverViewModel.GameCoverPropertyName);
            }
        }

        public IEnumerable<Color> PaletteColors
        {
            get { return _paletteColors; }
            set
            {
                if (_paletteColors != value)
                {
                    _paletteColors = value;
                    this.OnPropertyChanged(EditGameCoverViewModel.PaletteColorsPropertyName);
                }
            }
        }

        public const string IsDuringCancelPropertyName = "IsDuringCancel";
        private bool _isDuringCancel = false;
        public bool IsDuringCancel { get { return _isDuringCancel; } }

        private DelegateCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // CanCancel is queried again whenever SetIsDuringCancel raises
                    // CanExecuteChanged.
                    _cancelCommand = new DelegateCommand(this.Cancel, this.CanCancel);
                }
                return _cancelCommand;
            }
        }

        private void Cancel()
        {
            try
            {
                // The flag is raised before closing and cleared in finally, so the cancel command
                // stays disabled while the dialog closes.
                this.SetIsDuringCancel(true);
                CloseEditCoverDialog(true);
            }
            catch (Exception ex)
            {
                LogService.Error("Cancel failed" + ex.Message + ex.StackTrace);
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
            this.RaiseCancelCanExecuteChanged();
            this.OnPropertyChanged(EditGameCoverViewModel.IsDuringCancelPropertyName);
        }

        private void RaiseCancelCanExecuteChanged()
        {
            if (_cancelCommand != null)
            {
                _cancelCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringSetDefaultPropertyName = "IsDuringSetDefault";
        private bool _isDuringSetDefault = false;
        public bool IsDuringSetDefault { get { return _isDuringSetDefault; } }

        private DelegateCommand _setDefaultCommand;
        public ICommand SetDefaultCommand
        {
            get
            {
                if (_setDefaultCommand == null)
                {
                    _setDefaultCommand = new DelegateCommand(this.SetDefault, this.CanSetDefault);
                }
                return _setDefaultCommand;
            }
        }

        private void SetDefault()
        {
            try
            {
                this.SetIsDuringSetDefault(true);
                // SetGameDefaultCover refreshes the commands before these flags are cleared. The
                // finally block raises CanExecuteChanged again, so the buttons see the cleared
                // flags.
                SetGameDefaultCover();
                backgroundChanged=false;
                customCoverChanged=false;
            }
            catch (Exception e)
            {
                LogService.Error("set default cover error:" + e.Message + e.StackTrace);
            }
            finally
            {
                SetIsDuringSetDefault(false);
            }
        }

        private bool CanSetDefault()
        {
            // Enabled only when the background differs from the default or the cover is currently
            // custom. For example, an Icon cover whose background equals the default leaves it
            // disabled.
            return !_isDuringSetDefault && (backgroundChanged || GameCover.CoverType==GameCoverTypes.CustomCover);
        }

        private void SetIsDuringSetDefault(bool isDuring)
        {
            _isDuringSetDefault = isDuring;
            this.RaiseSetDefaultCanExecuteChanged();
            this.OnPropertyChanged(EditGameCoverViewModel.IsDuringSetDefaultPropertyName);
        }

        private void RaiseSetDefaultCanExecuteChanged()
        {
            if (_setDefaultCommand != null)
            {
                _setDefaultCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringChangeCoverPropertyName = "IsDuringChangeCover";
        private bool _isDuringChangeCover = false;
        public bool IsDuringChangeCover { get { return _isDuringChangeCover; } }

        private DelegateCommand _changeCoverCommand;
        public ICommand ChangeCoverCommand
        {
            get
            {
                if (_changeCoverCommand == null)
                {
                    _changeCoverCommand = new DelegateCommand(this.ChangeCover,this.CanChangeCover);
                }
                return _changeCoverCommand;
            }
        }

        /// <summary>
        /// Chage current cover
        /// </summary>
        private async void ChangeCover()
        {
            try
            {
                this.SetIsDuringChangeCover(true);
                // If Source is not a Game, execution reaches the throw below; the exception is
                // logged and the dialog closes with false.
                var game = item.Source as Game;
                if (game != null)
                {
                    // Uploads only when a new image was picked and the cover type is still custom
                    // at the time of applying.
                    if (customCoverChanged && GameCover.CoverType==GameCoverTypes.CustomCover)
                    {
                        await service.ModifyGameCustomCover(game, GameCover.CustomCoverSource);
                    }
                    // If the saved cover was custom and the user switched to another type, passing
                    // null removes the stored custom cover.
                    if(item.Cover.CoverType==GameCoverTypes.CustomCover && GameCover.CoverType!=GameCoverTypes.CustomCover)
                    {
                        await service.ModifyGameCustomCover(game, null);
                    }
                    // The background is written whenever the final type is Icon, even if it did
                    // not change.
                    if(GameCover.CoverType==GameCoverTypes.Icon)
                    {
                        await service.ModifyGameIconBackground(game, GameCover.IconBackground);
                    }
                    
                    // The service calls are awaited one after another; any failure skips the rest
                    // and closes with false instead.
                    CloseEditCoverDialog(true);
                    return;
                }
                throw new Exception("game is null");
            }
            catch (Exception e)
            {
                LogService.Error("Change Game cover Failed:" + e.Message + e.StackTrace);
                CloseEditCoverDialog(false);
            }
            finally
            {
                SetIsDuringChangeCover(false);
            }
        }

        private bool CanChangeCover()
        {
            // Enabled when the type differs from the saved one, when a new custom image was
            // picked, or when both backgrounds exist and their string forms differ. For example,
            // saved "#FF000000" against current "#FFFFFFFF" enables it.
            return !_isDuringChangeCover && (this.GameCover.CoverType!=item.Cover.CoverType || customCoverChanged || (this.GameCover.IconBackground!=null
                && item.Cover.IconBackground!=null && !this.GameCover.IconBackground.ToString().Equals(item.Cover.IconBackground.ToString())));
        }

        private void SetIsDuringChangeCover(bool isDuring)
        {
            _isDuringChangeCover = isDuring;
            this.RaiseChangeCoverCanExecuteChanged();
            this.OnPropertyChanged(EditGameCoverViewModel.IsDuringChangeCoverPropertyName);
        }

        private void RaiseChangeCoverCanExecuteChanged()
        {
            if (_changeCoverCommand != null)
            {
                _changeCoverCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Set Default background for game icon
        /// </summary>
        /// <param name="background"></param>
        public void SetBackground(SolidColorBrush background)
        {
            // Freezing makes the brush immutable, so it can be stored on the cover and compared
            // without later changes.
            background.Freeze();
            // Mutates the existing GameCover in place and leaves CoverType as it is, so its setter
            // never runs and the change notification is raised by hand.
            GameCover.IconBackground = background;
            OnPropertyChanged(GameCoverPropertyName);

            if (defaultBackground != null)
            {
                // Separate brush instances of the same colour are different objects, so they are
                // compared by their "#AARRGGBB" text. Picking the default colour again therefore
                // resets the flag to false.
                backgroundChanged = !defaultBackground.ToString().Equals(background.ToString());
            }
            else
            {
                // With no known default, any chosen background counts as a change.
                backgroundChanged = true;
            }
            RaiseSetDefaultCanExecuteChanged();
            RaiseChangeCoverCanExecuteChanged();
        }

        /// <summary>
        /// Set Game Custom Cover
        /// </summary>
        /// <param name="source"></param>
        public void SetCustomCover(BitmapSource source)
        {
            source.Freeze();
            GameCover.CoverType = GameCoverTypes.CustomCover;
            GameCover.CustomCoverSource = source;
            // Stays true until SetDefault clears it, even if the user later switches the type away
            // from custom.
            customCoverChanged = true;

            RaiseSetDefaultCanExecuteChanged();
            RaiseChangeCoverCanExecuteChanged();
            OnPropertyChanged(GameCoverPropertyName);
        }

        private void CloseEditCoverDialog(bool result)
        {
            // The requester reads the result from the notification after FinishInteraction. With
            // any other notification type, the dialog only closes.
            if (this.Notification != null && this.Notification is EditGameNotification)
            {
                (this.Notification as EditGameNotification).Result = result;
            }
            // When no interaction host has supplied FinishInteraction, nothing closes.
            if (this.FinishInteraction != null)
            {
                this.FinishInteraction();
            }
        }

        /// <summary>
        /// Set Game Default Cover
        /// </summary>
        private void SetGameDefaultCover()
        {
            // Prefers the prescribed cover file found by InitCover; otherwise reverts to the icon
            // with the default background.
            if (!string.IsNullOrEmpty(defaultCoverPath))
            {
                // The thumbnail is rebuilt from the file path instead of reusing an earlier
                // source.
                GameCover.DefaultCoverSource = FileIconHelper.CreateThumbnail(defaultCoverPath, 600);
                GameCover.DefaultCover = defaultCoverPath;
                GameCover.CoverType = GameCoverTypes.DefaultCover;
            }
            else
            {
                GameCover.CoverType = GameCoverTypes.Icon;
                GameCover.IconBackground = defaultBackground;
                // Only the background flag is cleared here; SetDefault clears customCoverChanged
                // after this returns.
                backgroundChanged = false;
            }
            OnPropertyChanged(GameCoverPropertyName);
            RaiseSetDefaultCanExecuteChanged();
            RaiseChangeCoverCanExecuteChanged();
        }

        private async void InitCover()
        {
            try
            {
                // Each source is built only when its path is non-empty, so a missing path leaves
                // that source unset.
                if(!String.IsNullOrEmpty(GameCover.CustomCover))
                {
                    GameCover.CustomCoverSource = FileIconHelper.CreateThumbnail(GameCover.CustomCover,600);
                }
                if (!String.IsNullOrEmpty(GameCover.DefaultCover))
                {
                    GameCover.DefaultCoverSource = FileIconHelper.CreateThumbnail(GameCover.DefaultCover, 600);
                }
                if (!string.IsNullOrEmpty(GameCover.Icon))
                {
                    GameCover.IconSource = FileIconHelper.GetGameIcon(GameCover.Icon);
                }
                if (GameCover.IconSource != null)
                {
                    // The palette is replaced only when an icon image was loaded.
                    this.PaletteColors = PaletteColorsFactory.CreatePaletteColors(GameCover.IconSource);
                }

                // The name comes from the game's GUID with invalid file name characters stripped,
                // giving a path of the form DefaultGameCoverDirectory\<guid>.png.
                string CoverName = GenerateGameCoverName(((Game)item.Source).ID.GameGUID.ToString());
                string PrescribedPath = string.Format("{0}\\{1}.png", CommonPaths.DefaultGameCoverDirectory, CoverName);
                // defaultCoverPath is only assigned here, never cleared, so a path found earlier
                // is kept.
                if (File.Exists(PrescribedPath))
                {
                    defaultCoverPath = PrescribedPath;
                }

                if(GameCover.IconSource!=null)
                {
                    SolidColorBrush iconBackground=null;
                    try
                    {
                        // The service's stored default is tried first; an error is logged and
                        // handled as if no value had been returned.
                        var v = await this.service.GetDefaultBackground((Game)item.Source);
                        iconBackground = v;
                    }
                    catch (Exception e)
                    {
                        LogService.Error("GetDefaultBackground failed "+ ((Game)item.Source).Name + e.Message + e.StackTrace);
                    }
                    if (iconBackground == null)
                    {
                        // The fallback background is computed from the icon on a thread-pool
                        // thread.
                        var v = await Task.Run(() => {return FileIconHelper.GetGameIconBackground(GameCover.IconSource);});
                        iconBackground = v;
                    }
                    if(iconBackground!=null)
                    {
                        defaultBackground = iconBackground;
                        // Compares the resolved default with the background copied from the game,
                        // so a game already using the default starts with the flag false.
                        backgroundChanged = !defaultBackground.ToString().Equals(GameCover.IconBackground.ToString());
                    }                    
                }
            }
            catch(Exception e)
            {   
                // Any failure is logged rather than rethrown, and the command states below are
                // refreshed anyway.
                LogService.Error("InitCover failed" + e.Message + e.StackTrace);
            }
            // Runs after the awaits, so CanExecute is reconsidered with the defaults now loaded.
            RaiseSetDefaultCanExecuteChanged();
            RaiseChangeCoverCanExecuteChanged();
        }

        /// <summary>
        /// Generate a filename without invalid file name characters
        /// </summary>
        public static string GenerateGameCoverName(string gameName)
        {
            // A null or empty input maps to the fixed name "default".
            if (String.IsNullOrEmpty(gameName))
            {
                return "default";
            }

            // Each invalid character is removed, not replaced; for example, "a:b" becomes "ab".
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                gameName = gameName.Replace(invalidChar.ToString(), String.Empty);
            }

            return gameName;
        }

        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            base.OnNotificationChanged(oldValue, newValue);
            // A notification of any other type, including null, closes the dialog with false.
            var notification = newValue as EditGameNotification;
            if (notification != null)
            {
                this.item = notification.Item;
                // When Source is not a Game, GameCover is not assigned.
                if (this.item.Source is Game)
                {
                    // Copying the fields into a new object means edits in the dialog change only
                    // this copy, not the Cover object of the game.
                    GameCover cover=new GameCover();
                    cover.CoverType=((Game)this.item.Source).Cover.CoverType;
                    cover.CustomCover=((Game)this.item.Source).Cover.CustomCover;
                    cover.DefaultCover=((Game)this.item.Source).Cover.DefaultCover;
                    cover.Icon = ((Game)this.item.Source).Cover.Icon;
                    cover.IconBackground=((Game)this.item.Source).Cover.IconBackground;
                    this.GameCover = cover;
                }
            }
            else
            {
                CloseEditCoverDialog(false);
            }
        }
    }
}
