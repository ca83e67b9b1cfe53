namespace Client.Enums
{
    /// <summary>
    /// The style of display to use in the embedded RDP view.
    /// </summary>
    public enum DisplayStyle
    {
        /// <summary>
        /// Scale
        /// </summary>
        Scale,
        /// <summary>
        /// Scrollbar
        /// </summary>
        Scrollbar,
    }
}
