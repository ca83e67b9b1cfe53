/*
 * Edits a connection's default username and password credential. LoadView binds the password
 * field, its quality meter and its display options to ConnectionModel.Credentials. It also records
 * whether a personal credential is cached in memory, which drives the clear button's visibility.
 * The clear action drops either the personal cached credential or the one stored under this
 * connection's ID, then refreshes that flag. OK runs the base validation first; then, for an
 * inherited credential kept in memory, it empties the password on the model.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DefaultCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof (DefaultCredentialResolverConnectionTypeDescriptor))]
    public class DefaultCredentialSettingsViewController : BaseSettingsViewController 
	{
		/// <summary>
		/// Backing field for the butClearVisible key; true while a personal credential is cached in
		/// memory.
		/// </summary>
		private bool _keepMyPersonalCredentialInMemoryVisible;

		#region Constructors
        
		public DefaultCredentialSettingsViewController (IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
	    public DefaultCredentialSettingsViewController(NSCoder coder) : base(coder)
	    {
	    }
		
	    public DefaultCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ViewControllerConstants.CredentialSettings, NSBundle.MainBundle)
	    {
	    }
		#endregion

		[Outlet]
		PasswordQualityView pqvPassword { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		public DefaultCredentialSettingsView View
		{
			get { return (DefaultCredentialSettingsView)base.View; }
		}

		[Export("butClearVisible")]
		private bool KeepMyPersonalCredentialInMemoryVisible
		{
			get { return _keepMyPersonalCredentialInMemoryVisible; }
			// The setter raises WillChangeValue and DidChangeValue so bindings on butClearVisible
			// refresh; assigning the field directly would leave the button's visibility stale.
			set
			{
				WillChangeValue("butClearVisible");
				_keepMyPersonalCredentialInMemoryVisible = value;
				DidChangeValue("butClearVisible");
			}
		}

		private CredentialResolverConnectionType CredentialType => ConnectionModel.Credentials.CredentialType;

		[Export("keepInMemoryVisible")]
		private bool KeepMyPersonalCredentialInMemoryEnabled => ConnectionModel.Credentials.IsMyPersonalCredential;

		public override void LoadView()
		{
			// base.LoadView must run first because it loads the nib that fills the pvPassword and
			// pqvPassword outlets used below.
			base.LoadView();
			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			// Both the field and the quality meter bind to the same Password key with continuous
			// updates, so the meter follows each keystroke.
			pvPassword.TextField.Bind(AppkitConstants.NSValue, ConnectionModel.Credentials, "Password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			pvPassword.TextField.Bind(AppkitConstants.NSEditable, this, "IsCredentialPasswordEnabled", null);

			pqvPassword.Bind(AppkitConstants.NSValue, ConnectionModel.Credentials, "Password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			// Through the negate-boolean transformer, show-password is the opposite of
			// IsPasswordRequired and the alert flag is the opposite of IsMyPersonalCredential.
			pvPassword.Bind(AppkitConstants.NSShowPassword, ConnectionModel.Credentials, "IsPasswordRequired", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			pvPassword.Bind(AppkitConstants.NSPasswordAvaility, this, "IsCredentialPasswordEnabled", null);
			pvPassword.Bind(AppkitConstants.NSPasswordAlert, ConnectionModel.Credentials, "IsMyPersonalCredential", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			pvPassword.Bind(AppkitConstants.NSPasswordHide, ConnectionModel, "PasswordHide", null);


			// Visibility depends only on the personal cache slot, not on any credential cached
			// under this connection's ID.
			KeepMyPersonalCredentialInMemoryVisible = InMemoryPasswordManager.GetInMemoryCredential(CredentialIdConstants.Personal) != null;
		}


		[Action("butClear_Click:")]
		void butClear_Click(NSObject sender)
		{
			// The slot cleared depends on whether the entry uses the personal credential. The flag
			// is then recomputed from the personal slot only.
			if (ConnectionModel.Credentials.IsMyPersonalCredential)
			{
				InMemoryPasswordManager.ClearInMemoryCredential(CredentialIdConstants.Personal);
			}
			else
			{
				InMemoryPasswordManager.ClearInMemoryCredential(ConnectionModel.ID);
			}

			KeepMyPersonalCredentialInMemoryVisible = InMemoryPasswordManager.GetInMemoryCredential(CredentialIdConstants.Personal) != null;
		}

		public override bool OnBeforeOKClick()
		{
		    // A failed base check rejects OK before any credential change is made.
		    if (!base.OnBeforeOKClick())
		        return false;

		    if (this.CredentialType != CredentialResolverConnectionType.Inherit)
			    return true;

		    // For the Inherit type with KeepMyPersonalCredentialInMemory set, the password on the
		    // model is blanked before OK completes.
		    if (ConnectionModel.Credentials.KeepMyPersonalCredentialInMemory)
		        ConnectionModel.Credentials.Password = string.Empty;

		    return true;
		}

		void ReleaseDesignerOutlets()
		{
			if (pqvPassword != null)
			{
				pqvPassword.Dispose();
				pqvPassword = null;
			}
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}
	}
}
