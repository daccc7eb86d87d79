/*
 * Keeps one Raised handler per element. Each change of the attached LoginRequest detaches the
 * handler stored in the private Handler property from the old request, then attaches a new handler
 * to the new request and stores it there. The handler looks up the element's PlatformSyncViewModel
 * and the request's PlatformLoginNotification only when the request is raised.
 */
using System.Windows;
using MelraZo.Modules.Deals.ViewModels;
using MelraZo.Toolkit.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Modules.Deals.Controls
{
    /// <summary>
    /// Joins a platform's LoginRequest to its login view: when the request is raised, the element's
    /// PlatformSyncViewModel.LoginViewType is shown as a dialog with the request's notification, and
    /// the request's callback runs when the dialog closes.
    /// </summary>
    public static class PlatformLoginRequestTrigger
    {
        public static readonly DependencyProperty LoginRequestProperty = DependencyProperty.RegisterAttached(
            "LoginRequest", typeof(IInteractionRequest), typeof(PlatformLoginRequestTrigger),
            new PropertyMetadata(null, OnLoginRequestChanged));

        public static IInteractionRequest GetLoginRequest(DependencyObject obj)
        {
            return (IInteractionRequest)obj.GetValue(LoginRequestProperty);
        }

        public static void SetLoginRequest(DependencyObject obj, IInteractionRequest value)
        {
            obj.SetValue(LoginRequestProperty, value);
        }

        private static void OnLoginRequestChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var element = obj as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // A handler is built on every change but attached only when a new request is set. It
            // closes over the element, so DataContext is read when the request is raised and a
            // later DataContext change is honoured.
            System.EventHandler<InteractionRequestedEventArgs> handler = (s, args) =>
            {
                var platform = element.DataContext as PlatformSyncViewModel;
                var notification = args.Context as PlatformLoginNotification;
                if (platform == null || notification == null)
                {
                    // Without a platform view model or a login notification no dialog is shown,
                    // but the callback still runs so the raiser is not left waiting.
                    args.Callback();
                    return;
                }

                DialogService.Show(platform.LoginViewType, WindowStartupLocation.CenterOwner, notification, n => args.Callback());
            };

            var oldRequest = e.OldValue as IInteractionRequest;
            if (oldRequest != null)
            {
                // Unsubscribing needs the same delegate instance that was added, so the stored one
                // is used and not the freshly built handler.
                oldRequest.Raised -= (System.EventHandler<InteractionRequestedEventArgs>)element.GetValue(HandlerProperty);
            }

            var newRequest = e.NewValue as IInteractionRequest;
            if (newRequest != null)
            {
                newRequest.Raised += handler;
                element.SetValue(HandlerProperty, handler);
            }
        }

        private static readonly DependencyProperty HandlerProperty = DependencyProperty.RegisterAttached(
            "Handler", typeof(System.EventHandler<InteractionRequestedEventArgs>), typeof(PlatformLoginRequestTrigger));
    }
}
