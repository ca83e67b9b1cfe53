namespace Daldevel.RemoteDesktopManager
{
    public enum AzureCloud
    {
        Azure,
        China,
        General,
        GermanCloud,
        Global,
        International,
        UsGovermentCloud,
    }
}
