using System.Collections.Generic;

namespace MelraZo.Services.Booster.Model
{
    /// <summary>
    /// 文件碎片整理结果
    /// </summary>
    public class DefragResult
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartAt { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public string CompletedAt { get; set; }

        /// <summary>
        /// 持续时间
        /// </summary>
        public string ElapsedTime { get; set; }

        /// <summary>
        /// 文件总数
        /// </summary>
        public string TotalFiles { get; set; }

        /// <summary>
        /// 碎片前
        /// </summary>
        public string FragmentBefore { get; set; }

        /// <summary>
        /// 碎片后
        /// </summary>
        public string FragmentAfter { get; set; }

        /// <summary>
        /// 碎片文件列表
        /// </summary>
        public List<FragmentFile> FragmentFiles { get; set; }

        /// <summary>
        /// FragmentFiles starts as an empty list, so it is never null after construction.
        /// </summary>
        public DefragResult()
        {
            FragmentFiles = new List<FragmentFile>();
        }
    }

    /// <summary>
    /// Sizes are kept as strings, as they arrive, with no unit conversion.
    /// </summary>
    public class FragmentFile
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize { get; set; }

        /// <summary>
        /// 碎片大小
        /// </summary>
        public string FragmentsSize { get; set; }
    }
}
