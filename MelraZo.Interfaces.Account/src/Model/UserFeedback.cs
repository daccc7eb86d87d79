using System.Collections.Generic;

namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Feedback submitted through IAccountService.SendUserFeedbackAsync. SupplementalFiles may be
    /// null.
    /// </summary>
    public class UserFeedback
    {
        /// <summary>
        /// 类型
        /// </summary>
        public UserFeedbackCategories Category { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 是否包含日志文件
        /// </summary>
        public bool IsIncludeLogs { get; set; }

        /// <summary>
        /// 补充数据
        /// </summary>
        public string SupplementalData { get; set; }

        /// <summary>
        /// 补充文件列表
        /// </summary>
        public List<string> SupplementalFiles { get; set; }
    }
}
