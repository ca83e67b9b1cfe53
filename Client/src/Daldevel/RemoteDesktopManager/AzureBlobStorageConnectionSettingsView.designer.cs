using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AzureBlobStorageConnectionSettingsView")]
	partial class AzureBlobStorageConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
