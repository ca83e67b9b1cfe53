/*
 * Settings editor tied by attribute to the TrueKey credential resolver descriptor. ViewDidLoad
 * binds the password field to TrueKeyPassword and its placeholder to text2, and binds the field's
 * enabled state to the model's Credential.Enabled. The select button requires an email and a
 * password, opens the TrueKey entry picker with the connection's credentials, and stores the
 * chosen account's name and ID in the credentials.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Client;
	using Client.Controls;
	using Core;
	using Daldevel.RemoteDesktopManager.Business;
	using Foundation;
	
	[Register("TrueKeyCredentialSettingsViewController")]
	[EditorForTypeDescriptor(typeof(TrueKeyCredentialResolverConnectionTypeDescriptor))]
	public class TrueKeyCredentialSettingsViewController : BaseSettingsViewController
	{
		public TrueKeyCredentialSettingsViewController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public TrueKeyCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public TrueKeyCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) :
			base(descriptor, nameof(TrueKeyCredentialSettingsViewController), NSBundle.MainBundle)
		{
		}

		public new TrueKeyCredentialSettingsView View
		{
			get { return (TrueKeyCredentialSettingsView)base.View; }
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			// The continuous-updates option set to 1 pushes every keystroke into TrueKeyPassword,
			// not only the value present when editing ends.
			this.passwordView.TextField.Bind("value", this, "TrueKeyPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			this.passwordView.TextField.Bind("placeholderValue", this, "text2", ObjectHelper.NSDictionaryEmpty);
			// The whole password view is enabled or disabled as Credential.Enabled changes.
			this.passwordView.Bind("enabled", this.ConnectionModel, "Credential.Enabled", ObjectHelper.NSDictionaryEmpty);
			this.passwordView.ShowToggleButton = true;
			// Shows the button that toggles password visibility and hides the option button.
			this.passwordView.ShowOptionButton = false;
		}

		[Outlet]
		private RDMPasswordView passwordView { get; set; }

		[Action("butSelectClick:")]
		private void butSelectClick(NSObject sender)
		{
			// Both values are required before the picker opens; otherwise an error is shown and
			// nothing changes.
			if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.TrueKeyEmail) || string.IsNullOrEmpty(this.ConnectionModel.Credentials.TrueKeyPassword))
			{
				bool flag = Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheEmailAndPasswordAreRequired, false);
				return;
			}
			ISelectTrueKeyEntryResult selectTrueKeyEntryResult = Kernel.UIService.ShowSelectTrueKeyEntry(this.ConnectionModel.Connection.Credentials);
			// A cancelled picker or an empty selection leaves the stored title and ID unchanged.
			if (selectTrueKeyEntryResult.Canceled)
			{
				return;
			}
			if (selectTrueKeyEntryResult.SelectedAccount == null)
			{
				return;
			}
			this.ConnectionModel.Credentials.TrueKeyAccountTitle = selectTrueKeyEntryResult.SelectedAccount.Name;
			// The account ID is stored as a string through ToString.
			this.ConnectionModel.Credentials.TrueKeyAccountID = selectTrueKeyEntryResult.SelectedAccount.Id.ToString();
		}

		private void UnInstallOutlets()
		{
			if (this.passwordView != null)
			{
				this.passwordView.Dispose();
				this.passwordView = null;
			}
		}
	}
}
