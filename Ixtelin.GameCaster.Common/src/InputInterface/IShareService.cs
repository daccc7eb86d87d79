/*
 * Async per-platform login, logout, login check and text sharing, each reporting its outcome as a
 * bool.
 */
using Ixtelin.GameCaster.Common.Models;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface IShareService
    {
        Task<bool> IsLogin(SharePlatform platform);
        Task<bool> Login(SharePlatform platform);
        Task<bool> Logout(SharePlatform platform);
        Task<bool> ShareText(string title, string desc, SharePlatform platform);
    }
}
