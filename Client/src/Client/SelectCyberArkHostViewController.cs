/*
 * Dialog page for choosing a host. The host comes either from a combo box of remote machines,
 * where it can be typed or picked, or from a connection in a filtered tree, and the combo box wins
 * when it has a value. Search-field edits set Filter, which restarts a 250 ms one-shot timer; when
 * the timer fires, the tree is reloaded with the filter applied. Tree selection changes (observed
 * by key-value) and combo box events all recompute IsValidSelection. That property is bound to the
 * dialog's OK button. Double-click, or Enter when the option allows it, closes the dialog only
 * while the selection is valid.
 */
using System.Collections;
using System.Linq;
using AppKit;
using CoreFoundation;
using CoreGraphics;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client;

[Register("SelectCyberArkHostViewController")]
public class SelectCyberArkHostViewController : BaseViewController, INSSearchFieldDelegate, INSTextFieldDelegate
{
	private readonly bool accessRestrictedToRemoteMachines;
	private readonly string[] remoteMachines;
	/// <summary>
	/// Debounce timer; Initialize turns AutoReset off so it fires once after each pause in typing.
	/// </summary>
	private readonly System.Timers.Timer searchTimer = new(250.0);
	private NSButton[] additionalButtons;
	private bool allowsMultipleSelection;
	private ConnectionTreeViewModel connectionModel;
	private Connection[] connections;
	private string filter;
	private bool isValidSelection;


	public SelectCyberArkHostViewController(NativeHandle handle) : base(handle)
	{
	}

	[Export("initWithCoder:")]
	public SelectCyberArkHostViewController(NSCoder coder) : base(coder)
	{
	}

	/// <summary>
	/// remoteMachines fills the combo box in AwakeFromNib; the restriction flag is exported for
	/// bindings and also shrinks PreferredContentSize.
	/// </summary>
	public SelectCyberArkHostViewController(ConnectionEngine engine, string[] remoteMachines, bool accessRestrictedToRemoteMachines) : base(engine, "SelectCyberArkHostView", NSBundle.MainBundle)
	{
		this.remoteMachines = remoteMachines;
		this.accessRestrictedToRemoteMachines = accessRestrictedToRemoteMachines;
	}

	public override IEnumerable<NSControl> AdditionalDialogControls => additionalButtons;

	/// <summary>
	/// Before the outline view outlet exists, the value is kept in the field and applied in
	/// AwakeFromNib; after that it is written to both.
	/// </summary>
	public bool AllowsMultipleSelection
	{
		get {
			if (ovEntries != null)
			{
				return ovEntries.AllowsMultipleSelection;
			}

			return allowsMultipleSelection;
		}
		set {
			if (ovEntries != null)
			{
				ovEntries.AllowsMultipleSelection = value;
			}

			allowsMultipleSelection = value;
		}
	}

	// used by outlets
	[Export("arrangedObjects")]
	public TreeList ArrangedObjects => (TreeList)connectionModel.TreeView;

	public bool DisableLoadSubConnectionInTreeView
	{
		get => connectionModel.DisableLoadSubConnectionInTreeView;
		set => connectionModel.DisableLoadSubConnectionInTreeView = value;
	}

	// used by outlets
	[Export("filter")]
	public string Filter
	{
		get => filter;
		// Each assignment restarts the timer, so typing "abc" quickly gives one reload 250 ms
		// after the last key.
		set {
			WillChangeValue("filter");
			filter = value;
			DidChangeValue("filter");
			searchTimer.Stop();
			searchTimer.Start();
		}
	}

	[Export("accessRestrictedToRemoteMachines")]
	private bool AccessRestrictedToRemoteMachines => accessRestrictedToRemoteMachines;

	/// <summary>
	/// SelectedNodes[0] is read only after HasSelection confirms at least one node.
	/// </summary>
	public bool IsConnectionRootSelected => !ovEntries.Hidden && HasSelection && SelectedNodes[0] == connectionModel.SessionsRoot;

	/// <summary>
	/// A node tagged with a string counts as a group, unlike connection nodes, which carry a
	/// Connection tag.
	/// </summary>
	public bool IsGroupSelected => !ovEntries.Hidden && HasSelection && SelectedNodes[0].Tag is string;

	// used by outlets
	[Export("isValidSelection")]
	public bool IsValidSelection
	{
		get => isValidSelection;
		set {
			WillChangeValue("isValidSelection");
			isValidSelection = value;
			DidChangeValue("isValidSelection");
		}
	}

	public override CoreGraphics.CGSize PreferredContentSize => new(580, accessRestrictedToRemoteMachines ? 47 : 404);

