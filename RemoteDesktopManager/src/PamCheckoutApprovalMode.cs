namespace Daldevel.RemoteDesktopManager
{
    public enum PamCheckoutApprovalMode
    {
        None,
        AdminApprove,
        ApprovalRequired,
        Auto,
        AutoApprove,
        Automatic,
        DualApproval,
        NoApproval,
        RequestApproval,
        Required,
        SingleApproval,
        SuperApproverOnly,
    }
}
