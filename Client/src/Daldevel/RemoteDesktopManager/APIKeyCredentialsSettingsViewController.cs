/*
 * Settings editor for the API key credential connection type. After the nib loads, it binds a
 * password field straight to the connection's API key, so edits reach the model without a separate
 * save step.
 */
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

using System;
using Client.Controls;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
	[Client.EditorForTypeDescriptor(typeof(ApiKeyCredentialResolverConnectionTypeDescriptor))]
	[RegisterAttribute("APIKeyCredentialsSettingsViewController")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class APIKeyCredentialsSettingsViewController : BaseSettingsViewController
	{
		public APIKeyCredentialsSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[ExportAttribute("initWithCoder:")]
		public APIKeyCredentialsSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public APIKeyCredentialsSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "APIKeyCredentialsSettings", NSBundle.MainBundle)
		{
		}

		public new APIKeyCredentialsSettingsView View
		{
			get
			{
				return (APIKeyCredentialsSettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// ContinuouslyUpdatesValue pushes every keystroke into Credentials.APIKey, rather than
			// waiting for editing to end in the field.
			this.pvApiKey.TextField.Bind("value", this.ConnectionModel.Credentials, "APIKey", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
			this.pvApiKey.ShowToggleButton = true;
			this.pvApiKey.ShowOptionButton = true;
		}

		[Outlet]
		private RDMPasswordView pvApiKey { get; set; }

		private void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and then set to null, so a second call finds null and does
			// nothing.
			if (this.pvApiKey != null)
			{
				this.pvApiKey.Dispose();
				this.pvApiKey = null;
			}
		}
	}
}
