/*
 * Edits the contact details held in a connection's MetaInformation, and serves as the editor for
 * nine contact types plus asset entries. The constructor loads the stored values into the widgets
 * and then sets their visibility. SaveInConnection writes the values back, either all sections or
 * only the base, address and communication sections the caller asks for. Other views send
 * OptionChanged notifications that enable sections, sync the selected team or switch the contact
 * type, and switching the type reruns SetControlStates. The muteEvents flag stops a team selection
 * pushed in from outside from being broadcast again through OnTeamChanged.
 */
using System;
using Daldevel.IdentityModel.OAuth;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Rpc;
using Daldevel.Server.ApiWrapper.ApiResults.Group;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Views.Connections.ContactSettings
{
    /// <summary>
    /// One view serves every listed descriptor; it tells the contact types apart only through
    /// ConnectionContactType.
    /// </summary>
    [EditorForTypeDescriptor(typeof(ContactTypeCompanyDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeCustomerDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeDefaultDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeEmployeeDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeFamilyDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeSupplierDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeSupportDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeSiteDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeTeamDescriptor))]
    public class ContactSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// The constructor does not set this, so it holds the enum default until a
        /// SelectedTypeChanged notification arrives. It decides which sections and link combos are
        /// visible and what CurrentName returns.
        /// </summary>
        public ContactConnectionType ConnectionContactType { get; set; }

        /// <summary>
        /// Both combos also accept free text. Their models keep the linked contact Connection in
        /// column 1, which the link ID properties read and match.
        /// </summary>
        [UI] private ComboBox cbTeam = null;
        [UI] private ComboBox cbCompany = null;
        [UI] private Label lblCompany = null;
        [UI] private Label lblTeam = null;
        [UI] private ListStore storeContactType = null;
        [UI] private ListStore storeTeam = null;


        [UI] private Frame frmGeneralSettings = null;
        [UI] private Frame frameBaseInfo = null;
        [UI] private Entry txtFirstName = null;
        [UI] private Entry txtMiddleName = null;
        [UI] private Entry txtLastName = null;
        [UI] private Entry txtTitle = null;
        [UI] private Entry txtCustomerNumberTitle = null;
        [UI] private Entry txtCustomerNumber = null;
        [UI] private ComboBox cbGender = null;
        [UI] private ListStore storeGender = null;
        [UI] private ComboBox cbPrefix = null;
        [UI] private ListStore storePrefix = null;
        [UI] private CheckButton chkBirthday = null;
        /// <summary>
        /// Not bound by [UI]; the constructor wraps the raw builder object before LoadSettings sets
        /// its date.
        /// </summary>
        private DateTimeSelector butBirthday = null;

        [UI] private Frame frameAddressInfo = null;
        [UI] private Entry txtCity = null;
        [UI] private Entry txtState = null;
        [UI] private Entry txtZipCode = null;
        [UI] private ComboBox cbCountry = null;
        [UI] private ListStore storeCountry = null;
        [UI] private TextView txtAddress = null;
        [UI] private Button butViewMap = null;


        [UI] private Frame frameCommunicationInfo= null;
        [UI] private Entry txtEmail = null;
        [UI] private Entry txtPhone = null;
        [UI] private Entry txtWorkPhone = null;
        [UI] private Entry txtCell = null;
        [UI] private Entry txtFax = null;
        [UI] private Entry txtChat = null;
        [UI] private Entry txtSkype = null;
        [UI] private Entry txtWebsite = null;
        [UI] private Button butEmailContact = null;
        [UI] private Button butCallSkype = null;
        [UI] private Button butOpenWebsite = null;
        [UI] private Button butTelHomePhone = null;
        [UI] private Button butTelWorkPhone = null;
        [UI] private Button butTelMobile = null;
        
        /// <summary>
        /// When true, the company is kept only as free text, the team and company lists are not
        /// loaded, and the general settings frame is hidden.
        /// </summary>
        private readonly bool isAsset;
        /// <summary>
        /// Set only while OptionChanged applies a team ID from outside, so the resulting selection
        /// change is not signalled back out.
        /// </summary>
        private bool muteEvents;

        /// <summary>
        /// A plain contact, not an asset.
        /// </summary>
        public ContactSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode) :
            this(engine, connection, connectionEditMode, false)
        {
        }

        public ContactSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode, bool isAsset)
            : base(engine, connection, connectionEditMode)
        {
            this.isAsset = isAsset;
            this.butBirthday = new DateTimeSelector(Builder.GetRawOwnedObject("butBirthday"));
            
            // Loading must come first, because SetControlStates enables the action buttons based
            // on field contents.
            this.LoadSettings();
            this.SetControlStates();
        }

    #region Properties
        
        /// <summary>
        /// Inputs are trimmed, so whitespace-only names count as empty. For example, first "Ann"
        /// and last "  " gives "Ann", both blank gives the company entry text, and Site or Team
        /// types always give an empty string.
        /// </summary>
        public string CurrentName =>
            this.ConnectionContactType switch
        {
            ContactConnectionType.Site or ContactConnectionType.Team => string.Empty,
            _ when string.IsNullOrEmpty(this.txtFirstName.Text.Trim()) && string.IsNullOrEmpty(this.txtLastName.Text.Trim()) => this.cbCompany.Entry.Text.Trim(),
            _ when string.IsNullOrEmpty(this.txtFirstName.Text.Trim()) => this.txtLastName.Text.Trim(),
            _ when string.IsNullOrEmpty(this.txtLastName.Text.Trim()) => this.txtFirstName.Text.Trim(),
            _ => $"{this.txtFirstName.Text.Trim()} {this.txtLastName.Text.Trim()}"
        };
        
        /// <summary>
        /// The text as shown in the company entry, whether typed or taken from a selected row; it
        /// is saved as MetaInformation.Company.
        /// </summary>
        private string CompanyLinkCustom { get => cbCompany.Entry.Text; set => cbCompany.Entry.Text = value; }
        
        /// <summary>
        /// Null when the combo has no ListStore or no row is active, for example when the company
        /// was typed in. Otherwise it returns the linked connection's ID as a string.
        /// </summary>
        private string CompanyLinkID
        {
            get
            {
                if (cbCompany.Model is not ListStore model || !cbCompany.GetActiveIter(out var iter)) return null;
                return ((model.GetValue(iter, 1) as Business.Connection)?.ID)?.ToString();
            }
            set => SetCBLinkID(cbCompany, value);
        }
        
        /// <summary>
        /// Team counterpart of CompanyLinkCustom and CompanyLinkID, saved as TeamLinkCustom and
        /// TeamLinkID.
        /// </summary>
        private string ContactTeamLinkCustom { get => cbTeam.Entry.Text; set => cbTeam.Entry.Text = value; }
        private string ContactTeamLinkID
        {
            get
            {
                if (cbTeam.Model is not ListStore model || !cbTeam.GetActiveIter(out var iter)) return null;
                return ((model.GetValue(iter, 1) as Business.Connection)?.ID)?.ToString();
            }
            set => SetCBLinkID(cbTeam, value);
        }

    #endregion

    #region BaseConnectionViewMethod

        /// <summary>
        /// A null connection returns true with nothing written, and every path returns true.
        /// Sections whose flag is false leave their stored values untouched.
        /// </summary>
        public bool SaveInConnection(Business.Connection connectionToSave, bool shouldSaveBaseInfo, bool shouldSaveAddressInfo, bool shouldSaveCommunicationInfo)
        {
            if (connectionToSave == null) return true;

            if (shouldSaveBaseInfo)
            {
                // The free text and the link ID are saved side by side; the ID is null when the
                // entry does not match a selected list row.
                connectionToSave.MetaInformation.TeamLinkID = this.ContactTeamLinkID;
                connectionToSave.MetaInformation.TeamLinkCustom = this.ContactTeamLinkCustom;
                connectionToSave.MetaInformation.CompanyLinkID = this.CompanyLinkID;
                connectionToSave.MetaInformation.Company = this.CompanyLinkCustom;
                connectionToSave.MetaInformation.CustomerNumber = this.txtCustomerNumber.Text;
                // The stored gender is overwritten only when a row is active; column 1 of the
                // gender model holds the enum value.
                if (this.cbGender.GetActiveIter(out var iter))
                {
                    connectionToSave.MetaInformation.Gender = (Gender)this.cbGender.Model.GetValue(iter, 1);
                }
                connectionToSave.MetaInformation.FirstName = this.txtFirstName.Text;
                connectionToSave.MetaInformation.MiddleName = this.txtMiddleName.Text;
                connectionToSave.MetaInformation.LastName = this.txtLastName.Text;
                connectionToSave.MetaInformation.Prefix = this.cbPrefix.Entry.Text;
                connectionToSave.MetaInformation.Title = this.txtTitle.Text;
                // Stored as a short date string in the current culture, or as empty when the box
                // is unchecked; LoadSettings parses it back with Convert.ToDateTime.
                connectionToSave.MetaInformation.BirthdayDateTimeString = this.chkBirthday.Active ? this.butBirthday.DateValue.ToShortDateString() : string.Empty;
                // Saving the default label as empty lets LoadSettings show the current default
                // again; it mirrors the check in LoadSettings.
                connectionToSave.MetaInformation.CustomerNumberLabel = this.txtCustomerNumberTitle.Text == UIResources.lblCustomerNumber ? string.Empty : this.txtCustomerNumberTitle.Text;
            }

            if (shouldSaveAddressInfo)
            {
                connectionToSave.MetaInformation.Address = this.txtAddress.Buffer.Text;
                connectionToSave.MetaInformation.ZipCode = this.txtZipCode.Text;
                connectionToSave.MetaInformation.City = this.txtCity.Text;
                connectionToSave.MetaInformation.State = this.txtState.Text;
                connectionToSave.MetaInformation.Country = this.cbCountry.Entry.Text;
            }
            
            if (shouldSaveCommunicationInfo)
            {
                connectionToSave.MetaInformation.Phone = this.txtPhone.Text;
                connectionToSave.MetaInformation.WorkPhone = this.txtWorkPhone.Text;
                connectionToSave.MetaInformation.Fax = this.txtFax.Text;
                connectionToSave.MetaInformation.Email = this.txtEmail.Text;
                connectionToSave.MetaInformation.Cell = this.txtCell.Text;
                // Same round trip as the customer number label: the default Skype label is stored
                // as empty.
                connectionToSave.MetaInformation.ChatLabel = this.txtChat.Text == UIResources.lblSkype ? string.Empty : this.txtChat.Text;
                connectionToSave.MetaInformation.Skype = this.txtSkype.Text;
                connectionToSave.MetaInformation.Website = this.txtWebsite.Text;
            }

            return true;
        }
        
        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // A full save writes all three sections.
            return SaveInConnection(connectionToSave, true, true, true);
        }

        /// <summary>
        /// After the base view-only setup, the edit mode is changed and the map, email, Skype and
        /// website buttons are enabled again according to whether their fields have text.
        /// </summary>
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            this.ConnectionEditMode = ConnectionEditMode.AddEditOverride;
            
            this.butViewMap.Sensitive = !string.IsNullOrEmpty(this.txtAddress.Buffer.Text);
            this.butEmailContact.Sensitive = !string.IsNullOrEmpty(this.txtEmail.Text);
            this.butCallSkype.Sensitive = !string.IsNullOrEmpty(this.txtSkype.Text);
            this.butOpenWebsite.Sensitive = !string.IsNullOrEmpty(this.txtWebsite.Text);
        }

    #endregion
    #region IOptionChangeAware

        /// <summary>
        /// Unknown option names are ignored, and so is a payload of the wrong type for its name.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "ToggleBaseContactInfo":
                    if (option is bool b)
                    {
                        this.frameBaseInfo.Sensitive = b;
                    }
                    break;
                case "ToggleCommunicationInfo":
                    if (option is bool c)
                    {
                        this.frameCommunicationInfo.Sensitive = c;
                    }
                    break;
                case "ToggleAddressInfo":
                    if (option is bool a)
                    {
                        this.frameAddressInfo.Sensitive = a;
                    }
                    break;
                case "TeamChanged":
                    if (option is string teamId)
                    {
                        // Selecting the row fires the team combo's change, and without the flag
                        // OnTeamChanged would signal TeamChanged again to the sender.
                        this.muteEvents = true;
                        this.ContactTeamLinkID = teamId;
                        this.muteEvents = false;
                    }
                    break;
                // Switching the contact type changes which frames and combos are shown, so the
                // control states are recalculated.
                case "SelectedTypeChanged":
                    if (option is ContactTypeDescriptor descriptor)
                    {
                        this.ConnectionContactType = descriptor.ConnectionType;
                        this.SetControlStates();
                    }
                    break;
            }
        }

    #endregion

        private void LoadSettings()
        {
            // Without a connection the widgets keep their builder defaults and no lists are
            // filled.
            if (this.Connection == null) return;
            if (!string.IsNullOrEmpty(this.Connection.MetaInformation.BirthdayDateTimeString))
            {
                // Convert.ToDateTime parses using the current culture and throws on a string it
                // cannot parse.
                this.butBirthday.Date = Convert.ToDateTime(this.Connection.MetaInformation.BirthdayDateTimeString);
                this.chkBirthday.Active = true;
            }
            else
            {
                // With no stored birthday the picker starts at the current date and stays disabled
                // until the box is checked.
                this.butBirthday.Date = DateTime.Now;
                this.chkBirthday.Active = false;
            }

            this.txtFirstName.Text = this.Connection.MetaInformation.FirstName ?? string.Empty;
            this.txtMiddleName.Text = this.Connection.MetaInformation.MiddleName ?? string.Empty;
            this.txtLastName.Text = this.Connection.MetaInformation.LastName ?? string.Empty;
            this.txtTitle.Text = this.Connection.MetaInformation.Title ?? string.Empty;
            // An empty stored label shows the localized default text instead; SaveInConnection
            // turns that default back into an empty value.
            this.txtCustomerNumberTitle.Text = string.IsNullOrEmpty(this.Connection.MetaInformation.CustomerNumberLabel) ? UIResources.lblCustomerNumber : this.Connection.MetaInformation.CustomerNumberLabel;
            this.txtCustomerNumber.Text = this.Connection.MetaInformation.CustomerNumber ?? string.Empty;
            this.txtCity.Text = this.Connection.MetaInformation.City ?? string.Empty;
            this.txtState.Text = this.Connection.MetaInformation.State ?? string.Empty;
            this.txtZipCode.Text = this.Connection.MetaInformation.ZipCode ?? string.Empty;
            this.txtAddress.Buffer.Text = this.Connection.MetaInformation.Address ?? string.Empty;

            this.txtEmail.Text = this.Connection.MetaInformation.Email ?? string.Empty;
            this.txtPhone.Text = this.Connection.MetaInformation.Phone ?? string.Empty;
            this.txtWorkPhone.Text = this.Connection.MetaInformation.WorkPhone ?? string.Empty;
            this.txtCell.Text = this.Connection.MetaInformation.Cell ?? string.Empty;
            this.txtFax.Text = this.Connection.MetaInformation.Fax ?? string.Empty;
            this.txtChat.Text = string.IsNullOrEmpty(this.Connection.MetaInformation.ChatLabel) ? UIResources.lblSkype : this.Connection.MetaInformation.ChatLabel;
            this.txtSkype.Text = this.Connection.MetaInformation.Skype ?? string.Empty;
            this.txtWebsite.Text = this.Connection.MetaInformation.Website ?? string.Empty;

            // Fills the gender combo with localized enum values and selects the one equal to the
            // stored gender.
            WidgetUtils.PopulateLocalized<Gender>(this.cbGender, gender => gender == this.Connection.MetaInformation.Gender);
            this.FillPrefix();
            this.FillCountry();
            
            if (this.isAsset)
            {
                // Assets keep the company as free text only; with no list loaded, CompanyLinkID
                // reads null on save.
                this.cbCompany.Entry.Text = this.Connection.MetaInformation.Company ?? string.Empty;                
            }
            else
            {
                // The list must be loaded before the link ID is assigned, since SetCBLinkID
                // searches the model for the matching row. The custom text is set first, so a row
                // selected afterwards sets the final entry content.
                UIHelper.LoadContactSessions(this.cbTeam, this.Engine, connectionType:ContactConnectionType.Team);
                this.ContactTeamLinkCustom = this.Connection.MetaInformation.TeamLinkCustom;
                this.ContactTeamLinkID = this.Connection.MetaInformation.TeamLinkID;
                
                UIHelper.LoadContactSessions(this.cbCompany, this.Engine, connectionType:ContactConnectionType.Company);
                this.CompanyLinkCustom = this.Connection.MetaInformation.Company;
                this.CompanyLinkID = this.Connection.MetaInformation.CompanyLinkID;
            }
        }
        
        /// <summary>
        /// Sends the current team link ID, null when no row is selected, to the other views
        /// listening for TeamChanged.
        /// </summary>
        private void OnTeamChanged(object sender, EventArgs args)
        {
            // While wee update the combo list, we don't want to trigger an event as it could trigger another update and crash the app.
            if (!this.muteEvents)
                OptionChangeManager.SignalChanges(sender, "TeamChanged", this.ContactTeamLinkID);
        }

        /// <summary>
        /// Walks the model and selects the first row whose column-1 connection has the given ID;
        /// returning true stops the GTK walk. Rows without a connection are skipped, and when
        /// nothing matches the selection and entry text stay as they were.
        /// </summary>
        private void SetCBLinkID(ComboBox comboBox, string value)
        {
            if (comboBox.Model is not ListStore model) return;
            var guid = value.ToGuid();
            model.Foreach((_, _, iter) =>
            {
                if (model.GetValue(iter, 1) is not Business.Connection conn) return false;
                if (conn.ID != guid) return false;

                comboBox.SetActiveIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Visibility rules: for Team the three info frames and the team combo are hidden; for
        /// Company both link combos are hidden; every other type shows all of them.
        /// </summary>
        private void SetControlStates()
        {
            this.frameBaseInfo.Visible = this.frameCommunicationInfo.Visible = this.frameAddressInfo.Visible = this.ConnectionContactType != ContactConnectionType.Team;
            this.lblCompany.Visible = this.cbCompany.Visible = this.ConnectionContactType != ContactConnectionType.Company;
            this.lblTeam.Visible = this.cbTeam.Visible = this.ConnectionContactType != ContactConnectionType.Company && this.ConnectionContactType != ContactConnectionType.Team;
            this.frameBaseInfo.Visible = this.frameCommunicationInfo.Visible = this.frameAddressInfo.Visible = this.ConnectionContactType != ContactConnectionType.Team;

            // Each action button is enabled only while its source field has text, so empty
            // addresses or numbers are never sent.
            this.butViewMap.Sensitive = !string.IsNullOrEmpty(this.txtAddress.Buffer.Text);
            this.butEmailContact.Sensitive = !string.IsNullOrEmpty(this.txtEmail.Text);
            this.butCallSkype.Sensitive = !string.IsNullOrEmpty(this.txtSkype.Text);
            this.butOpenWebsite.Sensitive = !string.IsNullOrEmpty(this.txtWebsite.Text);
            this.butTelHomePhone.Sensitive = !string.IsNullOrEmpty(this.txtPhone.Text);
            this.butTelWorkPhone.Sensitive = !string.IsNullOrEmpty(this.txtWorkPhone.Text);
            this.butTelMobile.Sensitive = !string.IsNullOrEmpty(this.txtCell.Text);
            // Assets do not show the general settings frame.
            this.frmGeneralSettings.Visible = !this.isAsset;
        }
        
        /// <summary>
        /// Signal-handler overload that the builder can connect directly; it ignores its arguments.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Offers five localized titles and selects the one equal to the stored prefix. A stored
        /// prefix not in the list, such as "Prof", is put into the entry as free text.
        /// </summary>
        private void FillPrefix()
        {
            var values = new string[]
            {
                BusinessResources.Title_Mr,
                BusinessResources.Title_Ms, 
                BusinessResources.Title_Mrs,
                BusinessResources.Title_Miss,
                BusinessResources.Title_Dr,
            };
            WidgetUtils.PopulateFromList(this.cbPrefix, values, value => value == this.Connection.MetaInformation.Prefix);
            
            if (string.IsNullOrEmpty(this.cbPrefix.Entry.Text) && !string.IsNullOrEmpty(this.Connection.MetaInformation.Prefix))
            {
                this.cbPrefix.Entry.Text = this.Connection.MetaInformation.Prefix;
            }
        }
        
        /// <summary>
        /// Appends each country with its name in column 0 and its info object in column 1,
        /// selecting the row whose name equals the stored country. It appends without clearing, so
        /// it relies on being called once per load.
        /// </summary>
        private void FillCountry()
        {
            foreach (var countryInfo in CountryManager.Countries)
            {
                var iter = this.storeCountry.AppendValues(countryInfo.CountryName, countryInfo);
                if (this.Connection.MetaInformation.Country == countryInfo.CountryName)
                {
                    this.cbCountry.SetActiveIter(iter);
                }
            }
            
            // A stored country name not found in the list is kept as free text in the entry.
            if (string.IsNullOrEmpty(this.cbCountry.Entry.Text) && !string.IsNullOrEmpty(this.Connection.MetaInformation.Country))
            {
                this.cbCountry.Entry.Text = this.Connection.MetaInformation.Country;
            }
        }

        private void OnBirthdayCheck(object sender, EventArgs args)
        {
            // Also requires the checkbox itself to be sensitive, so the picker stays disabled when
            // the whole form is read-only.
            this.butBirthday.Sensitive = this.chkBirthday.Active && this.chkBirthday.Sensitive;
        }

        private void OnCustomerNumberTitleEditingDone(object sender, FocusOutEventArgs args)
        {
            // A blank or whitespace label is reset to the default when focus leaves, which matches
            // what SaveInConnection stores as empty.
            if (string.IsNullOrWhiteSpace(this.txtCustomerNumberTitle.Text))
            {
                this.txtCustomerNumberTitle.Text = UIResources.lblCustomerNumber;
            }
        }

        private void OnChatLabelEditingDone(object sender, FocusOutEventArgs args)
        {
            if (string.IsNullOrWhiteSpace(this.txtChat.Text))
            {
                this.txtChat.Text = UIResources.lblSkype;
            }
        }

        /// <summary>
        /// Any edit to a watched field reruns SetControlStates, so the action buttons follow field
        /// contents as the user types.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnVisitWebsite(object sender, EventArgs args)
        {
            // Reached only through the website button, which SetControlStates enables only when
            // the website field has text.
            WebBrowserService.OpenBrowser(this.txtWebsite.Text);
        }

        private void OnCallNumber(object sender, EventArgs args)
        {
            string number;
            // The sender identifies which of the three phone buttons was pressed; any other sender
            // does nothing.
            if (sender.Equals(this.butTelMobile))
            {
                number = this.txtCell.Text;
            }
            else if (sender.Equals(this.butTelWorkPhone))
            {
                number = this.txtWorkPhone.Text;
            }
            else if (sender.Equals(this.butTelHomePhone))
            {
                number = this.txtPhone.Text;
            }
            else
            {
                return;
            }
            ProtocolHandlerHelper.Tel(number);
        }

        private void OnEmail(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtEmail.Text)) return;
            // The subject and body come from the global mail options, with variables replaced for
            // this connection before the mail client opens.
            ProtocolHandlerHelper.MailTo(this.txtEmail.Text,
                VariableManager.ReplaceVariables(this.Engine, OptionManager.Options.DefaultMailToSubject, false, false, this.Connection, 0, true),
                                         VariableManager.ReplaceVariables(this.Engine, OptionManager.Options.DefaultMailToBody, false, false, this.Connection, 0, true));
            // Records in the connection's log that an email was created for this address.
            LogManager.LogConnectionInformation(this.Engine, new LogConnectionInformationInfo(this.Connection, ConnectionManager.DataSourceID, this.Connection.RepositoryID,  string.Format(BusinessResources.LogMessage_EmailCreatedForX, this.txtEmail.Text)), true);
        }

        private void OnMap(object sender, EventArgs args)
        {
            // Does nothing without an address; the zip code and city are passed on even when
            // empty.
            if (string.IsNullOrEmpty(this.txtAddress.Buffer.Text)) return;
            BusinessHelper.OpenMap(this.txtAddress.Buffer.Text, this.txtZipCode.Text, this.txtCity.Text);
        }

        private void OnSkype(object sender, EventArgs args)
        {
            // Does nothing when no Skype name is entered.
            if (string.IsNullOrEmpty(this.txtSkype.Text)) return;
            ProtocolHandlerHelper.Skype(this.txtSkype.Text);
        }
    }
}
