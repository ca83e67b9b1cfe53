using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Scaffolds
{
	public partial class ConnectionModel
	{
		/// <summary>
		/// The entry status's small image, or null for the default status (no status icon).
		/// </summary>
		[Export("imageStatus")]
		public NSImage ImageStatus => ConnectionStatusManager.GetConnectionStatusSmallImage(Connection, true).ToNSImage();

		/// <summary>
		/// The entry status's name, empty for the default status.
		/// </summary>
		[Export("statusTitle")]
		public string StatusTitle => ConnectionStatusManager.GetConnectionStatusText(Connection?.Status);
	}
}
