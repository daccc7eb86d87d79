/*
 * Declares a control panel view exported as Gamecaster_ControlPanel, with a new instance for each
 * import. Its data context is the Gamecaster service module that MEF injects. As
 * IInteractionRequestAware, it exposes FinishInteraction and Notification for an interaction
 * request host to set.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using MelraZo.Services.Gamecaster;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace MelraZo.Modules.Gamecaster.Views
{
    partial class ControlPanel : IInteractionRequestAware
    {
        public ControlPanel()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ControlPanel(GamecasterServiceModule gamecasterModule)
            : this()
        {
            this.DataContext = gamecasterModule;
        }

        #region IInteractionRequestAware

        public Action FinishInteraction { get; set; }

        public INotification Notification { get; set; }

        #endregion
    }

    [Export("Gamecaster_ControlPanel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ControlPanel
    {
    }
}
