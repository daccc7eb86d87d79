namespace MelraZo.Services.Booster.Model
{
    /// <summary>
    /// The three kinds of boost item.
    /// </summary>
    internal enum BoostType
    {
        /// <summary>
        /// Value 0.
        /// </summary>
        Process,
        /// <summary>
        /// Value 1.
        /// </summary>
        Service,
        /// <summary>
        /// Value 2.
        /// </summary>
        Other
    }

    /// <summary>
    /// Windows版本
    /// </summary>
    public enum OSVersion
    {
        /// <summary>
        /// 非官方支持的版本
        /// </summary>
        None,
        /// <summary>
        /// Windows 2000
        /// </summary>
        Windows2000,
        /// <summary>
        /// Windows XP
        /// </summary>
        XP,
        /// <summary>
        /// Windows Server 2003
        /// </summary>
        Windows2003,
        /// <summary>
        /// Windows Vista
        /// </summary>
        Vista,
        /// <summary>
        /// Windows 7
        /// </summary>
        Win7,
        /// <summary>
        /// Windows 8
        /// </summary>
        Win8,
        /// <summary>
        /// Windows BLUE
        /// </summary>
        WindowBlue,
        /// <summary>
        /// Windows 10
        /// </summary>
        Win10
    }
}
