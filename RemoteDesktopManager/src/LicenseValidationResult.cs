namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The outcome of checking or refreshing a licence serial or token.
    /// </summary>
    public enum LicenseValidationResult
    {
        Valid,
        Canceled,
        NoLicense,
        InvalidLicense,
        InvalidSignature,
        InvalidEnvironment,
        ExpiredLicense,
        LicenseIsBlockListed,
    }
}
