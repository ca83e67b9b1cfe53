/*
 * Lets the user pick one non-group connection from a given array, shown as a tree that can be
 * filtered by name. The constructor and the search box both rebuild the tree through
 * RefreshConnections, and each selection change enables or disables OK. OK, or a double-click
 * while OK is enabled, stores the chosen connection in SelectedConnection and answers Accept.
 * Another handler walks the tree to select the main window's current group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Select;

public class CredentialSelectionWindow : BaseModalDialog
{
    /// <summary>
    /// Model column that OnCurrentGroup compares against each path segment.
    /// </summary>
    private const int VAULT_NAME_COLUMN = 1;

    [Builder.Object]
    private readonly Button butOk;
    [Builder.Object]
    private readonly SearchEntry txtSearch;

    private readonly Connection[] connections;
    private readonly ConnectionTreeView treeVault;

    public CredentialSelectionWindow(Connection[] connections) : this(connections, Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private CredentialSelectionWindow(Connection[] connections, Builder builder) : base(builder.GetRawOwnedObject("CredentialSelectionWindow"))
    {
        builder.Autoconnect(this);
        Client.Helpers.BuilderHelper.Translate(this);

        this.connections = connections;
        // The tree's events are hooked before RefreshConnections fills it, so selection changes
        // from the first load reach SetControlState.
        treeVault = new ConnectionTreeView(default(ConnectionSourceContext), builder.GetRawOwnedObject("treeVault"));
        treeVault.OnDoubleClick += this.OnDoubleClick;
        treeVault.OnSelectionChange += this.OnSelectionChange;
        treeVault.UseOptionFilter = false;

        RefreshConnections();
    }

    public Connection SelectedConnection { get; private set; }

    private void OnCollapseAll(object sender, EventArgs args)
    {
        treeVault.CollapseAll();
    }

    /// <summary>
    /// Walks the main window's current group path, split on backslashes, down the tree one level
    /// per segment, starting under the first top-level row. For "A\B", the first row is expanded
    /// and its child named A is found. Since B remains, A becomes the parent, is expanded, and its
    /// child B is found. With no segments left, B is expanded and selected. An empty path selects
    /// the first row instead.
    /// </summary>
    private void OnCurrentGroup(object sender, EventArgs args)
    {
        Gtk.TreeIter iter;
        var path = UIManager.FrmMain.CurrentGroup;

        if (string.IsNullOrEmpty(path))
        {
            treeVault.Selection.SelectPath(new TreePath("0"));
            return;
        }

        var tokens = new Queue<string>(path.Split('\\'));
        TreeIter rootIter;
        treeVault.Model.GetIterFirst(out rootIter);

        while (tokens.Any())
        {
            // A zero iterator ends the walk without selecting anything.
            if (rootIter.Equals(TreeIter.Zero))
            {
                return;
            }

            string current = tokens.Dequeue();
            TreePath rootPath = treeVault.Model.GetPath(rootIter);
            treeVault.ExpandRow(rootPath, false);

            // The i++ in the condition moves to the next child on each test, and the loop ends
            // when IterNthChild finds no child at that index. If no child matches, rootIter is
            // unchanged and the next segment is looked for under the same row.
            for (int i = 0; treeVault.Model.IterNthChild(out iter, rootIter, i++);)
            {
                if ((string)treeVault.Model.GetValue(iter, VAULT_NAME_COLUMN) == current)
                {
                    if (tokens.Any())
                    {
                        rootIter = iter;
                    }
                    else
                    {
                        TreePath groupPath = treeVault.Model.GetPath(iter);
                        treeVault.ExpandRow(groupPath, false);
                        treeVault.Selection.SelectIter(iter);
                        return;
                    }
                    break;
                }
            }
        }
    }

    private void OnDoubleClick(IConnectionSource source)
    {
        // A double-click only accepts while OK is enabled, so double-clicking a group or the root
        // does nothing.
        if (butOk.Sensitive)
        {
            butOk.Click();
        }
    }

    private void OnExpandAll(object sender, EventArgs args)
    {
        treeVault.ExpandAll();
    }

    private void OnOk(object sender, EventArgs args)
    {
        SelectedConnection = treeVault.CurrentConnection;
        Respond(ResponseType.Accept);
    }

    private void OnSearchChange(object sender, EventArgs args)
    {
        if (!(sender is Entry entry))
        {
            return;
        }

        RefreshConnections();
    }

    private void OnSelectionChange(IConnectionSource source)
    {
        SetControlState();
    }

    /// <summary>
    /// Keeps non-group connections whose expanded name contains the search text, compared
    /// case-insensitively; an empty search matches every one. For example, "web" keeps
    /// "WebServer01" but not "Database".
    /// </summary>
    private void RefreshConnections()
    {
        var filter = StringUtils.NullToEmpty(txtSearch.Text);
        List<Connection> connections = new List<Connection>();

        foreach (Connection conn in this.connections)
        {
            if (conn.ConnectionType != ConnectionType.Group
                && conn.GetNameExpanded().ToLowerInvariant().Contains(filter.ToLowerInvariant()))
            {
                connections.Add(conn);
            }
        }

        treeVault.LoadConnectionList(connections.ToArray(), ConnectionViewMode.Tree, true);
    }

    private void SetControlState()
    {
        // OK needs a selected connection that is neither the root nor a group.
        butOk.Sensitive = !treeVault.IsConnectionRootSelected && !treeVault.IsGroupSelected && treeVault.CurrentConnection != null;
    }
}
