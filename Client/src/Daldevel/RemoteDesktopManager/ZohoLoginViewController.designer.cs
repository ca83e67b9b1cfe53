using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ZohoLoginViewController")]
	partial class ZohoLoginViewController
	{
		[Outlet]
		Client.HeaderView hvHeader { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}
		}
	}
}
