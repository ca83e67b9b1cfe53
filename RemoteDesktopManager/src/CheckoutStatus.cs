namespace Daldevel.RemoteDesktopManager
{
    public enum CheckoutStatus
    {
        Active,
        Approved,
        CheckedIn,
        CheckedOut,
        Denied,
        Pending,
        PendingApproval,
    }
}
