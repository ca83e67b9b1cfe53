/*
 * Shows a connection tree in a dialog so the user can pick one or more entries. LoadConnectionList
 * feeds the tree model and keeps the array, because each filter pass reloads the model from that
 * full list. Typing in the search field sets Filter, which restarts a one-shot 250 ms timer, so
 * the reload runs only after a pause. A key-value observer on selectionIndexPaths recomputes
 * IsValidSelection, which is tied to the dialog's OK button, and Enter or a double-click accepts
 * the dialog only when that value is true. Arrow keys in the search field move the outline
 * selection and wrap at both ends.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using AppKit;
	using Foundation;
	using ObjCRuntime;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;
	using Client;

	public partial class SelectEntryViewController : BaseViewController, INSSearchFieldDelegate
	{
		readonly ConnectionTreeViewModel connectionTreeModel = new ConnectionTreeViewModel(default(ConnectionTreeMode), null);

		/// <summary>
		/// Debounce timer. AutoReset is turned off in Initialize, so each restart fires at most
		/// once.
		/// </summary>
		readonly System.Timers.Timer delayFilterTimer = new System.Timers.Timer(250d);

		/// <summary>
		/// Source list for every filter reload. It must be set through LoadConnectionList before
		/// the timer fires.
		/// </summary>
		Connection[] connectionsCopy;

		public SelectEntryViewController (IntPtr handle) : base (handle)
		{
			}

		[Export("initWithCoder:")]
		public SelectEntryViewController (NSCoder coder) : base (coder)
		{
		}



		public SelectEntryViewController () : base ("SelectEntryViewController", NSBundle.MainBundle)
		{
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => this.additionalDialogControls;

		bool allowsMultipleSelection;

		public bool AllowsMultipleSelection
		{
			// The outlet does not exist until the nib loads, so the value is also kept in a field
			// and applied in AwakeFromNib.
			get => this.ovEntries != null ? this.ovEntries.AllowsMultipleSelection : this.allowsMultipleSelection;
			set
			{
				if (this.ovEntries != null)
				{
					this.ovEntries.AllowsMultipleSelection = value;
				}

				this.allowsMultipleSelection = value;
			}
		}

		[Export("arrangedObjects")]
		public TreeList ArrangedObjects => (TreeList)this.connectionTreeModel.TreeView;

		public bool DisableLoadSubConnectionInTreeView { get => this.connectionTreeModel.DisableLoadSubConnectionInTreeView; set => this.connectionTreeModel.DisableLoadSubConnectionInTreeView = value; }

		NSButton[] additionalDialogControls;

		string textFilter;

		[Export("filter")]
		public string Filter
		{
			get => this.textFilter;
			set
			{
				this.WillChangeValue("filter");
				this.textFilter = value;
				this.DidChangeValue("filter");

				// Stop then Start restarts the countdown. For example, keys typed 100 ms apart
				// delay the reload until 250 ms after the last one.
				this.delayFilterTimer.Stop();
				this.delayFilterTimer.Start();
			}
		}


		/// <summary>
		/// Only the first selected node is checked, even when several are selected.
		/// </summary>
		public bool IsConnectionRootSelected => !this.ovEntries.Hidden && this.IsItemSelected && this.SelectedNodes[0] == this.connectionTreeModel.SessionsRoot;

		/// <summary>
		/// Group nodes are recognised by a string Tag.
		/// </summary>
		public bool IsGroupSelected => !this.ovEntries.Hidden && this.IsItemSelected && (this.SelectedNodes[0].Tag is string);

		bool isValidSelection;

        [Export("isValidSelection")]
		public bool IsValidSelection
		{
			get => this.isValidSelection;

			set
			{
				this.WillChangeValue("isValidSelection");
				this.isValidSelection = value;
				this.DidChangeValue("isValidSelection");
			}
		}

		public Connection SelectedConnection
		{
			get
			{
				var selectedNodes = this.SelectedNodes;

				if (selectedNodes == null || selectedNodes.Length < 1)
				{
					return null;
				}

				return selectedNodes[0]?.Tag as Connection;
			}
		}

		[Export("selectedNodes")]
		public TreeListNode[] SelectedNodes => this.IsItemSelected ? this.tcEntries.SelectedObjects.Cast<TreeListNode>().ToArray() : new TreeListNode[0];

		[Export("selectionIndexPaths")]
		public NSArray SelectionIndexPaths { get; set; }

		public new SelectEntryView View => (SelectEntryView)base.View;

		bool IsItemSelected => this.tcEntries.SelectedObjects.Any();

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.searchField.Delegate = this;

			this.ovEntries.Delegate = new SelectEntryOutlineDelegate(Kernel.ImageService.SmallImageList);

			NSButton iButExpandAll = new NSButton
			{
				Title = Properties.UIResources.butExpandAll,
				BezelStyle = NSBezelStyle.RoundRect,
				Bordered = true,
				Font = NSFont.SystemFontOfSize(13),
			};

			iButExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);

			NSButton iButCollapseAll = new NSButton()
			{
				Title = Properties.UIResources.butCollapseAll,
				BezelStyle = NSBezelStyle.RoundRect,
				Bordered = true,
				Font = NSFont.SystemFontOfSize(13),
			};

			iButCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);

			iButExpandAll.Activated += this.IButExpandAll_Activated;
			iButCollapseAll.Activated += this.IButCollapseAll_Activated;

			this.additionalDialogControls = new NSButton[] { iButExpandAll, iButCollapseAll };

			this.ovEntries.DoubleClick += this.OvEntries_DoubleClick;

			// Applies a value that may have been set before the outlet existed.
			this.ovEntries.AllowsMultipleSelection = this.allowsMultipleSelection;
			
			this.ovEntries.ExpandAll();
			
			// Initial makes OnSelectionChanged run at once, so the OK state is correct before any
			// click.
			ObservingHandler.StartObserving(this, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, this.OnSelectionChanged);

			// Ties the dialog host's OK button to isValidSelection, which is why that property
			// raises change notifications.
			this.DialogHost.OKButton.Bind("".ToNSString(), this, "isValidSelection", ObjectHelper.NSDictionaryEmpty);
		}


		

		private void OnSelectionChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// Valid means something is selected and the first node is neither the sessions root
			// nor a group. For example, selecting a group gives false, and selecting a connection
			// gives true.
			this.IsValidSelection = this.IsItemSelected && (this.IsConnectionRootSelected || this.IsGroupSelected) == false;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// The tree filters only on CustomFilterString set from the search text.
			this.connectionTreeModel.UseOptionFilter = false;

			this.delayFilterTimer.AutoReset = false;
			this.delayFilterTimer.Elapsed += this.DelayFilterTimer_Elapsed;
		}

		public void LoadConnectionList(Connection[] connections)
		{
			this.connectionsCopy = connections;

			this.connectionTreeModel.LoadConnectionList(connections);
		}

		public override bool Release()
		{
			// Returns false without cleanup when the base refuses the release.
			if (!base.Release())
			{
				return false;
			}

			this.searchField.Delegate = null;

			// Stops, unhooks and disposes the timer so no pending elapse touches the released
			// controller.
			this.delayFilterTimer.Stop();
			this.delayFilterTimer.Elapsed -= this.DelayFilterTimer_Elapsed;
			this.delayFilterTimer.Dispose();
			
			return true;
		}

		[Export("control:textView:doCommandBySelector:")]
		bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
		{
			if (commandSelector?.Name == "insertNewline:")
            {
				// With the Enter-only option, Enter accepts the current selection and the
				// keystroke is consumed. Otherwise Enter passes through.
				if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
				{
				    this.Filter_Changed();
					return true;
				}
			}

			if (commandSelector?.Name == "moveDown:")
			{
				// SelectedRow is -1 with no selection, so down then goes to row 0. With 5 rows and
				// row 4 selected, 5 wraps to 0. With 0 rows the key is consumed without selecting.
				var row = this.ovEntries.SelectedRow + 1;

				if (row >= this.ovEntries.RowCount)
				{
					row = 0;
                }

				if (row >= this.ovEntries.RowCount)
				{
					return true;
				}

				this.ovEntries.SelectRow(row, false);
				this.ovEntries.ScrollRowToVisible(row);

				return true;
            }

			if (commandSelector?.Name == "moveUp:")
			{
				// With row 0 selected, -1 wraps to the last row. An empty list gives -1 again, and
				// the key is only consumed.
				var row = this.ovEntries.SelectedRow - 1;

				if (row < 0)
				{
					row = this.ovEntries.RowCount - 1;
                }

				if (row < 0)
				{
					return true;
				}

				this.ovEntries.SelectRow(row, false);
				this.ovEntries.ScrollRowToVisible(row);

				return true;
            }

			return false;
		}

		void IButExpandAll_Activated(object sender, EventArgs e)
		{
			this.ovEntries.ExpandAll();
		}

		void IButCollapseAll_Activated(object sender, EventArgs e)
		{
			this.ovEntries.CollapseAll();
		}

		void Filter_Changed()
		{
			// Closes with OK only for a valid selection. Otherwise the dialog stays open.
			if (this.IsValidSelection)
			{
				this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
			}
		}

		void OvEntries_DoubleClick(object sender, EventArgs e)
		{
			this.Filter_Changed();
		}

		void DelayFilterTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed is raised on a thread pool thread, so the model reload and ExpandAll are
			// passed to ThreadManager.Invoke.
			ThreadManager.Invoke(() =>
			{
				this.connectionTreeModel.CustomFilterString = this.Filter;
				this.connectionTreeModel.LoadConnectionList(this.connectionsCopy);

				// Reloading rebuilds the tree, so nodes are expanded again.
				this.ovEntries.ExpandAll();
			}, false, false);
		}

		class SelectEntryOutlineDelegate : NSOutlineViewDelegate
		{
			readonly ImageListIndexToImageTransformer imageTransformer;

			public SelectEntryOutlineDelegate(Core.Graphics.ImageList imageList)
			{
				this.imageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// An index path of length 1 marks a top-level node. Only the other nodes get an
				// image bound through the transformer, which turns an image list index into an
				// image.
				bool isRoot = ((NSTreeNode)item).IndexPath.Length == 1;

				string identifier = isRoot ? "" : "";

				var cell = (NSTableCellView)outlineView.MakeView(identifier, this);

				cell.TextField.Bind("".ToNSString(), item, "", ObjectHelper.NSDictionaryEmpty);

				if (!isRoot)
				{
					cell.ImageView.Bind("".ToNSString(), item, "", NSDictionary.FromObjectAndKey(this.imageTransformer, AppkitConstants.NSValueTransformerBindingOption));
				}

				return cell;
			}
		}
	}
}
