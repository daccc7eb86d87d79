/*
 * Async lookup that returns the text for a given key.
 */
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface ILanguage
    {
        Task<string> GetTextAsync(string key);
    }
}
