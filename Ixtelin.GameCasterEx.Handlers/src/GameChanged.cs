/*
 * Deserializes a game name from a JSON string and raises the game-changed notification on the
 * service instance.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("GameChanged", typeof(IHandler))]
	class GameChanged : BaseHandler
	{
		/// <summary>
		/// Overrides the synchronous hook, since no step here is awaited.
		/// </summary>
		protected override HandleResult HandleSync(string data)
		{
			string gameName = JsonHelper.JsonDeserialize<string>(data);
			InterProcessService.LastestInstance.RaiseGameChanged(gameName);
			return null;
		}
	}
}
