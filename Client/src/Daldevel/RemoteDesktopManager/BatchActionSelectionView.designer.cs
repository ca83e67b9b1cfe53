using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class BatchActionSelectionView
	{
		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
