/*
 * Builds a web dialog for a DialogViewModel. The constructor gives the view model this view and
 * its browser, registers eight script objects on the browser under CefJsNames names, then sets the
 * DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using MelraZo.Common.Common;
using MelraZo.Modules.Deals.JsInteractions;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for DialogView.xaml: the web dialog a deals page opens with MelraZoDialog.show;
    /// the dialog page answers through its own MelraZoDialog (setResult, close, setSize).
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DialogView : UserControl, IRelease
    {
        public DialogView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public DialogView(DialogViewModel vm)
            : this()
        {
            vm.View = this;
            vm.Browser = Browser;

            Browser.RegisterJsObject(CefJsNames.MelraZoAccountService, new JsAccountService(Browser));
            Browser.RegisterJsObject(CefJsNames.MelraZoSettings, new JsSettings());
            // Only JsDialog receives the view model. The account service and message box objects
            // receive the browser, and the others take no arguments.
            Browser.RegisterJsObject(CefJsNames.MelraZoDialog, new JsDialog(vm));
            Browser.RegisterJsObject(CefJsNames.MelraZoClipboard, new JsClipboard());
            Browser.RegisterJsObject(CefJsNames.MelraZoOutBrowser, new JsOutBrowser());
            Browser.RegisterJsObject(CefJsNames.MelraZoMessageBox, new JsMessageBox(Browser));
            Browser.RegisterJsObject(CefJsNames.MelraZoEvents, new JsEvents());
            Browser.RegisterJsObject(CefJsNames.MelraZoLogger, new JsLogger());

            DataContext = vm;
        }

        public void Release()
        {
            // Release, from IRelease, disposes the browser, so the view must not be used after it.
            Browser.Dispose();
        }
    }
}
