/*
 * Builds the shared tree of entries shown by temporary access windows. The loaded connection forms
 * the root row, and when it is a group or root type, the entries of its structure are nested under
 * it by relative group path. Sub-connections are placed under their parent entry, and linked
 * connections under each entry. Subclasses provide the tree view and the store property, then call
 * Initialize. Initialize creates the store, builds the entry structure, lets the subclass prepare
 * its request, and fills the tree, in that order.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
namespace Client.Windows.TemporaryAccess;

using System;
using System.Linq;
using Business;
using Business.Entities;
using Client.Helpers;
using Client.Utils;
using GLib;
using Gtk;
using Managers;
using Services;
using Utils;

public abstract class BaseTemporaryAccessWindow : BaseModalDialog
{
    /// <summary>
    /// Column indexes into StoreTypes: 0 is the display name, 1 the icon, 2 the group path, and 3
    /// the Connection object itself.
    /// </summary>
    protected const int STORE_COLUMN_VALUE = 3;
    protected const int STORE_COLUMN_GROUP = 2;

    private static readonly System.Type[] StoreTypes = { typeof(string), typeof(Gdk.Pixbuf), typeof(string), typeof(GLib.Value) };

    protected readonly Connection LoadedConnection;

    protected BaseTemporaryAccessWindow(ConnectionEngine engine, Connection connection, nint handle) : base(engine, handle)
    {
        this.LoadedConnection = connection;
    }

    protected BaseTemporaryAccessWindow(ConnectionEngine engine, Guid connectionID, nint handle) : base(engine, handle)
    {
        // The connection is resolved through the engine passed to the base constructor, so
        // this.Engine must already be set here.
        this.LoadedConnection = this.Engine.FindConnection(connectionID);
    }

    public AccessRequestEntity Request { get; protected set; }
    protected abstract TreeView TreeView { get; }
    protected abstract TreeStore Store { get; set; }
    protected Connection[] LinkedConnections { get; private set; }

    protected AccessRequestEntryStructure EntryStructure { get; private set; }

    protected virtual void GenerateEntryStructure()
    {
        this.EntryStructure = TemporaryAccessManager.GenerateEntryStructure(this.Engine, this.LoadedConnection);
        this.LinkedConnections = this.EntryStructure.LinkedConnections;
    }

    protected void Initialize()
    {
        // The store must exist and be attached to the tree view before LoadInControls appends rows
        // to it.
        this.Store = new(StoreTypes);
        this.TreeView.Model = this.Store;
        this.GenerateEntryStructure();
        this.InitializeRequest();
        this.LoadInControls();
    }

    /// <summary>
    /// An empty main group is returned as is; otherwise, variables in the group are expanded only
    /// when a matching group connection is found.
    /// </summary>
    protected string GetGroup(Connection connection)
    {
        string group = connection.GroupMain;
        if (string.IsNullOrEmpty(group))
        {
            return group;
        }

        Connection groupConnection = this.Engine.FindConnectionGroup(group, true);
        if (groupConnection is not null)
        {
            group = VariableManager.ReplaceVariables(this.Engine, group, groupConnection);
        }

        return group;
    }

    protected virtual void InitializeRequest()
    {
    }

    protected virtual void LoadInControls()
    {
        // Without a tree view or an entry structure there is nothing to fill, so the store is left
        // as it is.
        if (this.TreeView is null || this.EntryStructure is null)
        {
            return;
        }

        try
        {
            this.Store.Clear();
            TreeIter rootNode = this.Store.AppendValues(this.LoadedConnection.Name, this.LoadedConnection.GetSmallImage(this.Engine).ToPixbuf(), this.LoadedConnection.Group, this.LoadedConnection);

            if (ConnectionDefinitionManager.IsGroupType(this.EntryStructure.Owner.Item1) || ConnectionDefinitionManager.IsRootType(this.EntryStructure.Owner.Item1))
            {
                // Top-level entries (not sub-connections) are sorted with group and root types
                // first, because OrderBy puts false before true. This lets group rows exist before
                // the entries that AddEntryNode looks up by group text.
                foreach ((Connection, Connection[]) connectionInGroup in this.EntryStructure.ConnectionsInGroup.Where(c => !c.Item1.IsSubConnection).OrderBy(c => !ConnectionDefinitionManager.IsGroupType(c.Item1) && !ConnectionDefinitionManager.IsRootType(c.Item1)))
                {
                    TreeIter parentNode = rootNode;
                    string entryGroup = connectionInGroup.Item1.Group;
                    string path;

                    // Column 3 of the root row holds the loaded connection appended just above, so
                    // this match yields that connection.
                    if (this.Store.GetValue(rootNode, STORE_COLUMN_VALUE) is Connection rootContainer)
                    {
                        path = ConnectionDefinitionManager.IsRootType(rootContainer) ? rootNode.ToString() : rootContainer.Group;
                        // The entry's group is made relative to the container's path. For example,
                        // path "A/B" and group "A/B/C/D" become "C/D" after removing 3 + 1
                        // characters.
                        if (!string.IsNullOrEmpty(path) && entryGroup.Length > path.Length && entryGroup.StartsWith(path.EnsureTraillingSlash(), StringComparison.Ordinal))
                        {
                            entryGroup = entryGroup.Remove(0, path.Length + 1);
                        }

                        if (!string.IsNullOrEmpty(entryGroup) && !entryGroup.Equals(path, StringComparison.Ordinal))
                        {
                            // A group node is needed only when something remains of the relative
                            // path and it differs from the container path itself.
                            parentNode = this.TreeView.FindOrAddNodeGroup(rootNode, entryGroup, STORE_COLUMN_GROUP, rootContainer);
                        }

                        // Add parent node
                        TreeIter parentEntryNode = this.AddEntryNode(connectionInGroup.Item1, connectionInGroup.Item2, parentNode);

                        // Process sub connections
                        foreach ((Connection, Connection[]) connectionSub in this.EntryStructure.ConnectionsInGroup.Where(c => c.Item1.IsSubConnection && c.Item1.ParentID.Equals(connectionInGroup.Item1.ID.ToString(), StringComparison.Ordinal)))
                        {
                            this.AddEntryNode(connectionSub.Item1, connectionSub.Item2, parentEntryNode);
                        }
                    }
                }
            }
        }
        finally
        {
            // The tree is expanded in finally, so whatever rows were added are shown expanded even
            // if loading stops partway.
            this.TreeView.ExpandAll();
        }
    }

    private TreeIter AddEntryNode(Connection connection, Connection[] linkedConnections, TreeIter parentNode, bool isRoot = false)
    {
        TreeIter entryNode;
        // A group-type entry does not get a new row; it reuses the node whose text matches its
        // group, unless isRoot forces a new row. Root types get a new row labelled with the root
        // text.
        if (isRoot || !ConnectionDefinitionManager.IsGroupType(connection))
        {
            entryNode = this.Store.AppendValues(parentNode, ConnectionDefinitionManager.IsRootType(connection) ? UIHelper.GetRootText(this.Engine) : connection.Name, connection.GetSmallImage(this.Engine).ToPixbuf(), connection.Group, connection);
        }
        else
        {
            entryNode = this.TreeView.FindTreeNodeByText(connection.Group);
        }

        // Linked connections become child rows of the entry node, and a null or empty array adds
        // nothing.
        if (!ArrayUtils.IsNullOrEmpty(linkedConnections))
        {
            foreach (Connection linkedConnection in linkedConnections)
            {
                this.Store.AppendValues(entryNode, linkedConnection.Name, linkedConnection.GetSmallImage(this.Engine).ToPixbuf(), linkedConnection.Group, linkedConnection);
            }
        }

        return entryNode;
    }
}
