/*
 * Builds the panel that both the window and the inline default dialogs use as content, wiring the
 * buttons to the close action each dialog passes in. Confirmed is set only by OK, and only when
 * the notification is an IConfirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Toolkit.Language;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The content of the default dialogs: the notification's content (a text, or a view as it is)
    /// and OK, plus Cancel for a confirmation.
    /// </summary>
    internal static class DefaultDialogContent
    {
        public static FrameworkElement Create(INotification notification, bool isConfirmation, Action close)
        {
            var panel = new StackPanel { Margin = new Thickness(20), MinWidth = 300, MaxWidth = 480 };

            // A null notification or null content gives an empty text block.
            object content = notification?.Content;
            if (content is UIElement)
            {
                panel.Children.Add((UIElement)content);
            }
            else
            {
                panel.Children.Add(new TextBlock
                {
                    Text = content == null ? string.Empty : content.ToString(),
                    TextWrapping = TextWrapping.Wrap
                });
            }

            var buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 20, 0, 0)
            };
            // IsDefault makes Enter press OK. IsCancel on the Cancel button makes Escape press it,
            // which closes without setting Confirmed.
            var okButton = new Button { Content = GetText("OK"), MinWidth = 80, IsDefault = true };
            okButton.Click += (s, e) =>
            {
                var confirmation = notification as IConfirmation;
                if (confirmation != null)
                {
                    confirmation.Confirmed = true;
                }
                close();
            };
            buttons.Children.Add(okButton);

            // Only isConfirmation adds Cancel. Closing the dialog any other way also leaves
            // Confirmed unchanged.
            if (isConfirmation)
            {
                var cancelButton = new Button { Content = GetText("Cancel"), MinWidth = 80, IsCancel = true, Margin = new Thickness(10, 0, 0, 0) };
                cancelButton.Click += (s, e) => close();
                buttons.Children.Add(cancelButton);
            }
            panel.Children.Add(buttons);
            return panel;
        }

        /// <summary>
        /// Uses the key as its own text until the language service is initialized and has a current
        /// language tag. For example, before a language is loaded, the OK button shows OK.
        /// </summary>
        private static string GetText(string key)
        {
            return LanguageService.IsInitialized && !string.IsNullOrEmpty(LanguageService.Resource.CurrentLanguageTag)
                ? LanguageService.GetText(key)
                : key;
        }
    }
}
