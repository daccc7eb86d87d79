/*
 * Loads the full configuration through the config manager and returns it as a successful result;
 * the incoming data is not read.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Configs;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("LoadConfig", typeof(IHandler))]
	class LoadConfig : BaseHandler
	{
		public override async Task<HandleResult> HandleAsync(string data)
		{
			IConfigManager configManger = InterProcessService.LastestInstance.ConfigManager;
			// A missing config manager yields a Failure result with no payload, whereas the other
			// handlers here return null when their service is missing.
			if(configManger == null) return new HandleResult(HandleResultType.Failure, null);
            AllConfig config = await configManger.LoadConfigAsync();
			return new HandleResult(HandleResultType.Success, config);
		}
	}
}
