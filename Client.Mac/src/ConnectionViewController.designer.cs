namespace Daldevel.RemoteDesktopManager
{
	using System;

	using Foundation;
	using AppKit;
	using ObjCRuntime;
	using CoreGraphics;
	using System.Windows.Forms;

	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;

	using Client;
	using Client.Scaffolds;
	using Client.Views.DataSources;

	using Core;
	using Core.Types;
	using Core.Types.Collections;

	using Daldevel.Mac.UI;
	using Daldevel.Mac.UI.Collections;
	using Daldevel.Mac.UI.Utils;
	using Daldevel.Mac.UI.Types;

	using Daldevel.Utils;
	using Daldevel.Utils.Mac;

	using Daldevel.RemoteDesktopManager.Properties;

	using Daldevel.RemoteDesktopManager.Types;
	using Daldevel.RemoteDesktopManager.Enums;

	using CoreAnimation;
	using Daldevel.Resources;



	[Register ("ConnectionViewController")]
	[ViewForConnectionTypeAttribute(ConnectionType.Ilo)]//HP iLo
	[ViewForConnectionTypeAttribute(ConnectionType.IDrac)]//iDrac
	[ViewForConnectionTypeAttribute(ConnectionType.Generic)]
	[ViewForConnectionTypeAttribute(ConnectionType.LogMeIn)]//LogMeIn
	[ViewForConnectionTypeAttribute(ConnectionType.RDPConfigured)]
	[ViewForConnectionTypeAttribute(ConnectionType.RemoteAssistance)]//RemoteAssistance
	[ViewForConnectionTypeAttribute(ConnectionType.SCP)]
	[ViewForConnectionTypeAttribute(ConnectionType.Telnet)]//Telnet
	[ViewForConnectionTypeAttribute(ConnectionType.VNC)]//TightVNC
	[ViewForConnectionTypeAttribute(ConnectionType.FTP)]
	[ViewForConnectionTypeAttribute(ConnectionType.WebBrowser)]//WebBrowser
	[ViewForConnectionTypeAttribute(ConnectionType.CyberArk)]//CyberArk
	[ViewForConnectionTypeAttribute(ConnectionType.Sync)]//Sync
	[ViewForConnectionTypeAttribute(ConnectionType.SecureCRT)]//SecureCRT
	[ViewForConnectionTypeAttribute(ConnectionType.Wayk)]//Wayk
    [ViewForConnectionTypeAttribute(ConnectionType.SSHTunnel)]//SSHTunnel
    [ViewForConnectionTypeAttribute(ConnectionType.Spiceworks)]	//SpiceworksConsole
	[ViewForConnectionTypeAttribute(ConnectionType.SSH)]                  //SSH

	[ViewForConnectionTypeAttribute(ConnectionType.AzureBlobStorage)] //AzureBlobStorage
	[ViewForConnectionTypeAttribute(ConnectionType.DropBox)] //Dropbox
	[ViewForConnectionTypeAttribute(ConnectionType.GoogleDrive)] //GoogleDrive
	[ViewForConnectionTypeAttribute(ConnectionType.OneDrive)] //OneDrive
	
	
	

	[ViewForConnectionTypeAttribute(ConnectionType.VPN)]
	[ViewForConnectionTypeAttribute(ConnectionType.NoVNC)]
	[ViewForConnectionTypeAttribute(ConnectionType.AppleRemoteDesktop)] // AppleRemoteDesktop
	public partial class ConnectionViewController : BaseConnectionViewController
		
	{
		[Outlet]
		NSBox bHeader { get; set; }

		[Outlet]
		NSButton btnBrowseCredentials { get; set; }

		[Outlet]
		NSButton btnDeleteSelectedLastPass { get; set; }

		[Outlet]
		NSButton btnSelectFromList { get; set; }

		[Outlet]
		NSButton butChangeCredentialsGroup { get; set; }

		[Outlet]
		NSButton butChangeEmbeddedCredential { get; set; }

		[Outlet]
		NSButton butJump { get; set; }

		[Outlet]
		NSButton butMyCredentials { get; set; }

		[Outlet]
		NSButton butSetEmbeddedCredential { get; set; }

		[Outlet]
		NSPopUpButton cbCredentials { get; set; }

		[Outlet]
		NSPopUpButton cbPersonalCredential { get; set; }

		[Outlet]
		RDMImagePicker ipImage { get; set; }

		[Outlet]
		NSTextField lblCredentialGroupName { get; set; }

		[Outlet]
		NSTextField lblEmbededCredentialName { get; set; }

		[Outlet]
		NSTextField lblLastPassSelection { get; set; }

		[Outlet]
		NSTextField txtName { get; set; }

		[Action ("btnDeleteSelectedLastPass_Click:")]
		partial void btnDeleteSelectedLastPass_Click (Foundation.NSObject sender);

		[Action ("btnSelectFromList_Click:")]
		partial void btnSelectFromList_Click (Foundation.NSObject sender);

		[Action ("butBrowseClick:")]
		partial void butBrowseClick (Foundation.NSObject sender);

		[Action ("butBrowseCredentialsClick:")]
		partial void butBrowseCredentialsClick (Foundation.NSObject sender);

		[Action ("butBrowsePrivilegedAccessesClick:")]
		partial void butBrowsePrivilegedAccessesClick (Foundation.NSObject sender);

		[Action ("butChangeCredentialsGroupClick:")]
		partial void butChangeCredentialsGroupClick (Foundation.NSObject sender);

		[Action ("butChangeEmbededCredentialClick:")]
		partial void butChangeEmbededCredentialClick (Foundation.NSObject sender);

		[Action ("butJumpClick:")]
		partial void butJumpClick (Foundation.NSObject sender);

		[Action ("butMyCredentialsClick:")]
		partial void butMyCredentialsClick (Foundation.NSObject sender);

		[Action ("butSetEmbeddedCredentialClick:")]
		partial void butSetEmbeddedCredentialClick (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (bHeader != null) {
				bHeader.Dispose ();
				bHeader = null;
			}

			if (btnBrowseCredentials != null) {
				btnBrowseCredentials.Dispose ();
				btnBrowseCredentials = null;
			}

			if (btnDeleteSelectedLastPass != null) {
				btnDeleteSelectedLastPass.Dispose ();
				btnDeleteSelectedLastPass = null;
			}

			if (btnSelectFromList != null) {
				btnSelectFromList.Dispose ();
				btnSelectFromList = null;
			}

			if (butChangeCredentialsGroup != null) {
				butChangeCredentialsGroup.Dispose ();
				butChangeCredentialsGroup = null;
			}

			if (butChangeEmbeddedCredential != null) {
				butChangeEmbeddedCredential.Dispose ();
				butChangeEmbeddedCredential = null;
			}

			if (butJump != null) {
				butJump.Dispose ();
				butJump = null;
			}

			if (butMyCredentials != null) {
				butMyCredentials.Dispose ();
				butMyCredentials = null;
			}

			if (butSetEmbeddedCredential != null) {
				butSetEmbeddedCredential.Dispose ();
				butSetEmbeddedCredential = null;
			}

			if (cbCredentials != null) {
				cbCredentials.Dispose ();
				cbCredentials = null;
			}

			if (cbPersonalCredential != null) {
				cbPersonalCredential.Dispose ();
				cbPersonalCredential = null;
			}

			if (ipImage != null) {
				ipImage.Dispose ();
				ipImage = null;
			}

			if (lblCredentialGroupName != null) {
				lblCredentialGroupName.Dispose ();
				lblCredentialGroupName = null;
			}

			if (lblEmbededCredentialName != null) {
				lblEmbededCredentialName.Dispose ();
				lblEmbededCredentialName = null;
			}

			if (lblLastPassSelection != null) {
				lblLastPassSelection.Dispose ();
				lblLastPassSelection = null;
			}

			if (txtName != null) {
				txtName.Dispose ();
				txtName = null;
			}
		}
	}
}
