/*
 * Prism event handing subscribers a DefragItem whose settings changed.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class DefragItemSettingChangedEvent : PubSubEvent<DefragItem>
	{
	}
}
