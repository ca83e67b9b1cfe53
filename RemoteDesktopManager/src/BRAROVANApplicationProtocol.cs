namespace Daldevel.RemoteDesktopManager
{
    public enum BRAROVANApplicationProtocol
    {
        None,
        AppiumServer,
        ApplescriptTerminal,
        BrowserHttp,
        BrowserHttps,
        Direct,
        Kubectl,
        Mstsc,
        MySql,
        PowerShellRemoting,
        PowerShellRemotingWsManSslPort,
        PowerShellSsh,
        PowerShellWsMan,
        PowerShellWsManHttp,
        PowerShellWsManHttps,
        PuttySsh,
        Rdp,
        RemoteDesktopServices,
        RemoteDesktopServicesJet,
        ScriptSql,
        Sessions,
        Ssh,
        VmwareView,
        Vnc,
        WebBrowser,
        WinSCP,
        RDP = Rdp,
    }
}
