/*
 * Runs a two-step modal wizard that moves checked connection entries from the current repository
 * into another one. The constructor fills the vault list with every repository except the current
 * one, and the Load methods fill and pre-check the entry tree. On OK, hub data sources first run a
 * check that collects entries that cannot move. The transfer itself then runs on a
 * BackgroundWorker. The skipped entries are shared through failedToTransfer: OnOk fills it, and
 * the worker thread reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Client.Helpers;
using Client.Menus;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class TransferToRepositoryWindow : BaseModalDialog
    {
        /// <summary>
        /// Stack child names for the two wizard pages; OnButNext and OnButPrevious switch between
        /// them.
        /// </summary>
        private const string PNL_ENTRIES = "selectConnections";
        private const string PNL_VAULT = "selectRepository";

        /// <summary>
        /// Column indexes of storeVault, in the order the constructor appends its values.
        /// </summary>
        private const int VAULT_MODEL_IMAGE = 0;
        private const int VAULT_MODEL_NAME = 1;
        private const int VAULT_MODEL_DESCRIPTION = 2;
        private const int VAULT_MODEL_ALLOWED_OFFLINE = 3;

        private const int REPOSITORY_MODEL_VALUE = 4;

        [UI] private readonly Button butNext = null;
        [UI] private readonly Button butOk = null;
        [UI] private readonly Button butPrevious = null;
        [UI] private readonly Box boxSelectConnections = null;
        [UI] private readonly Stack stack = null;
        [UI] private readonly ListStore storeVault = null;
        [UI] private readonly ScrolledWindow swSelectVaults = null;
        [UI] private readonly TreeView tvVault = null;
        [UI] private readonly SearchEntry txtSearch = null;

        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private readonly bool keepOriginalRepositoryOpened;
        /// <summary>
        /// Entries to skip during the transfer, kept across OnOk calls until the user declines and
        /// the list is cleared.
        /// </summary>
        private readonly List<Connection> failedToTransfer = new List<Connection>();
        /// <summary>
        /// Messages shown to the user, parallel in meaning but not in count to failedToTransfer:
        /// linked entries add one message per unchecked related entry.
        /// </summary>
        private readonly List<string> failedToTransferDetails = new List<string>();
        private readonly ConnectionTreeView treeView;

        private string repositoryName;
        private bool running;

        public TransferToRepositoryWindow(ConnectionEngine engine, bool keepOriginalRepositoryOpened) : base(engine, GetStackTraceFilePath())
        {

            this.keepOriginalRepositoryOpened = keepOriginalRepositoryOpened;

            List<RepositoryEntity> repositories = RepositoryManager.GetAllRepositories(Engine, true).ToList();

            // An empty RepositoryID becomes Guid.Empty, so no repository matches and
            // repositoryName stays null.
            Guid currentRepositoryGuid = string.IsNullOrEmpty(RepositoryManager.RepositoryID) ? Guid.Empty : new Guid(RepositoryManager.RepositoryID);


            repositoryName = repositories.Where(r => r.ID == currentRepositoryGuid).Select(t => t.Name)
                .FirstOrDefault();

            // The current repository is not offered as a target.
            repositories = repositories.Where(r => r.ID != currentRepositoryGuid).ToList();
            foreach (RepositoryEntity repository in repositories)
            {
                storeVault.AppendValues(repository.SmallImage.ToPixbuf(), repository.Name, repository.Description, repository.IsAllowedOffline, repository);
            }

            storeVault.SetSortFunc(VAULT_MODEL_NAME, GetSortFunc(tvVault, VAULT_MODEL_NAME));
            storeVault.SetSortFunc(VAULT_MODEL_DESCRIPTION, GetSortFunc(tvVault, VAULT_MODEL_DESCRIPTION));

            var context = ConnectionSourceContext.TreeViewConnections;
            {
                ListViewInfo info = new ListViewInfo
                {
                    Infos = new[]
                    {
                        new GridColumnInfo("Name", -1, true)
                    }
                };

                // OK is enabled only while at least one entry is selected; the callback is
                // marshalled onto the UI thread before touching the button.
                treeView = new ConnectionTreeView(context, info, Builder.GetRawOwnedObject("treeEntries"), true, true)
                {
                    OnSelectionChange = source =>
                    {
                        ThreadManager.Invoke(() =>
                        {
                            butOk.Sensitive = !source.CurrentConnections.IsNullOrEmpty();
                        });
                    },
                    ActivateOnSingleClick = true,
                    UseOptionFilter = false
                };
            }

            treeView.OnHeaderRightClick += OnHeaderRightClick;

            SetControlStates();
        }

        /// <summary>
        /// The repository entity of the selected vault row, or null when no row is selected.
        /// </summary>
        private RepositoryEntity Repository
        {
            get { return tvVault.GetSelectedValue<RepositoryEntity>(REPOSITORY_MODEL_VALUE); }
        }

        public void LoadConnectionList(Connection[] connections)
        {
            treeView.LoadConnectionList(Engine, connections);
            treeView.ExpandAll();
        }

        /// <summary>
        /// Shows the full tree plus one group node per non-empty multi-group name, then checks the
        /// entries and groups currently selected in the source view.
        /// </summary>
        public void LoadConnectionList(IConnectionSource source, Connection[] connections)
        {
            treeView.ShowSessionGroupOnly = false;
            treeView.ShowCredentialGroupOnly = false;
            // Keeps sub-connection check state in step with their parents when entries are
            // checked.
            treeView.ForceSubConnectionCheckSync = true;
            treeView.LoadConnectionList(Engine, connections, ConnectionViewMode.Full, true);

            List<Connection> connectionList = new List<Connection>(connections);

            foreach (var group in GroupConnectionTypeManager.GetMultiGroups(string.Empty))
            {
                if (!string.IsNullOrEmpty(group))
                {
                    var groupCon = ConnectionManager.CreateGroupConnection(Engine, group);
                    connectionList.Add(groupCon);
                }
            }

            treeView.LoadGroups(connectionList.ToArray());

            treeView.ExpandAll();
            treeView.CheckConnections(source.CurrentConnectionsWithGroups, true);
        }

        /// <summary>
        /// Same as the source overload, but sub-connections are not loaded, the tree starts
        /// collapsed and the caller decides which entries are checked.
        /// </summary>
        public void LoadConnectionList(Connection[] connections, Connection[] connectionsToCheck)
        {
            treeView.ShowSessionGroupOnly = false;
            treeView.ShowCredentialGroupOnly = false;
            treeView.DisableLoadSubConnectionInTreeView = true;
            treeView.LoadConnectionList(Engine, connections, ConnectionViewMode.Full, true);

            List<Connection> connectionList = new List<Connection>(connections);

            foreach (var group in GroupConnectionTypeManager.GetMultiGroups(string.Empty))
            {
                if (!string.IsNullOrEmpty(group))
                {
                    var groupCon = ConnectionManager.CreateGroupConnection(Engine, group);
                    connectionList.Add(groupCon);
                }
            }

            treeView.LoadGroups(connectionList.ToArray());

            treeView.CollapseAll();
            treeView.CheckConnections(connectionsToCheck, true);
        }

        /// <summary>
        /// Builds a comparer that ranks repositories by SortPriority before the column text; a
        /// missing entity counts as priority 0 and empty text.
        /// </summary>
        private static TreeIterCompareFunc GetSortFunc(TreeView tree, int column)
        {
            return (model, iter1, iter2) =>
            {
                RepositoryEntity entity1 = model.GetValue(iter1, REPOSITORY_MODEL_VALUE) as RepositoryEntity;
                RepositoryEntity entity2 = model.GetValue(iter2, REPOSITORY_MODEL_VALUE) as RepositoryEntity;

                int sortPriority1 = entity1?.RepositorySettings.SortPriority ?? 0;
                int sortPriority2 = entity2?.RepositorySettings.SortPriority ?? 0;

                // With priorities 5 and 2 in ascending order, 2.CompareTo(5) gives -1, so the
                // priority 5 repository sorts first. The result is negated when the column's sort
                // order is not ascending.
                if (sortPriority1 != sortPriority2)
                {
                    var value = sortPriority2.CompareTo(sortPriority1);
                    return tree.Columns[column].SortOrder == SortType.Ascending ? value : -value;
                }

                IComparable cell1 = GetColumnValue(entity1, column);
                IComparable cell2 = GetColumnValue(entity2, column);

                return cell1.CompareTo(cell2);
            };

            static IComparable GetColumnValue(RepositoryEntity entity, int column)
            {
                if (entity == null)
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
        /// Adds to failedToTransfer each checked entry that is checked out, edit-locked or linked
        /// to an entry left unchecked, and returns whether any entry failed. Entries already in the
        /// list are skipped, so repeated calls do not add duplicates for them.
        /// </summary>
        private bool HasFailedConnectionsToTransfer()
        {
            // Checkout state and links are read from the data source engine, but the edit lock
            // from the dialog's Engine.
            ConnectionEngine engine = EngineCurrencyManager.DataSourceEngine;
            var connections = treeView.CheckedConnections();
            foreach (var connection in connections)
            {
                if (!failedToTransfer.Contains(connection))
                {
                    if (ConnectionStateManager.GetCheckoutInfo(engine, connection).IsCheckedOut)
                    {
                        failedToTransfer.Add(connection);
                        failedToTransferDetails.Add($"{MsgResources.ThisEntryIsCheckOut} - {connection.Name}");
                    }
                    else if (ConnectionStateManager.IsLockEdit(Engine, connection))
                    {
                        failedToTransfer.Add(connection);
                        failedToTransferDetails.Add($"{MsgResources.EntryLocked} - {connection.Name}");
                    }
                    else
                    {
                        var links = engine.FindLinkedConnections(connection).Select(l => l.LinkedConnection).ToArray();
                        var linkedTo = engine.FindLinkedToConnections(connection).Select(l => l.LinkedConnection).ToArray();
                        var subConnections = engine.FindSubConnections(connection);

                        // Combines links in both directions with sub-connections; Union also drops
                        // duplicates.
                        var subConnectionsAll = links.Union(linkedTo).Union(subConnections.OrEmpty()).ToArray();

                        if (subConnectionsAll.Length > 0)
                        {
                            // If every related entry is also checked, the group moves together and
                            // nothing fails.
                            if (!subConnectionsAll.All(l => connections.Contains(l)))
                            {
                                // Example: A is linked to B and C, and only A and B are checked. B
                                // is marked failed, a message names A and C, and A is marked
                                // failed too.
                                foreach (var subCon in subConnectionsAll)
                                {
                                    if (connections.Contains(subCon))
                                    {
                                        failedToTransfer.Add(subCon);
                                        continue;
                                    }
                                    failedToTransferDetails.Add(string.Format(MsgResources.EntriesXAndYMustRemainInTheSameVaultBecauseTheyAreLinked, connection.Name, subCon.Name));
                                }
                                failedToTransfer.Add(connection);
                            }
                        }
                    }
                }
            }

            return failedToTransfer.Count > 0;
        }

        private void SetControlStates()
        {
            // Next needs a selected vault and the vault page visible; Previous is only available
            // on the entries page.
            butNext.Sensitive = tvVault.GetSelectedValue<RepositoryEntity>(REPOSITORY_MODEL_VALUE) != null && stack.VisibleChild == swSelectVaults;
            butPrevious.Sensitive = stack.VisibleChild == boxSelectConnections;
        }

        private void OnButNext(object sender, EventArgs args)
        {
            stack.SetVisibleChildFull(PNL_ENTRIES, StackTransitionType.SlideLeft);
            SetControlStates();
        }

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

        private void OnHeaderRightClick(TreeViewColumn column)
        {
            using (TreeViewColumnMenu menu = new TreeViewColumnMenu(column, treeView) { DefaultColumnsOnly = true })
            {
                menu.Popup();
            }
        }

        /// <summary>
        /// Acts only on the entries page. If the user answers anything but Yes to the warning, the
        /// collected failures are cleared so the next OK recomputes them.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (Repository == null) return;

            if (stack.VisibleChildName.Equals(PNL_ENTRIES, StringComparison.Ordinal))
            {
                if (DataSourceManager.IsHub && HasFailedConnectionsToTransfer())
                {
                    if (ShowActionsMessageWithInformativeText(ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.YellowColor425), MsgResources.YouHaveSomeEntriesThatCannotBeTransferedIfYouProceedTheyWillNotBeTransfered, string.Join(Environment.NewLine, failedToTransferDetails), UIResources.lblYes, UIResources.lblNo) != 0)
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
        /// Activating a vault row moves straight to the entries page, like Next.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            if (!storeVault.GetIter(out TreeIter iter, args.Path))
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

        private void OnSearchChange(object sender, EventArgs args)
        {
            treeView.CustomFilterString = txtSearch.Text;
            treeView.ApplyFilter(txtSearch.Text);
        }

        private void OnVaultSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #region backgroundWorker

        /// <summary>
        /// The checked entries and the selected repository are read here on the UI thread and
        /// passed to the worker as a tuple.
        /// </summary>
        private void TransferAsync()
        {
            running = true;
            SetControlStates();
            ShowWaitProgress(UIResources.gbWaitProgressTransferingEntries);

            backgroundWorker.DoWork += Background_DoWork;
            backgroundWorker.RunWorkerCompleted += Background_Completed;
            backgroundWorker.RunWorkerAsync((treeView.CheckedConnections(), Repository));
        }

        /// <summary>
        /// Runs on the worker thread. On a hub, entries collected by HasFailedConnectionsToTransfer
        /// are dropped, and nothing is transferred if none remain.
        /// </summary>
        private void Background_DoWork(object sender, DoWorkEventArgs args)
        {
            if (backgroundWorker.CancellationPending)
            {
                args.Cancel = true;
            }

            var (connections, target) = ((Connection[], RepositoryEntity))args.Argument;

            if (DataSourceManager.IsHub)
            {
                connections = connections.Where(c => !failedToTransfer.Contains(c)).ToArray();
            }

            // The source repository is taken before the transfer so it can be reopened afterwards.
            var originalRepositoryID = ConnectionManager.DataSource.RepositoryID.ToGuid();
            if (connections.Length == 0) return;
            RepositoryManager.Transfer(Engine, connections, originalRepositoryID, target.ID);

            if (this.keepOriginalRepositoryOpened)
            {
                // Switching repositories and refreshing the main form run on the UI thread.
                ThreadManager.Invoke(() =>
                {
                    RepositoryManager.ChangeRepository(Engine, originalRepositoryID);
                    ((IMainForm)FrmMain).RefreshRepositories();
                });
            }
        }

        /// <summary>
        /// On error, shows the message and closes with Cancel. Otherwise the message names the
        /// source repository, and the target or N/A if no vault is selected.
        /// </summary>
        private void Background_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            running = false;

            if (e.Error != null)
            {
                ShowMessage(e.Error.Message);
                Respond(ResponseType.Cancel);
                Hide();
                return;
            }

            ShowMessage(string.Format(UIResources.lblTransferCompleted, repositoryName, Repository != null ? Repository.Name : UIResources.lblNA));
            Respond(ResponseType.Ok);
            Hide();
        }

        #endregion
    }
}
