/*
 * Code-behind for the media list. It binds to MediaViewModel and fills the sort combo box with one
 * entry per game name. Selections in the type and sort combo boxes become filter and sort changes
 * on the view model's CollectionView. The chosen file type is kept in a field, so changing the
 * sort reapplies the same type filter. A preview request from the view model opens the media info
 * dialog.
 */
using MelraZo.Modules.Gamecaster.INotifications;
using MelraZo.Modules.Gamecaster.ViewModels;
using MelraZo.Toolkit.Interactivity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MelraZo.Interfaces.Gamecaster.Modes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel.Composition;
using System.Windows.Interop;
using MelraZo.Interfaces.Gamecaster.Modes;
using System.ComponentModel;

namespace MelraZo.Modules.Gamecaster.Views
{
    /// <summary>
    /// Interaction logic for MediaView.xaml
    /// </summary>
    [Export("Gamecaster_Media")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MediaView : UserControl
    {
        /// <summary>
        /// Stays null until the importing constructor runs, which is why both handlers check it
        /// first.
        /// </summary>
        MediaViewModel _vm = null;
        /// <summary>
        /// Last chosen type filter, shared by both handlers; starts as All.
        /// </summary>
        MediaFileType mediaFileType = MediaFileType.All;

        public MediaView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF calls this constructor; chaining to this() runs InitializeComponent first, so cbSort
        /// exists before game names are added to it.
        /// </summary>
        [ImportingConstructor]
        public MediaView(MediaViewModel vm)
            : this()
        {
            DataContext = _vm = vm;
            // The media request opens the preview dialog; its end calls the request back.
            vm.ShowMediaInfoRequest.Raised += (s, e) =>
                DialogService.Show(typeof(MediaInfoView), WindowStartupLocation.CenterOwner, (MediaInfoNotification)e.Context, n => e.Callback());
            if (vm.GameNames != null)
            {
                foreach (string name in vm.GameNames)
                {
                    // Each game entry keeps its name in DataContext, which cbSort_SelectionChanged
                    // reads back.
                    cbSort.Items.Add(new ComboBoxItem() { Content = name, DataContext = name });
                }
            }
        }

        #region cb event

        private void cbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_vm == null || _vm.MediaFiles == null)
            {
                return;
            }
            ComboBox cb = sender as ComboBox;
            // Index 0 maps to All, 1 to Video and 2 to Screenshot; any other index keeps the
            // previous type, which is still reapplied below.
            switch(cb.SelectedIndex)
            {
                case 0:
                    mediaFileType = MediaFileType.All;
                    break;
                case 1:
                    mediaFileType = MediaFileType.Video;
                    break;
                case 2:
                    mediaFileType = MediaFileType.Screenshot;
                    break;
                default:
                    break;
            }
            _vm.ApplyType(mediaFileType);
        }

        private void cbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_vm == null || _vm.MediaFiles == null)
            {
                return;
            }

            // Cleared first, so the two fixed sort choices drop any earlier game filter.
            _vm.SelectGameName = null;
            ComboBox cb = sender as ComboBox;
            // DeferRefresh holds back view refreshes until the block ends, so clearing and
            // re-adding the sort does not refresh the view once per step.
            using (_vm.CollectionView.DeferRefresh())
            {
                int tg = cb.SelectedIndex;
                switch (tg)
                {
                    case 0:
                        _vm.CollectionView.SortDescriptions.Clear();
                        _vm.CollectionView.SortDescriptions.Add(new SortDescription
                        {
                            PropertyName = "CreationTime",
                            Direction = ListSortDirection.Descending,
                        });
                        break;
                    case 1:
                        _vm.CollectionView.SortDescriptions.Clear();
                        _vm.CollectionView.SortDescriptions.Add(new SortDescription
                        {
                            PropertyName = "GameName",
                            Direction = ListSortDirection.Ascending,
                        });
                        break;
                    default:
                      // Any index past 1 is treated as a game entry: its name becomes the game
                      // filter and the files are sorted newest first.
                      string name = (cb.SelectedItem as ComboBoxItem).DataContext.ToString();
                      _vm.SelectGameName = name;
                      _vm.CollectionView.SortDescriptions.Clear();
                      _vm.CollectionView.SortDescriptions.Add(new SortDescription
                      {
                          PropertyName = "CreationTime",
                          Direction = ListSortDirection.Descending,
                      });
                    break;
                }
                // Reapplies the remembered type filter together with the new sort and game choice.
                _vm.ApplyType(mediaFileType);
            }
        }

        #endregion

    }
}
