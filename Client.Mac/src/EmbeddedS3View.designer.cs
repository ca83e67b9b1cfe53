using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedS3View
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
