namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// HyperVJobState.
    /// </summary>
    public enum HyperVJobState : ushort
    {
        /// <summary>
        /// New.
        /// </summary>
        New = 2,
        /// <summary>
        /// Starting.
        /// </summary>
        Starting = 3,
        /// <summary>
        /// Running.
        /// </summary>
        Running = 4,
        /// <summary>
        /// Suspended.
        /// </summary>
        Suspended = 5,
        /// <summary>
        /// ShuttingDown.
        /// </summary>
        ShuttingDown = 6,
        /// <summary>
        /// Completed.
        /// </summary>
        Completed = 7,
        /// <summary>
        /// Terminated.
        /// </summary>
        Terminated = 8,
        /// <summary>
        /// Killed.
        /// </summary>
        Killed = 9,
        /// <summary>
        /// Exception.
        /// </summary>
        Exception = 10,
        /// <summary>
        /// Service.
        /// </summary>
        Service = 11,
    }
}
