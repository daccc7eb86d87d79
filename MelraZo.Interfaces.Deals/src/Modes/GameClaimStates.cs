/*
 * Five claim states for a game; an unset value defaults to CanNot, numbered zero.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
	public enum GameClaimStates
	{
		CanNot,
		NotStart,
		Claiming,
		Claimed,
		Failed,
	}
}
