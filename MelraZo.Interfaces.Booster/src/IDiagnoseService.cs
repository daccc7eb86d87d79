/*
 * Contract to start and stop a diagnose run and to read its current DiagnoseItem messages.
 */
using MelraZo.Interfaces.Booster.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Booster
{
	public interface IDiagnoseService : IBoostServiceBase
	{
		Task Start();

		Task Stop();

		List<DiagnoseItem> GetCurrentMessages();
	}
}
