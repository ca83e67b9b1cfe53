using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class ConnectionModel
	{
		/// <summary>
		/// True when the entry's permissions are its own (the role override is Custom) rather than
		/// inherited; the permission list offers batch editing only then.
		/// </summary>
		public bool IsCustomSecurityRoleOverride => _connection?.Security?.RoleOverride == SecurityRoleOverride.Custom;
	}
}
