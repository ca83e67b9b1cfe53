namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PamEntryAction
    {
        None,
        AlreadyCheckedOut,
        ChangeCheckoutSettings,
        CheckedOut,
        Checkout,
        ContinueConsumption,
        CreateConnectionAndOpenEntry,
        Credentials,
        LicenseOrModuleIsNotAvailable,
        PamOrMfaNotAvailable,
        ReadSensitiveData,
        RequestAccess,
        RequestAccessExpired,
        ShowCheckoutRequestSettings,
        WaitingForApproval,
    }
}
