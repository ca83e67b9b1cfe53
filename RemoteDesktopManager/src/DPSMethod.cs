namespace Daldevel.RemoteDesktopManager
{
    public enum DPSMethod
    {
        ExplicitFilter,
        Filter,
        Filtered,
        Fixed,
        NameFiltering,
        Password,
        WildcardFilter,
    }
}
