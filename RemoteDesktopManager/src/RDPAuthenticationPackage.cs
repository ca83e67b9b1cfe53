namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The security package an RDP session authenticates with: the client's default, or none.
    /// </summary>
    public enum RDPAuthenticationPackage
    {
        Default,
        None,
    }
}
