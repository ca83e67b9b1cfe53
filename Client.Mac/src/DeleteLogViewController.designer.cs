namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;

	[Register ("DeleteLogViewController")]
	partial class DeleteLogViewController
	{
		[Outlet]
		AppKit.NSPopUpButton cbDate { get; set; }

		[Outlet]
		AppKit.NSButton chkDate { get; set; }

		[Outlet]
		AppKit.NSButton chkDebug { get; set; }

		[Outlet]
		AppKit.NSButton chkError { get; set; }

		[Outlet]
		AppKit.NSButton chkErrorSilent { get; set; }

		[Outlet]
		AppKit.NSButton chkInfo { get; set; }

		[Outlet]
		AppKit.NSDatePicker dpMax { get; set; }

		[Outlet]
		AppKit.NSDatePicker dpMin { get; set; }

		[Outlet]
		Client.HeaderView hvHeader { get; set; }

		[Outlet]
		AppKit.NSButton rbCustom { get; set; }

		[Outlet]
		AppKit.NSButton rbDeleteAll { get; set; }

		[Outlet]
		AppKit.NSButton rbDeleteSelection { get; set; }

		[Outlet]
		AppKit.NSTextField txtTo { get; set; }

		[Action ("rbChanged:")]
		partial void rbChanged (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (rbDeleteAll != null) {
				rbDeleteAll.Dispose ();
				rbDeleteAll = null;
			}

			if (rbDeleteSelection != null) {
				rbDeleteSelection.Dispose ();
				rbDeleteSelection = null;
			}

			if (rbCustom != null) {
				rbCustom.Dispose ();
				rbCustom = null;
			}

			if (chkDebug != null) {
				chkDebug.Dispose ();
				chkDebug = null;
			}

			if (chkError != null) {
				chkError.Dispose ();
				chkError = null;
			}

			if (chkErrorSilent != null) {
				chkErrorSilent.Dispose ();
				chkErrorSilent = null;
			}

			if (chkInfo != null) {
				chkInfo.Dispose ();
				chkInfo = null;
			}

			if (chkDate != null) {
				chkDate.Dispose ();
				chkDate = null;
			}

			if (cbDate != null) {
				cbDate.Dispose ();
				cbDate = null;
			}

			if (dpMin != null) {
				dpMin.Dispose ();
				dpMin = null;
			}

			if (dpMax != null) {
				dpMax.Dispose ();
				dpMax = null;
			}

			if (txtTo != null) {
				txtTo.Dispose ();
				txtTo = null;
			}
		}
	}
}
