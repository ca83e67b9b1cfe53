/*
 * Edits driver licence, membership and social security number entries through one password field.
 * The field's label and bound key depend on the entry type. AwakeFromNib configures the field's
 * buttons and bindings after the outlets are connected, and the outlets are released in
 * _DisposeMyResource.
 */
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DataEntryMembershipConnectionTypeDescriptor))]
	[EditorForTypeDescriptor(typeof(DataEntrySocialSecurityNumberConnectionTypeDescriptor))]
	[EditorForTypeDescriptor(typeof(DataEntryDriverLicenseConnectionTypeDescriptor))]
	[Register("WalletDataEntrySettingsViewController")]
	public class WalletDataEntrySettingsViewController : BaseSettingsViewController
	{
		public WalletDataEntrySettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WalletDataEntrySettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public WalletDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ConnectionTypeStatic.Wallet, NSBundle.MainBundle)
		{
		}

		[Outlet]
		RDMPasswordView passwordView { get; set; }
		[Outlet]
		NSTextField passwordViewLabel { get; set; }

		void _DisposeMyResource()
		{
			if (passwordView != null)
			{
				passwordView.Dispose();
				passwordView = null;
			}
			if (passwordViewLabel != null)
			{
				passwordViewLabel.Dispose();
				passwordViewLabel = null;
			}
		}

		public new WalletDataEntrySettingsView View => (WalletDataEntrySettingsView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Shows the reveal toggle and hides the options button.
			passwordView.ShowToggleButton = true;
			passwordView.ShowOptionButton = false;

			// The text field's hidden state follows this controller's "isRevealed" key.
			passwordView.TextField.Bind("Hidden", this, "isRevealed", null);
			// The password view's "value" is bound to the connection model's "value".
			passwordView.Bind("value", ConnectionModel, "value", null);
			// If the descriptor is not a DataEntryConnectionTypeDescriptor, or its type matches no
			// case below, the label and contentValue binding stay as loaded from the nib.
			var connectionDescriptor = ConnectionTypeDescriptor as DataEntryConnectionTypeDescriptor;

			if (connectionDescriptor != null)
			{
				switch (connectionDescriptor.ConnectionType)
				{
					case DataEntryConnectionType.DriverLicence:
						{
							passwordViewLabel.StringValue = UIResources.lblDriverLicense + ":";
							// The driver licence number is stored under the entry's
							// "dataEntryPassword" key.
							passwordView.TextField.Bind("contentValue", ConnectionModel.DataEntry, "dataEntryPassword", null);
						}
						break;
					case DataEntryConnectionType.Membership:
						{
							passwordViewLabel.StringValue = UIResources.lblMembershipNumber + ":";
							// The membership number is stored under the entry's "dataEntryUrl"
							// key.
							passwordView.TextField.Bind("contentValue", ConnectionModel.DataEntry, "dataEntryUrl", null);
						}
						break;
					case DataEntryConnectionType.WalletSocialSecurity:
						{
							passwordViewLabel.StringValue = UIResources.lblSocialSecurityNumber + ":";
							// The social security number is stored under the entry's
							// "dataEntryDomain" key.
							passwordView.TextField.Bind("contentValue", ConnectionModel.DataEntry, "dataEntryDomain", null);
						}
						break;
				}
			}
		}
	}
}
