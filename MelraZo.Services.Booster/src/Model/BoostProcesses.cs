namespace MelraZo.Services.Booster.Model
{
    /// <summary>
    /// 进程信息
    /// </summary>
    public class BoostProcesses : LibBoostObject
    {
        /// <summary>
        /// 进程名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 进程描述 
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 进程文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 进程ID
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 进程父ID
        /// </summary>
        public int ParentPid { get; set; }

        /// <summary>
        /// Cpu使用率
        /// </summary>
        public double CpuUsage { get; set; }

        /// <summary>
        /// 内存使用率 MB
        /// </summary>
        public double MemUsage { get; set; }

        /// <summary>
        /// 黑名单
        /// </summary>
        public bool BlackList { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BoostProcesses()
        {
            // Empty strings rather than null, so the text properties are never null when a new
            // object is serialized.
            Name = string.Empty;
            Description = string.Empty;
            FilePath = string.Empty;
        }
    }
}
