/*
 * Contract for notification content: a settable callback that ends the interaction, and a
 * read-only notification.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
namespace MelraZo.Common.Navigation
{
    public partial interface IAppNotification : IInteractionRequestAware
    {
        Action FinishInteraction { get; set; }

        INotification Notification { get;  }
    }
}
