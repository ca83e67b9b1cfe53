/*
 * Lets the user pick a credential from a tree shown in a dialog's outline view. Credentials feeds
 * a ConnectionTreeViewModel, and that model's tree is exposed to bindings and the tree controller.
 * Setting Filter rebuilds the tree from a name-filtered subset. Selection is read from the clicked
 * row first and otherwise from the tree controller's selected objects, and is exposed through
 * exported properties. AwakeFromNib wires the delegates and three extra dialog buttons (expand
 * all, collapse all, go to the current group), then queues a zero-delay selector. A double-click
 * toggles a group or clicks the host's OK button.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Services;
using ObjCRuntime;
using Daldevel.Utils;

#nullable enable

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(CredentialSelectionViewController))]
    public class CredentialSelectionViewController : BaseViewController
    {
        /// <summary>
        /// Matched in KeyPathsForValuesAffectingValueForKey; SelectedNodeKey returns the same text
        /// as a literal.
        /// </summary>
        private const string SelectedNodeKeyName = "selectedNode";

        /// <summary>
        /// Backing field for Filter; it stays null until first set, and FilterCredentials treats
        /// null as empty text.
        /// </summary>
        private string? filter;
        /// <summary>
        /// These buttons are built in code rather than as outlets, configured in AwakeFromNib and
        /// handed to the dialog through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton collapseAllButton = new NSButton();
        /// <summary>
        /// Its TreeView backs the arrangedObjects key and is reloaded both by InitializeTree and by
        /// the Filter setter.
        /// </summary>
        private readonly ConnectionTreeViewModel connectionTreeViewModel = new ConnectionTreeViewModel(ConnectionTreeMode.Candidate, null);
        private readonly NSButton currentFolderButton = new NSButton();
        private readonly NSButton expandAllButton = new NSButton();

        [Outlet]
        private HeaderView hvHeaderView { get; set; } = null!;

        [Outlet]
        private NSOutlineView ovConnections { get; set; } = null!;

        [Outlet]
        private NSTreeController tcConnections { get; set; } = null!;

        [Outlet]
        private NSSearchField txtSearchCredentials { get; set; } = null!;

        /// <summary>
        /// Supplies a cell view for each outline row and picks the cell identifier by the node's
        /// depth in the tree.
        /// </summary>
        private class OutlineViewDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer imageTransformer;
            public OutlineViewDelegate(ImageList imageList)
            {
                imageTransformer = new ImageListIndexToImageTransformer(imageList);
            }
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // An index path of length 1 means the node sits directly under the root; for
                // example, path [0] is top level and [0,2] is nested.
                bool isTopLevel = ((NSTreeNode)(object)item).IndexPath.Length == 1;
                string id;
                if (!isTopLevel)
                {
                    id = ("GroupNode");
                }
                else
                {
                    id = ("CredentialNode");
                }
                // The cast assumes that the prototype registered under this identifier is an
                // NSTableCellView.
                NSTableCellView nSTableCellView = (NSTableCellView)(object)((NSTableView)outlineView).MakeView(id, this);
                // Binding to the node's Name key keeps the label in step with the node without
                // reloading the row.
                nSTableCellView.TextField.Bind(("value"), item, "Name", ObjectHelper.NSDictionaryEmpty);
                // Only nested rows get an icon; the transformer turns the IconIndex integer into
                // an image from the small image list.
                if (!isTopLevel)
                {
                    ((NSObject)nSTableCellView.ImageView).Bind(("value"), item, "IconIndex", NSDictionary.FromObjectAndKey(imageTransformer, (NSObject)AppkitConstants.NSValueTransformerBindingOption));
                }
                return nSTableCellView;
            }
        }

        /// <summary>
        /// Routes two text commands typed in the search field to the outline view, so the selection
        /// moves while keyboard focus stays in the field.
        /// </summary>
        private class SearchFieldDelegate : NSSearchFieldDelegate
        {
            private readonly NSOutlineView outlineView;
            public SearchFieldDelegate(NSOutlineView outlineView)
            {
                this.outlineView = outlineView;
            }
            /// <summary>
            /// Returning true marks the command as handled; any other selector returns false and
            /// keeps the text view's default handling.
            /// </summary>
            public override bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
            {
                if (commandSelector.Name == StringTable.Get(14113))
                {
                    Services.Extensions.SelectNext(outlineView, false, false);
                    return true;
                }
                if (commandSelector.Name == StringTable.Get(14132))
                {
                    Services.Extensions.SelectPrevious(outlineView, false, false);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The array is rebuilt on each read but always holds the same three button instances, in
        /// this order.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[3] {
            expandAllButton,
            collapseAllButton,
            currentFolderButton
        };

        [Export("arrangedObjects")]
        public TreeList ArrangedObjects => (TreeList)(object)connectionTreeViewModel.TreeView;

        public CredentialSelectionView View => (CredentialSelectionView)base.View;
        public Connection[]? Credentials { get; set; }

        /// <summary>
        /// False when the outline is hidden or nothing is selected; otherwise true when the first
        /// selected node's Tag is not a Connection.
        /// </summary>
        public bool IsGroupSelected
        {
            get
            {
                if (!ovConnections.Hidden)
                {
                    if (HasSelection)
                    {
                        return SelectedNodes![0].Tag is Connection == false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The first entry of SelectedNodes, or null when no row is clicked or selected.
        /// </summary>
        [Export("selectedNode")]
        public TreeListNode? SelectedNode
        {
            get
            {
                if (!HasSelection)
                {
                    return null;
                }
                return SelectedNodes![0];
            }
        }

        public string SelectedNodeKey => ("selectedNode");

        [Export("filter")]
        public string? Filter
        {
            get
            {
                return filter;
            }
            // Brackets the change with will/did notifications for observers, then reloads the
            // model with credentials whose names contain the text. It swaps the tree controller's
            // content and expands every row; for example, "web" keeps non-group entries named
            // "Web01" or "prod-web".
            set
            {
                WillChangeValue(StringTable.Get(25264));
                filter = value;
                DidChangeValue(StringTable.Get(25264));
                connectionTreeViewModel.LoadConnectionList(FilterCredentials(filter, Credentials));
                tcConnections.Content = (NSObject)((TreeList)(object)connectionTreeViewModel.TreeView).TreeNodes;
                ovConnections.ExpandAll();
            }
        }

        /// <summary>
        /// A clicked row takes priority and yields just that node; otherwise every tree controller
        /// selected object is cast to TreeListNode. With no selection the result is an empty array.
        /// </summary>
        [Export("selectedNodes")]
        public TreeListNode[]? SelectedNodes
        {
            get
            {
                if (!HasSelection)
                {
                    return new TreeListNode[0];
                }
                if (ovConnections.ClickedRow > -1)
                {
                    NSTreeNode parent = (NSTreeNode)(object)ovConnections.ItemAtRow(ovConnections.ClickedRow);
                    return new TreeListNode[1] { (TreeListNode)(object)parent.RepresentedObject };
                }
                return Enumerable.ToArray(Enumerable.Cast<TreeListNode>((IEnumerable)tcConnections.SelectedObjects));
            }
        }

        /// <summary>
        /// Plain storage for an exported key; nothing in this class reads or writes it.
        /// </summary>
        [Export("selectionIndexPaths")]
        public NSArray? SelectionIndexPaths { get; set; }

        /// <summary>
        /// A clicked row counts as a selection even when the tree controller has nothing selected.
        /// </summary>
        private bool HasSelection
        {
            get
            {
                if (ovConnections.ClickedRow <= -1)
                {
                    return tcConnections.SelectedObjects.Any();
                }
                return true;
            }
        }
        public CredentialSelectionViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CredentialSelectionViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named by a string table entry from the main bundle.
        /// </summary>
        public CredentialSelectionViewController()
            : base(StringTable.Get(25306), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Each outlet is disposed and then cleared, so the null checks make a repeated call
        /// harmless.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ovConnections != null)
            {
                ovConnections.Dispose();
                ovConnections = null!;
            }
            if (tcConnections != null)
            {
                tcConnections.Dispose();
                tcConnections = null!;
            }
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null!;
            }
            if (txtSearchCredentials != null)
            {
                txtSearchCredentials.Dispose();
                txtSearchCredentials = null!;
            }
        }

        /// <summary>
        /// The runtime asks which key paths affect a given key. Starting from the base set keeps
        /// inherited dependencies. For selectedNode and one other key, another key path is added,
        /// so observers of those keys are told when it changes.
        /// </summary>
        [Export("keyPathsForValuesAffectingValueForKey:")]
        public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
        {
            NSMutableSet nSMutableSet = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));
            if (key == SelectedNodeKeyName || key == StringTable.Get(15127))
            {
                NSObject[] array = new NSObject[1] { (NSString)StringTable.Get(14684) };
                nSMutableSet.AddObjects(array);
            }
            return nSMutableSet;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonCredentialsLarge;
            hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmSelectCredential_WizardTitle;
            // The search delegate holds ovConnections, which is connected by the time AwakeFromNib
            // runs.
            txtSearchCredentials.Delegate = (INSSearchFieldDelegate)(object)new SearchFieldDelegate(ovConnections);
            ovConnections.Delegate = (INSOutlineViewDelegate)(object)new OutlineViewDelegate(Kernel.ImageService.SmallImageList);
            ((NSTableView)ovConnections).DoubleClick += OnConnectionsDoubleClick;
            // A zero delay still defers the call to a later pass of the run loop, after nib
            // loading finishes.
            PerformSelector(new Selector(StringTable.Get(25277)), null, 0.0);
            expandAllButton.BezelStyle = NSBezelStyle.Rounded;
            expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            expandAllButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butExpandAll;
            ((NSControl)expandAllButton).Activated += OnExpandAllActivated;
            collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
            collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            collapseAllButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butCollapseAll;
            ((NSControl)collapseAllButton).Activated += OnCollapseAllActivated;
            currentFolderButton.BezelStyle = NSBezelStyle.Rounded;
            currentFolderButton.SetButtonType(NSButtonType.MomentaryPushIn);
            currentFolderButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butCurrentFolder;
            ((NSControl)currentFolderButton).Activated += OnCurrentFolderActivated;
        }

        /// <summary>
        /// Turns off option filtering, shows names with their parent, loads the full unfiltered
        /// Credentials list and expands every row.
        /// </summary>
        [Export("initializeTree")]
        public void InitializeTree()
        {
            connectionTreeViewModel.UseOptionFilter = false;
            connectionTreeViewModel.ShowNameWithParent = true;
            connectionTreeViewModel.LoadConnectionList(Credentials);
            ovConnections.ExpandAll();
        }

        /// <summary>
        /// Acts on SelectedRow, not ClickedRow, and flips that item's expanded state.
        /// </summary>
        public void ToogleGroup()
        {
            NSObject nSObject = ovConnections.ItemAtRow(ovConnections.SelectedRow);
            if (ovConnections.IsItemExpanded(nSObject))
            {
                ovConnections.CollapseItem(nSObject);
            }
            else
            {
                ovConnections.ExpandItem(nSObject);
            }
        }

        private void OnCollapseAllActivated(object sender, EventArgs e)
        {
            ovConnections.CollapseAll();
        }

        private void OnExpandAllActivated(object sender, EventArgs e)
        {
            ovConnections.ExpandAll();
        }

        /// <summary>
        /// Group connections are always dropped. Other entries are kept when NameExpanded contains
        /// the filter, ignoring case, so "Prod" matches "db-prod-01" and an empty filter keeps
        /// every non-group entry.
        /// </summary>
        private Connection[] FilterCredentials(string filterText, Connection[] credentials)
        {
            filterText = StringUtils.NullToEmpty(filterText);
            List<Connection> list = new List<Connection>();
            foreach (Connection connection in credentials)
            {
                if (connection.ConnectionType != ConnectionType.Group && connection.NameExpanded.ToLowerInvariant().Contains(filterText.ToLowerInvariant()))
                {
                    list.Add(connection);
                }
            }
#pragma warning disable CS8603
            return list.ToArray();
#pragma warning restore CS8603
        }

        /// <summary>
        /// Does nothing when no node is selected; groups toggle open or closed, and any other node
        /// confirms the dialog.
        /// </summary>
        private void OnConnectionsDoubleClick(object sender, EventArgs e)
        {
            if (SelectedNode == null)
            {
                return;
            }
            if (IsGroupSelected)
            {
                ToogleGroup();
            }
            else
            {
                ((NSControl)base.DialogHost.OKButton).PerformClick(this);
            }
        }

        /// <summary>
        /// Walks the CurrentGroup path, split on backslashes, from row 0's children down. For
        /// "Servers\Web", it expands row 0, finds the child "Servers", moves to it and expands it,
        /// then finds "Web", expands it and selects it. A segment with no match is consumed, and
        /// the next segment is searched among the same children.
        /// </summary>
        private void OnCurrentFolderActivated(object sender, EventArgs e)
        {
            // An empty outline has no row 0 to start the walk from.
            if (ovConnections.RowCount < 1)
            {
                return;
            }
            string currentGroup = ((IConnectionSource)ConnectionManager.CurrentSource).CurrentGroup;
            // With no current group, the first row is selected instead.
            if (string.IsNullOrEmpty(currentGroup))
            {
                ((NSTableView)ovConnections).SelectRow(0, byExtendingSelection: false);
                return;
            }
            Queue<string> queue = new Queue<string>(currentGroup.Split('\\'));
            NSTreeNode nSTreeNode = (NSTreeNode)(object)(ovConnections.ItemAtRow(0) as NSTreeNode);
            while (Enumerable.Any(queue))
            {
                if (nSTreeNode == null)
                {
                    break;
                }
                ovConnections.ExpandItem(nSTreeNode, expandChildren: false);
                // The walk stops at a node that is not backed by a TreeListNode.
                if (nSTreeNode.RepresentedObject is TreeListNode == false)
                {
                    break;
                }
                string text = queue.Dequeue();
                foreach (NSTreeNode children2 in nSTreeNode.Children)
                {
                    if (!(children2 is not NSTreeNode) && children2.RepresentedObject is TreeListNode && ((TreeListNode)children2.RepresentedObject).Name.ToString() == text)
                    {
                        // An intermediate segment descends into the match, while the last segment
                        // expands the match and selects its row.
                        if (Enumerable.Any(queue))
                        {
                            nSTreeNode = children2;
                            break;
                        }
                        ovConnections.ExpandItem(children2);
                        ((NSTableView)ovConnections).SelectRow(ovConnections.RowForItem(children2), byExtendingSelection: false);
                        break;
                    }
                }
            }
        }
    }
}
