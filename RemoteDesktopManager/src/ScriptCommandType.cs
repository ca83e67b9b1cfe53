namespace Daldevel.RemoteDesktopManager
{
    public enum ScriptCommandType
    {
        ReacquireConnection,
        SessionLogoff,
        SessionLogon,
    }
}
