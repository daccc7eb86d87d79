/*
 * Drives an FPS chart dialog. It shows recorded frame rates, lets the user restyle the chart
 * background, and exports or shares the chart. The dialog opens through OnNotificationChanged,
 * which copies the records, background and game name from an FpsChartOperationNotification into
 * the attached FpsChart. Each user action is a DelegateCommand paired with an IsDuringX flag:
 * CanExecute returns false while the flag is set, and SetIsDuringX raises both CanExecuteChanged
 * and PropertyChanged. Background edits change a private FPSBackground and redraw it on the
 * dispatcher. Save stores the edits through IGamesService, and Cancel reloads the stored copy.
 * Sharing, copying and image saving all start from a chart image file returned by
 * GetFPSChartTempImgPath.
 */
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Common.Navigation;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using System.ComponentModel.Composition;
using System.Windows;
using MelraZo.Interfaces.Gamecaster;
using MelraZo.Modules.Games.Controls;
using MelraZo.Toolkit;
using MelraZo.Modules.Games.Models;
using Ixtelin.Toolkit.Language;
using Ixtelin.Toolkit.Controls;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Common.Logging;
using MelraZo.Common.Common;
using System.Windows.Media.Imaging;
using Ixtelin.Common.Storage;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals;
using System.Windows.Media;

