using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// Whether the entry's host comes from elsewhere than its own host field.
	/// </summary>
	public partial class ConnectionModel
	{
		/// <summary>
		/// True when the host is taken from a linked host entry or by inheritance (any host source but the typed
		/// value), as HostTypeManager reads it; the editors then leave the host field empty and uneditable.
		/// </summary>
		[Export("UseHostRepository")]
		public bool UseHostRepository => Connection != null && Connection.HostSourceMode != HostSourceMode.Value;
	}
}
