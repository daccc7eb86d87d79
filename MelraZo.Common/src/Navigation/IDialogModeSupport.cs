/*
 * Contract for views that can enter and leave a dialog mode.
 */
namespace MelraZo.Common.Navigation
{
    public interface IDialogModeSupport
    {
        void ShowDialogMode();

        void CloseDialogMode();
    }
}
