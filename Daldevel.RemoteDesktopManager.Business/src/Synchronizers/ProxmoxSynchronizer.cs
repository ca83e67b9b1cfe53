/*
 * Turns the resource list of a Proxmox cluster into connection entries and reconciles them with
 * entries that already exist. CreateConnections logs in through ProxmoxSyncApiClient and fetches
 * the cluster resources. CreateSessions then filters them with ShouldIncludeResource, maps VMs to
 * VNC entries and containers to SSH shell entries, and tags each with a "type:vmid" synchronized
 * item ID and a "node\vmid" host. The matching overrides compare those IDs after
 * NormalizeSynchronizedItemId has reduced them to a two-part form. UpdateFields copies name, host,
 * ID, description and group from the freshly built entry onto the matched one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

/// <summary>
/// One item of the cluster resources response, filled by System.Text.Json through the
/// JsonPropertyName mappings. String properties start empty, so a field missing from the JSON reads
/// as empty rather than null.
/// </summary>
internal sealed class ProxmoxSyncClusterResource
{
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("node")]
    public string Node { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    /// <summary>
    /// Nullable so that a resource without a vmid can be detected; ShouldIncludeResource skips such
    /// resources.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("vmid")]
    public int? Vmid { get; set; }

    /// <summary>
    /// Only the value 1 marks a template in ShouldIncludeResource; null or 0 pass the filter.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("template")]
    public int? Template { get; set; }
}

public class ProxmoxSynchronizer : SynchronizerBase
{
    /// <summary>
    /// Resource type strings are compared ordinally, so matching is case-sensitive both in
    /// ShouldIncludeResource and in CreateSessions.
    /// </summary>
    private const string VirtualMachineResourceType = "qemu";
    private const string ContainerResourceType = "lxc";

    public ProxmoxSynchronizer(ISynchronizerExecutionContext context)
        : base(context, SyncConnectionType.Proxmox)
    {
    }

    /// <summary>
    /// A new array is built on every access.
    /// </summary>
    public override SyncField[] FieldsToSynchronize =>
        new[]
        {
            new SyncField(SyncConnectionType.Proxmox, SyncFieldName.SessionName, SyncMatchingField.None, true, false, false),
            new SyncField(SyncConnectionType.Proxmox, SyncFieldName.Description, SyncMatchingField.None, true, false, false),
            new SyncField(SyncConnectionType.Proxmox, SyncFieldName.Credential, SyncMatchingField.None, false, false, false)
        };

    public override bool SupportIDMatching => true;

    protected override string DebugHeader => "ProxmoxSyncDescriptor";

    /// <summary>
    /// Two Template-type entries always count as existing. Otherwise the match is by normalized
    /// synchronized item ID, and an entry without a usable ID never matches.
    /// </summary>
    public override bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
    {
        if (connectionToCheck.ConnectionType == ConnectionType.Template && checkAgainstConnection.ConnectionType == ConnectionType.Template)
        {
            return true;
        }

        return HasSameProxmoxIdentity(connectionToCheck, checkAgainstConnection);
    }

    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        // The finally block hides this progress on every path, including a failed login and a
        // thrown exception.
        this.Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblRemoteMachines.ToInlineLower()));

        try
        {
            // The realm falls back to "pam" when none is configured.
            var realm = string.IsNullOrEmpty(syncConnection.Sync.ProxmoxRealm) ? "pam" : syncConnection.Sync.ProxmoxRealm;
            // The async login is run on the thread pool and awaited with GetResult, so the caller
            // blocks but its synchronization context is not captured. `using var` disposes the
            // client when the try block exits.
            using var client = Task.Run(async () => await ProxmoxSyncApiClient.LoginAsync(
                syncConnection.Sync.Host,
                syncConnection.Sync.UserName,
                syncConnection.Sync.Password,
                realm,
                syncConnection.Sync.ProxmoxAuthenticationMode,
                syncConnection.Sync.ProxmoxTokenId,
                syncConnection.Sync.ProxmoxToken,
                syncConnection.Sync.ProxmoxIgnoreCertificateErrors).ConfigureAwait(false)).GetAwaiter().GetResult();
            // A null client means login failed. The second tuple element is true on every failure
            // path of this method and false only on success.
            if (client is null)
            {
                this.Context.LogSilentError($"{this.DebugHeader}: Failed to login to Proxmox server at {syncConnection.Sync.Host} on realm '{realm}'");
                this.Context.ShowErrorMessage(MsgResources.UnableToConnectToTheProxmoxServerPleaseCheckTheApplicationLogs);
                return (Array.Empty<Connection>(), true);
            }

            // A failure to fetch resources is only logged; unlike a failed login, it shows no
            // message to the user.
            var resources = Task.Run(async () => await client.GetClusterResourcesAsync().ConfigureAwait(false)).GetAwaiter().GetResult();
            if (resources is null)
            {
                this.Context.LogSilentError(this.DebugHeader + ": Failed to fetch Proxmox cluster resources");
                return (Array.Empty<Connection>(), true);
            }

            return (this.CreateSessions(resources, syncConnection).ToArray(), false);
        }
        catch (Exception ex)
        {
            // The message goes to the debug log and the full exception to the silent error log; no
            // dialog is shown here.
            this.Context.LogDebug("Failed to fetch Proxmox resources: " + ex.Message);
            this.Context.LogSilentError(ex);
            return (Array.Empty<Connection>(), true);
        }
        finally
        {
            this.Context.HideProgress();
        }
    }

    /// <summary>
    /// The base fields are updated first. `changed` then accumulates, so the result is true if any
    /// single step altered the matched entry.
    /// </summary>
    public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
    {
        var changed = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

        if (this.NeedsUpdate(matchingConnection, SyncFieldName.SessionName, fieldsToSynchronize, createdConnection.Name))
        {
            SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
            changed = true;
        }

        // The host is overwritten whenever it differs, case-sensitively, whatever
        // fieldsToSynchronize says.
        if (!string.Equals(matchingConnection.Host, createdConnection.Host, StringComparison.Ordinal))
        {
            matchingConnection.SetHost(createdConnection.Host);
            changed = true;
        }

        // The ID is replaced only by a non-empty value. The case-insensitive comparison leaves IDs
        // that differ only in case untouched.
        if (!string.IsNullOrEmpty(createdConnection.SynchronizedItemID) &&
            !string.Equals(matchingConnection.SynchronizedItemID, createdConnection.SynchronizedItemID, StringComparison.OrdinalIgnoreCase))
        {
            matchingConnection.SynchronizedItemID = createdConnection.SynchronizedItemID;
            changed = true;
        }

        if (this.NeedsUpdate(matchingConnection, SyncFieldName.Description, fieldsToSynchronize, createdConnection.Description))
        {
            SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
            changed = true;
        }

        // Group and SyncedDestination are both set when either one differs. For example, Group
        // "Lab\pve1" with SyncedDestination "" and a created group of "Lab\pve1" rewrites both.
        if (ShouldUpdateGroup(syncConnection, fieldsToSynchronize) &&
            (!string.Equals(matchingConnection.Group, createdConnection.Group, StringComparison.Ordinal) ||
             !string.Equals(matchingConnection.SyncedDestination, createdConnection.Group, StringComparison.Ordinal)))
        {
            matchingConnection.Group = createdConnection.Group;
            matchingConnection.SyncedDestination = createdConnection.Group;
            changed = true;
        }

        return changed;
    }

    public override bool ValidatePreSyncParameters(Connection connection)
    {
        // Only the host is required up front; the credentials are checked when the login is
        // attempted.
        return !string.IsNullOrEmpty(connection.Sync.Host);
    }

    protected override bool AlreadyExistsByIDInternal(Connection connectionToCheck, Connection checkAgainstConnection)
    {
        // The base ID match wins first. Failing that, the creation sources must agree, and then
        // the normalized Proxmox IDs must be equal.
        if (base.AlreadyExistsByIDInternal(connectionToCheck, checkAgainstConnection))
        {
            return true;
        }

        if (!HasMatchingCreationSource(connectionToCheck, checkAgainstConnection))
        {
            return false;
        }

        return HasSameProxmoxIdentity(connectionToCheck, checkAgainstConnection);
    }

    protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
    {
        // All returns both template IDs; an unrecognized resource type returns none.
        switch (connection.Sync.ProxmoxSyncResourceType)
        {
            case ProxmoxSyncResourceType.VirtualMachine:
                return new[] { connection.Sync.ProxmoxVmTemplateID };
            case ProxmoxSyncResourceType.Container:
                return new[] { connection.Sync.ProxmoxContainerTemplateID };
            case ProxmoxSyncResourceType.All:
                return new[] { connection.Sync.ProxmoxVmTemplateID, connection.Sync.ProxmoxContainerTemplateID };
            default:
                return Array.Empty<string>();
        }
    }

    private static string GetStableSynchronizedItemId(Connection connection)
    {
        return NormalizeSynchronizedItemId(connection.SynchronizedItemID);
    }

    private static bool HasMatchingCreationSource(Connection connectionToCheck, Connection checkAgainstConnection)
    {
        // An empty CreationSource on the entry being compared against acts as a wildcard;
        // otherwise the sources must match, ignoring case.
        return string.IsNullOrEmpty(checkAgainstConnection.CreationSource) ||
               string.Equals(connectionToCheck.CreationSource, checkAgainstConnection.CreationSource, StringComparison.OrdinalIgnoreCase);
    }

    private static bool HasSameProxmoxIdentity(Connection connectionToCheck, Connection checkAgainstConnection)
    {
        var stableId = GetStableSynchronizedItemId(connectionToCheck);
        // An empty ID on the first entry never matches, so two entries that both lack IDs are not
        // treated as the same machine.
        if (string.IsNullOrEmpty(stableId))
        {
            return false;
        }

        return string.Equals(stableId, GetStableSynchronizedItemId(checkAgainstConnection), StringComparison.OrdinalIgnoreCase);
    }

    private static string NormalizeSynchronizedItemId(string synchronizedItemId)
    {
        if (string.IsNullOrEmpty(synchronizedItemId))
        {
            return string.Empty;
        }

        // "qemu:101" is kept as is, and "x:qemu:101" becomes "qemu:101". One part, or four or
        // more, yields an empty string, which then never matches.
        var parts = synchronizedItemId.Split(':');
        return parts.Length switch
        {
            2 => synchronizedItemId,
            3 => parts[1] + ":" + parts[2],
            _ => string.Empty
        };
    }

    private static bool ShouldGroupByNode(Connection syncConnection, SyncField[] fieldsToSynchronize)
    {
        // Entries are grouped by node whenever the sync is cluster-wide, or when the
        // group-creation option is set.
        return syncConnection.Sync.ProxmoxSyncMode == ProxmoxSyncMode.ClusterWide ||
               GetCreateGroups(syncConnection, fieldsToSynchronize);
    }

    private static bool ShouldIncludeResource(ProxmoxSyncClusterResource resource, Connection syncConnection)
    {
        if (resource.Template == 1)
        {
            return false;
        }

        if (string.IsNullOrEmpty(resource.Name) || !resource.Vmid.HasValue)
        {
            return false;
        }

        // The configured resource type selects which Proxmox types pass; an unknown setting
        // rejects every resource.
        var isMatchingType = syncConnection.Sync.ProxmoxSyncResourceType switch
        {
            ProxmoxSyncResourceType.VirtualMachine => string.Equals(resource.Type, VirtualMachineResourceType, StringComparison.Ordinal),
            ProxmoxSyncResourceType.Container => string.Equals(resource.Type, ContainerResourceType, StringComparison.Ordinal),
            ProxmoxSyncResourceType.All => string.Equals(resource.Type, VirtualMachineResourceType, StringComparison.Ordinal) ||
                 string.Equals(resource.Type, ContainerResourceType, StringComparison.Ordinal),
            _ => false,
        };

        if (!isMatchingType)
        {
            return false;
        }

        // The node filter applies only in SingleNode mode and ignores case; every other mode
        // accepts all nodes.
        return syncConnection.Sync.ProxmoxSyncMode != ProxmoxSyncMode.SingleNode ||
               string.Equals(resource.Node, syncConnection.Sync.ProxmoxNodeName, StringComparison.OrdinalIgnoreCase);
    }

    private static bool ShouldUpdateGroup(Connection syncConnection, SyncField[] fieldsToSynchronize)
    {
        // The group is kept in sync whenever node grouping is active or a destination group is
        // configured.
        return ShouldGroupByNode(syncConnection, fieldsToSynchronize) ||
               !string.IsNullOrEmpty(syncConnection.Sync.DestinationGroup);
    }

    private List<Connection> CreateSessions(List<ProxmoxSyncClusterResource> resources, Connection syncConnection)
    {
        var createdConnections = new List<Connection>();
        var fieldsToSync = GetFieldsToSynchronize(syncConnection.Sync.Fields);
        var createdGroup = ShouldGroupByNode(syncConnection, fieldsToSync);

        foreach (var resource in resources)
        {
            if (!ShouldIncludeResource(resource, syncConnection))
            {
                continue;
            }

            // Group serves here as a marker for any other resource type, and such resources are
            // skipped just below.
            var connectionType = resource.Type switch
            {
                VirtualMachineResourceType => ConnectionType.VNC,
                ContainerResourceType => ConnectionType.GenericSSHShell,
                _ => ConnectionType.Group
            };

            if (connectionType == ConnectionType.Group)
            {
                continue;
            }

            var templateId = connectionType switch
            {
                ConnectionType.VNC => syncConnection.Sync.ProxmoxVmTemplateID,
                _ => syncConnection.Sync.ProxmoxContainerTemplateID,
            };

            // A template copy is preferred, with a blank instance of the type as fallback. If both
            // come back null, the resource is skipped.
            var connection = this.Context.CreateFromTemplate(templateId, true, connectionType)?.Clone(false, true) ?? this.Context.CreateConnectionInstance(connectionType);
            if (connection is null)
            {
                continue;
            }

            // The type is forced because the template may be of a different connection type.
            if (connection.ConnectionType != connectionType)
            {
                connection.ConnectionType = connectionType;
            }

            // The repository link is cleared, and the entry points to the credential configured on
            // the sync entry.
            connection.CredentialRepositoryID = string.Empty;
            connection.CredentialConnectionID = syncConnection.Sync.ProxmoxCredentialID;

            var group = syncConnection.Sync.DestinationGroup;
            if (createdGroup && !string.IsNullOrEmpty(resource.Node))
            {
                // With destination "Lab" and node "pve1" the group is "Lab\pve1"; with no
                // destination it is just "pve1".
                group = string.IsNullOrEmpty(group) ? resource.Node : group + "\\" + resource.Node;
            }

            var vmId = resource.Vmid ?? 0;
            // For example "qemu:101", which is the two-part form that NormalizeSynchronizedItemId
            // keeps unchanged.
            var synchronizedItemID = $"{resource.Type}:{vmId}";
            SetBasicSettings(syncConnection, connection, resource.Name, synchronizedItemID, group);
            // For example "pve1\101".
            var host = $"{resource.Node}\\{vmId}";
            connection.SetHost(host);

            var resourceType = resource.Type switch
            {
                VirtualMachineResourceType => "VM",
                ContainerResourceType => "Container",
                _ => resource.Type,
            };
            // Produces a description such as "VM on pve1" or "Container on pve2".
            SetDescription(connection, fieldsToSync, resourceType + " on " + resource.Node);

            createdConnections.Add(connection);
        }

        // Physical group entries are added when virtual groups are turned off on the sync entry or
        // not allowed by the context.
        if (!syncConnection.Sync.CreateVirtualGroups || !this.Context.AllowVirtualGroups)
        {
            createdConnections.AddRange(CreatePhysicalGroupConnections(syncConnection, createdConnections));
        }

        return createdConnections;
    }
}
