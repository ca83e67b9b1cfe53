using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OTPSettingsView")]
	partial class OTPSettingsView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
