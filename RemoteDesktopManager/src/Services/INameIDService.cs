/*
 * Maps a type enum and a subtype string to a name ID string. There is one overload per type enum:
 * credential resolver, document, group, data entry, connection and sync. A new type enum needs its
 * own overload here.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface INameIDService : IService
	{
		string GetNameID(CredentialResolverConnectionType connectionType, string connectionSubType);

		string GetNameID(DocumentConnectionType connectionType, string connectionSubType);

		string GetNameID(GroupConnectionType connectionType, string connectionSubType);

		string GetNameID(DataEntryConnectionType connectionType, string connectionSubType);

		string GetNameID(ConnectionType connectionType, string connectionSubType);

		string GetNameID(SyncConnectionType connectionType, string connectionSubType);
	}
}
