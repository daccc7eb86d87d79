/*
 * Three named claim triggers, numbered from zero in declaration order.
 */
namespace MelraZo.Interfaces.Deals.Events
{
	public enum ClaimTriggers
	{
		GameExit,
		Retry,
		PreviousAppRun,
	}
}
