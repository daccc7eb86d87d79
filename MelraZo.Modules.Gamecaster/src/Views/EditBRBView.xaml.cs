/*
 * MEF-exported editing views, each import getting a new instance. EditBRBView sets its view model
 * as DataContext. EditLogoView reuses the same XAML and code-behind with its own view model.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Gamecaster.ViewModels;

namespace MelraZo.Modules.Gamecaster.Views
{
    /// <summary>
    /// Interaction logic for EditBRBView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EditBRBView
    {
        public EditBRBView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public EditBRBView(EditBRBViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class EditLogoView : EditBRBView
    {
        /// <summary>
        /// The implicit base call runs the parameterless constructor, so InitializeComponent still
        /// executes.
        /// </summary>
        [ImportingConstructor]
        public EditLogoView(EditLogoViewModel vm)
        {
            DataContext = vm;
        }
    }
}
