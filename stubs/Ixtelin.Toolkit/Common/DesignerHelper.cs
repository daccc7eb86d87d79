// Stand-in for Ixtelin.Toolkit.Common.DesignerHelper of the maker's Ixtelin.Toolkit library.
using System.ComponentModel;
using System.Windows;

namespace Ixtelin.Toolkit.Common
{
    public static class DesignerHelper
    {
        /// <summary>
        /// True when the code runs inside a XAML designer.
        /// </summary>
        public static bool IsDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }
    }
}
