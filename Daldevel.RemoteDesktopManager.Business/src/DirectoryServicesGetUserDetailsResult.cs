/*
 * Holds a directory user's identity fields and group memberships, copied from an AccountManagement
 * Principal. AssignFromPrincipalSearchResult overwrites every field and replaces the group list,
 * and both group properties read from that one list.
 */
using Daldevel.RemoteDesktopManager.Business.Results;
using System.DirectoryServices.AccountManagement;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class DirectoryServicesGetUserDetailsResult
{
    private readonly List<DirectoryPrincipalSummary> directoryGroupSummaries = new List<DirectoryPrincipalSummary>();
    /// <summary>
    /// Rebuilt from the summaries on every read, so it reflects the list as it is at that moment.
    /// </summary>
    public string[] ActiveDirectoryGroupNames { get => directoryGroupSummaries.Select(p => p.Name).ToArray(); }
    public DirectoryServicesResultStatus Code { get; set; }
    public string DisplayName { get; set; } = string.Empty;
    public string DistinguishedName { get; set; } = string.Empty;
    public string DomainName { get; set; } = string.Empty;
    public List<DirectoryPrincipalSummary> DirectoryGroupSummaries { get => directoryGroupSummaries; }
    public string Name { get; set; } = string.Empty;
    public string SamAccountName { get; set; } = string.Empty;
    public string Upn { get; set; } = string.Empty;

    public void AssignFromPrincipalSearchResult(Principal principal, IEnumerable<DirectoryPrincipalSummary> directoryGroups)
    {
        Name = principal.Name;
        DisplayName = principal.DisplayName;
        DistinguishedName = principal.DistinguishedName;
        DomainName = ExtractDomainName(principal.Context.Name);
        Upn = principal.UserPrincipalName;
        SamAccountName = principal.SamAccountName;

        // Cleared first so that a repeat call never mixes old groups with new ones; null groups
        // leave the list empty.
        directoryGroupSummaries.Clear();

        if (directoryGroups != null)
        {
            directoryGroupSummaries.AddRange(directoryGroups);
        }
    }

    private static string ExtractDomainName(string contextName)
    {
        // Strips a trailing port, so corp.example:636 becomes corp.example. Without a colon, or
        // with a colon at index 0, the name is returned unchanged.
        var index = contextName.IndexOf(':');

        if (index > 0 && index < contextName.Length)
        {
            contextName = contextName[..index];
        }

        return contextName;
    }
}
