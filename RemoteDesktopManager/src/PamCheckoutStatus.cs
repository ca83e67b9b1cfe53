namespace Daldevel.RemoteDesktopManager
{
    public enum PamCheckoutStatus
    {
        Active,
        Approved,
        Canceled,
        Cancelled,
        CheckedOut,
        CheckIn,
        CheckoutPermissionAccepted,
        Declined,
        Denied,
        Expired,
        Finished,
        LimitReached,
        NotSet,
        Ok,
        Pending,
        PendingApproval,
        Rejected,
        Requested,
        Returned,
        Revoking,
        WaitingForApproval,
    }
}
