/*
 * Keeps a live, filterable list of captured media files for a WPF view. The constructor picks the
 * config and wraps MediaFiles in its default ListCollectionView. When a capture directory is
 * configured, Init loads the existing files, sorts them newest first and starts a
 * FileSystemWatcher on that directory. Watcher events arrive off the UI thread, so the handlers
 * marshal list changes through the application dispatcher. Created files are checked, waited on
 * until readable and added; deleted paths are removed; renames update the entry in place.
 * ApplyType and SelectGameName together drive the view filter, and ShowMediaInfoCommand raises a
 * details dialog for the selected file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Gamecaster.Interfaces;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Modules.Gamecaster.INotifications;
using MelraZo.Services.Gamecaster;
using System.IO;
using System.Threading;
using System.Windows;
using System.Collections.ObjectModel;

namespace MelraZo.Modules.Gamecaster.ViewModels
{
    /// <summary>
    /// NonShared means each import gets a new instance, so each one loads the files again and
    /// creates its own watcher.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MediaViewModel : PageBase
    {
        private IGameCaster _Igamecaster;
        [ImportingConstructor]
        public MediaViewModel(GamecasterServiceModule gamecasterServiceModule, IGameCaster iGamecaster)
        {
            _gamecasterServiceModule = gamecasterServiceModule;
            _Igamecaster = iGamecaster;
            // The module's Config is only the fallback; the service's Config replaces it below
            // when the service and its Config both exist.
            config = _gamecasterServiceModule.Config;
            if (_gamecasterServiceModule.GameCasterService != null && _gamecasterServiceModule.GameCasterService.Config != null)
            {
                config = _gamecasterServiceModule.GameCasterService.Config;
            }
            // The default view is tied to this exact collection instance. The MediaFiles setter
            // builds a new view when the collection is replaced, so filters and sorts set on the
            // old view do not carry over.
            CollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(MediaFiles);
            if (config != null && config.CommonConfig != null)
            {
                // Without a config or a CommonConfig, nothing is loaded and no watcher runs, so
                // the list stays empty.
                Init(config.CommonConfig.CaptureFileSaveDirectory);
            }
        }

        private GamecasterServiceModule _gamecasterServiceModule;
        private Ixtelin.GameCaster.Common.Configs.AllConfig config;

        /// <summary>
        /// Read by FilterGame, but it raises no change notification, so the view is only
        /// re-filtered when ApplyType runs after it changes.
        /// </summary>
        public string SelectGameName { get; set; }
        public ListCollectionView CollectionView { get; private set; }

        private FileSystemWatcher _fsWatcher;
        private MediaFileType _mediaFileType;

        #region User Interaction

        /// <summary>
        /// The view subscribes to this request to open the details dialog;
        /// ExecuteShowMediaInfoCommand raises it.
        /// </summary>
        public InteractionRequest<MediaInfoNotification> ShowMediaInfoRequest { get; } = new InteractionRequest<MediaInfoNotification>();

        #endregion

        #region GameNames Property


        public const String GameNamesPropertyName = "GameNames";
        /// <summary>
        /// Holds each distinct game name found among the loaded files, in the order first seen; in
        /// this class names are only added, by Init and the Created handler.
        /// </summary>
        private ObservableCollection<string> _GameNames = new ObservableCollection<string>();

        public ObservableCollection<string> GameNames
        {
            get { return _GameNames; }
            set
            {
                if (_GameNames == value)
                {
                    return;
                }
                _GameNames = value;
                OnPropertyChanged(GameNamesPropertyName);
            }
        }

        #endregion

        #region MediaFiles Property
        public const String MediaFilesPropertyName = "MediaFiles";
        private ObservableCollection<MediaFileInfo> _MediaFiles = new ObservableCollection<MediaFileInfo>();

        public ObservableCollection<MediaFileInfo> MediaFiles
        {
            get { return _MediaFiles; }
            set
            {
                if (_MediaFiles == value)
                {
                    return;
                }
                _MediaFiles = value;
                if (value != null)
                {
                    // A null value keeps the previous view, so CollectionView still points at the
                    // old collection.
                    CollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(value);
                }
                OnPropertyChanged(MediaFilesPropertyName);
            }
        }
        #endregion

        #region SelectedMediaFileInfo Property

        public const String SelectedMediaFileInfoPropertyName = "SelectedMediaFileInfo";
        private MediaFileInfo _SelectedMediaFileInfo;

        public MediaFileInfo SelectedMediaFileInfo
        {
            get { return _SelectedMediaFileInfo; }
            set
            {
                if (_SelectedMediaFileInfo == value)
                {
                    return;
                }
                _SelectedMediaFileInfo = value;
                OnPropertyChanged(SelectedMediaFileInfoPropertyName);
            }
        }

        #endregion

        /// <summary>
        /// Stores the type and reassigns the filter inside DeferRefresh, so the view re-evaluates
        /// every item once when the block ends. This is also the way to re-apply a changed
        /// SelectGameName.
        /// </summary>
        internal void ApplyType(MediaFileType mediaFileType)
        {
            _mediaFileType = mediaFileType;
            using (CollectionView.DeferRefresh())
            {
                CollectionView.Filter = FilterGame;
            }
        }

        /// <summary>
        /// Keeps an item only if it matches both the type and the game. Video keeps only
        /// VideoFileInfo items, Screenshot keeps only non-video MediaFileInfo items, and any other
        /// value such as All keeps both; for example, a VideoFileInfo with type Screenshot is
        /// dropped. A null or empty SelectGameName then lets every remaining item through;
        /// otherwise GameName must match exactly.
        /// </summary>
        private bool FilterGame(object de)
        {
            MediaFileInfo modle = de as MediaFileInfo;
            VideoFileInfo videoModel = de as VideoFileInfo;
            // Items that are not MediaFileInfo never pass the filter.
            if (modle == null)
            {
                return false;
            }
            if (_mediaFileType == MediaFileType.Video && videoModel == null)
            {
                return false;
            }
            if (_mediaFileType == MediaFileType.Screenshot && videoModel != null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(SelectGameName))
            {
                return true;
            }
            if (modle.GameName == SelectGameName)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called once, from the constructor. An empty directory does nothing at all, not even
        /// creating the watcher.
        /// </summary>
        private void Init(string saveDir)
        {
            if (string.IsNullOrEmpty(saveDir))
            {
                return;
            }
            // Loads every media file under the directory with automatic type detection and skips
            // null entries. This runs on the constructing thread, so the collections are filled
            // directly without the dispatcher.
            using (IEnumerator<MediaFileInfo> enumerator = _Igamecaster.GetMediaFiles(saveDir, string.Empty, MediaType.Auto).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MediaFileInfo model = enumerator.Current;
                    if (model == null)
                    {
                        continue;
                    }
                    if (!GameNames.Contains(model.GameName))
                    {
                        GameNames.Add(model.GameName);
                    }
                    MediaFiles.Add(model);
                }
            }
            // Sorting by CreationTime descending puts the newest capture first; the sort stays in
            // place for files added later.
            CollectionView.SortDescriptions.Add(new SortDescription("CreationTime", ListSortDirection.Descending));
            ApplyType(MediaFileType.All);

            try
            {
                // The directory is created when missing because FileSystemWatcher throws for a
                // path that does not exist. Any failure here is only logged, which leaves the list
                // loaded but not updated live.
                if (!Directory.Exists(saveDir))
                {
                    Directory.CreateDirectory(saveDir);
                }
                // Watches every file, including those in subfolders, for creation, deletion and
                // rename; changes to existing files are not handled.
                _fsWatcher = new FileSystemWatcher(saveDir, "*.*");
                _fsWatcher.EnableRaisingEvents = true;
                _fsWatcher.IncludeSubdirectories = true;
                _fsWatcher.Created += _fsWatcher_Created;
                _fsWatcher.Deleted += _fsWatcher_Deleted;
                _fsWatcher.Renamed += _fsWatcher_Renamed;
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("InitFileMonitor failed: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Runs on a watcher thread, so MediaFiles is changed through Dispatcher.Invoke. Any
        /// exception is logged and the event is dropped.
        /// </summary>
        void _fsWatcher_Created(object sender, FileSystemEventArgs e)
        {
            try
            {
                // A new folder is scanned the same way as in Init, and each media file found in it
                // is added.
                if (Directory.Exists(e.FullPath))
                {
                    using (IEnumerator<MediaFileInfo> enumerator =
                        _Igamecaster.GetMediaFiles(e.FullPath, string.Empty, MediaType.Auto).GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            MediaFileInfo model = enumerator.Current;
                            if (model == null)
                            {
                                continue;
                            }
                            if (!GameNames.Contains(model.GameName))
                            {
                                GameNames.Add(model.GameName);
                            }

                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                MediaFiles.Add(model);
                            }));
                            
                        }
                    }
                }
                else
                {
                    // A path that is already listed is skipped, so a repeated event for the same
                    // file does not add a duplicate.
                    if (MediaFiles.FirstOrDefault(m => m.FullPath == e.FullPath) != null)
                    {
                        return;
                    }
                    MediaFileInfo modle = _Igamecaster.GetMediaFileInfo(e.FullPath);

                    VideoFileInfo viModel = modle as VideoFileInfo;
                    if (viModel == null && modle == null)
                    {
                        return;
                    }
                    // A path containing "video" in any letter case that did not yield a
                    // VideoFileInfo is ignored, so only video entries are added from such paths.
                    if (viModel == null && modle.FullPath.ToLower().Contains("video"))
                    {
                        return;
                    }
                    // Waits up to 3000 ms until the file can be opened: for a video the thumbnail
                    // is awaited, otherwise the new file itself.
                    if(viModel != null)
                    CheckFile(viModel.Thumbnail, 3000);
                    else
                        CheckFile(e.FullPath, 3000);
                    // Only files whose path contains the screenshot or the video save directory
                    // are added; other files created under the watched root are left out.
                    string PicDir = config.CommonConfig.ScreenShotSaveDir;
                    string VideoDir = config.CommonConfig.VideoSaveDir;
                    string fullPath = modle.FullPath;
                    if (!fullPath.Contains(PicDir) && !fullPath.Contains(VideoDir))
                    {
                        return;
                    }

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        MediaFiles.Add(modle);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("_fsWatcher_Created Ex:{0}", ex));
            }
        }

        /// <summary>
        /// Tries to open the file, sleeping 100 ms after each IOException or
        /// UnauthorizedAccessException, and stops at the first open that succeeds or once timeOut
        /// milliseconds have passed. It reports nothing, so the caller carries on either way; with
        /// 3000 it makes roughly thirty attempts before giving up.
        /// </summary>
        private void CheckFile(string fullPath, int timeOut)
        {
            DateTime start = DateTime.Now;
            TimeSpan sp = (DateTime.Now - start);
            while (sp < TimeSpan.FromMilliseconds(timeOut))
            {
                sp = (DateTime.Now - start);
                try
                {
                    // FileMode.Open with default access and sharing fails while a writer still
                    // holds the file; the stream is closed at once because only the open itself
                    // matters.
                    using (FileStream stream = new FileStream(fullPath, FileMode.Open))
                    {
                    }
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    Thread.Sleep(100);
                    continue;
                }
                break;
            }
        }

        void _fsWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            // Matches with Contains rather than equality, so deleting a folder removes every entry
            // whose path contains that folder's path. The matches are copied into a list first so
            // that the removals do not change the collection being enumerated.
            List<MediaFileInfo> exist = MediaFiles.Where(m => m.FullPath.Contains(e.FullPath)).ToList();

            Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    foreach (MediaFileInfo model in exist)
                    {
                        MediaFiles.Remove(model);
                    }
                }));
            
        }

        void _fsWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            // Only an entry whose path equals the old path is updated, so renaming a folder
            // matches no file entry. The entry is changed in place rather than removed and added
            // again.
            MediaFileInfo modle = MediaFiles.FirstOrDefault(m => m.FullPath == e.OldFullPath);
            if (modle != null)
            {
                // e.Name is the path below the watched folder with its extension; the list shows
                // the bare file name, as GetMediaFileInfo sets it, and keeps the new full path.
                modle.Name = Path.GetFileNameWithoutExtension(e.FullPath);
                modle.FullPath = e.FullPath;
            }
        }

        #region Command

        #region ShowMediaInfoCommand

        private DelegateCommand _ShowMediaInfoCommand;

        /// <summary>
        /// Gets the ShowMediaInfoCommand command.
        /// </summary>
        public DelegateCommand ShowMediaInfoCommand
        {
            get
            {
                // Created once on first access and then reused.
                return _ShowMediaInfoCommand ??
                       (_ShowMediaInfoCommand = new DelegateCommand(ExecuteShowMediaInfoCommand,
                           CanExecuteShowMediaInfoCommand));
            }
        }

        /// <summary>
        /// Method to invoke when the ShowMediaInfoCommand command is executed.
        /// </summary>
        private void ExecuteShowMediaInfoCommand()
        {
            if (SelectedMediaFileInfo == null)
            {
                return;
            }
            // Content is the whole filtered view, so the dialog gets the other visible files as
            // well as the selected one.
            var notification = new MediaInfoNotification
            {
                Title = LanguageService.GetText("Games_EditGame"),
                Content = CollectionView,
                SelectedMediaFileInfo = SelectedMediaFileInfo
            };
            // After the dialog closes the selection is cleared, which makes CanExecute return
            // false until another file is selected.
            ShowMediaInfoRequest.Raise(notification, result =>
            {
                SelectedMediaFileInfo = null;
            });
        }

        /// <summary>
        /// Method to check whether the ShowMediaInfoCommand command can be executed.
        /// </summary>
        private bool CanExecuteShowMediaInfoCommand()
        {
            return SelectedMediaFileInfo != null;
        }
        #endregion
        #endregion
    }
}
