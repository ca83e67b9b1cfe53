/*
 * Edits the credit card part of a data entry. The constructor wraps ten card fields in
 * PasswordEntry objects that share one visibility button, appends the date format to two labels,
 * and runs LoadSettings. LoadSettings fills the card-type list and the owner combo first, then
 * copies the stored values in. The date handlers are attached only after loading, so values set
 * while loading raise no OnDateChanged call. The owner is kept twice: as the text typed in the
 * combo's entry, and as the ID of the contact connection selected in the combo's model.
 * SaveInConnection copies everything back, or blanks the card fields when the entry has no
 * CreditCard type.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{

    [EditorForTypeDescriptor(typeof(DataEntryCreditCardConnectionTypeDescriptor))]
    public class CreditCardDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Appended to cardTypeStore by LoadSettings. The card type is read and written through the
        /// combo's entry text, so a value not in this list is still kept.
        /// </summary>
        private static readonly string[] CREDIT_CARD_TYPES = { "American Express", "Diner's Club", "Discover", "JCB", "MasterCard", "Visa" };

        [UI] private readonly ComboBox cbCreditCardOwner;
        [UI] private readonly ComboBox cbCardType;
        [UI] private readonly ListStore cardTypeStore;
        [UI] private readonly Label lblValidFrom;
        [UI] private readonly Label lblExpiration;
        [UI] private readonly Entry txtBank;
        [UI] private readonly Entry txtCustomerServicePhone;
        [UI] private readonly Entry txtInternationalServicePhone;

        /// <summary>
        /// These entries are not bound by the builder; the constructor wraps each raw builder
        /// object.
        /// </summary>
        private readonly PasswordEntry txtCardNumber;
        private readonly PasswordEntry txtValidFromMonth;
        private readonly PasswordEntry txtValidFromYear;
        private readonly PasswordEntry txtExpirationMonth;
        private readonly PasswordEntry txtExpirationYear;
        private readonly PasswordEntry txtCVC;
        private readonly PasswordEntry txtPIN;
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtVerifiedBy;
        private readonly PasswordEntry txtSecureCode;

        public CreditCardDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // All ten entries below receive this same visibility button.
            var visibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"));
            // IsSensitiveOnly is set on every card field except the PIN and the password.
            txtCardNumber = new PasswordEntry(Builder.GetRawOwnedObject("txtCardNumber"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };
            txtValidFromMonth = new PasswordEntry(Builder.GetRawOwnedObject("txtValidFromMonth"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };
            txtValidFromYear = new PasswordEntry(Builder.GetRawOwnedObject("txtValidFromYear"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };
            txtExpirationMonth = new PasswordEntry(Builder.GetRawOwnedObject("txtExpirationMonth"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };
            txtExpirationYear = new PasswordEntry(Builder.GetRawOwnedObject("txtExpirationYear"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };
            txtCVC = new PasswordEntry(Builder.GetRawOwnedObject("txtCVC"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };
            txtPIN = new PasswordEntry(Builder.GetRawOwnedObject("txtPIN"), visibilityButton) { TouchConnection = Connection };
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), visibilityButton) { TouchConnection = Connection };
            txtVerifiedBy = new PasswordEntry(Builder.GetRawOwnedObject("txtVerifiedBy"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };
            txtSecureCode = new PasswordEntry(Builder.GetRawOwnedObject("txtSecureCode"), visibilityButton) { TouchConnection = Connection, IsSensitiveOnly = true };

            // Adds the date format resource in parentheses after the existing label text.
            this.lblValidFrom.Text += $" ({UIResources.lblCreditCardDateFormat})";
            this.lblExpiration.Text += $" ({UIResources.lblCreditCardDateFormat})";

            LoadSettings();
            // Subscribed after LoadSettings, so filling the fields does not call the handler.
            txtValidFromMonth.Changed += OnDateChanged;
            txtValidFromYear.Changed += OnDateChanged;
            txtExpirationMonth.Changed += OnDateChanged;
            txtExpirationYear.Changed += OnDateChanged;
        }

        private string CreditCardOwnerCustom
        {
            // The free text typed in the owner combo's entry, whether or not a contact is
            // selected.
            get => this.cbCreditCardOwner.Entry.Text;
            set => this.cbCreditCardOwner.Entry.Text = value;
        }

        /// <summary>
        /// Column 1 of the owner combo's ListStore holds Connection objects.
        /// </summary>
        private string CreditCardOwnerLinkID
        {
            get
            {
                // An empty string comes back when the model is not a ListStore, when no row is
                // active, or when the active row's column 1 is not a Connection. Otherwise the
                // linked connection's ID is returned as a string.
                if (this.cbCreditCardOwner.Model is not ListStore model ||
                    !this.cbCreditCardOwner.GetActiveIter(out var iter) ||
                    model.GetValue(iter, 1) is not Connection c)
                {
                    return string.Empty;
                }

                return c.ID.ToString();
            }
            set
            {
                if (this.cbCreditCardOwner.Model is not ListStore store)
                {
                    return;
                }

                var id = value.ToGuid();

                // GTK stops Foreach when the callback returns true, so the first row whose
                // Connection ID matches becomes active. With no match, the current selection is
                // left unchanged.
                store.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, 1) is not Connection c)
                    {
                        return false;
                    }

                    if (c.ID != id)
                    {
                        return false;
                    }

                    this.cbCreditCardOwner.SetActiveIter(iter);
                    return true;
                });
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // These two lines run before the type check, so every save clears UnsafeCreditCardPin
            // and sets CreditCardHideSensitive, whichever branch follows.
            connectionToSave.DataEntry.UnsafeCreditCardPin = string.Empty;
            connectionToSave.DataEntry.CreditCardHideSensitive = true;

            // With no CreditCard type info the card fields are blanked and true is returned.
            // CreditCardOwnerLinkID, the issuing bank and both service phones are not cleared in
            // this branch.
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.CreditCard) == null)
            {
                connectionToSave.DataEntry.CreditCardOwner = string.Empty;
                connectionToSave.DataEntry.CreditCardNumber = string.Empty;
                connectionToSave.DataEntry.CreditCardSecurity = string.Empty;
                connectionToSave.DataEntry.CreditCardExpirationMonth = string.Empty;
                connectionToSave.DataEntry.CreditCardExpirationYear = string.Empty;
                connectionToSave.DataEntry.CreditCardType = string.Empty;
                connectionToSave.DataEntry.CreditCardPin = string.Empty;
                connectionToSave.DataEntry.CreditCardPassword = string.Empty;
                connectionToSave.DataEntry.CreditCardVerifiedBy = string.Empty;
                connectionToSave.DataEntry.CreditCardSecureCode = string.Empty;
                connectionToSave.DataEntry.CreditCardValidFromMonth = string.Empty;
                connectionToSave.DataEntry.CreditCardValidFromYear = string.Empty;
                return true;
            }

            connectionToSave.DataEntry.CreditCardOwner = this.CreditCardOwnerCustom;
            connectionToSave.DataEntry.CreditCardOwnerLinkID = this.CreditCardOwnerLinkID;
            // Read from the combo's entry buffer, so a typed card type is saved as well as a
            // listed one.
            connectionToSave.DataEntry.CreditCardType = cbCardType.Entry.Buffer.Text;
            connectionToSave.DataEntry.CreditCardNumber = txtCardNumber.Password;
            connectionToSave.DataEntry.CreditCardValidFromMonth = txtValidFromMonth.Password;
            connectionToSave.DataEntry.CreditCardValidFromYear = txtValidFromYear.Password;
            connectionToSave.DataEntry.CreditCardExpirationMonth = txtExpirationMonth.Password;
            connectionToSave.DataEntry.CreditCardExpirationYear = txtExpirationYear.Password;
            connectionToSave.DataEntry.CreditCardSecurity = txtCVC.Password;
            connectionToSave.DataEntry.CreditCardPin = txtPIN.Password;
            connectionToSave.DataEntry.CreditCardPassword = txtPassword.Password;
            connectionToSave.DataEntry.CreditCardVerifiedBy = txtVerifiedBy.Password;
            connectionToSave.DataEntry.CreditCardSecureCode = txtSecureCode.Password;
            connectionToSave.DataEntry.CreditCardIssuingBank = txtBank.Text;
            connectionToSave.DataEntry.CreditCardCustomerServicePhone = txtCustomerServicePhone.Text;
            connectionToSave.DataEntry.CreditCardInternationalServicePhone = txtInternationalServicePhone.Text;

            return true;
        }

        /// <summary>
        /// Rows must exist before the owner is restored, because the CreditCardOwnerLinkID setter
        /// only searches rows already in the combo's model.
        /// </summary>
        private void LoadSettings()
        {
            // Appends on each call, so the list holds the six types once only if this runs once
            // per view.
            CREDIT_CARD_TYPES.ForEach((value) => cardTypeStore.AppendValues(value));

            UIHelper.LoadContactSessions(this.cbCreditCardOwner, this.Engine);

            CreditCardOwnerCustom = Connection.DataEntry.CreditCardOwner;
            // Selects the contact row whose Connection ID equals the stored link ID.
            CreditCardOwnerLinkID = Connection.DataEntry.CreditCardOwnerLinkID;
            cbCardType.Entry.Buffer.Text = Connection.DataEntry.CreditCardType;
            txtCardNumber.Password = Connection.DataEntry.CreditCardNumber;
            txtValidFromMonth.Password = Connection.DataEntry.CreditCardValidFromMonth;
            txtValidFromYear.Password = Connection.DataEntry.CreditCardValidFromYear;
            txtExpirationMonth.Password = Connection.DataEntry.CreditCardExpirationMonth;
            txtExpirationYear.Password = Connection.DataEntry.CreditCardExpirationYear;
            txtCVC.Password = Connection.DataEntry.CreditCardSecurity;
            txtPIN.Password = Connection.DataEntry.CreditCardPin;
            txtPassword.Password = Connection.DataEntry.CreditCardPassword;
            txtVerifiedBy.Password = Connection.DataEntry.CreditCardVerifiedBy;
            txtSecureCode.Password = Connection.DataEntry.CreditCardSecureCode;
            txtBank.Text = Connection.DataEntry.CreditCardIssuingBank;
            txtCustomerServicePhone.Text = Connection.DataEntry.CreditCardCustomerServicePhone;
            txtInternationalServicePhone.Text = Connection.DataEntry.CreditCardInternationalServicePhone;
        }

        #region Events

        private void OnBrowseContact(object sender, EventArgs args)
        {
            // Receives the owner combo itself, not a copy of its text.
            ActionManager.BrowseContacts(this.Engine, this.cbCreditCardOwner);
        }

        private void OnDateChanged(object sender, EventArgs args)
        {
        }

        #endregion
    }
}
