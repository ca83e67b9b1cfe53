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
	[ViewForConnectionTypeAttribute(ConnectionType.AzureConsole)]//Azure Console
	[ViewForConnectionTypeAttribute(ConnectionType.Basic)]//Basic
	[ViewForConnectionTypeAttribute(ConnectionType.AzureConsole)]
	[ViewForConnectionTypeAttribute(ConnectionType.FolderInside)]//FolderInside
	[ViewForConnectionTypeAttribute(ConnectionType.IloConsole)]//HP iLo
	[ViewForConnectionTypeAttribute(ConnectionType.DRAC)]//iDrac
	[ViewForConnectionTypeAttribute(ConnectionType.IoT)]//IoT
	[ViewForConnectionTypeAttribute(ConnectionType.IPCUtility)]//IPC
	[ViewForConnectionTypeAttribute(ConnectionType.Generic)]
	[ViewForConnectionTypeAttribute(ConnectionType.LogMeIn)]//LogMeIn
	[ViewForConnectionTypeAttribute(ConnectionType.RDPConfigured)]
	[ViewForConnectionTypeAttribute(ConnectionType.RemoteAssistance)]//RemoteAssistance
	[ViewForConnectionTypeAttribute(ConnectionType.SCP)]
	[ViewForConnectionTypeAttribute(ConnectionType.Security)]//Security
	[ViewForConnectionTypeAttribute(ConnectionType.Sql)]//SQL
	[ViewForConnectionTypeAttribute(ConnectionType.Telnet)]//Telnet
	[ViewForConnectionTypeAttribute(ConnectionType.TightVNC)]//TightVNC
	[ViewForConnectionTypeAttribute(ConnectionType.VmConnect)]//VmConnect
	[ViewForConnectionTypeAttribute(ConnectionType.VmRemoteSession)]//VmRemoteSession
	[ViewForConnectionTypeAttribute(ConnectionType.VmWareWebMKS)]//VmWareWebMKS
	[ViewForConnectionTypeAttribute(ConnectionType.VSphereConsole)]//VSphere
	[ViewForConnectionTypeAttribute(ConnectionType.VSphereWebConsole)]//VSphereWeb
	[ViewForConnectionTypeAttribute(ConnectionType.FTP)]
	[ViewForConnectionTypeAttribute(ConnectionType.WinScp)]//WinScp
	[ViewForConnectionTypeAttribute(ConnectionType.WebBrowser)]//WebBrowser
	[ViewForConnectionTypeAttribute(ConnectionType.Forticlient)]//Forticlient
	[ViewForConnectionTypeAttribute(ConnectionType.PowershellRemoting)]//Powershell Remoting
	[ViewForConnectionTypeAttribute(ConnectionType.KeystoreSync)]//KeyStoreSync
	[ViewForConnectionTypeAttribute(ConnectionType.ThycoticSecretServer)]//ThycoticSecretServer
	[ViewForConnectionTypeAttribute(ConnectionType.RemoteDesktopManagerAzureKeyVaultSync)]//RemoteDesktopManagerAzureKeyVaultSync 
	[ViewForConnectionTypeAttribute(ConnectionType.CyberArk)]//CyberArk
	[ViewForConnectionTypeAttribute(ConnectionType.DelineaThycoticSecretServerSync)]//DelineaThycoticSecretServerSync
	[ViewForConnectionTypeAttribute(ConnectionType.Lastpass)]//Lastpass
	[ViewForConnectionTypeAttribute(ConnectionType.CyberArkSync)]//CyberArkSync
	[ViewForConnectionTypeAttribute(ConnectionType.Sync)]//Sync
	[ViewForConnectionTypeAttribute(ConnectionType.KeePass)]//KeePass
	[ViewForConnectionTypeAttribute(ConnectionType.SecureCRT)]//SecureCRT
	[ViewForConnectionTypeAttribute(ConnectionType.SecureFX)]//SecureFX
	[ViewForConnectionTypeAttribute(ConnectionType.KeeperSecurity)]//KeeperSecurity
	[ViewForConnectionTypeAttribute(ConnectionType.EPS)]//EPS
	[ViewForConnectionTypeAttribute(ConnectionType.RoyalTSX)]//RoyalTSX
	[ViewForConnectionTypeAttribute(ConnectionType.Delinea)]//Delinea
	[ViewForConnectionTypeAttribute(ConnectionType.AzureActiveDirectory)]//AzureActiveDirectory
	[ViewForConnectionTypeAttribute(ConnectionType.CitrixCloudDaas)]//CitrixCloudDaas
	[ViewForConnectionTypeAttribute(ConnectionType.DbVisualizer)]//DbVisualizer
	[ViewForConnectionTypeAttribute(ConnectionType.OracleSQLDeveloper)]//OracleSQLDeveloper
	[ViewForConnectionTypeAttribute(ConnectionType.HashiCorpVault)]
	[ViewForConnectionTypeAttribute(ConnectionType.RemotePowerShellInNewWindow)] //RemotePowershell
	[ViewForConnectionTypeAttribute(ConnectionType.LocalPowerShellInNewWindow)] //LocalPowershell
	[ViewForConnectionTypeAttribute(ConnectionType.Wayk)]//Wayk
	[ViewForConnectionTypeAttribute(ConnectionType.RemoteDesktopManagerAzureKeyVault)]//RemoteDesktopManagerAzureKeyVault
    [ViewForConnectionTypeAttribute(ConnectionType.SshTunnel)]//SSHTunnel
    [ViewForConnectionTypeAttribute(ConnectionType.M365AzureConsole)] // M365AzureConsole
    [ViewForConnectionTypeAttribute(ConnectionType.IbmSmartConsole)] //IbmSmartConsole
    [ViewForConnectionTypeAttribute(ConnectionType.M365ExchangeOnline)] //M365ExchangeConsole
    [ViewForConnectionTypeAttribute(ConnectionType.SpiceworksConsole)]	//SpiceworksConsole
	[ViewForConnectionTypeAttribute(ConnectionType.BeyondTrust)]			// BeyondTrust
	[ViewForConnectionTypeAttribute(ConnectionType.SSH)]                  //SSH
	[ViewForConnectionTypeAttribute(ConnectionType.RemoteDesktopManagerServer)]	//RDMServer

	[ViewForConnectionTypeAttribute(ConnectionType.DaldevelIOTSSH)]			// DaldevelIOTSSH
	[ViewForConnectionTypeAttribute(ConnectionType.AmazonS3Desktop)]
	[ViewForConnectionTypeAttribute(ConnectionType.AzureBlobStorage)] //AzureBlobStorage
	[ViewForConnectionTypeAttribute(ConnectionType.DelineaSsh)] //DelineaSsh
	[ViewForConnectionTypeAttribute(ConnectionType.Dropbox)] //Dropbox
	[ViewForConnectionTypeAttribute(ConnectionType.Scale)] //Scale
	[ViewForConnectionTypeAttribute(ConnectionType.Hierarchical)] //HierarchicalData
	[ViewForConnectionTypeAttribute(ConnectionType.GoogleDrive)] //GoogleDrive
	[ViewForConnectionTypeAttribute(ConnectionType.OneDrive)] //OneDrive
	[ViewForConnectionTypeAttribute(ConnectionType.AWS)] //AWSSSM
	[ViewForConnectionTypeAttribute(ConnectionType.XCP)] //XCpNg
	
	[ViewForConnectionTypeAttribute(ConnectionType.MyPersonalCredentials)] //MyPersonalCredentials
	[ViewForConnectionTypeAttribute(ConnectionType.HttpManager)] //HttpManager
	[ViewForConnectionTypeAttribute(ConnectionType.TightBackupSync)] //TightBackupSync
	[ViewForConnectionTypeAttribute(ConnectionType.AmazonS3BucketSync)] //AmazonS3BucketSync
	[ViewForConnectionTypeAttribute(ConnectionType.AzureBlobStorageSync)] //AzureBlobStorageSync
	[ViewForConnectionTypeAttribute(ConnectionType.AmazonAwsSsmSync)] //AmazonAwsSsmSync
	[ViewForConnectionTypeAttribute(ConnectionType.Topsecret)]
	
	
	[ViewForConnectionTypeAttribute(ConnectionType.VmwareHorizon)]
	[ViewForConnectionTypeAttribute(ConnectionType.Napps)]

	[ViewForConnectionTypeAttribute(ConnectionType.OpenERP)]
	[ViewForConnectionTypeAttribute(ConnectionType.ProtectedUtility)]
	[ViewForConnectionTypeAttribute(ConnectionType.AzurePortal)]
	[ViewForConnectionTypeAttribute(ConnectionType.VPN)]
	[ViewForConnectionTypeAttribute(ConnectionType.PasswordManagerPro)]
	[ViewForConnectionTypeAttribute(ConnectionType.OnePassword)]
	[ViewForConnectionTypeAttribute(ConnectionType.FreeRDP)]
	[ViewForConnectionTypeAttribute(ConnectionType.LibVNCSharp)]
	[ViewForConnectionTypeAttribute(ConnectionType.NoVNC)]
	[ViewForConnectionTypeAttribute(ConnectionType.ARD)] // AppleRemoteDesktop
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
