namespace Daldevel.RemoteDesktopManager
{
    public enum PamScriptCommandType
    {
        CredentialTest,
        Logoff,
        Logon,
        Reacquire,
    }
}
