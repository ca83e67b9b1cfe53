/*
 * Builds Remote Desktop Manager connections from the virtual machines a VMware server reports, and
 * keeps existing entries in step with them. CreateConnections opens a SOAP or REST client, fetches
 * the host system and filters machines by name pattern and path prefix. It turns each remaining
 * machine into a connection through CreateSession, which clones one shared template, and may then
 * append physical group connections. ComputeConsoleType stores a value in ComputedConsoleType that
 * CreateSession reads, so it must run first in each CreateConnections call. AlreadyExistsInternal
 * pairs entries by VM id, and UpdateFields copies name, host, alternate hosts and group onto the
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.VMware;
using Daldevel.Utils;
using Daldevel.VMwareManagement;
using Daldevel.VimApi;
using System.Text.RegularExpressions;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Provides functionality to synchronize VMware virtual machines with Remote Desktop Manager connections.
    /// </summary>
    public class VMWareSynchronizer : SynchronizerBase
    {
        /// <summary>
        /// Gets the debug header identifier for this synchronizer.
        /// </summary>
        protected override string DebugHeader => "VMWareSyncDescriptor";

        /// <summary>
        /// Gets the array of fields that can be synchronized for VMware connections.
        /// </summary>
        public override SyncField[] FieldsToSynchronize => [
                    new SyncField(SyncConnectionType.VMWare, SyncFieldName.Name, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.VMWare, SyncFieldName.Host, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.VMWare, SyncFieldName.Group, SyncMatchingField.None, false, false, false),
                    new SyncField(SyncConnectionType.VMWare, SyncFieldName.AlternateHosts, SyncMatchingField.None, true, false, false)
                ];

        /// <summary>
        /// Gets a value indicating whether ID matching is supported for VMware synchronization.
        /// </summary>
        public override bool SupportIDMatching => true;

        /// <summary>
        /// The same context given to the base constructor, kept under its VMware-specific interface
        /// for calls such as GetVMWareConsoleType, FindConnection and the progress methods.
        /// </summary>
        private readonly IVMWareSynchronizerExecutionContext vmWareSynchronizerExecutionContext;

        /// <summary>
        /// Gets or sets the computed console type for VMware connections.
        /// </summary>
        private VMWareConsoleType ComputedConsoleType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VMWareSynchronizer"/> class.
        /// </summary>
        /// <param name="synchronizerExecutionContext">The execution context for VMware synchronization operations.</param>
        public VMWareSynchronizer(IVMWareSynchronizerExecutionContext synchronizerExecutionContext) : base(synchronizerExecutionContext, SyncConnectionType.VMWare)
        {
            this.vmWareSynchronizerExecutionContext = synchronizerExecutionContext;
        }

        /// <summary>
        /// Determines whether two VMware connections are identical based on VMware settings.
        /// </summary>
        /// <param name="connectionToCheck">The connection being checked.</param>
        /// <param name="checkAgainstConnection">The connection to check against.</param>
        /// <returns>True if the connections are identical; otherwise, false.</returns>
        public override bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
        {
            // Entries are matched only by VM id, compared ordinally and case-sensitively, so
            // renaming a VM or changing its host still pairs it with its existing entry; two
            // entries whose ids are both null also compare equal.
            return string.Equals(connectionToCheck.VMRC.VMid, checkAgainstConnection.VMRC.VMid, StringComparison.Ordinal);
        }

        /// <summary>
        /// Creates VMware connections from the specified synchronization configuration.
        /// </summary>
        /// <param name="connection">The synchronization connection configuration.</param>
        /// <returns>A tuple containing the created connections array and a boolean indicating if the operation was canceled.</returns>
        public override (Connection[], bool) CreateConnections(Connection connection)
        {
            // Client construction has its own try so that connection failures are reported before
            // any progress is shown.
            IVMwareClient vmwareClient;

            try
            {
                // Only the SOAP client receives the ignore-certificate-errors option; every other
                // API mode uses the REST client.
                if (connection.Sync.VMwareApiMode == VMWareApiMode.Soap)
                {
                    vmwareClient = new VMwareSoapClient(connection.Sync.Host, connection.Sync.UserName, connection.Sync.Password, connection.Sync.VMWareIgnoreCertificateErrors);
                }
                else
                {
                    vmwareClient = new VMwareRestClient(connection.Sync.Host, connection.Sync.UserName, connection.Sync.Password);
                }
            }
            catch (Exception ex)
            {
                // A failure to build the client is logged and shown to the user, and the method
                // returns no connections flagged as not canceled.
                vmWareSynchronizerExecutionContext.LogSilentError(ex);
                vmWareSynchronizerExecutionContext.ShowErrorMessage(MsgResources.UnableToConnectToTheVMwareServerPleaseCheckTheApplicationLogs);
                return (Array.Empty<Connection>(), false);
            }


            // From here every exit, including the early returns, passes through the finally block
            // that hides this progress.
            vmWareSynchronizerExecutionContext.ShowWaitProgress(String.Format(MsgResources.FetchingX, UIResources.lblRemoteMachines.ToInlineLower()), WaitProgressMode.Subtitle);

            try
            {
                // Errors reported by the helper are routed to the context's own logging methods.
                VMwareHostSystem vmwareHost = VMWareHelper.GetVMwareHostSystemFromClient(vmwareClient, true, connection.Sync.VMWareDatacenterId,
                    new VMWareLogger
                    {
                        LogError = (ex) => { vmWareSynchronizerExecutionContext.LogError(ex); },
                        LogDebug = (ex) => { vmWareSynchronizerExecutionContext.LogDebug(ex); },
                        LogSilentError = (ex) => { vmWareSynchronizerExecutionContext.LogSilentError(ex); }
                    });

                // An error string is logged even when machines were returned, so partial results
                // are still synchronized.
                if (!string.IsNullOrEmpty(vmwareHost.ErrorString))
                {
                    vmWareSynchronizerExecutionContext.LogSilentError(vmwareHost.ErrorString);
                }

                // With no machines, the second tuple value is true only when an error string
                // exists and the sync is not silent, after an error is shown. An empty host
                // without errors, or a silent run, returns false.
                if (vmwareHost.Machines.ToArray().IsNullOrEmpty())
                {
                    if (!string.IsNullOrEmpty(vmwareHost.ErrorString) && !connection.Sync.IsSilent)
                    {
                        vmWareSynchronizerExecutionContext.ShowErrorMessage(MsgResources.UnableToConnectToTheVMwareServerPleaseCheckTheApplicationLogs);
                        return (Array.Empty<Connection>(), true);
                    }

                    return (Array.Empty<Connection>(), false);
                }

                List<Connection> foundConnections = new List<Connection>();
                // One template is built per call, and CreateSession clones it for every VM.
                Connection template = CreateTemplate(connection, false, Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured);

                // Must come before the loop, because CreateSession stamps ComputedConsoleType onto
                // each remote-control connection.
                ComputeConsoleType(connection);

                // An empty exclusion filter keeps every VM. Otherwise Regex.IsMatch finds the
                // pattern anywhere in the name, so the filter test excludes both test01 and
                // mytest.
                foreach (var virtualMachine in vmwareHost.Machines.Where(m => string.IsNullOrEmpty(connection.Sync.ExcludeByNameFilter) || !Regex.IsMatch(m.Name, connection.Sync.ExcludeByNameFilter)))
                {
                    // The group filter is an ordinal, case-sensitive prefix test on the VM path:
                    // the filter Prod keeps Prod\Web and also Production.
                    if (!connection.Sync.GroupFilteringEnabled || virtualMachine.Path.StartsWith(connection.Sync.GroupFilter, StringComparison.Ordinal))
                    {
                        // CreateSession returns null for skipped or failed VMs, and those are left
                        // out.
                        Connection newConnection = CreateSession(virtualMachine, connection, template);

                        if (newConnection != null)
                        {
                            foundConnections.Add(newConnection);
                        }
                    }
                }


                // Physical group connections are added unless virtual groups are both requested by
                // the sync entry and allowed by the context.
                if (!(connection.Sync.CreateVirtualGroups && vmWareSynchronizerExecutionContext.AllowVirtualGroups))
                {
                    foundConnections.AddRange(CreatePhysicalGroupConnections(connection, foundConnections));
                }

                // The false flag marks a completed run, not a canceled one.
                return (foundConnections.ToArray(), false);
            }
            finally
            {
                vmWareSynchronizerExecutionContext.HideProgress();
            }
        }

        /// <summary>
        /// Updates matching connection fields with values from the created connection based on synchronization settings.
        /// </summary>
        /// <param name="syncConnection">The synchronization configuration connection.</param>
        /// <param name="matchingConnection">The existing connection that matches the created connection.</param>
        /// <param name="createdConnection">The newly created connection with updated values.</param>
        /// <param name="fieldsToSynchronize">The array of fields to synchronize.</param>
        /// <returns>True if any fields were updated; otherwise, false.</returns>
        public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            // Base fields are merged first; the checks below only ever set hasChanged to true,
            // never back to false.
            bool hasChanged = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

            if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
            {
                SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                hasChanged = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
            {
                // The last argument is passed as false here, while the host calls in CreateSession
                // leave it out.
                SetHost(syncConnection, matchingConnection, fieldsToSynchronize, createdConnection.Host, false);
                hasChanged = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.AlternateHosts, fieldsToSynchronize, createdConnection.AlternateHosts))
            {
                // The created connection's alternate hosts value is wrapped as the single element
                // of the collection passed in.
                SetAlternateHosts(matchingConnection, fieldsToSynchronize, [createdConnection.AlternateHosts]);
                hasChanged = true;
            }

            var groupField = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Group);
            // Group sync runs when the Group field is enabled, and also when a destination group
            // is set even though the Group field is disabled.
            if ((groupField != null && groupField.Enabled)
                || !string.IsNullOrEmpty(syncConnection.Sync.DestinationGroup))
            {
                //If one atleast of the hex match, then we don't update the group,
                //since it is assumed user has not change the group and it is sufficient
                if (matchingConnection.Group.Split(';').All(g => !g.Equals(createdConnection.Group, StringComparison.Ordinal)))
                {
                    // Example: an existing group A;B with a created group B never reaches here,
                    // while a created group C replaces the whole string A;B with C.
                    matchingConnection.Group = createdConnection.Group;
                    hasChanged = true;
                }
            }

            return hasChanged;
        }

        /// <summary>
        /// Validates that the required VMware host parameter is specified.
        /// </summary>
        /// <param name="connection">The connection configuration to validate.</param>
        /// <returns>True if the parameters are valid; otherwise, false.</returns>
        public override bool ValidatePreSyncParameters(Connection connection)
        {
            // Only the server host is required; a null or empty host blocks synchronization.
            if (string.IsNullOrEmpty(connection.Sync.Host))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the configured template IDs for VMware synchronization.
        /// </summary>
        /// <param name="connection">The synchronization configuration.</param>
        /// <returns>An enumerable containing the configured template ID.</returns>
        protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
        {
            // Yields exactly one value, which may be null or empty when no template is configured.
            yield return connection.Sync.TemplateID;
        }

        /// <summary>
        /// Computes the appropriate VMware console type based on the synchronization configuration.
        /// </summary>
        /// <param name="syncConnection">The synchronization configuration.</param>
        private void ComputeConsoleType(Connection syncConnection)
        {
            // Stored on the instance rather than passed along, so every CreateSession call in the
            // same run shares it.
            this.ComputedConsoleType = this.vmWareSynchronizerExecutionContext.GetVMWareConsoleType(syncConnection);
        }

        /// <summary>
        /// Creates a connection from a VMware virtual machine using the specified template and configuration.
        /// </summary>
        /// <param name="virtualMachine">The VMware virtual machine to create a connection for.</param>
        /// <param name="syncConnection">The synchronization configuration.</param>
        /// <param name="template">The template connection to base the new connection on.</param>
        /// <returns>A new connection configured for the VMware virtual machine.</returns>
        private Connection CreateSession(VMwareVirtualMachine virtualMachine, Connection syncConnection, Connection template)
        {
            try
            {
                // Without a template there is nothing to clone, so the VM is skipped.
                if (template == null)
                    return null;

                Connection result = template.Clone(false, true);

                // The field settings are recomputed for each VM from the sync entry.
                SyncField[] fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);

                var groupStructure = syncConnection.Sync.DestinationGroup;

                // When groups are created, the VM path is appended below the destination group:
                // the destination Sync and the path DC1\Linux give Sync\DC1\Linux.
                if  (GetCreateGroups(syncConnection, fieldsToSynchronize))
                {
                    if (string.IsNullOrEmpty(groupStructure))
                    {
                        groupStructure = virtualMachine.Path;
                    }
                    else
                    {
                        groupStructure = groupStructure + @"\" + virtualMachine.Path;
                    }
                }

                // When the template type is ConnectionType.Connections, the VM name is appended as
                // one more level, so the example above becomes Sync\DC1\Linux\web01 for a VM named
                // web01.
                if (result.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Connections)
                {
                    if (string.IsNullOrEmpty(groupStructure))
                    {
                        groupStructure = virtualMachine.Name;
                    }
                    else
                    {
                        groupStructure = groupStructure + @"\" + virtualMachine.Name;
                    }
                }

                // Leading and trailing backslashes are trimmed, so an empty destination or path
                // leaves no stray separator at either end.
                SetBasicSettings(syncConnection, result, virtualMachine.Name, virtualMachine.VMid, groupStructure.Trim('\\'));

                // A non-empty TemplateID decides both which switch case is taken and whether
                // credentials are copied from the sync entry.
                bool connectionIsTemplate = !string.IsNullOrEmpty(syncConnection.Sync.TemplateID);

                switch (syncConnection.Sync.VMWareConnectionType)
                {
                    // This guarded case must stay before the plain OpenConnect case, or templated
                    // OpenConnect would fall into the remote-control branch; here the template's
                    // connection type is kept and only the host is chosen.
                    case VMWareSyncConnectionType.OpenConnect when connectionIsTemplate:
                        {
                            string hostValue;
                            switch (syncConnection.Sync.HostSource)
                            {
                                case SyncHostSource.Name:
                                    hostValue = virtualMachine.Name;
                                    break;
                                case SyncHostSource.IPAddress:
                                    // IPAddress falls back to the VM name while PrimaryIpAddress
                                    // falls back to the server host, so a VM without an IP gets
                                    // different hosts under the two settings.
                                    hostValue = !string.IsNullOrWhiteSpace(virtualMachine.PrimaryIpAddress) ? virtualMachine.PrimaryIpAddress : virtualMachine.Name;
                                    break;
                                case SyncHostSource.DNS:
                                    hostValue = !string.IsNullOrEmpty(virtualMachine.DNS) ? virtualMachine.DNS : syncConnection.Sync.Host;
                                    break;
                                case SyncHostSource.PrimaryIpAddress:
                                    hostValue = !string.IsNullOrWhiteSpace(virtualMachine.PrimaryIpAddress) ? virtualMachine.PrimaryIpAddress : syncConnection.Sync.Host;
                                    break;
                                case SyncHostSource.SourceConnection:
                                    hostValue = template.Host;
                                    break;
                                default:
                                    hostValue = syncConnection.Sync.Host;
                                    break;
                            };
                            SetHost(syncConnection, result, fieldsToSynchronize, hostValue);
                        }
                        break;
                    case VMWareSyncConnectionType.OpenConnect:
                    case VMWareSyncConnectionType.OpenWithRDMRemoteControl:
                        {
                            // Without a template, OpenConnect is handled like
                            // OpenWithRDMRemoteControl and becomes a VMware remote-control entry.
                            result.ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType.VMWareRemoteControl;
                            if (!connectionIsTemplate)
                            {
                                //Credential are not cloned from template
                                Connection linkedCredentialEntryConnection = this.vmWareSynchronizerExecutionContext.FindConnection(syncConnection.ID);
                                // When the sync entry is found by its ID, its credential links and
                                // host credentials are copied onto the new entry; otherwise no
                                // credentials are set here.
                                if (linkedCredentialEntryConnection != null)
                                {
                                    result.CredentialRepositoryID = linkedCredentialEntryConnection.CredentialRepositoryID;
                                    result.CredentialConnectionID = linkedCredentialEntryConnection.CredentialConnectionID;
                                    result.CredentialDynamicDescription = linkedCredentialEntryConnection.CredentialDynamicDescription;
                                    result.CredentialConnectionGroup = linkedCredentialEntryConnection.CredentialConnectionGroup;
                                    result.CredentialDynamicValue = linkedCredentialEntryConnection.CredentialDynamicValue;
                                    result.CredentialPrivateVaultSearchString = linkedCredentialEntryConnection.CredentialPrivateVaultSearchString;
                                    result.VMRC.UserName = linkedCredentialEntryConnection.HostUserName;
                                    result.VMRC.Password = linkedCredentialEntryConnection.HostPassword;
                                }
                            }

                            string hostValue;
                            // Remote-control entries point at the VMware server by default rather
                            // than at the VM; only DNS and SourceConnection change that.
                            switch (syncConnection.Sync.HostSource)
                            {
                                case SyncHostSource.DNS:
                                    hostValue = !string.IsNullOrEmpty(virtualMachine.DNS) ? virtualMachine.DNS : syncConnection.Sync.Host;
                                    break;
                                case SyncHostSource.SourceConnection:
                                    hostValue = template.Host;
                                    break;
                                default:
                                    hostValue = syncConnection.Sync.Host;
                                    break;
                            };
                            SetVMRCHost(result, fieldsToSynchronize, hostValue);

                            // The VM name and id identify the target machine on the server; the id
                            // is also what AlreadyExistsInternal matches on.
                            result.VMRC.VMName = virtualMachine.Name;
                            result.VMRC.VMid = virtualMachine.VMid;
                            result.VMRC.VMWareConsole = this.ComputedConsoleType;

                            // The VM path-and-file value is cleared for every synchronized
                            // remote-control entry.
                            result.VMRC.VMPathAndFile = string.Empty;
                        }
                        break;
                    case VMWareSyncConnectionType.OpenInRDM:
                        {
                            // A GoogleAccount template type is kept; any other type becomes
                            // RDPConfigured.
                            if (result.ConnectionType != ConnectionType.GoogleAccount)
                            {
                                result.ConnectionType = ConnectionType.RDPConfigured;
                            }

                            // In IP mode, a VM with no primary IP returns null and the caller
                            // drops it. Otherwise the primary IP becomes the host and any
                            // alternate IPs become alternate hosts.
                            if (syncConnection.Sync.HostSource == SyncHostSource.PrimaryIpAddress || syncConnection.Sync.UseIPAddress)
                            {
                                if (string.IsNullOrWhiteSpace(virtualMachine.PrimaryIpAddress))
                                    return null; // skip that one

                                SetHost(syncConnection, result, fieldsToSynchronize, StringUtils.NullToEmpty(virtualMachine.PrimaryIpAddress));
                                if (!ArrayUtils.IsNullOrEmpty(virtualMachine.AlternateIpAddresses))
                                {
                                    SetAlternateHosts(result, fieldsToSynchronize, virtualMachine.AlternateIpAddresses);
                                }
                            }
                            else
                            {
                                //both hostsources could be used together
                                string hostValue;
                                // Outside IP mode, the host is the DNS name when present and the
                                // VM name otherwise, or the template's host for SourceConnection.
                                switch (syncConnection.Sync.HostSource)
                                {
                                    case SyncHostSource.DNS:
                                        hostValue = !string.IsNullOrEmpty(virtualMachine.DNS) ? virtualMachine.DNS : virtualMachine.Name;
                                        break;
                                    case SyncHostSource.SourceConnection:
                                        hostValue = template.Host;
                                        break;
                                    default:
                                        hostValue = virtualMachine.Name;
                                        break;
                                };
                                SetHost(syncConnection, result, fieldsToSynchronize, hostValue);
                            }

                        }
                        break;
                }

                // VMWareConnectionType values with no case above return the clone with only the
                // basic settings applied.
                return result;
            }
            catch (NotImplementedException)
            {
                // NotImplementedException is rethrown so it reaches the caller instead of being
                // swallowed like other errors.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged at debug level and the VM is skipped, so one bad
                // machine does not stop the rest of the run.
                vmWareSynchronizerExecutionContext.LogDebug(ex);
                return null;
            }
        }
    }
}
