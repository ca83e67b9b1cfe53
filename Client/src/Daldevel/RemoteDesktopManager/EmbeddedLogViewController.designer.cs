using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedLogView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class EmbeddedLogViewController
	{
		[Outlet]
		NSTextView tvLog { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (tvLog != null) {
				tvLog.Dispose ();
				tvLog = null;
			}
		}
	}
}
