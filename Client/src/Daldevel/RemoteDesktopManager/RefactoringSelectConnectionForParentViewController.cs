/*
 * Lets the user pick a connection from a read-only, searchable tree of sessions, along with two
 * checkboxes for inherited parent credentials and inherited VPN. AwakeFromNib loads the sessions
 * into a ConnectionTreeViewModel, builds expand and collapse buttons for the dialog, and registers
 * two key-value observers. One observer watches the tree controller's "selectedObjects", the other
 * watches this object's own "searchString". ObserveValue uses selection changes to enable OK when
 * CurrentConnection resolves to a connection, and uses search changes to reload a filtered tree.
 * The checkbox values are read from OptionManager on awake and written back in OnBeforeOKClick.
 * Release removes both observers, so it has to follow AwakeFromNib.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RefactoringSelectConnectionForParentViewController")]
    public class RefactoringSelectConnectionForParentViewController : BaseViewController
    {

        private HeaderView _headerView;
		private NSOutlineView _ovConnections;
		private NSTreeController _tcConnections;
		private NSTextField _txtSearchField;
		/// <summary>
		/// This is the full source list; every search reloads from it rather than from the
		/// previously filtered tree.
		/// </summary>
		private readonly Connection[] _sessions;
        private string _searchString;
        private bool _useParentCredentials;
        private bool _useInheritedVPN;
        private Guid[] _selectedConnectionGuids;

        private readonly ConnectionTreeViewModel _connectionTreeViewModel = new ConnectionTreeViewModel();

        /// <summary>
        /// AdditionalDialogControls returns these fields, and AwakeFromNib replaces both instances
        /// with configured buttons, so the property is only meaningful after the nib has awoken.
        /// </summary>
        private NSButton _expandAllButton = new NSButton();
        private NSButton _collapseAllButton = new NSButton();

		internal ConnectionTreeViewModel ConnectionsTreeViewModel => _connectionTreeViewModel;

		#region Constructors

		// Called when created from unmanaged code
		public RefactoringSelectConnectionForParentViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RefactoringSelectConnectionForParentViewController(NSCoder coder) : base(coder)
        {
        }

        #endregion

        public RefactoringSelectConnectionForParentViewController(Connection[] sessions = null) : base("RefactoringSelectConnectionForParentView", NSBundle.MainBundle)
        {
            // Without an explicit list, the dialog shows the sessions of the current UI engine as
            // they are at construction time.
            if (sessions == null)
                _sessions = EngineCurrencyManager.CurrentUIEngine.Sessions;
            else
                _sessions = sessions;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmRefactoringSelectConnectionForParent_WizardTitle;
            headerView.Image = ImageResources.RibbonSubConnectionLarge;

            ovConnections.Delegate = new Delegates(Kernel.ImageService.SmallImageList);

			// The model is made read-only and the option filter is disabled before loading, so
			// these settings apply to the initial list.
			ConnectionsTreeViewModel.UseOptionFilter = false;
			ConnectionsTreeViewModel.ReadOnly = true;
			_connectionTreeViewModel.LoadConnectionList(_sessions);
			// A zero-delay PerformSelector queues InitializeTree (ExpandAll) on a later run-loop
			// pass rather than running it inside AwakeFromNib.
			PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0.0);

			// create our buttons
			_expandAllButton = new NSButton();
            // _expandAllButton carries the collapse-all title and collapses the tree, while
            // _collapseAllButton carries the expand-all title and expands it.
            _expandAllButton.Title = UIResources.butCollapseAll;
            _expandAllButton.BezelStyle = NSBezelStyle.RecessedHelpButton;
            _expandAllButton.Bordered = true;
            _expandAllButton.Font = NSFont.SystemFontOfSize(13);
            _expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _expandAllButton.Activated += (sender, e) => CollapseAll();

            _collapseAllButton = new NSButton();
            _collapseAllButton.Title = UIResources.butExpandAll;
            _collapseAllButton.BezelStyle = NSBezelStyle.RecessedHelpButton;
            _collapseAllButton.Bordered = true;
            _collapseAllButton.Font = NSFont.SystemFontOfSize(13);
            _collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _collapseAllButton.Activated += (sender, e) => ExpandAll();

            // Each selection change in the tree controller reaches ObserveValue, which refreshes
            // the OK button state; Release removes this observer.
            this.tcConnections.AddObserver(this, new NSString("selectedObjects"), NSKeyValueObservingOptions.New, IntPtr.Zero);
			// Continuous updates push every keystroke into searchString instead of waiting for
			// Enter, and the null placeholder shows the filter cue banner while the field is
			// empty.
			NSDictionary options = NSDictionary.FromObjectsAndKeys(
					new NSObject[] { NSNumber.FromBoolean(true), UIResources.txtFilterCueBanner.ToNSString() },
					new NSObject[] { AppkitConstants.NSContinuouslyUpdatesValueBindingOption, AppkitConstants.NSNullPlaceholderBindingOption });
			txtSearchField.Bind("value", this, "searchString", options);
			// The controller observes its own searchString, so the Will/DidChangeValue calls in
			// its setter, triggered by the binding, lead to UpdateConnectionTree.
			AddObserver(this, "searchString", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // These go through the KVO-compliant setters so that any controls bound to these keys
            // show the stored option values; the casts require the options to hold booleans.
            UseParentCredentials = (bool)OptionManager.OptionExtension.RefactoringParentInheritedParentCredentials;
            UseInheritedVPN = (bool)OptionManager.OptionExtension.RefactoringParentUseInheritedVPN;

            // DialogHost can be null here, so the initial OK state is only set when the controller
            // is hosted.
            if (DialogHost != null)
                DialogHost.OKButton.Enabled = this.CurrentConnection != null;
		}

		#region OutLets
		[Outlet]
		private HeaderView headerView
		{
			get { return this._headerView; }
			set { this._headerView = value; }
		}

		[Outlet]
		private NSOutlineView ovConnections
		{
			get { return this._ovConnections; }
			set { this._ovConnections = value; }
		}

		[Outlet]
		NSTreeController tcConnections
		{
			get { return this._tcConnections; }
			set { this._tcConnections = value; }
		}

		[Outlet]
		private NSTextField txtSearchField
		{
			get { return this._txtSearchField; }
			set { this._txtSearchField = value; }
		}

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (ovConnections != null)
			{
				ovConnections.Dispose();
				ovConnections = null;
			}

			if (tcConnections != null)
			{
				tcConnections.Dispose();
				tcConnections = null;
			}

			if (txtSearchField != null)
			{
				txtSearchField.Dispose();
				txtSearchField = null;
			}
		}
		#endregion


		public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSControl[] { _collapseAllButton, _expandAllButton };
            }
		}

		#region Properties

		[Export("arrangedObjects")]
		public TreeList ArrangedObjects
		{
			get { return ConnectionsTreeViewModel.TreeView as TreeList; }
		}

		/// <summary>
		/// Returns the first resolved connection, or null when nothing is selected or when the
		/// selection resolves to no connections.
		/// </summary>
		public Connection CurrentConnection
		{
			get
			{
				var connections = CurrentConnections;

				if (connections.Length == 0)
					return null;

				return connections[0];
			}
		}

		/// <summary>
		/// Resolves the selected nodes into connections. A node whose Tag is not a Connection is
		/// handed to AddGroupConnections, which collects its connections into the same list. A
		/// directly tagged connection is added only if it is not already in the list and is not of
		/// type Group.
		/// </summary>
		public Connection[] CurrentConnections
		{
			get
			{
				if (!HasSelection)
				    return new Connection[0];

				var connections = new List<Connection>();
				var nodes = SelectedNodes;

                if(_connectionTreeViewModel == null || nodes == null || nodes.Length == 0)
                    return connections.ToArray();

				foreach (var node in nodes)
				{
					if (!(((ITagNode)node).Tag is Connection connection))
						_connectionTreeViewModel.AddGroupConnections(node, connections, false);
					else if (connections.IndexOf(connection) < 0)
					{
						if (connection.ConnectionType != ConnectionType.Group)
							connections.Add(connection);
					}
				}

				return connections.ToArray();
			}
		}

		/// <summary>
		/// A right-clicked row (ClickedRow &gt; -1) counts as a selection even when the tree
		/// controller has nothing selected.
		/// </summary>
		private bool HasSelection
		{
			get
			{
				if (this.ovConnections.ClickedRow > -1)
					return true;

				return tcConnections.SelectedObjects.Length > 0;
			}
		}

		public Guid[] SelectedConnectionGuids
		{
			get { return _selectedConnectionGuids; }
			set { _selectedConnectionGuids = value; }
		}

		/// <summary>
		/// The clicked row takes precedence only when fewer than two objects are selected. With one
		/// row selected and a right-click on another, only the clicked node is returned. With three
		/// rows selected, all three are returned wherever the click lands.
		/// </summary>
		public TreeListNode[] SelectedNodes
		{
			get
			{
				if (HasSelection)
				{
					if (ovConnections != null && tcConnections != null)
					{
						if (ovConnections.ClickedRow > -1 && (int)(tcConnections?.SelectedObjects.Length ?? 0) < 2)
						{
							var clickedNode = (NSTreeNode)ovConnections?.ItemAtRow(ovConnections.ClickedRow);

							if (clickedNode != null)
								return new[]
								{
									(TreeListNode)clickedNode.RepresentedObject
								};
						}

						return tcConnections?.SelectedObjects.Cast<TreeListNode>().ToArray();
					}
				}

				return new TreeListNode[0];
			}
		}

		/// <summary>
		/// This is a plain auto-property: assigning it from code sends no change notifications to
		/// bound observers.
		/// </summary>
		[Export("selectionIndexPaths")]
		public NSArray SelectionIndexPaths { get; set; }

		[Export("useInheritedVPN")]
		public bool UseInheritedVPN
		{
			get { return _useInheritedVPN; }
			// The Will/DidChangeValue pair around the assignment is what lets bound controls see
			// changes made from code, such as the option load in AwakeFromNib.
			set { WillChangeValue("useInheritedVPN"); _useInheritedVPN = value; DidChangeValue("useInheritedVPN"); }
		}

		[Export("useParentCredentials")]
		public bool UseParentCredentials
		{
			get { return _useParentCredentials; }
			set { WillChangeValue("useParentCredentials"); _useParentCredentials = value; DidChangeValue("useParentCredentials"); }
		}


		/// <summary>
		/// The property is private in C# but exported for KVC, so the search field's binding and
		/// the self-observer can still reach it.
		/// </summary>
		[Export("searchString")]
		private string SearchString
		{
			get { return _searchString; }
			set { this.WillChangeValue("searchString"); _searchString = value; this.DidChangeValue("searchString"); }
		}

		public new RefactoringSelectConnectionForParentView View => (RefactoringSelectConnectionForParentView)base.View;


		#endregion

		[Export("initializeTree")]
		public void InitializeTree()
		{
			ExpandAll();
		}

		public void CollapseAll()
		{
            ovConnections.CollapseAll();
		}

		public void ExpandAll()
		{
            ovConnections.ExpandAll();
		}

		/// <summary>
		/// Selection changes only toggle OK; search changes rebuild the tree and return early; any
		/// other key path is passed to the base class.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selectedObjects".ToNSString() && ofObject == tcConnections)
			{
                if (DialogHost != null)
                    DialogHost.OKButton.Enabled = this.CurrentConnection != null;
			}
			else if ((string)keyPath == "searchString")
			{
				UpdateConnectionTree();
				return;
			}
			else
			{
				base.ObserveValue(keyPath, ofObject, change, context);
			}
		}

        /// <summary>
        /// The checkbox states are persisted before the base decides whether OK proceeds, so they
        /// are saved even if the base returns false.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            OptionManager.OptionExtension.RefactoringParentInheritedParentCredentials = _useParentCredentials;
            OptionManager.OptionExtension.RefactoringParentUseInheritedVPN = _useInheritedVPN;
            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// The filter string is set before the reload so LoadConnectionList applies it to the full
        /// _sessions list. The outline is then reloaded and fully expanded so that matches inside
        /// groups are visible.
        /// </summary>
        private void UpdateConnectionTree()
		{
			ConnectionsTreeViewModel.CustomFilterString = _searchString;
			ConnectionsTreeViewModel.LoadConnectionList(_sessions);
			ovConnections.ReloadData();
			ExpandAll();
		}

		public override bool Release()
		{
			// If the base refuses the release, the observers are kept and false is passed on.
			if (!base.Release())
				return false;

			// Both removals mirror the registrations made in AwakeFromNib, with the same key paths
			// and a zero context.
			tcConnections.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
			RemoveObserver(this, "searchString", IntPtr.Zero);
			return true;
		}

		#region NSOutlineViewDelegate

		/// <summary>
		/// Top-level nodes get a text-only "HeaderCell"; deeper nodes get a "DataCell" with an
		/// image bound through the index-to-image transformer.
		/// </summary>
		private class Delegates : NSOutlineViewDelegate
		{
			private readonly ImageListIndexToImageTransformer _transformer;
			
            public Delegates(Core.Graphics.ImageList smallImageList)
			{
				_transformer = new ImageListIndexToImageTransformer(smallImageList);
			}			
			
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				bool isParent = ((NSTreeNode)item).IndexPath.Length == 1;

				NSTableCellView view = (NSTableCellView)outlineView.MakeView(isParent ? "HeaderCell" : "DataCell", this);

				view.TextField.Bind("Value", item, "name", ObjectHelper.NSDictionaryEmpty);

				if (!isParent)
					view.ImageView.Bind("Value", item, "image", NSDictionary.FromObjectAndKey(_transformer, AppkitConstants.NSValueTransformerBindingOption));

				return view;
			}
		}

		#endregion
	}
}
