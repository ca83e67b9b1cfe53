namespace Daldevel.RemoteDesktopManager.Business.Results;

/// <summary>A directory group or user as a user-details lookup lists it: its name.</summary>
public sealed class DirectoryPrincipalSummary
{
    public string Name { get; set; } = string.Empty;
}
