/*
 * Prism event carrying a single bool when a tweak run starts.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Booster.Event
{
	public class TweakStartEvent : PubSubEvent<bool>
	{
	}
}
