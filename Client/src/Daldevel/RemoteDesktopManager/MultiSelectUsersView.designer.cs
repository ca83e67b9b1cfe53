using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class MultiSelectUsersView
	{
		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
