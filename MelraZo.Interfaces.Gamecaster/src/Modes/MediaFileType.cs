namespace MelraZo.Interfaces.Gamecaster.Modes
{
    /// <summary>Media file's type.</summary>
    public enum MediaFileType
    {
        /// <summary>Both Screenshot and Video</summary>
        All = 0,

        /// <summary>Video file only.</summary>
        Video = 1,

        /// <summary>Screenshot file only.</summary>
        Screenshot = 2
    }
}
