/*
 * Prism event delivering one DiagnoseItem message to its subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;
namespace MelraZo.Interfaces.Booster.Event
{
	public class DiagnoseMessageNoticedEvent : PubSubEvent<DiagnoseItem>
	{
	}
}
