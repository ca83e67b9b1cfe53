namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which Jamf computers a synchronizer imports.
    /// </summary>
    public enum JamfFilteringTypes
    {
        All,
        ComputerGroup,
        AdvancedSearch,
        RsqlFilter,
    }
}
