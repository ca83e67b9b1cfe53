namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// HyperVValueRole.
    /// </summary>
    public enum HyperVValueRole : ushort
    {
        /// <summary>
        /// Default.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Minimum.
        /// </summary>
        Minimum = 1,
        /// <summary>
        /// Maximum.
        /// </summary>
        Maximum = 2,
        /// <summary>
        /// Increment.
        /// </summary>
        Increment = 3,
    }
}
