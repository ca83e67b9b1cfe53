using System;
using System.Collections.Generic;
using System.Diagnostics;
using Core;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one kind of session entry (ConnectionType and sub type): what it supports, and
    /// how its host, credentials and port are read from and written to an entry. The defaults
    /// here use the entry's own Url, UserName and Domain; a kind that keeps them in its own
    /// settings overrides the accessors.
    /// </summary>
    public abstract class ConnectionTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<ConnectionType>
    {
        protected ConnectionTypeDescriptor(string name, ConnectionType connectionType, string svgName)
            : base(name, connectionType, svgName)
        {
        }

        protected ConnectionTypeDescriptor(string name, ConnectionType connectionType, Drawing.Image smallImage, Drawing.Image largeImage)
            : base(name, connectionType, smallImage, largeImage)
        {
        }

        public ConnectionType ConnectionType
        {
            get { return (ConnectionType)TypeValue; }
            protected set { TypeValue = value; }
        }

        /// <summary>
        /// A descriptor's type value as an entry kind; null maps to Undefined, any other value must unbox to
        /// ConnectionType.
        /// </summary>
        public static ConnectionType ToConnectionType(object connectionTypeValue)
        {
            return connectionTypeValue == null ? ConnectionType.Undefined : (ConnectionType)connectionTypeValue;
        }

        public ConnectionCategory ConnectionCategory { get; set; }

        public ConnectionUniversalCategory UniversalCategory { get; set; }

        public bool SupportAfterDisconnectEvent { get; set; }

        public bool SupportAllowBatchExecute { get; set; }

        public bool SupportAllowRunViaAgent { get; set; }

        public bool SupportAutomaticallyOpenTargetConnection { get; set; }

        public bool SupportBatchEdit { get; set; }

        public bool SupportBuiltIn { get; set; }

        public bool SupportCloseTargetConnectionAfterExecution { get; set; }

        public bool SupportConnectionOverrides { get; set; }

        public bool SupportConsole { get; set; }

        public bool SupportCopyCredentials { get; set; }

        public bool SupportCopyDomain { get; set; }

        public bool SupportCopyUsername { get; set; }

        public bool SupportCredentialRepository { get; set; }

        public bool SupportCredentials { get; set; }

        public bool SupportCustomOpen { get; set; }

        public bool SupportEmbedded { get; set; }

        public bool SupportExternal { get; set; }

        public bool SupportFullscreen { get; set; }

        public bool SupportHostRepository { get; set; }

        public bool SupportHostSessionTool { get; set; }

        public bool SupportKeepTabOpenedOnDisconnect { get; set; }

        public global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode SupportLogCloseEmbedded { get; set; }

        public global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode SupportLogCloseExternal { get; set; }

        public bool SupportLogoff { get; set; }

        public bool SupportMonitorSelection { get; set; }

        public bool SupportNavigateTo { get; set; }

        public bool SupportNetworkScan { get; set; }

        public bool SupportNoConsole { get; set; }

        public bool SupportNoCredentialLogon { get; set; }

        public bool SupportOpen { get; set; }

        public bool SupportPAMCredential { get; set; }

        public bool SupportPing { get; set; }

        public bool SupportPreConnect { get; set; }

        public bool SupportPrivateKey { get; set; }

        public bool SupportPromptForConfirmation { get; set; }

        public bool SupportPromptForHost { get; set; }

        public bool SupportReconnectEmbedded { get; set; }

        public bool SupportRunAs { get; set; }

        public bool SupportSessionRecording { get; set; }

        public virtual string DefaultOS => null;

        public virtual ConnectionSubTemplateDescriptor[] SubTemplateDescriptors => [];

        /// <summary>Applies the sub-template of this type whose ID is given; an unknown ID changes nothing.</summary>
        public void ApplySubTemplate(Connection connection, string subTemplateId)
        {
            foreach (var subTemplate in SubTemplateDescriptors)
            {
                if (string.Equals(subTemplate.SubTemplateID, subTemplateId, StringComparison.OrdinalIgnoreCase))
                {
                    subTemplate.Apply(connection);
                    return;
                }
            }
        }

        public override string NameID => NameIDManager.GetNameID(ConnectionType, SubType);

        public override string TypeID => ConnectionTypeManager.GetTypeID(ConnectionType, SubType);

        public override bool IsOfType(object connectionType, string connectionSubType)
        {
            return connectionType is ConnectionType type && IsOfType(type, connectionSubType);
        }

        public virtual bool IsOfType(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionType == connectionType && SubType.Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
        }

        public virtual string GetHost(Connection connection) => connection?.Url;

        /// <summary>
        /// The entry's details as its detail list shows them: a row (label, value) for the host, user
        /// name and domain, read through this kind's accessors.
        /// </summary>
        public virtual DataTable GetProperties(Connection connection)
        {
            var table = new DataTable();
            table.Columns.Add("Description");
            table.Columns.Add("Value");
            table.Rows.Add(Daldevel.RemoteDesktopManager.Properties.UIResources.lblHost, GetHost(connection) ?? string.Empty);
            table.Rows.Add(Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserName, GetHostUserName(connection) ?? string.Empty);
            table.Rows.Add(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDomain, GetHostDomain(connection) ?? string.Empty);
            return table;
        }

        /// <summary>
        /// The entry that opens the hypervisor host a virtual machine entry runs on; null for the
        /// kinds that have none.
        /// </summary>
        public virtual Connection GetParentHypervisorHost(Connection connection) => null;

        public virtual void SetHost(Connection connection, string host) => connection.Url = host;

        public virtual string GetHostFull(Connection connection) => GetHostWithPort(connection);

        public virtual void SetHostFull(Connection connection, string host) => SetHostWithPort(connection, host);

        public virtual string GetHostWithPort(Connection connection) => GetHost(connection);

        public virtual void SetHostWithPort(Connection connection, string host) => SetHost(connection, host);

        /// <summary>
        /// The port written in the host ("server:3389"), else the kind's default port.
        /// </summary>
        public virtual int GetHostPort(Connection connection) => BusinessHelper.ExtractPort(GetHost(connection), GetDefaultPort(connection));

        /// <summary>
        /// Kinds without a port field of their own keep the port in the host.
        /// </summary>
        public virtual void SetHostPort(Connection connection, int port) => SetHost(connection, BusinessHelper.BuildHost(BusinessHelper.TrimPort(GetHost(connection)), port));

        public virtual int GetDefaultPort(Connection connection) => 0;

        public virtual string GetHostUrl(Connection connection) => GetHost(connection);

        public virtual string GetHostUrlMain(Connection connection) => GetHostUrl(connection);

        public virtual string GetUrl(Connection connection) => GetHostUrl(connection);

        public virtual string GetParameter(Connection connection) => GetHost(connection);

        public virtual string GetHostUserName(Connection connection) => connection?.UserName;

        public virtual void SetHostUserName(Connection connection, string userName) => connection.UserName = userName;

        public virtual string GetHostDomain(Connection connection) => connection?.Domain;

        public virtual void SetHostDomain(Connection connection, string domain) => connection.Domain = domain;

        /// <summary>
        /// The entry itself holds no password: kinds that keep one override this.
        /// </summary>
        public virtual string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default) => string.Empty;

        /// <summary>
        /// Whether the password was stored: false for kinds that keep none.
        /// </summary>
        public virtual bool SetHostPassword(Connection connection, string password) => false;

        public virtual DataPrivateKey GetPrivateKey(Connection connection) => null;

        public virtual void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
        }

        public virtual void PreparePrivateKey(Connection connection)
        {
        }

        public virtual DataConnectionString GetConnectionString(Connection connection) => null;

        public virtual void SetConnectionString(Connection connection, DataConnectionString connectionString)
        {
        }

        public virtual void SetConnectionSubType(Connection connection, string connectionSubType) => connection.ConnectionSubType = connectionSubType;

        public virtual Connection TransformBeforeConnect(Connection connection) => connection;

        public virtual bool PrepareCustomOpen(Connection connection) => false;

        public virtual bool SupportEmbeddedInSubMode(int subMode) => SupportEmbedded;

        public virtual bool SupportExternalInSubMode(int subMode) => SupportExternal;

        public virtual bool SupportLinkableVPNProxyTunnel(Connection connection) => false;

        public virtual bool SupportLinkableVPNDaldevelGatewayTunnel(Connection connection) => false;

        public virtual OpenedConnection[] GetOpenedConnections(Process[] processesCached = null) => [];

        protected OpenedConnection[] GetOpenedConnectionsFromProcess(string processName, Process[] processesCached, Func<ConnectionType, string, Drawing.Image> smallImage, Func<ConnectionType, string, Drawing.Image> largeImage)
            => GetOpenedConnectionsFromProcess(new[] { processName }, processesCached, smallImage, largeImage);

        /// <summary>
        /// The running external clients of this kind, found by process name; they belong to no entry. Their icon is
        /// the kind's default one, which OpenedConnection.Image reads from the image service.
        /// </summary>
        protected OpenedConnection[] GetOpenedConnectionsFromProcess(string[] processNames, Process[] processesCached, Func<ConnectionType, string, Drawing.Image> smallImage, Func<ConnectionType, string, Drawing.Image> largeImage)
        {
            var result = new List<OpenedConnection>();
            foreach (var process in processesCached ?? Process.GetProcesses())
            {
                if (Array.FindIndex(processNames, n => string.Equals(n, process.ProcessName, StringComparison.OrdinalIgnoreCase)) < 0) continue;
                DateTime start;
                try { start = process.StartTime; } catch (Exception) { continue; }
                result.Add(new OpenedConnectionProcess(Guid.Empty, ConnectionType, SubType, process.MainWindowTitle, OpenedMode.External, start, process));
            }
            return result.ToArray();
        }

        public virtual string ExportToXml(Connection connection, bool allowPassword) => null;

        /// <summary>
        /// The kind's own nodes, appended after the common ones of an XML export; none by default.
        /// </summary>
        protected virtual void ExportToXmlCustom(Connection connection, System.Text.StringBuilder builder)
        {
        }

        public virtual string[] GetCsvColumns(Connection connection)
        {
            var columns = new List<string>();
            GetCsvColumnsCustom(connection, columns);
            return columns.ToArray();
        }

        public virtual string[] GetCsvValues(Connection connection, bool allowPassword)
        {
            var values = new List<string>();
            GetCsvValuesCustom(connection, values);
            return values.ToArray();
        }

        protected virtual void GetCsvColumnsCustom(Connection connection, List<string> columns)
        {
        }

        protected virtual void GetCsvValuesCustom(Connection connection, List<string> values)
        {
        }

        protected virtual BaseConnector CreateConnector(IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            return connectorFactory.ConnectorForConnectionTypeDescriptor(this, IsEmbeddedMode(connection, openConnectionMode));
        }
    }
}
