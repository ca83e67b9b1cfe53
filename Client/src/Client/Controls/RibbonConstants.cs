namespace Client.Controls
{
    /// <summary>
    /// The key-value names of the ribbon items' properties that clones and buttons bind to.
    /// </summary>
    public static class RibbonConstants
    {
        /// <summary>
        /// The item's enable key ("enabled"), which the buttons' Enabled follows.
        /// </summary>
        public const string EnableAbstraction = "enabled";

        public const string ribbonStyleProperty = nameof(BaseRibbonItem.RibbonStyle);
    }
}
