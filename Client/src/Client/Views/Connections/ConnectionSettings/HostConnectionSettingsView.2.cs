/*
 * Edits the host-specific details of a connection and writes them back. The constructor wraps the
 * password widgets, loads the connection's HostDetails into the controls and then derives control
 * states. The actions combo chooses between opening the host directly, with an optional sub-entry,
 * and opening it through a list of templates. templateIDList carries that list between
 * LoadSettings, OnSelectTemplate, OnClear and SaveInConnection. SetControlStates runs again after
 * template changes, and through its event-handler overload, to show the matching group and enable
 * host and credential fields from the checkboxes.
 */
using System;
using System.Linq;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(HostConnectionTypeDescriptor))]
    public class HostConnectionSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column of the actions model that holds the HostAction value; LoadSettings reads it to
        /// restore the templates action.
        /// </summary>
        private const int HOSTACTIONS_MODEL_COLUMN_VALUE = 1;

#pragma warning disable CS0169
#pragma warning disable CS0649

        [Builder.Object] private readonly Button butBrowseHost;
        [Builder.Object] private readonly Button butClear;
        [Builder.Object] private readonly Button btnPasswordGenerator;
        [Builder.Object] private readonly Button butSelectTemplates;
        [Builder.Object] private readonly ComboBox cbActions;
        [Builder.Object] private readonly ComboBox cbSubEntry;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptForHost;
        [Builder.Object] private readonly CheckButton chkUseTemplateCredentials;
        [Builder.Object] private readonly CheckButton chkUseTemplateHost;
        [Builder.Object] private readonly CheckButton chkUseTemplateInformation;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Label lblSince;
        [Builder.Object] private readonly ListStore storeActions;
        [Builder.Object] private readonly ListStore storeSubEntries;
        [Builder.Object] private readonly SizeGroup sgSubEntry;
        [Builder.Object] private readonly SizeGroup sgTemplate;
        [Builder.Object] private readonly TreeView tvTemplates;
        [Builder.Object] private readonly TreeStore storeTemplates;

