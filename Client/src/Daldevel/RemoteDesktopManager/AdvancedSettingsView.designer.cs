using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class AdvancedSettingsView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
