using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class BlobContainerPropertiesViewController
	{
		[Outlet]
		HeaderView hvHeader { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}
		}
	}
}
