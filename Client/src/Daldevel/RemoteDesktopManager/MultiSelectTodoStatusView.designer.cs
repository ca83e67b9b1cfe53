using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class MultiSelectTodoStatusView
	{
		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
