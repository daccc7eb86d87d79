namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// X264_64 is the 64-bit build of the X264 component.
    /// </summary>
    public enum ComponentTypes
    {
        /// <summary>
        /// Openh264
        /// </summary>
        OpenH264,
        /// <summary>
        /// X264
        /// </summary>
        X264,

        /// <summary>
        /// X64 x64 组件
        /// </summary>
        X264_64,
    }
}
