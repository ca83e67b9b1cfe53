namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// HyperVHealthState.
    /// </summary>
    public enum HyperVHealthState : ushort
    {
        /// <summary>
        /// OK.
        /// </summary>
        OK = 5,
        /// <summary>
        /// MajorFailure.
        /// </summary>
        MajorFailure = 20,
        /// <summary>
        /// CriticalFailure.
        /// </summary>
        CriticalFailure = 25,
    }
}