#pragma warning restore CS0649
#pragma warning restore CS0169

        private PasswordEntry txtPassword;
        private PasswordStrengthEntry txtPasswordStrength;
        
        /// <summary>
        /// Template IDs chosen for this connection, copied from HostDetails in LoadSettings,
        /// replaced by OnSelectTemplate and emptied by OnClear.
        /// </summary>
        private Guid[] templateIDList;

        public HostConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The reveal button is attached to the password wrapper, and the wrapper is given the
            // edited connection as TouchConnection.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword")))
            {
                TouchConnection = Connection
            };

            // Built from the txtPassword wrapper, so it has to come after it.
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
            
            // LoadSettings writes into txtPassword, so it runs after the wrappers exist.
            // SetControlStates then reads the loaded checkboxes and the selected action.
            LoadSettings(Connection);

            SetControlStates();
        }

        /// <summary>
        /// Resolves templateIDList to Connection objects by keeping the viewable templates whose ID
        /// is in the list. IDs with no viewable template are dropped, and the order follows
        /// TemplateManager rather than the stored IDs. For example, IDs {A, C} with viewable
        /// templates [A, B] give [A].
        /// </summary>
        private Connection[] GetTemplates
        {
            get
            {
                if (templateIDList == null)
                {
                    return Array.Empty<Connection>();
                }

                var templates = new System.Collections.Generic.List<Connection>();
                foreach (var c in TemplateManager.GetTemplatesWithPermission(SecurityRoleRight.View))
                {
                    if (templateIDList.Contains(c.ID))
                    {
                        templates.Add(c);
                    }
                }

                return templates.ToArray();
            }
        }

        #region Implementation of ISettingsView

        /// <summary>
        /// Only Host connections are written; any other type returns true without changes. False is
        /// returned only when the host validation fails.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave.ConnectionType == ConnectionType.Host)
            {
                // A new connection needs a host unless it will be prompted for or taken from a
                // template. Editing an existing connection skips this check.
                if (ConnectionEditMode == ConnectionEditMode.New && string.IsNullOrEmpty(txtHost.Text) && !chkAlwaysPromptForHost.Active && !chkUseTemplateHost.Active)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, txtHost);
                    return false;
                }

                connectionToSave.HostDetails.UseTemplateHost = chkUseTemplateHost.Active;
                // While the host field is disabled by prompt or template host, the host is saved
                // empty instead of the leftover text.
                connectionToSave.HostDetails.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
                // PromptForHost is saved false when the checkbox is disabled because template host
                // is checked.
                connectionToSave.HostDetails.PromptForHost = chkAlwaysPromptForHost.Active && chkAlwaysPromptForHost.Sensitive;
                connectionToSave.HostDetails.UseTemplateCredentials = chkUseTemplateCredentials.Active;
                // The user name is trimmed; domain and password are kept exactly as typed.
                connectionToSave.HostDetails.UserName = txtUserName.Text.Trim();
                connectionToSave.HostDetails.Domain = txtDomain.Text;
                connectionToSave.HostDetails.Password = txtPassword.Password;
                connectionToSave.HostDetails.UseTemplateInformation = chkUseTemplateInformation.Active;

                // Any other selected action takes the templates branch.
                if (cbActions.GetSelectedValue<HostAction>(-1) == HostAction.OpenHostConnection)
                {
                    connectionToSave.HostDetails.DoubleClickAction = DoubleClickActions.defaut;
                    // Opening the host directly drops any template list, and a sub-entry of
                    // Guid.Empty (the placeholder row) is still saved as its ID.
                    connectionToSave.HostDetails.TemplateIDList = Array.Empty<Guid>();

                    // With no row selected this is null and the sub-entry is saved as Guid.Empty.
                    var selectedSubentry = cbSubEntry.GetSelectedValue<Connection>(-1);
                    connectionToSave.HostDetails.SubConnectionToLaunch = selectedSubentry is null ? Guid.Empty : selectedSubentry.ID;
                }
                else
                {
                    connectionToSave.HostDetails.DoubleClickAction = DoubleClickActions.templates;
                    connectionToSave.HostDetails.TemplateIDList = templateIDList;
                    connectionToSave.HostDetails.SubConnectionToLaunch = Guid.Empty;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Keeps the current host when the selection dialog returns null or empty.
        /// </summary>
        private void BrowseHosts(object sender, EventArgs args)
        {
            var hostname = Kernel.UIService.SelectHost(null);

            if (!string.IsNullOrEmpty(hostname))
            {
                txtHost.Text = hostname;
            }
        }

        /// <summary>
        /// Rebuilds the template tree from GetTemplates with icon, display name, description and
        /// the Connection itself per row. States are refreshed afterwards so the Clear button
        /// follows the new list.
        /// </summary>
        private void LoadSelectedTemplates()
        {
            storeTemplates.Clear();

            foreach (var template in GetTemplates)
            {
                storeTemplates.AppendValues(ImageManager.GetSmallImage(template).ToPixbuf(), TemplateManager.GetTemplateName(template), template.Template.Description, template);
            }

            SetControlStates();
        }

        private void LoadSettings(Connection connection)
        {
            chkUseTemplateHost.Active = connection.HostDetails.UseTemplateHost;
            txtHost.Text = connection.HostDetails.Host;
            chkAlwaysPromptForHost.Active = connection.HostDetails.PromptForHost;
            chkUseTemplateCredentials.Active = connection.HostDetails.UseTemplateCredentials;
            txtUserName.Text = connection.HostDetails.UserName;
            txtDomain.Text = connection.HostDetails.Domain;
            txtPassword.Password = connection.HostDetails.Password;
            chkUseTemplateInformation.Active = connection.HostDetails.UseTemplateInformation;

            // The age label is shown only when a password was loaded.
            lblSince.Text = connection.PasswordAgoLabel;
            lblSince.Visible = !string.IsNullOrEmpty(txtPassword.Password);
            
            cbActions.PopulateLocalized<HostAction>(
                action => action == HostAction.OpenHostConnection,
                null,
                null);

            templateIDList = connection.HostDetails.TemplateIDList;

            LoadSelectedTemplates();

            // Placeholder row with ID Guid.Empty heads the sub-entry list and is the default
            // selection.
            Connection empty = new Connection {Name = "---" + UIResources.lblPromptOnConnection + "---", ID = Guid.Empty};

            storeSubEntries.AppendValues(empty.Name, empty);

            /* Fill sub entries*/
            storeSubEntries.GetIterFirst(out var selection);
            // Legacy children are found by scanning ConnectionWithSubConnections for a
            // ParentLegacy with this connection's ID. Otherwise the engine's FindSubConnections is
            // used.
            var subConnections = connection.HasChildrenLegacy
                ? EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(x => x.ParentLegacy != null && x.ParentLegacy.ID == connection.ID).ToArray()
                : EngineCurrencyManager.CurrentUIEngine.FindSubConnections(connection);

            foreach (var c in subConnections)
            {
                var iter = storeSubEntries.AppendValues(c.Name, c);
                // If several rows match, the last one wins; if none matches, the placeholder stays
                // selected.
                if (connection.HostDetails.SubConnectionToLaunch.ToGuid() == c.ID)
                {
                    selection = iter;
                }
            }

            cbSubEntry.SetActiveIter(selection);

            // For any other stored action the combo keeps the selection left by PopulateLocalized.
            if (connection.HostDetails.DoubleClickAction == DoubleClickActions.templates)
            {
                // Returning false keeps Foreach walking every row, so the last row holding the
                // templates action is selected.
                storeActions.Foreach((model, path, iter) =>
                {
                    var action = (HostAction)model.GetValue(iter, HOSTACTIONS_MODEL_COLUMN_VALUE);
                    if (action == HostAction.OpenHostConnectionUsingTemplates)
                    {
                        cbActions.SetActiveIter(iter);
                    }

                    return false;
                });
            }
        }

        private void OnClear(object sender, EventArgs args)
        {
            // Set to an empty array rather than null, so a later save stores no templates.
            templateIDList = Array.Empty<Guid>();

            LoadSelectedTemplates();
        }

        private void OnSelectTemplate(object sender, EventArgs args)
        {
            // A cancelled or empty selection keeps the previous list; the tree is reloaded either
            // way.
            var selection = Kernel.UIService.SelectHostEntryTemplates(templateIDList);

            if (selection != null && selection.Any())
            {
                templateIDList = selection;
            }

            LoadSelectedTemplates();
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();

            // A null or empty generator result leaves the current password in place.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        private void SetControlStates()
        {
            var templateAction = cbActions.GetSelectedValue<HostAction>(-1);

            // Sub-entry widgets show only for OpenHostConnection, template widgets only for
            // OpenHostConnectionUsingTemplates.
            sgSubEntry.Widgets.ForEach(widget => widget.Visible = templateAction == HostAction.OpenHostConnection);
            sgTemplate.Widgets.ForEach(widget => widget.Visible = templateAction == HostAction.OpenHostConnectionUsingTemplates);

            // Host entry and browse button are enabled only when neither prompt nor template host
            // is checked. Template host also disables the prompt checkbox, and SaveInConnection
            // reads that as false.
            butBrowseHost.Sensitive = txtHost.Sensitive = !chkAlwaysPromptForHost.Active && !chkUseTemplateHost.Active;
            chkAlwaysPromptForHost.Sensitive = !chkUseTemplateHost.Active;

            txtUserName.Sensitive = !UseCredentialRepository && !chkUseTemplateCredentials.Active;
            txtDomain.Sensitive = !UseCredentialRepository && !chkUseTemplateCredentials.Active;
            // The password is also locked when the data source disables shared passwords.
            txtPassword.Sensitive = !UseCredentialRepository && !chkUseTemplateCredentials.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;

            // A null list makes the lifted comparison false, so Clear is hidden until the list has
            // at least one ID and the tree is visible.
            butClear.Visible = tvTemplates.Visible && templateIDList?.Length > 0;
        }

        /// <summary>
        /// Event-handler overload so widget signals can trigger the state refresh.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
