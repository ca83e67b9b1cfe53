using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class ConnectionVPNViewController
	{
		[Outlet]
		AppKit.NSButton butBrowseCredentials { get; set; }

		[Outlet]
		AppKit.NSButton butChangeCredentialsGroup { get; set; }

		[Outlet]
		AppKit.NSButton butDeleteSelectedLastPass { get; set; }

		[Outlet]
		AppKit.NSButton butSelectFromList { get; set; }

		[Outlet]
		AppKit.NSPopUpButton cbCredentials { get; set; }

		[Outlet]
		AppKit.NSTextField lblCredentialGroupName { get; set; }

		[Outlet]
		AppKit.NSTextField lblLastPassSelection { get; set; }

		[Outlet]
		AppKit.NSTabView tabVPN { get; set; }

		[Action ("butAdvancedSettingsClick:")]
		partial void butAdvancedSettingsClick (Foundation.NSObject sender);

		[Action ("butBrowseCredentialsClick:")]
		partial void butBrowseCredentialsClick (Foundation.NSObject sender);

		[Action ("butChangeCredentialsGroupClick:")]
		partial void butChangeCredentialsGroupClick (Foundation.NSObject sender);

		[Action ("butConnectVPNClick:")]
		partial void butConnectVPNClick (Foundation.NSObject sender);

		[Action ("butDeleteSelectedLastPassClick:")]
		partial void butDeleteSelectedLastPassClick (Foundation.NSObject sender);

		[Action ("butDisconnectVPNClick:")]
		partial void butDisconnectVPNClick (Foundation.NSObject sender);

		[Action ("butSelectFromListClick:")]
		partial void butSelectFromListClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (butBrowseCredentials != null) {
				butBrowseCredentials.Dispose ();
				butBrowseCredentials = null;
			}

			if (butChangeCredentialsGroup != null) {
				butChangeCredentialsGroup.Dispose ();
				butChangeCredentialsGroup = null;
			}

			if (butDeleteSelectedLastPass != null) {
				butDeleteSelectedLastPass.Dispose ();
				butDeleteSelectedLastPass = null;
			}

			if (butSelectFromList != null) {
				butSelectFromList.Dispose ();
				butSelectFromList = null;
			}

			if (cbCredentials != null) {
				cbCredentials.Dispose ();
				cbCredentials = null;
			}

			if (lblCredentialGroupName != null) {
				lblCredentialGroupName.Dispose ();
				lblCredentialGroupName = null;
			}

			if (lblLastPassSelection != null) {
				lblLastPassSelection.Dispose ();
				lblLastPassSelection = null;
			}

			if (tabVPN != null) {
				tabVPN.Dispose ();
				tabVPN = null;
			}
		}
	}
}
