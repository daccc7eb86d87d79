/*
 * Prism event handing subscribers the TweakItem whose setting changed.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class TweakItemSettingChangedEvent : PubSubEvent<TweakItem>
	{
	}
}
