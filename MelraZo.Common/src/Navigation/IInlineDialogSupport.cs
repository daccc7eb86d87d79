/*
 * Contract for hosts that show and close an inline dialog object.
 */
namespace MelraZo.Common.Navigation
{
    public interface IInlineDialogSupport
    {
        void ShowInlineDialog(object dialog);

        void CloseInlineDialog(object dialog);
    }
}
