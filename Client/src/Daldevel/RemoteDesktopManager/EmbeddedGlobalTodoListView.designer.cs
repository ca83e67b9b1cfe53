using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedGlobalTodoListView
	{
		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
