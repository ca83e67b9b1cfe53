/*
 * Drives the main tab of an FTP connection. After the nib loads, it binds the password view and
 * port selector to the FTP connection's password and port, and hides both when IsNativeProtocol is
 * false. When OK is pressed, it validates the name, host, filename, user name and password in that
 * order. A valid entry has its filename rooted under the Mac user data path, and its master key
 * password cleared if the user is to be prompted.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FTPConnectionTabViewController")]
	public class FTPConnectionTabViewController :  BgalvoTecSourceViewController
	{
		#region Constructors

		public FTPConnectionTabViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FTPConnectionTabViewController(NSCoder coder)
			: base(coder)
		{
		}

		public FTPConnectionTabViewController(FtpConnectionDataSource model)
			: base(ResourcesLiteIos.NibName_FTPConnectionTabViewController, NSBundle.MainBundle, model)
		{

		}

		#endregion

		#region Properties
		[Outlet]
		PortSelectorView psPort { get; set;}
		[Outlet]
		RDMPasswordView pvPassword { get; set; }
		#endregion

		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}
		}

		#region Properties

		/// <summary>
		/// Exported to Objective-C as connectionDataSource; the as cast yields null rather than
		/// throwing if the base holds another model type.
		/// </summary>
		[Export("connectionDataSource")]
		public new FtpConnectionDataSourceModel ConnectionDataSource 
		{
			get
			{
				return base.ConnectionDataSource as FtpConnectionDataSourceModel;
			}
			set
			{
				base.ConnectionDataSource = value;
			}
		}
		
		public new FTPConnectionTabView View
		{
			get
			{
				return (FTPConnectionTabView)base.View;
			}
		}

		#endregion
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.ShowOptionButton = false;
			// Continuous updates push each keystroke into FtpConnection.Password instead of
			// waiting for editing to end.
			pvPassword.TextField.Bind(new NSString("RDMPasswordView~Value"), ConnectionDataSource, "FtpConnection.Password",
									 NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// The negate transformer makes the view hidden exactly when IsNativeProtocol is false.
			pvPassword.Bind(new NSString("Hidden"), this, "IsNativeProtocol", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			psPort.Bind(new NSString("Value"), ConnectionDataSource, "FtpConnection.Port",
									 NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			psPort.Bind(new NSString("Hidden"), this, "IsNativeProtocol", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// 21 is the standard FTP control port, used both as the selector's default and as its
			// label.
			psPort.DefaultPort = 21;
			psPort.DefaultPortLabel = 21;
		}

		/// <summary>
		/// The base check runs first. After that, the first empty required field shows its message
		/// and returns false, so only one problem is reported per click and no field is rewritten.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;


			if(String.IsNullOrEmpty(ConnectionDataSource.Name))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
				return false;
			}

			if (String.IsNullOrEmpty(ConnectionDataSource.FtpConnection.Host))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			if (String.IsNullOrEmpty(ConnectionDataSource.Filename))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceFilenameIsRequired);
				return false;
			}

			if (String.IsNullOrEmpty(ConnectionDataSource.FtpConnection.UserName))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}

			if (String.IsNullOrEmpty(ConnectionDataSource.FtpConnection.Password))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
				return false;
			}

			// Only names that do not already start with the data path get the prefix, so repeated
			// OK clicks never double it: "ftp.rdd" becomes MacUserDataPath followed directly by
			// "ftp.rdd", with no separator added.
			if (!ConnectionDataSource.Filename.StartsWith(UserDataPathUtils.MacUserDataPath, StringComparison.InvariantCulture))
			{
				ConnectionDataSource.Filename = UserDataPathUtils.MacUserDataPath + ConnectionDataSource.Filename;
			}

			if (ConnectionDataSource.PromptForMasterKeyPassword)
			{
				ConnectionDataSource.MasterKeyPassword = String.Empty;
			}
					
			return true;
		}
	}
}
