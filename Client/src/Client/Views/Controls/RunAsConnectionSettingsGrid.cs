/*
 * Edits the run-as credentials of a connection in a form built from a Gtk.Builder layout. The
 * constructor binds the layout widgets, wraps the password entry, loads the given connection and
 * sets which controls are visible. LoadConnection fills the credential-mode combo, the
 * credential-session list and the text fields from the connection's RunAsConnection.
 * SaveInConnection clears those fields and then writes back only the ones that belong to the
 * selected credential source. SetControlStates runs again whenever the mode changes or the
 * always-ask box is toggled, so the visible widget group and the password entry's state follow the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using GtkBuilder = Gtk.Builder;

namespace Client.Views.Controls
{
    public class RunAsConnectionSettingsGrid : BaseView
    {      
        #pragma warning disable CS0649

        [GtkBuilder.Object] private readonly Gtk.Button butMyCredentials;
        [GtkBuilder.Object] private readonly Gtk.ComboBox cbCredentialMode;
        [GtkBuilder.Object] private readonly Gtk.ComboBox cbCredentialSession;
        [GtkBuilder.Object] private readonly Gtk.Entry txtUserName;
        [GtkBuilder.Object] private readonly Gtk.Entry txtDomain;
        [GtkBuilder.Object] private readonly Gtk.Entry txtEntryName;
        [GtkBuilder.Object] private readonly Gtk.SizeGroup sgCustom;
        [GtkBuilder.Object] private readonly Gtk.SizeGroup sgLinked;
        [GtkBuilder.Object] private readonly Gtk.SizeGroup sgFindByName;
        [GtkBuilder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [GtkBuilder.Object] private readonly Box boxInfo;
        /// <summary>
        /// Not bound by the builder: it is built in the constructor from the raw "txtPassword"
        /// widget and its show-password button.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        [GtkBuilder.Object] private readonly PasswordStrength txtPasswordStrength;

        #pragma warning restore CS0649

        public RunAsConnectionSettingsGrid(ConnectionEngine engine, Connection connection = null) : this(engine, connection, BuilderHelper.CreateBuilder()) { }
        
        /// <summary>
        /// The public constructor creates the builder once and passes it here, so the root widget
        /// and the child widgets all come from the same builder instance.
        /// </summary>
        private RunAsConnectionSettingsGrid(ConnectionEngine engine, Connection connection, Gtk.Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(RunAsConnectionSettingsGrid)))
        {
            // Must run before any field is touched: it fills the [GtkBuilder.Object] fields and
            // binds the layout's signal handlers to this class's methods.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassword")));
            // The strength indicator reads the wrapped entry, so this assignment has to come after
            // txtPassword is created.
            txtPasswordStrength.PasswordEntry = txtPassword;
            
            var infoTextView = new InfoTextView()
            {
                Text = MsgResources.TheFollowingOptionsAreNotSupportedOnTheLinuxPlatform
            };
            boxInfo.Add(infoTextView);
            
            // LoadConnection does nothing when the connection is null, so the call below still
            // sets control visibility in that case.
            LoadConnection(connection);

            SetControlStates();
        }
        
        private RunAsCredentialSource CurrentCredentialSource => cbCredentialMode.GetSelectedValue<RunAsCredentialSource>();
        
        /// <summary>
        /// The getter returns an empty string for any source other than CredentialRepository. It
        /// returns null when the combo is missing or nothing is selected, and otherwise the
        /// selected connection's ID as text. The setter ignores null or empty values.
        /// </summary>
        protected string CredentialConnectionID
        {
            get
            {
				if (CurrentCredentialSource != RunAsCredentialSource.CredentialRepository)
				{
					return string.Empty;
				}

                if (cbCredentialSession == null)
                {
                    return null;
                }

                var connection = cbCredentialSession.GetSelectedValue<Connection>();

                return connection?.ID.ToString();
            }
            set
            {
                if (cbCredentialSession == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // IDs are compared as text with letter case ignored, so a stored ID that differs
                // only in case still selects the entry; when nothing matches, the message is shown
                // and the current selection is kept.
                if (!cbCredentialSession.SelectValue<Connection>(connection => string.Equals(connection.ID.ToString(), value, StringComparison.CurrentCultureIgnoreCase)))
                {
                    UIService.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheToolsThisSettingWillBeLost);
                }
            }
        }

        public void LoadConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // The mode combo is populated first because SetControlStates at the end reads its
            // selection.
            LoadCredentialsMode(connection);

            // The session list must be filled before the CredentialConnectionID setter below runs,
            // since that setter only selects among the loaded entries.
            UIHelper.LoadCredentialSessions(Engine, cbCredentialSession, null, true, false);

            txtUserName.Text = connection.RunAsConnection.UserName;
            txtDomain.Text = connection.RunAsConnection.Domain;
            txtPassword.Password = connection.RunAsConnection.Password;

            // For command-line connections, each empty run-as field falls back to the command's
            // own run-as value; for example, an empty UserName with Cmd.RunAsUsername "admin"
            // shows "admin".
            if (connection.ConnectionType == ConnectionType.CommandLine)
            {
                txtUserName.Text = string.IsNullOrEmpty(connection.RunAsConnection.UserName) ? connection.Cmd.RunAsUsername : connection.RunAsConnection.UserName;
                txtDomain.Text = string.IsNullOrEmpty(connection.RunAsConnection.Domain) ? connection.Cmd.RunAsDomain : connection.RunAsConnection.Domain;
                txtPassword.Password = string.IsNullOrEmpty(connection.RunAsConnection.Password) ? connection.Cmd.RunAsPassword : connection.RunAsConnection.Password;
            }

            chkAlwaysAskPassword.Active = connection.RunAsConnection.PromptForCredentials;
            CredentialConnectionID = connection.RunAsConnection.CredentialConnectionID;

            txtEntryName.Text = connection.RunAsConnection.UserVaultSearchString;

            SetControlStates();
        }

        /// <summary>
        /// Every field is cleared first so that values from a source no longer selected are not
        /// kept; switching from Custom to CredentialRepository, for example, saves an empty
        /// UserName.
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
                case RunAsCredentialSource.Custom:
                case RunAsCredentialSource.YourPersonalCredentials:
                case RunAsCredentialSource.SharedCredentials:
                case RunAsCredentialSource.PrivilegedAccountCheckIn:
                case RunAsCredentialSource.PrivilegedAccountCheckOut:
                    connection.RunAsConnection.UserName = txtUserName.Text;
                    connection.RunAsConnection.Domain = txtDomain.Text;
                    // PromptForCredentials is written only for these sources, and the password is
                    // left empty when prompting is on.
                    connection.RunAsConnection.PromptForCredentials = chkAlwaysAskPassword.Active;
					if (!connection.RunAsConnection.PromptForCredentials)
					{
						connection.RunAsConnection.Password = txtPassword.Password;
					}
                    break;
                case RunAsCredentialSource.CredentialRepository:
                    connection.RunAsConnection.CredentialConnectionID = CredentialConnectionID;
                    break;
                case RunAsCredentialSource.CurrentCredentialAccount:
                    connection.RunAsConnection.UserVaultSearchString = txtEntryName.Text;
                    break;
            }

			// Written last and for every source, including the ones that have no case above.
			connection.RunAsConnection.CredentialSource = CurrentCredentialSource;
        }
        
        /// <summary>
        /// None is always excluded. CredentialRepository is also excluded when the connection, or
        /// its legacy parent, is private and the data source settings do not allow the repository
        /// in private vaults. The connection's stored source is preselected.
        /// </summary>
        private void LoadCredentialsMode(Connection connection)
        {
            var exclude = new List<RunAsCredentialSource>();

            exclude.Add(RunAsCredentialSource.None);

            if (connection != null)
            {
                if (connection.IsPrivate || (connection.ParentLegacy != null && connection.ParentLegacy.IsPrivate))
                {
                    if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                    {
                        exclude.Add(RunAsCredentialSource.CredentialRepository);
                    }
                }
            }
	        
            cbCredentialMode.PopulateLocalized(source => source == connection.RunAsConnection.CredentialSource, exclude.ToArray());            
        }

        /// <summary>
        /// Each size group is shown only for its own source, so sources such as SharedCredentials
        /// show none of the three. The password entry is enabled only when always-ask is off and
        /// tool passwords are not disabled in the data source settings.
        /// </summary>
        public void SetControlStates()
        {
            sgLinked.SetVisible(CurrentCredentialSource == RunAsCredentialSource.CredentialRepository);
            sgCustom.SetVisible(CurrentCredentialSource == RunAsCredentialSource.Custom);
            sgFindByName.SetVisible(CurrentCredentialSource == RunAsCredentialSource.CurrentCredentialAccount);
            
            butMyCredentials.Visible = CurrentCredentialSource == RunAsCredentialSource.YourPersonalCredentials || CurrentCredentialSource == RunAsCredentialSource.PrivilegedAccountCheckIn;
            
            txtPassword.Sensitive = !chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableToolPassword;
        }

        private void ButCredentialSessionClicked(object sender, EventArgs args)
        {
            var selectedConnection = ActionManager.BrowseCredentials(Engine);

            // Selects the combo entry whose ID equals the ID of the connection picked in the
            // browse dialog.
            cbCredentialSession.SelectValue<Connection>(conn => conn.ID.Equals(selectedConnection.ID));
        }
        
        /// <summary>
        /// Opens the personal-credentials editor or the privileged-account editor to match the
        /// current source; any other source does nothing.
        /// </summary>
        private void ButMyCredentialsClicked(object sender, EventArgs args)
        {
	        if (CurrentCredentialSource == RunAsCredentialSource.YourPersonalCredentials)
	        {
				ActionManager.EditMyPersonalCredentials(Engine);
				return;
	        }

	        if (CurrentCredentialSource == RunAsCredentialSource.PrivilegedAccountCheckIn)
	        {
				ActionManager.EditMyPrivilegedAccount(Engine);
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
