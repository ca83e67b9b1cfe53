/*
 * Builds session entries for the virtual machines that a Hyper-V host reports, for the
 * synchronization framework in SynchronizerBase. CreateConnections asks the typed execution
 * context for the machines and builds one template from the sync entry. CreateSession clones that
 * template per machine and chooses host, Hyper-V instance ID and RDP mode from the configured host
 * type. Existing entries are recognized by their Hyper-V instance ID. UpdateFields copies a
 * changed name, host and credentials from a freshly built entry onto the existing one.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    public class HyperVSynchronizer : SynchronizerBase
    {
        /// <summary>
        /// Kept alongside the base context because only this typed interface exposes
        /// GetVirtualMachines.
        /// </summary>
        private readonly IHyperVSynchronizerExecutionContext hyperVSynchronizerExecutionContext;

        public HyperVSynchronizer(IHyperVSynchronizerExecutionContext hyperVSynchronizerExecutionContext) : base(hyperVSynchronizerExecutionContext, SyncConnectionType.HyperV)
        {
            this.hyperVSynchronizerExecutionContext = hyperVSynchronizerExecutionContext;
        }

        /// <summary>
        /// Name, host and both credentials are synchronized by default; a new array is built on
        /// each get.
        /// </summary>
        public override SyncField[] FieldsToSynchronize
        {
            get
            {
                return new[]
                {
                    new SyncField(SyncConnectionType.HyperV, SyncFieldName.Name, SyncMatchingField.Nothing, true, false, false),
                    new SyncField(SyncConnectionType.HyperV, SyncFieldName.Host, SyncMatchingField.Nothing, true, false, false),
                    new SyncField(SyncConnectionType.HyperV, SyncFieldName.Username, SyncMatchingField.Nothing, true, false, false),
                    new SyncField(SyncConnectionType.HyperV, SyncFieldName.Password, SyncMatchingField.Nothing, true, false, false)
                };
            }
        }

        public override bool SupportIDMatching => true;

        /// <summary>
        /// Two entries count as the same machine when their Hyper-V instance IDs are equal,
        /// ignoring case.
        /// </summary>
        public override bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
        {
            return string.Equals(checkAgainstConnection.RDP.HyperVInstanceID, connectionToCheck.RDP.HyperVInstanceID, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Progress is shown before the try and hidden in the finally block, so it closes on every
        /// exit, including an exception from GetVirtualMachines. A missing or empty machine list,
        /// or a failed template, returns an empty array with true. A completed build returns false,
        /// even when every machine was skipped.
        /// </summary>
        public override (Connection[], bool) CreateConnections(Connection syncConnection)
        {
            Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblRemoteMachines.ToInlineLower()), WaitProgressMode.Statusbar);

            try
            {
                var virtualMachines = hyperVSynchronizerExecutionContext.GetVirtualMachines(syncConnection);

                if (ArrayUtils.IsNullOrEmpty(virtualMachines))
                {
                    return (Array.Empty<Connection>(), true);
                }

                // Built once and passed to every CreateSession call, which clones it per machine.
                var template = CreateTemplate(syncConnection, true, ConnectionType.RDPConfigured);

                if (template == null)
                {
                    return (Array.Empty<Connection>(), true);
                }

                var sessions = new List<Connection>();

                foreach (var virtualMachine in virtualMachines)
                {
                    var session = CreateSession(virtualMachine, syncConnection, template);
                    if (session != null)
                    {
                        sessions.Add(session);
                    }
                }

                return (sessions.ToArray(), false);
            }
            finally
            {
                Context.HideProgress();
            }
        }

        public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            // Follows the same checks as creation, but SetHost gets false as its last argument
            // where CreateSession passes true. Each field is checked on its own, so all differing
            // fields are copied.
            var updated = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

            if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
            {
                SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
            {
                SetHost(syncConnection, matchingConnection, fieldsToSynchronize, createdConnection.Host, false);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Username, fieldsToSynchronize, createdConnection.HostUserName))
            {
                SetUsername(matchingConnection, fieldsToSynchronize, createdConnection.HostUserName);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Password, fieldsToSynchronize, createdConnection.HostPassword))
            {
                SetPassword(matchingConnection, fieldsToSynchronize, createdConnection.HostPassword);
                updated = true;
            }

            return updated;
        }

        public override bool ValidatePreSyncParameters(Connection connection)
        {
            // Sync.Host must be non-empty because the VMBus and fallback paths use it as the
            // connection host.
            return !string.IsNullOrEmpty(connection.Sync.Host);
        }

        protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
        {
            return new[] { connection.Sync.TemplateID };
        }

        /// <summary>
        /// Returns null for a missing or non-virtual machine, and CreateConnections leaves such
        /// machines out.
        /// </summary>
        private Connection CreateSession(IHyperVSynchronizerExecutionContext.IHyperVVirtualMachine virtualMachine, Connection syncConnection, Connection template)
        {
            if (virtualMachine == null)
            {
                return null;
            }

            if (!virtualMachine.IsVirtual)
            {
                return null;
            }

            var connectionFields = GetFieldsToSynchronize(syncConnection.Sync.Fields);
            // Clone(false, true) yields the per-machine copy; if it is null, the branch below
            // builds the entry from scratch instead.
            var connection = template?.Clone(false, true);

            var connectionHost = string.Empty;
            var connectionHyperVInstanceID = string.Empty;
            var connectionRDPType = RDPType.Normal;

            if (connection != null)
            {
                // Example for a machine named VM01 with Sync.Host 'hv01': Local gives host VM01
                // and no instance ID, and VMBus gives host hv01 with instance ID VM01. IpAddress
                // gives the resolved IP, or hv01 when none was resolved. Any other host type
                // leaves the host empty.
                switch (syncConnection.Sync.HyperVHostType)
                {
                    case HyperVHostType.Local:
                        connectionHost = virtualMachine.Name;
                        break;
                    case HyperVHostType.VMBus:
                        connectionHyperVInstanceID = virtualMachine.Name;
                        connectionHost = syncConnection.Sync.Host;
                        break;
                    case HyperVHostType.IpAddress:
                        if (!String.IsNullOrEmpty(virtualMachine.ResolvedIp))
                        {
                            connectionHost = virtualMachine.ResolvedIp;
                        }

                        else
                        {
                            // The instance ID is kept only for RDPConfigured templates; other
                            // template types get the Hyper-V host alone.
                            if (connection.ConnectionType == ConnectionType.RDPConfigured)
                            {
                                connectionHyperVInstanceID = virtualMachine.Name;
                            }
                            connectionHost = syncConnection.Sync.Host;
                        }
                        break;
                }
            }
            else
            {
                // Create a connection from scratch
                connection = Context.CreateConnectionInstance(ConnectionType.RDPConfigured);

                // Without a template, a resolved IP means a direct (Normal) RDP connection; otherwise
                // the entry goes through the Hyper-V host in enhanced mode.
                if (syncConnection.Sync.HyperVHostType == HyperVHostType.IpAddress && !string.IsNullOrEmpty(virtualMachine.ResolvedIp))
                {
                    connectionHost = virtualMachine.ResolvedIp;
                    connectionRDPType = RDPType.Normal;
                }
                else
                {
                    connectionHyperVInstanceID = virtualMachine.Name;
                    connectionHost = syncConnection.Sync.Host;
                    connectionRDPType = RDPType.HyperV;
                }
            }

            // CreateConnectionInstance can return null, and the machine is then skipped.
            if (connection == null) return null;

            SetHost(syncConnection, connection, connectionFields, connectionHost, true);
            connection.OpenEmbedded = true;
            connection.RDP.HyperVInstanceID = connectionHyperVInstanceID;
            // On the template path the RDP type stays Normal, replacing whatever the template
            // carried; only the from-scratch path sets HyperV.
            connection.RDP.RDPType = connectionRDPType;

            var groupPath = syncConnection.Sync.DestinationGroup;
            // ApacheGuac entries go into a subgroup named after the entry, so destination
            // 'Servers' with name 'Lab' gives 'Servers\Lab'. The name used is the clone's current
            // one, because SetBasicSettings runs afterwards.
            if (connection.ConnectionType == ConnectionType.ApacheGuac)
            {
                groupPath = groupPath + "\\" + connection.Name;
            }

            // The machine's ElementName becomes the display name and its Name serves as the
            // identifier.
            SetBasicSettings(syncConnection, connection, virtualMachine.ElementName, virtualMachine.Name, groupPath);

            // The sync entry's own credentials are used only when the entry has neither a direct
            // value nor a linked credential entry, so credentials from the template take
            // precedence.
            if (String.IsNullOrEmpty(connection.HostUserName) && String.IsNullOrEmpty(connection.CredentialConnectionID))
            {
                SetUsername(connection, connectionFields, syncConnection.Sync.UserName);
            }

            if (String.IsNullOrEmpty(connection.HostPassword) && String.IsNullOrEmpty(connection.CredentialConnectionID))
            {
                SetPassword(connection, connectionFields, syncConnection.Sync.Password);
            }

            return connection;
        }
    }
}
