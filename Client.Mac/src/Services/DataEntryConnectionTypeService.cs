using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The data entry kinds Kernel hands out (every DataEntryConnectionTypeDescriptor of the core and of this
    /// program), new data entries, and the entries' use logs: each touch is a line of the entry's activity log
    /// (LogManager.LogConnectionViewed), a copied value logged as the copied datum with its label, as the managers'
    /// TouchCopySerial does. It calls DataEntryConnectionTypeManager nowhere (that manager hands on to it).
    /// </summary>
    public class DataEntryConnectionTypeService : IDataEntryConnectionTypeService
    {
        private DataEntryConnectionTypeDescriptor[] descriptors;

        public string ServiceName => "DataEntryConnectionTypeService";

        public DataEntryConnectionTypeDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<DataEntryConnectionTypeDescriptor>();

        IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors => Descriptors;

        /// <summary>
        /// The tree holds no built-in web login template, so none is offered.
        /// </summary>
        public DataEntryTemplate[] Templates => [];

        public DataEntryConnectionTypeDescriptor Find(DataEntryConnectionType connectionType, string connectionSubType)
            => Descriptors.FirstOrDefault(d => d.IsOfType(connectionType, connectionSubType));

        /// <summary>
        /// A new data entry of that kind, with the default settings of a new entry.
        /// </summary>
        public Connection CreateConnection(DataEntryConnectionType connectionType)
        {
            var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry, true);
            connection.DataEntry.ConnectionTypeInfos = [new DataEntryConnectionTypeInfo(connectionType, string.Empty)];
            return connection;
        }

        /// <summary>
        /// This version keeps no display mode of its own for data entries: the entry's mode is theirs.
        /// </summary>
        public ConnectionDisplayMode GetDataEntryDisplayMode(ConnectionDisplayMode displayMode) => displayMode;

        /// <summary>
        /// The clipboard actions of the entry's kinds that are enabled for it.
        /// </summary>
        public ConnectionCustomAction[] GetEnabledClipboardCustomAction(Connection connection)
        {
            if (connection?.ConnectionType != ConnectionType.DataEntry)
            {
                return [];
            }

            return connection.DataEntry.ConnectionTypeInfos
                .Select(info => Find(info.DataEntryConnectionType, info.SubConnectionType))
                .Where(d => d != null)
                .SelectMany(d => d.ClipboardCustomActions)
                .Where(a => a.IsEnabled(connection))
                .ToArray();
        }

        /// <summary>
        /// The kind's name followed by its subtype, as the other registries build theirs.
        /// </summary>
        public string GetTypeID(DataEntryConnectionType connectionType, string connectionSubType)
            => string.IsNullOrEmpty(connectionSubType) ? connectionType.ToString() : connectionType + connectionSubType;

        /// <summary>
        /// The entry's host (ConnectionBusinessHelper.GetDataEntryHost), else its address; with resolve, its variables
        /// replaced.
        /// </summary>
        public string GetHost(Connection connection, bool resolve = false)
        {
            var host = ConnectionBusinessHelper.GetDataEntryHost(connection);
            if (string.IsNullOrEmpty(host) && connection?.ConnectionType == ConnectionType.DataEntry)
            {
                host = connection.DataEntry.Url;
            }

            return resolve && connection != null ? VariableManager.ReplaceVariables(host, connection) : host;
        }

        /// <summary>
        /// The entry's login sent to the browser extension.
        /// </summary>
        public void SuppliedLoginCredentials(Connection connection, OpenSessionComment comment)
            => LogManager.LogConnectionViewed(connection, BusinessResources.LogMessage_CredentialsSentToPlugin, comment, ConnectionLogMessage.CredentialsSentToPlugin);

        public void TouchCopyConnectionString(Connection connection, OpenSessionComment prompt, ConnectionEngine engine)
            => LogManager.LogConnectionViewed(connection, UIResources.lblConnectionString, prompt, ConnectionLogMessage.ConnectionStringViewed, null, engine);

        public void TouchCopyCustomData(Connection connection, string customDataLabel, OpenSessionComment prompt = null, ConnectionLogMessage logMessage = ConnectionLogMessage.CopyCustomData)
            => LogManager.LogConnectionViewed(connection, customDataLabel, prompt, logMessage);

        public void TouchCopyDomain(Connection connection, OpenSessionComment prompt, string description)
            => TouchCopyCustomData(connection, string.IsNullOrEmpty(description) ? UIResources.lblDomain : description, prompt);

        public void TouchCopyPassword(Connection connection, OpenSessionComment prompt, string description)
            => TouchCopyCustomData(connection, string.IsNullOrEmpty(description) ? UIResources.lblPassword : description, prompt);

        public void TouchCopyUserName(Connection connection, OpenSessionComment prompt, string description, ConnectionEngine engine)
            => LogManager.LogConnectionViewed(connection, string.IsNullOrEmpty(description) ? UIResources.lblUserName : description, prompt, ConnectionLogMessage.CopyCustomData, null, engine);

        /// <summary>
        /// The credential entry read to open another entry: a view of the credential, naming that entry.
        /// </summary>
        public void TouchCredentialUsed(Connection credential, Connection connection, CredentialRepositoryDestination destination)
            => LogManager.LogConnectionViewed(credential, connection?.GetNameExpanded() ?? string.Empty, null, ConnectionLogMessage.ConnectionViewed);

        public void TouchExecuteTypingMacro(Connection connection, OpenSessionComment prompt)
            => LogManager.LogConnectionViewed(connection, ConnectionLogMessage.TypingMacroExecuted.GetEnumText(), prompt, ConnectionLogMessage.TypingMacroExecuted);

        /// <summary>
        /// The login the browser extension handed over for the entry, as SuppliedLoginCredentials logs the one sent.
        /// </summary>
        public void TouchLoginCredentials(Connection connection, OpenSessionComment prompt)
            => LogManager.LogConnectionViewed(connection, BusinessResources.LogMessage_CredentialsSentToPlugin, prompt, ConnectionLogMessage.CredentialsSentToPlugin);

        public void TouchViewPassword(Connection connection, OpenSessionComment prompt, string description = "")
            => LogManager.LogConnectionViewed(connection, string.IsNullOrEmpty(description) ? BusinessResources.ConnectionLogMessage_PasswordViewed : description, prompt, ConnectionLogMessage.PasswordViewed);
    }
}
