/*
 * Async contract to save a ConfigCarrier, load an AllConfig, and fetch the default BRB and logo
 * strings.
 */
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface IConfigManager
    {
        Task SaveConfigAsync(Common.Configs.ConfigCarrier config);

        Task<Common.Configs.AllConfig> LoadConfigAsync();
        Task<string> GetDefaultBRB();
        Task<string> GetDefaultLogo();
    }
}
