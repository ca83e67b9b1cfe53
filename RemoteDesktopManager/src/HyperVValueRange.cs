namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// HyperVValueRange.
    /// </summary>
    public enum HyperVValueRange : ushort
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