namespace MelraZo.Modules.Games.ViewModels
{
    /// <summary>
    /// Exported to MEF as NonShared, so each resolve builds a new instance. Each instance therefore
    /// registers its own ShareCompleted handler in the constructor and keeps its own background
    /// edits.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FpsChartOperationViewModel : DialogBase
    {
        /// <summary>
        /// Supplies the path of a rendered chart image file. Imgur, Twitter, Facebook, SaveImage
        /// and Copy all await it and do nothing further when it is null or yields an empty path. It
        /// must be assigned from outside before those commands can do anything.
        /// </summary>
        public Func<Task<string>> GetFPSChartTempImgPath;

        /// <summary>
        /// The Imgur client is initialised for ThirdpartPlatforms.Imgur in the constructor. The
        /// upload result arrives later through its ShareCompleted event, not through the awaited
        /// SharePicture call.
        /// </summary>
        private IShareClient _imgurShareClient;
        private IShareService _shareService;

        private IGamesService _gameService;

        /// <summary>
        /// The working copy of the chart background that the setting commands edit. It is first
        /// assigned in OnNotificationChanged, and only when FpsChart is already set.
        /// BackgroundOpacity, Default, Cancel, Save and UpdateBackgroundColor all dereference it.
        /// </summary>
        private FPSBackground _background;
        /// <summary>
        /// The FPS records from the notification, kept so SaveCSV can write them out. It stays null
        /// until a notification arrives with FpsChart set.
        /// </summary>
        private List<FPSRecord> _datas;

        /// <summary>
        /// Dialog sizes passed to SetSizeAction: SettingSize while IsSetting is true, NormalSize
        /// otherwise and on Initialize. Set them before either of those runs.
        /// </summary>
        private Size _settingSize;
        private Size _normalSize;

        #region Property

        /// <summary>
        /// The chart control this view model drives. It must be set before the notification
        /// arrives, or OnNotificationChanged skips loading the data and background.
        /// </summary>
        public FPSChart FpsChart { get; set; }

        public Size SettingSize
        {
            get { return _settingSize; }
            set
            {
                _settingSize = value;
            }
        }

        public Size NormalSize
        {
            get { return _normalSize; }
            set
            {
                _normalSize = value;
            }
        }
        
        public const string GameNamePropertyName = "GameName";
        private string _gameName;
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
        
        public const string PaletteColorsPropertyName = "PaletteColors";
        /// <summary>
        /// Starts as an empty array so bindings never see null. The constructor replaces it with
        /// the default palette.
        /// </summary>
        private IEnumerable<Color> _paletteColors = new Color[0];

        public IEnumerable<System.Windows.Media.Color> PaletteColors
        {
            get
            {
                return _paletteColors;
            }

            set
            {
                // Compares by reference, so assigning a new sequence with the same colors still
                // raises PropertyChanged.
                if (_paletteColors != value)
                {
                    _paletteColors = value;
                    OnPropertyChanged(PaletteColorsPropertyName);
                }
            }
        }

        public const string IsSettingPropertyName = "IsSetting";
        private bool _isSetting;
        public bool IsSetting
        {
            get
            {
                return _isSetting;
            }

            set
            {
                if (_isSetting == value)
                {
                    return;
                }

                _isSetting = value;
                // Switching into or out of setting mode resizes the dialog. The resize is posted
                // to the dispatcher, so it runs after the current handler finishes rather than
                // inside the property setter.
                if (IsSetting)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetSizeAction?.Invoke(SettingSize);
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetSizeAction?.Invoke(NormalSize);
                    }));
                }

                OnPropertyChanged(IsSettingPropertyName);
            }
        }

        public const string BackgroundOpacityPropertyName = "BackgroundOpacity";
        private double _backgroundOpacity;
        /// <summary>
        /// Mirrors the opacity into _background and redraws, so a binding such as a slider changes
        /// the chart live. Setting it before _background exists would throw a
        /// NullReferenceException.
        /// </summary>
        public double BackgroundOpacity
        {
            get
            {
                return _backgroundOpacity;
            }

            set
            {
                if (_backgroundOpacity == value)
                {
                    return;
                }

                _backgroundOpacity = value;

                _background.Opacity = _backgroundOpacity;

                // Redraws on every real change; equal values returned early above.
                UpdateFpsBackground();

                OnPropertyChanged(BackgroundOpacityPropertyName);
            }
        }

        public const string IsDuringImgurPropertyName = "IsDuringImgur";
        private bool _isDuringImgur;
        /// <summary>
        /// Read-only to bindings; only SetIsDuringImgur changes it. The other IsDuringX properties
        /// follow the same pattern.
        /// </summary>
        public bool IsDuringImgur
        {
            get
            {
                return _isDuringImgur;
            }
        }

        private DelegateCommand _imgurCommand;
        /// <summary>
        /// Created lazily on first read. The RaiseXCanExecuteChanged helpers check the field for
        /// null, because nothing needs notifying if the view never asked for the command.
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
        /// IsDuringImgur is cleared here only on failure or when no image path comes back. On success it stays set until
        /// ShareCompleted fires, so the button stays disabled for the whole upload, not just until
        /// SharePicture returns.
        /// </summary>
        private async void Imgur()
        {
            try
            {
                // Unlike the other share commands, the busy flag is raised only when an image
                // source exists. With no delegate, the button stays enabled and nothing happens.
                if (GetFPSChartTempImgPath != null)
                {
                    SetIsDuringImgur(true);
                    var path = await GetFPSChartTempImgPath();
                    if (!string.IsNullOrEmpty(path))
                    {
                        // Awaiting this only covers starting the upload. The result, and clearing
                        // the flag on success, come from _imgurShareClient_ShareCompleted.
                        await _imgurShareClient.SharePicture(path, "");
                    }
                    else
                    {
                        SetIsDuringImgur(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while rendering the image or starting the upload are logged, shown to
                // the user as a localized message, and re-enable the button.
                LogService.Error("Imgur failed:" + ex.Message + ex.StackTrace);
                var noti = new Notification()
                {
                    Title = LanguageService.GetText("Information"),
                    Content = LanguageService.GetText("Games_ShareImgurFailed")
                };
                MelraZoMessageBox.Show(noti);
                SetIsDuringImgur(false);
            }
        }

        /// <summary>
        /// Handles the end of an Imgur upload. On success it opens the uploaded image's page;
        /// otherwise it shows the localized failure message. Either way it clears the busy flag set
        /// in Imgur.
        /// </summary>
        private void _imgurShareClient_ShareCompleted(object sender, ShareResult e)
        {
            if (e.IsSuccess)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Takes the third dot-separated piece of the message text and keeps what
                        // follows its first slash. For example, "i.imgur.com/abc.png" splits into
                        // "i", "imgur", "com/abc" and "png", and "com/abc" then gives "abc". Any
                        // parse failure is swallowed by the empty catch below.
                        string guid = e.ErrorMessage.Split('.')[2].Split('/')[1];

                        // Passing the address to explorer.exe opens it in the system's default
                        // handler for web links.
                        Process.Start("explorer.exe", "http://imgur.com/" + guid);
                    }
                    catch { }
                }));
            }
            else
            {
                var noti = new Notification()
                {
                    Title = LanguageService.GetText("Information"),
                    Content = LanguageService.GetText("Games_ShareImgurFailed")
                };
                MelraZoMessageBox.Show(noti);
            }

            // Runs after both branches, so the Imgur button is re-enabled whether the upload
            // succeeded or failed.
            SetIsDuringImgur(false);
        }

        private bool CanImgur()
        {
            return !_isDuringImgur;
        }

        /// <summary>
        /// Order matters here: the field is written before CanExecuteChanged is raised, so CanImgur
        /// already sees the new value when the command re-queries it.
        /// </summary>
        private void SetIsDuringImgur(bool isDuring)
        {
            _isDuringImgur = isDuring;
            RaiseImgurCanExecuteChanged();
            OnPropertyChanged(IsDuringImgurPropertyName);
        }

        private void RaiseImgurCanExecuteChanged()
        {
            if (_imgurCommand != null)
            {
                _imgurCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringTwitterPropertyName = "IsDuringTwitter";
        private bool _isDuringTwitter;
        public bool IsDuringTwitter
        {
            get
            {
                return _isDuringTwitter;
            }
        }

        private DelegateCommand _twitterCommand;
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
        /// Shares the rendered chart image through IShareService to Twitter. Errors are only
        /// logged, with no message to the user. The finally block re-enables the command on every
        /// path, including a null delegate or an empty path.
        /// </summary>
        private async void Twitter()
        {
            try
            {
                // Set before the null check, so the command is briefly disabled even when there is
                // nothing to share.
                SetIsDuringTwitter(true);

                if (GetFPSChartTempImgPath != null)
                {
                    var path = await GetFPSChartTempImgPath();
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

        private void SetIsDuringTwitter(bool isDuring)
        {
            _isDuringTwitter = isDuring;
            RaiseTwitterCanExecuteChanged();
            OnPropertyChanged(IsDuringTwitterPropertyName);
        }

        private void RaiseTwitterCanExecuteChanged()
        {
            if (_twitterCommand != null)
            {
                _twitterCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringFacebookPropertyName = "IsDuringFacebook";
        private bool _isDuringFacebook;
        public bool IsDuringFacebook
        {
            get
            {
                return _isDuringFacebook;
            }
        }

        private DelegateCommand _facebookCommand;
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
        /// Same flow as Twitter but targets Facebook: disable, render, share, log any exception,
        /// and always re-enable.
        /// </summary>
        private async void Facebook()
        {
            try
            {
                SetIsDuringFacebook(true);
                if (GetFPSChartTempImgPath != null)
                {
                    var path = await GetFPSChartTempImgPath();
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

        private void SetIsDuringFacebook(bool isDuring)
        {
            _isDuringFacebook = isDuring;
            RaiseFacebookCanExecuteChanged();
            OnPropertyChanged(IsDuringFacebookPropertyName);
        }

        private void RaiseFacebookCanExecuteChanged()
        {
            if (_facebookCommand != null)
            {
                _facebookCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringSaveCSVPropertyName = "IsDuringSaveCSV";
        private bool _isDuringSaveCSV;
        public bool IsDuringSaveCSV
        {
            get
            {
                return _isDuringSaveCSV;
            }
        }

        private DelegateCommand _saveCSVCommand;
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
        /// Writes the game name, hardware lines, a fixed credit line, the FPS summary and the
        /// "dateTime,FPS" column header. One row per record follows. Any exception, including the
        /// one rethrown from the inner catch, ends in the outer catch and is only logged.
        /// </summary>
        private void SaveCSV()
        {
            try
            {
                SetIsDuringSaveCSV(true);

                var gameName = GameName;
                var cpu = string.Format("CPU: {0}", FpsChart.CPU);
                var gpu = string.Format("GPU: {0}", FpsChart.GPU);                
                var memory = string.Format("RAM: {0}", FpsChart.Memory);
                var resolution = string.Format("Resolution: {0}", FpsChart.Resolution);
                // For example, AVG 58, MIN 30 and MAX 75 give "FPS average: 58  min: 30  max: 75",
                // with two spaces between the parts.
                var score = string.Format("FPS average: {0}  min: {1}  max: {2}", FpsChart.AVG, FpsChart.MIN, FpsChart.MAX);
                var feik = "Powered by Cortex";
                var title = "dateTime,FPS";
                
                // Offers "FpsData.csv" on the desktop. Nothing is written unless the helper
                // returns a stream, so a cancelled dialog falls through to the finally block.
                var result = FileDialogHelper.ShowSaveFileDialog("FpsData.csv", "CSV(.csv)|*.csv",".csv", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), true);
                if (result.Stream != null)
                {
                    StreamWriter outStream = null;

                    try
                    {
                        // The file is written as UTF-8 so game and hardware names in any script
                        // survive.
                        outStream = new StreamWriter(result.Stream, Encoding.UTF8);
                        //头部
                        string line = gameName;
                        outStream.WriteLine(line);

                        line = cpu;
                        outStream.WriteLine(line);

                        line = gpu;
                        outStream.WriteLine(line);

                        line = memory;
                        outStream.WriteLine(line);

                        line = resolution;
                        outStream.WriteLine(line);

                        line = feik;
                        outStream.WriteLine(line);

                        line = score;
                        outStream.WriteLine(line);

                        line = title;
                        outStream.WriteLine(line);

                        // With no records, the file holds only the eight header lines.
                        if (_datas != null)
                        {
                            for (int i = 0; i < _datas.Count; i++)
                            {
                                // Each row is the record's time in the current culture's long time
                                // format and its FPS. For example, 14:05:09 and 60 become
                                // "14:05:09,60" under a culture using 24-hour time. The date part
                                // is not written.
                                line = _datas[i].DateTime.ToLongTimeString() + "," + _datas[i].Fps.ToString();
                                outStream.WriteLine(line);
                            }
                        }

                        outStream.Close();
                        result.Stream.Close();
                    }
                    catch (Exception ex)
                    {
                        // Both the writer and the underlying stream are closed before rethrowing,
                        // so the chosen file is not left open.
                        if (outStream != null)
                        {
                            outStream.Close();
                        }
                        if (result.Stream != null)
                        {
                            result.Stream.Close();
                        }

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
                // Runs after the dialog has closed, so the command was disabled for the whole time
                // the save dialog was open.
                SetIsDuringSaveCSV(false);
            }
        }
        private bool CanSaveCSV()
        {
            return !_isDuringSaveCSV;
        }

        private void SetIsDuringSaveCSV(bool isDuring)
        {
            _isDuringSaveCSV = isDuring;
            RaiseSaveCSVCanExecuteChanged();
            OnPropertyChanged(IsDuringSaveCSVPropertyName);
        }

        private void RaiseSaveCSVCanExecuteChanged()
        {
            if (_saveCSVCommand != null)
            {
                _saveCSVCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringSaveImagePropertyName = "IsDuringSaveImage";
        private bool _isDuringSaveImage;
        public bool IsDuringSaveImage
        {
            get
            {
                return _isDuringSaveImage;
            }
        }

        private DelegateCommand _saveImageCommand;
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
        /// Asks for a destination first and only then renders the chart. A cancelled dialog costs
        /// no rendering, and the finally block still re-enables the command.
        /// </summary>
        private async void SaveImage()
        {
            try
            {
                SetIsDuringSaveImage(true);

                var result = FileDialogHelper.ShowSaveFileDialog( "FpsData.png", "PNG(.png)|*.png",".png", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), false);
                if (string.IsNullOrEmpty(result.FileName))
                {
                    return;
                }
                
                if (GetFPSChartTempImgPath != null)
                {
                    var path = await GetFPSChartTempImgPath();
                    if (!string.IsNullOrEmpty(path))
                    {
                        // Overwrites an existing file of the same name. The user already confirmed
                        // the name in the save dialog.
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

        private void SetIsDuringSaveImage(bool isDuring)
        {
            _isDuringSaveImage = isDuring;
            RaiseSaveImageCanExecuteChanged();
            OnPropertyChanged(IsDuringSaveImagePropertyName);
        }

        private void RaiseSaveImageCanExecuteChanged()
        {
            if (_saveImageCommand != null)
            {
                _saveImageCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringDefaultPropertyName = "IsDuringDefault";
        private bool _isDuringDefault;
        public bool IsDuringDefault
        {
            get
            {
                return _isDuringDefault;
            }
        }

        private DelegateCommand _defaultCommand;
        public ICommand DefaultCommand
        {
            get
            {
                if (_defaultCommand == null)
                {
                    _defaultCommand = new DelegateCommand(Default, CanDefault);
                }
                return _defaultCommand;
            }
        }
        /// <summary>
        /// Resets the background to a fresh FPSBackground while keeping its Guid. The Guid is kept
        /// so a later Save replaces the same stored entry instead of adding one. The reset is not
        /// stored until Save runs.
        /// </summary>
        private void Default()
        {
            try
            {
                SetIsDuringDefault(true);
                var guid = _background.Guid;
                _background = new FPSBackground()
                {
                    Guid = guid,
                };

                UpdateFpsBackground();
                // Syncs the bound opacity with the new object's opacity. If the value differs, the
                // setter writes it back and redraws a second time; if equal, nothing more happens.
                BackgroundOpacity = _background.Opacity;
            }
            catch (Exception ex)
            {
                LogService.Error("Default failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringDefault(false);
            }
        }
        private bool CanDefault()
        {
            return !_isDuringDefault;
        }

        private void SetIsDuringDefault(bool isDuring)
        {
            _isDuringDefault = isDuring;
            RaiseDefaultCanExecuteChanged();
            OnPropertyChanged(IsDuringDefaultPropertyName);
        }

        private void RaiseDefaultCanExecuteChanged()
        {
            if (_defaultCommand != null)
            {
                _defaultCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringChangeBackgroundPropertyName = "IsDuringChangeBackground";
        private bool _isDuringChangeBackground;
        public bool IsDuringChangeBackground
        {
            get
            {
                return _isDuringChangeBackground;
            }
        }

        private DelegateCommand _changeBackgroundCommand;
        public ICommand ChangeBackgroundCommand
        {
            get
            {
                if (_changeBackgroundCommand == null)
                {
                    _changeBackgroundCommand = new DelegateCommand(ChangeBackground, CanChangeBackground);
                }
                return _changeBackgroundCommand;
            }
        }
        /// <summary>
        /// Lets the user pick an image file, position it in a second dialog and, on confirmation,
        /// make it the chart background. The positioned image goes to a temporary file, so the
        /// stored background is untouched until Save.
        /// </summary>
        private void ChangeBackground()
        {
            try
            {
                SetIsDuringChangeBackground(true);
                // Opens in the user's Pictures folder and lists png, bmp and jpg/jpeg files under
                // a localized label.
                var result = FileDialogHelper.ShowOpenFileDialog(string.Format("{0} (*.png,*.bmp,*.jpg,*jpeg)|*png;*.bmp;*.jpg;*jpeg;", LanguageService.GetText("Games_ImageFile")), "*.png", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                if (result.IsValid)
                {
                    // A null thumbnail, for an unreadable image, ends the command without showing
                    // the positioning dialog.
                    var thumbnail = FileIconHelper.CreateThumbnail(result.FileName);
                    if (thumbnail != null)
                    {
                        var noti = new FpsBackgroundPositionNotification();
                        noti.Source = thumbnail;
                        noti.Result = false;
                        noti.Title = LanguageService.GetText("Games_PositionBackground", TextCases.Title);

                        DialogService.Show<FpsBackgroundPositionNotification>("Games_FPSBackgroundPosition", WindowStartupLocation.CenterOwner, noti, n =>
                        {
                            // Result is true only when the user confirms the positioning dialog;
                            // it starts false above.
                            if (n.Result)
                            {
                                // Every positioned image goes to the same temporary file,
                                // FPSDatas\tempFpsBackground.png in the Data storage folder. Save
                                // looks for this exact path to know that a new image needs
                                // keeping.
                                var file = string.Format("FPSDatas\\{0}.png", "tempFpsBackground");
                                //保存图片到tempFpsBackground.png
                                var newPath = StorageService.GetFilePath(StorageFolders.Data, file);
                                SavePngImage(newPath, n.Source);

                                {
                                    // An image background replaces any color background, so
                                    // Background is cleared here. UpdateBackgroundColor does the
                                    // reverse.
                                    _background.BackgroundImgPath = newPath;
                                    _background.Background = string.Empty;
                                    // Image backgrounds start at 0.6 opacity, while color
                                    // backgrounds start at 0.3 in UpdateBackgroundColor.
                                    _background.Opacity = 0.6;

                                    BackgroundOpacity = _background.Opacity;
                                    UpdateFpsBackground();
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("ChangeBackground failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringChangeBackground(false);
            }
        }

        /// <summary>
        /// Encodes a bitmap as a PNG file, creating or truncating the target. An empty path or a
        /// null image makes it return without writing. IO and encoding errors are swallowed, so
        /// callers get no signal when the file was not written.
        /// </summary>
        public static void SavePngImage(string filePath, BitmapSource image)
        {
            if (string.IsNullOrEmpty(filePath) || image == null)
            {
                return;
            }

            try
            {
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(stream);
                }
            }
            catch
            {
            }
        }

        private bool CanChangeBackground()
        {
            return !_isDuringChangeBackground;
        }

        private void SetIsDuringChangeBackground(bool isDuring)
        {
            _isDuringChangeBackground = isDuring;
            RaiseChangeBackgroundCanExecuteChanged();
            OnPropertyChanged(IsDuringChangeBackgroundPropertyName);
        }

        private void RaiseChangeBackgroundCanExecuteChanged()
        {
            if (_changeBackgroundCommand != null)
            {
                _changeBackgroundCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringCancelPropertyName = "IsDuringCancel";
        private bool _isDuringCancel;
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
                {
                    _cancelCommand = new DelegateCommand(Cancel, CanCancel);
                }
                return _cancelCommand;
            }
        }
        /// <summary>
        /// Throws away unsaved background edits by reloading the stored background for the same
        /// Guid, redraws it, and leaves setting mode. Leaving setting mode also shrinks the dialog
        /// back to NormalSize.
        /// </summary>
        private void Cancel()
        {
            try
            {
                SetIsDuringCancel(true);
                // Replaces the working copy with what IGamesService returns. Any temporary image
                // from ChangeBackground is no longer referenced by the background.
                _background = _gameService.GetFPSBackground(_background.Guid);
                UpdateFpsBackground();

                IsSetting = false;
            }
            catch (Exception ex)
            {
                LogService.Error("Cancel failed:" + ex.Message + ex.StackTrace);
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
            {
                _cancelCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringSetPropertyName = "IsDuringSet";
        private bool _isDuringSet;
        public bool IsDuringSet
        {
            get
            {
                return _isDuringSet;
            }
        }

        private DelegateCommand _setCommand;
        public ICommand SetCommand
        {
            get
            {
                if (_setCommand == null)
                {
                    _setCommand = new DelegateCommand(Set, CanSet);
                }
                return _setCommand;
            }
        }
        /// <summary>
        /// Enters setting mode; the IsSetting setter resizes the dialog to SettingSize.
        /// </summary>
        private void Set()
        {
            try
            {
                SetIsDuringSet(true);

                IsSetting = true;
            }
            catch (Exception ex)
            {
                LogService.Error("Set failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringSet(false);
            }
        }
        private bool CanSet()
        {
            return !_isDuringSet;
        }

        private void SetIsDuringSet(bool isDuring)
        {
            _isDuringSet = isDuring;
            RaiseSetCanExecuteChanged();
            OnPropertyChanged(IsDuringSetPropertyName);
        }

        private void RaiseSetCanExecuteChanged()
        {
            if (_setCommand != null)
            {
                _setCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringSavePropertyName = "IsDuringSave";
        private bool _isDuringSave;
        public bool IsDuringSave
        {
            get
            {
                return _isDuringSave;
            }
        }

        private DelegateCommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(Save, CanSave);
                }
                return _saveCommand;
            }
        }
        /// <summary>
        /// Stores the edited background and leaves setting mode. If the background points at the
        /// shared temporary image, that file is first copied to FPSDatas\&lt;Guid&gt;.png, so the
        /// next ChangeBackground cannot overwrite the stored image.
        /// </summary>
        private void Save()
        {
            try
            {
                SetIsDuringSave(true);

                var file = string.Format("FPSDatas\\{0}.png", "tempFpsBackground");
                var newPath = StorageService.GetFilePath(StorageFolders.Data, file);
                // Only a background whose image is the temporary file needs copying. Color
                // backgrounds, or images already saved under their Guid, go straight to
                // SetFPSBackground.
                if (!string.IsNullOrEmpty(_background.BackgroundImgPath) && _background.BackgroundImgPath.Equals(newPath))
                {
                    var newFile = string.Format("FPSDatas\\{0}.png", _background.Guid);
                    var oldPath = StorageService.GetFilePath(StorageFolders.Data, newFile);

                    //拷贝临时文件新图片
                    if (File.Exists(newPath))
                    {
                        // File.Copy without an overwrite flag throws when the target exists, so
                        // any earlier image for this Guid is deleted first.
                        if (File.Exists(oldPath))
                        {
                            File.Delete(oldPath);
                        }
                        File.Copy(newPath, oldPath);

                        // The stored background must point at the per-Guid file rather than the
                        // temporary one.
                        _background.BackgroundImgPath = oldPath;
                    }
                }

                // After storing, the notification's Result is set to true, telling the opener that
                // the background changed. The dialog stays open and only leaves setting mode.
                _gameService.SetFPSBackground(_background);
                UpdateFpsBackground();

                (Notification as FpsChartOperationNotification).Result = true;
                IsSetting = false;
            }
            catch (Exception ex)
            {
                LogService.Error("Save failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringSave(false);
            }
        }
        private bool CanSave()
        {
            return !_isDuringSave;
        }

        private void SetIsDuringSave(bool isDuring)
        {
            _isDuringSave = isDuring;
            RaiseSaveCanExecuteChanged();
            OnPropertyChanged(IsDuringSavePropertyName);
        }

        private void RaiseSaveCanExecuteChanged()
        {
            if (_saveCommand != null)
            {
                _saveCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringCopyPropertyName = "IsDuringCopy";
        private bool _isDuringCopy;
        public bool IsDuringCopy
        {
            get
            {
                return _isDuringCopy;
            }
        }

        private DelegateCommand _copyCommand;
        public ICommand CopyCommand
        {
            get
            {
                if (_copyCommand == null)
                {
                    _copyCommand = new DelegateCommand(Copy, CanCopy);
                }
                return _copyCommand;
            }
        }
        /// <summary>
        /// Puts the rendered chart image on the system clipboard. The clipboard calls run on the UI
        /// dispatcher, which owns WPF clipboard access, and the method awaits that operation before
        /// re-enabling the command.
        /// </summary>
        private async void Copy()
        {
            try
            {
                SetIsDuringCopy(true);
                if (GetFPSChartTempImgPath != null)
                {
                    var path = await GetFPSChartTempImgPath();
                    if (!string.IsNullOrEmpty(path))
                    {
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The file is loaded through the thumbnail helper and placed on the
                            // clipboard as a bitmap, not as a file path.
                            var bit = FileIconHelper.CreateThumbnail(path);

                            System.Windows.Clipboard.Clear();
                            System.Windows.Clipboard.SetImage(bit);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Copy failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringCopy(false);
            }
        }
        private bool CanCopy()
        {
            return !_isDuringCopy;
        }

        private void SetIsDuringCopy(bool isDuring)
        {
            _isDuringCopy = isDuring;
            RaiseCopyCanExecuteChanged();
            OnPropertyChanged(IsDuringCopyPropertyName);
        }

        private void RaiseCopyCanExecuteChanged()
        {
            if (_copyCommand != null)
            {
                _copyCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
        /// <summary>
        /// MEF supplies the share client, share service and games service.
        /// </summary>
        [ImportingConstructor]
        public FpsChartOperationViewModel(IShareClient imgurShareClient
            , IShareService shareService
            , IGamesService gameService
            )
        {
            _gameService = gameService;

            _shareService = shareService;
            _imgurShareClient = imgurShareClient;
            // Init comes before subscribing, so the client is set to Imgur before any completion
            // can be raised.
            _imgurShareClient.Init(ThirdpartPlatforms.Imgur);
            _imgurShareClient.ShareCompleted += _imgurShareClient_ShareCompleted;

            // Starts with the default palette from PaletteColorsFactory.
            PaletteColors = PaletteColorsFactory.GetDefaultPaletteColors1();
        }

        /// <summary>
        /// Receives the data for a new dialog session. Any notification that is not an
        /// FpsChartOperationNotification closes the dialog straight away with a false result.
        /// </summary>
        protected override void OnNotificationChanged(Microsoft.Practices.Prism.Interactivity.InteractionRequest.INotification oldValue, Microsoft.Practices.Prism.Interactivity.InteractionRequest.INotification newValue)
        {
            base.OnNotificationChanged(oldValue, newValue);
            var noti = newValue as FpsChartOperationNotification;
            if (noti == null)
            {
                CloseDialog(false);
                return;
            }

            // Chart data and background are loaded only when FpsChart is attached, but GameName
            // below is set in either case.
            if (FpsChart != null)
            {
                FpsChart.LastPlayedTime = noti.LastPlayedTime;
                FpsChart.Init(noti.Datas);
                _datas = noti.Datas;
                if (noti.Background != null)
                {
                    // Edits go to the object returned by Copy rather than the notification's own
                    // background. BackgroundOpacity then syncs from it, which also redraws when
                    // the value changes.
                    _background = noti.Background.Copy();
                    BackgroundOpacity = _background.Opacity;
                }
                else
                {
                    // Without a stored background, a default one is used. Its Opacity is not
                    // pushed into BackgroundOpacity here.
                    _background = new FPSBackground();
                }
                UpdateFpsBackground();
            }

            GameName = noti.GameName;
        }

        /// <summary>
        /// Sets the dialog to NormalSize once it starts, posted to the dispatcher like the resizes
        /// in IsSetting.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetSizeAction?.Invoke(NormalSize);
            }));
        }

        /// <summary>
        /// Switches to a color background given as a string. It clears any image path and resets
        /// opacity to 0.3 through BackgroundOpacity, which also redraws when the value changes. It
        /// needs _background to be set, and the change is stored only by Save.
        /// </summary>
        public void UpdateBackgroundColor(string color)
        {
            _background.Background = color;
            _background.BackgroundImgPath = string.Empty;

            _background.Opacity = 0.3;
            BackgroundOpacity = _background.Opacity;
            UpdateFpsBackground();
        }

        /// <summary>
        /// Posts the redraw to the UI dispatcher, so it is safe from any thread. Because it runs
        /// later, the chart receives whatever _background refers to at that moment, which may be a
        /// newer object than when the call was made.
        /// </summary>
        private void UpdateFpsBackground()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                FpsChart.LoadBackground(_background);
            }));
        }

        /// <summary>
        /// Writes the result into the notification when it is an FpsChartOperationNotification,
        /// then ends the interaction through FinishInteraction when that is set.
        /// </summary>
        private void CloseDialog(bool result)
        {
            if (Notification != null && Notification is FpsChartOperationNotification)
            {
                (Notification as FpsChartOperationNotification).Result = result;
            }

            if (FinishInteraction != null)
            {
                FinishInteraction.Invoke();
            }
        }
    }
}
