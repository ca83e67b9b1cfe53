/*
 * Hosts a reusable connection-string editor inside a plain view built in code, since LoadView
 * never loads a nib. The editor's value, username and password are bound to
 * ConnectionModel.Credentials with continuous updates, so each edit reaches the model immediately.
 * Whether the username and password fields show comes from this controller's
 * IsCredentialUsernameEnabled and IsCredentialPasswordEnabled keys. On OK, if another credential
 * type is chosen, the connection string and its data source and provider types are reset before
 * accepting.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof (ConnectionStringCredentialResolverConnectionTypeDescriptor))]
    public class ConnectionStringSettingsViewController : BaseSettingsViewController 
	{
		#region Constructors
        
		public ConnectionStringSettingsViewController (IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
	    public ConnectionStringSettingsViewController(NSCoder coder) : base(coder)
	    {
	    }
		
	    public ConnectionStringSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ViewControllerConstants.CredentialSettings, NSBundle.MainBundle)
	    {
	    }
		#endregion

		/// <summary>
		/// Created with the controller and reused for its lifetime; LoadView only attaches its view
		/// and bindings.
		/// </summary>
		private readonly ConnectionStringViewController _connectionStringViewController = new ConnectionStringViewController();

		private CredentialResolverConnectionType CredentialType => ConnectionModel.Credentials.CredentialType;

		public override void LoadView()
		{

			View = new BaseView();
			// The child view fills the container's frame and resizes with it in both directions.
			_connectionStringViewController.View.Frame = View.Frame;
			_connectionStringViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			_connectionStringViewController.Bind(AppkitConstants.NSValue, ConnectionModel.Credentials, "ConnectionString", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			_connectionStringViewController.Bind(AppkitConstants.NSUsername, ConnectionModel.Credentials, "Username", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			_connectionStringViewController.Bind(AppkitConstants.NSPassword, ConnectionModel.Credentials, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// These two bindings observe this controller rather than the model, with no options,
			// so the controller must expose both keys to key-value coding.
			_connectionStringViewController.Bind(AppkitConstants.NSShowUsername, this, "IsCredentialUsernameEnabled", ObjectHelper.NSDictionaryEmpty);
			_connectionStringViewController.Bind(AppkitConstants.NSShowPassword, this, "IsCredentialPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
			View.AddSubview(_connectionStringViewController.View);
			// The container takes the child's preferred size so the hosting pane can size itself
			// to the editor.
			View.PreferredSize = _connectionStringViewController.View.PreferredSize;
		}


		public override bool OnBeforeOKClick()
		{
		    // Clearing these fields when another credential type is chosen leaves no
		    // connection-string data on the model; the base check runs only for the
		    // ConnectionString type.
		    if (this.CredentialType != CredentialResolverConnectionType.ConnectionString)
		    {
				ConnectionModel.Credentials.ConnectionString = string.Empty;
				ConnectionModel.Connection.Credentials.DataSourceType = ConnectionStringDataSourceType.None;
				ConnectionModel.Connection.Credentials.DataProviderType = ConnectionStringDataProviderType.None;
			    return true;
		    }

			return base.OnBeforeOKClick();
		}
	}
}
