using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedAzureBlobStorageView")]
	partial class EmbeddedAzureBlobStorageView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
