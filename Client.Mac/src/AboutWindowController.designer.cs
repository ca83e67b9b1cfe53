using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using WebKit;
using Client;
namespace Daldevel.RemoteDesktopManager
{
	[Register ("AboutWindowController")]
	partial class AboutWindowController
	{
		[Outlet]
		AppKit.NSArrayController acOpenSources { get; set; }
		[Outlet]
		AppKit.NSSegmentedControl tabControls { get; set; }
		[Outlet]
		AppKit.NSWindow textViewerWindow { get; set; }
		[Outlet]
		AppKit.NSTextView tvLicense { get; set; }
		[Outlet]
		AppKit.NSScrollView tvLicenseScrollView { get; set; }
		[Outlet]
		AppKit.NSTableView tvOpenSources { get; set; }
		[Outlet]
		WebKit.WebView wvLicense { get; set; }
		private void ReleaseDesignerOutlets ()
		{
			if (acOpenSources != null) {
				acOpenSources.Dispose ();
				acOpenSources = null;
			}

			if (tabControls != null) {
				tabControls.Dispose ();
				tabControls = null;
			}

			if (textViewerWindow != null) {
				textViewerWindow.Dispose ();
				textViewerWindow = null;
			}

			if (tvLicense != null) {
				tvLicense.Dispose ();
				tvLicense = null;
			}

			if (tvOpenSources != null) {
				tvOpenSources.Dispose ();
				tvOpenSources = null;
			}

			if (wvLicense != null) {
				wvLicense.Dispose ();
				wvLicense = null;
			}

			if (tvLicenseScrollView != null) {
				tvLicenseScrollView.Dispose ();
				tvLicenseScrollView = null;
			}
		}
	}
}
