/*
 * Code-behind for a diagnose view that MEF creates through the importing constructor. That
 * constructor loads the XAML, sets the injected view model as DataContext, and keeps the report
 * box scrolled to the bottom.
 */
using MelraZo.Modules.Booster.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// GenerateDiagnoseView.xaml 
    /// </summary>
    [Export("Booster_GenerateDiagnose"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GenerateDiagnoseView : UserControl
    {
        public GenerateDiagnoseView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public GenerateDiagnoseView(GenerateDiagnoseViewModel vm)
            : this()
        {
            this.DataContext = vm;
        }

        private void tbReport_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This runs on every text change, so whatever was last added to the report stays in
            // view.
            this.tbReport.ScrollToEnd();
        }
    }
}
