/*
 * Provides one editor for three data-entry kinds: driver license, membership and social security
 * number. The constructor uses CommonConnectionType to choose the label caption and which wallet
 * field fills the masked password entry. SaveInConnection uses the same switch to write the entry
 * back to the matching field.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(DataEntryDriverLicenseConnectionTypeDescriptor))]
    [System.ComponentModel.EditorForTypeDescriptor(typeof(DataEntryMembershipConnectionTypeDescriptor))]
    [System.ComponentModel.EditorForTypeDescriptor(typeof(DataEntrySocialSecurityNumberConnectionTypeDescriptor))]
    public class WalletDataEntrySettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Label lblWalletType;
        private readonly PasswordEntry txtWallet;

        public WalletDataEntrySettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // The visibility button is built from the builder object first, and the password entry
            // is then given that same button.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"));
            txtWallet = new PasswordEntry(Builder.GetRawOwnedObject("txtWallet"), Builder.GetObject("butVisibility") as Button)
            {
                TouchConnection = Connection
            };

            // For connections that are not DataEntry, the label and password keep their builder
            // defaults.
            if(Connection.ConnectionType != ConnectionType.DataEntry)
                return;

            // Kinds other than these three match no case, so the label and password are left as
            // built.
            switch (Connection.DataEntry.CommonConnectionType())
            {
                case DataEntryConnectionType.DriverLicense:
                    lblWalletType.Text = UIResources.lblDriverLicense;
                    txtWallet.Password = Connection.DataEntry.WalletDriverLicense;
                    break;
                case DataEntryConnectionType.Membership:
                    lblWalletType.Text = UIResources.lblMembershipNumber;
                    txtWallet.Password = Connection.DataEntry.WalletMembership;
                    break;
                case DataEntryConnectionType.SocialSecurityNumber:
                    lblWalletType.Text = UIResources.lblSocialSecurityNumber;
                    txtWallet.Password = Connection.DataEntry.WalletSocialSecurityNumber;
                    break;
            }
        }

        /// <summary>
        /// The kind is read from connectionToSave, not from the loaded Connection. For any other
        /// kind nothing is written, and the method still returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            //Password
            switch (connectionToSave.DataEntry.CommonConnectionType())
            {
                case DataEntryConnectionType.DriverLicense:
                    connectionToSave.DataEntry.WalletDriverLicense = txtWallet.Password;
                    break;
                case DataEntryConnectionType.Membership:
                    connectionToSave.DataEntry.WalletMembership = txtWallet.Password;
                    break;
                case DataEntryConnectionType.SocialSecurityNumber:
                    connectionToSave.DataEntry.WalletSocialSecurityNumber = txtWallet.Password;
                    break;
            }

            return true;
        }
    }

}
