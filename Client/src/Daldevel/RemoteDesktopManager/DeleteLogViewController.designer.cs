using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DeleteLogViewController")]
	partial class DeleteLogViewController
	{
		[Action ("rbChanged:")]
		partial void rbChanged (NSObject sender);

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
