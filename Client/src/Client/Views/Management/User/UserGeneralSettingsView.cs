/*
 * Edits the general settings of one user account in a GTK page: name, user type and rights,
 * authentication type, password, e-mail, TLS option and directory options. The constructor wires
 * the Builder widgets, then LoadSettings copies the UserEntity and its parsed CustomSecurity into
 * the controls, then SetControlStates derives visibility and sensitivity. Every change handler
 * re-runs SetControlStates, and most also report the change through OptionChangeManager.
 * ValidateData checks the entered values against the data source's security capabilities and stops
 * at the first failing rule. Save writes the controls back into the same UserEntity and serializes
 * the shared customSecurity object to XML.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Linq;

using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Management.User;

public class UserGeneralSettingsView : BaseView, ISettingPage, IEngine
{
	/// <summary>
	/// Index of the combo box model column that holds the enum value. The Current* properties cast
	/// what they read there.
	/// </summary>
	private const int COMBOBOX_COLUMN_VALUE = 1;

    /// <summary>
    /// Set by LoadSettings when the user's stored authentication type is not in the data source's
    /// supported list. SetControlStates keeps the authentication row visible and editable while
    /// that type is selected.
    /// </summary>
    private ServerUserType unsupportedServerUserType = ServerUserType.None;

    /// <summary>
    /// Autoconnect must run before LoadSettings so that the [Builder.Object] fields are bound.
    /// LoadSettings must run before SetControlStates, because SetControlStates reads the combo
    /// selections and check boxes that LoadSettings fills.
    /// </summary>
    private UserGeneralSettingsView(ConnectionEngine engine, UserEntity user, bool isNew, Builder builder) : base(engine, builder.GetRawOwnedObject("UserGeneralSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        // Captured once, at construction. If Control is held while the page opens, the
        // authentication type row stays shown and editable for the page's whole life.
        this.forceEnableAuthenticationType = Kernel.UIService.ControlPressed;
        this.isNew = isNew;
        this.user = user;

        var visibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
        this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);

        // Warning shown by SetControlStates for new Database or SQLServer users when the
        // create-login check box is cleared.
        this.boxWarning.Add(new InfoTextView() { Text = UIResources.lblCreateDatabaseLoginSlashUserNotCheckedWarning });

        LoadSettings();
        SetControlStates();
    }

    public UserGeneralSettingsView(ConnectionEngine engine, UserEntity user, bool isNew) : this(engine, user, isNew, BuilderHelper.CreateBuilder())
    {
    }

    private BaseConnectionDataSource DataSource
    {
        get { return Engine.DataSource; }
    }

    public bool CreateSQLServerLogin
    {
        get
        {
            // True only when the type is SQLServer or Database and the create-login box is both
            // checked and visible. A checked but hidden box counts as false.
            return (this.CurrentAuthenticationType == ServerUserType.SQLServer || this.CurrentAuthenticationType == ServerUserType.Database) && (this.chkCreateDatabaseLoginSlashUser.Active && this.chkCreateDatabaseLoginSlashUser.Visible);
        }
        set
        {
            this.chkCreateDatabaseLoginSlashUser.Active = value;
        }
    }

    public bool IntegratedSecurity
    {
        get
        {
            // Two ways to be true. The first: the check box is checked and either the type is
            // Database with Windows authentication supported, or the type is SQLServer with SQL
            // Windows authentication supported. The second: Windows authentication is supported
            // and the type is Windows or ActiveDirectory, whatever the check box says.
            return ((DataSource.Security.IsWindowsAuthenticationSupported && this.CurrentAuthenticationType == ServerUserType.Database) || (DataSource.Security.IsSQLWindowsAuthenticationSupported && this.CurrentAuthenticationType == ServerUserType.SQLServer)) && this.chkIntegratedSecurity.Active ||
                   (DataSource.Security.IsWindowsAuthenticationSupported && (this.CurrentAuthenticationType == ServerUserType.Windows || this.CurrentAuthenticationType == ServerUserType.ActiveDirectory));
        }
    }

    public string Password
    {
        get
        {
            return this.txtPassword.Password;
        }
    }

    private UserType CurrentUserType
    {
        get
        {
            // With no active row, this falls back to ReadOnlyUser, so Save grants no add, edit,
            // delete or move rights.
            if (this.cbUserType.GetActiveIter(out TreeIter iter))
            {
                return (UserType)this.cbUserType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
            return UserType.ReadOnlyUser;
        }
    }

    private ServerUserType CurrentAuthenticationType
    {
        get
        {
            // Returns None when nothing is selected. ValidateData rejects None when user profiles
            // are supported.
            if (this.cbAuthenticationType.GetActiveIter(out TreeIter iter))
            {
                return (ServerUserType)this.cbAuthenticationType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
            return ServerUserType.None;
        }
    }

    private TlsOption CurrentTlsOption
    {
        get
        {
            // Defaults to Recommended when nothing is selected. Save still writes None if the data
            // source does not support TLS options.
            if (this.cbTlsOption.GetActiveIter(out TreeIter iter))
            {
                return (TlsOption)this.cbTlsOption.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
            return TlsOption.Recommended;
        }
    }

    private int AuthenticationTypeCount
    {
        get
        {
            int i = 0;
            // Counts the model rows. Returning false from the callback tells Foreach to continue
            // to the next row.
            cbAuthenticationType.Model.Foreach((m, p, iter) =>
            {
                i++;
                return false;
            });
            return i;
        }
    }

    private bool CanAdd
    {
        get
        {
            return this.chkCanAdd.Active;
        }
        set
        {
            this.chkCanAdd.Active = value;
        }
    }

    private bool CanDelete
    {
        get
        {
            return this.chkDelete.Active;
        }
        set
        {
            this.chkDelete.Active = value;
        }
    }

    private bool CanEdit
    {
        get
        {
            return this.chkCanEdit.Active;
        }
        set
        {
            this.chkCanEdit.Active = value;
        }
    }

    private bool CanMove
    {
        get
        {
            return this.chkMove.Active;
        }
        set
        {
            this.chkMove.Active = value;
        }
    }

    public bool Save()
    {
        // The user type decides the rights. Only LimitedUser takes them from the check boxes. The
        // other types overwrite them with fixed values.
        var userType = this.CurrentUserType;

        user.UserSecurity.Name = this.txtUserName.Text;
        user.UserSecurity.IsEnabled = this.chkEnabled.Active;

        switch (userType)
        {
            case UserType.Administrator:
                {
                    // Only Administrator turns on the access flags. The other cases leave
                    // HasAccess* as they were.
                    user.UserSecurity.IsAdministrator = true;
                    user.UserSecurity.CanAdd = true;
                    user.UserSecurity.CanDelete = true;
                    user.UserSecurity.CanEdit = true;
                    this.customSecurity.CanMove = true;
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
                    this.customSecurity.CanMove = true;
                    break;
                }
            case UserType.LimitedUser:
                {
                    user.UserSecurity.IsAdministrator = false;
                    user.UserSecurity.CanAdd = this.CanAdd;
                    user.UserSecurity.CanDelete = this.CanDelete;
                    user.UserSecurity.CanEdit = this.CanEdit;
                    // Move is kept only when Add and Edit are also granted, matching the chkMove
                    // sensitivity rule. For example, Add on, Edit off and Move on saves CanMove as
                    // false.
                    this.customSecurity.CanMove = this.CanAdd && this.CanEdit && this.CanMove;
                    break;
                }
            case UserType.ReadOnlyUser:
                {
                    user.UserSecurity.IsAdministrator = false;
                    user.UserSecurity.CanAdd = false;
                    user.UserSecurity.CanDelete = false;
                    user.UserSecurity.CanEdit = false;
                    this.customSecurity.CanMove = false;
                    break;
                }
        }

        // These customSecurity assignments must come before the ToXml call below. Otherwise they
        // would not reach UserSecurity.CustomSecurity.
        this.user.UserSecurity.ServerUserType = this.CurrentAuthenticationType;
        this.user.UserSecurity.LoginEmail = this.txtLoginEmail.Text;
        // A hidden check box is saved as false, even if it was left checked.
        this.user.UserAccount.UserMustChangePasswordAtNextLogon = this.chkUserMustChangePasswordAtNextLogon.Visible && this.chkUserMustChangePasswordAtNextLogon.Active;
        this.customSecurity.TlsOption = DataSource.Security.IsTlsOptionSupported ? this.CurrentTlsOption : TlsOption.None;
        this.customSecurity.IntegratedSecurity = this.IntegratedSecurity;
        this.customSecurity.ContainedDatabaseUser = this.chkContainedDatabaseUser.Active;
        // When the guest/federated box is cleared, the federation text is dropped and an empty
        // string is stored.
        this.customSecurity.AzureADFederation = this.chkIsGuestOrFederatedUser.Active ? this.txtAzureADFederation.Text : string.Empty;
       
        // Without user profile support, only a combined FullName is stored. With it, first and
        // last names are kept separately.
        if (!DataSource.Security.IsUserProfileSupported)
        {
            this.user.UserAccount.FullName = FormatFullName(this.txtFirstName.Text, this.txtLastName.Text);
        }
        else
        {
            this.user.UserProfile.FirstName = this.txtFirstName.Text;
            this.user.UserProfile.LastName = this.txtLastName.Text;
        }

        user.UserAccount.Email = this.txtEmail.Text;
        user.SendEmailInvite = this.chkSendUserEmailInvite.Active;
        // Serializes the object loaded or created in LoadSettings. Save therefore needs
        // LoadSettings to have run first, which the constructor ensures.
        user.UserSecurity.CustomSecurity = this.customSecurity.ToXml();

        return true;
    }

    public bool ValidateData()
    {
        // Checks run in a fixed order. The first failing check shows one error message and returns
        // false, so later checks are not reached.
        if (this.DataSource.Security.IsUserProfileSupported && this.CurrentAuthenticationType == ServerUserType.None)
        {
            UIManager.ShowErrorMessage(MsgResources.TheAuthenticationTypeIsRequired);
            return false;
        }

        if (string.IsNullOrWhiteSpace(this.txtUserName.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
            return false;
        }

        // The '|' character is rejected before the data source's own name check runs.
        if (this.txtUserName.Text.Contains("|"))
        {
            UIManager.ShowErrorMessage(string.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, "'|'"));
            return false;
        }

        if (!DataSource.Security.ValidateUserName(this.txtUserName.Text, this.IntegratedSecurity, this.isNew))
        {
            UIManager.ShowErrorMessage(MsgResources.TheUserIsInvalid);
            return false;
        }

        // The duplicate check passes the user's own ID from txtID, so an existing user is not
        // compared against itself.
        if (DataSource.Context.User.UserInfoDuplicateExists(this.txtUserName.Text, this.txtID.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheUserAlreadyExists);
            return false;
        }

        if (DataSource.Security.IsUserEmailRequired && string.IsNullOrEmpty(this.txtEmail.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheEmailIsRequired);
            return false;
        }

        // An empty e-mail passes this format check. Whether e-mail is required at all is decided
        // by the check above.
        if (!string.IsNullOrEmpty(this.txtEmail.Text) && !ValidationUtils.IsValidEmailAddress(this.txtEmail.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheEmailHasInvalidFormat);
            return false;
        }

        // A password is required only for new users. It is needed for SQLServer when a login is
        // being created without integrated security, and always for Custom. Existing users may
        // leave it blank.
        if (this.isNew && string.IsNullOrWhiteSpace(this.txtPassword.Password))
        {
            if ((this.CurrentAuthenticationType == ServerUserType.SQLServer && this.chkCreateDatabaseLoginSlashUser.Active && !this.IntegratedSecurity) || (this.CurrentAuthenticationType == ServerUserType.Custom))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }
        }
        if (this.isNew && this.CurrentAuthenticationType == ServerUserType.MfaActiveDirectory && this.chkIsGuestOrFederatedUser.Active && string.IsNullOrEmpty(this.txtAzureADFederation.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.AzureDomainIsRequired);
            return false;
        }

        // Complexity and breach checks apply only to new Custom users. They use the data source
        // settings from ConnectionManager.
        if (this.isNew && this.CurrentAuthenticationType == ServerUserType.Custom)
        {
            var dss = ConnectionManager.DataSourceSettings;

            if (dss.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.NoRestriction)
            {
                PasswordComplexity complexity = new PasswordComplexity();

                bool validPassword = false;

                switch (dss.CustomUserPasswordTemplateUsage)
                {
                    case PasswordComplexityTemplateUsage.UseTemplate:
                        var config = dss.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dss.CustomUserPasswordTemplateID);

                        // A template ID that matches none of the configured templates lets any
                        // password through.
                        if (config == null)
                        {
                            // no templates configured, allow any password
                            validPassword = true;
                        }
                        else
                        {
                            complexity = config.ToComplexity();
                            validPassword = PasswordComplexityManager.CheckPasswordComplexity(this.txtPassword.Password, complexity);
                        }

                        break;


                    case PasswordComplexityTemplateUsage.CompliantWithAnAzureTenantPasswordPolicy:
                        // Fixed rule: at least eight characters, with at least one lowercase
                        // letter, one uppercase letter, one digit and one symbol.
                        complexity.MinimumLengthCount = 8;
                        complexity.MinimumLowerCaseCount = 1;
                        complexity.MinimumUpperCaseCount = 1;
                        complexity.MinimumNumericCount = 1;
                        complexity.MinimumSymbolCount = 1;
                        validPassword = PasswordComplexityManager.CheckPasswordComplexity(this.txtPassword.Password, complexity);
                        break;


                    case PasswordComplexityTemplateUsage.Custom:
                        complexity.MinimumLengthCount = dss.CustomUserPasswordMinimumLength;
                        complexity.MinimumLowerCaseCount = dss.CustomUserPasswordMinimumLowercase;
                        complexity.MinimumUpperCaseCount = dss.CustomUserPasswordMinimumUppercase;
                        complexity.MinimumNumericCount = dss.CustomUserPasswordMinimumNumeric;
                        complexity.MinimumSymbolCount = dss.CustomUserPasswordMinimumSymbols;
                        validPassword = PasswordComplexityManager.CheckPasswordComplexity(this.txtPassword.Password, complexity);
                        break;
                }

                if (!validPassword)
                {
                    UIManager.ShowErrorMessage(MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements);
                    return false;
                }
            }

            // Only Forbid mode calls PwnedManager. An Unknown or Error result blocks the save just
            // as Pwned does, while any other result lets validation continue.
            if (dss.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Forbid)
            {
                var pwnedResult = PwnedManager.IsPasswordPwned(this.txtPassword.Password);

                switch (pwnedResult)
                {
                    case PasswordPwnedResult.Pwned:
                        UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                        return false;

                    case PasswordPwnedResult.Unknown:
                    case PasswordPwnedResult.Error:
                        UIManager.ShowErrorMessage(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
                        return false;
                }
            }
        }

        // New MfaActiveDirectory users can be created only when the data source reports that the
        // current session user may save such users. The message names the logged-in user.
        if (this.isNew && this.CurrentAuthenticationType == ServerUserType.MfaActiveDirectory && !DataSource.Security.CanUserSaveAzureADUser)
        {
            UIManager.ShowErrorMessage(string.Format(MsgResources.CannotCreateOffice365AzureADUserWithAccountNoneAzureADAccount, DataSource.Context.User.CurrentLoggedUserName));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Joins the non-empty parts with one space. For example, ("", "B") gives "B", ("A", "B") gives
    /// "A B", and two empty values give an empty string.
    /// </summary>
    private static string FormatFullName(string firstName, string lastName)
    {
        if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
        {
            return string.Empty;
        }
        if (string.IsNullOrEmpty(lastName))
        {
            return firstName;
        }
        if (string.IsNullOrEmpty(firstName))
        {
            return lastName;
        }
        return firstName + " " + lastName;
    }

    private void LoadSettings()
    {
        // Starts checked. SetControlStates then decides whether the box is visible at all.
        chkCreateDatabaseLoginSlashUser.Active = true;

        imgUser.Pixbuf = user.LargeImage.ToPixbuf();

        // A null list from the data source becomes an empty array. This keeps the Length and First
        // checks below safe.
        var authenticationTypes = DataSource.Security.SupportedServerUserTypes() ?? Array.Empty<ServerUserType>();
        // Legacy means the data source supports exactly one type, Database. In that mode the
        // stored type is ignored and Database is always selected.
        isLegacy = !authenticationTypes.IsNullOrEmpty() && authenticationTypes.Length == 1 && authenticationTypes[0] == ServerUserType.Database;

        ServerUserType authenticationType;

        if (user.UserSecurity.AuthenticationType.HasValue)
        {
            authenticationType = user.UserSecurity.ServerUserType;

            // A new user stored as None, on a data source with a single supported type, is given
            // that type.
            if (isNew && authenticationTypes.Length == 1 && authenticationType == ServerUserType.None)
            {
                authenticationType = authenticationTypes.First();
            }

            if (!isLegacy && !authenticationTypes.Contains(authenticationType))
            {
                unsupportedServerUserType = authenticationType;
                // The stored type is appended to the combo list so that it stays selectable. The
                // field is recorded so that SetControlStates keeps the row visible and editable.
                authenticationTypes = authenticationTypes.Union(new[] { authenticationType }).ToArray();
            }
        }
        else
        {
            // When no authentication type is stored, the first supported type is used, or Database
            // if the list is empty.
            authenticationType = authenticationTypes.IsNullOrEmpty() ? ServerUserType.Database : authenticationTypes.First();
        }

        if (isLegacy)
        {
            authenticationType = ServerUserType.Database;
            
        }

        this.cbAuthenticationType.PopulateLocalizedFromList(authenticationTypes, value => value == authenticationType);

        txtID.Text = user.UserSecurity.ID.ToString().ToUpperInvariant();
        txtUserName.Text = user.UserSecurity.Name;
        CanAdd = user.UserSecurity.CanAdd;
        CanDelete = user.UserSecurity.CanDelete;
        CanEdit = user.UserSecurity.CanEdit;

        chkEnabled.Active = user.UserSecurity.IsEnabled;
        txtLoginEmail.Text = user.UserSecurity.LoginEmail;
        chkUserMustChangePasswordAtNextLogon.Active = user.UserAccount.UserMustChangePasswordAtNextLogon;

        var customSecurity = user.UserSecurity.GetCustomSecurityObject();

        // The TLS combo omits the None value. Selection follows the stored TlsOption.
        cbTlsOption.PopulateLocalized(value => value == customSecurity.TlsOption, new TlsOption[] { TlsOption.None });


        chkContainedDatabaseUser.Active = customSecurity.ContainedDatabaseUser;
        txtAzureADFederation.Text = customSecurity.AzureADFederation;
        chkIsGuestOrFederatedUser.Active = !String.IsNullOrEmpty(customSecurity.AzureADFederation);

        // Derives the user type from the stored rights. IsAdministrator wins. Add, Delete, Edit
        // and Move all granted makes a PowerUser. None of Add, Delete or Edit makes a
        // ReadOnlyUser. Any other mix, for example Add only, makes a LimitedUser.
        UserType userType;

        if (user.UserSecurity.IsAdministrator)
        {
            userType = UserType.Administrator;
        }
        else if (user.UserSecurity.CanAdd && user.UserSecurity.CanDelete && user.UserSecurity.CanEdit && customSecurity.CanMove)
        {
            userType = UserType.PowerUser;
        }
        else
        {
            if (!user.UserSecurity.CanAdd && !user.UserSecurity.CanDelete && !user.UserSecurity.CanEdit)
            {
                userType = UserType.ReadOnlyUser;
            }
            else
            {
                userType = UserType.LimitedUser;
            }
        }
        // A session user who is not an administrator gets a list without Administrator.
        if (DataSource.Engine.Context.IsAdministrator)
            cbUserType.PopulateLocalized<UserType>(value => value == userType);
        else
            cbUserType.PopulateLocalized(value => value == userType, new UserType[] { UserType.Administrator });

        // For limited users, the four right check boxes are set again from the stored values, with
        // Move taken from the parsed custom security.
        if (userType == UserType.LimitedUser)
        {
            this.CanAdd = user.UserSecurity.CanAdd;
            this.CanEdit = user.UserSecurity.CanEdit;
            this.CanDelete = user.UserSecurity.CanDelete;
            this.CanMove = customSecurity.CanMove;
        }

        this.txtEmail.Text = user.UserAccount.Email;

        this.txtFirstName.Text = user.UserProfile.FirstName;
        this.txtLastName.Text = user.UserProfile.LastName;

        // Fallback when profile names are empty. FullName is split on spaces. For example, "A B C"
        // with empty profile names gives first name "A" and last name "B C". Non-empty profile
        // names take precedence.
        string[] names = string.IsNullOrEmpty(user.UserAccount.FullName) ? null : user.UserAccount.FullName.Split(' ').ToArray();

        if (names != null)
        {
            this.txtFirstName.Text = string.IsNullOrEmpty(user.UserProfile.FirstName) ? names.FirstOrDefault() : user.UserProfile.FirstName;

            if (string.IsNullOrEmpty(user.UserProfile.LastName))
            {
                names = names.Skip(1).ToArray();

                if (!names.IsNullOrEmpty())
                {
                    txtLastName.Text = names.Aggregate((current, next) => current + " " + next);
                }
            }
            else
            {
                txtLastName.Text = user.UserProfile.LastName;
            }
        }

        // With no stored XML, a new CustomSecurity is used with CanMove true, read-only offline
        // mode and drag and drop allowed. The TLS, contained-user and federation controls above
        // were still filled from the parsed object.
        if (string.IsNullOrEmpty(user.UserSecurity.CustomSecurity))
        {
            this.customSecurity = new CustomSecurity() { OfflineMode = OfflineMode.ReadOnly, AllowDragAndDrop = true, CanMove = true };
        }
        else
        {
            this.customSecurity = customSecurity;
        }

        this.chkIntegratedSecurity.Active = this.customSecurity.IntegratedSecurity;
        // Move is set from the object kept for Save. For users without stored custom security,
        // this checks the box.
        this.CanMove = this.customSecurity.CanMove;

        // Administrators always show Add, Delete and Edit as checked, whatever is stored.
        if (userType == UserType.Administrator)
        {
            this.CanAdd = true;
            this.CanDelete = true;
            this.CanEdit = true;
        }

        // Integrated security is cleared when the data source does not support Windows
        // authentication.
        if (!DataSource.Security.IsWindowsAuthenticationSupported)
        {
            this.chkIntegratedSecurity.Active = false;
        }
    }

    private void SetControlStates()
    {
        var userType = this.CurrentUserType;
        var serverUserType = this.CurrentAuthenticationType;

        // The option is shown for Custom users. It is also shown for SQLServer users other than
        // "sa" when the integrated-security box is hidden or cleared. In every case the data
        // source must support it.
        bool showMustChangePasswordOption = DataSource.Security.IsUserMustChangePasswordAtNextLogonSupported && ((serverUserType == ServerUserType.Custom || (serverUserType == ServerUserType.SQLServer && txtUserName.Text != "sa") && (!chkIntegratedSecurity.Visible || !chkIntegratedSecurity.Active)));

        // The rights frame and its check boxes are shown and editable only for LimitedUser. For
        // other types the boxes display the values set by OnUserTypeChanged.
        this.frameRights.Visible = userType == UserType.LimitedUser;

        this.chkDelete.Sensitive = userType == UserType.LimitedUser;
        this.chkCanEdit.Sensitive = userType == UserType.LimitedUser;
        this.chkCanAdd.Sensitive = userType == UserType.LimitedUser;
        this.chkIntegratedSecurity.Visible = (DataSource.Security.IsWindowsAuthenticationSupported && this.isNew && (serverUserType == ServerUserType.Database || (DataSource.Security.IsSQLWindowsAuthenticationSupported && serverUserType == ServerUserType.SQLServer)));
        this.chkUserMustChangePasswordAtNextLogon.Visible = showMustChangePasswordOption;
        this.chkSendUserEmailInvite.Visible = DataSource.Security.IsUserEmailInviteSupported;
        this.chkSendUserEmailInvite.Sensitive = !string.IsNullOrWhiteSpace(this.txtEmail.Text);
        // Move can be toggled only when Add and Edit are checked, mirroring the rule Save applies.
        this.chkMove.Sensitive = (userType == UserType.LimitedUser) && this.CanAdd && this.CanEdit;
        this.chkEnabled.Visible = DataSource.Security.IsDisableUserSupported;
        // The password can be entered only for new users without integrated security, either when
        // a login is being created or when the type is Custom. The visibility and generator
        // buttons follow the same state.
        this.txtPassword.Sensitive = (isNew && (!this.IntegratedSecurity && (this.chkCreateDatabaseLoginSlashUser.Active || this.CurrentAuthenticationType == ServerUserType.Custom)));
        this.butPasswordVisibility.Sensitive = this.butShowPasswordGenerator.Sensitive = this.txtPassword.Sensitive;
        this.txtUserName.Sensitive = isNew;
        this.imgUser.Visible = !isNew;
        // Login e-mail is hidden by default. It is shown below only for ActiveDirectory users on
        // data sources that support it.
        this.txtLoginEmail.Visible = false;
        this.lblLoginEmail.Visible = false;

        if (this.CurrentAuthenticationType == ServerUserType.ActiveDirectory)
        {
            this.txtLoginEmail.Visible = this.DataSource.Security.IsLoginEmailSupported;
            this.lblLoginEmail.Visible = this.DataSource.Security.IsLoginEmailSupported;
        }

        // Federation fields are shown for MfaActiveDirectory users that are new or already have
        // federation text. They are editable only for new users with the guest/federated box
        // checked.
        bool azureADVisible = (!string.IsNullOrEmpty(this.txtAzureADFederation.Text) || this.isNew) && serverUserType == ServerUserType.MfaActiveDirectory;
        this.sgAzureADFederation.Widgets.ForEach(widget => widget.Visible = azureADVisible);
        this.chkIsGuestOrFederatedUser.Visible = azureADVisible && this.isNew;
        this.txtAzureADFederation.Sensitive = azureADVisible && this.isNew && this.chkIsGuestOrFederatedUser.Active;

        // The contained-user option is offered only when creating a new login of type SQLServer or
        // MfaActiveDirectory, and only when the data source supports both contained users and
        // login creation.
        bool containedVisible = DataSource.Security.IsContainedDatabaseUserSupported && DataSource.Security.IsCreateDatabaseLoginSupported &&
                                this.chkCreateDatabaseLoginSlashUser.Active && (serverUserType == ServerUserType.SQLServer || serverUserType == ServerUserType.MfaActiveDirectory) && isNew;

        this.sgContainedUser.Widgets.ForEach(widget => widget.Visible = containedVisible);

        this.chkContainedDatabaseUser.Sensitive = containedVisible && serverUserType != ServerUserType.MfaActiveDirectory;

        var sessionUser = DataSource.Context.User.UserEntity;

        // For MFA users, or when the session user is an MFA user, the contained-user box is forced
        // on and locked.
        if (containedVisible && (serverUserType == ServerUserType.MfaActiveDirectory || sessionUser?.UserSecurity.ServerUserType == ServerUserType.MfaActiveDirectory))
        {
            this.chkContainedDatabaseUser.Sensitive = false;
            this.chkContainedDatabaseUser.Active = true;
        }

        this.sgTlsOption.Widgets.ForEach(widget => widget.Visible = DataSource.Security.IsTlsOptionSupported);

        this.sgEmail.Widgets.ForEach(widget => widget.Visible = true);

        this.sgPassword.Widgets.ForEach(widget => widget.Visible = isNew && (serverUserType == ServerUserType.SQLServer || serverUserType == ServerUserType.Custom || serverUserType == ServerUserType.Database));
        this.chkCreateDatabaseLoginSlashUser.Visible = isNew && DataSource.Security.IsCreateDatabaseLoginSupported && this.txtPassword.Visible && (serverUserType == ServerUserType.Database || serverUserType == ServerUserType.SQLServer || serverUserType == ServerUserType.MfaActiveDirectory);

        // The warning appears for new Database or SQLServer users when login creation is supported
        // but its box is cleared.
        this.scrolledWindowWarning.Visible = this.boxWarning.Visible = isNew && DataSource.Security.IsCreateDatabaseLoginSupported &&
            (serverUserType == ServerUserType.Database || serverUserType == ServerUserType.SQLServer) && !this.chkCreateDatabaseLoginSlashUser.Active;

        // The authentication row is shown in these cases: there is a real choice and profiles are
        // supported; the type is assumed and there is a choice; the selected type is the
        // unsupported one; or Control was held at open.
        this.sgAuthenticationType.Widgets.ForEach(widget => widget.Visible = (AuthenticationTypeCount != 1 && DataSource.Security.IsUserProfileSupported) || (user.UserSecurity.IsServerUserTypeAssumed && AuthenticationTypeCount != 1) || serverUserType == this.unsupportedServerUserType || forceEnableAuthenticationType);
        // The combo stays editable after creation only when the type is assumed, the selection is
        // the unsupported type, or Control was held at open.
        this.cbAuthenticationType.Sensitive = isNew || user.UserSecurity.IsServerUserTypeAssumed || serverUserType == this.unsupportedServerUserType || forceEnableAuthenticationType;
    }

    private void OnBrowseUser(object sender, EventArgs args)
    {
    }

    private void OnContainedDatabaseUserHelp(object sender, EventArgs args)
    {
        TrackingManager.OpenUrl("https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable", TrackingManager.CampaignHelp);
    }

    private void OnHelp(object sender, EventArgs args)
    {
        TrackingManager.OpenUrl("https://help.example/redirection/ab146cb2-b612-4f72-9b89-8c02757aafb0", TrackingManager.CampaignHelp);
    }

    /// <summary>
    /// Generic change handler: it only recomputes control states and signals no option change.
    /// </summary>
    private void OnChanged(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    /// <summary>
    /// Add, Edit and Delete gate chkMove, so states are recomputed before the change is signalled.
    /// </summary>
    private void OnCanAddChanged(object sender, EventArgs args)
    {
        SetControlStates();
        OptionChangeManager.SignalChanges(this, "CanAdd", this.CanAdd);
    }

    private void OnCanEditChanged(object sender, EventArgs args)
    {
        SetControlStates();
        OptionChangeManager.SignalChanges(this, "CanEdit", this.CanEdit);
    }

    private void OnCanDeleteChanged(object sender, EventArgs args)
    {
        SetControlStates();
        OptionChangeManager.SignalChanges(this, "CanDelete", this.CanDelete);
    }

    /// <summary>
    /// Picking Administrator or PowerUser checks all four rights. Picking ReadOnlyUser or
    /// LimitedUser clears them, so a newly chosen limited user starts with no rights.
    /// </summary>
    private void OnUserTypeChanged(object sender, EventArgs args)
    {
        var userType = this.CurrentUserType;

        switch (userType)
        {
            case UserType.Administrator:
            case UserType.PowerUser:
                this.CanAdd = true;
                this.CanDelete = true;
                this.CanEdit = true;
                this.CanMove = true;
                break;

            case UserType.ReadOnlyUser:
            case UserType.LimitedUser:
                this.CanAdd = false;
                this.CanDelete = false;
                this.CanEdit = false;
                this.CanMove = false;
                break;

            default:     
                break;
        }

        this.SetControlStates();
        OptionChangeManager.SignalChanges(this, "UserType", this.CurrentUserType);
    }

    /// <summary>
    /// The authentication type drives most visibility rules, so states are recomputed before the
    /// change is signalled under the key "ServerUserType".
    /// </summary>
    private void OnAuthenticationType(object sender, EventArgs args)
    {
        this.SetControlStates();
        OptionChangeManager.SignalChanges(this, "ServerUserType", this.CurrentAuthenticationType);
    }

    /// <summary>
    /// Toggling login creation changes password sensitivity, the warning and the contained-user
    /// option.
    /// </summary>
    private void OnCreateDatabaseLoginSlashUser(object sender, EventArgs args)
    {
        this.SetControlStates();
        OptionChangeManager.SignalChanges(this, "CreateDatabaseLoginSlashUser", this.chkCreateDatabaseLoginSlashUser.Active);
    }

    private void ShowPasswordGenerator(object sender, EventArgs args)
    {
        var pwd = UIManager.ShowPasswordGenerator(this.Engine, true);
        // If the generator returns null or an empty string, the current password is kept.
        this.txtPassword.Password = string.IsNullOrEmpty(pwd) ? this.txtPassword.Password : pwd;
    }

    /// <summary>
    /// Created in the constructor around the Builder's password entry and visibility button. It is
    /// not bound through [Builder.Object].
    /// </summary>
    private readonly PasswordEntry txtPassword;

    private readonly UserEntity user;

    /// <summary>
    /// Decides whether the name, password, login creation and authentication type can be edited,
    /// and whether the image is shown.
    /// </summary>
    private readonly bool isNew;

    private readonly bool forceEnableAuthenticationType;

    /// <summary>
    /// Shared by LoadSettings, Save and SetControlStates' callers. It is null until LoadSettings
    /// assigns it, and Save serializes it.
    /// </summary>
    private CustomSecurity customSecurity = null;
    /// <summary>
    /// Set by LoadSettings when the data source supports only the Database type.
    /// </summary>
    private bool isLegacy;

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
}
