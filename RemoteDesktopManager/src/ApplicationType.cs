namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the application type
    /// </summary>
    public enum ApplicationType
    {
        RemoteDesktopManager,
        Vault,
        Agent,
        BRAROVANConsole,
        All,
    }
}
