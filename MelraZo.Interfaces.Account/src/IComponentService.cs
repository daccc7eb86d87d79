using MelraZo.Interfaces.Account.Model;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    /// <summary>
    /// Optional encoder components that are detected and downloaded on demand.
    /// </summary>
    public interface IComponentService
    {
        /// <summary>
        /// 检测系统里面是否有安装
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        Task<bool> DetectComponent(ComponentTypes component);

        /// <summary>
        /// 启动下载
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        Task StartDownloadComponent(ComponentTypes component);
    }
}
