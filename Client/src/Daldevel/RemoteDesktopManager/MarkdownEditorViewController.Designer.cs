namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("MarkdownEditorViewController")]
	partial class MarkdownEditorViewController
	{
		[global::Foundation.Action ("butBoldClick:")]
		partial void butBoldClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butBulletedListClick:")]
		partial void butBulletedListClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butCodeClick:")]
		partial void butCodeClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butHeaderClick:")]
		partial void butHeaderClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butHorizontalLineClick:")]
		partial void butHorizontalLineClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butItalicClick:")]
		partial void butItalicClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butLinkClick:")]
		partial void butLinkClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butMaximizeClick:")]
		partial void butMaximizeClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butNumberedListClick:")]
		partial void butNumberedListClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butQuoteClick:")]
		partial void butQuoteClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butSplitClick:")]
		partial void butSplitClick (global::Foundation.NSObject sender);

		[global::Foundation.Action ("butUnderlineClick:")]
		partial void butUnderlineClick (global::Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (splitview != null) {
				splitview.Dispose ();
				splitview = null;
			}

			if (txtEditor != null) {
				txtEditor.Dispose ();
				txtEditor = null;
			}

			if (butMaximize != null) {
				butMaximize.Dispose ();
				butMaximize = null;
			}

			if (wbPreview != null) {
				wbPreview.Dispose ();
				wbPreview = null;
			}

			if (wbSideBySide != null) {
				wbSideBySide.Dispose ();
				wbSideBySide = null;
			}
		}
	}
}
