/*
 * Prism event carrying whether the main region can go back.
 */
using Microsoft.Practices.Prism.PubSubEvents;
namespace MelraZo.Common.Navigation
{
    public class NavigationCanGoBackChangedEvent : PubSubEvent<bool> { }
}
