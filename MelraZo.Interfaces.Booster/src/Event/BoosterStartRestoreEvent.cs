/*
 * Prism event carrying only the BoostActionTriggerSources value that requested a restore.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class BoosterStartRestoreEvent : PubSubEvent<BoostActionTriggerSources>
	{
	}
}
