using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedPortForwardViewController
	{
		[Outlet]
		AppKit.NSArrayController acPortForwards { get; set; }


		[Outlet]
		AppKit.NSBox gbTerminal { get; set; }

		[Outlet]
		AppKit.NSScrollView svPortsContainer { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (this.acPortForwards != null) {
				this.acPortForwards.Dispose ();
				this.acPortForwards = null;
			}

			if (this.gbTerminal != null) {
				this.gbTerminal.Dispose ();
				this.gbTerminal = null;
			}

			if (this.svPortsContainer != null) {
				this.svPortsContainer.Dispose ();
				this.svPortsContainer = null;
			}
		}
	}
}
