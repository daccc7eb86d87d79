/*
 * Resolves a language key, sent as a JSON string, to its text through the language service and
 * returns the text as a successful result.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("GetLanguageText", typeof(IHandler))]
	class GetLanguageText : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			// A payload of "Title", with the quotes, yields the key Title.
			var key = await JsonHelper.JsonDeserializeAsync<string>(data);
            var text = await InterProcessService.LastestInstance.LanguageService.GetTextAsync(key);
            var result = new HandleResult(HandleResultType.Success, text);
            return result;
		}
	}
}
