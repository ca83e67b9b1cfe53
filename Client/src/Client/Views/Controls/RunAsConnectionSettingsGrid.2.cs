/*
 * Loads a grid from the builder for editing a connection's run-as credentials, and moves those
 * credentials between the controls and the connection. LoadConnection fills the credential-mode
 * combo first, then the credential-session combo, then the text fields, so the session setter has
 * entries to match and SetControlStates can read the selected mode. SaveInConnection clears the
 * stored credential strings and writes back only those that belong to the selected source.
 * SetControlStates runs after loading, and the mode and always-ask handlers call it again.
 */
using Client.Enums;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Views.Controls
{
    using UIHelper = Client.Helpers.UIHelper;

    public class RunAsConnectionSettingsGrid : Grid
    {
        /// <summary>
        /// These fields are filled by builder.Autoconnect in the constructor, matched by field
        /// name; the null initializers hold only until then.
        /// </summary>
        [Builder.Object] private readonly Button butMyCredentials = null;
        [Builder.Object] private readonly ComboBox cbCredentialMode = null;
        [Builder.Object] private readonly ComboBox cbCredentialSession = null;
        [Builder.Object] private readonly Entry txtUserName = null;
        [Builder.Object] private readonly Entry txtDomain = null;
        [Builder.Object] private readonly Entry txtEntryName = null;
        [Builder.Object] private readonly SizeGroup sgCustom = null;
        [Builder.Object] private readonly SizeGroup sgLinked = null;
        [Builder.Object] private readonly SizeGroup sgFindByName = null;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword = null;
        [Builder.Object] private readonly Box boxInfo = null;

        private readonly PasswordEntry txtPassword;
        private readonly PasswordStrengthEntry txtPasswordStrength;

        /// <summary>
        /// Passing null makes LoadConnection return at once, so the controls keep their initial
        /// contents and only SetControlStates runs.
        /// </summary>
        public RunAsConnectionSettingsGrid() : this(null) { }

        public RunAsConnectionSettingsGrid(Connection connection) : this(connection, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// The base handle is the builder object named after this class. Autoconnect has to come
        /// first because the password wrappers, the info box and LoadConnection all use
        /// autoconnected fields, and the password entries must exist before LoadConnection assigns
        /// txtPassword.Password.
        /// </summary>
        private RunAsConnectionSettingsGrid(Connection connection, Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(RunAsConnectionSettingsGrid)))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Build password entries (cannot be autoconnected by UI builder)
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"),
                new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassword")));
            txtPasswordStrength = new(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

            InfoTextView infoText = new InfoTextView { Text = MsgResources.TheFollowingOptionsAreNotSupportedOnTheLinuxPlatform };
            boxInfo.Add(infoText);

            this.LoadConnection(connection);
            this.SetControlStates();
        }

        /// <summary>
        /// Read from cbCredentialMode on every access and not cached, so it always reflects the
        /// current combo selection.
        /// </summary>
        private RunAsCredentialSource CurrentCredentialSource => cbCredentialMode.GetSelectedValue<RunAsCredentialSource>();

        /// <summary>
        /// The getter returns an empty string whenever the mode is not ConnectionLinked, and null
        /// when the mode is linked but there is no session combo or no selected session;
        /// SaveInConnection stores that value as it is. The setter ignores null or empty IDs and
        /// does not look at the mode.
        /// </summary>
        protected string CredentialConnectionID
        {
            get
            {
                if (CurrentCredentialSource != RunAsCredentialSource.ConnectionLinked)
                {
                    return string.Empty;
                }

                if (cbCredentialSession is null)
                {
                    return null;
                }

                Connection connection = cbCredentialSession.GetSelectedValue<Connection>();
                if (connection is null)
                {
                    return null;
                }

                return connection.ID.ToString();
            }
            set
            {
                if (cbCredentialSession is null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // IDs are compared as strings ignoring case, so an ID stored in a different letter
                // case still selects its session; when no session matches, the user gets a
                // validation message.
                if (!cbCredentialSession.SelectValue<Connection>(connection => string.Equals(connection.ID.ToString(), value, StringComparison.CurrentCultureIgnoreCase)))
                {
                    UIService.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheToolsThisSettingWillBeLost);
                }
            }
        }

        /// <summary>
        /// The modes are loaded first because CredentialConnectionID and SetControlStates read the
        /// selected mode. The session list must be loaded before CredentialConnectionID is assigned
        /// so the setter has entries to match.
        /// </summary>
        public void LoadConnection(Connection connection)
        {
            if (connection is null)
            {
                return;
            }

            LoadCredentialsMode(connection);
            UIHelper.LoadCredentialSessions(cbCredentialSession, null, true);

            txtUserName.Text = connection.RunAsConnection.UserName;
            txtDomain.Text = connection.RunAsConnection.Domain;
            txtPassword.Password = connection.RunAsConnection.Password;
            
            // For external tools, check both the run as credentials and the applicative credentials.
            if (connection.ConnectionType == ConnectionType.ExternalTool)
            {
                // For external tools, each of the three values falls back to the command's run-as
                // value only when its own run-as value is empty. For example, an empty UserName
                // with Cmd.RunAsUsername "admin" shows "admin", while a Domain of "corp" stays
                // "corp".
                txtUserName.Text = string.IsNullOrEmpty(connection.RunAsConnection.UserName) ? connection.Cmd.RunAsUsername : connection.RunAsConnection.UserName;
                txtDomain.Text = string.IsNullOrEmpty(connection.RunAsConnection.Domain) ? connection.Cmd.RunAsDomain : connection.RunAsConnection.Domain;
                txtPassword.Password = string.IsNullOrEmpty(connection.RunAsConnection.Password) ? connection.Cmd.RunAsPassword : connection.RunAsConnection.Password;
            }

            chkAlwaysAskPassword.Active = connection.RunAsConnection.PromptForCredentials;
            CredentialConnectionID = connection.RunAsConnection.CredentialConnectionID;
            txtEntryName.Text = connection.RunAsConnection.UserVaultSearchString;

            this.SetControlStates();
        }

        /// <summary>
        /// Expects a non-null connection. The five credential strings are cleared first so only the
        /// fields of the chosen source survive; saving a UserVault source, for instance, drops any
        /// stored user name and password. PromptForCredentials is neither cleared nor written
        /// outside the first group of cases.
        /// </summary>
        public void SaveInConnection(Connection connection)
        {
            connection.RunAsConnection.UserName = string.Empty;
            connection.RunAsConnection.Domain = string.Empty;
            connection.RunAsConnection.Password = string.Empty;
            connection.RunAsConnection.CredentialConnectionID = string.Empty;
            connection.RunAsConnection.UserVaultSearchString = string.Empty;

            switch (CurrentCredentialSource)
            {
                case RunAsCredentialSource.Specified:
                case RunAsCredentialSource.CurrentUserCredentialsHashPrompt:
                case RunAsCredentialSource.CurrentUserCredentialsPasswordPrompt:
                case RunAsCredentialSource.MyPersonalCredentials:
                case RunAsCredentialSource.PrivilegedAccountCredentials:
                    connection.RunAsConnection.UserName = txtUserName.Text;
                    connection.RunAsConnection.Domain = txtDomain.Text;
                    connection.RunAsConnection.PromptForCredentials = chkAlwaysAskPassword.Active;
                    // With always-ask on, the password keeps the empty string set above, so none
                    // is stored.
                    if (!connection.RunAsConnection.PromptForCredentials)
                    {
                        connection.RunAsConnection.Password = txtPassword.Password;
                    }
                    break;
                case RunAsCredentialSource.ConnectionLinked:
                    connection.RunAsConnection.CredentialConnectionID = CredentialConnectionID;
                    break;
                case RunAsCredentialSource.UserVault:
                    connection.RunAsConnection.UserVaultSearchString = txtEntryName.Text;
                    break;
            }
            // The source is written for every mode, including None, which matches no case and so
            // only clears the strings.
            connection.RunAsConnection.CredentialSource = CurrentCredentialSource;
        }

        /// <summary>
        /// None is always offered. ConnectionLinked is added only when the connection or its legacy
        /// parent is private and the data source does not allow the credential repository in
        /// private vaults, so a non-private connection gets None as its only choice.
        /// </summary>
        private void LoadCredentialsMode(Connection connection)
        {
            var selectableCredentials = new List<RunAsCredentialSource>()
            {
                RunAsCredentialSource.None
            };

            if (connection != null)
            {
                if (connection.IsPrivate || (connection.ParentLegacy != null && connection.ParentLegacy.IsPrivate))
                {
                    if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                    {
                        selectableCredentials.Add(RunAsCredentialSource.ConnectionLinked);
                    }
                }
            }

            cbCredentialMode.PopulateLocalized(source => source == connection.RunAsConnection.CredentialSource, selectableCredentials.ToArray());
        }

        /// <summary>
        /// Each size group is shown only for its own mode, so at most one of them is visible at a
        /// time. The password entry accepts input only when always-ask is off and the data source
        /// does not disable tool passwords.
        /// </summary>
        public void SetControlStates()
        {
            sgLinked.SetVisible(CurrentCredentialSource == RunAsCredentialSource.ConnectionLinked);
            sgCustom.SetVisible(CurrentCredentialSource == RunAsCredentialSource.Specified);
            sgFindByName.SetVisible(CurrentCredentialSource == RunAsCredentialSource.UserVault);

            butMyCredentials.Visible = CurrentCredentialSource is RunAsCredentialSource.MyPersonalCredentials or RunAsCredentialSource.PrivilegedAccountCredentials;

            txtPassword.Sensitive = !chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableToolPassword;
        }

        /// <summary>
        /// Lets the user browse for a credential entry, then selects the session with the same ID
        /// in cbCredentialSession.
        /// </summary>
        private void ButCredentialSessionClicked(object sender, EventArgs args)
        {
            Connection selectedConnection = ActionManager.BrowseCredentials(null);
            cbCredentialSession.SelectValue<Connection>(conn => conn.ID.Equals(selectedConnection.ID));
        }

        /// <summary>
        /// Opens the editor that matches the current mode; any other mode does nothing.
        /// </summary>
        private void ButMyCredentialsClicked(object sender, EventArgs args)
        {
            if (CurrentCredentialSource == RunAsCredentialSource.MyPersonalCredentials)
            {
                ActionManager.EditMyPersonalCredentials();
            }
            else if (CurrentCredentialSource == RunAsCredentialSource.PrivilegedAccountCredentials)
            {
                ActionManager.EditMyPrivilegedAccount();
            }
        }

        private void CredentialModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void AlwaysAskPasswordToggled(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
