/*
 * Edits the credential settings of a credential-resolver connection in a GTK form: LoadSettings
 * copies the connection's Credentials into combo boxes, entries and check buttons,
 * SaveInConnection validates through CanSave and writes the widgets back, and OnBrowseAccounts
 * logs in with the current form values so the user can pick an account. Each ListStore-backed
 * combo keeps display text in column 0 and the stored value, an enum or a Connection, in column 1.
 * Small properties read those values back and fall back to a default, null or an exception when
 * nothing is active. The authentication credential mode chooses between an AAM credential
 * connection and a username/password pair, optionally with an RSA code appended to the password.
 * The constructor runs LoadSettings before SetControlState, most change handlers call
 * SetControlState again, and selectedAccountID carries the picked account ID from browsing to
 * saving.
 */
using System;
using System.Linq;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Daldevel.RemoteDesktopManager.Managers.RegistrationManager;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.CyberArkCredentialResolverConnectionTypeDescriptor))]
    public partial class CyberArkCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Constants

        /// <summary>
        /// Column of every combo ListStore here that holds the localized display text; the Foreach
        /// in LoadSettings writes it with the literal 0.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        /// <summary>
        /// Column that holds the typed value behind each row, an enum member or a Connection; every
        /// getter casts what it reads here, so rows must be appended as (text, value) pairs.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion Constants

        #region Variables

        /// <summary>
        /// Fields marked Builder.Object are widgets and stores bound from the builder UI by name,
        /// so each field name must match an object ID in that definition.
        /// </summary>
        [Builder.Object] private readonly Label lblTitle;

        [Builder.Object] private readonly Grid gridInvalidLicense;
        [Builder.Object] private readonly Image imgInvalidLicense;
        [Builder.Object] private readonly Notebook notebookSettings;
        [Builder.Object] private readonly Entry txtWebServiceURL;
        [Builder.Object] private readonly Entry txtVirtualDirectory;

        [Builder.Object] private readonly ComboBox cbVersion;
        [Builder.Object] private readonly ListStore storeVersion;

        [Builder.Object] private readonly ComboBox cbAuthenticationMode;
        [Builder.Object] private readonly ListStore storeAuthenticationMode;

        [Builder.Object] private readonly ComboBox cbAuthenticationCredentialMode;
        [Builder.Object] private readonly ListStore storeAuthenticationCredentialMode;
        [Builder.Object] private readonly CheckButton chkUseMyAccount;
        [Builder.Object] private readonly Entry txtUsername;
        /// <summary>
        /// Not bound by attribute: the constructor wraps the raw builder object "txtPassword" in a
        /// PasswordEntry, so this is only set after the constructor body starts.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Builder.Object] private readonly Entry txtRSASecurIDUserVaultSearch;
        [Builder.Object] private readonly CheckButton chkAppendRSACodeToPassword;

        [Builder.Object] private readonly ComboBox cbRSASecurIDCredential;
        [Builder.Object] private readonly ListStore storeRSASecurID;

        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;

        [Builder.Object] private readonly ComboBox cbAuthenticationCredentials;
        [Builder.Object] private readonly ListStore storeAuthenticationCredentials;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Button butBrowseAccounts;

        [Builder.Object] private readonly ComboBox cbDomainSearchMethod;
        [Builder.Object] private readonly ListStore storeDomainSearchMethod;

        [Builder.Object] private readonly ComboBox cbDomainField;
        [Builder.Object] private readonly ListStore storeDomainField;
        [Builder.Object] private readonly Entry txtCustomDomainField;

        [Builder.Object] private readonly CheckButton chkAskForReason;
        [Builder.Object] private readonly CheckButton chkAskForTicketNumber;
        [Builder.Object] private readonly Entry txtTicketingSystem;

        [Builder.Object] private readonly ComboBox cbRSASecurIDSource;
        [Builder.Object] private readonly ListStore storeRSASecurIDSource;

        /// <summary>
        /// Throws when no RSA source row is active, unlike RsaSecurIDCredentialSource below, which
        /// falls back to Database; CanSave and the typed-credentials branch of OnBrowseAccounts use
        /// this throwing variant.
        /// </summary>
        private Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource RSASecurIDCredentialSource
        {
            get
            {
                if (!cbRSASecurIDSource.GetActiveIter(out var iter))
                    throw new Exception("RSASecureIDSource empty");
                return (Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource)storeRSASecurIDSource.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        [Builder.Object] private readonly SizeGroup sgAccountSettings;
        [Builder.Object] private readonly SizeGroup sgAuthenticationMode;
        [Builder.Object] private readonly SizeGroup sgAccountSelection;
        [Builder.Object] private readonly SizeGroup sgSAML;
        [Builder.Object] private readonly SizeGroup sgRSATop;
        [Builder.Object] private readonly SizeGroup sgCredentialMode;

        //Labels with fixed sizes
        [Builder.Object] private readonly Label lblUsername;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Label lblAuthenticationMode;
        [Builder.Object] private readonly Label lblRSASecurIDSource;
        [Builder.Object] private readonly Label lblAccount;
        [Builder.Object] private readonly Label lblDomainField;
        [Builder.Object] private readonly Label lblTicketingSystem;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Account ID chosen in the account picker; loaded from CyberArkAccountID, replaced only by
        /// OnBrowseAccounts, and saved unless chkAlwaysPromptWithList is active. Typing into
        /// txtAccount does not change it.
        /// </summary>
        private string selectedAccountID;

        #endregion Properties

        #region Constructors

        public CyberArkCredentialSettingsView(ConnectionEngine engine, Connection credentialConnection, ConnectionEditMode connectionEditMode) : base(engine, credentialConnection, connectionEditMode)
        {
            // The error image for the unlicensed banner is rendered from an SVG resource and
            // converted to a Pixbuf for the GTK Image.
            this.imgInvalidLicense.Pixbuf = Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgLargeImage(SvgNames.Error, Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.All).ToPixbuf();

            // The visibility button is built from the raw builder object and no reference to it is
            // kept here.
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"));
            // TouchConnection ties the password entry to the connection being edited.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = this.Connection };

            // The warning text is set whether or not the module is licensed; what the user sees is
            // decided by gridInvalidLicense.Visible below.
            this.lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(Daldevel.RemoteDesktopManager.Business.ProductLicense.ProductTypes.ModuleCyberArkCredentialResolver);

            var licensed = RegistrationManager.IsLicensed(Daldevel.RemoteDesktopManager.Business.ProductLicense.ProductTypes.ModuleCyberArkCredentialResolver);

            // When unlicensed the banner grid is shown and the whole settings notebook is made
            // insensitive, so none of the fields can be edited.
            this.gridInvalidLicense.Visible = !licensed;
            this.notebookSettings.Sensitive = licensed;

            // LoadSettings must run before SetControlState so control enabling is computed from
            // the loaded values rather than from empty widgets.
            LoadSettings();
            SetControlState();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Selected AAM credential connection, or null when no row is active or the value column
        /// does not hold a Connection.
        /// </summary>
        private Connection AAMConnection
        {
            get
            {
                if (!this.cbAuthenticationCredentials.GetActiveIter(out var iter))
                    return null;
                return this.storeAuthenticationCredentials.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
            }
        }

        /// <summary>
        /// Selected static-credential connection used as the RSA code source, or null under the
        /// same conditions as AAMConnection.
        /// </summary>
        private Connection RSASecurIDConnection
        {
            get
            {
                if (!this.cbRSASecurIDCredential.GetActiveIter(out var iter))
                    return null;
                return this.storeRSASecurID.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
            }
        }

        /// <summary>
        /// Falls back to Push when no authentication mode row is active, so callers never see an
        /// unset value.
        /// </summary>
        private Daldevel.RemoteDesktopManager.CyberArkAuthenticationMode AuthenticationMode
        {
            get
            {
                if (!this.cbAuthenticationMode.GetActiveIter(out var iter))
                    return Daldevel.RemoteDesktopManager.CyberArkAuthenticationMode.Push;
                return (Daldevel.RemoteDesktopManager.CyberArkAuthenticationMode)this.storeAuthenticationMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Collapses the stored version to two values: PrivilegeCloud stays PrivilegeCloud and
        /// every other member, WebServices for example, becomes CyberArkPrivilegeVault. With no
        /// active row the result is also CyberArkPrivilegeVault.
        /// </summary>
        private Daldevel.RemoteDesktopManager.CyberArkApiVersion APIVersion
        {
            get
            {
                if (!this.cbVersion.GetActiveIter(out var iter))
                    return Daldevel.RemoteDesktopManager.CyberArkApiVersion.CyberArkPrivilegeVault;
                return (Daldevel.RemoteDesktopManager.CyberArkApiVersion)this.storeVersion.GetValue(iter, COMBOBOX_COLUMN_VALUE) == Daldevel.RemoteDesktopManager.CyberArkApiVersion.PrivilegeCloud ?
                    Daldevel.RemoteDesktopManager.CyberArkApiVersion.PrivilegeCloud :
                    Daldevel.RemoteDesktopManager.CyberArkApiVersion.CyberArkPrivilegeVault;
            }
        }

        /// <summary>
        /// Defaults to Database when nothing is active; SaveInConnection reads this variant, so
        /// saving never throws on an empty RSA source combo.
        /// </summary>
        private Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource RsaSecurIDCredentialSource
        {
            get
            {
                if (!this.cbRSASecurIDSource.GetActiveIter(out var iter))
                    return Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.Database;
                return (Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource)this.storeRSASecurIDSource.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns false without saving the remaining fields when validation fails or a required
        /// combo has no active row. Every such return happens after ClearCredentials has already
        /// run on connectionToSave.Credentials.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            CyberArkManager.ClearCredentials(connectionToSave.Credentials);

            var authenticationMode = this.AuthenticationMode;
            // The credential mode combo must have an active row even in Sql mode; otherwise the
            // save stops here.
            if (!this.cbAuthenticationCredentialMode.GetActiveIter(out var initialAuthenticationCredentialModeIter))
                return false;

            // Sql mode forces UserNamePassword regardless of the combo, so the AAM branch below is
            // never taken for Sql.
            var initialAuthenticationCredentialMode = authenticationMode == Daldevel.RemoteDesktopManager.CyberArkAuthenticationMode.Sql ?
                Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.UserNamePassword :
                (Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode)this.storeAuthenticationCredentialMode.GetValue(initialAuthenticationCredentialModeIter, COMBOBOX_COLUMN_VALUE);

            // Reads the value still stored on the connection, before the assignment further down
            // overwrites it, so the safe name is cleared when the previous save had
            // prompt-with-list enabled.
            if (connectionToSave.Credentials.CyberArkAlwaysPromptWithList)
                connectionToSave.Credentials.CyberArkSafeName = string.Empty;

            // false: the account keywords are required here, unlike the browse path, which skips
            // that check.
            if (!CanSave(false))
                return false;

            connectionToSave.Credentials.CyberArkUrl = this.txtWebServiceURL.Text;
            connectionToSave.Credentials.CyberArkVirtualDirectoryName = this.txtVirtualDirectory.Text;
            connectionToSave.Credentials.CyberArkApiVersion = this.APIVersion;

            if (!this.cbAuthenticationMode.GetActiveIter(out var authenticationModeIter))
                return false;

            connectionToSave.Credentials.CyberArkAuthenticationMode = authenticationMode;

            // The two branches are exclusive: AAM mode blanks every username/password and RSA
            // field, and the other mode blanks the AAM connection ID, so stale values from the
            // other mode are never kept.
            if (initialAuthenticationCredentialMode == Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMConnection)
            {
                connectionToSave.Credentials.CyberArkAAMConnectionID = this.AAMConnection?.ID.ToString() ?? string.Empty;
                connectionToSave.Credentials.CyberArkUseMyAccountSettings = false;
                connectionToSave.Credentials.CyberArkUsername = string.Empty;
                connectionToSave.Credentials.CyberArkPassword = string.Empty;
                connectionToSave.Credentials.CyberArkAppendRSASecurIDCodeToPassword = false;
                connectionToSave.Credentials.CyberArkRSASecurIDConnectionID = string.Empty;
            }
            else
            {
                // The policy flag wins over the check box, so a disabled My Account policy always
                // saves false.
                connectionToSave.Credentials.CyberArkUseMyAccountSettings = this.chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings;
                // Sensitivity acts as the gate: a field disabled by SetControlState is saved as
                // empty rather than with its leftover text.
                connectionToSave.Credentials.CyberArkUsername = this.txtUsername.Sensitive ? this.txtUsername.Text : string.Empty;
                connectionToSave.Credentials.CyberArkPassword = this.txtPassword.Sensitive ? this.txtPassword.Password : string.Empty;
                // Both sensitive and active are required; a checked but disabled box saves false.
                connectionToSave.Credentials.CyberArkAppendRSASecurIDCodeToPassword = this.chkAppendRSACodeToPassword.Sensitive && this.chkAppendRSACodeToPassword.Active;
                // Stores the connection ID as a string, or empty when no RSA connection is
                // selected.
                connectionToSave.Credentials.CyberArkRSASecurIDConnectionID = this.RSASecurIDConnection?.ID.ToString() ?? string.Empty;
                connectionToSave.Credentials.CyberArkRSASecurIDCredentialSource = this.RsaSecurIDCredentialSource;
                connectionToSave.Credentials.CyberArkRSASecurIDUserVaultSearchString = this.txtRSASecurIDUserVaultSearch.Text;
                connectionToSave.Credentials.CyberArkAAMConnectionID = string.Empty;
            }

            // With prompt-with-list active, both the keywords and the account ID are saved empty
            // so the account is chosen at connection time.
            connectionToSave.Credentials.CyberArkKeywords = this.chkAlwaysPromptWithList.Active ? string.Empty : this.txtAccount.Text;
            connectionToSave.Credentials.CyberArkAccountID = this.chkAlwaysPromptWithList.Active ? string.Empty : this.selectedAccountID;
            connectionToSave.Credentials.CyberArkAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;

            // Domain search method and domain field each need an active row; a missing one aborts
            // the save after the earlier fields have already been written.
            if (!this.cbDomainSearchMethod.GetActiveIter(out var domainSearchMethodIter))
                return false;

            connectionToSave.Credentials.CyberArkDomainSearchMethod = (Daldevel.RemoteDesktopManager.CyberArkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(domainSearchMethodIter, COMBOBOX_COLUMN_VALUE);

            if (!this.cbDomainField.GetActiveIter(out var domainFieldIter))
                return false;

            connectionToSave.Credentials.CyberArkDomainField = (Daldevel.RemoteDesktopManager.CyberArkDomainField)this.storeDomainField.GetValue(domainFieldIter, COMBOBOX_COLUMN_VALUE);

            connectionToSave.Credentials.CyberArkDomainCustomField = this.txtCustomDomainField.Text;

            connectionToSave.Credentials.CyberArkAskForReason = this.chkAskForReason.Active;
            connectionToSave.Credentials.CyberArkAskForTicket = this.chkAskForTicketNumber.Active;
            // The ticketing system name is kept only while ticket numbers are requested; otherwise
            // it is saved empty.
            connectionToSave.Credentials.CyberArkTicketingSystem = this.chkAskForTicketNumber.Active ? this.txtTicketingSystem.Text : string.Empty;

            return true;
        }

        /// <summary>
        /// True only while LoadSettings runs.
        /// </summary>
        private bool isLoading = false;

        private void LoadSettings()
        {
            this.isLoading = true;

            // Each PopulateLocalized call fills a combo from an enum with localized text; the
            // predicate compares against the saved credential value.
            this.cbDomainSearchMethod.PopulateLocalized<Daldevel.RemoteDesktopManager.CyberArkDomainSearchMethod>(value => value == this.Connection.Credentials.CyberArkDomainSearchMethod);
            this.cbDomainField.PopulateLocalized<Daldevel.RemoteDesktopManager.CyberArkDomainField>(value => value == this.Connection.Credentials.CyberArkDomainField);
            // The version predicate goes through CyberArkManager.GetAPIVersion rather than the raw
            // stored field, and an extra array of two version members is passed with it.
            this.cbVersion.PopulateLocalized(value => value == CyberArkManager.GetAPIVersion(this.Connection.Credentials), new Daldevel.RemoteDesktopManager.CyberArkApiVersion[]
            {
                Daldevel.RemoteDesktopManager.CyberArkApiVersion.CyberArkPrivilegeCloud,
                Daldevel.RemoteDesktopManager.CyberArkApiVersion.PrivilegeCloudShared
            });
            // The RSA source combo gets an extra array holding UserVault only when
            // PrivateConnectionManager.IsCurrent is true, and an empty array otherwise.
            this.cbRSASecurIDSource.PopulateLocalized(v => v == this.Connection.Credentials.CyberArkRSASecurIDCredentialSource, PrivateConnectionManager.IsCurrent ? new Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource[] { Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.UserVault } : Array.Empty<Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource>());


            // Relabels the CyberArkPrivilegeVault row as "<vault text> (<web services text>)"
            // using the localized enum texts. Returning true stops the GTK Foreach after that row,
            // and false moves on to the next one.
            storeVersion.Foreach((model, path, iter) =>
            {
                if ((Daldevel.RemoteDesktopManager.CyberArkApiVersion)model.GetValue(iter, 1) !=
                    Daldevel.RemoteDesktopManager.CyberArkApiVersion.CyberArkPrivilegeVault)
                    return false;

                model.SetValue(iter, 0, $"{LocalizationManager.GetEnumText(Daldevel.RemoteDesktopManager.CyberArkApiVersion.CyberArkPrivilegeVault)} ({LocalizationManager.GetEnumText(Daldevel.RemoteDesktopManager.CyberArkApiVersion.WebServices)})");

                return true;
            });

            this.cbAuthenticationMode.PopulateLocalized<Daldevel.RemoteDesktopManager.CyberArkAuthenticationMode>(v => v == this.Connection.Credentials.CyberArkAuthenticationMode);
            this.txtWebServiceURL.Text = this.Connection.Credentials.CyberArkUrl;
            this.txtVirtualDirectory.Text = this.Connection.Credentials.CyberArkVirtualDirectoryName;
            // The account entry shows the saved keywords while selectedAccountID keeps the saved
            // ID, so a later save without browsing writes the same pair back.
            this.txtAccount.Text = this.Connection.Credentials.CyberArkKeywords;
            this.txtRSASecurIDUserVaultSearch.Text = this.Connection.Credentials.CyberArkRSASecurIDUserVaultSearchString;
            this.selectedAccountID = this.Connection.Credentials.CyberArkAccountID;

            this.chkAppendRSACodeToPassword.Active = this.Connection.Credentials.CyberArkAppendRSASecurIDCodeToPassword;
            this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.CyberArkAlwaysPromptWithList;

            this.chkAskForReason.Active = this.Connection.Credentials.CyberArkAskForReason;
            this.chkAskForTicketNumber.Active = this.Connection.Credentials.CyberArkAskForTicket;
            this.txtTicketingSystem.Text = this.Connection.Credentials.CyberArkTicketingSystem;

            // Every credential connection whose resolver type is CyberArk is listed as a possible
            // AAM source; no row is made active here, that happens in the else branch below.
            foreach (var cyberArkConnection in ConnectionManager.Connections.Where(conn => conn.ConnectionType == ConnectionType.Credential && conn.Credentials.CredentialType == CredentialResolverConnectionType.CyberArk))
            {
                this.storeAuthenticationCredentials.AppendValues(cyberArkConnection.GetNameFull(), cyberArkConnection);
            }

            // Static-credential connections feed the RSA combo, and the one whose ID string equals
            // the saved RSA connection ID becomes active. If none matches, the combo stays without
            // a selection and RSASecurIDConnection returns null.
            foreach (var cyberArkConnection in ConnectionManager.Connections.Where(conn =>
                conn.ConnectionType == ConnectionType.Credential && conn.Credentials.CredentialType == CredentialResolverConnectionType.StaticCredentials))
            {
                var iter = this.storeRSASecurID.AppendValues(cyberArkConnection.GetNameFull(), cyberArkConnection);
                if (cyberArkConnection.ID.ToString() == this.Connection.Credentials.CyberArkRSASecurIDConnectionID)
                {
                    this.cbRSASecurIDCredential.SetActiveIter(iter);
                }
            }

            // The credential mode is inferred from the saved data: My Account on, or any non-empty
            // username or password, means UserNamePassword. Anything else means AAM. For example,
            // a connection with only an AAM connection ID set loads in AAM mode.
            if (this.Connection.Credentials.CyberArkUseMyAccountSettings || !string.IsNullOrEmpty(this.Connection.Credentials.CyberArkUsername) || !string.IsNullOrEmpty(this.Connection.Credentials.CyberArkPassword))
            {
                this.cbAuthenticationCredentialMode.PopulateLocalized<Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode>(value =>
                    value == Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.UserNamePassword);
                this.txtUsername.Text = this.Connection.Credentials.CyberArkUsername;
                this.txtPassword.Password = this.Connection.Credentials.CyberArkPassword;
                // Masked by the policy as in SaveInConnection, so the box loads unchecked when My
                // Account settings are disabled.
                this.chkUseMyAccount.Active = this.Connection.Credentials.CyberArkUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            }
            else
            {
                this.cbAuthenticationCredentialMode.PopulateLocalized<Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode>(value =>
                    value == Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMConnection);
                // Selects the AAM row whose Connection ID string equals the saved AAM ID, stopping
                // at the first match. Rows holding no Connection are skipped.
                this.storeAuthenticationCredentials.Foreach((model, path, iter) =>
                {
                    var cruxAuthenticationConnection = model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
                    if (cruxAuthenticationConnection == null || cruxAuthenticationConnection.ID.ToString() != this.Connection.Credentials.CyberArkAAMConnectionID)
                        return false;

                    this.cbAuthenticationCredentials.SetActiveIter(iter);
                    return true;
                });
            }

            // When the policy disables My Account settings, the check box is taken out of its
            // parent Grid; if the parent is not a Grid nothing is removed.
            if (PolicyManager.Policy.DisableMyAccountSettings)
            {
                (this.chkUseMyAccount.Parent as Grid)?.Remove(this.chkUseMyAccount);
            }

            this.isLoading = false;
        }

        /// <summary>
        /// Validates the form and shows a message for the first problem found. skipAccount lets the
        /// browse path run before an account has been chosen.
        /// </summary>
        private bool CanSave(bool skipAccount)
        {
            // The license check comes first and shows no validation message of its own here.
            if (!RegistrationManager.IsLicensed(Daldevel.RemoteDesktopManager.Business.ProductLicense.ProductTypes.ModuleCyberArkCredentialResolver, true))
                return false;

            if (string.IsNullOrEmpty(this.txtWebServiceURL.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            // In Sql mode every remaining check is skipped, including the account and the custom
            // domain field, so only the license and URL are validated.
            if (this.AuthenticationMode != Daldevel.RemoteDesktopManager.CyberArkAuthenticationMode.Sql)
            {
                if (!this.cbAuthenticationCredentialMode.GetActiveIter(out var authenticationCredentialModeIter))
                    return false;

                var authenticationCredentialMode = (Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode)this.storeAuthenticationCredentialMode.GetValue(authenticationCredentialModeIter, COMBOBOX_COLUMN_VALUE);
                if (authenticationCredentialMode == Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMConnection)
                {
                    if (this.AAMConnection == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                        return false;
                    }
                }
                else if (authenticationCredentialMode == Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.UserNamePassword)
                {
                    // With My Account active, the username, password and RSA checks are all
                    // bypassed, since those values come from the user's own settings.
                    if (!this.chkUseMyAccount.Active && string.IsNullOrEmpty(this.txtUsername.Text))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                        return false;
                    }
                    if (!this.chkUseMyAccount.Active && string.IsNullOrEmpty(this.txtPassword.Password))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtPassword);
                        return false;
                    }

                    if (!this.chkUseMyAccount.Active && this.chkAppendRSACodeToPassword.Active)
                    {
                        // Uses the throwing RSASecurIDCredentialSource, so an RSA source combo
                        // with no active row raises an exception here instead of failing
                        // validation.
                        switch (this.RSASecurIDCredentialSource)
                        {
                            case Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.UserVault:
                                if (string.IsNullOrEmpty(this.txtRSASecurIDUserVaultSearch.Text))
                                {
                                    UIManager.ShowValidationErrorMessage(MsgResources.TheRSASecurIDUserVaultSearchStringIsRequired, this.txtRSASecurIDUserVaultSearch);
                                    return false;
                                }

                                break;

                            case Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.Database:
                                if (this.RSASecurIDConnection == null)
                                {
                                    UIManager.ShowValidationErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired, this.cbRSASecurIDCredential);
                                    return false;
                                }

                                break;
                        }
                    }
                }

                // The account keywords are required unless the caller skips them or the list
                // prompt is on.
                if (!skipAccount && string.IsNullOrEmpty(this.txtAccount.Text) && !this.chkAlwaysPromptWithList.Active)
                {
                    UIManager.ShowValidationMessage(MsgResources.AccountIsRequired);
                    return false;
                }

                // Fails only when the custom text is empty and both the search method and the
                // domain field are Custom. For example, search method Custom with a non-Custom
                // field passes even with no custom text.
                if (string.IsNullOrEmpty(this.txtCustomDomainField.Text) && this.cbDomainSearchMethod.GetActiveIter(out var domainSearchMethodIter) && (Daldevel.RemoteDesktopManager.CyberArkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(domainSearchMethodIter, COMBOBOX_COLUMN_VALUE) == Daldevel.RemoteDesktopManager.CyberArkDomainSearchMethod.Custom &&
                    this.cbDomainField.GetActiveIter(out var domainFieldIter) && (Daldevel.RemoteDesktopManager.CyberArkDomainField)this.storeDomainField.GetValue(domainFieldIter, COMBOBOX_COLUMN_VALUE) == Daldevel.RemoteDesktopManager.CyberArkDomainField.Custom)
                {
                    UIManager.ShowValidationMessage(MsgResources.YouMustEnterACustomDomainField);
                    return false;
                }
            }

            return true;
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Logs in with the unsaved form values and opens an account picker; each failure shows a
        /// message or logs at debug level and returns without changing the form.
        /// </summary>
        private void OnBrowseAccounts(object sender, EventArgs args)
        {
            // true skips the account requirement, because choosing the account is what this
            // handler does.
            if (!CanSave(true))
                return;

            Daldevel.RemoteDesktopManager.Managers.CyberArkContext context = null;
            var username = string.Empty;
            var password = string.Empty;
            // An empty virtual directory becomes "PasswordVault" unless the URL contains
            // "/privilegecloud". The Contains test is ordinal and case-sensitive, so
            // "/PrivilegeCloud" still gets the default, while a matching URL passes the empty
            // string through.
            var virtualDirectory = string.IsNullOrEmpty(this.txtVirtualDirectory.Text) && !this.txtWebServiceURL.Text.Contains("/privilegecloud") ? "PasswordVault" : this.txtVirtualDirectory.Text;

            if (!this.cbAuthenticationCredentialMode.GetActiveIter(out var authenticationCredentialModeIter))
                return;

            // Credentials come from one of three sources, checked in order: the AAM connection's
            // resolver, the My Account settings, or the typed username and password.
            if ((Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode)this.storeAuthenticationCredentialMode.GetValue(authenticationCredentialModeIter, COMBOBOX_COLUMN_VALUE) == Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMConnection)
            {
                var aamConnection = this.AAMConnection;
                if (aamConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                    return;
                }

                var resolver = CredentialTypeManager.GetResolver(aamConnection.Credentials);
                if (resolver == null)
                {
                    LogManager.LogDebug("AAM CredentialResolver was null.");
                    return;
                }

                try
                {
                    // A false result from Execute aborts quietly; only after success are the
                    // resolver's UserName and Password read.
                    if (!resolver.Execute(aamConnection, null, default, Engine))
                        return;
                }
                catch (Exception ex)
                {
                    // User cancellation returns without logging; any other exception is logged at
                    // debug level. Both end the browse.
                    if (!(ex is UserCancelConnectionException))
                        LogManager.LogDebug(ex, false, true);
                    return;
                }
                username = resolver.UserName;
                password = resolver.Password;
            }
            else if (this.chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.CyberArkSaveLocation, Engine);
                // The emptiness check reads DataSourceManager.UserSettings, while the credentials
                // come from the settings object loaded just above. These may differ; the dialog's
                // changes are reloaded into settings.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.CyberArkUsername))
                {
                    // A cancelled My Account dialog aborts the browse; after it closes, the
                    // settings are loaded again so the edits are picked up.
                    if (!Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.CyberArk, Engine))
                        return;
                    settings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.CyberArkSaveLocation, Engine);
                }
                username = settings.CyberArkUsername;
                password = settings.CyberArkPassword;

                // When the settings require it, the stored password is replaced by what the login
                // prompt returns.
                if (settings.CyberArkAlwaysAskPassword)
                {
                    password = UIManager.ShowLoginPassword(StaticResources.CyberArk, ImageResources.DashboardCyberArkLarge, null);
                }

                if (settings.CyberArkAppendRSASecurIDCodeToPassword)
                {
                    // The RSA code is appended only when the chosen source is fully configured, a
                    // connection ID for Database or a search string for UserVault. Otherwise login
                    // proceeds with the plain password.
                    if (((settings.CyberArkRSASecurIDCredentialSource == Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.Database &&
                        !string.IsNullOrEmpty(settings.CyberArkRSASecurIDConnectionID)) ||
                        (settings.CyberArkRSASecurIDCredentialSource == Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.UserVault &&
                        !string.IsNullOrEmpty(settings.CyberArkRSASecurIDUserVaultSearchString))))
                    {
                        Connection rsaConnection = null;
                        switch (settings.CyberArkRSASecurIDCredentialSource)
                        {
                            case Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.Database:
                                rsaConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(settings.CyberArkRSASecurIDConnectionID);
                                break;

                            case Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.UserVault:
                                // A false result from the user-vault lookup ends the browse
                                // without a message here.
                                if (!CyberArkManager.FindUserVaultRSASecurIDConnection(settings.CyberArkRSASecurIDUserVaultSearchString, ref rsaConnection))
                                {
                                    return;
                                }
                                break;
                        }

                        if (rsaConnection == null)
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                            return;
                        }

                        var resolver = CredentialTypeManager.GetResolver(rsaConnection.Credentials);
                        if (resolver == null)
                        {
                            LogManager.LogDebug("RSA CredentialResolver was null.");
                            return;
                        }

                        try
                        {
                            if (!resolver.Execute(rsaConnection, null, default, Engine))
                                return;
                            // The resolved RSA value is concatenated onto the password, so a
                            // password "abc" and a code "123456" are sent as "abc123456".
                            password += resolver.Password;
                        }
                        catch (Exception ex)
                        {
                            if (!(ex is UserCancelConnectionException))
                                LogManager.LogDebug(ex, false, true);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Typed credentials branch: the append check box is read directly, without the
                // Sensitive test SaveInConnection applies.
                username = this.txtUsername.Text;
                password = this.txtPassword.Password;
                if (this.chkAppendRSACodeToPassword.Active)
                {
                    if ((this.RSASecurIDCredentialSource == Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.Database && !string.IsNullOrEmpty(this.RSASecurIDConnection?.ID.ToString())) ||
                        (this.RSASecurIDCredentialSource == Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.UserVault && !string.IsNullOrEmpty(this.txtRSASecurIDUserVaultSearch.Text)))
                    {
                        Connection rsaConnection = null;
                        switch (this.RSASecurIDCredentialSource)
                        {
                            case Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.Database:
                                // Looks the selected combo connection up again by its ID string
                                // through the data source engine instead of using the combo's
                                // Connection object.
                                rsaConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(this.RSASecurIDConnection?.ID.ToString());
                                break;

                            case Daldevel.RemoteDesktopManager.CyberArkRSASecurIDCredentialSource.UserVault:
                                if (!CyberArkManager.FindUserVaultRSASecurIDConnection(this.txtRSASecurIDUserVaultSearch.Text, ref rsaConnection))
                                {
                                    return;
                                }
                                break;
                        }

                        if (rsaConnection == null)
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                            return;
                        }

                        var resolver = CredentialTypeManager.GetResolver(rsaConnection.Credentials);
                        if (resolver == null)
                        {
                            LogManager.LogDebug("RSA CredentialResolver was null.");
                            return;
                        }

                        try
                        {
                            if (!resolver.Execute(rsaConnection, null, default, Engine))
                                return;
                            password += resolver.Password;
                        }
                        catch (Exception ex)
                        {
                            if (!(ex is UserCancelConnectionException))
                                LogManager.LogDebug(ex, false, true);
                            return;
                        }
                    }
                }
            }

            // The raw combo value is used here, not the AuthenticationMode property, so a missing
            // selection ends the browse instead of defaulting to Push.
            if (!this.cbAuthenticationMode.GetActiveIter(out var authenticationModeIter))
                return;
            var authenticationMode = (Daldevel.RemoteDesktopManager.CyberArkAuthenticationMode)this.storeAuthenticationMode.GetValue(authenticationModeIter, COMBOBOX_COLUMN_VALUE);

            context = CyberArkManager.Login(this.txtWebServiceURL.Text, virtualDirectory, this.APIVersion, authenticationMode, username, password);
            // A null context and an empty token are treated alike as a failed login.
            if (string.IsNullOrEmpty(context?.Token))
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkUnableToConnectToServer);
                return;
            }

            // The returned safes are only tested for being non-empty before the picker opens; the
            // picker receives the login context and loads its own data.
            var accounts = CyberArkManager.GetFirstDisplayedSafes(context, 11, 0, out var overSafeLimit);
            if (accounts == null || accounts.Length < 1)
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkNoSafeCouldBeFound);
                return;
            }

            // The window is disposed in the finally block whether the user confirms or cancels.
            var window = new SelectCyberArkAccountWindow(context);

            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                    return;
                // Only an Ok response copies the picked account's name into the entry and its ID
                // into selectedAccountID, which SaveInConnection later stores.
                this.txtAccount.Text = window.SelectedAccount.Name;
                this.selectedAccountID = window.SelectedAccount.ID;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Opens the license help page through TrackingManager with the help campaign tag.
        /// </summary>
        private void OnInvalidLicenseHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://help.example/redirection/license-help", TrackingManager.CampaignHelp);
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(true);

            // A null or empty generator result leaves the current password untouched.
            if (string.IsNullOrEmpty(password))
                return;
            this.txtPassword.Password = password;
        }

        /// <summary>
        /// Each of these change handlers only recomputes control state through SetControlState.
        /// </summary>
        private void OnVersionChange(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnAuthenticationCredentialModeChange(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnDomainSearchMethodChange(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnDomainFieldChange(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnUseMyCredentialsToggle(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnAppendRSASecurIDToggle(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnAlwaysPromptListToggle(object sender, EventArgs args)
        {
            // Sets sensitivity directly instead of going through SetControlState: the account
            // entry and browse button are disabled while the list prompt is on.
            this.butBrowseAccounts.Sensitive = this.txtAccount.Sensitive = !this.chkAlwaysPromptWithList.Active;
        }

        private void OnAskForTicketNumberToggle(object sender, EventArgs args)
        {
            // The ticketing system entry is editable only while ticket numbers are requested,
            // matching what SaveInConnection keeps.
            this.txtTicketingSystem.Sensitive = this.chkAskForTicketNumber.Active;
        }

        private void OnRSASecurIDSourceChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        #endregion Events
    }
}
