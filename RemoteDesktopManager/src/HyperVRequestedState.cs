namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// HyperVRequestedState.
    /// </summary>
    public enum HyperVRequestedState : ushort
    {
        /// <summary>
        /// Enabled.
        /// </summary>
        Enabled = 2,
        /// <summary>
        /// Asks that element to stop function.
        /// Depending on the element type, this SHOULD involve removing operating conditions (similar to 'Quiesce Device'). In addition, all non-
        /// Storage category EnabledLogicalElements SHOULD be brought to a known, non-executing state.
        /// </summary>
        Disabled = 3,
        /// <summary>
        /// Reboot.
        /// </summary>
        Reboot = 10,
        /// <summary>
        /// Reset.
        /// </summary>
        Reset = 11,
        /// <summary>
        /// Paused.
        /// </summary>
        Paused = 32768,
        /// <summary>
        /// Suspended.
        /// </summary>
        Suspended = 32769,
        ShutDown,
        Reserved_32769,
    }
}
