/*
 * Settings editor for connections whose descriptor is the API key credential resolver type. The
 * descriptor constructor loads the nib with a resource title. When the nib loads, AwakeFromNib
 * binds the password field two ways to the credentials' secure password on the shared connection
 * model.
 */
using System;
using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Client;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	[Register("APIKeyCredentialsSettingsViewController")]
	[EditorForTypeDescriptor(typeof(ApiKeyCredentialResolverConnectionTypeDescriptor))]
	public class APIKeyCredentialsSettingsViewController : BaseSettingsViewController
	{
		[Outlet]
		RDMPasswordView pvApiKey { get; set; }

		#region Constructors

		public APIKeyCredentialsSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public APIKeyCredentialsSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public APIKeyCredentialsSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, 
			Resources.gbAPIKeyCredentialResolverSettings, NSBundle.MainBundle)
		{
			
		}
		
		#endregion

		/// <summary>
		/// Re-exposes the controller's view as the concrete settings view type; the cast throws
		/// InvalidCastException if the nib supplies a different view class.
		/// </summary>
		new public APIKeyCredentialsSettingsView View
		{
			get
			{
				return (APIKeyCredentialsSettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// ContinuouslyUpdatesValue writes each keystroke into ConnectionModel.Credentials, not
			// just on end of editing, so the model is current even if the field never loses focus.
			pvApiKey.TextField.Bind(@"value", ConnectionModel.Credentials, @"PasswordSecureString", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			pvApiKey.ShowToggleButton = true;
			pvApiKey.ShowOptionButton = true;
		}

		void ReleaseDesignerOutlets()
		{
			if (pvApiKey != null)
			{
				pvApiKey.Dispose();
				pvApiKey = null;
			}
		}
	}
}
