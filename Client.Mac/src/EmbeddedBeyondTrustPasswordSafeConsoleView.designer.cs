using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedBeyondTrustPasswordSafeConsoleView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
