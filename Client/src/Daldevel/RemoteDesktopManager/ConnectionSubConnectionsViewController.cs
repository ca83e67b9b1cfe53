/*
 * Shows the direct children of one connection as a flat outline list and lets the user add,
 * remove, edit or open them. ConnectionDidChange stores the parent connection and calls
 * ReloadData, which defers InitializeTree so that the TreeList is rebuilt with one node per child,
 * each tagged with its Connection. The selection and clicked-row state of the outline view and
 * tree controller feed SelectedNodes, CurrentConnections and CurrentConnection, which every action
 * handler reads. A key-value observer on the tree controller's selection updates CanEditEntry, and
 * the Remove and Edit buttons are bound to it. After every change, the handlers reload the list
 * from the parent connection's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.Updater;
using Daldevel.UserGuide;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Connectivity;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Factories;
using Daldevel.RemoteDesktopManager.Properties;
using NativeImports;
using NativeImports.Mac;

// ReSharper disable InconsistentNaming

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionSubConnectionsViewController")]
	public class ConnectionSubConnectionsViewController : ConnectionModelViewController
	{
		#region Enums

		/// <summary>
		/// Chooses what a double-click does and whether the toolbar is hidden.
		/// </summary>
		public enum SubConnectionView
		{
			Footer,
			Edit,
		}

		#endregion

		#region Fields

		private const string SelectedNodeKey = "selectedNode";

		private static readonly IImageService ImageService = Kernel.ImageService;

		/// <summary>
		/// Only the mode constructor sets this; instances created from a handle or a coder keep the
		/// default value, which is Footer.
		/// </summary>
		private readonly ConnectionSubConnectionsViewController.SubConnectionView _mode;
		private readonly TreeList _arrangedObjects = new TreeList();

		private bool _canEditEntry;

		private Connection _connection;

		private NSArray _selectionIndexPaths;
		#endregion

		#region Constructors

		public ConnectionSubConnectionsViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionSubConnectionsViewController(NSCoder coder) : base(coder)
		{
		}

		public ConnectionSubConnectionsViewController(ConnectionSubConnectionsViewController.SubConnectionView mode) : base("ConnectionSubConnectionsView")
		{
			_mode = mode;
		}

		#endregion

		#region Outlets

		[Outlet]
		private Client.Controls.ActionBar actionBar { get; set; }

		[Outlet]
		private NSOutlineView ovConnections { get; set; }

		[Outlet]
		private NSTreeController tcConnections { get; set; }

		private void ReleaseDesignerOutlets()
		{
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

			if (actionBar != null)
			{
				actionBar.Dispose();
				actionBar = null;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Flat list behind the tree controller; InitializeTree clears and refills it in place
		/// rather than replacing the instance.
		/// </summary>
		[Export("arrangedObjects")]
		public TreeList ArrangedObjects
		{
			get { return _arrangedObjects; }
		}

		[Export("canEditEntry")]
		public bool CanEditEntry
		{
			get
			{
				return this._canEditEntry;
			}
			set
			{
				// The will/did change notifications are what make the Remove and Edit buttons,
				// bound to canEditEntry, re-evaluate their enabled state.
				WillChangeValue("canEditEntry");
				this._canEditEntry = value;
				DidChangeValue("canEditEntry");
			}
		}

		public Connection CurrentConnection
		{
			get
			{
				// Returns the first entry of CurrentConnections, or null when that array is empty.
				Connection[] connections = this.CurrentConnections;
				if (connections.Length > 0)
				{
					return connections[0];
				}
				return null;
			}
		}

		public Connection[] CurrentConnections
		{
			get
			{
				if (!this.HasSelectedNodes)
				{
					return new Connection[0];
				}
				
				var currentConnections = new List<Connection>();

				// Duplicates are dropped (this version has no virtual-machine entry kind to leave
				// out). The result is empty when nothing is selected or clicked.
				foreach (var i in SelectedNodes)
				{
					Connection connection = i.Tag as Connection;
					if (connection != null && currentConnections.IndexOf(connection) < 0)
					{
						currentConnections.Add(connection);
					}
				}
				return currentConnections.ToArray();
			}
		}

		/// <summary>
		/// True only in Footer mode, so nib-created instances also report true.
		/// </summary>
		[Export("hideToolbar")]
		public bool HideToolbar
		{
			get { return this._mode == SubConnectionView.Footer; }
		}

		[Export(SelectedNodeKey)]
		public TreeListNode SelectedNode
		{
			get { return this.HasSelectedNodes ? this.SelectedNodes[0] : null; }
		}

		[Export("selectedNodes")]
		public TreeListNode[] SelectedNodes
		{
			get
			{
				// A clicked row wins over the selection: right-clicking an unselected row yields
				// just that one node, even when other rows are selected.
				if (this.HasSelectedNodes)
				{
					if (ovConnections.ClickedRow > -1)
					{
						NSTreeNode clickedNode = (NSTreeNode)ovConnections.ItemAtRow(ovConnections.ClickedRow);
						return new TreeListNode[] { (TreeListNode)clickedNode.RepresentedObject };
					}

					return tcConnections.SelectedObjects.Cast<TreeListNode>().ToArray();
				}

				return new TreeListNode[0];
			}
		}

		[Export("selectionIndexPaths")]
		public NSArray SelectionIndexPaths
		{
			get { return this._selectionIndexPaths; }
			set { this._selectionIndexPaths = value; }
		}

		public new ConnectionSubConnectionsView View
		{
			get { return (ConnectionSubConnectionsView)base.View; }
		}

		private bool HasSelectedNodes
		{
			// ClickedRow is -1 when no row was clicked, so this falls back to the tree
			// controller's selection.
			get { return ovConnections.ClickedRow > -1 || tcConnections.SelectedObjects.Any(); }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			
            // Lets the nib's own constraints lay out the subviews instead of constraints generated
            // from autoresizing masks.
            foreach (var v in View.Subviews)
            {
                v.TranslatesAutoresizingMaskIntoConstraints = false;
            }
			
            // Add is left unbound, so it stays enabled with nothing selected; Remove and Edit
            // below need a selection.
            var bAdd = actionBar.AddActionButton(AddConnection, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);

			var bRemove = actionBar.AddActionButton(RemoveConnection, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
            bRemove.Bind("enabled", this, "canEditEntry", null);

			var bEdit = actionBar.AddActionButton(EditConnection, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
            bEdit.Bind("enabled", this, "canEditEntry", null);

	        // Double-click routes to OpenConnection, whose effect depends on the mode.
	        ovConnections.Delegate = new tvConnectionsDelegate(Kernel.ImageService.SmallImageList);
			ovConnections.DoubleClick += OpenConnection;

			InitializeTree();

			// The Initial option runs Action_ObserveValue once right away, so CanEditEntry is
			// correct before the first selection change.
			ObservingHandler.StartObserving(this.tcConnections, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, Action_ObserveValue);

		}

		[Export("initializeTree")]
		public void InitializeTree()
		{
			ArrangedObjects.Clear();

			// A null parent or one with no children leaves the list empty.
			if (this._connection == null || !this._connection.Children.Any())
			{
				return;
			}

			foreach (var c in this._connection.Children)
			{
				var arrangedObject = this.ArrangedObjects.Add(GetColumns(c));
				// The same image index is used for the selected state, so a row's icon does not
				// change when it is selected.
				arrangedObject.ImageIndex = ImageService.GetImageIndex(c);
				arrangedObject.SelectImageIndex = arrangedObject.ImageIndex;
				// CurrentConnections reads the connection back from this Tag.
				arrangedObject.Tag = c;
			}
		}

		public override bool Release()
		{
			// If the base refuses the release, the double-click handler stays attached.
			if (!base.Release())
			{
				return false;
			}

			// Don't unhook if the object is dead already
			if (NSThread.IsMain)
			{
				if (this.ovConnections != null)
				{
					this.ovConnections.DoubleClick -= OpenConnection;
				}
			}

			return true;
		}

		/// <summary>
		/// The field is updated before ReloadData so the deferred rebuild reads the new parent.
		/// </summary>
		protected override void ConnectionDidChange()
		{
			if (ConnectionModel == null)
			{
				this._connection = null;
			}
			else
			{
				this._connection = ConnectionModel.Connection;
			}

			this.ReloadData();
			base.ConnectionDidChange();
		}

		protected void OpenConnection(Connection[] currentConnections, OpenConnectionMode openConnectionMode)
		{
			Kernel.ActionService.OpenConnections(currentConnections, openConnectionMode, Kernel.UIService.FrmMain);
		}

		#endregion

		#region Event handler

		private void AddConnection(object sender, EventArgs e)
		{
			// The dialog is set up to add child entries only, with no import; data entry templates
			// are offered only when not running as the main Remote Desktop Manager application.
			AddConnectionViewController vm = new AddConnectionViewController(new ConnectionItemListViewModel()
			{
				ImportOnly = false,
				IsChild = true,
				CanLoadDataEntryTemplates = !ApplicationManager.IsRemoteDesktopManager,
				AddOnly = true
			});

			// Show the connection selection dialog
			if (DialogHelper.RunSheetForController(vm) == DialogResult.Cancel)
			{
				return;
			}

			// The chosen list is processed AddBatch times; for example, AddBatch 2 with three
			// chosen items opens up to six editor sheets, one per item per pass.
			for (int batchIdx = 0; batchIdx < vm.AddBatch; batchIdx++)
			{
				foreach (Connection item in vm.GetList())
				{
					Connection parentConnection = this._connection;

					// A null item, an expired data source or a cancelled editor ends the whole
					// method at once, so ReloadData below is not reached.
					if (item == null)
					{
						return;
					}
					
					if (ConnectionManager.DataSource.IsExpired)
					{
						var result = Kernel.UIService.ShowExpiredSubscriptionMessage();
						return;
					}

					item.Parent = parentConnection;

					BaseConnectionViewController hostConnectionEditorPage = ViewControllerFactories.ConnectionView.CreateController(item);

					ConnectionHostViewController hostEditor = new ConnectionHostViewController(hostConnectionEditorPage, item, ConnectionOverrideMode.None, ConnectionEditMode.New, true);

					try
					{
						hostEditor.ShowSidebar = true;

                        if (DialogHelper.RunSheetForController(hostEditor) == DialogResult.Cancel)
						{
							return;
						}
						// The child is attached only after the editor sheet is confirmed.
						parentConnection.AddChild(item);

					}
					finally
					{
                        // Both controllers are released whether the sheet was confirmed, cancelled
                        // or threw.
                        hostEditor.Release();
						hostConnectionEditorPage.Release();
					}

				}
			}
			this.ReloadData();
		}

		private void RemoveConnection(object sender, EventArgs e)
		{
			if (CurrentConnection == null)
			{
				return;
			}
			if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, CurrentConnection.Name)) != DialogResult.Yes)
			{
				return;
			}
			// Removes the entry from its own Parent, not directly from the stored parent field.
			CurrentConnection.Parent.RemoveChild(CurrentConnection);
			
			this.ReloadData();
			
			return;
		}

		private void EditConnection(object sender, EventArgs e)
		{
			// Passes CurrentConnection, which may be null; the overload then does nothing.
			EditConnection(this.CurrentConnection);
		}

		void Action_ObserveValue(string keyPath, Foundation.NSObject ofObject, NSDictionary change)
		{
			// Enables Remove and Edit whenever the tree controller reports at least one selected
			// node.
			this.CanEditEntry = !this.tcConnections.SelectedNodes.IsNullOrEmpty();
		}

		private void EditConnection(Connection connection)
		{
			if (connection == null)
			{
				return;	
			}

			// The editor works on a clone so a cancelled edit leaves the stored child untouched.
			Connection source = connection.Clone(true, true);
			
			if (Kernel.ActionService.ShowConnectionEditor(source, false, true, ConnectionEditMode.New) != DialogResult.OK)
			{
				return;
			}

			//Something changed in the connection, serialize both objects
			String one = SerializationManager.SaveObjectToString(connection);
			String two = SerializationManager.SaveObjectToString(source);

			// Equal serialized strings mean nothing changed, and the original child is kept;
			// otherwise the clone replaces it under the stored parent.
			if (one != two)
			{
				this._connection.RemoveChild(connection);
				this._connection.AddChild(source);
			}

			this.ReloadData();
		}

		private void OpenConnection(object sender, EventArgs e)
		{
			if (SelectedNode == null)
			{
				return;
			}

			// Footer mode opens every current connection; Edit mode opens the editor for the first
			// one.
			if (this._mode == SubConnectionView.Footer)
			{
				this.OpenConnection(this.CurrentConnections, OpenConnectionMode.Normal);
			}
			else
			{
				this.EditConnection(this.CurrentConnection);
			}
		}

		private void ReloadData()
		{
			// workaround for sequential events on certain collections
			this.PerformSelector(new Selector("initializeTree"), null, 0);
		}

		#endregion

		#region Helpers

		private object[] GetColumns(Connection connection)
		{
			// Values are positional: formatted name, host, host user name, description, status
			// behavior.
			return new object[]
			       {
				       connection.NameFormatted,
				       connection.Host,
				       Kernel.ConnectionTypeService.GetHostUserName(connection),
					   connection.Description,
				       ConnectionStatusManager.GetConnectionStatusBehavior(connection)
			       };
		}

		/// <summary>
		/// Supplies the cell view for every row and column of the outline view, with the row's icon
		/// produced through the image-list transformer.
		/// </summary>
		class tvConnectionsDelegate : NSOutlineViewDelegate
		{
			private readonly ImageListIndexToImageTransformer _imageListIndexToImageTransformer;

			public tvConnectionsDelegate(Core.Graphics.ImageList imageList)
			{
				this._imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Every row uses the nameCell prototype whatever the column.
				var cell = (NSTableCellView)outlineView.MakeView("nameCell", this);

				// The text comes from the item's view_Values at position 0, and the image from
				// position 4 passed through the image-list transformer.
				cell.TextField.Bind("Value".ToNSString(), item, "view_Values[0]", ObjectHelper.NSDictionaryEmpty);
				cell.ImageView.Bind("Value".ToNSString(),
				                    item,
				                    "view_Values[4]",
				                    NSDictionary.FromObjectAndKey(_imageListIndexToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));

				return cell;
			}
		}
		#endregion
	}
}
