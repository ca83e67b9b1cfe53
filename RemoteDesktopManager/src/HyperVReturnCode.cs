namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// HyperVReturnCode.
    /// </summary>
    public enum HyperVReturnCode : uint
    {
        /// <summary>
        /// Completed.
        /// </summary>
        Completed = 0,
        /// <summary>
        /// The request was started.
        /// </summary>
        Started = 4096,
        /// <summary>
        /// Function is not supported.
        /// </summary>
        NotSupported = 0x8002,
        /// <summary>
        /// Unspecified error.
        /// </summary>
        Failed = 0x8000,
        /// <summary>
        /// Failed due to being busy.
        /// </summary>
        SystemInUse = 0x8006,
        /// <summary>
        /// Invalid parameter.
        /// </summary>
        InvalidParameter = 0x8005,
        /// <summary>
        /// Invalid state for this operation
        /// </summary>
        InvalidState = 0x8007,
        /// <summary>
        /// Access denied.
        /// </summary>
        AccessDenied = 0x8001,
        /// <summary>
        /// Out of memory operation.
        /// </summary>
        OutofMemory = 0x800A,
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 0x8003,
        /// <summary>
        /// Timeout.
        /// </summary>
        Timeout = 0x8004,
        /// <summary>
        /// System is not available.
        /// </summary>
        SystemNotAvailable = 0x8009,
        /// <summary>
        /// Incorrect data type.
        /// </summary>
        IncorrectDataType = 0x8008,
        Success,
        OperationFailedOrWasMalformed,
    }
}
