// Stand-in for the UI helpers of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Base of the installer's pages; its Content is the page itself, framed by the window's title bar
    /// (the style in Styles.xaml), since the windows have no frame of their own.
    /// </summary>
    public class IxtelinWindowControlBase : ContentControl
    {
        public IxtelinWindowControlBase()
        {
            this.SetResourceReference(StyleProperty, typeof(IxtelinWindowControlBase));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var titleBar = this.GetTemplateChild("PART_TitleBar") as UIElement;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += (s, e) => Window.GetWindow(this)?.DragMove();
            }

            var minimizeButton = this.GetTemplateChild("PART_MinimizeButton") as Button;
            if (minimizeButton != null)
            {
                minimizeButton.Click += (s, e) => Window.GetWindow(this).WindowState = WindowState.Minimized;
            }

            var closeButton = this.GetTemplateChild("PART_CloseButton") as Button;
            if (closeButton != null)
            {
                closeButton.Click += (s, e) => Window.GetWindow(this).Close();
            }
        }
    }

    public static class FindVisualTreeObject
    {
        /// <summary>The first element named childName below parent in the visual tree, or null.</summary>
        public static DependencyObject FindChild(DependencyObject parent, string childName)
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var element = child as FrameworkElement;
                if (element != null && element.Name == childName)
                {
                    return child;
                }

                var found = FindChild(child, childName);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }

    public static class ResourceDictionaryInitializer
    {
        /// <summary>Adds the installer's styles to the application's resources.</summary>
        public static void Initialize()
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Ixtelin.DalveLioCommon;component/Styles.xaml", UriKind.Absolute)
            });
        }
    }
}
