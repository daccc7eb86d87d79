/*
 * Prism event type whose payload is a WPF WindowState value.
 */
using System.Windows;
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Common.Events
{
    public class ShellStateChangedEvent : PubSubEvent<WindowState>
    {
    }
}
