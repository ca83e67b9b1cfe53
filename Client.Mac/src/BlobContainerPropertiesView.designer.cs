using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class BlobContainerPropertiesView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
