using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class ConnectionGroupViewController
	{
		[Outlet]
		AppKit.NSBox boxHeaderInfo { get; set; }

		[Outlet]
		AppKit.NSButton butJump { get; set; }

		[Outlet]
		AppKit.NSComboBox cbxGroups { get; set; }

		[Outlet]
		RDMImagePicker ipImage { get; set; }

		[Outlet]
		AppKit.NSTextField txtName { get; set; }

		[Action ("butBrowseCredentialsList:")]
		partial void butBrowseCredentialsList_Click (Foundation.NSObject sender);

		[Action ("butChangeCredentialsGroupClick:")]
		partial void butChangeCredentialsGroupClick (Foundation.NSObject sender);

		[Action ("butChangeEmbeddedCredentialsClick:")]
		partial void butChangeEmbeddedCredentialsClick (Foundation.NSObject sender);

		[Action ("butDeleteSelectedLastPassClick:")]
		partial void butDeleteSelectedLastPassClick (Foundation.NSObject sender);

		[Action ("butJumpClick:")]
		partial void butJumpClick (Foundation.NSObject sender);

		[Action ("butMyCredentialsClick:")]
		partial void butMyCredentialsClick (Foundation.NSObject sender);

		[Action ("butSelectFromListClick:")]
		partial void butSelectFromListClick (Foundation.NSObject sender);

		[Action ("butSetEmbeddedCredentialsClick:")]
		partial void butSetEmbeddedCredentialsClick (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (butJump != null) {
				butJump.Dispose ();
				butJump = null;
			}

			if (boxHeaderInfo != null) {
				boxHeaderInfo.Dispose ();
				boxHeaderInfo = null;
			}

			if (cbxGroups != null) {
				cbxGroups.Dispose ();
				cbxGroups = null;
			}

			if (ipImage != null) {
				ipImage.Dispose ();
				ipImage = null;
			}

			if (txtName != null) {
				txtName.Dispose ();
				txtName = null;
			}
		}
	}
}
