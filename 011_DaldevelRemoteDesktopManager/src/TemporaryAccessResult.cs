namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The outcome of a temporary access check. Success, OK and Granted are other names of Approved.
    /// </summary>
    public enum TemporaryAccessResult
    {
        NotAvailable,
        Approved,
        RequestPending,
        Success = Approved,
        OK = Approved,
        Granted = Approved,
    }
}
