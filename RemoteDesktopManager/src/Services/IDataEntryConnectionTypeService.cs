/*
 * Declares the data entry type service, keyed by DataEntryConnectionType and subtype, alongside
 * the generic and non-generic IBaseConnectionTypeService and IService contracts. Besides
 * templates, creating entries, resolving hosts and listing clipboard custom actions, it exposes a
 * family of Touch methods, one per action taken on an entry, such as copying a field, viewing a
 * password, supplying login credentials or running a typing macro.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDataEntryConnectionTypeService : IService, IBaseConnectionTypeService<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>, IBaseConnectionTypeService
    {
        /// <summary>
        /// The built-in web login templates that new data entries can start from.
        /// </summary>
        DataEntryTemplate[] Templates { get; }

        Connection CreateConnection(DataEntryConnectionType connectionType);
        ConnectionDisplayMode GetDataEntryDisplayMode(ConnectionDisplayMode displayMode);
        ConnectionCustomAction[] GetEnabledClipboardCustomAction(Connection connection);
        string GetTypeID(DataEntryConnectionType connectionType, string connectionSubType);
        string GetHost(Connection connection, bool resolve = false);
        void SuppliedLoginCredentials(Connection connection, OpenSessionComment comment);
        void TouchCopyConnectionString(Connection connection, OpenSessionComment prompt, ConnectionEngine engine);
        /// <summary>
        /// prompt defaults to null and logMessage to ConnectionLogMessage.CopyCustomData, so a
        /// caller can pass a different ConnectionLogMessage for the same copy call.
        /// </summary>
        void TouchCopyCustomData(Connection connection, string customDataLabel, OpenSessionComment prompt = null, ConnectionLogMessage logMessage = ConnectionLogMessage.CopyCustomData);
        void TouchCopyDomain(Connection connection, OpenSessionComment prompt, string description);
        void TouchCopyPassword(Connection connection, OpenSessionComment prompt, string description);
        void TouchCopyUserName(Connection connection, OpenSessionComment prompt, string description, ConnectionEngine engine);
        /// <summary>
        /// The only Touch method without an OpenSessionComment; it pairs the credential entry with
        /// the connection that used it and a destination.
        /// </summary>
        void TouchCredentialUsed(Connection credential, Connection connection, CredentialRepositoryDestination destination);
        void TouchExecuteTypingMacro(Connection connection, OpenSessionComment prompt);
        void TouchLoginCredentials(Connection connection, OpenSessionComment prompt);
        void TouchViewPassword(Connection connection, OpenSessionComment prompt, string description = "");
    }
}
