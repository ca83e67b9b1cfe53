namespace Client.Controls
{
    /// <summary>
    /// Key paths the views observe on the controls (key-value observing).
    /// </summary>
    public static class ManagedConstants
    {
        /// <summary>
        /// A view's frame.
        /// </summary>
        public const string Frame = "frame";
    }
}
