using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.RegisterAttribute("PasswordGeneratorViewController")]
    partial class PasswordGeneratorViewController
    {
		[Outlet]
		global::AppKit.NSArrayController acPassword { get; set; }

		[Outlet]
		global::AppKit.NSButton chkBrackets { get; set; }

		[Outlet]
		global::AppKit.NSButton chkDigits { get; set; }

		[Outlet]
		global::AppKit.NSButton chkLowerCase { get; set; }

		[Outlet]
		global::AppKit.NSButton chkMinus { get; set; }

		[Outlet]
		global::AppKit.NSButton chkSpace { get; set; }

		[Outlet]
		global::AppKit.NSButton chkSpecialChar { get; set; }

		[Outlet]
		global::AppKit.NSButton chkUnderline { get; set; }

		[Outlet]
		global::AppKit.NSButton chkUpperCase { get; set; }

		[Outlet]
		global::Client.HeaderView headerView { get; set; }

		[Outlet]
		global::Client.Controls.PasswordQualityView txtPasswordQuality { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (acPassword != null) {
				acPassword.Dispose ();
				acPassword = null;
			}

			if (chkBrackets != null) {
				chkBrackets.Dispose ();
				chkBrackets = null;
			}

			if (chkDigits != null) {
				chkDigits.Dispose ();
				chkDigits = null;
			}

			if (chkLowerCase != null) {
				chkLowerCase.Dispose ();
				chkLowerCase = null;
			}

			if (chkMinus != null) {
				chkMinus.Dispose ();
				chkMinus = null;
			}

			if (chkSpace != null) {
				chkSpace.Dispose ();
				chkSpace = null;
			}

			if (chkSpecialChar != null) {
				chkSpecialChar.Dispose ();
				chkSpecialChar = null;
			}

			if (chkUnderline != null) {
				chkUnderline.Dispose ();
				chkUnderline = null;
			}

			if (chkUpperCase != null) {
				chkUpperCase.Dispose ();
				chkUpperCase = null;
			}

			if (txtPasswordQuality != null) {
				txtPasswordQuality.Dispose ();
				txtPasswordQuality = null;
			}
		}
    }
}
