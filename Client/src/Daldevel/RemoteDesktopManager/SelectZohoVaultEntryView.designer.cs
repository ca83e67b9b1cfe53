using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectZohoVaultEntryView")]
	partial class SelectZohoVaultEntryView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
