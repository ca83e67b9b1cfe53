using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class AppleRemoteDesktopGeneralTabView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
