namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationProtocols
    {
        None,
        AppiumServer,
        ApplescriptTerminal,
        Kubectl,
        Mstsc,
        MySql,
        PowerShellRemoting,
        PowerShellRemotingWsManSslPort,
        PowerShellSsh,
        PuttySsh,
        ScriptSql,
        WebBrowser,
        WinSCP,
    }
}
