/*
 * Provides a GTK settings editor for a CyberArk dashboard connection entry. The constructor shows
 * a license banner and locks the settings notebook when the Dashboard product is unlicensed.
 * LoadSettings then copies the entry's CyberArkDashboard values into entries, check buttons and
 * list-store-backed combo boxes, and SetControlState shows, hides and enables widgets from the
 * authentication mode, the credential mode, the RSA SecurID source and the domain options.
 * SaveInConnection runs CanSave's validation first and then writes the widget values back into the
 * target connection's CyberArkDashboard settings. The chosen PSM server is kept as an ID in a
 * field beside the name shown in its entry, and the small event handlers keep sensitivity and
 * visibility in step as the user edits.
 */
using System;
using System.Linq;

using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ProductDescriptor;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Action = System.Action;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Settings view tied by the attribute to the CyberArk dashboard type descriptor. It loads from
    /// the base class's Connection and saves into whichever connection SaveInConnection receives,
    /// which may be a different object.
    /// </summary>
    [EditorForTypeDescriptor(typeof(CyberArkDashboardConnectionTypeDescriptor))]
    public class CyberArkDashboardConnectionSettingsView : BaseConnectionSettingsView
    {
        #region Combobox column constants

        /// <summary>
        /// Column layout shared by every list store here: column 0 holds the text shown in the
        /// combo, and column 1 holds the enum value or Connection object that the accessors and the
        /// save code read back.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Widgets

        /// <summary>
        /// Widgets bound from the builder UI definition by the Builder.Object attribute.
        /// gridInvalidLicense and imgInvalidLicense form the banner shown when the Dashboard
        /// product is unlicensed.
        /// </summary>
        [Builder.Object] private readonly Grid gridInvalidLicense;
        [Builder.Object] private readonly Gtk.Image imgInvalidLicense;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Notebook notebookSettings;
        [Builder.Object] private readonly Entry txtURL;
        [Builder.Object] private readonly Entry txtVirtualDirectory;
        [Builder.Object] private readonly ComboBox cbApiVersion;
        [Builder.Object] private readonly ListStore storeApiVersion;
        [Builder.Object] private readonly ComboBox cbAuthenticationMode;
        [Builder.Object] private readonly ListStore storeAuthenticationMode;
        [Builder.Object] private readonly ComboBox cbDashboardAuthenticationMode;
        [Builder.Object] private readonly Label lblAuthenticationCredentials;
        [Builder.Object] private readonly ListStore storeDashboardAuthenticationMode;
        [Builder.Object] private readonly ComboBox cbAuthenticationCredentialAAM;
        [Builder.Object] private readonly ListStore storeAuthenticationCredentialAAM;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly ComboBox cbRSASecurIDSource;
        [Builder.Object] private readonly ListStore storeRSASecurIDSource;
        /// <summary>
        /// Not builder-bound: the constructor wraps the raw txtPassword and butPasswordVisibility
        /// builder objects in a PasswordEntry, so this field is set only inside the constructor
        /// body.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly CheckButton chkAppendRSASecurIDCodeToPassword;
        [Builder.Object] private readonly ComboBox cbRSASecurIDSharedCredential;
        [Builder.Object] private readonly ListStore storeRSASecurIDSharedCredential;
        [Builder.Object] private readonly Entry txtAAMUserVaultSearch;
        [Builder.Object] private readonly Entry txtRSASecurIDUserVaultSearch;
        /// <summary>
        /// Size groups used here as visibility groups: SetControlState toggles every widget in
        /// sgCustom for username-and-password credentials and every widget in sgSAML for SAML mode.
        /// </summary>
        [Builder.Object] private readonly SizeGroup sgCustom;
        [Builder.Object] private readonly SizeGroup sgSAML;
        [Builder.Object] private readonly CheckButton chkAllowConnectPVWA;
        [Builder.Object] private readonly CheckButton chkAllowConnectPSM;
        [Builder.Object] private readonly Entry txtPSMServer;
        [Builder.Object] private readonly Button butBrowsePSMServer;
        [Builder.Object] private readonly CheckButton chkAllowConnectHost;
        [Builder.Object] private readonly CheckButton chkAskForReason;
        [Builder.Object] private readonly CheckButton chkAskForTicketNumber;
        [Builder.Object] private readonly Entry txtTicketingSystem;
        [Builder.Object] private readonly ComboBox cbUsernameFormat;
        [Builder.Object] private readonly ListStore storeUsernameFormat;
        [Builder.Object] private readonly ComboBox cbDomainSearchMethod;
        [Builder.Object] private readonly ListStore storeDomainSearchMethod;
        [Builder.Object] private readonly ComboBox cbDomainField;
        [Builder.Object] private readonly ListStore storeDomainField;
        [Builder.Object] private readonly Entry txtDomainCustomField;

        /// <summary>
        /// ID of the selected PSM server connection, kept apart from the name shown in
        /// txtPSMServer. The browse handler sets the ID and the name together, and the clear
        /// handler empties both. CanSave requires the ID whenever PSM is allowed, so typing a name
        /// by hand does not satisfy validation.
        /// </summary>
        private string psmServerConnectionId;

        #endregion

        #region Private Accessors

        /// <summary>
        /// Returns the enum's zero value when no row is active, so callers cannot tell "nothing
        /// selected" apart from a selected row whose value is zero.
        /// </summary>
        private CyberArkDashboardAuthenticationMode DashboardCredentialMode
        {
            get
            {
                if (!cbDashboardAuthenticationMode.GetActiveIter(out var iter))
                {
                    return default;
                }

                return (CyberArkDashboardAuthenticationMode)this.storeDashboardAuthenticationMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Same fallback as above: with no active row the enum's zero value is returned, and that
        /// value is compared against SAML throughout this class.
        /// </summary>
        private CyberArkAuthenticationMode AuthenticationMode
        {
            get
            {
                if (!cbAuthenticationMode.GetActiveIter(out var iter))
                {
                    return default;
                }

                return (CyberArkAuthenticationMode)this.storeAuthenticationMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Falls back to the enum's zero value when no source row is active.
        /// </summary>
        private CyberArkRSASecurIDCredentialSource RsaSecurIDCredentialSource
        {
            get
            {
                if (!cbRSASecurIDSource.GetActiveIter(out var iter))
                {
                    return default;
                }

                return (CyberArkRSASecurIDCredentialSource)this.storeRSASecurIDSource.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Null when no row is active or when column 1 does not hold a Connection. CanSave treats
        /// null as a missing AAM credential, and the save code stores an empty ID for it.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Connection AAMConnection
        {
            get
            {
                if (!cbAuthenticationCredentialAAM.GetActiveIter(out var iter))
                {
                    return null;
                }

                return this.storeAuthenticationCredentialAAM.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Daldevel.RemoteDesktopManager.Business.Connection;
            }
        }

        /// <summary>
        /// Null when nothing is selected. This value drives both the RSA SecurID check in CanSave
        /// and the connection ID written by the save code.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Connection RSASecurIDConnection
        {
            get
            {
                if (!cbRSASecurIDSharedCredential.GetActiveIter(out var iter))
                {
                    return null;
                }

                return storeRSASecurIDSharedCredential.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Daldevel.RemoteDesktopManager.Business.Connection;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the view over the base class's connection. The license banner content is set
        /// before the PasswordEntry wrapper is created, then settings are loaded, and the control
        /// state is derived last.
        /// </summary>
        public CyberArkDashboardConnectionSettingsView(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            this.imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf();
            this.lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductLicense.ProductTypes.Dashboard);

            // The password widget and its visibility toggle come from raw builder objects. Setting
            // TouchConnection to this view's Connection links the wrapper to the entry being
            // edited.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"),
                new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility")))
            {
                TouchConnection = this.Connection
            };

            // The banner is visible exactly when the product is unlicensed, and in that case the
            // notebook is made insensitive, so the settings can be seen but not edited.
            this.gridInvalidLicense.Visible = !RegistrationManager.IsLicensed(ProductLicense.ProductTypes.Dashboard);
            this.notebookSettings.Sensitive = !this.gridInvalidLicense.Visible;

            // LoadSettings must run first, because SetControlState reads the active rows of combos
            // that LoadSettings fills. SetControlState returns early if the domain search combo
            // has no active row.
            LoadSettings();
            SetControlState();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Validates the form and then writes it into connectionToSave. A false return means
        /// validation failed and a message was already shown; true means the values were written or
        /// there was nothing to write.
        /// </summary>
        public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
        {
            // A non-dashboard target counts as a successful save and is neither validated nor
            // changed.
            if (connectionToSave.ConnectionType != ConnectionType.CyberArkDashboard)
            {
                return true;
            }

            // CanSave runs before anything is written, so a failed validation leaves the target
            // exactly as it was.
            if (!CanSave())
            {
                return false;
            }

            // The target's dashboard settings are cleared first, and every value below is then
            // written onto the cleared object.
            CyberArkDashboardManager.ClearSettings(connectionToSave.CyberArkDashboard);

            connectionToSave.CyberArkDashboard.Host = this.txtURL.Text;
            connectionToSave.CyberArkDashboard.VirtualDirectory = this.txtVirtualDirectory.Text;

            var authenticationMode = this.AuthenticationMode;

            // SAML forces the credential mode to UsernameAndPassword whatever the hidden
            // credential combo holds. For example, with SAML chosen and the combo on AAM, the
            // stored mode is UsernameAndPassword and the username, password and RSA values from
            // the hidden fields are saved.
            var dashboardCredentialMode = authenticationMode == CyberArkAuthenticationMode.SAML ? CyberArkDashboardAuthenticationMode.UsernameAndPassword : this.DashboardCredentialMode;

            // The API version is written only when a row is active; otherwise this method leaves
            // the Version value untouched.
            if (cbApiVersion.GetActiveIter(out var apiIter))
            {
                connectionToSave.CyberArkDashboard.Version = (CyberArkApiVersion)storeApiVersion.GetValue(apiIter, COMBOBOX_COLUMN_VALUE);
            }

            connectionToSave.CyberArkDashboard.Host = txtURL.Text;
            connectionToSave.CyberArkDashboard.VirtualDirectory = txtVirtualDirectory.Text;
            connectionToSave.CyberArkDashboard.AuthenticationMode = authenticationMode;
            connectionToSave.CyberArkDashboard.DashboardAuthenticationMode = dashboardCredentialMode;

            // Writes happen in two passes. This switch stores the per-mode values, the block below
            // blanks the username, password, RSA append flag, RSA connection ID and both AAM
            // values, and the second switch writes the active mode's values again.
            // AlwaysAskPassword, the RSA SecurID source and its user vault search string are set
            // only by SaveCustomCredentials and are not in the blanking block, so they keep what
            // this pass wrote.
            switch (dashboardCredentialMode)
            {
                case CyberArkDashboardAuthenticationMode.UsernameAndPassword:
                    SaveCustomCredentials(connectionToSave);
                    break;
                case CyberArkDashboardAuthenticationMode.AAM:
                    connectionToSave.CyberArkDashboard.CyberArkAAMConnectionID = this.AAMConnection?.ID.ToString() ?? string.Empty;
                    break;
                case CyberArkDashboardAuthenticationMode.AAMUserVault:
                    connectionToSave.CyberArkDashboard.AAMUserVaultSearchString = this.txtAAMUserVaultSearch.Text;
                    break;
            }

            // Clear unused settings
            connectionToSave.CyberArkDashboard.Username = string.Empty;
            connectionToSave.CyberArkDashboard.Password = string.Empty;
            connectionToSave.CyberArkDashboard.CyberArkAppendRSASecurIDCodeToPassword = false;
            connectionToSave.CyberArkDashboard.CyberArkRSASecurIDConnectionID = string.Empty;
            connectionToSave.CyberArkDashboard.AAMUserVaultSearchString = string.Empty;
            connectionToSave.CyberArkDashboard.CyberArkAAMConnectionID = string.Empty;

            // Save credentials
            switch (connectionToSave.CyberArkDashboard.DashboardAuthenticationMode)
            {
                // In username-and-password mode the RSA SecurID connection ID is taken from the
                // shared credential combo whatever source is selected. In the AAM modes only the
                // matching AAM value is non-empty after this switch.
                case CyberArkDashboardAuthenticationMode.UsernameAndPassword:
                    connectionToSave.CyberArkDashboard.Username = this.txtUsername.Text;
                    // With "always ask" checked, an empty password is stored, so the typed
                    // password is discarded.
                    connectionToSave.CyberArkDashboard.Password = this.chkAlwaysAskPassword.Active ? string.Empty : this.txtPassword.Password;
                    connectionToSave.CyberArkDashboard.CyberArkAppendRSASecurIDCodeToPassword = this.chkAppendRSASecurIDCodeToPassword.Active;
                    connectionToSave.CyberArkDashboard.CyberArkRSASecurIDConnectionID = this.RSASecurIDConnection?.ID.ToString() ?? string.Empty;
                    break;
                case CyberArkDashboardAuthenticationMode.AAM:
                    connectionToSave.CyberArkDashboard.CyberArkAAMConnectionID = this.AAMConnection?.ID.ToString() ?? string.Empty;
                    break;
                case CyberArkDashboardAuthenticationMode.AAMUserVault:
                    connectionToSave.CyberArkDashboard.AAMUserVaultSearchString = this.txtAAMUserVaultSearch.Text;
                    break;
            }

            // Save connection options
            connectionToSave.CyberArkDashboard.AllowConnectHost = this.chkAllowConnectHost.Active;
            connectionToSave.CyberArkDashboard.AskForReason = this.chkAskForReason.Active;
            connectionToSave.CyberArkDashboard.AskForTicket = this.chkAskForTicketNumber.Active;
            // The ticketing system text is kept only while ticket numbers are requested;
            // unchecking the box saves an empty string.
            connectionToSave.CyberArkDashboard.TicketingSystem = this.chkAskForTicketNumber.Active ? this.txtTicketingSystem.Text : string.Empty;

            // Save PSM
            connectionToSave.CyberArkDashboard.AllowConnectPSM = this.chkAllowConnectPSM.Active;
            // The PSM ID and name are stored only while PSM is allowed and the value is non-empty,
            // so disabling PSM saves both as empty strings even if a server was picked earlier.
            connectionToSave.CyberArkDashboard.PSMServerConnectionID = this.chkAllowConnectPSM.Active && !string.IsNullOrEmpty(this.psmServerConnectionId) ? this.psmServerConnectionId : string.Empty;
            connectionToSave.CyberArkDashboard.PSMServerConnectionName = this.chkAllowConnectPSM.Active && !string.IsNullOrEmpty(this.txtPSMServer.Text) ? this.txtPSMServer.Text : string.Empty;

            // Save PVWA
            connectionToSave.CyberArkDashboard.AllowConnectPVWA = this.chkAllowConnectPVWA.Active;

            // Save username format
            if (cbUsernameFormat.GetActiveIter(out var usernameIter))
            {
                // The username format and both domain combos are written only when they have an
                // active row; otherwise this method leaves those fields untouched.
                connectionToSave.CyberArkDashboard.UserNameFormat = (ConnectionUserNameFormat)this.storeUsernameFormat.GetValue(usernameIter, COMBOBOX_COLUMN_VALUE);
            }

            // Save Domain
            if (cbDomainSearchMethod.GetActiveIter(out var searchIter))
            {
                connectionToSave.CyberArkDashboard.CyberArkDomainSearchMethod = (CyberArkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(searchIter, COMBOBOX_COLUMN_VALUE);
            }

            if (cbDomainField.GetActiveIter(out var fieldIter))
            {
                connectionToSave.CyberArkDashboard.CyberArkDomainField = (CyberArkDomainField)this.storeDomainField.GetValue(fieldIter, COMBOBOX_COLUMN_VALUE);
            }

            // The custom domain field text is saved whatever search method is selected, so a value
            // typed for CustomField survives a later switch to another method.
            connectionToSave.CyberArkDashboard.CyberArkDomainCustomField = this.txtDomainCustomField.Text;

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, showing its message.
        /// Checks cover the license, then the URL, then the credentials outside SAML, then the PSM
        /// server, then the custom domain field.
        /// </summary>
        private bool CanSave()
        {
            // An unlicensed product fails here without any validation message from this method.
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.Dashboard, true))
            {
                return false;
            }

            // Only an empty URL is rejected; the text is not checked for format.
            if (string.IsNullOrEmpty(this.txtURL.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            // The credential checks below follow the dashboard credential combo directly and are
            // skipped in SAML mode, where those fields are hidden.
            if (this.AuthenticationMode != CyberArkAuthenticationMode.SAML)
            switch (this.DashboardCredentialMode)
            {
                case CyberArkDashboardAuthenticationMode.UsernameAndPassword:
                    if (string.IsNullOrEmpty(this.txtUsername.Text))
                    {
                        UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                        return false;
                    }

                    // The password may be empty only when "always ask" is checked. This message
                    // also receives the password widget, unlike the other messages.
                    if (string.IsNullOrEmpty(this.txtPassword.Password) && !this.chkAlwaysAskPassword.Active)
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtPassword);
                        return false;
                    }

                    // An RSA SecurID shared credential is required only when appending the code is
                    // enabled. The check uses the shared credential combo even when the selected
                    // source is the user vault.
                    if (this.chkAppendRSASecurIDCodeToPassword.Active && this.RSASecurIDConnection == null)
                    {
                        UIManager.ShowValidationMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                        return false;
                    }
                    break;
                // AAMUserVault has no case in this switch, so an empty vault search string passes
                // validation.
                case CyberArkDashboardAuthenticationMode.AAM:
                    if (this.AAMConnection == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                        return false;
                    }
                    break;
            }

            // Checks the stored PSM ID rather than the visible text; see psmServerConnectionId.
            if (this.chkAllowConnectPSM.Active && string.IsNullOrEmpty(this.psmServerConnectionId))
            {
                UIManager.ShowValidationMessage(MsgResources.ThePSMServerIsRequired);
                return false;
            }

            // Fails only when all three hold: the custom field text is empty, the search method is
            // SamAccountType, and the field is CustomField. For example, SamAccountType with any
            // other field, or any other method with an empty text, passes.
            if (string.IsNullOrEmpty(this.txtDomainCustomField.Text) 
                && this.cbDomainSearchMethod.GetActiveIter(out var searchIter)
                && (CyberArkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(searchIter, COMBOBOX_COLUMN_VALUE) == CyberArkDomainSearchMethod.SamAccountType 
                && this.cbDomainField.GetActiveIter(out var fieldIter)
                && (CyberArkDomainField)this.storeDomainField.GetValue(fieldIter, COMBOBOX_COLUMN_VALUE) ==  CyberArkDomainField.CustomField)
            {
                UIManager.ShowValidationMessage(MsgResources.YouMustEnterACustomDomainField);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the username-and-password values and, when appending the RSA SecurID code is
        /// enabled, the chosen source and its matching reference.
        /// </summary>
        private void SaveCustomCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            connection.CyberArkDashboard.Username = this.txtUsername.Text;
            connection.CyberArkDashboard.Password = this.chkAlwaysAskPassword.Active ? string.Empty : this.txtPassword.Password;
            connection.CyberArkDashboard.AlwaysAskPassword = this.chkAlwaysAskPassword.Active;
            connection.CyberArkDashboard.CyberArkAppendRSASecurIDCodeToPassword = this.chkAppendRSASecurIDCodeToPassword.Active;

            // Without the append option, no RSA source or reference is written by this method.
            if (!this.chkAppendRSASecurIDCodeToPassword.Active)
            {
                return;
            }

            // With the append option on but no source row active, the source and its reference are
            // not written.
            if (!cbRSASecurIDSource.GetActiveIter(out var sourceIter))
            {
                return;
            }

            var source = (CyberArkRSASecurIDCredentialSource)(storeRSASecurIDSource.GetValue(sourceIter, COMBOBOX_COLUMN_VALUE));
            connection.CyberArkDashboard.RsaSecurIdCredentialSource = source;

            // Only the reference belonging to the selected source is written: the shared
            // credential ID for FromRDM, or the vault search text for the user vault source.
            switch (source)
            {
                case CyberArkRSASecurIDCredentialSource.FromRDM:
                    connection.CyberArkDashboard.CyberArkRSASecurIDConnectionID = this.RSASecurIDConnection?.ID.ToString() ?? string.Empty;
                    break;
                case CyberArkRSASecurIDCredentialSource.FromCyberArkAAMUserVault:
                    connection.CyberArkDashboard.RSASecurIDUserVaultSearchString = this.txtRSASecurIDUserVaultSearch.Text;
                    break;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event-handler signature wrapper that reruns the full state pass.
        /// </summary>
        private void SetControlState(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// Recomputes sensitivity and visibility from the current widget values. Later assignments
        /// to the same widget override earlier ones, so the final state comes from the lowest
        /// assignment reached before any early return.
        /// </summary>
        private void SetControlState()
        {

            // With no domain search method selected, the whole pass is skipped and no widget state
            // changes.
            if (!cbDomainSearchMethod.GetActiveIter(out var searchIter))
            {
                return;
            }

            var searchMethod = (CyberArkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(searchIter, COMBOBOX_COLUMN_VALUE);

            var panelVisible = this.chkAppendRSASecurIDCodeToPassword.Active;
            // The RSA SecurID source combo, the shared credential combo and the RSA vault search
            // entry are enabled only while appending the code is checked.
            this.cbRSASecurIDSource.Sensitive = this.cbRSASecurIDSharedCredential.Sensitive = this.txtRSASecurIDUserVaultSearch.Sensitive = panelVisible;

            // Sets initial visibility from the RSA source. The assignments further down to
            // txtAAMUserVaultSearch and the shared credential combo override these whenever they
            // are reached.
            switch (this.RsaSecurIDCredentialSource)
            {
                case CyberArkRSASecurIDCredentialSource.FromRDM:
                    this.cbRSASecurIDSharedCredential.Visible = true;
                    this.txtAAMUserVaultSearch.Visible = false;
                    break;
                case CyberArkRSASecurIDCredentialSource.FromCyberArkAAMUserVault:
                    this.txtAAMUserVaultSearch.Visible = true;
                    this.cbRSASecurIDSharedCredential.Visible = false;
                    break;
            }
            
            // A password can be typed only when "always ask" is unchecked; this is applied again
            // at the end of the method.
            this.txtPassword.Sensitive = !this.chkAlwaysAskPassword.Active;

            var dashboardAuthenticationMode = this.DashboardCredentialMode;
            var authenticationMode = this.AuthenticationMode;
            // Credential selection is shown for every authentication mode except SAML.
            var selectCredentialVisible = authenticationMode != CyberArkAuthenticationMode.SAML;

            this.cbDashboardAuthenticationMode.Visible = this.lblAuthenticationCredentials.Visible = selectCredentialVisible;
            // For example, in SAML mode selectCredentialVisible is false, so every sgCustom
            // widget, the AAM vault search entry and the AAM combo are hidden whatever the
            // credential combo holds.
            this.sgCustom.Widgets.ForEach(widget => widget.Visible = selectCredentialVisible && dashboardAuthenticationMode == CyberArkDashboardAuthenticationMode.UsernameAndPassword);
            this.txtAAMUserVaultSearch.Visible = selectCredentialVisible && dashboardAuthenticationMode == CyberArkDashboardAuthenticationMode.AAMUserVault;
            this.cbAuthenticationCredentialAAM.Visible = selectCredentialVisible && dashboardAuthenticationMode == CyberArkDashboardAuthenticationMode.AAM;

            // SAML mode only stuff
            this.sgSAML.Widgets.ForEach(widget => widget.Visible = authenticationMode == CyberArkAuthenticationMode.SAML);


            // More visibility stuff
            if (!this.cbRSASecurIDSource.GetActiveIter(out var sourceIter))
            {
                // With no RSA source row, the method stops here, so the RSA visibility, the domain
                // field sensitivity, the custom field visibility and the final password
                // sensitivity below are not updated.
                return;
            }

            var source = (CyberArkRSASecurIDCredentialSource)(this.storeRSASecurIDSource.GetValue(sourceIter, COMBOBOX_COLUMN_VALUE));

            // The RSA widget for the active source is shown only outside SAML mode.
            this.cbRSASecurIDSharedCredential.Visible = selectCredentialVisible && source == CyberArkRSASecurIDCredentialSource.FromRDM;
            this.txtRSASecurIDUserVaultSearch.Visible = selectCredentialVisible && source == CyberArkRSASecurIDCredentialSource.FromCyberArkAAMUserVault;

            var appendRsaSecuridToPassword = this.chkAppendRSASecurIDCodeToPassword.Active;
            this.cbRSASecurIDSharedCredential.Sensitive = appendRsaSecuridToPassword;
            this.cbRSASecurIDSource.Sensitive = appendRsaSecuridToPassword;
            this.txtRSASecurIDUserVaultSearch.Sensitive = appendRsaSecuridToPassword;

            // The domain field combo is enabled only for the SamAccountType search method.
            this.cbDomainField.Sensitive = searchMethod == CyberArkDomainSearchMethod.SamAccountType;

            if (!this.cbDomainField.GetActiveIter(out var fieldIter))
            {
                // With no domain field row, the custom field visibility and the password
                // sensitivity below keep their previous state.
                return;
            }

            // The custom field entry is shown only for the SamAccountType and CustomField pair;
            // any other search method hides it.
            this.txtDomainCustomField.Visible = searchMethod == CyberArkDomainSearchMethod.SamAccountType && (CyberArkDomainField)(this.storeDomainField.GetValue(fieldIter, COMBOBOX_COLUMN_VALUE)) == CyberArkDomainField.CustomField;

            this.txtPassword.Sensitive = !this.chkAlwaysAskPassword.Active;
        }

        /// <summary>
        /// Fills every widget from this view's Connection. Combos are populated with the stored
        /// value preselected, the credential stores receive matching entries from
        /// ConnectionManager.Connections, and only the fields of the stored credential mode are
        /// copied, so the other modes' widgets stay blank.
        /// </summary>
        private void LoadSettings()
        {
            this.txtURL.Text = this.Connection.CyberArkDashboard.Host;
            this.txtVirtualDirectory.Text = this.Connection.CyberArkDashboard.VirtualDirectory;
            // The predicate passed to PopulateLocalized compares each enum value with the stored
            // one to choose the active row.
            this.cbAuthenticationMode.PopulateLocalized<CyberArkAuthenticationMode>(v => v == this.Connection.CyberArkDashboard.AuthenticationMode);
            this.cbDashboardAuthenticationMode.PopulateLocalized<CyberArkDashboardAuthenticationMode>(v => v == this.Connection.CyberArkDashboard.DashboardAuthenticationMode);
            // The API version preselection comes from CyberArkDashboardManager.GetAPIVersion
            // rather than straight from the stored field.
            this.cbApiVersion.PopulateLocalized(value => value == CyberArkDashboardManager.GetAPIVersion(this.Connection.CyberArkDashboard),
                new[] { CyberArkApiVersion.V96, CyberArkApiVersion.V10 });

            // Finds the Auto row and relabels it as the Auto text followed by the Latest text in
            // parentheses. GTK's foreach stops once the callback returns true, so the walk ends at
            // the first Auto row. The literal 0 and 1 are the name and value columns.
            this.storeApiVersion.Foreach((model, path, iter) =>
            {
                if ((CyberArkApiVersion)model.GetValue(iter, 1) != CyberArkApiVersion.Auto)
                {
                    return false;
                }

                model.SetValue(iter, 0, LocalizationManager.GetEnumText(CyberArkApiVersion.Auto) + $" ({LocalizationManager.GetEnumText(CyberArkApiVersion.Latest)})");

                return true;
            });

            // RSA SecurID shared credentials are credential entries with the Inherited credential
            // type; null entries are skipped.
            var rdmConnections = ConnectionManager.Connections.Where(c =>
                c != null 
                && c.ConnectionType == ConnectionType.Credential 
                && c.Credentials.CredentialType == CredentialResolverConnectionType.Inherited);

            foreach (var connection in rdmConnections)
            {
                // Each row stores the full name for display and the Connection object in the value
                // column.
                storeRSASecurIDSharedCredential.AppendValues(connection.GetNameFull(), connection);
            }

            // AAM credentials are credential entries whose credential type is CyberArk.
            var aamConnections = ConnectionManager.Connections.Where(c =>
                c != null 
                && c.ConnectionType == ConnectionType.Credential 
                && c.Credentials.CredentialType == CredentialResolverConnectionType.CyberArk);

            foreach (var connection in aamConnections)
            {
                // These rows show the plain Name, not the full name used for the RSA list.
                storeAuthenticationCredentialAAM.AppendValues(connection.Name, connection);
            }

            this.cbDomainSearchMethod.PopulateLocalized<CyberArkDomainSearchMethod>(v => v == this.Connection.CyberArkDashboard.CyberArkDomainSearchMethod);
            this.cbDomainField.PopulateLocalized<CyberArkDomainField>(v => v == this.Connection.CyberArkDashboard.CyberArkDomainField);
            this.txtDomainCustomField.Text = this.Connection.CyberArkDashboard.CyberArkDomainCustomField;

            // The extra array given to PopulateLocalized depends on
            // PrivateConnectionManager.IsCurrent and holds either the user vault source or
            // nothing.
            this.cbRSASecurIDSource.PopulateLocalized(v => v == this.Connection.CyberArkDashboard.RsaSecurIdCredentialSource,
                PrivateConnectionManager.IsCurrent ? [CyberArkRSASecurIDCredentialSource.FromCyberArkAAMUserVault] : Array.Empty<CyberArkRSASecurIDCredentialSource>());

            // Only the stored credential mode's fields are loaded; for example, an AAM entry
            // leaves the username, password and RSA widgets empty.
            switch (this.Connection.CyberArkDashboard.DashboardAuthenticationMode)
            {
                case CyberArkDashboardAuthenticationMode.UsernameAndPassword:
                    this.txtUsername.Text = this.Connection.CyberArkDashboard.Username;
                    this.txtPassword.Password = this.Connection.CyberArkDashboard.Password;
                    this.chkAlwaysAskPassword.Active = this.Connection.CyberArkDashboard.AlwaysAskPassword;
                    this.chkAppendRSASecurIDCodeToPassword.Active = this.Connection.CyberArkDashboard.CyberArkAppendRSASecurIDCodeToPassword;
                    
                    switch (this.Connection.CyberArkDashboard.RsaSecurIdCredentialSource)
                    {
                        case CyberArkRSASecurIDCredentialSource.FromRDM:
                            var rsaSecurIDSharedCredentialId = this.Connection.CyberArkDashboard.CyberArkRSASecurIDConnectionID;

                            // The selection is restored only when the stored ID is non-empty and
                            // the data source still finds that connection. Otherwise the combo has
                            // no active row, which CanSave rejects outside SAML when appending the
                            // RSA code is enabled.
                            if (!string.IsNullOrEmpty(rsaSecurIDSharedCredentialId) && EngineCurrencyManager.DataSourceEngine.FindConnection(rsaSecurIDSharedCredentialId) != null)
                            {
                                storeRSASecurIDSharedCredential.Foreach((model, _, iter) =>
                                {
                                    // A row whose value is not a Connection ends the walk, as does
                                    // the matching row once it is selected; other rows return
                                    // false so the walk continues.
                                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not Daldevel.RemoteDesktopManager.Business.Connection currentConnection)
                                    {
                                        return true;
                                    }
                                    if (this.Connection.CyberArkDashboard.CyberArkRSASecurIDConnectionID == currentConnection.ID.ToString())
                                    {
                                        this.cbRSASecurIDSharedCredential.SetActiveIter(iter);
                                        return true;
                                    }

                                    return false;
                                });
                            }
                            
                            break;
                        case CyberArkRSASecurIDCredentialSource.FromCyberArkAAMUserVault:
                            this.txtRSASecurIDUserVaultSearch.Text = this.Connection.CyberArkDashboard.RSASecurIDUserVaultSearchString;
                            break;
                    }
                    break;
                case CyberArkDashboardAuthenticationMode.AAM:
                    var aamSharedCredentialId = this.Connection.CyberArkDashboard.CyberArkAAMConnectionID;

                    // Same restore rule for the AAM credential. When the lookup fails, the combo
                    // stays unselected and CanSave rejects the AAM mode outside SAML.
                    if (!string.IsNullOrEmpty(aamSharedCredentialId) && EngineCurrencyManager.DataSourceEngine.FindConnection(aamSharedCredentialId) != null)
                    {
                        storeAuthenticationCredentialAAM.Foreach((model, _, iter) =>
                        {
                            if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not Daldevel.RemoteDesktopManager.Business.Connection currentConnection)
                            {
                                return true;
                            }
                            if (aamSharedCredentialId == currentConnection.ID.ToString())
                            {
                                this.cbAuthenticationCredentialAAM.SetActiveIter(iter);
                                return true;
                            }

                            return false;
                        });
                    }
                    break;
                case CyberArkDashboardAuthenticationMode.AAMUserVault:
                    this.txtAAMUserVaultSearch.Text = this.Connection.CyberArkDashboard.AAMUserVaultSearchString;
                    break;
            }

            // The connection options and PSM values load for every credential mode.
            this.chkAllowConnectHost.Active = this.Connection.CyberArkDashboard.AllowConnectHost;
            this.chkAskForReason.Active = this.Connection.CyberArkDashboard.AskForReason;
            this.chkAskForTicketNumber.Active = this.Connection.CyberArkDashboard.AskForTicket;
            this.txtTicketingSystem.Text = this.Connection.CyberArkDashboard.TicketingSystem;

            this.chkAllowConnectPSM.Active = this.Connection.CyberArkDashboard.AllowConnectPSM;
            // The stored PSM ID and name are restored as a pair, matching how the browse handler
            // sets them.
            this.psmServerConnectionId = this.Connection.CyberArkDashboard.PSMServerConnectionID;
            this.txtPSMServer.Text = this.Connection.CyberArkDashboard.PSMServerConnectionName;

            this.chkAllowConnectPVWA.Active = this.Connection.CyberArkDashboard.AllowConnectPVWA;

            // The extra array given to PopulateLocalized lists two username format values; the
            // stored format is preselected.
            this.cbUsernameFormat.PopulateLocalized(value => value == this.Connection.CyberArkDashboard.UserNameFormat,
                [ConnectionUserNameFormat.BrowserExtensionOnly, ConnectionUserNameFormat.FullyOverride]);

            // The domain combos and the custom field are filled again here with the same stored
            // values used earlier in this method.
            this.cbDomainSearchMethod.PopulateLocalized<CyberArkDomainSearchMethod>(value => value == this.Connection.CyberArkDashboard.CyberArkDomainSearchMethod);
            this.cbDomainField.PopulateLocalized<CyberArkDomainField>(value => value == this.Connection.CyberArkDashboard.CyberArkDomainField);
            this.txtDomainCustomField.Text = this.Connection.CyberArkDashboard.CyberArkDomainCustomField;
        }

        #endregion

        /// <summary>
        /// Opens the help link for the unlicensed banner through TrackingManager, tagged with the
        /// help campaign.
        /// </summary>
        private void OnInvalidLicenseHelp(object sender, EventArgs args)
        {
            const string link = "https://vendor.example/redirection/baed4c79-ac9c-4e8f-a4a7-66c8e1a1d58d";

            TrackingManager.OpenUrl(link, TrackingManager.CampaignHelp);
        }

        /// <summary>
        /// Lets the user pick a PSM server from the current UI engine's connections and stores its
        /// ID and name.
        /// </summary>
        private void OnBrowsePSMServer(object sender, EventArgs args)
        {
            // Only connections of type CyberArkPSM are offered.
            var psmServerConnections = EngineCurrencyManager.CurrentUIEngine.Connections.Where((c) =>
            {
                return c.ConnectionType == ConnectionType.CyberArkPSM;
            }).ToArray();

            // With no PSM connections, an error is shown and the current selection is kept.
            if (psmServerConnections.Length == 0)
            {
                UIManager.ShowErrorMessage(MsgResources.YouDontHaveAnyPSMServersConfiguredInThisVault);
                return;
            }

            // The window is disposed when the method returns, including on the early return after
            // a cancel.
            using var w = new SelectEntryWindow(ConnectionContent.All);
            
            w.LoadConnectionList(psmServerConnections);

            // Any response other than OK keeps the previous PSM ID and name.
            if (w.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // The ID and the displayed name are set together, keeping the pair consistent for
            // validation and saving.
            psmServerConnectionId = w.SelectedConnection.ID.ToString();
            txtPSMServer.Text = w.SelectedConnection.Name;
        }

        /// <summary>
        /// Empties both the shown name and the stored ID, so a later save with PSM allowed fails
        /// validation until a server is picked again.
        /// </summary>
        private void OnClearPSMServer(object sender, EventArgs args)
        {
            this.txtPSMServer.Text = string.Empty;
            this.psmServerConnectionId = string.Empty;
        }

        /// <summary>
        /// Runs only on toggle; neither LoadSettings nor SetControlState sets this entry's
        /// sensitivity.
        /// </summary>
        private void OnAskForTicketNumberToggle(object sender, EventArgs args)
        {
            this.txtTicketingSystem.Sensitive = this.chkAskForTicketNumber.Active;
        }

        /// <summary>
        /// Runs only on toggle; neither LoadSettings nor SetControlState sets the browse button's
        /// sensitivity.
        /// </summary>
        private void OnAllowConnectPSMToggle(object sender, EventArgs args)
        {
            this.butBrowsePSMServer.Sensitive = this.chkAllowConnectPSM.Active;
        }
        /// <summary>
        /// Repeats the domain part of SetControlState without touching the other widgets, with the
        /// same early returns when a combo has no active row.
        /// </summary>
        private void OnDomainChange(object sender, EventArgs args)
        {
            if (!cbDomainSearchMethod.GetActiveIter(out var searchIter))
            {
                return;
            }

            var searchMethod = (CyberArkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(searchIter, COMBOBOX_COLUMN_VALUE);

            // The field combo is enabled only for SamAccountType; the custom entry below follows
            // the same rule together with the CustomField choice.
            this.cbDomainField.Sensitive = searchMethod == CyberArkDomainSearchMethod.SamAccountType;

            if (!this.cbDomainField.GetActiveIter(out var fieldIter))
            {
                return;
            }

            this.txtDomainCustomField.Visible = searchMethod == CyberArkDomainSearchMethod.SamAccountType 
                                                && (CyberArkDomainField)(this.storeDomainField.GetValue(fieldIter, COMBOBOX_COLUMN_VALUE)) == CyberArkDomainField.CustomField;
        }

        /// <summary>
        /// Puts a generated password into the password entry.
        /// </summary>
        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            // A null or empty result from the generator leaves the current password unchanged.
            if (!string.IsNullOrEmpty(password))
            {
                this.txtPassword.Password = password;
            }
        }
    }
}
