using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The name-id service Kernel hands out: the ids of entry kinds, made by NameIDManager.
    /// </summary>
    public class NameIDService : INameIDService
    {
        public string ServiceName => "NameIDService";

        public string GetNameID(CredentialResolverConnectionType connectionType, string connectionSubType) => NameIDManager.GetNameID(connectionType, connectionSubType);

        public string GetNameID(DocumentConnectionType connectionType, string connectionSubType) => NameIDManager.GetNameID(connectionType, connectionSubType);

        public string GetNameID(GroupConnectionType connectionType, string connectionSubType) => NameIDManager.GetNameID(connectionType, connectionSubType);

        public string GetNameID(DataEntryConnectionType connectionType, string connectionSubType) => NameIDManager.GetNameID(connectionType, connectionSubType);

        public string GetNameID(ConnectionType connectionType, string connectionSubType) => NameIDManager.GetNameID(connectionType, connectionSubType);

        public string GetNameID(SyncConnectionType connectionType, string connectionSubType) => NameIDManager.GetNameID(connectionType, connectionSubType);
    }
}
