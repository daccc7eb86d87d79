/*
 * Prism event carrying whether the main region can go forward.
 */
using Microsoft.Practices.Prism.PubSubEvents;
namespace MelraZo.Common.Navigation
{
    public class NavigationCanGoForwardChangedEvent : PubSubEvent<bool> { }
}
