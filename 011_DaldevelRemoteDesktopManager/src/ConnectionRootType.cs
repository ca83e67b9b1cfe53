namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the various root of a connection browser tree
    /// </summary>
    public enum ConnectionRootType
    {
        Sessions,
        Credentials,
        SessionTools
    }
}
