/*
 * Prism event that republishes the main region's Navigated arguments to subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
namespace MelraZo.Common.Navigation
{
    public class NavigationChangedEvent : PubSubEvent<RegionNavigationEventArgs> { }
}
