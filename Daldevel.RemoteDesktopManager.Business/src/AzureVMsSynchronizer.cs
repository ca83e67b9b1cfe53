/*
 * Lists the virtual machines of an Azure subscription and turns each one into an embedded SSH
 * shell connection for the synchronization base class to match and merge. CreateConnections builds
 * a cache-free authenticator and an API client bounded by two timeouts. It optionally loads the
 * resource group names, then fetches the VMs and calls CreateSession for each. CreateSession
 * clones the sync template and resolves the host, by VM name or through extra network-interface
 * and public-IP calls. When grouping is on, it nests the session under the VM's resource group.
 * Only the name, host and description fields take part in synchronization.
 */
using Daldevel.RemoteDesktopManager.Business.AzureVMs;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.Synchronizers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business;

public class AzureVMsSynchronizer : SynchronizerBase
{
    private readonly IAzureVMsSynchronizerExecutionContext azureVMsSynchronizerExecutionContext;

    public AzureVMsSynchronizer(IAzureVMsSynchronizerExecutionContext context)
        : base(context, SyncConnectionType.AzureVMs)
    {
        azureVMsSynchronizerExecutionContext = context;
    }

    public override SyncField[] FieldsToSynchronize =>
    [
        new(SyncConnectionType.AzureVMs, SyncFieldName.Name),
        new(SyncConnectionType.AzureVMs, SyncFieldName.Host),
        new(SyncConnectionType.AzureVMs, SyncFieldName.Description)
    ];

    public override bool SupportIDMatching => true;