	public Connection SelectedConnection
	{
		// Returns null whenever the combo box has text or a selected value, because the host then
		// comes from the combo box and not the tree. Otherwise it returns the first selected
		// node's tag, or null if that tag is not a Connection.
		get {
			if (!string.IsNullOrEmpty(hostComboBox.StringValue))
			{
				return null;
			}

			if (hostComboBox.SelectedValue != null)
			{
				return null;
			}

			var nodes = SelectedNodes;
			if (nodes == null || nodes.Length < 1)
			{
				return null;
			}

			return nodes[0]?.Tag as Connection;
		}
	}

	public string SelectedHost
	{
		// Precedence: typed combo text, then the combo's selected value, then the host of the
		// first selected tree node passed through FormatAddhoc with that node's connection.
		get {
			if (!string.IsNullOrEmpty(hostComboBox.StringValue))
			{
				return hostComboBox.StringValue;
			}

			if (hostComboBox.SelectedValue != null)
			{
				return hostComboBox.SelectedValue.ToString();
			}

			// SelectedNodes returns an empty array rather than null, so with no tree selection
			// the empty array is caught here before SelectedNodes[0] is read.
			if (SelectedNodes == null || SelectedNodes.Length < 1)
			{
				return null;
			}

			var host = ConnectionTypeManager.GetHost(Engine, SelectedNodes[0]?.Tag as Connection, false);
			return VariableManager.FormatAddhoc(host, false, SelectedNodes[0]?.Tag as Connection);
		}
	}

	// used by outlets
	[Export("selectedNodes")]
	public TreeListNode[] SelectedNodes => HasSelection ? tcEntries.SelectedObjects.Cast<TreeListNode>().ToArray() : [];

	// used by outlets
	[Export("selectionIndexPaths")]
	public NSArray SelectionIndexPaths { get; set; }

	public new SelectCyberArkHostView View => (SelectCyberArkHostView)base.View;

	// ReSharper disable once UnusedMember.Local
	private bool HasSelection => tcEntries.SelectedObjects.Any();

	/// <summary>
	/// The expand and collapse buttons built here reach the dialog through
	/// AdditionalDialogControls.
	/// </summary>
	public override void AwakeFromNib()
	{
		base.AwakeFromNib();

		searchField.Delegate = this;
		ovEntries.Delegate = new OutlineViewDelegate(ImageService.SmallImageList);
		var expandAllButton = new NSButton { Title = UIResources.lblExpandAll, BezelStyle = NSBezelStyle.Rounded, Bordered = true, Font = NSFont.SystemFontOfSize(13) };
		expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
		var collapseAllButton = new NSButton { Title = UIResources.lblCollapseAll, BezelStyle = NSBezelStyle.Rounded, Bordered = true, Font = NSFont.SystemFontOfSize(13) };
		collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
		expandAllButton.Activated += ExpandAllClick;
		collapseAllButton.Activated += CollapseAllClick;
		additionalButtons = [expandAllButton, collapseAllButton];
		ovEntries.DoubleClick += ovEntries_DoubleClick;
		ovEntries.AllowsMultipleSelection = allowsMultipleSelection;
		ovEntries.ExpandAll();

		// The Initial option runs SelectionChanged at once, so validity matches the starting state
		// before the OK button is bound.
		ObservingHandler.StartObserving(this, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, SelectionChanged);
		// Changed covers typing and SelectionChanged covers picking from the list; both recompute
		// validity.
		hostComboBox.Changed += SelectionChanged;
		hostComboBox.SelectionChanged += SelectionChanged;
		DialogHost.OKButton.Bind("enabled".ToNSString(), this, "isValidSelection", ObjectHelper.NSDictionaryEmpty);

		// The list is cleared first; a null remoteMachines leaves it empty.
		hostComboBox.RemoveAll();
		if (remoteMachines != null)
		{
			hostComboBox.Add(remoteMachines.Select(x => new NSString(x)).ToArray());
		}
	}

	public void LoadConnectionList(Connection[] connections)
	{
		// Kept so SearchTimer_Elapsed can reload the same list with a new filter.
		this.connections = connections;
		connectionModel.LoadConnectionList(connections);
	}

	public override bool Release()
	{
		// If the base refuses to release, the delegate is left in place and false is passed on.
		if (!base.Release())
		{
			return false;
		}

		searchField.Delegate = null;
		return true;
	}

	protected override void Initialize()
	{
		base.Initialize();

		connectionModel = new(ConnectionTreeMode.Normal);
		connectionModel.UseOptionFilter = false;

		searchTimer.AutoReset = false;
		searchTimer.Elapsed += SearchTimer_Elapsed;
	}

	/// <summary>
	/// Does nothing while the selection is invalid, so double-clicking a group or the root does not
	/// close the dialog.
	/// </summary>
	private void Close()
	{
		if (!IsValidSelection)
		{
			return;
		}

		DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
	}

