/*
 * Drives the proxy settings tab of an FTP connection. Once the nib loads, the port selector and
 * password view are bound to the proxy port and proxy password of the data source's FTP
 * connection. Each control is hidden when IsNativeProtocol is false or when the proxy type binding
 * reads true. It also exposes a showPassword flag to bindings, reset to false on load.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FTPProxySettingsTabViewController")]
	public class FTPProxySettingsTabViewController : BgalvoTecSourceViewController
	{
		#region Constructors

		public FTPProxySettingsTabViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FTPProxySettingsTabViewController(NSCoder coder)
			: base(coder)
		{
		}

		public FTPProxySettingsTabViewController(FtpConnectionDataSource model)
			: base(ResourcesLiteIos.NibName_FTPProxySettingsTabViewController, NSBundle.MainBundle, model)
		{

		}

		#endregion

		#region Properties
		[Outlet]
		PortSelectorView psPort { get; set; }
		[Outlet]
		RDMPasswordView pvPassword { get; set; }
		#endregion

		void ReleaseDesignerOutlets()
		{
			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}

		#region Properties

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
		
		public new FTPProxySettingsTabView View
		{
			get
			{
				return (FTPProxySettingsTabView)base.View;
			}
		}

		bool isHidden;
		/// <summary>
		/// Exported as showPassword for bindings; the value is held in isHidden.
		/// </summary>
		[Export("showPassword")]
		public Boolean ShowPassword
		{
			get
			{
				return isHidden;
			}
			set
			{
				isHidden = value;
			}
		}

		#endregion

		public override void AwakeFromNib()
		{
			// All bindings are made before base.AwakeFromNib runs, unlike the connection tab, and
			// continuous updates send each edit straight into ProxyPort.
			psPort.Bind(new NSString("Value"), ConnectionDataSource, "FtpConnection.ProxyPort",
				NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			psPort.Bind(new NSString("hidden"), ConnectionDataSource, "IsNativeProtocol",
				NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// AppKit ORs the hidden and hidden2 bindings, so the control shows only while
			// IsNativeProtocol is true and FtpConnection.ProxyType reads as false. With no
			// transformer, the ProxyType value is read directly as a boolean.
			psPort.Bind(new NSString("hidden2"), ConnectionDataSource, "FtpConnection.ProxyType", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("RDMPasswordView~Value"), ConnectionDataSource, "FtpConnection.ProxyPassword",
				NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvPassword.Bind(new NSString("hidden"), ConnectionDataSource, "IsNativeProtocol",
				NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.Bind(new NSString("hidden2"), ConnectionDataSource, "FtpConnection.ProxyType", ObjectHelper.NSDictionaryEmpty);

			// Reset on every nib load, so the flag starts false whatever it held before.
			ShowPassword = false;
			base.AwakeFromNib();
		}
	}
}
