using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NavigationOpenedSessionsView")]
	partial class NavigationOpenedSessionsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
