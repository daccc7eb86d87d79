/*
 * Reuses the image-path dialog of EditBRBViewModel for the watermark image. It loads and saves
 * CommonConfig.WaterMarkImagePath instead, and copies the chosen file to Logo.png in the user's
 * configuration directory, replacing any earlier copy.
 */
namespace MelraZo.Modules.Gamecaster.ViewModels
{
    using MelraZo.Common.Common;
    using MelraZo.Modules.Gamecaster.INotifications;
    using System;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using System.ComponentModel.Composition;
    using Microsoft.Practices.Prism.Commands;
    using Ixtelin.GameCaster.Common.Configs;

    using ComposableExport = System.ComponentModel.Composition.ExportAttribute;
    using ComposableImportingConstructor = System.ComponentModel.Composition.ImportingConstructorAttribute;
    using ComposablePartBase = System.ComponentModel.Composition.PartCreationPolicyAttribute;
    using ComposablePartCreationPolicy = System.ComponentModel.Composition.CreationPolicy;
    using System.IO;

    [Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class EditLogoViewModel : EditBRBViewModel
	{
        /// <summary>
        /// Same loading steps as the base, but Path starts from the watermark image path.
        /// </summary>
        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            var notification = newValue as EditPathNotification;
            CommonConfig = notification.CommonConfig;
            Path = CommonConfig.WaterMarkImagePath;
            _defaultPath = notification.DefaultPath;
            ResetCommand.RaiseCanExecuteChanged();
        }

        protected override void ExecuteSaveCommand()
        {
            var destPath = System.IO.Path.Combine(CommonPaths.CurrentUserConfigDirectory, "Logo.png");           
            try
            {
                // The overwrite flag lets a later save replace an existing Logo.png. A failed copy
                // is ignored, and Path then keeps the selected file.
                File.Copy(Path, destPath, true);
                Path = destPath;
            }
            catch (Exception)
            {
            }

            CommonConfig.WaterMarkImagePath = Path;
            FinishInteraction();
        }
    }
}
