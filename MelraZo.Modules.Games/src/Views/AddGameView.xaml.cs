/*
 * Code-behind of the add-game dialog. The constructor binds the AddGameViewModel and keeps it, and
 * the button and colour picker handlers push the user's chosen program path, cover image and
 * background colour into it.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Modules.Games.Controls;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Add-game dialog: the game's program or shortcut, its cover and background.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddGameView : UserControl
    {
        private AddGameViewModel vm;

        public AddGameView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public AddGameView(AddGameViewModel vm)
            : this()
        {
            DataContext = vm;
            this.vm = vm;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            // Accepts .exe, .lnk and .url files and starts in Program Files. A cancelled dialog
            // leaves GamePath unchanged.
            var fileRes = FileDialogHelper.ShowOpenFileDialog("(*.exe,*.lnk,*.url)|*.exe;*.lnk;*.url", "*.exe", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            if (fileRes.IsValid)
            {
                vm.GamePath = fileRes.FileName;
            }
        }

        private void Cover_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileRes = FileDialogHelper.ShowOpenFileDialog("(*.png,*.bmp,*.jpg,*jpeg)|*png;*.bmp;*.jpg;*jpeg;", "*.png", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                if (fileRes.IsValid)
                {
                    // A null thumbnail leaves the current cover in place.
                    var image = FileIconHelper.CreateThumbnail(fileRes.FileName);
                    if (image != null)
                    {
                        vm.SetCustomCover(image);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the file dialog or the thumbnail are logged with their stack trace
                // and not rethrown, so a bad image leaves the cover unchanged instead of failing
                // the click.
                LogService.Error("add game open cover file failed:" + ex.Message + ex.StackTrace);
            }
        }

        private void SimpleColorPicker_ColorClick(object sender, SimpleColorPickerColorClickEventArgs e)
        {
            // Each click replaces the background with a solid brush of the picked colour.
            vm.SetBackground(new SolidColorBrush(e.Color));
        }
    }
}
