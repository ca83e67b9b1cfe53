/*
 * Edits the credit-card part of a data entry connection. The constructor wraps ten builder widgets
 * in PasswordEntry controls that share one visibility button, and it appends a date-format hint to
 * the two date labels. It then calls LoadSettings and hooks the four date fields' Changed events.
 * LoadSettings fills the card-type list and the owner combo with contacts, then copies stored
 * values into the widgets. SaveInConnection copies them back, or clears the card fields if the
 * CreditCard type was removed. The owner is kept both as free text and as a contact ID, which the
 * CreditCardOwnerLinkID property reads and selects through the combo's ListStore rows.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Utils;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryCreditCardConnectionTypeDescriptor))]
    public class CreditCardDataEntrySettingsView : BaseConnectionSettingsView
    {
        // The columns UIHelper.LoadContactSessions fills: the contact name, then the contact.
        private enum ContactCol { Name, Connection }

        /// <summary>
        /// Owner combo with an entry. Its typed text is the owner name, and its model rows, laid
        /// out as ContactCol, carry the linkable contacts.
        /// </summary>
        [UI] private readonly ComboBox cbCreditCardOwner;

        /// <summary>
        /// Card-type combo with an entry. Its text is saved as-is, so a value outside the list can
        /// be stored.
        /// </summary>
        [UI] private readonly ComboBox cbCardType;

        /// <summary>
        /// Model of the card-type list, filled from CREDIT_CARD_TYPES in LoadSettings.
        /// </summary>
        [UI] private readonly ListStore cardTypeStore;
        
        /// <summary>
        /// Label that gets the date-format hint appended in the constructor.
        /// </summary>
        [UI] private readonly global::Gtk.Label lblValidFrom;
        
        [UI] private readonly global::Gtk.Label lblExpiration;

        [UI] private readonly Entry txtBank;

        [UI] private readonly Entry txtCustomerServicePhone;

        [UI] private readonly Entry txtInternationalServicePhone;

        /// <summary>
        /// The ten PasswordEntry fields below are created in the constructor from raw builder
        /// objects, not injected by the UI attribute.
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

        public CreditCardDataEntrySettingsView(ConnectionEngine engine, Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) 
            : base(engine, connection, connectionEditMode)
        {
            // The same visibility button is passed to every PasswordEntry created below.
            var butPasswordVisibility = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"));
            // IsSensitiveOnly is set on the card number, dates, CVC, verified-by and secure-code
            // entries, but not on PIN or password.
            txtCardNumber = new PasswordEntry(Builder.GetRawOwnedObject("txtCardNumber"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };

            txtValidFromMonth = new PasswordEntry(Builder.GetRawOwnedObject("txtValidFromMonth"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };

            txtValidFromYear = new PasswordEntry(Builder.GetRawOwnedObject("txtValidFromYear"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };

            txtExpirationMonth = new PasswordEntry(Builder.GetRawOwnedObject("txtExpirationMonth"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };

            txtExpirationYear = new PasswordEntry(Builder.GetRawOwnedObject("txtExpirationYear"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };

            txtCVC = new PasswordEntry(Builder.GetRawOwnedObject("txtCVC"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };

            // Unlike most entries here, PIN and password do not set IsSensitiveOnly.
            txtPIN = new PasswordEntry(Builder.GetRawOwnedObject("txtPIN"), butPasswordVisibility)
            {
                TouchConnection = Connection,
            };

            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility)
            {
                TouchConnection = Connection,
            };

            txtVerifiedBy = new PasswordEntry(Builder.GetRawOwnedObject("txtVerifiedBy"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };

            txtSecureCode = new PasswordEntry(Builder.GetRawOwnedObject("txtSecureCode"), butPasswordVisibility)
            {
                TouchConnection = Connection,
                IsSensitiveOnly = true
            };
            
            // The format hint from UIResources is appended in parentheses after the label's
            // existing text.
            lblValidFrom.Text += $" ({UIResources.lblCreditCardDateFormat})";
            lblExpiration.Text += $" ({UIResources.lblCreditCardDateFormat})";

            // Runs before the Changed subscriptions below, so the values it writes into the date
            // fields are not delivered to OnDateChanged.
            LoadSettings();

            txtValidFromMonth.Changed += OnDateChanged;
            txtValidFromYear.Changed += OnDateChanged;
            txtExpirationMonth.Changed += OnDateChanged;
            txtExpirationYear.Changed += OnDateChanged;
        }

        /// <summary>
        /// Free-text owner name, read from and written to the combo's entry.
        /// </summary>
        string CreditCardOwnerCustom
        {
            get => cbCreditCardOwner.Entry.Text;
            set => cbCreditCardOwner.Entry.Text = value;
        }

        /// <summary>
        /// ID of the selected contact as a string, or empty when no contact row is selected.
        /// </summary>
        string CreditCardOwnerLinkID
        {
            get
            {
                // Returns empty when the model is not a ListStore or no row is active.
                if (cbCreditCardOwner.Model is not ListStore store ||
                    !cbCreditCardOwner.GetActiveIter(out var iter))
                {
                    return string.Empty;
                }

                // A row whose contact column is not a Connection also yields an empty string.
                var contact = store.GetValue(iter, (int) ContactCol.Connection) as Connection;
                if (contact == null)
                {
                    return string.Empty;
                }

                return contact.ID.ToString();
            }
            // Selects the first row whose contact ID matches the value. If no row matches, or the
            // model is not a ListStore, the selection is left as it was.
            set
            {
                if (cbCreditCardOwner.Model is not ListStore store)
                {
                    return;
                }

                // The string is converted with ToGuid so it can be compared against each contact's
                // ID.
                var id = value.ToGuid();

                store.Foreach((model, _, iter) =>
                {
                    var contact = model.GetValue(iter, (int) ContactCol.Connection) as Connection;

                    if (contact == null)
                    {
                        return false;
                    }

                    if (contact.ID != id)
                    {
                        return false;
                    }
                    
                    cbCreditCardOwner.SetActiveIter(iter);
                    // Returning true stops the Foreach at the first match; returning false moves
                    // on to the next row.
                    return true;
                });
            }
        }

        /// <summary>
        /// Names offered in the card-type list, appended once by LoadSettings.
        /// </summary>
        private readonly static string[] CREDIT_CARD_TYPES = new[]
        {
            "American Express",
            "Diner's Club",
            "Discover",
            "JCB",
            "MasterCard",
            "Visa"
        };

        /// <summary>
        /// Always returns true. The first two assignments apply in both branches: the unsafe PIN
        /// copy is emptied and sensitive fields are marked hidden.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.DataEntry.UnsafeCreditCardPin = string.Empty;
            connectionToSave.DataEntry.CreditCardHideSensitive = true;

            // When the card type has been removed from the entry, the card fields are cleared.
            // Bank, phones and the owner link keep their stored values.
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.CreditCard) == null)
            {
                // CreditCard has been deleted from the type list, so clear the values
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

            // The typed owner text and the selected contact's ID are stored independently, so the
            // text need not match the linked contact.
            connectionToSave.DataEntry.CreditCardOwner = CreditCardOwnerCustom;
            connectionToSave.DataEntry.CreditCardOwnerLinkID = CreditCardOwnerLinkID;
            // Read from the entry buffer, so a typed card type not in the list is saved too.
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
        /// Order matters: the list rows and contact rows are loaded first, so that setting the
        /// owner link can find and select a matching row.
        /// </summary>
        void LoadSettings()
        {
            // Called only from the constructor, so the fixed names are appended once.
            CREDIT_CARD_TYPES.ForEach(value => cardTypeStore.AppendValues(value));
            // Fills the owner combo with contacts from Engine, using the column layout that
            // ContactCol describes.
            UIHelper.LoadContactSessions(cbCreditCardOwner, Engine);
            CreditCardOwnerCustom = Connection.DataEntry.CreditCardOwner;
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

        /// <summary>
        /// Hands the owner combo to the contact browser.
        /// </summary>
        void OnBrowseContact(object sender, EventArgs args)
        {
            ActionManager.BrowseContacts(cbCreditCardOwner);
        }

        void OnDateChanged(object sender, EventArgs args)
        {
        }
    }
}
