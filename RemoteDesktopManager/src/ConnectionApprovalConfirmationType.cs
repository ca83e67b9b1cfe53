namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionApprovalConfirmationType
    {
        Default,
        AlwaysOn,
        Approval,
        ApprovalAndConfirmation,
        Deny,
        Email,
        Grant,
        Inherit,
        Inherited,
        NoChange,
        On,
        OnIfSameUser,
    }
}
