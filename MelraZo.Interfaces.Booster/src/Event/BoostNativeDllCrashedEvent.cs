/*
 * Prism event named for a native DLL crash, carrying a string payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Booster.Event
{
	public class BoostNativeDllCrashedEvent : PubSubEvent<string>
	{
	}
}
