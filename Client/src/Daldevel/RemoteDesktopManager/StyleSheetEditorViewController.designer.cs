namespace Daldevel.RemoteDesktopManager
{
	using Foundation;

	[Register ("StyleSheetEditorViewController")]
	partial class StyleSheetEditorViewController
	{
		[Outlet]
		AppKit.NSTextView txtEditor { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (txtEditor != null) {
				txtEditor.Dispose ();
				txtEditor = null;
			}
		}
	}
}
