/*
 * Prism event for tweak import, declared with an untyped object payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Booster.Event
{
	public class TweakImportEvent : PubSubEvent<object>
	{
	}
}
