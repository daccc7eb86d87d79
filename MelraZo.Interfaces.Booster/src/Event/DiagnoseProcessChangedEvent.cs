/*
 * Prism event carrying diagnose progress to subscribers as a double payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class DiagnoseProcessChangedEvent : PubSubEvent<double>
	{
	}
}
