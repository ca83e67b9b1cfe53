/*
 * Edits a credential entry that resolves secrets from a vault, using a GTK form whose widgets are
 * attached by the Builder attributes. The constructor checks the Integration license and disables
 * the settings notebook when it is missing. It then calls LoadSettings, which copies the stored
 * Credentials into the widgets and fills the credential pickers from the connection list, and then
 * SetControlState. SaveInConnection checks the form with CanSave and writes the widget state back.
 * OnBrowseAccounts logs in with the chosen credentials and lets the user pick an account, whose
 * name and selectedAccountID are kept in the form until saving.
 */
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(CyberArkCredentialResolverConnectionTypeDescriptor))]
    public partial class CyberArkCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// The ListStores behind the combo boxes are read with the display text in column 0 and the
        /// stored enum or Connection in column 1. The property getters, SaveInConnection, CanSave
        /// and the version relabel in LoadSettings all depend on this layout.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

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

        [Builder.Object] private readonly Entry txtRSASecurIDUserVaultSearch;
        [Builder.Object] private readonly CheckButton chkAppendRSACodeToPassword;
        [Builder.Object] private readonly ComboBox cbRSASecurIDCredential;
        [Builder.Object] private readonly ListStore storeRSASecurID;

        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;
        [Builder.Object] private readonly ComboBox cbAuthenticationCredentials;
        [Builder.Object] private readonly ListStore storeAuthenticationCredentials;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Button butBrowseAccounts;

        [Builder.Object] private readonly ComboBox cbRSASecurIDSource;
        [Builder.Object] private readonly ListStore storeRSASecurIDSource;

        [Builder.Object] private readonly SizeGroup sgAccountSettings;
        [Builder.Object] private readonly SizeGroup sgAuthenticationMode;
        [Builder.Object] private readonly SizeGroup sgAccountSelection;
        [Builder.Object] private readonly SizeGroup sgSAML;
        [Builder.Object] private readonly SizeGroup sgRSATop;
        [Builder.Object] private readonly SizeGroup sgCredentialMode;

        [Builder.Object] private readonly Label lblUsername;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Label lblAuthenticationMode;
        [Builder.Object] private readonly Label lblRSASecurIDSource;
        [Builder.Object] private readonly Label lblAccount;
        /// <summary>
        /// Unlike its neighbours, this field is not filled by the builder; the constructor builds
        /// it around the raw builder widget so it can be paired with the visibility button.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Builder.Object] private readonly ComboBox cbDomainSearchMethod;
        [Builder.Object] private readonly ListStore storeDomainSearchMethod;
        [Builder.Object] private readonly ComboBox cbDomainField;
        [Builder.Object] private readonly ListStore storeDomainField;
        [Builder.Object] private readonly Entry txtCustomDomainField;

        [Builder.Object] private readonly CheckButton chkAskForReason;
        [Builder.Object] private readonly CheckButton chkAskForTicketNumber;
        [Builder.Object] private readonly Entry txtTicketingSystem;
        [Builder.Object] private readonly Label lblDomainField;
        [Builder.Object] private readonly Label lblTicketingSystem;

        /// <summary>
        /// Holds the account ID from the stored credentials or from the last pick in the account
        /// browser. It is written on save only when the always-prompt box is off.
        /// </summary>
        private string selectedAccountID;

        /// <summary>
        /// Set to true for the whole of LoadSettings while the widgets are being filled from the
        /// stored credentials.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Throws when the source combo has no selection, unlike RsaSecurIDCredentialSource below,
        /// which falls back to ConnectionID. CanSave and OnBrowseAccounts read this throwing form
        /// once the append-code box is active.
        /// </summary>
        private CyberArkRSASecurIDCredentialSource RSASecurIDCredentialSource => cbRSASecurIDSource.GetActiveIter(out var iter) ? (CyberArkRSASecurIDCredentialSource)storeRSASecurIDSource.GetValue(iter, COMBOBOX_COLUMN_VALUE) : throw new Exception("RSASecureIDSource empty");

        public CyberArkCredentialSettingsView(ConnectionEngine engine, Connection credentialConnection, ConnectionEditMode connectionEditMode) : base(engine, credentialConnection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/CyberArkCredentialSettingsView.cs")
        {
            // The error image and the license warning text are always prepared; only the grid's
            // visibility decides whether the user sees them.
            imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Pastel, ImageEffect.None).ToPixbuf();
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            // The visibility button wrapper is created first, and the PasswordEntry receives the
            // same builder button, so both act on one widget. TouchConnection ties the entry to
            // the edited Connection.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button){ TouchConnection = Connection };
            lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(Daldevel.Licensing.Enums.Product.Integration);
            // Without a license, the whole notebook is made insensitive, so the fields show their
            // values but cannot be edited.
            var validLicense = RegistrationManager.IsLicensed(Engine, Daldevel.Licensing.Enums.Product.Integration);
            gridInvalidLicense.Visible = !validLicense;
            notebookSettings.Sensitive = validLicense;

            // Settings must be loaded before SetControlState runs, so that enabling and disabling
            // reflect the stored values rather than empty widgets.
            LoadSettings();
            SetControlState();
        }

        /// <summary>
        /// Both connection getters return null when nothing is selected or when column 1 does not
        /// hold a Connection; callers treat null as "not chosen".
        /// </summary>
        private Connection AAMConnection => cbAuthenticationCredentials.GetActiveIter(out var iter) ? storeAuthenticationCredentials.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;
        private Connection RSASecurIDConnection => cbRSASecurIDCredential.GetActiveIter(out var iter) ? storeRSASecurID.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;

        /// <summary>
        /// With no selection this falls back to Native, so Windows-specific branches elsewhere are
        /// taken only after an explicit choice.
        /// </summary>
        private CyberArkAuthenticationMode AuthenticationMode => cbAuthenticationMode.GetActiveIter(out var iter) ? (CyberArkAuthenticationMode)storeAuthenticationMode.GetValue(iter, COMBOBOX_COLUMN_VALUE) : CyberArkAuthenticationMode.Native;

        /// <summary>
        /// Collapses the choice to two values: Latest1000691 is kept as is, and any other selected
        /// value or no selection gives Latest. For example, if the row relabelled in LoadSettings
        /// (value Latest) is selected, the result is Latest.
        /// </summary>
        private CyberArkApiVersion APIVersion => cbVersion.GetActiveIter(out var iter) ? (CyberArkApiVersion)storeVersion.GetValue(iter, COMBOBOX_COLUMN_VALUE) == CyberArkApiVersion.Latest1000691 ? CyberArkApiVersion.Latest1000691 : CyberArkApiVersion.Latest : CyberArkApiVersion.Latest;

        /// <summary>
        /// Used by SaveInConnection; when nothing is selected it saves ConnectionID instead of
        /// throwing.
        /// </summary>
        private CyberArkRSASecurIDCredentialSource RsaSecurIDCredentialSource => cbRSASecurIDSource.GetActiveIter(out var iter) ? (CyberArkRSASecurIDCredentialSource)storeRSASecurIDSource.GetValue(iter, COMBOBOX_COLUMN_VALUE) : CyberArkRSASecurIDCredentialSource.ConnectionID;

        #region BaseConnectionSettingsView

        /// <summary>
        /// Returns false without finishing the write when validation fails or a required combo has
        /// no selection. Fields are written only after CanSave(false) passes.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // This runs before any of the checks below, so it also happens on paths that later
            // return false.
            CyberArkManager.ClearCredentials(connectionToSave.Credentials);

            var authenticationMode = AuthenticationMode;

            // The credential-mode combo must have a selection even in Windows mode, where its
            // value is then ignored.
            if (!cbAuthenticationCredentialMode.GetActiveIter(out var iter))
            {
                return false;
            }

            // Windows authentication always stores UsernamePassword, whatever the credential-mode
            // combo shows.
            var authenticationCredentialMode = authenticationMode != CyberArkAuthenticationMode.Windows ?
                (CyberArkAuthenticationCredentialMode)storeAuthenticationCredentialMode.GetValue(iter, COMBOBOX_COLUMN_VALUE) :
                CyberArkAuthenticationCredentialMode.UsernamePassword;

            // This reads the flag already stored on the target, before the flag is overwritten
            // with the checkbox state further down.
            if (connectionToSave.Credentials.CyberArkAlwaysPromptWithList)
            {
                connectionToSave.Credentials.CyberArkSafeName = string.Empty;
            }

            if (!CanSave(false))
            {
                return false;
            }

            connectionToSave.Credentials.CyberArkUrl = txtWebServiceURL.Text;
            connectionToSave.Credentials.CyberArkVirtualDirectoryName = txtVirtualDirectory.Text;
            connectionToSave.Credentials.CyberArkApiVersion = APIVersion;

            if (!cbAuthenticationMode.GetActiveIter(out _))
            {
                return false;
            }

            connectionToSave.Credentials.CyberArkAuthenticationMode = authenticationMode;

            // In AAM mode the username, password and one-time-code fields are blanked so that no
            // leftover values travel with the AAM link. The other branch blanks the AAM ID in the
            // same way.
            if (authenticationCredentialMode == CyberArkAuthenticationCredentialMode.AAM)
            {
                connectionToSave.Credentials.CyberArkAAMConnectionID = AAMConnection?.ID.ToString() ?? string.Empty;
                connectionToSave.Credentials.CyberArkUseMyAccountSettings = false;
                connectionToSave.Credentials.CyberArkUsername = string.Empty;
                connectionToSave.Credentials.CyberArkPassword = string.Empty;
                connectionToSave.Credentials.CyberArkAppendRSASecurIDCodeToPassword = false;
                connectionToSave.Credentials.CyberArkRSASecurIDConnectionID = string.Empty;
            }
            else
            {
                // My account settings are stored only if the box is ticked and policy allows them.
                // For example, a ticked box under a disabling policy still saves false.
                connectionToSave.Credentials.CyberArkUseMyAccountSettings = chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings;
                // The username and password are saved only when their widgets are sensitive;
                // otherwise an empty string is stored, so disabled fields never carry stale text.
                connectionToSave.Credentials.CyberArkUsername = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
                connectionToSave.Credentials.CyberArkPassword = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
                connectionToSave.Credentials.CyberArkAppendRSASecurIDCodeToPassword = chkAppendRSACodeToPassword.Sensitive && chkAppendRSACodeToPassword.Active;
                connectionToSave.Credentials.CyberArkRSASecurIDConnectionID = RSASecurIDConnection?.ID.ToString() ?? string.Empty;
                connectionToSave.Credentials.CyberArkRSASecurIDCredentialSource = RsaSecurIDCredentialSource;
                connectionToSave.Credentials.CyberArkRSASecurIDUserVaultSearchString = txtRSASecurIDUserVaultSearch.Text;
                connectionToSave.Credentials.CyberArkAAMConnectionID = string.Empty;
            }

            // Always-prompt mode stores empty keywords and account ID, leaving the account to be
            // picked at use time.
            connectionToSave.Credentials.CyberArkKeywords = chkAlwaysPromptWithList.Active ? string.Empty : txtAccount.Text;
            connectionToSave.Credentials.CyberArkAccountID = chkAlwaysPromptWithList.Active ? string.Empty : selectedAccountID;
            connectionToSave.Credentials.CyberArkAlwaysPromptWithList = chkAlwaysPromptWithList.Active;

            // The domain combos must have a selection, or the save fails, even though the fields
            // before them have already been written.
            if (!cbDomainSearchMethod.GetActiveIter(out iter))
            {
                return false;
            }
            connectionToSave.Credentials.CyberArkDomainSearchMethod = (CyberArkDomainSearchMethod)storeDomainSearchMethod.GetValue(iter, COMBOBOX_COLUMN_VALUE);

            if (!cbDomainField.GetActiveIter(out iter))
            {
                return false;
            }
            connectionToSave.Credentials.CyberArkDomainField = (CyberArkDomainField)storeDomainField.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            connectionToSave.Credentials.CyberArkDomainCustomField = txtCustomDomainField.Text;

            connectionToSave.Credentials.CyberArkAskForReason = chkAskForReason.Active;
            connectionToSave.Credentials.CyberArkAskForTicket = chkAskForTicketNumber.Active;
            // The ticketing system text is kept only when the ticket box is ticked; otherwise it
            // is blanked.
            connectionToSave.Credentials.CyberArkTicketingSystem = chkAskForTicketNumber.Active ? txtTicketingSystem.Text : string.Empty;

            return true;
        }

        #endregion BaseConnectionSettingsView

        #region Function

        /// <summary>
        /// Fills every widget from Connection.Credentials and builds the two credential pickers.
        /// The order matters: the stores must be filled before the stored IDs can be matched and
        /// selected.
        /// </summary>
        private void LoadSettings()
        {
            isLoading = true;

            WidgetUtils.PopulateLocalized(cbDomainSearchMethod, value => value == Connection.Credentials.CyberArkDomainSearchMethod);
            WidgetUtils.PopulateLocalized(cbDomainField, value => value == Connection.Credentials.CyberArkDomainField);
            // The active version is taken from CyberArkManager.GetAPIVersion rather than read
            // directly from the credentials field.
            WidgetUtils.PopulateLocalized(cbVersion, value => value == CyberArkManager.GetAPIVersion(Connection.Credentials), new[] { CyberArkApiVersion.Legacy, CyberArkApiVersion.Version9 });

            // The third argument depends on PrivateConnectionManager.IsCurrent, so the
            // UserVaultSearch entry is treated differently when a private connection manager is
            // current.
            WidgetUtils.PopulateLocalized<CyberArkRSASecurIDCredentialSource>(cbRSASecurIDSource,
                v => v == Connection.Credentials.CyberArkRSASecurIDCredentialSource,
                PrivateConnectionManager.IsCurrent
                    ? new[] { CyberArkRSASecurIDCredentialSource.UserVaultSearch }
                    : Array.Empty<CyberArkRSASecurIDCredentialSource>());

            // Relabels the Latest row as its own text followed by the Latest1000691 text in
            // brackets. Returning true stops Foreach after that row, while false moves on to the
            // next one.
            storeVersion.Foreach((model, path, iter) =>
            {
                if ((CyberArkApiVersion)model.GetValue(iter, COMBOBOX_COLUMN_VALUE) != CyberArkApiVersion.Latest)
                {
                    return false;
                }
                model.SetValue(iter, COMBOBOX_COLUMN_NAME, LocalizationManager.GetEnumText(CyberArkApiVersion.Latest) + " (" + LocalizationManager.GetEnumText(CyberArkApiVersion.Latest1000691) + ")");
                return true;
            });

            WidgetUtils.PopulateLocalized(cbAuthenticationMode, value => value == Connection.Credentials.CyberArkAuthenticationMode);
            txtWebServiceURL.Text = Connection.Credentials.CyberArkUrl;
            txtVirtualDirectory.Text = Connection.Credentials.CyberArkVirtualDirectoryName;
            txtAccount.Text = Connection.Credentials.CyberArkKeywords;
            txtRSASecurIDUserVaultSearch.Text = Connection.Credentials.CyberArkRSASecurIDUserVaultSearchString;
            selectedAccountID = Connection.Credentials.CyberArkAccountID;

            chkAppendRSACodeToPassword.Active = Connection.Credentials.CyberArkAppendRSASecurIDCodeToPassword;
            chkAlwaysPromptWithList.Active = Connection.Credentials.CyberArkAlwaysPromptWithList;
            chkAskForReason.Active = Connection.Credentials.CyberArkAskForReason;
            chkAskForTicketNumber.Active = Connection.Credentials.CyberArkAskForTicket;
            txtTicketingSystem.Text = Connection.Credentials.CyberArkTicketingSystem;

            // The AAM picker lists only VaultSecure connections whose credential type is
            // CyberArkAAM; the stored AAM link is selected later, in the else branch below.
            foreach (var loginCredential in ConnectionManager.Connections.Where(conn => conn.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.VaultSecure && conn.Credentials.CredentialType == CredentialResolverConnectionType.CyberArkAAM))
            {
                storeAuthenticationCredentials.AppendValues(loginCredential.GetNameFull(Engine), loginCredential);
            }

            // The one-time-code picker is filled from VaultSecure connections of type
            // CyberArkSAML. The row whose ID string equals the stored ID is made active while the
            // store is being filled.
            foreach (var loginCredential in ConnectionManager.Connections.Where(conn => conn.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.VaultSecure && conn.Credentials.CredentialType == CredentialResolverConnectionType.CyberArkSAML))
            {
                var itr = storeRSASecurID.AppendValues(loginCredential.GetNameFull(Engine), loginCredential);
                if (loginCredential.ID.ToString() == Connection.Credentials.CyberArkRSASecurIDConnectionID)
                {
                    cbRSASecurIDCredential.SetActiveIter(itr);
                }
            }

            // The credential mode is inferred from the stored data. If my account is used, or a
            // username or password is set, the mode is UsernamePassword. For example, an empty
            // username, an empty password and my account off give AAM mode.
            if (Connection.Credentials.CyberArkUseMyAccountSettings || !string.IsNullOrEmpty(Connection.Credentials.CyberArkUsername) || !string.IsNullOrEmpty(Connection.Credentials.CyberArkPassword))
            {
                WidgetUtils.PopulateLocalized(cbAuthenticationCredentialMode, value => value == CyberArkAuthenticationCredentialMode.UsernamePassword);

                txtUsername.Text = Connection.Credentials.CyberArkUsername;
                txtPassword.Password = Connection.Credentials.CyberArkPassword;
                // A stored my-account flag is shown only while policy allows it, which matches the
                // rule applied on save.
                chkUseMyAccount.Active = Connection.Credentials.CyberArkUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            }
            else
            {
                WidgetUtils.PopulateLocalized(cbAuthenticationCredentialMode, value => value == CyberArkAuthenticationCredentialMode.AAM);
                // Selects the AAM row whose Connection ID equals the stored AAM ID. If none
                // matches, the combo keeps no selection and CanSave will later ask for an AAM
                // credential.
                storeAuthenticationCredentials.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection credential))
                    {
                        return false;
                    }

                    if (credential.ID.ToString() != Connection.Credentials.CyberArkAAMConnectionID)
                    {
                        return false;
                    }

                    cbAuthenticationCredentials.SetActiveIter(iter);
                    return true;
                });
            }

            // Under a disabling policy, the checkbox is removed from its parent grid; nothing is
            // removed if the parent is not a Grid.
            if (PolicyManager.Policy.DisableMyAccountSettings)
            {
                (chkUseMyAccount.Parent as Grid)?.Remove(chkUseMyAccount);
            }

            isLoading = false;
        }

        #endregion Function

        #region Helper

        /// <summary>
        /// Validates the form and shows a message for the first problem it finds. skipAccount lets
        /// the account browser run before any account has been chosen.
        /// </summary>
        private bool CanSave(bool skipAccount)
        {
            // The third argument differs from the constructor's license check; any failure here
            // returns false without further checks.
            if (!RegistrationManager.IsLicensed(Engine, Daldevel.Licensing.Enums.Product.Integration, true))
            {
                return false;
            }

            if (string.IsNullOrEmpty(txtWebServiceURL.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            // Windows authentication skips every credential, account and domain check; only the
            // URL is required.
            if (AuthenticationMode != CyberArkAuthenticationMode.Windows)
            {
                if (!cbAuthenticationCredentialMode.GetActiveIter(out var iter))
                {
                    return false;
                }

                var authenticationCredentialMode = (CyberArkAuthenticationCredentialMode)storeAuthenticationCredentialMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                if (authenticationCredentialMode == CyberArkAuthenticationCredentialMode.AAM && AAMConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                    return false;
                }
                if (authenticationCredentialMode == CyberArkAuthenticationCredentialMode.UsernamePassword)
                {
                    // With my account ticked, username and password may be empty, since they come
                    // from the user's own settings.
                    if (!chkUseMyAccount.Active && string.IsNullOrEmpty(txtUsername.Text))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
                        return false;
                    }
                    if (!chkUseMyAccount.Active && string.IsNullOrEmpty(txtPassword.Password))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtPassword);
                        return false;
                    }

                    // The one-time-code source must provide its key: a selected connection for
                    // ConnectionID, or search text for UserVaultSearch. Any other source value
                    // passes.
                    if (!chkUseMyAccount.Active && chkAppendRSACodeToPassword.Active)
                    {
                        switch (RSASecurIDCredentialSource)
                        {
                            case CyberArkRSASecurIDCredentialSource.ConnectionID when RSASecurIDConnection == null:
                                UIManager.ShowValidationErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired, cbRSASecurIDCredential);
                                return false;
                            case CyberArkRSASecurIDCredentialSource.UserVaultSearch when string.IsNullOrEmpty(txtRSASecurIDUserVaultSearch.Text):
                                UIManager.ShowValidationErrorMessage(MsgResources.TheRSASecurIDUserVaultSearchStringIsRequired, txtRSASecurIDUserVaultSearch);
                                return false;
                        }
                    }
                }
                if (!skipAccount && string.IsNullOrEmpty(txtAccount.Text) && !chkAlwaysPromptWithList.Active)
                {
                    UIManager.ShowValidationMessage(MsgResources.AccountIsRequired);
                    return false;
                }
                // A custom domain field is required only when the search method is UsingCustomCode
                // and the field is OtherFieldName, and both combos have selections.
                if (string.IsNullOrEmpty(txtCustomDomainField.Text) && cbDomainSearchMethod.GetActiveIter(out var iter1) && (CyberArkDomainSearchMethod)storeDomainSearchMethod.GetValue(iter1, COMBOBOX_COLUMN_VALUE) == CyberArkDomainSearchMethod.UsingCustomCode && cbDomainField.GetActiveIter(out var iter2) && (CyberArkDomainField)storeDomainField.GetValue(iter2, COMBOBOX_COLUMN_VALUE) == CyberArkDomainField.OtherFieldName)
                {
                    UIManager.ShowValidationMessage(MsgResources.YouMustEnterACustomDomainField);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves a username and password by one of three paths (AAM resolver, my account
        /// settings, or typed fields), logs in, makes sure a safe is visible, then opens the
        /// account picker. Every failure returns early and leaves txtAccount unchanged.
        /// </summary>
        private void OnBrowseAccounts(object sender, EventArgs args)
        {
            if (!CanSave(true))
            {
                return;
            }

            CyberArkContext ctx = null;
            var username = string.Empty;
            var password = string.Empty;

            // Unlike SaveInConnection, this does not force UsernamePassword for Windows mode; the
            // combo value is used as selected.
            if (!cbAuthenticationCredentialMode.GetActiveIter(out var iter))
            {
                return;
            }
            var resolver = (CyberArkAuthenticationCredentialMode)storeAuthenticationCredentialMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            if (resolver == CyberArkAuthenticationCredentialMode.AAM)
            {
                var dsTargetConnection = AAMConnection;
                if (dsTargetConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                    return;
                }

                // The AAM connection is run through its own credential resolver, and the
                // resolver's username and password become the login.
                var currentCredResolver = CredentialTypeManager.GetResolver(Engine, dsTargetConnection.Credentials);
                if (currentCredResolver == null)
                {
                    LogManager.LogDebug("AAM CredentialResolver was null.");
                    return;
                }

                try
                {
                    if (!currentCredResolver.Execute(Engine, dsTargetConnection, null, CredentialRepositoryDestination.None))
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A user cancel ends the browse without logging; any other exception is
                    // logged, and the browse also stops.
                    if (!(ex is UserCancelConnectionException))
                    {
                        LogManager.LogDebug(ex, false, true);
                    }
                    return;
                }

                username = currentCredResolver.UserName;
                password = currentCredResolver.Password;
            }
            else if (chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // Settings are fetched for the configured save location. Their username and
                // password are read after the optional settings dialog below.
                var userSettings = MyAccountSettingsManager.GetUserSettings(Engine, Engine.Context.UserSettings.CyberArkSaveLocation);
                // If the data source's stored username is empty, the my-account settings dialog
                // opens, and declining it cancels the browse.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.CyberArkUsername) && !UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.CyberArk))
                {
                    return;
                }
                username = userSettings.CyberArkUsername;
                password = userSettings.CyberArkPassword;

                // When the settings ask for a password each time, the prompt's result replaces the
                // stored password.
                if (userSettings.CyberArkAlwaysAskPassword)
                {
                    password = UIManager.ShowLoginPassword(StaticResources.CyberArk, ImageResources.GetSvgLargeImage(SvgNames.CyberArk, ImagePaletteType.Blue, ImageEffect.None));
                }

                // A one-time code is appended only when the chosen source has its key: a
                // connection ID, or a vault search string.
                if (userSettings.CyberArkAppendRSASecurIDCodeToPassword && ((userSettings.CyberArkRSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.ConnectionID && !string.IsNullOrEmpty(userSettings.CyberArkRSASecurIDConnectionID)) ||
                                                                            (userSettings.CyberArkRSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.UserVaultSearch && !string.IsNullOrEmpty(userSettings.CyberArkRSASecurIDUserVaultSearchString))))
                {
                    var loginRSASecurIDCredentialConnection = default(Connection);
                    switch (userSettings.CyberArkRSASecurIDCredentialSource)
                    {
                        case CyberArkRSASecurIDCredentialSource.ConnectionID:
                            loginRSASecurIDCredentialConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(userSettings.CyberArkRSASecurIDConnectionID);
                            break;
                        case CyberArkRSASecurIDCredentialSource.UserVaultSearch:
                            // A false return from the vault search ends the browse; otherwise the
                            // found connection comes back through the ref parameter.
                            if (!CyberArkManager.FindUserVaultRSASecurIDConnection(Engine, userSettings.CyberArkRSASecurIDUserVaultSearchString, ref loginRSASecurIDCredentialConnection))
                            {
                                return;
                            }
                            break;
                    }

                    if (loginRSASecurIDCredentialConnection == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                        return;
                    }

                    var rsaSecurIDCredResolver = CredentialTypeManager.GetResolver(Engine, loginRSASecurIDCredentialConnection.Credentials);
                    if (rsaSecurIDCredResolver == null)
                    {
                        LogManager.LogDebug("RSA CredentialResolver was null.");
                        return;
                    }

                    try
                    {
                        if (!rsaSecurIDCredResolver.Execute(Engine, loginRSASecurIDCredentialConnection, null, CredentialRepositoryDestination.None))
                        {
                            return;
                        }

                        // The resolved code is appended directly to the password. For example, a
                        // password "abc" and a code "123" give "abc123".
                        password += rsaSecurIDCredResolver.Password;
                    }
                    catch (Exception ex)
                    {
                        if (!(ex is UserCancelConnectionException))
                        {
                            LogManager.LogDebug(ex, false, true);
                        }
                        return;
                    }
                }
            }
            else
            {
                username = txtUsername.Text;
                password = txtPassword.Password;

                // This mirrors the my-account branch but reads the source, the connection and the
                // search text from this form's widgets.
                if (chkAppendRSACodeToPassword.Active && ((RSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.ConnectionID && !string.IsNullOrEmpty(RSASecurIDConnection?.ID.ToString())) ||
                                                           (RSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.UserVaultSearch && !string.IsNullOrEmpty(txtRSASecurIDUserVaultSearch.Text))))
                {
                    var loginRSASecurIDCredentialConnection = default(Connection);
                    switch (RSASecurIDCredentialSource)
                    {
                        case CyberArkRSASecurIDCredentialSource.ConnectionID:
                            loginRSASecurIDCredentialConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(RSASecurIDConnection?.ID.ToString());
                            break;
                        case CyberArkRSASecurIDCredentialSource.UserVaultSearch:
                            if (!CyberArkManager.FindUserVaultRSASecurIDConnection(Engine, txtRSASecurIDUserVaultSearch.Text, ref loginRSASecurIDCredentialConnection))
                            {
                                return;
                            }
                            break;
                    }

                    if (loginRSASecurIDCredentialConnection == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                        return;
                    }

                    var rsaSecurIDCredResolver = CredentialTypeManager.GetResolver(Engine, loginRSASecurIDCredentialConnection.Credentials);
                    if (rsaSecurIDCredResolver == null)
                    {
                        LogManager.LogDebug("RSA CredentialResolver was null.");
                        return;
                    }

                    try
                    {
                        if (!rsaSecurIDCredResolver.Execute(Engine, loginRSASecurIDCredentialConnection, null, CredentialRepositoryDestination.None))
                        {
                            return;
                        }

                        password += rsaSecurIDCredResolver.Password;
                    }
                    catch (Exception ex)
                    {
                        if (!(ex is UserCancelConnectionException))
                        {
                            LogManager.LogDebug(ex, false, true);
                        }
                        return;
                    }
                }
            }

            // This reads the combo directly, so no selection ends the browse instead of falling
            // back to Native as AuthenticationMode does.
            if (!cbAuthenticationMode.GetActiveIter(out iter))
            {
                return;
            }
            var authenticationMode = (CyberArkAuthenticationMode)storeAuthenticationMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);

            ctx = CyberArkManager.LoginPvwa(Engine, txtWebServiceURL.Text, txtVirtualDirectory.Text, APIVersion, authenticationMode, username, password);
            // A missing context or an empty token counts as a failed login.
            if (string.IsNullOrEmpty(ctx?.Token))
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkUnableToConnectToServer);
                return;
            }

            var safes = CyberArkManager.GetFirstDisplayedSafes(Engine, ctx, 11, 0, out _);
            // At least one safe must come back before the picker opens; null and empty results
            // both give the same error.
            if (safes == null || safes.Length < 1)
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkNoSafeCouldBeFound);
                return;
            }

            var wnd = new SelectCyberArkAccountWindow(ctx);
            // The window is disposed whether or not the user confirms; only an Ok response copies
            // the chosen account's name and ID into the form.
            try
            {
                if (wnd.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                txtAccount.Text = wnd.SelectedAccount.Name;
                selectedAccountID = wnd.SelectedAccount.ID;
            }
            finally
            {
                wnd.Dispose();
            }
        }

        private void OnInvalidLicenseHelp(object sender, EventArgs args)
        {
            RegistrationManager.LaunchHelpForIntegrations();
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var generatedPassword = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            if (string.IsNullOrEmpty(generatedPassword))
            {
                return;
            }

            txtPassword.Password = generatedPassword;
        }

        void OnVersionChange(object sender, EventArgs args)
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
            // Always-prompt mode disables both the account entry and the browse button, which
            // matches CanSave not requiring an account then.
            butBrowseAccounts.Sensitive = txtAccount.Sensitive = !chkAlwaysPromptWithList.Active;
        }

        private void OnAskForTicketNumberToggle(object sender, EventArgs args)
        {
            // The ticketing system entry is editable only while ticket numbers are requested; on
            // save, its text is kept only in that same state.
            txtTicketingSystem.Sensitive = chkAskForTicketNumber.Active;
        }

        /// <summary>
        /// Like most change handlers here, this only recomputes widget state through
        /// SetControlState.
        /// </summary>
        void OnRSASecurIDSourceChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        #endregion Helper
    }
}
