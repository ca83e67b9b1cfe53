namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A Hyper-V virtual machine's state, as Hyper-V's WMI provider reports it (EnabledState of the computer system).
    /// </summary>
    public enum HyperVEnabledState : ushort
    {
        Unknown = 0,
        Other = 1,
        Enabled = 2,
        Disabled = 3,
        ShuttingDown = 4,
        NotApplicable = 5,
        EnabledButOffline = 6,
        InTest = 7,
        Deferred = 8,
        Quiesce = 9,
        Starting = 10,
        Paused = 32768,
        Suspended = 32769,
        Snapshotting = 32771,
        Saving = 32773,
        Stopping = 32774,
        Pausing = 32776,
        Resuming = 32777,
    }
}
