using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedGoogleDriveViewController
	{
		[Outlet]
		Client.FileExplorerView feLocalFileExplorer { get; set; }

		[Outlet]
		Client.Controls.RDMOutlineView ovRemote { get; set; }

		[Outlet]
		NSMenu ovRemoteMenu { get; set; }

		[Outlet]
		NSView pnlLogs { get; set; }

		[Outlet]
		NSSplitView svBottom { get; set; }

		[Outlet]
		NSSplitView svMain { get; set; }

		[Outlet]
		NSTreeController tcRemote { get; set; }

		[Outlet]
		Client.TransferView trTransfers { get; set; }

		[Outlet]
		NSTextView txtLogs { get; set; }
	}
}
