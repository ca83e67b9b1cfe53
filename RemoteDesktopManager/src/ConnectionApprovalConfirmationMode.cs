namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionApprovalConfirmationMode
    {
        Default,
        Always,
        Inherit,
        Never,
        Required,
    }
}
