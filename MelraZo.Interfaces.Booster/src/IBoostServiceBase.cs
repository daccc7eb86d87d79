/*
 * Common service contract: query the current TaskStates and expose an explicit Dispose.
 */
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster
{
	public interface IBoostServiceBase
	{
		TaskStates GetState();

		void Dispose();
	}
}
