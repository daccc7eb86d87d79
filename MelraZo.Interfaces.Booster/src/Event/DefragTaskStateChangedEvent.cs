/*
 * Prism event broadcasting the defrag task's current TaskStates value.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class DefragTaskStateChangedEvent : PubSubEvent<TaskStates>
	{
	}
}
