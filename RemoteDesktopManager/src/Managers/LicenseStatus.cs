namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The state of the current user's licence for a product module (PAM, gateway). Valid and Yes are other names of Ok.
    /// </summary>
    public enum LicenseStatus
    {
        MissingLicense,
        Ok,
        ExpiredLicense,
        Valid = Ok,
        Yes = Ok,
    }
}
