using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class S3ConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
