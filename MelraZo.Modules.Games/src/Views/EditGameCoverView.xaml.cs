/*
 * Code-behind for a cover editor that swaps between an edit panel and a crop control. Picking an
 * image file shows the crop control, and the control's Closed event passes any cropped image to
 * the view model and swaps back. Colour clicks set a solid background through the same view model,
 * which is both the DataContext and the vm field.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Modules.Games.Controls;
using MelraZo.Modules.Games.ViewModels;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// EditGameCoverView.xaml 的交互逻辑
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EditGameCoverView : UserControl, IRelease
    {
        private EditGameCoverViewModel vm;
        public EditGameCoverView()
        {
            InitializeComponent();
            Loaded += AddGameView_Loaded;

        }

        /// <summary>
        /// MEF builds a new view for each import. This constructor first runs the parameterless
        /// one, so InitializeComponent and the Loaded hook happen before the view model is set.
        /// </summary>
        [ImportingConstructor]
        public EditGameCoverView(EditGameCoverViewModel vm)
            : this()
        {
            DataContext = vm;
            this.vm = vm;
        }

        /// <summary>
        /// This undoes only the Loaded subscription made in the constructor.
        /// </summary>
        public void Release()
        {
            Loaded -= AddGameView_Loaded;
        }

        void AddGameView_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs each time Loaded fires.
            cropCtr.Closed += cropCtr_Closed; 
        }

        void cropCtr_Closed(object sender, CropCoverArtCloseEventArgs e)
        {
            // A cancelled crop or a missing view model still restores the panels below.
            if(e.IsCroped && vm!=null)
                vm.SetCustomCover(e.CropedImage);

            cropCtr.Visibility=Visibility.Collapsed;
            spEditCover.Visibility=Visibility.Visible;
        }


        private void SimpleColorPicker_ColorClick(Object sender, SimpleColorPickerColorClickEventArgs e)
        {
            if(vm!=null)
                vm.SetBackground(new System.Windows.Media.SolidColorBrush(e.Color));
        }

        private void Button_Click_1(Object sender, RoutedEventArgs e)
        {
            try
            {
                // The filter is limited to image extensions, the default extension is png, and the
                // dialog starts in the user's Pictures folder.
                var fileRes=FileDialogHelper.ShowOpenFileDialog(
                    string.Format("{0} (*.png,*.bmp,*.jpg,*jpeg)|*png;*.bmp;*.jpg;*jpeg;", Ixtelin.Toolkit.Language.LanguageService.GetText("Games_ImageFile")),
                    "*.png", 
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
                );


                if (fileRes.IsValid)
                {
                    BitmapSource image=FileIconHelper.CreateThumbnail(fileRes.FileName); 
                        

                    // Only a created thumbnail switches to the crop control; a null result leaves
                    // the edit panel showing.
                    if (image != null)
                    {
                        cropCtr.Visibility = Visibility.Visible;
                        spEditCover.Visibility = Visibility.Collapsed;

                        cropCtr.CoverSource = image;
                    }
                    
                }
            }
            catch(Exception ex)
            {
                // Any failure from the dialog or the thumbnail is logged with its message and
                // stack trace, and the user sees a localized failure message.
                LogService.Error("edit game cover open file failed:"+ex.Message+ex.StackTrace);
                MelraZoMessageBox.Show(Ixtelin.Toolkit.Language.LanguageService.GetText("OpenFileFailed"));
            }
        }
    }
}
