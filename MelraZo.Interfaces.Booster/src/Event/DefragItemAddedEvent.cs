/*
 * Prism event handing subscribers the DefragItem that was added.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class DefragItemAddedEvent : PubSubEvent<DefragItem>
	{
	}
}
