namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether an integration runs inside or outside the process.
    /// </summary>
    public enum ApplicationIntegrationMode
    {
        Default,
        InProcess,
        OutProcess
    }
}
