using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("BeyondTrustPasswordSafeConnectionSettingsView")]
	partial class BeyondTrustPasswordSafeConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
