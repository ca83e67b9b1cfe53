namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Negative values are errors and positive values are states; 0 is not defined.
    /// </summary>
    public enum InstallState : int
    {
        BadConfiguration = -6,  // Component descriptor is corrupt.
        InvalidArgument = -2,   // An invalid parameter was passed to the function.
        UnknownPackage = -1,    // Product code not registered.
        Advertised = 1,         // Product is advertised but not installed.
        Absent = 2,             // Product is installed for a different user.
        Installed = 5,          // Product is installed.
    }
}
