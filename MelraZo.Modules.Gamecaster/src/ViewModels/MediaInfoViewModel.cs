/*
 * Backs a dialog that shows one media file out of a collection view supplied by a
 * MediaInfoNotification. Its commands reveal the file in Explorer or share it through the share
 * service. SelectedItem drives IsVideo and closes the dialog when it becomes null while the
 * collection is empty. DeleteFileAsync moves a file to the Recycle Bin on a worker thread,
 * together with the matching .png beside an .mp4. Release runs BeforeDispose, then the base
 * release, then a forced garbage collection.
 */
namespace MelraZo.Modules.Gamecaster.ViewModels
{
    using MelraZo.Common.Logging;
    using MelraZo.Common.Navigation;
    using MelraZo.Interfaces.Account;
    using MelraZo.Interfaces.Account.Model;
    using MelraZo.Interfaces.Gamecaster.Modes;
    using MelraZo.Modules.Gamecaster.INotifications;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Data;
    using Microsoft.VisualBasic.FileIO;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MediaInfoViewModel : DialogBase
    {
        /// <summary>
        /// Share service injected by MEF and used by the Facebook and YouTube commands.
        /// </summary>
        private IShareService _shareService;       

        /// <summary>
        /// Optional hook that Release runs first; only code in this assembly can set it.
        /// </summary>
        public Action BeforeDispose
        {
            get;
            internal set;
        }

        #region CollectionView

        /// <summary>
        /// The <see cref="CollectionView" /> property's name.
        /// </summary>
        public const string CollectionViewPropertyName = "CollectionView";

        /// <summary>
        /// Collection view taken from the notification's Content; its Count decides whether
        /// clearing the selection closes the dialog.
        /// </summary>
        private ListCollectionView _CollectionView;

        /// <summary>
        /// Sets and gets the CollectionView property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ListCollectionView CollectionView
        {
            get
            {
                return _CollectionView;
            }

            set
            {
                if (_CollectionView == value)
                {
                    return;
                }
                _CollectionView = value;
                OnPropertyChanged(CollectionViewPropertyName);
            }
        }
        #endregion
        #region SelectedItem

        /// <summary>
        /// The <see cref="SelectedItem" /> property's name.
        /// </summary>
        public const string SelectedItemPropertyName = "SelectedItem";

        private MediaFileInfo _SelectedItem;

        /// <summary>
        /// Sets and gets the SelectedItem property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public MediaFileInfo SelectedItem
        {
            get
            {
                return _SelectedItem;
            }

            // Clearing the selection closes the dialog only when the collection has no items; with
            // items left, a null selection just clears IsVideo. IsVideo is updated before
            // SelectedItem changes and is announced.
            set
            {
                if (_SelectedItem == value)
                {
                    return;
                }
                if (value == null && CollectionView.Count == 0)
                {
                    this.FinishInteraction?.Invoke();
                }
                IsVideo = value != null && value is VideoFileInfo;
                _SelectedItem = value;
                OnPropertyChanged(SelectedItemPropertyName);
            }
        }
        #endregion
        #region IsVideo

        /// <summary>
        /// The <see cref="IsVideo" /> property's name.
        /// </summary>
        public const string IsVideoPropertyName = "IsVideo";

        private bool _IsVideo = false;

        /// <summary>
        /// Sets and gets the IsVideo property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsVideo
        {
            get
            {
                return _IsVideo;
            }

            set
            {
                if (_IsVideo == value)
                {
                    return;
                }

                _IsVideo = value;
                OnPropertyChanged(IsVideoPropertyName);
            }
        }
        #endregion
        #region Actions
        #region OpenExplorerCommand

        private DelegateCommand _OpenExplorerCommand;

        /// <summary>
        /// Gets the OpenExplorerCommand.
        /// </summary>
        public DelegateCommand OpenExplorerCommand
        {
            get
            {
                return _OpenExplorerCommand ?? (_OpenExplorerCommand = new DelegateCommand(ExecuteOpenExplorerCommand));
            }
        }

        /// <summary>
        /// Does nothing without a selection. It launches Explorer with /select, so the folder opens
        /// with the file highlighted, and quotes the path so spaces do not split it. A failure to
        /// start Explorer is only logged.
        /// </summary>
        private void ExecuteOpenExplorerCommand()
        {
            if (SelectedItem == null)
            {
                return;
            }
            try
            {
                Process.Start("Explorer", "/select,\"" + SelectedItem.FullPath + "\"");
            }
            catch (Exception e)
            {
                LogService.Warn($"OpenExplorer Failure :{e}");
            }
        }
        #endregion

        #region FacebookCommand

        private DelegateCommand _FacebookCommand;

        /// <summary>
        /// Gets the FacebookCommand.
        /// </summary>
        public DelegateCommand FacebookCommand
        {
            get
            {
                return _FacebookCommand ?? (_FacebookCommand = new DelegateCommand(ExecuteFacebookCommand));
            }
        }

        /// <summary>
        /// Shares the selected item with the Facebook platform value; as an async void handler, the
        /// command returns before ShareMedia completes.
        /// </summary>
        private async void ExecuteFacebookCommand()
        {
            await _shareService.ShareMedia(SelectedItem, ThirdpartPlatforms.Facebook);
        }

        #endregion

        #region YoutubeCommand

        private DelegateCommand _YoutubeCommand;

        /// <summary>
        /// Gets the YoutubeCommand.
        /// </summary>
        public DelegateCommand YoutubeCommand
        {
            get
            {
                return _YoutubeCommand ?? (_YoutubeCommand = new DelegateCommand(ExecuteYoutubeCommand));
            }
        }

        /// <summary>
        /// Same as the Facebook command, but with the YouTube platform value.
        /// </summary>
        private async void ExecuteYoutubeCommand()
        {
            await _shareService.ShareMedia(SelectedItem, ThirdpartPlatforms.YouTube);
        }

        #endregion

        #region TwitterCommand

        private DelegateCommand _TwitterCommand;

        /// <summary>
        /// Gets the TwitterCommand.
        /// </summary>
        public DelegateCommand TwitterCommand
        {
            get
            {
                return _TwitterCommand ?? (_TwitterCommand = new DelegateCommand(ExecuteTwitterCommand));
            }
        }

        private void ExecuteTwitterCommand()
        {
            
        }

        #endregion
        #endregion

        /// <summary>
        /// MEF creates a new instance per import and supplies the share service.
        /// </summary>
        [ImportingConstructor]
        public MediaInfoViewModel(IShareService shareService)
        {
            _shareService = shareService;
        }

        /// <summary>
        /// Reads the collection view and the initial selection from the MediaInfoNotification.
        /// CollectionView is set first because the SelectedItem setter reads its Count.
        /// </summary>
        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            var notification = newValue as MediaInfoNotification;
            CollectionView = notification.Content as ListCollectionView;
            SelectedItem = notification.SelectedMediaFileInfo;
        }

