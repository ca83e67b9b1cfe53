/*
 * Lets the user pick one non-group connection from a supplied array, shown in a tree and narrowed
 * by search text. The constructor connects the builder widgets, hooks the tree's events and loads
 * the tree once; each search change rebuilds the list through RefreshConnections from the full
 * array. Selection changes set OK's sensitivity through SetControlState, a double-click presses OK
 * only while it is enabled, and OnOk copies the tree's current connection into SelectedConnection
 * before answering Accept. OnCurrentGroup expands and selects the node matching the main window's
 * current group path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
    public class CredentialSelectionWindow : BaseModalDialog
    {
        /// <summary>
        /// Model column read as each node's name when matching group path segments in
        /// OnCurrentGroup.
        /// </summary>
        private const int VAULT_NAME_COLUMN = 1;

        [Builder.Object]private readonly Button butOk;
        [Builder.Object]private readonly SearchEntry txtSearch;

        /// <summary>
        /// Full, unfiltered input; RefreshConnections filters from it every time, so clearing the
        /// search brings back every non-group entry.
        /// </summary>
        private readonly Connection[] connections;

        private readonly ConnectionTreeView treeVault;

        public CredentialSelectionWindow(ConnectionEngine engine,  Connection[] connections) 
            : this(engine, connections, BuilderHelper.CreateBuilder())
        {
        }

        private CredentialSelectionWindow(ConnectionEngine engine,  Connection[] connections, Builder builder) 
            : base(engine, builder.GetRawOwnedObject("CredentialSelectionWindow"))
        {
            // Autoconnect must run before butOk or txtSearch are used; RefreshConnections below
            // reads txtSearch.Text.
            builder.Autoconnect(this);

            this.Translate();

            this.connections = connections;

            this.treeVault = new ConnectionTreeView(ConnectionSourceContext.Login, builder.GetRawOwnedObject("treeVault"));
            this.treeVault.OnDoubleClick += this.OnDoubleClick;
            this.treeVault.OnSelectionChange += this.OnSelectionChange;
            this.treeVault.UseOptionFilter = false;

            this.RefreshConnections();

        }

		/// <summary>
		/// Null until OK is pressed; OnOk sets it from the tree's current connection.
		/// </summary>
		public Connection SelectedConnection { get; private set; }

        // Event handlers
        private void OnCollapseAll(object sender, EventArgs args)
		{
            this.treeVault.CollapseAll();
        }

		private void OnCurrentGroup(object sender, EventArgs args)
		{
            // The path is split on backslashes and matched one segment per tree level, starting
            // under the first top-level row.
            var currentGroup = ((IConnectionSource)UIManager.FrmMain).CurrentGroup;
			// An empty group selects the first row instead.
			if(string.IsNullOrEmpty(currentGroup))
			{
                treeVault.Selection.SelectPath(new TreePath("0"));
                return;
			}

			var groups = new Queue<string>(currentGroup.Split('\\'));

			// For "A\B": the first root row is expanded and its child "A" is found; then "A" is
			// expanded and its child "B" is expanded and selected.
			this.treeVault.Model.GetIterFirst(out var iter);

            while (groups.Any())
            {
                // Stops when the iterator is invalid, such as when the model is empty.
                if (iter.Equals(TreeIter.Zero))
                {
                    return;
                }

                var treePath = this.treeVault.Model.GetPath(iter);
                this.treeVault.ExpandRow(treePath, false);

                var path = groups.Dequeue();
                // i++ sits in the condition; IterNthChild returns false past the last child, which
                // ends the scan.
                for (var i = 0; this.treeVault.Model.IterNthChild(out var child, iter, i++);)
                {
                    if ((string)this.treeVault.Model.GetValue(child, VAULT_NAME_COLUMN) != path)
                        continue;

                    // More segments remain, so the search descends into this child and the outer
                    // loop resumes there.
                    if (groups.Any())
                    {
                        iter = child;
                        break;
                    }

                    this.treeVault.ExpandRow(this.treeVault.Model.GetPath(child), false);
                    this.treeVault.Selection.SelectIter(child);
                    return;
                }
            }
        }

		/// <summary>
		/// Double-click goes through OK, so it only accepts when SetControlState has enabled the
		/// button.
		/// </summary>
		private void OnDoubleClick(IConnectionSource source)
		{
			if(this.butOk.Sensitive)
			{
				this.butOk.Click();
			}
		}

        private void OnExpandAll(object sender, EventArgs args)
        {
            this.treeVault.ExpandAll();
        }

		private void OnOk(object sender, EventArgs args)
		{
            this.SelectedConnection = this.treeVault.CurrentConnection;
            this.Respond(ResponseType.Accept);
		}

		private void OnSearchChange(object sender, EventArgs args)
		{
			if (!(sender is Entry))
			{
				return;
			}
			this.RefreshConnections();
		}

		private void OnSelectionChange(IConnectionSource source)
		{
			this.SetControlState();
		}

		private void RefreshConnections()
		{
            var filterText = StringUtils.NullToEmpty(this.txtSearch.Text);
            var connectionsFiltered = new List<Connection>();

            foreach (var connection in this.connections)
			{
                if (connection.ConnectionType == ConnectionType.Group)
					continue;
								
				// Case-insensitive substring match on the expanded name; an empty search text
				// matches every name, e.g. "" against "Server01".
				if (connection.GetNameExpanded(this.Engine).Contains(filterText,StringComparison.InvariantCultureIgnoreCase))
				{
					connectionsFiltered.Add(connection);
				}

            }

			// Only the filtered non-group connections are passed to the tree.
			this.treeVault.LoadConnectionList(this.Engine, connectionsFiltered.ToArray(), ConnectionViewMode.None, true);
		}

		private void SetControlState()
		{
			// OK is enabled only when a connection is current and the selection is neither the
			// root nor a group.
			this.butOk.Sensitive = !this.treeVault.IsConnectionRootSelected && !this.treeVault.IsGroupSelected && this.treeVault.CurrentConnection != null;
		}
    }
}
