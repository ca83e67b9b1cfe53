namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum BrowserExtensionLinkerCompareType
    {
        Default,
        RegexDomain,
        RegexURL
    }
}
