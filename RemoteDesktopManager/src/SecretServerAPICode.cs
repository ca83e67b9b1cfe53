namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerAPICode
    {
        ApprovalRequestComment,
        CheckOut,
        CheckoutReasonComment,
        ConfigurePassword,
        DoubleLockPassword,
        ExtendCheckOut,
        RequestPassword,
        SecretAccessApprovalDenied,
        SecretAccessDoubleLock,
        SecurityPromptApproval,
        SecurityPromptPassword,
        ValidateSecretAccessCommentRequired,
    }
}
