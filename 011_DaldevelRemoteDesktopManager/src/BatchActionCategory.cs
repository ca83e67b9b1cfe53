namespace Daldevel.RemoteDesktopManager
{
    public enum BatchActionCategory
    {
        General,
        Web,
        ConvertTo,
        Extractors,
        Template,
    }
}
