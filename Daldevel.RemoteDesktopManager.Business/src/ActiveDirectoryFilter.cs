/*
 * Holds the criteria for an Active Directory query: a computer type, an organisational unit, an
 * extra filter string and a filter mode. These default to None or to empty strings.
 */
namespace Daldevel.RemoteDesktopManager.Business;

public sealed class ActiveDirectoryFilter()
{
    /// <summary>
    /// Leaves ComputerType at None. Both overloads chain to the primary parameterless constructor,
    /// so the property initialisers run before the assignments.
    /// </summary>
    public ActiveDirectoryFilter(string organisationalUnit, string otherFilter, ActiveDirectoryFilterMode filterMode)
        : this()
    {
        OrganisationalUnit = organisationalUnit;
        OtherFilter = otherFilter;
        FilterMode = filterMode;
    }

    public ActiveDirectoryFilter(ActiveDirectoryComputerType computerType, string organisationalUnit,
        string otherFilter, ActiveDirectoryFilterMode filterMode)
        : this()
    {
        ComputerType = computerType;
        OrganisationalUnit = organisationalUnit;
        OtherFilter = otherFilter;
        FilterMode = filterMode;
    }

    public ActiveDirectoryComputerType ComputerType { get; set; } = ActiveDirectoryComputerType.None;

    public ActiveDirectoryFilterMode FilterMode { get; set; } = ActiveDirectoryFilterMode.None;

    public string OrganisationalUnit { get; set; } = string.Empty;

    public string OtherFilter { get; set; } = string.Empty;
}
