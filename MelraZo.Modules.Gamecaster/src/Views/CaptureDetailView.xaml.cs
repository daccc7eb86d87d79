/*
 * Exports a new capture detail view for each import under the contract name
 * Gamecaster_CaptureDetail. MEF supplies its view model, which becomes the data context once
 * InitializeComponent has built the XAML.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using MelraZo.Modules.Gamecaster.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelraZo.Modules.Gamecaster.Views
{
    [Export("Gamecaster_CaptureDetail")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    partial class CaptureDetailView
    {
        private CaptureDetailViewModel _vm;

        [ImportingConstructor]
        public CaptureDetailView(CaptureDetailViewModel vm)
        {
            InitializeComponent();
            this.DataContext = _vm = vm;
        }

    }
}
