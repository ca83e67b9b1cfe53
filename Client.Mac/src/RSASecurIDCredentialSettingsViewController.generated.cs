/*
 * Edits the RSA SecurID credentials on ConnectionModel.Credentials through a nib-loaded view.
 * AwakeFromNib binds the PIN field straight to the credentials object, and OnBeforeOKClick
 * requires a username unless account settings are used, in which case it blanks the stored
 * username and PIN.
 */
using System;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.RegisterAttribute("RSASecurIDCredentialSettingsViewController")]
	[global::Client.EditorForTypeDescriptorAttribute(typeof(Daldevel.RemoteDesktopManager.Business.RSASecurIDCredentialResolverConnectionTypeDescriptor))]
	public class RSASecurIDCredentialSettingsViewController : BaseSettingsViewController
	{
		public RSASecurIDCredentialSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[global::Foundation.ExportAttribute("initWithCoder:")]
		public RSASecurIDCredentialSettingsViewController(global::Foundation.NSCoder coder) : base(coder)
		{
		}

		public RSASecurIDCredentialSettingsViewController (global::Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base (descriptor, StringTable.Get(113303), global::Foundation.NSBundle.MainBundle)
		{
		}

		[global::Foundation.OutletAttribute]
		global::Client.Controls.RDMPasswordView pvPin
		{
			get;
			set;
		}

		/// <summary>
		/// Disposes the PIN outlet and clears the reference so it is not disposed twice.
		/// </summary>
		void ReleaseOutlets()
		{
			if (pvPin is not null)
			{
				pvPin.Dispose();
				pvPin = null;
			}
		}

		public global::Daldevel.RemoteDesktopManager.RSASecurIDCredentialSettingsView View
		{
			get
			{
				return (global::Daldevel.RemoteDesktopManager.RSASecurIDCredentialSettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Both bindings target the credentials object itself, so edits land in the model
			// without a copy step in OnBeforeOKClick. The second binding is inverted by the negate
			// transformer.
			this.pvPin.TextField.Bind(StringTable.Get(3898), ConnectionModel.Credentials, StringTable.Get(113215), new global::AppKit.NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
			this.pvPin.Bind(StringTable.Get(3926), ConnectionModel.Credentials, StringTable.Get(113242), new global::AppKit.NSObjectExtensions.BindingOptions() { ValueTransformerName = global::Client.AppkitConstants.NSNegateBooleanTransformerName });
			this.pvPin.ShowToggleButton = true;
			this.pvPin.ShowOptionButton = false;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			// Only the username is checked; an empty PIN passes validation.
			if (!ConnectionModel.Credentials.RSASecurIDUseMyAccountSettings)
			{
				if (String.IsNullOrEmpty(ConnectionModel.Credentials.RSASecurIDUsername))
				{
					global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUserNameIsRequired);
					return false;
				}
			}
			// With account settings on, the stored username and PIN are blanked so no leftover
			// values are saved alongside that choice.
			if (ConnectionModel.Credentials.RSASecurIDUseMyAccountSettings)
			{
				ConnectionModel.Credentials.RSASecurIDUsername = String.Empty;
				ConnectionModel.Credentials.RSASecurIDPin = String.Empty;
			}
			return true;
		}
	}
}
