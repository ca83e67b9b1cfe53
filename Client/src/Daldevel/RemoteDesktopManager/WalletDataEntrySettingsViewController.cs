/*
 * Edits membership, social security number and driver license data entries, and is registered as
 * the editor for each of those three type descriptors. AwakeFromNib sets up the secret field and
 * binds it to the connection model's password. It then relabels the field and points its text
 * field at the DataEntry property that matches the descriptor's connection type.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DataEntryMembershipConnectionTypeDescriptor))]
	[EditorForTypeDescriptor(typeof(DataEntrySocialSecurityNumberConnectionTypeDescriptor))]
	[EditorForTypeDescriptor(typeof(DataEntryDriverLicenseConnectionTypeDescriptor))]
	[Register ("WalletDataEntrySettingsViewController")]
    public class WalletDataEntrySettingsViewController : BaseSettingsViewController
    {

		/// <summary>
		/// Initializes a new instance of the <see cref="Daldevel.RemoteDesktopManager.WalletDataEntrySettingsViewController"/> class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public WalletDataEntrySettingsViewController (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Daldevel.RemoteDesktopManager.WalletDataEntrySettingsViewController"/> class.
		/// </summary>
		/// <param name="coder">Coder.</param>
		[Export ("initWithCoder:")]
		public WalletDataEntrySettingsViewController (NSCoder coder) : base (coder)
		{
		}

		//Call to load from the XIB/NIB file
		/// <summary>
		/// Initializes a new instance of the <see cref="Daldevel.RemoteDesktopManager.WalletDataEntrySettingsViewController"/> class.
		/// </summary>
		public WalletDataEntrySettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "WalletDataEntrySettingsViewController", NSBundle.MainBundle)
		{
		}

		[Outlet]
		private Controls.RDMPasswordView passwordView { get; set; }

		[Outlet]
		private NSTextField passwordViewLabel { get; set; }

		/// <summary>
		/// Disposes each outlet that is still set and clears it, so a repeated call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (this.passwordView != null)
			{
				this.passwordView.Dispose();
				this.passwordView = null;
			}

			if (this.passwordViewLabel != null)
			{
				this.passwordViewLabel.Dispose();
				this.passwordViewLabel = null;
			}
		}

		/// <summary>
		/// Gets the type of the implementation.
		/// </summary>
		/// <value>The type of the implementation.</value>
		public WalletDataEntrySettingsView View { get { return (WalletDataEntrySettingsView)base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The field shows a reveal toggle but no option button.
			this.passwordView.ShowToggleButton = true;
			this.passwordView.ShowOptionButton = false;
			
			// The text field and the password view itself are both bound to the model password;
			// for the three handled types, the text field's value binding is bound again below to
			// a DataEntry property.
			this.passwordView.TextField.Bind(new NSString("value"), this, "ConnectionModel.Password", null);
			this.passwordView.Bind(new NSString("value"), ConnectionModel, "Password", null);

			// The cast yields null for a descriptor of another kind, which leaves the label and
			// bindings as set above.
			var typeDescriptor = this.ConnectionTypeDescriptor as DataEntryConnectionTypeDescriptor;
			if (typeDescriptor != null)
			{
				switch (typeDescriptor.ConnectionType)
				{
					// Example: a DriverLicense descriptor sets the label to the localized driver
					// license caption plus a colon and binds the field to DataEntry.DriverLicense.
					// A connection type outside these three cases leaves the switch with nothing
					// changed.
					case DataEntryConnectionType.DriverLicense:
						this.passwordViewLabel.StringValue = UIResources.lblDriverLicense + ":";
						this.passwordView.TextField.Bind(new NSString("value"), this.ConnectionModel.DataEntry, "DriverLicense", null);
						break;
					case DataEntryConnectionType.Membership:
						this.passwordViewLabel.StringValue = UIResources.lblMembershipNumber + ":";
						this.passwordView.TextField.Bind(new NSString("value"), this.ConnectionModel.DataEntry, "MembershipNumber", null);
						break;
					case DataEntryConnectionType.SocialSecurityNumber:
						this.passwordViewLabel.StringValue = UIResources.lblSocialSecurityNumber + ":";
						this.passwordView.TextField.Bind(new NSString("value"), this.ConnectionModel.DataEntry, "SocialSecurityNumber", null);
						break;
				}
			}
			
		}
    }
}
