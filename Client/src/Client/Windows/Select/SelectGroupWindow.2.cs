/*
 * Lets the user pick a connection group from a tree in a modal dialog, optionally after choosing
 * which vault to browse. The constructor wires the tree from the builder and, when asked, fills
 * the vault combo, whose changes reload the tree from the selected repository's engine.
 * LoadConnectionList rebuilds the tree from a connection list plus group entries derived from the
 * given group name and the shared tempGroups list, then selects that group. The Current Group
 * button returns the selection to that group later.
 */
using System;
using System.Collections.Generic;

using Client.Utils;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows.Select
{
    public class SelectGroupWindow : BaseModalDialog
    {
        #region Variables

        [Builder.Object] private readonly Button butOk;

        [Builder.Object] private readonly Button butCurrentGroup;

        [Builder.Object] private readonly Label lblTitle;

        [Builder.Object] private readonly ComboBox cbVaultSelection;

        private readonly ConnectionTreeView treeVault;

        private readonly bool showVaultSelection;

        private string loadedGroup;

        /// <summary>
        /// Static, so these group names are shared by every instance; LoadConnectionList adds any
        /// of them that the tree lacks.
        /// </summary>
        private static readonly List<string> tempGroups = new List<string>();

        #endregion

        public SelectGroupWindow(bool showVaultSelection = false, bool showSessionGroupOnly = false, bool showCredentialGroupOnly = false, bool showCurrentGroupButton = true) : base()
        {
            this.treeVault = new ConnectionTreeView(ConnectionSourceContext.Vault, Builder.GetRawOwnedObject(nameof(treeVault)));
            this.treeVault.Selection.Mode = SelectionMode.Single;
            // A double-click on the tree acts like pressing OK.
            this.treeVault.OnDoubleClick += OnDoubleClick;

            this.showVaultSelection = showVaultSelection;
            this.treeVault.ShowCredentialGroupOnly = showCredentialGroupOnly;
            this.treeVault.ShowSessionGroupOnly = showSessionGroupOnly;

            this.butCurrentGroup.Visible = showCurrentGroupButton;

            if (showVaultSelection)
                LoadVaultSelection();
        }

        public string CurrentGroup => this.treeVault.CurrentGroup;
        public string Title
        {
            get => this.lblTitle.Text;
            set => this.lblTitle.Text = value;
        }

        /// <summary>
        /// Falls back to the dialog's Engine when the combo has no RepositoryInformation selected,
        /// as when the vault combo was never filled.
        /// </summary>
        public ConnectionEngine SelectedEngine => SelectedRepository is { } repository ? repository.Engine : Engine;

        public bool IsPrivateVaultSelected => SelectedEngine.Repository == Engine.UserVaultEngine.Repository;

        private RepositoryInformation SelectedRepository => this.cbVaultSelection.GetSelectedValue<RepositoryInformation>();

        private void LoadVaultSelection()
        {
            // Subscribed before the items are added, so the SetActiveIter call below already loads
            // the tree in Directory mode.
            this.cbVaultSelection.Changed += (sender, args) =>
            {
                this.treeVault.LoadConnectionEngine(SelectedEngine, ConnectionViewMode.Directory);
            };

            if (showVaultSelection)
            {
                this.cbVaultSelection.ClearStore();

                var vault = PrivateConnectionManager.Engine;
                if (vault != null)
                {
                    var repository = vault.Repository;
                    // Renames the private vault's repository object itself to the localized user
                    // vault label before it is listed.
                    repository.Name = UIResources.gbUserVault;
                    this.cbVaultSelection.AppendValues(repository.Name, new RepositoryInformation(vault.DataSource, repository));
                }

                var defaultEngine = Engine.DefaultEngine;
                foreach (var repository in defaultEngine.Context.Repositories)
                {
                    this.cbVaultSelection.AppendValues(repository.Name, new RepositoryInformation(defaultEngine.DataSource, repository));
                }

                // Selects the first entry whose repository name matches the default engine's;
                // returning true ends the Foreach, while false keeps scanning.
                this.cbVaultSelection.Model.Foreach((model, path, iter) =>
                {
                    if (!(this.cbVaultSelection.Model.GetValue(iter, 1) is RepositoryInformation repositoryInformation))
                        return false;

                    if (repositoryInformation.Repository.Name != defaultEngine.Repository.Name)
                        return false;

                    this.cbVaultSelection.SetActiveIter(iter);

                    return true;
                });
            }
        }

        public void LoadConnectionList(string group, Connection[] connections, bool showSessionGroupOnly, bool showCredentialGroupOnly, bool showCurrentGroupButton = true, ConnectionViewMode viewMode = ConnectionViewMode.Group)
        {
            this.treeVault.Clear();
            this.treeVault.ShowSessionGroupOnly = showSessionGroupOnly;
            this.treeVault.ShowCredentialGroupOnly = showCredentialGroupOnly;
            // Kept so OnCurrentGroup can reselect this group later.
            this.loadedGroup = group;

            this.treeVault.LoadConnectionList(Array.Empty<Connection>(), viewMode, true);

            var connectionsToLoad = new List<Connection>(connections);

            // Each non-empty name from GetMultiGroups becomes a group connection added to the
            // list, so those groups appear even when no connection is in them.
            var multiGroups = GroupConnectionTypeManager.GetMultiGroups(group);

            foreach (var tmpGrp in multiGroups)
            {
                if (!string.IsNullOrEmpty(tmpGrp))
                {
                    var groupConnection = ConnectionManager.CreateGroupConnection(tmpGrp);
                    connectionsToLoad.Add(groupConnection);
                }
            }

            this.treeVault.LoadGroups(connectionsToLoad.ToArray());

            for (int i = 0; i < tempGroups.Count; i++)
            {
                var tmpGrp = tempGroups[i];

                var iter = this.treeVault.FindItem(tmpGrp);

                // TreeIter.Zero means FindItem found no node for that name; only then is the group
                // added and its row expanded.
                if (iter.Equals(TreeIter.Zero))
                {
                    iter = this.treeVault.LoadGroup(tmpGrp);
                    this.treeVault.ExpandRow(this.treeVault.Model.GetPath(iter), false);
                }
            }

            // Collapses everything before SelectGroup marks the requested group.
            this.treeVault.CollapseAll();
            this.treeVault.SelectGroup(group);

            this.butCurrentGroup.Visible = showCurrentGroupButton;
        }

        private void OnDoubleClick(IConnectionSource source)
        {
            this.butOk.Click();
        }

        private void OnExpandAll(object sender, EventArgs args)
        {
            this.treeVault.ExpandAll();
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            this.treeVault.CollapseAll();
        }

        private void OnCurrentGroup(object sender, EventArgs args)
        {
            this.treeVault.SelectGroup(this.loadedGroup);
        }
    }

    /// <summary>
    /// Pairs a data source with one of its repositories as a combo value; ToString supplies the
    /// repository name.
    /// </summary>
    public class RepositoryInformation
    {
        public RepositoryInformation(BaseConnectionDataSource datasource, RepositoryEntity repository)
        {
            bal = datasource;
            Repository = repository;
        }

        /// <summary>
        /// Resolved on first access from the data source ID and repository ID, then cached for
        /// later calls.
        /// </summary>
        public ConnectionEngine Engine => engine ??= EngineCurrencyManager.GetEngineToLoad(bal.ID, Repository.ID);

        public RepositoryEntity Repository { get; set; }

        public override string ToString() => Repository.Name;

        private BaseConnectionDataSource bal;

        private ConnectionEngine engine;
    }
}
