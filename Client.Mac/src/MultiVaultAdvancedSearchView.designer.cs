using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class MultiVaultAdvancedSearchView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
