/*
 * Contract to add, delete and list DefragItem entries and to start or stop a defrag. The item
 * parameter of both Defrag and StopDefrag defaults to null.
 */
using MelraZo.Interfaces.Booster.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Booster
{
	public interface IDefragService : IBoostServiceBase
	{
		Task AddDefragItem(DefragItem item);

		Task DeleteDefragItem(DefragItem item);

		List<DefragItem> GetDefragItems();

		Task Defrag(DefragItem item = null);

		Task StopDefrag(DefragItem item = null);

		int GetSupportedDefragItemCount();

	}
}
