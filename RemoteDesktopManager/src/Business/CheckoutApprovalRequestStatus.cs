namespace Daldevel.RemoteDesktopManager.Business
{
    public enum CheckoutApprovalRequestStatus
    {
        Active,
        Approved,
        Canceled,
        Denied,
        Expired,
        Finished,
        Inactive,
        Pending,
        Rejected,
    }
}
