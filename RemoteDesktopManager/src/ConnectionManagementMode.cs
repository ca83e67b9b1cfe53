namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the type of a scanned host type (iLO or iDRAC )
    /// </summary>
    public enum ConnectionManagementMode
    {
        ILO,
        IDRAC
    }
}
