/*
 * Shows connections from SELROVIAConnectionManager.SELROVIADetails as a flat table whose row set
 * is chosen by FilterManager. LoadConnectionList builds a DataTable, records each included
 * Connection in _connections under its ID text, and assigns ListModel, whose setter raises
 * key-value change notices for "listModel". The selection properties resolve the clicked or
 * selected table row back to a Connection through that row's "id" value and _connections.
 * Double-clicking a row opens its connection or switches repository. Several interface members
 * return fixed values because the list has no tree, root or group structure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreImage;
using Foundation;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NavigationSELROVIAViewController")]
	public class NavigationSELROVIAViewController : Client.BaseViewController, IConnectionSourceMac
	{
		#region Properties

		/// <summary>
		/// Keyed by the same ID text stored in each row's "id" column; every row in ListModel must
		/// have an entry here, or the dictionary indexer throws KeyNotFoundException.
		/// </summary>
		readonly Dictionary<string, Connection> _connections = new Dictionary<string, Connection>();

		public event EventHandler OnAfterLoadConnections;

		/// <summary>
		/// First of CurrentConnections; because that array drops group rows, a selected group
		/// yields null here.
		/// </summary>
		public Connection CurrentConnection
		{
			get
			{
				var results = CurrentConnections;

				if (results.Length == 0)
					return null;

				return results[0];
			}
		}

		/// <summary>
		/// Wraps only the first selected row's connection; null when there is no model or no
		/// selected row.
		/// </summary>
		public Client.Scaffolds.ConnectionModel CurrentConnectionModel
		{
			get
			{
				var rows = SelectedRows;
				if (ListModel == null || (rows == null || rows.Length == 0))
					return null;

				return new Client.Scaffolds.ConnectionModel(_connections[rows[0]["id"].ToString()]);
			}
		}

		public Connection CurrentConnectionWithGroup
		{
			get
			{
				if (CurrentConnectionsWithGroups.Length == 0)
					return null;

				return CurrentConnectionsWithGroups[0];
			}
		}

		/// <summary>
		/// Holds at most one element, taken from the first selected row; a group row gives an empty
		/// array rather than its connection.
		/// </summary>
		public Connection[] CurrentConnections
		{
			get
			{
				if (!SelectedObjects) return new Connection[] { };

				var result = new List<Connection>();
				var rows = SelectedRows;
				if (ListModel == null || (rows == null || rows.Length == 0))
					return result.ToArray();

				var conn = _connections[rows[0]["id"].ToString()];
				{
					if (conn.ConnectionType == ConnectionType.Group)
						return result.ToArray();
				}

				result.Add(conn);
				return result.ToArray();
			}
		}

		/// <summary>
		/// Same lookup as CurrentConnections but keeps group rows, so a selected group comes back
		/// as a one-element array.
		/// </summary>
		public Connection[] CurrentConnectionsWithGroups
		{
			get
			{
				if (!SelectedObjects) return new Connection[] { };

				var result = new List<Connection>();
				var rows = SelectedRows;
				if (ListModel == null || (rows == null || rows.Length == 0))
					return result.ToArray();

				var conn = _connections[rows[0]["id"].ToString()];
				result.Add(conn);

				return result.ToArray();
			}
		}

		/// <summary>
		/// When UIManager.IsShowGroupDetails is set a selected group counts as focused; otherwise
		/// CurrentConnection is used, which is null for groups.
		/// </summary>
		public Connection CurrentFocusedConnection
		{
			get
			{
				if (CurrentConnectionsWithGroups.IsNullOrEmpty())
					return null;

				if (UIManager.IsShowGroupDetails)
					return CurrentConnectionsWithGroups[0];
				else
					return CurrentConnection;
			}
		}

		public string CurrentGroup
		{
			get
			{
				if (!IsGroupSelected)
					return null;

				return this.CurrentConnectionModel.Group;
			}
		}

		public Connection CurrentGroupConnection
		{
			get
			{
				if (!IsGroupSelected)
					return null;

				return this.CurrentConnectionModel.Connection;
			}
		}

		public Client.ITreeListNode[] CurrentSelectedNodes
		{
			get { return null; }
		}

		public bool IsConnectionRootSelected
		{
			get { return false; }
		}

		/// <summary>
		/// True only while the table is visible and a row is clicked or selected, and that row's
		/// connection is a group.
		/// </summary>
		public bool IsGroupSelected
		{
			get
			{
				if (!tvList.Hidden)
				{
					if (SelectedObjects)
					{
						return CurrentConnectionModel.Connection.ConnectionType == ConnectionType.Group;
					}
				}

				return false;
			}
		}
		DataTableModel _listModel;
		/// <summary>
		/// Exported so bindings can observe "listModel"; the setter brackets the assignment with
		/// Will/DidChangeValue so observers reload when a new model is assigned.
		/// </summary>
		[Export("listModel")]
		public DataTableModel ListModel
		{
			get => _listModel;
			set
			{
				this.WillChangeValue("listModel");
				_listModel = value;
				this.DidChangeValue("listModel");
			}
		}

		bool _loading = false;
		public bool Loading
		{
			get => _loading;
			private set => this._loading = value;
		}

		public ConnectionRootType RootType
		{
			get { return ConnectionRootType.All; }
		}

		public Client.TreeListNode SelectedNode
		{
			get { return null; }
		}

		public string SelectedNodeKey
		{
			get { return "0"; }
		}

		/// <summary>
		/// Prefers the clicked row, for example a right-clicked one, when fewer than two objects
		/// are selected; with clicked row 3 and one selection, row 3 is returned. With two or more
		/// selected, acList.SelectionIndex is used. Both indexes go into ListModel.RowsReadOnly, so
		/// table order must match model order.
		/// </summary>
		public DataRow[] SelectedRows
		{
			get
			{
				if (SelectedObjects)
				{
					if (tvList != null && acList != null)
					{
						if (tvList.ClickedRow > -1)
						{
							if (acList.SelectedObjects.Length < 2)
							{
								var target = this.ListModel.RowsReadOnly.ToArray()[tvList.ClickedRow];
								if (target != null)
								{
									return new DataRow[] { target };
								}
							}
						}

						return new DataRow[] { this.ListModel.RowsReadOnly.ToArray()[acList.SelectionIndex] };
					}
				}

				return new DataRow[] { };
			}
		}

		/// <summary>
		/// A click on a row counts as a selection even when the array controller has nothing
		/// selected.
		/// </summary>
		bool SelectedObjects => tvList.ClickedRow > -1 ? true : acList.SelectedObjects.Any();

		public new NavigationSELROVIAView View => (NavigationSELROVIAView)base.View;

		#endregion

		#region Constructors

		public NavigationSELROVIAViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public NavigationSELROVIAViewController(NSCoder coder) : base(coder)
		{
		}

		public NavigationSELROVIAViewController() : base("NavigationSELROVIAView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Override Methods

		public override void AwakeFromNib()
		{
			// Each binding's DataPropertyName must equal a column name created in
			// LoadConnectionList, or that column shows no data.
			base.AwakeFromNib();

			// Setup columns
			ColumnBinding[] columnBindings =
			{
				new ImageColumnBinding { Name = "icon", HeaderText = string.Empty, DataPropertyName = "image", Width = 16 },
				new ColumnBinding { Name = "name", HeaderText = Properties.UIResources.gbName, DataPropertyName = "name", Width = 100 },
				new ColumnBinding { Name = "lastLogon", HeaderText = Properties.UIResources.gbLastLogon, DataPropertyName = "lastLogon", Width = 100 },
				new ColumnBinding { Name = "repositoryName", HeaderText = Properties.UIResources.gbVault, DataPropertyName = "repositoryName", Width = 100 },
			};

			// Unsubscribed in Release.
			this.tvList.DoubleClick += TvList_DoubleClick;

			columnBindings.ForEach((cb) => ModelBinder.BindColumn(this.tvList, this.acList, cb));
		}

		public override bool Release()
		{
			// The handler is detached only after the base release succeeds; on false it stays
			// attached.
			if (!base.Release())
				return false;

			this.tvList.DoubleClick -= TvList_DoubleClick;

			return true;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Group rows give a null CurrentConnection and are ignored. A connection whose
		/// RepositoryID differs from the current repository goes through SwitchConnectionRepository
		/// instead of being opened directly.
		/// </summary>
		void TvList_DoubleClick(object sender, EventArgs e)
		{
			if (CurrentConnection == null)
				return;

			if (CurrentConnection.RepositoryID != RepositoryManager.RepositoryID)
			{
				ActionManager.SwitchConnectionRepository(CurrentConnection);
			}
			else
			{
				ConnectionManager.OpenConnection(CurrentConnection, OpenConnectionMode.Default);
			}
		}

		#endregion

		#region Public Methods

		public void BeginRefreshView(bool checkOnline)
		{
		}

		public void BeginRename()
		{
		}

		public void EndRefreshView(bool checkOnline)
		{
		}

		public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
		{
		}

		/// <summary>
		/// Called again on each load, so the table always carries the main form's current
		/// connection context menu.
		/// </summary>
		public void Initialize(IMainFormMac frmMain)
		{
			this.tvList.Menu = frmMain.ConnectionContextMenu;
		}

		/// <summary>
		/// Row values are added in the same order as the columns are defined; lastLogon is filled
		/// from DateSince. Dictionary.Add throws ArgumentException if two included connections
		/// share an ID.
		/// </summary>
		public void LoadConnectionList(SELROVIAConnectionDetail[] connections)
		{
			var dt = new DataTable();
			dt.Columns.Add(new DataColumn("id"));
			dt.Columns.Add(new DataColumn("image", typeof(NSImage)));
			dt.Columns.Add(new DataColumn("name"));
			dt.Columns.Add(new DataColumn("lastLogon"));
			dt.Columns.Add(new DataColumn("repositoryName"));

			// Cleared before refilling so every lookup matches the table built below.
			_connections.Clear();
			foreach (var item in connections)
			{
				if (FilterManager.Include(item.Connection, false))
				{
					_connections.Add(item.Connection.ID.ToString(), item.Connection);

					dt.Rows.Add(item.Connection.ID, item.Connection.SmallImage, item.Connection.Name, item.DateSince, item.Connection.RepositoryName);
				}
			}

			// Assigned only after every row is added, so observers see the complete table at once.
			this.ListModel = new DataTableModel(dt);
		}

		public void LoadSELROVIAConnections()
		{
			Loading = true;

			Initialize(UIManager.FrmMain);
			LoadConnectionList(SELROVIAConnectionManager.SELROVIADetails);

			Loading = false;
		}

		public void NotifyCurrentConnectionListChanged()
		{
		}

		/// <summary>
		/// Every refresh rebuilds the whole list; checkOnline has no effect.
		/// </summary>
		public void RefreshView(bool checkOnline)
		{
			this.LoadSELROVIAConnections();
		}

		public void RefreshViewChangeRepository(bool checkOnline)
		{
			this.LoadSELROVIAConnections();
		}

		/// <summary>
		/// Turns a click into a real selection, replacing any current one.
		/// </summary>
		public void SelectClickedRow()
		{
			var clickedRow = tvList.ClickedRow;

			if (clickedRow != -1)
			{
				tvList.SelectRow(clickedRow, false);
			}
		}

		/// <summary>
		/// Linear scan that compares ID text and selects the first matching row; does nothing when
		/// there is no model or no match.
		/// </summary>
		public void SelectConnection(Connection connection, bool extendSelection)
		{
			if (this.ListModel == null)
				return;

			var rows = this.ListModel.RowsReadOnly.ToArray();

			for (int i = 0; i < rows.Length; i++)
			{
				Dictionary<string, object> row = rows[i];
				var id = row["id"].ToString();
				if (!string.IsNullOrEmpty(id))
				{
					if (connection.ID.ToString() == id)
					{
						tvList.SelectRow(i, false);
						return;
					}
				}
			}
		}

		public void SelectConnection(Connection connection)
		{
			SelectConnection(connection, false);
		}

		/// <summary>
		/// Calls SelectConnection in order, passing false for the first connection and true for the
		/// rest.
		/// </summary>
		public void SelectConnections(Connection[] connections, bool includeGroups = false)
		{
			bool extend = false;

			foreach (var connection in connections)
			{
				SelectConnection(connection, extend);
				extend = true;
			}
		}

		/// <summary>
		/// Selects the first group-type connection whose Group equals groupName; each row's id must
		/// be a key in _connections.
		/// </summary>
		public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
		{
			if (this.ListModel == null)
				return;

			var rows = this.ListModel.RowsReadOnly.ToArray();

			for (int i = 0; i < rows.Length; i++)
			{
				Dictionary<string, object> row = rows[i];
				var connectionId = row["id"].ToString();
				var connection = this._connections[connectionId];

				if (connection.ConnectionType == ConnectionType.Group)
				{
					if (connection.Group == groupName)
					{
						tvList.SelectRow(i, false);
						return;
					}
				}
			}
		}
		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		NSTableView tvList { get; set; }

		/// <summary>
		/// Disposes and clears each outlet that is set; the selection members read these outlets.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (acList != null)
			{
				acList.Dispose();
				acList = null;
			}

			if (tvList != null)
			{
				tvList.Dispose();
				tvList = null;
			}
		}

		#endregion
	}
}