	private void CollapseAllClick(object sender, EventArgs e)
	{
		ovEntries.CollapseAll();
	}

	// used by outlets
	[Export("control:textView:doCommandBySelector:")]
	private bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
	{
		// Handles keys from the search field, which has this controller as its delegate. Enter
		// closes only when FilterTreeListOnlyOnEnterKeySearchOption is on; otherwise it falls
		// through to false for default handling.
		switch (commandSelector.Name)
		{
			case "insertNewline:":
				if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
				{
					Close();
					return true;
				}

				break;

			case "moveDown:":
			{
				// Wraps around: with 5 rows and row 4 selected, Down goes to row 0. With no
				// selection, SelectedRow is -1, so Down selects row 0.
				var row = ovEntries.SelectedRow + 1;
				if (row >= ovEntries.RowCount)
				{
					row = 0;
				}

				ovEntries.SelectRow(row, false);
				ovEntries.ScrollRowToVisible(row);
				return true;
			}

			case "moveUp:":
			{
				// With no selection, -1 - 1 = -2, which wraps to the last row; from row 0, Up also
				// goes to the last row.
				var row = ovEntries.SelectedRow - 1;
				if (row < 0)
				{
					row = ovEntries.RowCount - 1;
				}

				ovEntries.SelectRow(row, false);
				ovEntries.ScrollRowToVisible(row);
				return true;
			}
		}

		return false;
	}

	private void ExpandAllClick(object sender, EventArgs e)
	{
		ovEntries.ExpandAll();
	}

	private void ovEntries_DoubleClick(object sender, EventArgs e)
	{
		Close();
	}

	/// <summary>
	/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the reload is passed to
	/// ThreadManager.Invoke. ExpandAll afterwards shows every match.
	/// </summary>
	private void SearchTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		ThreadManager.Invoke(() => {
			connectionModel.CustomFilterString = Filter;
			connectionModel.LoadConnectionList(connections);
			ovEntries.ExpandAll();
		});
	}

	/// <summary>
	/// Adapter so combo box events share the key-value observing handler.
	/// </summary>
	private void SelectionChanged(object sender, EventArgs e)
	{
		SelectionChanged(string.Empty, null, null);
	}

	private void SelectionChanged(string keyPath, NSObject observable, NSDictionary change)
	{
		// Valid when the tree selection is neither the root nor a group, or when the combo box has
		// text or a selected value. With a group selected and an empty combo box, the OK button
		// stays disabled.
		IsValidSelection = (HasSelection && !IsConnectionRootSelected && !IsGroupSelected) || !string.IsNullOrEmpty(hostComboBox.StringValue) || hostComboBox.SelectedValue != null;
	}

	// used by outlets
	#region Designer

	[Outlet] private NSComboBox hostComboBox { get; set; }

	[Outlet] private NSOutlineView ovEntries { get; set; }

	[Outlet] private NSSearchField searchField { get; set; }

	[Outlet] private NSTreeController tcEntries { get; set; }

	/// <summary>
	/// Disposes each connected outlet and clears it, so a second call does nothing.
	/// </summary>
	private void ReleaseDesignerOutlets()
	{
		if (hostComboBox != null)
		{
			hostComboBox.Dispose();
			hostComboBox = null;
		}

		if (ovEntries != null)
		{
			ovEntries.Dispose();
			ovEntries = null;
		}

		if (searchField != null)
		{
			searchField.Dispose();
			searchField = null;
		}

		if (tcEntries != null)
		{
			tcEntries.Dispose();
			tcEntries = null;
		}
	}

	#endregion

	#region Nested Classes

	/// <summary>
	/// Root-level nodes (index path length 1) use HeaderCell and bind only the name. Deeper nodes
	/// use DataCell and also bind imageIndex through a transformer that maps the index to an image
	/// from the given list.
	/// </summary>
	private class OutlineViewDelegate : NSOutlineViewDelegate
	{
		private readonly ImageListIndexToImageTransformer imageTransformer;

		public OutlineViewDelegate(Core.Graphics.ImageList images)
		{
			imageTransformer = new(images);
		}

		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			var treeNode = (NSTreeNode)item;
			var isRoot = treeNode.IndexPath.Length == 1;
			var itemView = (NSTableCellView)outlineView.MakeView(isRoot ? "HeaderCell" : "DataCell", this);

			itemView.TextField.Bind("value".ToNSString(), item, "representedObject.name", ObjectHelper.NSDictionaryEmpty);
			if (!isRoot)
			{
				itemView.ImageView.Bind("value".ToNSString(), item, "representedObject.imageIndex", NSDictionary.FromObjectAndKey(imageTransformer, AppkitConstants.NSValueTransformerBindingOption));
			}

			return itemView;
		}
	}
	#endregion
}
