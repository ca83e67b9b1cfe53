namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The outcome of a temporary access check. Success, OK, Granted and Validated are other names of Approved; PopupError and
    /// UnableToExecute of NotAvailable (no access, shown as unable to execute); PopupCancel and Pending of
    /// RequestPending (the user was prompted to request access).
    /// </summary>
    public enum TemporaryAccessResult
    {
        NotAvailable,
        Approved,
        RequestPending,
        Success = Approved,
        OK = Approved,
        Granted = Approved,
        Validated = Approved,
        PopupError = NotAvailable,
        UnableToExecute = NotAvailable,
        PopupCancel = RequestPending,
        Pending = RequestPending,
    }
}
