/*
 * Edits the host part of a connection in a Gtk form. The constructor links the password entry to
 * its reveal button and strength meter, loads the connection's HostDetails into the widgets, and
 * then enables or shows widgets to match. SaveInConnection writes the widgets back. It refuses a
 * new connection with no host unless prompting or the template host is chosen. The templateIDList
 * field is shared by loading, the select and clear handlers, and saving. Each change to it
 * rebuilds the template tree and refreshes control states. The selected action decides whether a
 * sub-connection or the template list is saved.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(HostConnectionTypeDescriptor))]
    public class HostConnectionSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the storeActions column that holds the HostAction value. LoadSettings reads it
        /// when it looks for the LaunchTemplate row.
        /// </summary>
        const int HOSTACTIONS_MODEL_COLUMN_VALUE = 1;

        #region Controls

        [Gtk.Builder.Object] private readonly Gtk.Button butBrowseHost = default;
        [Gtk.Builder.Object] private readonly Gtk.Button butClear = default;
        [Gtk.Builder.Object] private readonly Gtk.Button btnPasswordGenerator = default;
        [Gtk.Builder.Object] private readonly Gtk.Button butSelectTemplates = default;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbActions = default;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbSubEntry = default;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkAlwaysPromptForHost = default;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseTemplateCredentials = default;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseTemplateHost = default;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseTemplateInformation = default;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtHost = default;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtUserName = default;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtDomain = default;
        [Gtk.Builder.Object] private readonly Gtk.Label lblSince = default;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeActions = default;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeSubEntries = default;
        [Gtk.Builder.Object] private readonly Gtk.SizeGroup sgSubEntry = default;
        [Gtk.Builder.Object] private readonly Gtk.SizeGroup sgTemplate = default;
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvTemplates = default;
        [Gtk.Builder.Object] private readonly Gtk.TreeStore storeTemplates = default;
        [Gtk.Builder.Object] private PasswordEntry txtPassword = default;
        [Gtk.Builder.Object] private PasswordStrength txtPasswordStrength = default;

        #endregion

        /// <summary>
        /// IDs of the chosen templates. Null means none, so GetTemplates yields an empty array. The
        /// list is saved into TemplateIDList only when the action is not LaunchConnection.
        /// </summary>
        private Guid[] templateIDList;

        public HostConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // The reveal button is taken from the builder object named "butRevealPassword".
            this.txtPassword.VisibilityWidget =
                new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));

            this.txtPassword.TouchConnection = this.Connection;
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;

            // Settings must be loaded first, because SetControlStates reads the checkbox values
            // and the selected action that LoadSettings sets.
            LoadSettings(Connection);
            SetControlStates();
        }

        #region Properties

        /// <summary>
        /// Resolves templateIDList to the templates the user has the Use right on. Rows come in the
        /// order TemplateManager returns them, not the order of the IDs, and an ID with no matching
        /// permitted template is dropped.
        /// </summary>
        private Connection[] GetTemplates => (templateIDList is null)
            ? Array.Empty<Connection>()
            : TemplateManager.GetTemplatesWithPermission(Engine, SecurityRoleRight.Use, false).Where(x => templateIDList.Contains(x.ID)).ToArray();

        #endregion

        #region Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Other connection types are left untouched and reported as saved.
            if (connectionToSave.ConnectionType != ConnectionType.Host)
                return true;

            // The host is required only when creating. For example, a new connection with an empty
            // host and both checkboxes cleared shows the error at txtHost and returns false before
            // anything is written. An existing connection may be saved with an empty host.
            if (this.ConnectionEditMode == ConnectionEditMode.New
                && string.IsNullOrEmpty(this.txtHost.Text)
                && !this.chkAlwaysPromptForHost.Active
                && !this.chkUseTemplateHost.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHost);
                return false;
            }

            connectionToSave.HostDetails.UseTemplateHost = this.chkUseTemplateHost.Active;
            // When txtHost is disabled because prompting or the template host is on, an empty host
            // is saved and any typed text is dropped.
            connectionToSave.HostDetails.Host = this.txtHost.Sensitive ? this.txtHost.Text : string.Empty;
            // Prompting is saved only while its checkbox is enabled, which SetControlStates allows
            // only when the template host is off.
            connectionToSave.HostDetails.PromptForHost = this.chkAlwaysPromptForHost.Active && this.chkAlwaysPromptForHost.Sensitive;
            connectionToSave.HostDetails.UseTemplateCredentials = this.chkUseTemplateCredentials.Active;
            // Only the user name is trimmed. Domain and password are saved exactly as entered.
            connectionToSave.HostDetails.UserName = this.txtUserName.Text.Trim();
            connectionToSave.HostDetails.Domain = this.txtDomain.Text;
            connectionToSave.HostDetails.Password = this.txtPassword.Password;
            connectionToSave.HostDetails.UseTemplateInformation = this.chkUseTemplateInformation.Active;
            var hostAction = WidgetUtils.GetSelectedValue<HostAction>(cbActions);

            // Launching a connection clears the template list and stores the chosen
            // sub-connection's ID as a string. With no row selected, the value stored is
            // String.Empty.
            if (hostAction == HostAction.LaunchConnection)
            {
                connectionToSave.HostDetails.DoubleClickAction = DoubleClickActions.PromptForConnection;
                connectionToSave.HostDetails.TemplateIDList = Array.Empty<Guid>();
                var selectedSubConnection = WidgetUtils.GetSelectedValue<Connection>(cbSubEntry);
                connectionToSave.HostDetails.SubConnectionToLaunch = (selectedSubConnection == null)
                    ? String.Empty
                    : selectedSubConnection.ID.ToString();
            }
            else
            {
                // The template action keeps the current templateIDList and clears any
                // sub-connection choice.
                connectionToSave.HostDetails.DoubleClickAction = DoubleClickActions.LaunchInternalConnection;
                connectionToSave.HostDetails.TemplateIDList = templateIDList;
                connectionToSave.HostDetails.SubConnectionToLaunch = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Lets the user pick a host. A null or empty result, such as a cancelled picker, leaves
        /// txtHost unchanged.
        /// </summary>
        private void BrowseHosts(object sender, System.EventArgs args)
        {
            var host = UIService.SelectHost(Engine);

            if (!string.IsNullOrEmpty(host))
                this.txtHost.Text = host;
        }

        /// <summary>
        /// Rebuilds the template tree from GetTemplates, one row per template: icon, name,
        /// description and the template object. It then refreshes control states so the clear
        /// button follows the new list.
        /// </summary>
        private void LoadSelectedTemplates()
        {
            storeTemplates.Clear();

            foreach (var template in this.GetTemplates)
            {
                storeTemplates.AppendValues(
                    ImageManager.GetSmallImage(Engine, template).ToPixbuf(),
                    TemplateManager.GetTemplateName(template),
                    template.Template.Description,
                    template);
            }

            SetControlStates();
        }

        private void LoadSettings(Connection connection)
        {
            this.chkUseTemplateHost.Active = connection.HostDetails.UseTemplateHost;
            this.txtHost.Text = connection.HostDetails.Host;
            this.chkAlwaysPromptForHost.Active = connection.HostDetails.PromptForHost;
            this.chkUseTemplateCredentials.Active = connection.HostDetails.UseTemplateCredentials;
            this.txtUserName.Text = connection.HostDetails.UserName;
            this.txtDomain.Text = connection.HostDetails.Domain;
            this.txtPassword.Password = connection.HostDetails.Password;
            this.chkUseTemplateInformation.Active = connection.HostDetails.UseTemplateInformation;
            this.lblSince.Text = connection.PasswordAgoLabel;
            // The "since" label is shown only when a password is stored.
            this.lblSince.Visible = !String.IsNullOrEmpty(this.txtPassword.Password);
            // Fills the action combo with HostAction values. Lines below switch the selection to
            // LaunchTemplate only for LaunchInternalConnection; otherwise the selection made here
            // stays.
            this.cbActions.PopulateLocalized<HostAction>(p => p == HostAction.LaunchConnection);
            this.templateIDList = connection.HostDetails.TemplateIDList;
            LoadSelectedTemplates();

            // Placeholder first row with an empty ID. The iter starts on it, so it stays selected
            // when no child matches the stored sub-connection.
            var defaultConnection = new Connection
            {
                Name = $"---{UIResources.lblPromptOnConnection}---", ID = Guid.Empty
            };

            this.storeSubEntries.AppendValues(defaultConnection.Name, defaultConnection);
            this.storeSubEntries.GetIterFirst(out var iter);

            // Legacy children are found by matching ParentLegacy's ID in the UI engine's list.
            // Other connections use FindSubConnections.
            var subConnections = connection.HasChildrenLegacy 
                ? EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(x => x.ParentLegacy != null && x.ParentLegacy.ID == connection.ID).ToArray()
                : EngineCurrencyManager.CurrentUIEngine.FindSubConnections(connection);

            foreach (var subConnection in subConnections)
            {
                var newIter = this.storeSubEntries.AppendValues(subConnection.Name, subConnection);

                // The stored SubConnectionToLaunch string is converted to a Guid, and the matching
                // child row becomes the active one.
                if (connection.HostDetails.SubConnectionToLaunch.ToGuid() == subConnection.ID)
                {
                    iter = newIter;
                }
            }

            this.cbSubEntry.SetActiveIter(iter);

            if (connection.HostDetails.DoubleClickAction == DoubleClickActions.LaunchInternalConnection)
            {
                // Walks every row of storeActions. Returning false keeps the walk going.
                storeActions.Foreach((model, path, iter) =>
                {
                    if ((HostAction)model.GetValue(iter, HOSTACTIONS_MODEL_COLUMN_VALUE) == HostAction.LaunchTemplate)
                    {
                        cbActions.SetActiveIter(iter);
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Forgets every selected template and rebuilds the tree, which also hides the clear
        /// button.
        /// </summary>
        private void OnClear(object sender, System.EventArgs args)
        {
            this.templateIDList = Array.Empty<Guid>();
            LoadSelectedTemplates();
        }

        private void OnSelectTemplate(object sender, System.EventArgs args)
        {
            var templatesID = TemplateManager.SelectTemplatesID(Engine);

            // A cancelled or empty selection keeps the previous list, but the tree is reloaded
            // either way.
            if (templatesID is { Length: > 0 })
            {
                this.templateIDList = templatesID;
            }

            LoadSelectedTemplates();
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(
                Engine,
                true,
                PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));

            // An empty result from the generator keeps the current password.
            this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }

        /// <summary>
        /// Shows only the sub-entry widgets or the template widgets, depending on the action. The
        /// host field and browse button are enabled only when neither prompting nor the template
        /// host is on. Credential fields are disabled when a credential repository or template
        /// credentials are used. The password is also disabled when shared passwords are turned
        /// off.
        /// </summary>
        private void SetControlStates()
        {
            HostAction hostAction = this.cbActions.GetSelectedValue<HostAction>();

            this.sgSubEntry.Widgets.ForEach(widget => widget.Visible = hostAction == HostAction.LaunchConnection);
            this.sgTemplate.Widgets.ForEach(widget => widget.Visible = hostAction == HostAction.LaunchTemplate);
            this.butBrowseHost.Sensitive =
                this.txtHost.Sensitive = !this.chkAlwaysPromptForHost.Active && !this.chkUseTemplateHost.Active;

            this.chkAlwaysPromptForHost.Sensitive = !this.chkUseTemplateHost.Active;
            this.txtUserName.Sensitive = !this.UseCredentialRepository && !this.chkUseTemplateCredentials.Active;
            this.txtDomain.Sensitive = !this.UseCredentialRepository && !this.chkUseTemplateCredentials.Active;
            this.txtPassword.Sensitive =
                !this.UseCredentialRepository && !this.chkUseTemplateCredentials.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            // The clear button shows only when the tree is visible and at least one ID is
            // selected. A null list counts as none, because null?.Length > 0 is false.
            this.butClear.Visible = this.tvTemplates.Visible && this.templateIDList?.Length > 0;
        }

        /// <summary>
        /// Event-handler form, so widget signals can refresh the states.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion
    }
}
