/*
 * Two-page modal wizard that moves checked connections from the open repository to another one.
 * The constructor fills the vault list with every repository except the open one and builds the
 * connection tree, and one of the LoadConnectionList overloads then fills that tree. The user
 * picks a destination on the vault page, goes to the entries page with Next or a row activation,
 * checks entries and presses OK. On a hub data source OK first runs the dependency check, which
 * fills failedToTransfer; the BackgroundWorker reads that list when it filters the entries it
 * sends to RepositoryManager.Transfer. The completion handler reports the result and closes the
 * dialog with Ok or Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Client.Helpers;
using Client.Menus;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows
{
    public class TransferToRepositoryWindow : BaseModalDialog
    {
        /// <summary>
        /// Names of the two stack pages: PNL_ENTRIES is the connection checklist and PNL_VAULT the
        /// destination list. OnOk acts only while PNL_ENTRIES is visible.
        /// </summary>
        private const string PNL_ENTRIES = "selectConnections";
        private const string PNL_VAULT = "selectRepository";
        /// <summary>
        /// Column indices of storeVault; they must follow the order of the values passed to
        /// AppendValues in the constructor.
        /// </summary>
        private const int VAULT_MODEL_IMAGE = 0;
        private const int VAULT_MODEL_NAME = 1;
        private const int VAULT_MODEL_DESCRIPTION = 2;
        private const int VAULT_MODEL_ALLOWED_OFFLINE = 3;
        /// <summary>
        /// This column holds the RepositoryEntity itself, which the sort functions read to get
        /// SortPriority, Name and Description.
        /// </summary>
        private const int REPOSITORY_MODEL_VALUE = 4;
        /// <summary>
        /// A single worker for the transfer; its handlers are attached in TransferAsync.
        /// </summary>
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();

		[UI] private readonly Button butNext = null;
		[UI] private readonly Button butOk = null;
		[UI] private readonly Button butPrevious = null;
		[UI] private readonly Box boxSelectConnections = null;
		[UI] private readonly Stack stack = null;
		[UI] private readonly ListStore storeVault = null;
		[UI] private readonly ScrolledWindow swSelectVaults = null;
		[UI] private readonly TreeView tvVault = null;
		[UI] private readonly SearchEntry txtSearch = null;

        /// <summary>
        /// Entries left out of a hub transfer because linked or sub-connection partners were not
        /// all checked. Filled on the UI thread, read on the worker thread in Background_DoWork,
        /// and cleared only when the user declines the warning.
        /// </summary>
        private readonly List<Connection> failedToTransfer = new List<Connection>();
        /// <summary>
        /// One message per unchecked dependency, joined with newlines into the warning that OnOk
        /// shows.
        /// </summary>
        private readonly List<string> failedToTransferDetails = new List<string>();

        /// <summary>
        /// When true, the worker switches back to the source repository once the transfer is done.
        /// </summary>
        private readonly bool keepOriginalRepositoryOpened;
        private readonly ConnectionTreeView treeView;
        /// <summary>
        /// Name of the repository that was open when the dialog was built. It is null when no
        /// repository matches, and the completion message uses it.
        /// </summary>
        private string repositoryName;
        private bool running;

        public TransferToRepositoryWindow(bool keepOriginalRepositoryOpened) : base()
        {
            this.keepOriginalRepositoryOpened = keepOriginalRepositoryOpened;

            // An empty RepositoryID maps to Guid.Empty. The open repository is then dropped from
            // the list so it cannot be picked as the destination.
            var allRepositories = RepositoryManager.GetAllRepositories().ToList();
            var original = string.IsNullOrEmpty(RepositoryManager.RepositoryID) ? Guid.Empty : new Guid(RepositoryManager.RepositoryID);
            repositoryName = allRepositories.Where(r => r.ID == original).Select(t => t.Name).FirstOrDefault();
            allRepositories = allRepositories.Where(r => r.ID != original).ToList();

            foreach (var repository in allRepositories)
            {
                storeVault.AppendValues(
                    repository.SmallImage.ToPixbuf(),
                    repository.Name,
                    repository.Description,
                    repository.IsAllowedOffline,
                    repository);
            }

            // Name and Description sort through GetSortFunc, so SortPriority ranks first and the
            // text column only breaks ties.
            storeVault.SetSortFunc(VAULT_MODEL_NAME, GetSortFunc(tvVault, VAULT_MODEL_NAME));
            storeVault.SetSortFunc(VAULT_MODEL_DESCRIPTION, GetSortFunc(tvVault, VAULT_MODEL_DESCRIPTION));

            // The entries tree shows just the Name column.
            var listViewInfo = new ListViewInfo
            {
                Infos = new[]
                {
                    new GridColumnInfo(nameof(Connection.Name), -1, true),
                }
            };

            // Enables OK only while the tree has current connections; the change goes through
            // ThreadManager.Invoke.
            treeView = new ConnectionTreeView(ConnectionSourceContext.CurrentConnection, listViewInfo,
                Builder.GetRawOwnedObject("treeEntries"), true, true)
            {
                OnSelectionChange = source => ThreadManager.Invoke(() => butOk.Sensitive = !source.CurrentConnections.IsNullOrEmpty()),
                ActivateOnSingleClick = true,
                UseOptionFilter = false
            };

            treeView.OnHeaderRightClick += OnHeaderRightClick;

            // Sets the first state: on the vault page, Next stays disabled until a vault is
            // selected.
            SetControlStates();
        }

        /// <summary>
        /// Destination read from the vault selection; OnOk does nothing while this is null.
        /// </summary>
        private RepositoryEntity Repository => tvVault.GetSelectedValue<RepositoryEntity>(-1);

        /// <summary>
        /// Plain load: no multi-group rows are added, every node is expanded and nothing is
        /// pre-checked.
        /// </summary>
        public void LoadConnectionList(Connection[] connections)
        {
            treeView.LoadConnectionList(Engine, connections);
            treeView.ExpandAll();
        }

        /// <summary>
        /// Adds a group connection for each non-empty multi-group name, loads them as groups,
        /// expands everything and pre-checks the source's current connections, including groups.
        /// ForceSubConnectionCheckSync is set before loading.
        /// </summary>
        public void LoadConnectionList(IConnectionSource source, Connection[] connections)
        {
            treeView.ShowSessionGroupOnly = false;
            treeView.ShowCredentialGroupOnly = false;
            treeView.ForceSubConnectionCheckSync = true;
            treeView.LoadConnectionList(Engine, connections);

            var totalConnection = new List<Connection>(connections);
           
            // Empty names returned here are skipped, so they never produce a group row.
            var multiGroups = GroupConnectionTypeManager.GetMultiGroups(string.Empty);
            foreach (var multiGroup in multiGroups)
            {
                if (!string.IsNullOrEmpty(multiGroup))
                {
                    var groupConnection = ConnectionManager.CreateGroupConnection(multiGroup);
                    totalConnection.Add(groupConnection);
                }
            }
            treeView.LoadGroups(totalConnection.ToArray());
            treeView.ExpandAll();
        
            treeView.CheckConnections(source.CurrentConnectionsWithGroups);
        }

        /// <summary>
        /// Same group handling as the overload above, but sub-connections are not loaded, the tree
        /// is collapsed and the given list is pre-checked.
        /// </summary>
        public void LoadConnectionList(Connection[] connections, Connection[] connectionsToCheck)
        {
            treeView.ShowSessionGroupOnly  = false;
            treeView.ShowCredentialGroupOnly = false;
            treeView.DisableLoadSubConnectionInTreeView = true;
            treeView.LoadConnectionList(Engine, connections);
            var totalConnection = new List<Connection>(connections);

            var multiGroups = GroupConnectionTypeManager.GetMultiGroups(string.Empty);          
            foreach (var multiGroup in multiGroups)
            {
                if (!string.IsNullOrEmpty(multiGroup))
                {
                    var groupConnection = ConnectionManager.CreateGroupConnection(multiGroup);
                    totalConnection.Add(groupConnection);
                }
            }

            treeView.LoadGroups(totalConnection.ToArray());
            treeView.CollapseAll();
            treeView.CheckConnections(connectionsToCheck);
        }

        /// <summary>
        /// Builds a comparer for one vault column in which a higher SortPriority always wins. For
        /// example, with priorities 5 and 1, 1.CompareTo(5) gives -1, so the priority-5 vault sorts
        /// first.
        /// </summary>
        private static TreeIterCompareFunc GetSortFunc(TreeView tree, int column)
        {
            return (model, iter1, iter2) =>
            {
                var entity1 = model.GetValue(iter1, REPOSITORY_MODEL_VALUE) as RepositoryEntity;
                var entity2 = model.GetValue(iter2, REPOSITORY_MODEL_VALUE) as RepositoryEntity;

                var entity1Priority = entity1?.RepositorySettings.SortPriority ?? 0;
                var entity2Priority = entity2?.RepositorySettings.SortPriority ?? 0;
               
                if (entity1Priority != entity2Priority)
                {
                    var prioritysort = entity2Priority.CompareTo(entity1Priority);

                    // A GTK list store reverses the compare result for descending sorts. Flipping
                    // the sign here cancels that, so higher-priority vaults stay on top in both
                    // directions.
                    if (tree.Columns[column].SortOrder != SortType.Ascending)
                    {
                        return -prioritysort;
                    }
                    else
                    {
                        return prioritysort;
                    }
                   
                }
                else
                {
                    // Equal priorities, a missing entity counting as 0, fall back to comparing the
                    // column's text through GetSortValue.
                    var x = GetSortValue(entity1, column);
                    var y = GetSortValue(entity2, column);

                    return x.CompareTo(y);
                }
            };
        }

        /// <summary>
        /// Text used to sort a vault row. A null entity or a column other than Name or Description
        /// gives an empty string, so such rows tie.
        /// </summary>
        internal static IComparable GetSortValue(RepositoryEntity entity, int column)
        {
            if (entity is null)
            {
                return string.Empty;
            }

            return column switch
            {
                VAULT_MODEL_NAME => entity.Name,
                VAULT_MODEL_DESCRIPTION => entity.Description,
                _ => string.Empty
            };
        }

        private void CheckAll(object sender, EventArgs args)
        {
            treeView.CheckAll();
        }

        private void UncheckAll(object sender, EventArgs args)
        {
            treeView.UncheckAll();
        }

        /// <summary>
        /// On each call, looks at every checked connection not already flagged and gathers its
        /// linked, linked-to and sub-connections. If any of these is unchecked, the checked ones
        /// and the connection itself are flagged, and each unchecked one adds a message. For
        /// example, A linked to B with only A checked flags A and adds one "A and B" message, while
        /// A and B both checked flags nothing. Flags from earlier calls remain and count toward the
        /// result.
        /// </summary>
        private bool HasFailedConnectionsToTransfer()
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            var checkedConnections = treeView.CheckedConnections();
            foreach (var connection in checkedConnections)
            {
                if (!failedToTransfer.Contains(connection))
                {
                    var linked = engine.FindLinkedConnections(connection).Select(l => l.LinkedConnection).ToArray();
                    var linkedTo = engine.FindLinkedToConnections(connection).Select(l => l.LinkedConnection).ToArray();
                    var subs = engine.FindSubConnections(connection);

                    // OrEmpty covers a missing sub-connection list, and Union drops partners found
                    // more than once.
                    var dependencies = linked.Union(linkedTo).Union(subs.OrEmpty()).ToArray();
                    if (dependencies.Length > 0)
                    {
                        if (!dependencies.All(l => checkedConnections.Contains(l)))
                        {
                            foreach (var dependency in dependencies)
                            {
                                if (checkedConnections.Contains(dependency))
                                {
                                    failedToTransfer.Add(dependency);                                    
                                }
                                else
                                {
                                    failedToTransferDetails.Add(string.Format(MsgResources.EntriesXAndYMustRemainInTheSameVaultBecauseTheyAreLinked,connection.Name, dependency.Name));
                                }
                            }

                            failedToTransfer.Add(connection);
                        }
                    }
                }
            }

            return failedToTransfer.Count > 0;
        }

        /// <summary>
        /// Next needs a selected vault while the vault page is visible, and Previous works only on
        /// the entries page. OK sensitivity is driven by the tree's selection callback instead.
        /// </summary>
        private void SetControlStates()
        {
            butNext.Sensitive = tvVault.GetSelectedValue<RepositoryEntity>(REPOSITORY_MODEL_VALUE) != null &&
                                stack.VisibleChild == swSelectVaults;
            butPrevious.Sensitive = stack.VisibleChild == boxSelectConnections;
        }

        /// <summary>
        /// Moves to the entries page, sliding left; OnRowActivated does the same.
        /// </summary>
        private void OnButNext(object sender, EventArgs args)
        {
            stack.SetVisibleChildFull(PNL_ENTRIES, StackTransitionType.SlideLeft);
            SetControlStates();
        }

        /// <summary>
        /// Returns to the vault page, sliding right.
        /// </summary>
        private void OnButPrevious(object sender, EventArgs args)
        {
            stack.SetVisibleChildFull(PNL_VAULT, StackTransitionType.SlideRight);
            SetControlStates();
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            treeView.CollapseAll();
        }

        private void OnExpandAll(object sender, EventArgs args)
        {
            treeView.ExpandAll();
        }

        /// <summary>
        /// Column menu limited to default columns; the using statement disposes it after Popup
        /// returns.
        /// </summary>
        private void OnHeaderRightClick(TreeViewColumn column)
        {
            using var menu = new TreeViewColumnMenu(column, treeView)
            {
                DefaultColumnsOnly = true
            };

            menu.Popup();
        }

        /// <summary>
        /// Needs a destination and the entries page to be visible. On a hub, a reply of 0 (Yes) to
        /// the warning continues without the flagged entries. Any other reply clears both lists and
        /// leaves the dialog open, so the check runs again from scratch next time.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (Repository is null)
            {
                return;
            }

            if (stack.VisibleChildName.Equals(PNL_ENTRIES, StringComparison.Ordinal))
            {
                if (DataSourceManager.IsHub && HasFailedConnectionsToTransfer())
                {
                    var result = UIManager.ShowActionsMessageWithInformativeText(ImageResources.WarningLarge,
                        MsgResources.YouHaveSomeEntriesThatCannotBeTransferedIfYouProceedTheyWillNotBeTransfered,
                        string.Join(Environment.NewLine,failedToTransferDetails), UIResources.lblYes, UIResources.lblNo);

                    if (result != 0)
                    {
                        failedToTransferDetails.Clear();
                        failedToTransfer.Clear();

                        return;
                    }
                }

                TransferAsync();
            }
        }

        /// <summary>
        /// Activating a vault row jumps straight to the entries page. An unresolved path or a zero
        /// iterator is ignored.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            if (!storeVault.GetIter(out var iter, args.Path))
            {
                return;
            }

            if (iter.Equals(TreeIter.Zero))
            {
                return;
            }

            stack.SetVisibleChildFull(PNL_ENTRIES, StackTransitionType.SlideLeft);
            SetControlStates();
        }

        /// <summary>
        /// Filters the entries tree by the search text.
        /// </summary>
        private void OnSearchChange(object sender, EventArgs args)
        {
            treeView.CustomFilterString = txtSearch.Text;
            treeView.ApplyFilter(txtSearch.Text);
        }

        private void OnVaultSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Takes the checked connections and destination ID on the UI thread and passes them to the
        /// worker as one tuple, which Background_DoWork unpacks. The wait progress shows while the
        /// worker runs.
        /// </summary>
        private void TransferAsync()
        {
            running = true;

            SetControlStates();
            UIManager.ShowWaitProgress(UIResources.gbWaitProgressTransferingEntries);

            backgroundWorker.DoWork += Background_DoWork;
            backgroundWorker.RunWorkerCompleted += Background_Completed;
            backgroundWorker.RunWorkerAsync((treeView.CheckedConnections(), Repository.ID));
        }

        /// <summary>
        /// Runs on the worker thread. An exception here reaches Background_Completed through
        /// e.Error.
        /// </summary>
        private void Background_DoWork(object sender, DoWorkEventArgs args)
        {
            if (backgroundWorker.CancellationPending)
            {
                args.Cancel = true;
            }

            var (connections, destinationID) = ((Connection[], Guid))args.Argument;
            // On a hub, entries flagged by HasFailedConnectionsToTransfer are removed before the
            // transfer.
            if (DataSourceManager.IsHub)
            {
                connections = connections.Where(c => !failedToTransfer.Contains(c)).ToArray();
            }

            var connectionCurrent =  ConnectionManager.DataSource;
            var originalRepositoryID = connectionCurrent.RepositoryID.ToGuid();
            // With nothing left to move, the method returns early and the completion handler still
            // runs.
            if (connections.Length == 0)
            {
                return;
            }

            RepositoryManager.Transfer(connections, originalRepositoryID, destinationID, connectionCurrent.Engine);

            // The repository switch and the main window refresh touch the UI, so they run through
            // ThreadManager.Invoke.
            if (keepOriginalRepositoryOpened)
            {
                ThreadManager.Invoke(() =>
                {
                    RepositoryManager.ChangeRepository(originalRepositoryID);
                    UIManager.FrmMain.RefreshRepositories();
                });
            }
        }

        /// <summary>
        /// Runs once the worker finishes. An error shows its message and closes with Cancel.
        /// Otherwise it reports the source name and the destination name, or the N/A label when no
        /// vault is selected, and closes with Ok.
        /// </summary>
        private void Background_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            running = false;
            if (e.Error != null)
            {
                UIManager.ShowMessage(e.Error.Message);
                Respond(ResponseType.Cancel);
                Hide();
                return;
            }

            UIManager.ShowMessage(string.Format(UIResources.lblTransferCompleted, repositoryName,
                Repository != null ? Repository.Name : UIResources.lblNA));
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
