namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where a privileged account's credential is asked for, which the PAM rules allow or refuse.
    /// </summary>
    public enum PamAvailableApplicationContext
    {
        Unspecified,
        Default,
        ConnectionOpen,
        Launch,
        Session,
        SessionTool,
        SessionTools,
        TriggerOfMacro,
        AtRuntime,
        BrowserExtension,
        Cli,
        Client,
        Gateway,
        Server,
    }
}
