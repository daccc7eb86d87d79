/*
 * Contract for tweak items: list them and run a tweak in custom or non-custom mode. It also
 * imports or exports the configuration through caller-supplied streams, restores either of two
 * defaults, updates or toggles one item, and reports the custom-mode and optimized state.
 */
using MelraZo.Interfaces.Booster.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Booster
{
	using System.IO;

	public interface ITweakService : IBoostServiceBase
	{
		Task<List<TweakItem>> GetTweakItems();

		Task StartTweak(bool isCustomMode);

		Task<string> ImportTweakConfiguration(Stream inStream);

		Task ExportTweakConfiguration(Stream outStream);

		Task RestoreToIxtelinDefault();

		Task RestoreToWindowsDefault();

		Task UpdateTweakItem(TweakItem item);

		Task SwitchSelectedTweakItem(TweakItem item);

		bool GetIsCustom();

		void SetIsCustom(bool isCustom);

		bool CheckIfOptimized();

	}
}
