/*
 * Edits the contact metadata of a connection for company, customer, employee, team and the other
 * listed contact types, and has an asset variant that hides the general-settings frame and takes
 * the company from a second field. The constructor loads MetaInformation into the widgets, filling
 * the gender, prefix and country lists and, for non-assets, the contact-type and team lists. It
 * then sets visibility and button sensitivity through SetControlStates. SaveInConnection copies
 * the widgets back in three optional groups: base, address and communication. Type and team
 * changes are broadcast through OptionChangeManager, and OptionChanged applies such broadcasts and
 * frame toggles while muteEvents keeps the incoming change from being sent out again.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Extensions;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
namespace Client.Views.Connections.ContactSettings
{
    using UIHelper = Client.Helpers.UIHelper;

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
	#pragma warning disable CS0649 //The field is never assigned to
        [UI] private readonly Button butCredentials = default;
        [UI] private readonly ComboBox cbContactType = default;
        [UI] private readonly ComboBox cbTeam = default;
        [UI] private readonly Entry txtCompany = default;
        [UI] private readonly ListStore storeContactType = default;
        [UI] private readonly ListStore storeTeam = default;
        [UI] private readonly Frame frmGeneralSettings = default;
        #region General Settings Base
        [UI] private readonly Frame frameBaseInfo = default;
        [UI] private readonly Entry txtFirstName = default;
        [UI] private readonly Entry txtMiddleName = default;
        [UI] private readonly Entry txtLastName = default;
        [UI] private readonly Entry txtTitle = default;
        [UI] private readonly Entry txtCustomerNumberTitle = default;
        [UI] private readonly Entry txtCustomerNumber = default;
        [UI] private readonly ComboBox cbGender = default;
        [UI] private readonly ListStore storeGender = default;
        [UI] private readonly ComboBox cbPrefix = default;
        [UI] private readonly ListStore storePrefix = default;
        [UI] private readonly CheckButton chkBirthday = default;
        private readonly DateTimeSelector butBirthday;
        #endregion

        #region General Settings Address

        [UI] private readonly Frame frameAddressInfo = default;
        [UI] private readonly Label lblCompany1 = default;
        [UI] private readonly Entry txtCompany1 = default;
        [UI] private readonly Entry txtCity = default;
        [UI] private readonly Entry txtState = default;
        [UI] private readonly Entry txtZipCode = default;
        [UI] private readonly ComboBox cbCountry = default;
        [UI] private readonly ListStore storeCountry = default;
        [UI] private readonly TextView txtAddress = default;
        [UI] private readonly Button butViewMap = default;

        #endregion

        #region General Settings Communication

        [UI] private readonly Frame frameCommunicationInfo = default;
        [UI] private readonly Entry txtEmail = default;
        [UI] private readonly Entry txtPhone = default;
        [UI] private readonly Entry txtWorkPhone = default;
        [UI] private readonly Entry txtCell = default;
        [UI] private readonly Entry txtFax = default;
        [UI] private readonly Entry txtChat = default;
        [UI] private readonly Entry txtSkype = default;
        [UI] private readonly Entry txtWebsite = default;
        [UI] private readonly Button butEmailContact = default;
        [UI] private readonly Button butCallSkype = default;
        [UI] private readonly Button butOpenWebsite = default;

        #endregion

        #pragma warning restore CS0649
        /// <summary>
        /// Set by SetViewOnly. It is passed to the credentials editor together with the
        /// embedded-credentials edit mode.
        /// </summary>
        private bool isViewMode;
        /// <summary>
        /// Selects the asset layout: txtCompany1 holds the company, the contact-type and team lists
        /// are not loaded, and frmGeneralSettings is hidden.
        /// </summary>
        private bool  isAsset;
        /// <summary>
        /// Column of storeContactType that holds the descriptor. LoadContactTypes appends rows as
        /// image, name, descriptor, so columns 0 and 1 hold the image and the name.
        /// </summary>
        private const int CONTACTTYPE_VALUE_COLUMN = 2;
        /// <summary>
        /// True while OptionChanged moves the type or team combo, so OnContactTypeChanged and
        /// OnTeamChanged do not signal that change back out.
        /// </summary>
        private bool muteEvents;
        /// <summary>
        /// Companies and teams give an empty name. Otherwise the trimmed first and last names are
        /// joined with a space. If one of them is blank the other is used alone, and if both are
        /// blank the trimmed company text is used. For example, " Ann " and "" give "Ann".
        /// </summary>
        public string CurrentName {
            get {

                if (ConnectionType.ConnectionType == ContactConnectionType.Company
                    || ConnectionType.ConnectionType == ContactConnectionType.Team)
                {
                    return string.Empty;
                }

                if (string.IsNullOrEmpty(this.txtFirstName.Text.Trim()) && string.IsNullOrEmpty(this.txtLastName.Text.Trim()))
                {
                    return this.txtCompany.Text.Trim();
                }

                if (string.IsNullOrEmpty(this.txtFirstName.Text.Trim()))
                {
                    return this.txtLastName.Text.Trim();
                }

                if (string.IsNullOrEmpty(this.txtLastName.Text.Trim()))
                {
                    return this.txtFirstName.Text.Trim();
                }

                return $"{this.txtFirstName.Text.Trim()} {this.txtLastName.Text.Trim()}";
            }
        }

        #region Propreties

        private ContactTypeDescriptor ConnectionType {
            get
            {
                // Falls back to a new default descriptor when no row is selected, so this property
                // never returns null.
                var connectionType = WidgetUtils.GetSelectedValue<ContactTypeDescriptor>(cbContactType, CONTACTTYPE_VALUE_COLUMN);
                return connectionType ?? new ContactTypeDefaultDescriptor();
            }
        }
        /// <summary>
        /// Holds the contact credentials from LoadSettings through the credentials dialog until
        /// SaveInConnection. It is written back only with the base-info group.
        /// </summary>
        private global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo = new global::RemoteDesktopManager.AddOn.CredentialInfo();
        #endregion

        public ContactSettingsView(Connection connection, ConnectionEditMode connectionEditMode, bool isAsset = false) :
            base(connection, connectionEditMode, GetResourceLocation())
        {
            this.isAsset = isAsset;
            butBirthday = new DateTimeSelector(Builder.GetRawOwnedObject("butBirthday"));
            LoadSettings();

            this.butCredentials.Sensitive = Connection != null;

            this.SetControlStates();
        }
        /// <summary>
        /// Free text in the team combo's entry. It is stored separately from the linked team ID.
        /// </summary>
        private string ContactTeamLinkCustom
        {
            get => cbTeam.Entry.Text;
            set => cbTeam.Entry.Text = value;
        }

        private string ContactTeamLinkID
        {
            get
            {
                if (!(cbTeam.Model is ListStore store)) return null;
                if (!cbTeam.GetActiveIter(out var iter)) return null;
                // Column 1 of the team store holds the Connection. The result is null when no row
                // is active or the row holds no Connection.
                return (store.GetValue(iter, 1) as Connection)?.ID.ToString();
            }
            set
            {
                if (!(cbTeam.Model is ListStore store)) return;
                var id = value.ToGuid();
                // Selects the first row whose Connection ID matches, and returning true stops the
                // walk. If no row matches, the current selection stays.
                store.Foreach((model, _, iter) =>
                {
                    if (!(model.GetValue(iter, 1) is Connection connection)) return false;
                    if (connection.ID != id) return false;
                    cbTeam.SetActiveIter(iter);
                    return true;
                });
            }
        }

        public bool SaveInConnection(Connection connectionToSave, bool shouldSaveBaseInfo, bool shouldSaveAddressInfo, bool shouldSaveCommunicationInfo)
        {
            // A null target counts as success and nothing is written.
            if (connectionToSave == null) return true;
	        if (shouldSaveBaseInfo)
	        {
		        // Assets take the company from txtCompany1 and other contacts from txtCompany, the
		        // same fields LoadSettings fills.
		        connectionToSave.MetaInformation.Company = isAsset ? txtCompany1.Text : txtCompany.Text;
		        connectionToSave.MetaInformation.ContactType = ConnectionType.ConnectionType;
		        connectionToSave.MetaInformation.TeamLinkID = this.ContactTeamLinkID;
		        connectionToSave.MetaInformation.TeamLinkCustom = this.ContactTeamLinkCustom;

		        // When no gender row is active, the stored gender is left unchanged.
		        if (cbGender.GetActiveIter(out var iter))
		        {
			        connectionToSave.MetaInformation.Gender = (Gender)cbGender.Model.GetValue(iter, 1);
		        }

		        connectionToSave.MetaInformation.FirstName = txtFirstName.Text;
		        connectionToSave.MetaInformation.MiddleName = txtMiddleName.Text;
		        connectionToSave.MetaInformation.LastName = txtLastName.Text;
		        connectionToSave.MetaInformation.Prefix = cbPrefix.Entry.Text;
		        connectionToSave.MetaInformation.Title = txtTitle.Text;
		        connectionToSave.MetaInformation.CustomerNumber = txtCustomerNumber.Text;
		        // The birthday is stored as a short date string in the current culture only when
		        // its check box is on; otherwise it is cleared.
		        connectionToSave.MetaInformation.BirthdayDateTimeString =
			        chkBirthday.Active == true ? butBirthday.DateValue.ToShortDateString() : string.Empty;


		        connectionToSave.MetaInformation.FromContactCredentialInfo(credentialInfo);

		        // A label still equal to the default resource text is stored empty, so
		        // LoadSettings shows the current default again next time.
		        connectionToSave.MetaInformation.CustomerNumberLabel =
			        txtCustomerNumberTitle.Text == UIResources.lblCustomerNumber ? string.Empty : txtCustomerNumberTitle.Text;
	        }

	        if (shouldSaveAddressInfo)
	        {
		        connectionToSave.MetaInformation.Address = txtAddress.Buffer.Text;
		        connectionToSave.MetaInformation.ZipCode = txtZipCode.Text;
		        connectionToSave.MetaInformation.City = txtCity.Text;
		        connectionToSave.MetaInformation.State = txtState.Text;
		        connectionToSave.MetaInformation.Country = cbCountry.Entry.Text;
	        }

	        if (shouldSaveCommunicationInfo)
	        {
		        connectionToSave.MetaInformation.Phone = txtPhone.Text;
		        connectionToSave.MetaInformation.WorkPhone = txtWorkPhone.Text;
		        connectionToSave.MetaInformation.Fax = txtFax.Text;
		        connectionToSave.MetaInformation.Email = txtEmail.Text;
		        connectionToSave.MetaInformation.Cell = txtCell.Text;
		        // The same rule as the customer-number label: a chat label equal to the default
		        // Skype text is stored empty.
		        connectionToSave.MetaInformation.ChatLabel = txtChat.Text == UIResources.lblSkype ? string.Empty : txtChat.Text;
		        connectionToSave.MetaInformation.Skype = txtSkype.Text;
		        connectionToSave.MetaInformation.Website = txtWebsite.Text;
	        }

	        return true;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
	        return SaveInConnection(connectionToSave, true, true, true);
        }
        /// <summary>
        /// After the base call, the credentials button depends only on whether a Connection exists,
        /// and each action button depends only on whether its field has text.
        /// </summary>
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            isViewMode = true;
            this.butCredentials.Sensitive = Connection != null;
            butViewMap.Sensitive = !string.IsNullOrEmpty(txtAddress.Buffer.Text);
            butEmailContact.Sensitive = !string.IsNullOrEmpty(txtEmail.Text);
            butCallSkype.Sensitive = !string.IsNullOrEmpty(txtSkype.Text);
            butOpenWebsite.Sensitive = !string.IsNullOrEmpty(txtWebsite.Text);
        }

        #region IOptionChangeAware
        public void OptionChanged(string optionName, object option)
        {
            // Any option whose value has an unexpected type is ignored. Frame toggles only change
            // Sensitive and leave visibility to SetControlStates.
            switch (optionName)
            {
                case "ToggleBaseContactInfo":
                    if (option is bool shouldEnableBaseInfo) frameBaseInfo.Sensitive = shouldEnableBaseInfo;
                    break;
                case "ToggleCommunicationInfo":
                    if (option is bool shouldEnableCommunicationInfo) frameCommunicationInfo.Sensitive = shouldEnableCommunicationInfo;
                    break;
                case "ToggleAddressInfo":
                    if (option is bool shouldEnableAddressInfo) frameAddressInfo.Sensitive = shouldEnableAddressInfo;
                    break;
                case "TeamChanged":
                    if (option is string strTeam)
                    {
                        // Muting around the setter keeps OnTeamChanged from signalling the
                        // received team again.
                        muteEvents = true;
                        this.ContactTeamLinkID = strTeam;
                        muteEvents = false;
                    }
                    break;
                case "SelectedTypeChanged":
                    if (option is ContactTypeDescriptor descriptor)
                    {
                        muteEvents = true;
                        // Selects the row whose descriptor equals the received one. If no row
                        // matches, the selection stays as it was.
                        storeContactType.Foreach((model, _, iter) =>
                        {
                            if (!(model.GetValue(iter, CONTACTTYPE_VALUE_COLUMN) is ContactTypeDescriptor d)) return false;
                            if (!descriptor.Equals(d)) return false;
                            cbContactType.SetActiveIter(iter);
                            return true;
                        });
                        muteEvents = false;
                    }

                    break;
            }
        }
        #endregion


        private void LoadSettings()
        {
            // Without a Connection nothing is loaded, and the widgets keep their builder state.
            if (Connection == null) { return; }

            credentialInfo = Connection.MetaInformation.ToContactCredentialInfo();

            if (!string.IsNullOrEmpty(Connection.MetaInformation.BirthdayDateTimeString))
            {
                // Convert.ToDateTime parses with the current culture, the same culture
                // ToShortDateString used when saving. A string that does not parse throws here.
                butBirthday.Date = Convert.ToDateTime(Connection.MetaInformation.BirthdayDateTimeString);
                chkBirthday.Active = true;
            }
            else
            {
                // With no stored birthday the picker shows today's date but stays unchecked, so
                // saving writes an empty string.
                butBirthday.Date = DateTime.Now;
                chkBirthday.Active = false;
            }

            //Base Information
            txtFirstName.Text = Connection.MetaInformation.FirstName ?? string.Empty;
            txtMiddleName.Text = Connection.MetaInformation.MiddleName ?? string.Empty;
            txtLastName.Text = Connection.MetaInformation.LastName ?? string.Empty;
            txtTitle.Text = Connection.MetaInformation.Title ?? string.Empty;
            // An empty stored label shows the default customer-number label, which the focus-out
            // handler also restores.
            txtCustomerNumberTitle.Text = string.IsNullOrEmpty(Connection.MetaInformation.CustomerNumberLabel) ? UIResources.lblCustomerNumber : Connection.MetaInformation.CustomerNumberLabel;
            txtCustomerNumber.Text = Connection.MetaInformation.CustomerNumber ?? string.Empty;

            //Address Information
            txtCity.Text = Connection.MetaInformation.City ?? string.Empty;
            txtState.Text = Connection.MetaInformation.State ?? string.Empty;
            txtZipCode.Text = Connection.MetaInformation.ZipCode ?? string.Empty;
            txtAddress.Buffer.Text = Connection.MetaInformation.Address ?? string.Empty;

            //Communication Information
            txtEmail.Text = Connection.MetaInformation.Email ?? string.Empty;
            txtPhone.Text = Connection.MetaInformation.Phone ?? string.Empty;
            txtWorkPhone.Text = Connection.MetaInformation.WorkPhone ?? string.Empty;
            txtCell.Text = Connection.MetaInformation.Cell ?? string.Empty;
            txtFax.Text = Connection.MetaInformation.Fax ?? string.Empty;
            txtChat.Text = string.IsNullOrEmpty(Connection.MetaInformation.ChatLabel) ? UIResources.lblSkype : Connection.MetaInformation.ChatLabel;
            txtSkype.Text = Connection.MetaInformation.Skype ?? string.Empty;
            txtWebsite.Text = Connection.MetaInformation.Website ?? string.Empty;


            // gender
            WidgetUtils.PopulateLocalized<Gender>(cbGender,
                 value => value == Connection.MetaInformation.Gender);

            FillPrefix();
            FillCountry();

            // The team ID is applied only after LoadContactSessions has filled the team combo,
            // because the setter searches its rows.
            if (!isAsset)
            {
                LoadContactTypes();
                UIHelper.LoadContactSessions(cbTeam, null, ContactConnectionType.Team);
                this.ContactTeamLinkCustom = Connection.MetaInformation.TeamLinkCustom;
                this.ContactTeamLinkID = Connection.MetaInformation.TeamLinkID;
                txtCompany.Text = Connection.MetaInformation.Company ?? string.Empty;
            }
            else
            {
                txtCompany1.Text = Connection.MetaInformation.Company ?? string.Empty;
            }
        }

        /// <summary>
        /// The descriptors are sorted and then reversed, so the rows appear in descending order of
        /// the descriptors' own comparison.
        /// </summary>
        private void LoadContactTypes()
        {
            storeContactType.Clear();
            var descriptors = ContactTypeManager.Descriptors;
            Array.Sort(descriptors);
            Array.Reverse(descriptors);
            foreach (var descriptor in descriptors)
            {
                // Excluded types are skipped. The one exception is an existing connection that
                // already has that type, so its current type can still be shown and selected.
                if (ConnectionManager.IsExcludedType(descriptor) && (IsNew || descriptor.ConnectionType != Connection.MetaInformation.ContactType))
                    continue;

                var iter = this.storeContactType.AppendValues(descriptor.GetSmallImage().ToPixbuf(), descriptor.Name, descriptor);
                if (descriptor.ConnectionType == Connection.MetaInformation.ContactType)
                {
                    cbContactType.SetActiveIter(iter);
                }
            }
        }

        private void OnContactTypeChanged(object sender, EventArgs args)
        {
            // Signals the newly selected descriptor unless muted. Control states are refreshed
            // either way, so switching to Team hides the detail frames.
            if (!muteEvents) OptionChangeManager.SignalChanges(sender, "SelectedTypeChanged", WidgetUtils.GetSelectedValue<ContactTypeDescriptor>(cbContactType, CONTACTTYPE_VALUE_COLUMN));
            this.SetControlStates();
        }
        private void OnTeamChanged(object sender, EventArgs args)
        {
            if (!muteEvents) OptionChangeManager.SignalChanges(sender, "TeamChanged", this.ContactTeamLinkID);
        }

        private void SetControlStates()
        {
            // Team contacts hide the base, communication and address frames; every other type
            // shows them.
            var isNotTeam = ConnectionType?.ConnectionType != ContactConnectionType.Team;
            frameBaseInfo.Visible = frameCommunicationInfo.Visible = frameAddressInfo.Visible = isNotTeam;

            // Each action button is enabled only when its field has text. For example, an empty
            // email field disables the email button.
            butViewMap.Sensitive = !string.IsNullOrEmpty(txtAddress.Buffer.Text);
            butEmailContact.Sensitive = !string.IsNullOrEmpty(txtEmail.Text);
            butCallSkype.Sensitive = !string.IsNullOrEmpty(txtSkype.Text);
            butOpenWebsite.Sensitive = !string.IsNullOrEmpty(txtWebsite.Text);

            frmGeneralSettings.Visible = !isAsset;
            // In asset mode the general frame is hidden and the second company field and its label
            // are shown and editable.
            lblCompany1.Visible = txtCompany1.Visible = txtCompany1.Sensitive = isAsset;
        }
        /// <summary>
        /// Overload with the event-handler signature, so it can be connected to widget signals.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }
        private void FillPrefix()
	        {
		        // The prefix list is built from localized titles. A stored prefix that matches
		        // none of them is placed into the entry text as it is.
		        var prebuiltPrefix = new[] { BusinessResources.Title_Mr, BusinessResources.Title_Ms, BusinessResources.Title_Mrs, BusinessResources.Title_Miss, BusinessResources.Title_Dr };

		        WidgetUtils.PopulateFromList(cbPrefix, prebuiltPrefix,
			        value => value == Connection.MetaInformation.Prefix);

		        if (string.IsNullOrEmpty(cbPrefix.Entry.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.Prefix))
		        {
			        cbPrefix.Entry.Text = Connection.MetaInformation.Prefix;
		        }
	        }

        private void FillCountry()
        {

            // Selects the country whose name equals the stored one. A stored name not found in the
            // list is then written into the entry text directly.
            foreach (var countryInfo in CountryManager.Countries)
            {
                var iter = storeCountry.AppendValues(countryInfo.CountryName, countryInfo);
                if (Connection.MetaInformation.Country == countryInfo.CountryName)
                {
                    cbCountry.SetActiveIter(iter);
                }
            }

            if (string.IsNullOrEmpty(cbCountry.Entry.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.Country))
            {
                cbCountry.Entry.Text = Connection.MetaInformation.Country;
            }
        }

        private void OnCredentials(object sender, EventArgs args)
        {
            // The second argument is true when the view edits with embedded credentials or is
            // view-only.
            ContactTypeManager.EditContactCredentials(credentialInfo, ConnectionEditMode == ConnectionEditMode.EditWithEmbeddedCredentials || this.isViewMode);
        }

        private void OnBirthdayCheck(object sender, EventArgs args)
        {
            // The picker is enabled only when the box is checked and the box itself is sensitive.
            butBirthday.Sensitive = (chkBirthday.Active == true) && chkBirthday.Sensitive;
        }


        private void OnCustomerNumberTitleEditingDone(object sender, FocusOutEventArgs args)
        {
            // A blank or whitespace label reverts to the default on focus out, and saving then
            // stores it as empty.
            if (string.IsNullOrWhiteSpace(txtCustomerNumberTitle.Text))
            {
                txtCustomerNumberTitle.Text = UIResources.lblCustomerNumber;
            }
        }


        private void OnChatLabelEditingDone(object sender, FocusOutEventArgs args)
        {
            // A blank chat label reverts to the default Skype text on focus out.
            if (string.IsNullOrWhiteSpace(txtChat.Text))
            {
                txtChat.Text = UIResources.lblSkype;
            }
        }

        private void OnTextChanged(object sender, EventArgs args)
        {
            // Each text edit recomputes the action buttons' sensitivity.
            SetControlStates();
        }


        private void OnVisitWebsite(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(txtWebsite.Text);
        }

        private void OnEmail(object sender, EventArgs args)
        {
            // An empty address does nothing. Otherwise the subject and body come from the options
            // with the connection's variables replaced, and the email creation is logged against
            // the connection.
            if (string.IsNullOrEmpty(txtEmail.Text)) return;
            ProtocolHandlerHelper.MailTo(txtEmail.Text, VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToSubject, connection: Connection), VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToBody, connection: Connection));
            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_EmailCreatedForX, txtEmail.Text)), true);
        }

        private void OnMap(object sender, EventArgs args)
        {
            // A map needs the address text; the zip code and city are passed along even when
            // empty.
            if (string.IsNullOrEmpty(txtAddress.Buffer.Text))
                return;

            BusinessHelper.OpenMap(txtAddress.Buffer.Text, txtZipCode.Text, txtCity.Text);
        }

        private void OnSkype(object sender, EventArgs args)
        {
            // An empty Skype name does nothing.
            if (string.IsNullOrEmpty(txtSkype.Text)) return;
            ProtocolHandlerHelper.Skype(txtSkype.Text);
        }
    }
}
