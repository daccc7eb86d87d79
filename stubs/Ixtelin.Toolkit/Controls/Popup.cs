// Stand-in for the Popup attached properties of the maker's Ixtelin.Toolkit library: IsOpen marks
// an element whose popup is open, for the element's code and triggers to read.
using System.Windows;

namespace Ixtelin.Toolkit.Controls
{
    public static class Popup
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.RegisterAttached(
            "IsOpen", typeof(bool), typeof(Popup), new FrameworkPropertyMetadata(false));

        public static bool GetIsOpen(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsOpenProperty);
        }

        public static void SetIsOpen(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOpenProperty, value);
        }
    }
}
