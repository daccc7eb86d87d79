namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The frame an inline dialog is shown in.
    /// </summary>
    public enum InlineDialogStyles
    {
        /// <summary>A frame with the title and a close button.</summary>
        Default,
        /// <summary>No frame: the content alone.</summary>
        None,
        /// <summary>The default frame with a wide margin round the content.</summary>
        Large,
        /// <summary>The frame of the game claim dialogs: no title bar, a close button.</summary>
        GameClaimCore
    }
}
