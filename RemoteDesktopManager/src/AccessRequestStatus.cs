namespace Daldevel.RemoteDesktopManager
{
    public enum AccessRequestStatus
    {
        Unknown,
        ACCEPTED,
        All,
        Any,
        Approved,
        Authorized,
        Cancelled,
        Closed,
        Completed,
        DecisionMade,
        Denied,
        Expired,
        Granted,
        History,
        Invalid,
        New,
        Pending,
        Refused,
        Request,
        Requested,
        Revoked,
        Sent,
        View,
        PENDING = Pending,
        Accepted = ACCEPTED,
    }
}
