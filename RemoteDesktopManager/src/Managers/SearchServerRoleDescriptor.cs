/*
 * Lets a search match connections by server role. GetText gathers a connection's roles from its
 * meta-information flags, its stored role names that parse as ServerFeatureRole values, and its
 * custom role strings. It joins the localized names, sorted by current culture, into one
 * newline-separated text for the base class to filter. GetComboBoxContent builds the choices from
 * every enum value plus every custom role found on loaded connections. Both use GetLocalizedRoles
 * to turn enum values into display names, keeping hypervisor roles apart from the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers;

public partial class SearchServerRoleDescriptor : SearchTextDescriptor
{
    public SearchServerRoleDescriptor()
    {
        this.SearchItemType = SearchItemType.ServerRole;
    }

    public static string[] GetComboBoxContent()
    {
        GetLocalizedRoles(
            (ServerFeatureRole[])Enum.GetValues(typeof(ServerFeatureRole)), 
            out var featureRolesLocalized, 
            out var hypervisorRolesLocalized);

        var customFeatures = new List<string>();

        if (ConnectionManager.Connections != null)
        {
            // Custom roles are collected from every loaded connection, with a null list treated as
            // empty and repeated names kept once.
            customFeatures.AddRange(ConnectionManager.Connections
                .SelectMany(c => c.MetaInformation.CustomServerFeatureRoles ?? Array.Empty<string>())
                .Distinct()
                .Union(customFeatures));
            customFeatures.Sort();
        }

        // No duplicate removal happens across the three lists, so a custom role spelled like a
        // localized role name shows up twice.
        return
            featureRolesLocalized
                .Concat(hypervisorRolesLocalized)
                .Concat(customFeatures)
                .OrderBy(role => role, StringComparer.CurrentCulture)
                .ToArray();
    }

    protected override string GetText(Connection connection)
    {
        var roles = new List<ServerFeatureRole>();

        // With a null connection no role is collected and the method returns an empty string
        // rather than null.
        if (connection is { })
        {
            if (connection.MetaInformation.IsTerminalServer)
            {
                roles.Add(ServerFeatureRole.TerminalServer);
            }
            if (connection.MetaInformation.IsVMwareServer)
            {
                roles.Add(ServerFeatureRole.VMwareServer);
            }
            if (connection.MetaInformation.IsXenServer)
            {
                roles.Add(ServerFeatureRole.XenServer);
            }
            // A connection of type HyperV counts as a Hyper-V server even when its
            // meta-information flag is not set.
            if (connection.ConnectionType == ConnectionType.HyperV || connection.MetaInformation.IsHyperVServer)
            {
                roles.Add(ServerFeatureRole.HyperVServer);
            }
            if (connection.MetaInformation.ServerFeatureRoles != null)
            {
                foreach (var roleStr in connection.MetaInformation.ServerFeatureRoles)
                {
                    // Enum.TryParse here is case-sensitive, also accepts numeric strings, and
                    // silently skips any name that fails to parse.
                    if (Enum.TryParse(roleStr, out ServerFeatureRole role))
                    {
                        // A role set both by a flag and by name is added twice here;
                        // GetLocalizedRoles removes the repeat.
                        roles.Add(role);
                    }
                }
            }
        }

        GetLocalizedRoles(roles, out var featureRolesLocalized, out var hypervisorRolesLocalized);

        // Custom roles are not localized and appear exactly as stored.
        var customRoles = connection?.MetaInformation.CustomServerFeatureRoles != null ? 
            connection.MetaInformation.CustomServerFeatureRoles : 
            Array.Empty<string>();

        var result = featureRolesLocalized
            .Concat(hypervisorRolesLocalized)
            .Concat(customRoles)
            .OrderBy(role => role, StringComparer.CurrentCulture)
            .ToArray();

        // For example, a terminal server with the custom role "Backup" yields two lines, ordered
        // by the culture's comparison of "Backup" and the localized terminal server name.
        return string.Join("\n", result);
    }

    /// <summary>
    /// Enum values placed in the hypervisor list by GetLocalizedRoles; every other value goes to
    /// the feature list.
    /// </summary>
    private static readonly ServerFeatureRole[] HypervisorRoles =
    {
        ServerFeatureRole.HyperV, ServerFeatureRole.HyperVServer, ServerFeatureRole.VMware, ServerFeatureRole.Vmware, ServerFeatureRole.VMwareESXi,
        ServerFeatureRole.VMwareESXServer, ServerFeatureRole.VMwareServer, ServerFeatureRole.Xen, ServerFeatureRole.XenServer,
    };

    /// <summary>
    /// The localized names of the roles, once each: the hypervisor roles apart from the others.
    /// </summary>
    private static void GetLocalizedRoles(IEnumerable<ServerFeatureRole> roles, out string[] featureRolesLocalized, out string[] hypervisorRolesLocalized)
    {
        var distinct = roles.Distinct().ToArray();
        // Both lists keep the input order; callers sort the combined result afterwards.
        featureRolesLocalized = distinct.Where(r => !HypervisorRoles.Contains(r)).Select(r => r.GetEnumText()).ToArray();
        hypervisorRolesLocalized = distinct.Where(r => HypervisorRoles.Contains(r)).Select(r => r.GetEnumText()).ToArray();
    }
}
