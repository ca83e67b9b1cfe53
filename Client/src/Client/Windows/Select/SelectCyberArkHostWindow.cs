/*
 * Shows a modal dialog where the user picks a target host. The host can be typed or chosen in the
 * suggested-machines combo, or picked as a connection in a tree. The constructor fills the combo's
 * list store from remoteMachines and, unless access is restricted, loads the given connections
 * into the tree. Text in the combo entry takes precedence over the tree: while it is non-empty,
 * SelectedHost returns that text and SelectedConnection returns null. Except for
 * OnSelectionChange, the private handlers are not attached in this code, so they are reached
 * through the signal bindings set up by builder.Autoconnect.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Key = Gdk.Key;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows.Select
{
    public class SelectCyberArkHostWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indices into the tree model; only column 2 is read here, and it holds the
        /// Connection object for a row.
        /// </summary>
        private const int TREE_COLUMN_IMAGE = 0;
        private const int TREE_COLUMN_NAME = 1;
        private const int TREE_COLUMN_HOST = 2;

#pragma warning disable CS0649, CS0169
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly ComboBox cbSuggestedMachines;
        [Builder.Object] private readonly ListStore storeSuggestedMachines;
        [Builder.Object] private readonly Frame frmVault;
#pragma warning restore CS0649, CS0169

        private const int COMBOBOX_COLUMN_NAME = 0;
        /// <summary>
        /// Wraps the raw "tvHosts" builder object, so it is built in code rather than bound by the
        /// Builder.Object attribute.
        /// </summary>
        private readonly ConnectionTreeView tvHosts;

        // Set less restrictive access to dialog if the list of login machines is not set.
        private readonly bool accessRestrictedToRemoteMachines;
        private readonly Connection[] loadedConnections;
        private readonly string[] remoteMachines;

        public SelectCyberArkHostWindow(Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
            : this(connections, remoteMachines, accessRestrictedToRemoteMachines, BuilderHelper.CreateBuilder())
        {
        }
        /// <summary>
        /// Autoconnect must run before any builder-bound field is touched, because those fields
        /// stay null until then.
        /// </summary>
        private SelectCyberArkHostWindow(Connection[] connections, string[] remoteMachines, bool accessRestrictedToRemoteMachines, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SelectCyberArkHostWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.loadedConnections = connections;
            this.remoteMachines = remoteMachines;
            this.accessRestrictedToRemoteMachines = accessRestrictedToRemoteMachines;

            // UseOptionFilter is turned off so that the search box alone drives the tree's
            // filtering.
            tvHosts = new ConnectionTreeView(ConnectionSourceContext.GroupDialog, builder.GetRawOwnedObject("tvHosts")) { UseOptionFilter = false };

            this.tvHosts.Selection.Mode = SelectionMode.Single;

            // A null remoteMachines list leaves the suggestion combo empty.
            this.remoteMachines?.ForEach(m =>
            {
                this.storeSuggestedMachines.AppendValues(m);
            });

            // In restricted mode the tree frame is hidden, the connection list is never loaded,
            // and the combo's entry is made insensitive.
            if (this.accessRestrictedToRemoteMachines)
            {
                this.frmVault.Visible = false;
                this.cbSuggestedMachines.Entry.Sensitive = false;
            }
            else
            {
                tvHosts.LoadConnectionList(Engine, loadedConnections);
            }

            if (OptionManager.Options.ExpandSelectionTreeView)
                tvHosts.ExpandAll();
            else
                tvHosts.CollapseAll();

            // SetControlStates runs once after the tree is loaded, so the OK button and frame
            // start in a consistent state.
            tvHosts.Selection.Changed += OnSelectionChange;
            SetControlStates();
        }

        public Connection SelectedConnection
        {
            get
            {
                // Typed or chosen combo text overrides any tree selection.
                if (!string.IsNullOrEmpty(this.cbSuggestedMachines.Entry.Text))
                {
                    return null;
                }

                // Returns null when no row is selected or when the row's host column holds
                // something other than a Connection.
                return tvHosts.Selection.GetSelected(out var iter) && tvHosts.Model.GetValue(iter, TREE_COLUMN_HOST) is Connection sel ? sel : null;
            }
        }

        public string SelectedHost
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbSuggestedMachines.Entry.Text))
                {
                    return this.cbSuggestedMachines.Entry.Text;
                }

                if (tvHosts.Selection.GetSelected(out var iter) && tvHosts.Model.GetValue(iter, TREE_COLUMN_HOST) is Connection sel)
                {
                    // Resolves the connection's host through ConnectionTypeManager, then passes it
                    // through VariableManager.FormatAddhoc with the selected connection as
                    // context.
                    return VariableManager.FormatAddhoc(ConnectionTypeManager.GetHost(sel), false, sel);
                }

                return null;
            }
        }

        private void SetControlStates()
        {
            // The tree frame is disabled while the combo has text, so a typed host and a tree
            // choice cannot be combined.
            this.frmVault.Sensitive = string.IsNullOrEmpty(this.cbSuggestedMachines.Entry.Text);
            // OK is enabled when the tree has a selected node or the combo has text.
            this.butOk.Sensitive = !ArrayUtils.IsNullOrEmpty(tvHosts.CurrentSelectedNodes) || !string.IsNullOrEmpty(this.cbSuggestedMachines.Entry.Text);
        }

        /// <summary>
        /// Emptying the entry makes SelectedHost fall back to the tree selection.
        /// </summary>
        private void OnClearSuggestedMachines(object sender, System.EventArgs args)
        {
            this.cbSuggestedMachines.Entry.Text = string.Empty;
        }

        private void OnSuggestedMachineChange(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnSelectionChange(object sender, System.EventArgs args)
        {
            // SelectedHost also returns the combo text, so OK can stay enabled with no tree
            // selection.
            butOk.Sensitive = SelectedHost != null;
        }

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            // The filter string is stored on the tree and then applied right away.
            tvHosts.CustomFilterString = txtSearch.Text;
            tvHosts.ApplyFilter(txtSearch.Text);
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Activating a row acts as OK only when OK is already enabled.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }
    }
}
