/*
 * Edits one wallet value of a data-entry connection through a single password-style entry. The
 * constructor uses the connection's common data-entry subtype to choose which of three wallet
 * fields to load and which label text to show. SaveInConnection uses the same subtype mapping to
 * write the entry's text back into that field.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryMembershipConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(DataEntrySocialSecurityNumberConnectionTypeDescriptor))]
    public class WalletDataEntrySettingsView : BaseConnectionSettingsView
    {
        #region Builder Attributes

        [UI] private readonly Label lblWalletType;

        #endregion

        private readonly PasswordEntry txtWallet;

        public WalletDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"));
            // The entry wraps the builder's txtWallet object and is paired with the same
            // butVisibility button wrapped on the line above.
            this.txtWallet = new PasswordEntry(Builder.GetRawOwnedObject("txtWallet"), Builder.GetObject("butVisibility") as Button) { TouchConnection = Connection };

            // For any other connection type, the label and entry stay as the builder created them.
            if (Connection.ConnectionType == ConnectionType.DataEntry)
            {
                // A subtype outside these three cases loads no value and leaves the label text
                // unchanged.
                switch (Connection.DataEntry.CommonConnectionType())
                {
                    case DataEntryConnectionType.DriverLicense:
                        this.lblWalletType.Text = UIResources.lblDriverLicense;
                        this.txtWallet.Password = Connection.DataEntry.WalletDriverLicense;
                        break;
                    case DataEntryConnectionType.Membership:
                        this.lblWalletType.Text = UIResources.lblMembershipNumber;
                        this.txtWallet.Password = Connection.DataEntry.WalletMembership;
                        break;
                    case DataEntryConnectionType.SocialSecurity:
                        this.lblWalletType.Text = UIResources.lblSocialSecurityNumber;
                        this.txtWallet.Password = Connection.DataEntry.WalletSocialSecurityNumber;
                        break;
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The type is read from connectionToSave, not from Connection, so the entry text goes
            // into whichever field matches the saved connection's subtype.
            switch (connectionToSave.DataEntry.CommonConnectionType())
            {
                case DataEntryConnectionType.DriverLicense:
                    connectionToSave.DataEntry.WalletDriverLicense = this.txtWallet.Password;
                    break;
                case DataEntryConnectionType.Membership:
                    connectionToSave.DataEntry.WalletMembership = this.txtWallet.Password;
                    break;
                case DataEntryConnectionType.SocialSecurity:
                    connectionToSave.DataEntry.WalletSocialSecurityNumber = this.txtWallet.Password;
                    break;
            }

            // Returns true in every case, including unmatched subtypes where nothing is written.
            return true;
        }
    }
}
