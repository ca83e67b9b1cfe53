using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class S3ConnectionSettingsViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvSecretAccessKey { get; set; }

		[Outlet]
		AppKit.NSButton rbShowAllBuckets { get; set; }

		[Outlet]
		AppKit.NSButton rbShowSpecBucket { get; set; }

		[Action ("butBrowse_Click:")]
		partial void butBrowse_Click (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (pvSecretAccessKey != null) {
				pvSecretAccessKey.Dispose ();
				pvSecretAccessKey = null;
			}

			if (rbShowAllBuckets != null) {
				rbShowAllBuckets.Dispose ();
				rbShowAllBuckets = null;
			}

			if (rbShowSpecBucket != null) {
				rbShowSpecBucket.Dispose ();
				rbShowSpecBucket = null;
			}
		}
	}
}
