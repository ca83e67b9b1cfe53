namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ARDSessionSelectRequestType
    {
        AskToShare,
        Share,
        Virtual
    }
}
