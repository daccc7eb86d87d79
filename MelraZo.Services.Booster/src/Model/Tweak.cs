namespace MelraZo.Services.Booster.Model
{
    /// <summary>
    /// 项信息
    /// </summary>
    public class Tweak
    {
        /// <summary>
        /// 注册项编码, 确定唯一键。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 描述信息，便于直观的理解注册项。
        /// </summary>
        public string Describe { get; set; }

        /// <summary>
        /// 值类型
        /// (LONG, FLAG, SIZE, PATH, SZ, QMSZ)
        /// </summary>
        public int ValueType { get; set; }

        /// <summary>
        /// 值名字
        /// </summary>
        public string ValueName { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string ValueDefault { get; set; }

        /// <summary>
        /// 优化后的值
        /// </summary>
        public string ValueNew { get; set; }

        /// <summary>
        /// 推荐值
        /// </summary>
        public string ValueRecom { get; set; }

        /// <summary>
        ///  是否已经被优化过(更新数据库的注册表项的值为推荐值时，会置1)
        /// </summary>
        public int HasBeenTweaked { get; set; }
    }
}
