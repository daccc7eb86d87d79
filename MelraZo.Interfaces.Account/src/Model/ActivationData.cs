using System;

namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Activation state handed to callers. ActivePeriod is the time left, and ExpiredDate is the
    /// absolute end.
    /// </summary>
    public class ActivationData
    {
        /// <summary>
        /// 用户是否为pro
        /// </summary>
        public bool IsPro { get; set; }

        /// <summary>
        /// 是否为临时pro，读取配置文件里的数据显示
        /// </summary>
        public bool IsTemporaryState { get; set; }

        /// <summary>
        /// 还有几天到期
        /// </summary>
        public TimeSpan ActivePeriod { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public DateTime ExpiredDate { get; set; }

        /// <summary>
        /// 错误类型
        /// </summary>
        public ActivationErrors Error { get; set; }

        /// <summary>
        /// 是否已经正式激活，但是被封号了
        /// </summary>
        public bool IsProSuspended { get; set; }
    }
}
