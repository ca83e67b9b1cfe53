/*
 * Shows and edits the general settings of one user account as a settings page: name,
 * authentication type, rights level, password, email and several database login options. The
 * constructor wires the widgets, then LoadSettings fills them from the user entity and its custom
 * security data, and SetControlStates then works out which widgets are visible or enabled. Every
 * change handler calls SetControlStates again, so that method is the single place where widget
 * state follows from the current selections. ValidateData checks the entered values and reports
 * the first problem it finds. Save writes the widget values back into the user and stores the
 * custom security object as XML.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UI = Client.Utils.WidgetUtils;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Management.User
{
    public class UserGeneralSettingsView : Grid, ISettingPage
    {
        /// <summary>
        /// Index of the model column that holds the enum value behind each combo box row;
        /// CurrentUserType, CurrentAuthenticationType and CurrentTlsOption all read it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Variables

        [Builder.Object] private readonly Frame frameRights;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowWarning;
        [Builder.Object] private readonly Box boxWarning;
        [Builder.Object] private readonly Image imgUser;
        [Builder.Object] private readonly Label lblEmail;
        [Builder.Object] private readonly Label lblLoginEmail;
        [Builder.Object] private readonly Entry txtID;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtAzureADFederation;
        [Builder.Object] private readonly Entry txtFirstName;
        [Builder.Object] private readonly Entry txtLastName;
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtLoginEmail;
        [Builder.Object] private readonly ComboBox cbAuthenticationType;
        [Builder.Object] private readonly ComboBox cbTlsOption;
        [Builder.Object] private readonly ComboBox cbUserType;
        [Builder.Object] private readonly CheckButton chkIntegratedSecurity;
        [Builder.Object] private readonly CheckButton chkCreateDatabaseLoginSlashUser;
        [Builder.Object] private readonly CheckButton chkContainedDatabaseUser;
        [Builder.Object] private readonly CheckButton chkIsGuestOrFederatedUser;
        [Builder.Object] private readonly CheckButton chkEnabled;
        [Builder.Object] private readonly CheckButton chkUserMustChangePasswordAtNextLogon;
        [Builder.Object] private readonly CheckButton chkSendUserEmailInvite;
        [Builder.Object] private readonly CheckButton chkCanAdd;
        [Builder.Object] private readonly CheckButton chkCanEdit;
        [Builder.Object] private readonly CheckButton chkMove;
        [Builder.Object] private readonly CheckButton chkDelete;
        [Builder.Object] private readonly Button butBrowseUser;
        [Builder.Object] private readonly Button butPasswordVisibility;
        [Builder.Object] private readonly Button butShowPasswordGenerator;
        [Builder.Object] private readonly Button butContainedDatabaseUserHelp;
        [Builder.Object] private readonly Button butHelp;
        [Builder.Object] private readonly SizeGroup sgAuthenticationType;
        [Builder.Object] private readonly SizeGroup sgPassword;
        [Builder.Object] private readonly SizeGroup sgContainedUser;
        [Builder.Object] private readonly SizeGroup sgAzureADFederation;
        [Builder.Object] private readonly SizeGroup sgTlsOption;
        [Builder.Object] private readonly SizeGroup sgEmail;
        /// <summary>
        /// The data source supplies the capability flags (dataSource.Security) that decide which
        /// options are shown and which checks ValidateData runs.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;
        private readonly PasswordEntry txtPassword;
        private readonly UserEntity user;
        private readonly bool isNew;
        /// <summary>
        /// Captured once at construction: if Control was held when the page opened,
        /// SetControlStates shows and enables the authentication type combo even when it would be
        /// locked otherwise.
        /// </summary>
        private readonly bool forceEnableAuthenticationType;
        /// <summary>
        /// Set at the end of LoadSettings, either to the stored custom security or to defaults, and
        /// serialised back into the user by Save; Save needs LoadSettings to have run first.
        /// </summary>
        private CustomSecurity customSecurity;
        /// <summary>
        /// True when the data source supports only LocalAccountRequisingWindows; LoadSettings then
        /// forces that type and skips adding unsupported types.
        /// </summary>
        private bool isLegacy;

        #endregion

        public UserGeneralSettingsView(UserEntity user, BaseConnectionDataSource dataSource, bool isNew)
            : this(user, dataSource, isNew, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Holds a stored authentication type that the data source does not list, so
        /// SetControlStates can keep the combo shown and enabled for it. While it stays Unknown, an
        /// empty combo selection (which also reads as Unknown) matches it and unlocks the combo
        /// too.
        /// </summary>
        private ServerUserType unsupportedServerUserType = ServerUserType.Unknown;

        private UserGeneralSettingsView(UserEntity user, BaseConnectionDataSource dataSource, bool isNew, Builder builder) : base(builder.GetRawOwnedObject("UserGeneralSettingsView"))
        {
            // Fills the [Builder.Object] fields and connects the handlers, so it must run before
            // any of those fields are used.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Holds the state of the Control key at the moment the page is built; later key
            // presses have no effect.
            forceEnableAuthenticationType = UIService.ControlPressed;
            this.isNew = isNew;
            this.user = user;
            this.dataSource = dataSource;

            var butPasswordVisibilityWidget = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            // Wraps the builder's password entry together with its visibility button, and is later
            // used through Password and Sensitive.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);

            // The warning text is always added here, but SetControlStates only shows it for new
            // users whose database login checkbox is cleared.
            boxWarning.Add(new InfoTextView() { Text = UIResources.lblCreateDatabaseLoginSlashUserNotCheckedWarning });

            // LoadSettings must come first, because SetControlStates reads the combo selections
            // and checkbox values that LoadSettings sets.
            LoadSettings();
            SetControlStates();
        }

        #region Properties

        public bool CreateSQLServerLogin
        {
            // Counts only when the checkbox is both checked and visible. LoadSettings checks it by
            // default, so a hidden checkbox would otherwise report true; its visibility comes from
            // SetControlStates.
            get => (CurrentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows ||
                    CurrentAuthenticationType == ServerUserType.LocalAccountRequisingWindows) && chkCreateDatabaseLoginSlashUser.Active && chkCreateDatabaseLoginSlashUser.Visible;
            set => chkCreateDatabaseLoginSlashUser.Active = value;
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, there are two ways to get true. The checkbox
        /// counts for LocalAccountRequisingWindows or SQLServerAuthenticationRequiringWindows when
        /// the matching Windows flag is supported. LocalWindowsAccount and WindowsActiveDirectory
        /// give true whenever Windows authentication is supported, whatever the checkbox says.
        /// </summary>
        public bool IntegratedSecurity => ((dataSource.Security.IsWindowsAuthenticationSupported && CurrentAuthenticationType == ServerUserType.LocalAccountRequisingWindows) ||
                                           (dataSource.Security.IsSQLWindowsAuthenticationSupported && CurrentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows)) && chkIntegratedSecurity.Active ||
                                          (dataSource.Security.IsWindowsAuthenticationSupported &&
                                           (CurrentAuthenticationType == ServerUserType.LocalWindowsAccount || CurrentAuthenticationType == ServerUserType.WindowsActiveDirectory));
        public string Password => txtPassword.Password;

        UserType CurrentUserType
        {
            get
            {
                // With no row selected this falls back to View, the most limited rights level.
                if (cbUserType.GetActiveIter(out TreeIter iter))
                {
                    return (UserType)cbUserType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return UserType.View;
            }
        }

        ServerUserType CurrentAuthenticationType
        {
            get
            {
                // Unknown means nothing is selected; ValidateData rejects it when user profiles
                // are supported.
                if (cbAuthenticationType.GetActiveIter(out TreeIter iter))
                {
                    return (ServerUserType)cbAuthenticationType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return ServerUserType.Unknown;
            }
        }

        TlsOption CurrentTlsOption
        {
            get
            {
                if (cbTlsOption.GetActiveIter(out TreeIter iter))
                {
                    return (TlsOption)cbTlsOption.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no selection the TLS option falls back to OptionalUnchecked, not None; Save
                // writes None only when TLS is unsupported.
                return TlsOption.OptionalUnchecked;
            }
        }

        private int AuthenticationTypeCount
        {
            get
            {
                var count = 0;
                // Walks every row of the model each time it is read; returning false from the
                // callback keeps the walk going, so count ends as the row count.
                cbAuthenticationType.Model.Foreach((model, path, iter) => { count++; return false; });
                return count;
            }
        }

        bool CanAdd
        {
            get => chkCanAdd.Active;
            set => chkCanAdd.Active = value;
        }

        bool CanDelete
        {
            get => chkDelete.Active;
            set => chkDelete.Active = value;
        }

        bool CanEdit
        {
            get => chkCanEdit.Active;
            set => chkCanEdit.Active = value;
        }

        bool CanMove
        {
            get => chkMove.Active;
            set => chkMove.Active = value;
        }
        #endregion

        /// <summary>
        /// Writes the widget values into the user without checking them; the checks live in
        /// ValidateData. It always returns true.
        /// </summary>
        public bool Save()
        {
            var currentUserType = CurrentUserType;
            user.UserSecurity.Name = txtUserName.Text;
            user.UserSecurity.IsEnabled = chkEnabled.Active;

            switch (currentUserType)
            {
                // Administrator forces every right on and also grants every access flag. The other
                // types leave the access flags as they were.
                case UserType.Administrator:
                {
                    user.UserSecurity.IsAdministrator = true;
                    user.UserSecurity.CanAdd = true;
                    user.UserSecurity.CanDelete = true;
                    user.UserSecurity.CanEdit = true;
                    customSecurity.CanMove = true;
                    user.UserSecurity.HasAccessRDM = true;
                    user.UserSecurity.HasAccessWeb = true;
                    user.UserSecurity.HasAccessWebLogin = true;
                    user.UserSecurity.HasAccessLauncher = true;
                        break;
                }
                case UserType.PowerUser:
                {
                    user.UserSecurity.IsAdministrator = false;
                    user.UserSecurity.CanAdd = true;
                    user.UserSecurity.CanDelete = true;
                    user.UserSecurity.CanEdit = true;
                    customSecurity.CanMove = true;
                    break;
                }
                // Only the User type takes rights from the checkboxes. Move is kept only when add,
                // edit and move are all checked; for example, add and move checked with edit
                // cleared saves CanMove as false.
                case UserType.User:
                {
                    user.UserSecurity.IsAdministrator = false;
                    user.UserSecurity.CanAdd = CanAdd;
                    user.UserSecurity.CanDelete = CanDelete;
                    user.UserSecurity.CanEdit = CanEdit;
                    customSecurity.CanMove = CanAdd && CanEdit && CanMove;
                    break;
                }
                case UserType.View:
                {
                    user.UserSecurity.IsAdministrator = false;
                    user.UserSecurity.CanAdd = false;
                    user.UserSecurity.CanDelete = false;
                    user.UserSecurity.CanEdit = false;
                    customSecurity.CanMove = false;
                    break;
                }
            }

            user.UserSecurity.ServerUserType = CurrentAuthenticationType;

            user.UserSecurity.LoginEmail = txtLoginEmail.Text;
            // A hidden checkbox saves false even if it was checked, so its visibility rule in
            // SetControlStates also decides what is stored.
            user.UserAccount.UserMustChangePasswordAtNextLogon = chkUserMustChangePasswordAtNextLogon.Visible && chkUserMustChangePasswordAtNextLogon.Active;
            customSecurity.TlsOption = dataSource.Security.IsTlsOptionSupported ? CurrentTlsOption : TlsOption.None;
            customSecurity.IntegratedSecurity = IntegratedSecurity;
            customSecurity.ContainedDatabaseUser = chkContainedDatabaseUser.Active;
            // The federation domain is kept only while the guest or federated checkbox is checked;
            // otherwise any typed text is dropped.
            customSecurity.AzureADFederation = chkIsGuestOrFederatedUser.Active ? txtAzureADFederation.Text : string.Empty;

            // Without profile support the names are merged into FullName, which LoadSettings
            // splits again on spaces; with profile support they are stored separately.
            if (!dataSource.Security.IsUserProfileSupported)
            {
                user.UserAccount.FullName = FormatFullName(txtFirstName.Text, txtLastName.Text);
            }
            else
            {
                user.UserProfile.FirstName = txtFirstName.Text;
                user.UserProfile.LastName = txtLastName.Text;
            }

            user.UserAccount.Email = txtEmail.Text;
            user.SendEmailInvite = chkSendUserEmailInvite.Active;
            // The custom security changes above (move, TLS, integrated security, contained user,
            // federation) reach the user only through this XML copy.
            user.UserSecurity.CustomSecurity = customSecurity.ToXml();

            return true;
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, showing one error
        /// message and returning false. The password rules apply only to new users.
        /// </summary>
        public bool ValidateData()
        {
            if (dataSource.Security.IsUserProfileSupported && (CurrentAuthenticationType == ServerUserType.Unknown))
            {
                UIManager.ShowErrorMessage(MsgResources.TheAuthenticationTypeIsRequired);
                return false;
            }

            if (string.IsNullOrWhiteSpace(txtUserName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // The pipe character is refused outright, before the data source's own user name check
            // runs.
            if (txtUserName.Text.Contains("|"))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, "'|'"));
                return false;
            }

            if (!dataSource.Security.ValidateUserName(txtUserName.Text, IntegratedSecurity, isNew))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserIsInvalid);
                return false;
            }

            // The ID text is passed with the name, so the existing record being edited is not
            // reported as a duplicate of itself.
            if (dataSource.Context.User.UserInfoDuplicateExists(txtUserName.Text, txtID.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserAlreadyExists);
                return false;
            }

            if (dataSource.Security.IsUserEmailRequired && string.IsNullOrEmpty(txtEmail.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmailIsRequired);
                return false;
            }

            if (!string.IsNullOrEmpty(txtEmail.Text) && !ValidationUtils.IsValidEmailAddress(txtEmail.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmailHasInvalidFormat);
                return false;
            }

            // A password is required for a new user when a SQL Server login is created without
            // integrated security, or when the type is LocalAccountOrWindows.
            if (isNew && string.IsNullOrWhiteSpace(txtPassword.Password))
            {
                if ((CurrentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows && chkCreateDatabaseLoginSlashUser.Active && !IntegratedSecurity)
                    || CurrentAuthenticationType == ServerUserType.LocalAccountOrWindows)
                {
                    UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }

            if (isNew && CurrentAuthenticationType == ServerUserType.AzureAdWindowsIntegrated && chkIsGuestOrFederatedUser.Active && string.IsNullOrEmpty(txtAzureADFederation.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.AzureDomainIsRequired);
                return false;
            }
                        
            // Complexity and pwned checks run only for new LocalAccountOrWindows users, because
            // those are the users whose password is entered here.
            if (isNew && CurrentAuthenticationType == ServerUserType.LocalAccountOrWindows)
            {
                DataSourceSettings dss = ConnectionManager.DataSourceSettings;
                if (dss.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
                    PasswordComplexity passwordComplexity = new PasswordComplexity();
                    bool passwordComplexityPass = false;

                    switch (dss.CustomUserPasswordTemplateUsage)
                    {
                        case PasswordComplexityTemplateUsage.PreDefinedTemplate:
                            // If the configured template ID is not found, the check is treated as
                            // passed rather than blocking the save.
                            var template = dss.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dss.CustomUserPasswordTemplateID);
                            if (template == null)
                            {
                                passwordComplexityPass = true;
                                break;
                            }
                            passwordComplexity = template.ToComplexity();
                            passwordComplexityPass = PasswordComplexityManager.CheckPasswordComplexity(txtPassword.Password, passwordComplexity);
                            break;

                        case PasswordComplexityTemplateUsage.InUsePasswordConfigurationTemplates:
                            // Fixed minimums: at least 8 characters including one lowercase
                            // letter, one uppercase letter, one digit and one symbol; "Abcdef1!"
                            // has exactly one of each over 8 characters.
                            passwordComplexity.MinimumLengthCount = 8;
                            passwordComplexity.MinimumLowerCaseCount = 1;
                            passwordComplexity.MinimumUpperCaseCount = 1;
                            passwordComplexity.MinimumNumericCount = 1;
                            passwordComplexity.MinimumSymbolCount = 1;
                            passwordComplexityPass = PasswordComplexityManager.CheckPasswordComplexity(txtPassword.Password, passwordComplexity);
                            break;

                        case PasswordComplexityTemplateUsage.Custom:
                            passwordComplexity.MinimumLengthCount = dss.CustomUserPasswordMinimumLength;
                            passwordComplexity.MinimumLowerCaseCount = dss.CustomUserPasswordMinimumLowercase;
                            passwordComplexity.MinimumUpperCaseCount = dss.CustomUserPasswordMinimumUppercase;
                            passwordComplexity.MinimumNumericCount = dss.CustomUserPasswordMinimumNumeric;
                            passwordComplexity.MinimumSymbolCount = dss.CustomUserPasswordMinimumSymbols;
                            passwordComplexityPass = PasswordComplexityManager.CheckPasswordComplexity(txtPassword.Password, passwordComplexity);
                            break;
                    }

                    if (!passwordComplexityPass)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements);
                        return false;
                    }
                }

                // Both error results block the save, so the pwned check must be reachable or
                // turned off. Results not listed in the switch let validation go on.
                if (dss.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Enabled)
                {
                    var pwnedResult = PwnedManager.IsPasswordPwned(txtPassword.Password);
                    switch (pwnedResult)
                    {
                        case PasswordPwnedResult.Pwned:
                            UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                            return false;

                        case PasswordPwnedResult.ErrorWithKeepPasswordChoice:
                        case PasswordPwnedResult.ErrorWithDiscardPasswordChoice:
                            UIManager.ShowErrorMessage(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
                            return false;
                    }
                }
            }

            if (isNew && CurrentAuthenticationType == ServerUserType.AzureAdWindowsIntegrated && !dataSource.Security.CanUserSaveAzureADUser)
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.CannotCreateOffice365AzureADUserWithAccountNoneAzureADAccount, dataSource.Context.User.CurrentLoggedUserName));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Joins the names with a single space and leaves out empty parts, for example ("Ann", "")
        /// gives "Ann", ("", "Lee") gives "Lee", ("Ann", "Lee") gives "Ann Lee", and two empties
        /// give "".
        /// </summary>
        private static string FormatFullName(string firstName, string lastName)
        {
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName)) { return string.Empty; }
            if (string.IsNullOrEmpty(lastName)) { return firstName; }
            if (string.IsNullOrEmpty(firstName)) { return lastName; }

            return firstName + " " + lastName;
        }

        #region Secondary Methods
        /// <summary>
        /// Fills every widget from the user entity. It picks the authentication type, rebuilds the
        /// rights level from the stored flags, splits a legacy full name into first and last name,
        /// and sets up the customSecurity field.
        /// </summary>
        private void LoadSettings()
        {
            // Checked by default; CreateSQLServerLogin and the password rules read it only while
            // it is visible or relevant.
            chkCreateDatabaseLoginSlashUser.Active = true;

            imgUser.Pixbuf = user.LargeImage.ToPixbuf();

            ServerUserType[] supportedServerUserTypes = dataSource.Security.SupportedServerUserTypes() ?? Array.Empty<ServerUserType>();
            // For example, a supported list of exactly [LocalAccountRequisingWindows] makes this
            // true; an empty list or two or more entries make it false.
            isLegacy = !ArrayUtils.IsNullOrEmpty(supportedServerUserTypes) && supportedServerUserTypes.Length == 1 && supportedServerUserTypes[0] == ServerUserType.LocalAccountRequisingWindows;

            ServerUserType sUserType;
            if (user.UserSecurity.AuthenticationType.HasValue)
            {
                sUserType = user.UserSecurity.ServerUserType;

                // A new user with no chosen type gets the only supported type preselected.
                if (isNew && supportedServerUserTypes.Length == 1 && sUserType == ServerUserType.Unknown)
                {
                    sUserType = supportedServerUserTypes.First();
                }

                if (!isLegacy)
                {
                    // A stored type the data source does not list is added to the choices and
                    // remembered, so the current value still shows and the user can move off it.
                    bool isUnsupportedServerUserType = !supportedServerUserTypes.Contains(sUserType);
                    if (isUnsupportedServerUserType)
                    {
                        unsupportedServerUserType = sUserType;
                        supportedServerUserTypes = supportedServerUserTypes.Union(new[] { sUserType }).ToArray();
                    }
                }
            }
            else
            {
                // With no stored authentication type, the first supported type is used, or
                // LocalAccountRequisingWindows when none are listed.
                sUserType = ArrayUtils.IsNullOrEmpty(supportedServerUserTypes) ? ServerUserType.LocalAccountRequisingWindows : supportedServerUserTypes.First();
            }

            if (isLegacy)
            {
                sUserType = ServerUserType.LocalAccountRequisingWindows;
            }

            // Selects the row whose value equals sUserType.
            cbAuthenticationType.PopulateLocalizedFromList(supportedServerUserTypes, value => value == sUserType);

            txtID.Text = user.UserSecurity.ID.ToString().ToUpperInvariant();
            txtUserName.Text = user.UserSecurity.Name;
            CanAdd = user.UserSecurity.CanAdd;
            CanDelete = user.UserSecurity.CanDelete;
            CanEdit = user.UserSecurity.CanEdit;
            chkEnabled.Active = user.UserSecurity.IsEnabled;
            txtLoginEmail.Text = user.UserSecurity.LoginEmail;
            chkUserMustChangePasswordAtNextLogon.Active = user.UserAccount.UserMustChangePasswordAtNextLogon;

            // This local copy feeds the TLS, contained user and federation widgets even when the
            // user has no stored custom security; the field is set from it, or from defaults,
            // further down.
            CustomSecurity customSecurity = user.UserSecurity.GetCustomSecurityObject();

            // TlsOption.None is passed in the exclusion list, as Administrator is for cbUserType
            // below.
            cbTlsOption.PopulateLocalized(value => value == customSecurity.TlsOption, new[] { TlsOption.None });
            chkContainedDatabaseUser.Active = customSecurity.ContainedDatabaseUser;

            txtAzureADFederation.Text = customSecurity.AzureADFederation;
            chkIsGuestOrFederatedUser.Active = !string.IsNullOrEmpty(customSecurity.AzureADFederation);

            UserType userType;
            if (user.UserSecurity.IsAdministrator)
            {
                userType = UserType.Administrator;
            }
            else if (user.UserSecurity.CanAdd && user.UserSecurity.CanDelete && user.UserSecurity.CanEdit && customSecurity.CanMove)
            {
                userType = UserType.PowerUser;
            }
            else if (!user.UserSecurity.CanAdd && !user.UserSecurity.CanDelete && !user.UserSecurity.CanEdit)
            {
                userType = UserType.View;
            }
            else
            {
                userType = UserType.User;
            }
            
            // Only an administrator who is signed in is offered the Administrator rights level;
            // other callers get Administrator passed in the exclusion list.
            if (dataSource.Engine.Context.IsAdministrator)
            {
                cbUserType.PopulateLocalized(value => value == userType);
            }
            else
            {
                cbUserType.PopulateLocalized(value => value == userType, new[] { UserType.Administrator });
            }

            // The stored rights are written to the checkboxes again after the combo is filled, so
            // the User level shows the real per-right values.
            if (userType == UserType.User)
            {
                CanAdd = user.UserSecurity.CanAdd;
                CanEdit = user.UserSecurity.CanEdit;
                CanDelete = user.UserSecurity.CanDelete;
                CanMove = customSecurity.CanMove;
            }

            txtEmail.Text = user.UserAccount.Email;
            txtFirstName.Text = user.UserProfile.FirstName;
            txtLastName.Text = user.UserProfile.LastName;

            // A stored full name overrides empty profile fields. For "Ann Marie Lee" with no
            // profile names, the first name becomes "Ann" and the remaining words go to the last
            // name.
            var splittedFullName = string.IsNullOrEmpty(user.UserAccount.FullName) ? null : user.UserAccount.FullName.Split(' ').ToArray();
            if (splittedFullName != null)
            {
                txtFirstName.Text = string.IsNullOrEmpty(user.UserProfile.FirstName) ? splittedFullName.FirstOrDefault() : user.UserProfile.FirstName;

                if (string.IsNullOrEmpty(user.UserProfile.LastName))
                {
                    splittedFullName = splittedFullName.Skip(1).ToArray();
                    if (!ArrayUtils.IsNullOrEmpty(splittedFullName))
                    {
                        txtLastName.Text = splittedFullName.Aggregate((current, next) => current + " " + next, String.Empty);
                    }
                }
                else
                {
                    txtLastName.Text = user.UserProfile.LastName;
                }
            }

            // With no stored custom security, defaults are used: read-write offline mode, drag and
            // drop allowed and move allowed.
            if (string.IsNullOrEmpty(user.UserSecurity.CustomSecurity))
            {
                this.customSecurity = new CustomSecurity { OfflineMode = OfflineMode.ReadWrite, AllowDragAndDrop = true, CanMove = true };
            }
            else
            {
                this.customSecurity = customSecurity;
            }

            chkIntegratedSecurity.Active = this.customSecurity.IntegratedSecurity;
            // Overwrites the move checkbox set in the User branch above with the value from the
            // final custom security object, which is true when the defaults were used.
            this.CanMove = this.customSecurity.CanMove;

            // Administrators always show add, delete and edit as checked, whatever the stored
            // flags say.
            if (userType == UserType.Administrator)
            {
                CanAdd = true;
                CanDelete = true;
                CanEdit = true;
            }

            if (!dataSource.Security.IsWindowsAuthenticationSupported)
            {
                chkIntegratedSecurity.Active = false;
            }
        }

        /// <summary>
        /// Recomputes the visibility and sensitivity of every dependent widget from the current
        /// selections, with no state of its own, so it can be called after any change. Some later
        /// rules read visibility set earlier in the same call, so the order of the steps matters.
        /// </summary>
        private void SetControlStates()
        {
            UserType currentUserType = CurrentUserType;
            ServerUserType currentAuthenticationType = CurrentAuthenticationType;

            // The password change option is offered for LocalAccountOrWindows, or for SQL Server
            // authentication when the name is not "sa" and integrated security is hidden or
            // cleared.
            bool _userMustChangePasswordAtNextLogonVisible = dataSource.Security.IsUserMustChangePasswordAtNextLogonSupported && (currentAuthenticationType == ServerUserType.LocalAccountOrWindows
                                                                                                                                  || (currentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows && txtUserName.Text != "sa"
                                                                                                                                  && (!chkIntegratedSecurity.Visible || !chkIntegratedSecurity.Active)));

            // The individual rights checkboxes only matter for the User level, because Save
            // ignores them for the other levels.
            frameRights.Visible = currentUserType == UserType.User;
            chkDelete.Sensitive = currentUserType == UserType.User;
            chkCanEdit.Sensitive = currentUserType == UserType.User;
            chkCanAdd.Sensitive = currentUserType == UserType.User;

            // Integrated security can only be chosen while creating a user, and only for the two
            // authentication types that need Windows support.
            chkIntegratedSecurity.Visible = dataSource.Security.IsWindowsAuthenticationSupported && isNew && (currentAuthenticationType == ServerUserType.LocalAccountRequisingWindows ||
                                            (dataSource.Security.IsSQLWindowsAuthenticationSupported && currentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows));

            chkUserMustChangePasswordAtNextLogon.Visible = _userMustChangePasswordAtNextLogonVisible;

            chkSendUserEmailInvite.Visible = dataSource.Security.IsUserEmailInviteSupported;
            chkSendUserEmailInvite.Sensitive = !string.IsNullOrWhiteSpace(txtEmail.Text);

            // Move can only be changed when add and edit are both checked, which matches how Save
            // derives CanMove for the User level.
            chkMove.Sensitive = currentUserType == UserType.User && CanAdd && CanEdit;
            chkEnabled.Visible = dataSource.Security.IsDisableUserSupported;

            // The password can be typed only for new users without integrated security, and only
            // when a database login is created or the type is LocalAccountOrWindows.
            txtPassword.Sensitive = isNew && !IntegratedSecurity && (chkCreateDatabaseLoginSlashUser.Active || CurrentAuthenticationType == ServerUserType.LocalAccountOrWindows);
            butPasswordVisibility.Sensitive = butShowPasswordGenerator.Sensitive = txtPassword.Sensitive;
            txtUserName.Sensitive = isNew;

            imgUser.Visible = !isNew;

            // Hidden first, then shown again only for WindowsActiveDirectory when the data source
            // supports login emails.
            txtLoginEmail.Visible = false;
            lblLoginEmail.Visible = false;

            if (CurrentAuthenticationType == ServerUserType.WindowsActiveDirectory)
            {
                txtLoginEmail.Visible = dataSource.Security.IsLoginEmailSupported;
                lblLoginEmail.Visible = dataSource.Security.IsLoginEmailSupported;
            }

            // For existing users the federation row appears only if a domain is already stored;
            // new users always see it for AzureAdWindowsIntegrated.
            var azureADVisible = (!string.IsNullOrEmpty(txtAzureADFederation.Text) || isNew) && currentAuthenticationType == ServerUserType.AzureAdWindowsIntegrated;

            sgAzureADFederation.Widgets.ForEach(widget =>
            {
                widget.Visible = azureADVisible;
            });

            chkIsGuestOrFederatedUser.Visible = azureADVisible && isNew;
            txtAzureADFederation.Sensitive = azureADVisible && isNew && chkIsGuestOrFederatedUser.Active;

            var containedVisible = (dataSource.Security.IsContainedDatabaseUserSupported &&
                                          dataSource.Security.IsCreateDatabaseLoginSupported &&
                                          chkCreateDatabaseLoginSlashUser.Active &&
                                          (currentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows || currentAuthenticationType == ServerUserType.AzureAdWindowsIntegrated) && isNew);

            sgContainedUser.Widgets.ForEach(widget =>
            {
                widget.Visible = containedVisible;
            });

            // Disabled for AzureAdWindowsIntegrated because the next block forces it on in that
            // case.
            chkContainedDatabaseUser.Sensitive = containedVisible && !(currentAuthenticationType == ServerUserType.AzureAdWindowsIntegrated);

            var currentUser = dataSource.Context.User.UserEntity;

            if (containedVisible)
            {
                // When the chosen type, or the signed-in user's own type, is
                // AzureAdWindowsIntegrated, the contained database user option is locked on.
                if (currentAuthenticationType == ServerUserType.AzureAdWindowsIntegrated || (currentUser != null && currentUser.UserSecurity.ServerUserType == ServerUserType.AzureAdWindowsIntegrated))
                {
                    chkContainedDatabaseUser.Sensitive = false;
                    chkContainedDatabaseUser.Active = true;
                }
            }

            sgTlsOption.Widgets.ForEach(widget =>
            {
                widget.Visible = dataSource.Security.IsTlsOptionSupported;
            });

            sgEmail.Widgets.ForEach(widget =>
            {
                widget.Visible = true;
            });

            sgPassword.Widgets.ForEach(widget =>
            {
                widget.Visible = isNew && (currentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows ||
                                           currentAuthenticationType == ServerUserType.LocalAccountOrWindows ||
                                           currentAuthenticationType == ServerUserType.LocalAccountRequisingWindows);
            });

            // Reads txtPassword.Visible as it stands after the password size group was updated
            // just above, so this step must stay after that one.
            chkCreateDatabaseLoginSlashUser.Visible = isNew && dataSource.Security.IsCreateDatabaseLoginSupported &&
                                                      txtPassword.Visible && (currentAuthenticationType == ServerUserType.LocalAccountRequisingWindows
                                                                              || currentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows
                                                                              || currentAuthenticationType == ServerUserType.AzureAdWindowsIntegrated);

            // The warning appears exactly when a new user of a type that normally gets a database
            // login has that option cleared.
            scrolledWindowWarning.Visible = boxWarning.Visible = isNew && dataSource.Security.IsCreateDatabaseLoginSupported &&
                                         (currentAuthenticationType == ServerUserType.LocalAccountRequisingWindows || currentAuthenticationType == ServerUserType.SQLServerAuthenticationRequiringWindows)
                                         && !chkCreateDatabaseLoginSlashUser.Active;

            sgAuthenticationType.Widgets.ForEach(widget =>
            {
                // The authentication type row shows if there is a real choice (not exactly one
                // row) and profiles are supported or the type was assumed, if the unsupported
                // stored type is selected, or if Control was held at opening.
                widget.Visible = (AuthenticationTypeCount != 1 && dataSource.Security.IsUserProfileSupported) || (user.UserSecurity.IsServerUserTypeAssumed && AuthenticationTypeCount != 1)
                    || (currentAuthenticationType == unsupportedServerUserType) || forceEnableAuthenticationType;
            });

            // The combo stays editable for new users, for assumed types, for an unsupported stored
            // type, or when Control was held at opening; for other existing users it is locked.
            cbAuthenticationType.Sensitive = isNew || user.UserSecurity.IsServerUserTypeAssumed || currentAuthenticationType == unsupportedServerUserType || forceEnableAuthenticationType;
        }

        #endregion

        #region Events

        private void OnBrowseUser(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Opens an external help page about contained database users through the tracking manager.
        /// </summary>
        private void OnContainedDatabaseUserHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable", TrackingManager.CampaignHelp);
        }

        /// <summary>
        /// Opens the help page for this settings page through the tracking manager.
        /// </summary>
        private void OnHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://help.vendor.example/redirection/user-general-settings", TrackingManager.CampaignHelp);
        }

        private void OnChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// The rights handlers refresh widget state first and then report the new value, so
        /// listeners see the page already updated.
        /// </summary>
        private void OnCanAddChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this,nameof(CanAdd) , CanAdd);
        }

        private void OnCanEditChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this,nameof(CanEdit) , CanEdit);
        }

        private void OnCanDeleteChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this, nameof(CanDelete), CanDelete);
        }

        /// <summary>
        /// Changing the level resets the rights: Administrator and PowerUser check all four, while
        /// User and View clear all four, so switching to User starts with no rights.
        /// </summary>
        private void OnUserTypeChanged(object sender, EventArgs args)
        {
            switch (this.CurrentUserType)
            {
                case UserType.Administrator:
                case UserType.PowerUser:
                    this.CanAdd = true;
                    this.CanDelete = true;
                    this.CanEdit = true;
                    this.CanMove = true;
                    break;
                case UserType.User:
                case UserType.View:
                    this.CanAdd = false;
                    this.CanDelete = false;
                    this.CanEdit = false;
                    this.CanMove = false;
                    break;
            }

            this.SetControlStates();
            OptionChangeManager.SignalChanges(this, "UserType", CurrentUserType);
        }

        /// <summary>
        /// A new authentication type changes which password, login and Azure widgets apply, so the
        /// state is refreshed before the change is reported.
        /// </summary>
        private void OnAuthenticationType(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this, "ServerUserType", CurrentAuthenticationType);
        }

        private void OnCreateDatabaseLoginSlashUser(object sender, EventArgs args)
        {
            SetControlStates();
            OptionChangeManager.SignalChanges(this, "CreateDatabaseLoginSlashUser", chkCreateDatabaseLoginSlashUser.Active);
        }

        /// <summary>
        /// An empty result from the generator leaves the current password unchanged.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string password = UIManager.ShowPasswordGenerator(true);
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }
        #endregion
    }
}
