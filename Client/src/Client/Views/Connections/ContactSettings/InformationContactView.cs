/*
 * Shows and edits the contact details stored in a connection's MetaInformation, split into base,
 * address and communication groups. The constructor loads the given connection into the widgets,
 * and Save or SaveInConnection later copies widget values back, group by group. The three
 * shouldSave flags, credentialInfo and birthdayDateTime are shared between loading, the event
 * handlers and saving. In view mode the size-group widgets are made insensitive. The action
 * buttons (map, e-mail, Skype, website) are enabled only while their source field has text, and
 * OptionChanged can enable or disable whole frames.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

#pragma warning disable 649

namespace Client.Views.Connections.ContactSettings
{
    public class InformationContactView : Grid, IConnectionSettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Set by the constructor and by LoadSettings whenever a non-null connection is loaded;
        /// SaveInConnection compares its ID with the target's to decide which credential info to
        /// write.
        /// </summary>
        public Connection Connection { get; set; }

        [Builder.Object] private readonly Frame frameAddressInfo;
        [Builder.Object] private readonly Frame frameBaseInfo;
        [Builder.Object] private readonly Frame frameCommunicationInfo;

        [Builder.Object] private readonly SizeGroup sgWidgets;

        [Builder.Object] private readonly Entry txtFirstName;
        [Builder.Object] private readonly Entry txtMiddleName;
        [Builder.Object] private readonly Entry txtLastName;
        [Builder.Object] private readonly Entry txtTitle;
        [Builder.Object] private readonly Entry txtCustomerNumberTitle;
        [Builder.Object] private readonly Entry txtCustomerNumber;
        [Builder.Object] private readonly Entry txtPrefix;
        [Builder.Object] private readonly ComboBox cbGender;
        [Builder.Object] private readonly ComboBox cbPrefix;
        [Builder.Object] private readonly CheckButton chkBirthday;
        [Builder.Object] private readonly Button butBirthday;
        [Builder.Object] private readonly Button butCredentials;
        [Builder.Object] private readonly Popover popOverDateSelection;
        [Builder.Object] private readonly Calendar calDateSelection;
        [Builder.Object] private readonly Entry txtCompany;
        [Builder.Object] private readonly Entry txtCity;
        [Builder.Object] private readonly Entry txtState;
        [Builder.Object] private readonly Entry txtZipCode;
        [Builder.Object] private readonly Entry txtCountry;
        [Builder.Object] private readonly ComboBox cbCountry;
        [Builder.Object] private readonly TextView txtAddress;
        [Builder.Object] private readonly Button butViewMap;
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtPhone;
        [Builder.Object] private readonly Entry txtWorkPhone;
        [Builder.Object] private readonly Entry txtCell;
        [Builder.Object] private readonly Entry txtFax;
        [Builder.Object] private readonly Entry txtSkype;
        [Builder.Object] private readonly Entry txtWebsite;
        [Builder.Object] private readonly Button butEmailContact;
        [Builder.Object] private readonly Button butCallSkype;
        [Builder.Object] private readonly Button butOpenWebsite;

        /// <summary>
        /// Credential details edited through OnCredentials and written back by SaveInConnection;
        /// LoadSettings replaces it with the loaded connection's info, or with null when no
        /// connection is given.
        /// </summary>
        private CredentialInfo credentialInfo = new ();
        /// <summary>
        /// Backs the calendar popover and the birthday button label; defaults to the current time
        /// when no birthday is stored.
        /// </summary>
        private DateTime birthdayDateTime;
        /// <summary>
        /// The three group flags start true and change only through the four-argument
        /// SaveInConnection overload; their values then stay for every later Save.
        /// </summary>
        private bool shouldSaveBaseInfo = true;
        private bool shouldSaveAddressInfo = true;
        private bool shouldSaveCommunicationInfo = true;
        private bool isViewMode;

        public InformationContactView(Connection connection, bool isViewMode) : this(connection, isViewMode, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ContactSettings/InformationContactView.cs"))
        {
        }

        /// <summary>
        /// Autoconnect must run first so the Builder.Object fields are filled before LoadSettings
        /// and SetControlStates use them.
        /// </summary>
        private InformationContactView(Connection connection, bool isViewMode, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Connection = connection;
            this.isViewMode = isViewMode;
            LoadSettings(Connection);
            SetControlStates();
        }

        public bool Save()
        {
            return SaveInConnection(Connection);
        }

        /// <summary>
        /// Sets which groups are written; because the flags are stored in fields, they also limit
        /// later calls to Save and the one-argument overload.
        /// </summary>
        public bool SaveInConnection(Connection connectionToSave, bool shouldSaveBaseInfo, bool shouldSaveAddressInfo, bool shouldSaveCommunicationInfo)
        {
            this.shouldSaveBaseInfo = shouldSaveBaseInfo;
            this.shouldSaveAddressInfo = shouldSaveAddressInfo;
            this.shouldSaveCommunicationInfo = shouldSaveCommunicationInfo;
            return SaveInConnection(connectionToSave);
        }

        public bool SaveInConnection(Connection connectionToSave)
        {
            // A null target writes nothing and still reports success.
            if (connectionToSave == null) return true;

            if (shouldSaveBaseInfo)
            {
                // Column 1 of the gender model holds the Gender value; with no active row the
                // stored gender is left unchanged.
                if (cbGender.GetActiveIter(out var iter))
                    connectionToSave.MetaInformation.Gender = (Gender)cbGender.Model.GetValue(iter, 1);

                connectionToSave.MetaInformation.FirstName = txtFirstName.Text;
                connectionToSave.MetaInformation.MiddleName = txtMiddleName.Text;
                connectionToSave.MetaInformation.LastName = txtLastName.Text;
                connectionToSave.MetaInformation.Prefix = txtPrefix.Text;
                connectionToSave.MetaInformation.Title = txtTitle.Text;
                connectionToSave.MetaInformation.CustomerNumber = txtCustomerNumber.Text;
                // The button label is the short date text set by LoadSettings or OnDaySelected, so
                // the stored string is in that format; an unchecked box clears the birthday.
                connectionToSave.MetaInformation.BirthdayDateTimeString = chkBirthday.Active ? butBirthday.Label : string.Empty;

                // When saving into a connection other than the one loaded, that connection's own
                // credential info is read and written back unchanged instead of the edited one;
                // the field is also replaced, so OnCredentials then works on that connection's
                // info.
                if (Connection == null || !Connection.ID.Equals(connectionToSave.ID))
                {
                    credentialInfo = connectionToSave.MetaInformation.ToContactCredentialInfo();
                }

                connectionToSave.MetaInformation.FromContactCredentialInfo(credentialInfo);

                // Leaving the default label text stores an empty label, so LoadSettings shows the
                // default again; any other text is stored as typed.
                connectionToSave.MetaInformation.CustomerNumberLabel = txtCustomerNumberTitle.Text == UIResources.lblCustomerNumber ? string.Empty : txtCustomerNumberTitle.Text;
            }

            if (shouldSaveAddressInfo)
            {
                connectionToSave.MetaInformation.Company = txtCompany.Text;
                connectionToSave.MetaInformation.Address = txtAddress.Buffer.Text;
                connectionToSave.MetaInformation.ZipCode = txtZipCode.Text;
                connectionToSave.MetaInformation.City = txtCity.Text;
                connectionToSave.MetaInformation.State = txtState.Text;
                connectionToSave.MetaInformation.Country = txtCountry.Text;
            }

            if (shouldSaveCommunicationInfo)
            {
                connectionToSave.MetaInformation.Phone = txtPhone.Text;
                connectionToSave.MetaInformation.WorkPhone = txtWorkPhone.Text;
                connectionToSave.MetaInformation.Fax = txtFax.Text;
                connectionToSave.MetaInformation.Email = txtEmail.Text;
                connectionToSave.MetaInformation.Cell = txtCell.Text;
                connectionToSave.MetaInformation.Skype = txtSkype.Text;
                connectionToSave.MetaInformation.Website = txtWebsite.Text;
            }

            return true;
        }

        public void LoadSettings(Connection connectionToLoad)
        {
            // When connectionToLoad is null this becomes null; the credentials button is then
            // disabled further down.
            credentialInfo = connectionToLoad?.MetaInformation.ToContactCredentialInfo();

            if (!string.IsNullOrEmpty(connectionToLoad?.MetaInformation.BirthdayDateTimeString))
            {
                // Convert.ToDateTime parses with the current culture, matching the
                // ToShortDateString text that SaveInConnection stores; a string it can't parse
                // throws out of this method.
                birthdayDateTime = Convert.ToDateTime(connectionToLoad.MetaInformation.BirthdayDateTimeString);
                chkBirthday.Active = true;
            }
            else
            {
                birthdayDateTime = DateTime.Now;
                chkBirthday.Active = false;
            }
            
            txtFirstName.Text = connectionToLoad?.MetaInformation.FirstName ?? string.Empty;
            txtMiddleName.Text = connectionToLoad?.MetaInformation.MiddleName ?? string.Empty;
            txtLastName.Text = connectionToLoad?.MetaInformation.LastName ?? string.Empty;
            txtTitle.Text = connectionToLoad?.MetaInformation.Title ?? string.Empty;
            // Cleared here so FillPrefix, which fills the box only while it is empty, takes the
            // stored prefix; FillCountry does the same for txtCountry.
            txtPrefix.Text = string.Empty;
            // An empty stored label shows the default resource text, the same text
            // SaveInConnection turns back into an empty label.
            txtCustomerNumberTitle.Text = string.IsNullOrEmpty(connectionToLoad?.MetaInformation.CustomerNumberLabel) ? UIResources.lblCustomerNumber : connectionToLoad.MetaInformation.CustomerNumberLabel;
            txtCustomerNumber.Text = connectionToLoad?.MetaInformation.CustomerNumber ?? string.Empty;
            butBirthday.Label = birthdayDateTime.ToShortDateString();
            txtCompany.Text = connectionToLoad?.MetaInformation.Company ?? string.Empty;
            txtCity.Text = connectionToLoad?.MetaInformation.City ?? string.Empty;
            txtState.Text = connectionToLoad?.MetaInformation.State ?? string.Empty;
            txtZipCode.Text = connectionToLoad?.MetaInformation.ZipCode ?? string.Empty;
            txtCountry.Text = string.Empty;
            txtAddress.Buffer.Text = connectionToLoad?.MetaInformation.Address ?? string.Empty;
            txtEmail.Text = connectionToLoad?.MetaInformation.Email ?? string.Empty;
            txtPhone.Text = connectionToLoad?.MetaInformation.Phone ?? string.Empty;
            txtWorkPhone.Text = connectionToLoad?.MetaInformation.WorkPhone ?? string.Empty;
            txtCell.Text = connectionToLoad?.MetaInformation.Cell ?? string.Empty;
            txtFax.Text = connectionToLoad?.MetaInformation.Fax ?? string.Empty;
            txtSkype.Text = connectionToLoad?.MetaInformation.Skype ?? string.Empty;
            txtWebsite.Text = connectionToLoad?.MetaInformation.Website ?? string.Empty;

            // With no connection, every field is left empty and the combo filling and
            // SetControlStates are skipped; the Connection property keeps its previous value.
            if (connectionToLoad == null)
            {
                butCredentials.Sensitive = false;
                return;
            }

            butCredentials.Sensitive = true;
            // Must be set before the Fill methods, which read the stored gender, prefix and
            // country through Connection.
            Connection = connectionToLoad;

            FillGender();
            FillPrefix();
            FillCountry();
            SetControlStates();
        }

        /// <summary>
        /// Updates only the button sensitivities directly; the size-group widgets follow isViewMode
        /// the next time SetControlStates runs.
        /// </summary>
        public void SetViewMode()
        {
            isViewMode = true;
            butCredentials.Sensitive = Connection != null;
            butViewMap.Sensitive = !string.IsNullOrEmpty(txtAddress.Buffer.Text);
            butEmailContact.Sensitive = !string.IsNullOrEmpty(txtEmail.Text);
            butCallSkype.Sensitive = !string.IsNullOrEmpty(txtSkype.Text);
            butOpenWebsite.Sensitive = !string.IsNullOrEmpty(txtWebsite.Text);
        }

        private void FillGender()
        {
            if (cbGender.Model is ListStore listStore) listStore.Clear();
            // The predicate marks the enum value equal to the stored gender, so that value ends up
            // selected.
            EnumHelper.PopulateLocalized<Gender>(cbGender, value => value == Connection.MetaInformation.Gender);
        }

        private void FillPrefix()
        {
            var listStore = cbPrefix.Model as ListStore;
            listStore?.Clear();

            foreach (var prefix in new[]
            {
                BusinessResources.Title_Mr,
                BusinessResources.Title_Ms,
                BusinessResources.Title_Mrs,
                BusinessResources.Title_Miss,
                BusinessResources.Title_Dr
            })
            {
                // If the model isn't a ListStore nothing is appended and TreeIter.Zero is used for
                // the selection.
                var iter = listStore?.AppendValues(prefix) ?? TreeIter.Zero;

                if (Connection.MetaInformation.Prefix == prefix)
                {
                    cbPrefix.SetActiveIter(iter);
                }
            }

            // Only copies the stored prefix when the entry is empty, which LoadSettings ensures by
            // clearing it beforehand.
            if (string.IsNullOrEmpty(txtPrefix.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.Prefix))
            {
                txtPrefix.Text = Connection.MetaInformation.Prefix;
            }
        }

        private void FillCountry()
        {
            var listStore = cbCountry.Model as ListStore;
            listStore?.Clear();

            // Selects the row whose name equals the stored country exactly; a stored country not
            // in the list still reaches txtCountry below.
            foreach (var countryInfo in CountryManager.Countries)
            {
                var iter = listStore?.AppendValues(countryInfo.CountryName) ?? TreeIter.Zero;

                if (Connection.MetaInformation.Country == countryInfo.CountryName)
                {
                    cbCountry.SetActiveIter(iter);
                }
            }

            if (string.IsNullOrEmpty(txtCountry.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.Country))
            {
                txtCountry.Text = Connection.MetaInformation.Country;
            }
        }

        private void OnCredentials(object sender, EventArgs args)
        {
            // Passes the shared credentialInfo and the view-mode flag; SaveInConnection later
            // writes credentialInfo into the connection.
            ContactTypeManager.EditContactCredentials(credentialInfo, isViewMode);
        }

        private void OnBirthday(object sender, EventArgs args)
        {
            // The calendar opens on the current birthday value, or on the current time when none
            // was stored.
            calDateSelection.Date = birthdayDateTime;
            popOverDateSelection.RelativeTo = butBirthday;
            popOverDateSelection.Show();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // Updates both the backing value and the label; the label text is what
            // SaveInConnection stores.
            birthdayDateTime = calDateSelection.Date;
            butBirthday.Label = birthdayDateTime.ToShortDateString();
            popOverDateSelection.Hide();
        }

        private void OnBirthdayCheck(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnTextChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnVisitWebsite(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(txtWebsite.Text);
        }

        private void OnEmail(object sender, EventArgs args)
        {
            // An empty address does nothing; otherwise the default subject and body options have
            // their variables replaced for this connection before the mail is opened, and the
            // action is logged.
            if (string.IsNullOrEmpty(txtEmail.Text)) return;

            ProtocolHandlerHelper.MailTo(txtEmail.Text, VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToSubject, false, false, Connection, 0, false, false, true), VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToBody, false, false, Connection, 0, false, false, true));

            // The log entry is filed under the current data source and the connection's
            // repository, with the address in the message.
            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_EmailCreatedForX, txtEmail.Text)));
        }

        private void OnMap(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtAddress.Buffer.Text)) return;
            // Zip code and city are passed along, but only the address text is required.
            BusinessHelper.OpenMap(txtAddress.Buffer.Text, txtZipCode.Text, txtCity.Text);
        }

        private void OnSkype(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtSkype.Text)) return;
            ProtocolHandlerHelper.Skype(txtSkype.Text);
        }

        private void SetControlStates()
        {
            // Every widget in the size group is disabled in view mode and enabled otherwise.
            sgWidgets.Widgets.ForEach(widget => widget.Sensitive = !isViewMode);

            // Also follows the check button's own sensitivity, so the date button stays disabled
            // whenever the check button is disabled, even if it is checked.
            butBirthday.Sensitive = chkBirthday.Active && chkBirthday.Sensitive;
            butViewMap.Sensitive = !string.IsNullOrEmpty(txtAddress.Buffer.Text);
            butEmailContact.Sensitive = !string.IsNullOrEmpty(txtEmail.Text);
            butCallSkype.Sensitive = !string.IsNullOrEmpty(txtSkype.Text);
            butOpenWebsite.Sensitive = !string.IsNullOrEmpty(txtWebsite.Text);
        }
        
        /// <summary>
        /// Only bool values for the three known option names are applied; other names or value
        /// types are ignored. Disabling a frame doesn't stop Save from writing its fields.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "ToggleBaseContactInfo":
                    if (option is bool b)
                        frameBaseInfo.Sensitive = b;
                    break;
                case "ToggleCommunicationInfo":
                    if (option is bool b1)
                        frameCommunicationInfo.Sensitive = b1;
                    break;
                case "ToggleAddressInfo":
                    if (option is bool b2)
                        frameAddressInfo.Sensitive = b2;
                    break;
            }
        }
    }
}
