using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class SelectAuthAnvilPasswordServerEntryViewController
	{
		[Outlet]
		AppKit.NSOutlineView ovEntryTree { get; set; }

		[Outlet]
		AppKit.NSTreeController tcEntryTree { get; set; }

		private void ReleaseDesignerOutlets ()
		{
			if (ovEntryTree != null) {
				ovEntryTree.Dispose ();
				ovEntryTree = null;
			}

			if (tcEntryTree != null) {
				tcEntryTree.Dispose ();
				tcEntryTree = null;
			}
		}
	}
}