        protected override void OnFinishInteractionChanged(Action oldValue, Action newValue)
        {
            base.OnFinishInteractionChanged(oldValue, newValue);
        }

        /// <summary>
        /// Runs BeforeDispose, if set, before the base release, then forces a full garbage
        /// collection.
        /// </summary>
        public override void Release()
        {
            if (BeforeDispose != null)
            {
                BeforeDispose();
            }
            base.Release();
            GC.Collect();
        }

        /// <summary>
        /// Runs DeleteFile on the thread pool and yields its result: true once the file was sent to
        /// the Recycle Bin, false for a null path or any failure.
        /// </summary>
        public Task<bool> DeleteFileAsync(string file)
        {
            return Task.Run(() =>
            {
                return DeleteFile(file);
            });
        }

        /// <summary>
        /// Exceptions are logged and turned into false rather than thrown.
        /// </summary>
        private bool DeleteFile(string file)
        {
            try
            {
                if (file == null)
                {
                    return false;
                }
                // For an .mp4, the .png of the same name in the same folder is removed first; for
                // example, clip.mp4 also takes clip.png. The comparison is case-sensitive, so .MP4
                // skips this step.
                if (Path.GetExtension(file) == ".mp4")
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    var image = Path.Combine(Path.GetDirectoryName(file), $"{name}.png");
                    if (System.IO.File.Exists(image))
                    {
                        FileSystem.DeleteFile(
                            image,
                            UIOption.OnlyErrorDialogs,
                            RecycleOption.SendToRecycleBin);
                    }
                }
                // Sends the file to the Recycle Bin through the Visual Basic FileSystem API,
                // showing only error dialogs and no confirmation.
                FileSystem.DeleteFile(
                    file,
                    UIOption.OnlyErrorDialogs,
                    RecycleOption.SendToRecycleBin);
                return true;
            }
            catch (Exception e)
            {
                LogService.Warn($"DeleteFile Failure :{e}");
                return false;
            }
        }
    }
}
