/*
 * Collects the login name and private key for connecting to an AWS instance, and on OK writes them
 * into the given connection's Putty settings. The constructor fills in the instance name and the
 * two key-source labels, and selects the first label. Choosing a label sets EnablePrivateKeyData,
 * which is true only for the data option. Buttons clear PrivateKeyData, fill it from the
 * pasteboard or from a chosen file's contents, or store a chosen path in PrivateKeyFileName.
 * Exported setters bracket each assignment with WillChangeValue and DidChangeValue for key-value
 * observers.
 */
using System;
using AppKit;
using Client;
using Core.Helpers;
using Core.Security;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsQuickConnectViewController")]
	public partial class AwsQuickConnectViewController : BaseViewController
	{
		#region Fields

		/// <summary>
		/// Set only by the constructor that takes an instance; OnBeforeOKClick writes the user's
		/// choices into its Putty settings.
		/// </summary>
		private readonly Connection proxyConnection;
		private Business.Aws.AwsInstance awsInstance;
		private bool enablePrivateKeyData;
		private string instanceName;
		private string privateKeyData;
		private string privateKeyFileName;
		private string[] privateKeyTypes;
		private string selectedPrivateKeyType;
		private string userName;

		#endregion

		#region Properties

		[Outlet]
		private HeaderView headerView { get; set; }

		[Export ("instanceName")]
		public string InstanceName {
			get { return this.instanceName; }
			set {
				WillChangeValue ("instanceName");
				this.instanceName = value;
				DidChangeValue ("instanceName");
			}
		}

		[Export ("privateKeyData")]
		public string PrivateKeyData {
			get { return this.privateKeyData; }
			set {
				WillChangeValue ("privateKeyData");
				this.privateKeyData = value;
				DidChangeValue ("privateKeyData");
			}
		}

		[Export ("privateKeyFileName")]
		public string PrivateKeyFileName {
			get { return this.privateKeyFileName; }
			set {
				WillChangeValue ("privateKeyFileName");
				this.privateKeyFileName = value;
				DidChangeValue ("privateKeyFileName");
			}
		}

		[Export ("userName")]
		public string UserName {
			get { return this.userName; }
			set {
				WillChangeValue ("userName");
				this.userName = value;
				DidChangeValue ("userName");
			}
		}

		public new AwsQuickConnectView View { get { return (AwsQuickConnectView)base.View; } }

		[Export ("enablePrivateKeyData")]
		private bool EnablePrivateKeyData { 
			get { return this.enablePrivateKeyData; } 
			set {
				WillChangeValue ("enablePrivateKeyData");
				this.enablePrivateKeyData = value;
				DidChangeValue ("enablePrivateKeyData");
			}
		}

		[Export ("privateKeyTypes")]
		private string[] PrivateKeyTypes {
			get { return this.privateKeyTypes; }
			set {
				WillChangeValue ("privateKeyTypes");
				this.privateKeyTypes = value;
				DidChangeValue ("privateKeyTypes");
			}
		}

		[Export ("selectedPrivateKeyType")]
		private string SelectedPrivateKeyType {
			get { return this.selectedPrivateKeyType; }
			set {
				WillChangeValue ("selectedPrivateKeyType");
				this.selectedPrivateKeyType = value;
				this.SetEnablePrivateKeyData ();
				DidChangeValue ("selectedPrivateKeyType");
			}
		}

		#endregion

		#region Constructors

		public AwsQuickConnectViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsQuickConnectViewController (NSCoder coder) : base (coder)
		{
		}

		public AwsQuickConnectViewController (Business.Aws.AwsInstance awsInstance, Connection connection) : base("AwsQuickConnectViewController", NSBundle.MainBundle)
		{
			this.awsInstance = awsInstance;
			this.proxyConnection = connection;

			// Uses the public DNS name unless it is null or empty, and falls back to the private
			// one.
			InstanceName = string.IsNullOrEmpty(awsInstance.PublicDnsName) ? awsInstance.PrivateDnsName : awsInstance.PublicDnsName;
			PrivateKeyTypes = new[] { UIResources.lblPrivateKeyFile, UIResources.lblPrivateKeyData };
			// Selecting the file label runs SetEnablePrivateKeyData, so key data starts out
			// disabled.
			SelectedPrivateKeyType = PrivateKeyTypes[0];
		}

		#endregion

		#region Private Methods

		[Action ("butClearClick:")]
		private void butClearClick (NSObject sender)
		{
			PrivateKeyData = string.Empty;
		}

		[Action ("butPasteClick:")]
		private void butPasteClick (NSObject sender)
		{
			// Asks before replacing existing key text; if the message box returns false, the text
			// is kept unchanged.
			if (string.IsNullOrEmpty (this.PrivateKeyData) == false) {
				if (MessageBox.Show (MsgResources.DoYouWantToOverridePrivateKeyInformations) == false) {
					return;
				}
			}
			
			PrivateKeyData = string.Empty;
			PrivateKeyData = NSPasteboard.GeneralPasteboard.GetStringForType (NSPasteboard.NSPasteboardTypeString);
		}

		[Action ("butPrivateKey2Click:")]
		private void butPrivateKey2Click (NSObject sender)
		{
			// The callback reads the whole first chosen file into PrivateKeyData rather than
			// storing its path.
			DialogHelper.ShowOpenPanel (null, false, OnBrowsePrivateKeyFile, true, true);
		}

		[Action ("butPrivateKeyClick:")]
		private void butPrivateKeyClick (NSObject sender)
		{
			// The callback stores only the first chosen path in PrivateKeyFileName.
			DialogHelper.ShowOpenPanel (null, false, OnBrowsePrivateKeyData, true, true);
		}
		
		public override bool OnBeforeOKClick ()
		{
			this.proxyConnection.Putty.LoginName = this.UserName;
			
			// The selection is identified by comparing it with the same resource labels held in
			// PrivateKeyTypes, so any value other than the file label is treated as key data.
			if (this.SelectedPrivateKeyType == UIResources.lblPrivateKeyFile) {
				proxyConnection.Putty.PrivateKeyFileName = this.PrivateKeyFileName;
				proxyConnection.Putty.PrivateKeyType = PrivateKeyType.PrivateKeyFile;
			}
			else {
				proxyConnection.Putty.PrivateKeyData = this.PrivateKeyData;
				proxyConnection.Putty.PrivateKeyType = PrivateKeyType.PrivateKeyData;
			}

			return base.OnBeforeOKClick ();
		}

		public override void ViewDidLoad ()
		{
			headerView.Title = UIResources.FrmAwsQuickConnect_WizardTitle;
			headerView.Image = ImageResources.RibbonQuickConnectLarge;
			// Replaces the label array with a new one holding the same two labels; the current
			// selection is left as it is.
			PrivateKeyTypes = new[] { UIResources.lblPrivateKeyFile, UIResources.lblPrivateKeyData };
		}

		private void SetEnablePrivateKeyData ()
		{
			// True only when the data label is selected; every other selection, including null,
			// gives false.
			this.EnablePrivateKeyData = this.SelectedPrivateKeyType == UIResources.lblPrivateKeyData;
		}
		
		private void OnBrowsePrivateKeyFile (string[] filenames)
		{
			if (ArrayUtils.IsNullOrEmpty(filenames))
				return;

			// Any read failure is caught and ignored, so PrivateKeyData keeps its previous value.
			try {
				PrivateKeyData = System.IO.File.ReadAllText (filenames[0]);
			} catch (Exception) {
			}
		}

		private void OnBrowsePrivateKeyData (string[] filenames)
		{
			if (ArrayUtils.IsNullOrEmpty (filenames))
				return;

			PrivateKeyFileName = filenames[0];
		}

		#endregion
	}
}
