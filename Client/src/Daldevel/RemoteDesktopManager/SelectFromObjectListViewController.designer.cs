// WARNING


using System.CodeDom.Compiler;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectFromObjectListViewController")]
	partial class SelectFromObjectListViewController
	{
		[Outlet]
		AppKit.NSArrayController acValues { get; set; }

		[Outlet]
		HeaderView hvHeaderView { get; set; }
		
		[Outlet]
		AppKit.NSTableView tcValues { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acValues != null) {
				acValues.Dispose ();
				acValues = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (tcValues != null) {
				tcValues.Dispose ();
				tcValues = null;
			}
		}
	}
}
