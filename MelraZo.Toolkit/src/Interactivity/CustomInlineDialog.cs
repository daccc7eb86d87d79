/*
 * Show and Close hand the dialog to the main window through IInlineDialogSupport, and _isShown
 * makes Closed fire once per Show. The CloseCommand binding lets a template close the dialog with
 * a routed command. Title and DialogStyle are dependency properties for the template to bind to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelraZo.Common.Navigation;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// An inline dialog around a content view; its look comes from the style in Themes/Generic.xaml.
    /// Show puts it into the main window's dialog layer, Close takes it out and raises Closed.
    /// </summary>
    public class CustomInlineDialog : ContentControl, IInlineDialog
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(CustomInlineDialog), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DialogStyleProperty = DependencyProperty.Register(
            "DialogStyle", typeof(InlineDialogStyles), typeof(CustomInlineDialog), new PropertyMetadata(InlineDialogStyles.Default));

        public static readonly RoutedCommand CloseCommand = new RoutedCommand("Close", typeof(CustomInlineDialog));

        private bool _isShown;

        /// <summary>
        /// Points the default style key at this type, so WPF looks up its template in
        /// Themes/Generic.xaml instead of using ContentControl's.
        /// </summary>
        static CustomInlineDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomInlineDialog), new FrameworkPropertyMetadata(typeof(CustomInlineDialog)));
        }

        public CustomInlineDialog()
        {
            // Any element inside the dialog that raises CloseCommand reaches this binding as the
            // command routes up the element tree.
            CommandBindings.Add(new CommandBinding(CloseCommand, (s, e) => Close()));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public InlineDialogStyles DialogStyle
        {
            get { return (InlineDialogStyles)GetValue(DialogStyleProperty); }
            set { SetValue(DialogStyleProperty, value); }
        }

        public event EventHandler Closed;

        public void Show()
        {
            var host = Application.Current.MainWindow as IInlineDialogSupport;
            if (host == null)
            {
                throw new InvalidOperationException("The main window can not show inline dialogs.");
            }
            // Set only after a host is found, so a Show that throws leaves Close a no-op.
            _isShown = true;
            host.ShowInlineDialog(this);
        }

        /// <summary>
        /// Closing twice closes once.
        /// </summary>
        public void Close()
        {
            if (!_isShown) return;

            _isShown = false;
            // If the main window no longer supports inline dialogs, the host step is skipped but
            // Closed is still raised.
            var host = Application.Current.MainWindow as IInlineDialogSupport;
            if (host != null)
            {
                host.CloseInlineDialog(this);
            }
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sizes the content, not the dialog. Negative values become 0, and content that is not a
        /// FrameworkElement is left unchanged.
        /// </summary>
        public void SetContentSize(Size size)
        {
            var element = Content as FrameworkElement;
            if (element != null)
            {
                element.Width = Math.Max(0, size.Width);
                element.Height = Math.Max(0, size.Height);
            }
        }
    }
}
