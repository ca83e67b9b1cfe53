using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PrivateKeyCredentialSettingsView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
