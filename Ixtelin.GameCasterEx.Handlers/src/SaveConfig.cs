/*
 * Applies a JSON configuration to the running service instance, then persists it through the
 * config manager.
 */
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("SaveConfig", typeof(IHandler))]
	class SaveConfig : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			IConfigManager configManger = InterProcessService.LastestInstance.ConfigManager;
			// The check comes before parsing, so with no config manager the payload is neither
			// applied nor saved.
			if (configManger == null) return null;
			ConfigCarrier config = JsonHelper.JsonDeserialize<ConfigCarrier>(data);
			// The configuration is applied before it is saved; if SetConfigAsync throws,
			// SaveConfigAsync is never reached.
			await InterProcessService.LastestInstance.SetConfigAsync(config, false);
			await configManger.SaveConfigAsync(config);
			return null;
		}
	}
}
