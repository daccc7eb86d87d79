/*
 * Prism event named for leaving the game visual desktop, with an object payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Booster.Event
{
	public class GameVisualDesktopExitedEvent : PubSubEvent<object>
	{
	}
}
