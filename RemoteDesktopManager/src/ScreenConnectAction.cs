namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectAction
    {
        AlwaysAsk,
        Prompt,
    }
}