    protected override string DebugHeader => "AzureVMsSyncDescriptor";

    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblRemoteMachines.ToInlineLower()), WaitProgressMode.MarQuee);

        // Two timeouts, two minutes and one minute, are both handed to the API client; the using
        // declarations dispose them when the method ends.
        using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(2));
        using var cancellationTokenSource2 = new CancellationTokenSource(TimeSpan.FromMinutes(1));

        try
        {
            var context = azureVMsSynchronizerExecutionContext;
            // Built for each run with the shared cache off, so its credential lives only as long
            // as this synchronization.
            var authenticator = AzureAuthenticator.CreateAzureVMsAuthenticator(context, syncConnection);
            var cancellationToken = cancellationTokenSource.Token;
            var cancellationToken2 = cancellationTokenSource2.Token;
            var apiClient = new AzureVMsApiClient(authenticator, cancellationToken, cancellationToken2);

            var subscriptionId = syncConnection.Sync.AzureVMsSubscriptionID;
            // Case-insensitive keys map any casing of a group name to the casing Azure lists it
            // with.
            var resourceGroupLookup = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (syncConnection.Sync.AzureVMsGroupByResourceGroup)
            {
                foreach (var resourceGroup in apiClient.GetResourceGroupsAsync(subscriptionId).GetAwaiter().GetResult())
                {
                    resourceGroupLookup[resourceGroup.Name] = resourceGroup.Name;
                }
            }

            // Configured resource groups narrow the query; with none configured, every VM in the
            // subscription is listed.
            var virtualMachines = syncConnection.Sync.AzureVMsResourceGroups.Any()
                ? apiClient.GetVirtualMachinesByResourceGroupsAsync(subscriptionId, syncConnection.Sync.AzureVMsResourceGroups).GetAwaiter().GetResult()
                : apiClient.GetVirtualMachinesBySubscriptionAsync(subscriptionId).GetAwaiter().GetResult();

            var template = CreateTemplate(syncConnection, true, ConnectionType.SSHShell);
            var sessions = new List<Connection>();

            foreach (var virtualMachine in virtualMachines)
            {
                var session = CreateSession(virtualMachine, syncConnection, template, apiClient, resourceGroupLookup);

                // VMs that yield no session are skipped rather than added as null.
                if (session != null)
                {
                    sessions.Add(session);
                }
            }

            // false alongside the list marks a successful fetch; the catch below returns an empty
            // array with true instead.
            return (sessions.ToArray(), false);
        }
        catch (Exception ex)
        {
            // Any failure, either timeout included, ends the whole fetch, and only the message is
            // logged.
            Context.LogDebug($"Failed to fetch Azure VMs: {ex.Message}");
            return (Array.Empty<Connection>(), true);
        }
        finally
        {
            // Runs after both success and failure, so the marquee progress is always closed.
            Context.HideProgress();
        }
    }

    public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
    {
        // Base fields are applied first; name and host are then compared and set here, and changed
        // becomes true if any step changed something.
        var changed = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

        if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
        {
            SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
            changed = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
        {
            SetHost(syncConnection, matchingConnection, fieldsToSynchronize, createdConnection.Host);
            changed = true;
        }

        return changed;
    }

    protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
    {
        // Only the sync entry's own template ID counts as configured.
        return [connection.Sync.TemplateID];
    }

    private static string GetAzureVirtualMachineHost(AzureSyncVMsHostType hostType, AzureVirtualMachine virtualMachine, AzureVMsApiClient apiClient)
    {
        // VMName needs no network call and returns the VM name directly.
        if (hostType.Equals(AzureSyncVMsHostType.VMName) && virtualMachine != null)
        {
            return virtualMachine.Name;
        }

        if (virtualMachine?.Properties?.NetworkProfile?.NetworkInterfaces == null ||
            virtualMachine.Properties.NetworkProfile.NetworkInterfaces.Count == 0)
        {
            return string.Empty;
        }

        // Only the first network interface and, below, its first IP configuration are consulted.
        var networkInterfaceId = virtualMachine.Properties.NetworkProfile.NetworkInterfaces[0].Id;
        var networkInterface = apiClient.GetNetworkInterfaceAsync(networkInterfaceId).GetAwaiter().GetResult();

        if (networkInterface?.Properties?.IpConfigurations == null ||
            networkInterface.Properties.IpConfigurations.Count == 0)
        {
            return string.Empty;
        }

        var ipConfiguration = networkInterface.Properties.IpConfigurations[0].Properties;

        // PrivateIP returns the private address; any other host type reads the public address,
        // which needs another API call.
        if (hostType.Equals(AzureSyncVMsHostType.PrivateIP))
        {
            return ipConfiguration.PrivateIPAddress;
        }

        if (ipConfiguration.PublicIPAddress?.Id != null && !string.IsNullOrWhiteSpace(ipConfiguration.PublicIPAddress.Id))
        {
            var publicIpAddress = apiClient.GetPublicIpAddressAsync(ipConfiguration.PublicIPAddress.Id).GetAwaiter().GetResult();
            if (publicIpAddress?.Properties != null && publicIpAddress.Properties.IpAddress != null)
            {
                return publicIpAddress.Properties.IpAddress;
            }
        }

        // With no public address attached or found, the host is empty.
        return string.Empty;
    }

    private Connection CreateSession(
        AzureVirtualMachine virtualMachine,
        Connection syncConnection,
        Connection template,
        AzureVMsApiClient apiClient,
        Dictionary<string, string> resourceGroupLookup)
    {
        if (virtualMachine == null)
        {
            return null;
        }

        var fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);
        // A template clone carries its preset settings into each session; without a template, a
        // bare SSH shell connection is created.
        var session = template?.Clone(false, true) ?? Context.CreateConnectionInstance(ConnectionType.SSHShell);

        if (session == null)
        {
            return null;
        }

        var computerName = GetAzureVirtualMachineHost(syncConnection.Sync.AzureVMsHostType, virtualMachine, apiClient);
        // An empty host from the lookup is still passed on to SetHost.
        SetHost(syncConnection, session, fieldsToSynchronize, computerName, true);

        session.OpenEmbedded = true;

        // The VM's VmId is passed with its name, in line with SupportIDMatching being true.
        SetBasicSettings(syncConnection, session, virtualMachine.Name, virtualMachine.Properties.VmId, syncConnection.Sync.DestinationGroup);

        if (GetCreateGroups(syncConnection, fieldsToSynchronize) && syncConnection.Sync.AzureVMsGroupByResourceGroup)
        {
            string ExtractResourceGroupName(string vmId)
            {
                // Example: /subscriptions/s/resourceGroups/rg1/providers/x gives rg1. An ID that
                // ends right after the group name returns the rest of the string, and an ID
                // without the marker returns empty.
                var startIndex = vmId.IndexOf("/resourceGroups/", StringComparison.OrdinalIgnoreCase);
                
                if (startIndex == -1)
                {
                    return string.Empty;
                }

                startIndex += "/resourceGroups/".Length;
                var endIndex = vmId.IndexOf('/', startIndex);

                return endIndex == -1 ? vmId.Substring(startIndex) : vmId.Substring(startIndex, endIndex - startIndex);
            }

            var resourceGroupName = ExtractResourceGroupName(virtualMachine.Id);

            // Example: an ID segment RG1, with the listing naming rg1, gives rg1.
            if (!string.IsNullOrEmpty(resourceGroupName) && resourceGroupLookup.TryGetValue(resourceGroupName, out var actualResourceGroupName))
            {
                resourceGroupName = actualResourceGroupName;
            }

            // Nests the session under an existing destination group, so Servers and rg1 give
            // Servers\rg1.
            session.Group = string.IsNullOrEmpty(session.Group)
                ? resourceGroupName
                : $"{session.Group}\\{resourceGroupName}";
        }

        return session;
    }
}
