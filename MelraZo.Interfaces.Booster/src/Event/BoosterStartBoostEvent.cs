/*
 * Prism event whose BoostStartData payload tells subscribers what triggered a boost, plus the
 * game's name and its entry Guid.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;
using System;

namespace MelraZo.Interfaces.Booster.Event
{
	public class BoosterStartBoostEvent : PubSubEvent<BoostStartData>
	{
	}

	public class BoostStartData
	{
		public BoostActionTriggerSources Trigger { get; set; }

		public string GameName { get; set; }

		public Guid GameEntryID { get; set; }
	}
}
