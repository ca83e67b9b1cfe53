/*
 * Lists SELROVIA connection details in a table whose columns are bound through an array
 * controller, and keeps a dictionary from each row's primary-key string back to its Connection.
 * LoadConnectionList builds a DataTable from the filtered details, refills that dictionary and
 * replaces ListModel. The selection properties then resolve the clicked or selected row to a
 * Connection through the dictionary, so both must come from the same load. Double-clicking a row
 * opens its connection, or first switches to the connection's repository when it belongs to
 * another one.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	public partial class NavigationSELROVIAViewController : BaseViewController, IConnectionSourceMac
	{
		public NavigationSELROVIAViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public NavigationSELROVIAViewController (NSCoder coder) : base (coder)
		{
		}

		public NavigationSELROVIAViewController () : base (UINames.NavigationSELROVIAViewController, NSBundle.MainBundle)
		{
		}

		public event EventHandler OnAfterLoadConnections;
		/// <summary>
		/// Null both when nothing is selected and when the selected row is a group, because
		/// CurrentConnections leaves groups out.
		/// </summary>
		public Connection CurrentConnection { get { var cons = CurrentConnections; if (cons.Length == 0) { return null; } return cons[0]; } }
		/// <summary>
		/// Only the first selected row is used; its PK value must be a key in
		/// _hashMapConnectionOfPk, which holds only while the dictionary and ListModel come from
		/// the same LoadConnectionList call.
		/// </summary>
		public ConnectionModel CurrentConnectionModel { get { var rows = SelectedRows; if (ListModel == null || rows == null || rows.Length == 0) { return null; } return new ConnectionModel(_hashMapConnectionOfPk[((Dictionary<string, object>)rows[0])[ConstantsDB.PK].ToString()]); } }
		public Connection CurrentConnectionWithGroup { get { if (CurrentConnectionsWithGroups.Length == 0) { return null; } return CurrentConnectionsWithGroups[0]; } }
		/// <summary>
		/// Yields at most one connection, taken from the first selected row, and an empty array
		/// when that row is a group.
		/// </summary>
		public Connection[] CurrentConnections { get { if (!HasConnectionsSelected) { return new Connection[] { }; }List<Connection> cons = new List<Connection>(); var rows = SelectedRows; if (ListModel == null || rows == null || rows.Length == 0) { return cons.ToArray(); } var con = _hashMapConnectionOfPk[((Dictionary<string, object>)rows[0])[ConstantsDB.PK].ToString()]; if (con.ConnectionType == ConnectionType.Group) { return cons.ToArray(); } cons.Add(con); return cons.ToArray(); } }
		/// <summary>
		/// Same lookup as CurrentConnections, but a selected group is kept in the result.
		/// </summary>
		public Connection[] CurrentConnectionsWithGroups { get { if (!HasConnectionsSelected) { return new Connection[] { }; }List<Connection> cons = new List<Connection>(); var rows = SelectedRows; if (ListModel == null || rows == null || rows.Length == 0) { return cons.ToArray(); } var con = _hashMapConnectionOfPk[((Dictionary<string, object>)rows[0])[ConstantsDB.PK].ToString()]; cons.Add(con); return cons.ToArray(); } }
		/// <summary>
		/// When group details are shown, a selected group counts as the focused connection;
		/// otherwise this falls back to CurrentConnection, which is null for a group.
		/// </summary>
		public Connection CurrentFocusedConnection { get { if (ArrayUtils.IsNullOrEmpty(CurrentConnectionsWithGroups)) { return null; }if (Kernel.UIService.IsShowGroupDetails) { return CurrentConnectionsWithGroups[0]; } return CurrentConnection; } }
		public string CurrentGroup { get { if (IsGroupSelected) { return CurrentConnectionModel.Group; } return null; } }
		public Connection CurrentGroupConnection { get { if (IsGroupSelected) { return CurrentConnectionModel.Connection; } return null; } }
		public ITreeListNode[] CurrentSelectedNodes { get { return null; } }
		public bool IsConnectionRootSelected { get { return false; } }
		/// <summary>
		/// True only when the table is visible, something is selected and the selected connection
		/// has the Group type.
		/// </summary>
		public bool IsGroupSelected { get { if (!tvList.Hidden) { if (HasConnectionsSelected) { return CurrentConnectionModel.Connection.ConnectionType == ConnectionType.Group; } } return false; } }
		/// <summary>
		/// The setter wraps the assignment in WillChangeValue and DidChangeValue so observers of
		/// the listModel key are told of the new table.
		/// </summary>
		[Export ("listModel")]
		public DataTableModel ListModel
		{ get { return _listModel; } set { WillChangeValue ("listModel"); _listModel = value; DidChangeValue ("listModel"); } }


		/// <summary>
		/// True while LoadSELROVIAConnections is rebuilding the list.
		/// </summary>
		public bool Loading { get; private set; }
		public ConnectionRootType RootType { get { return 0; } }
		public TreeListNode SelectedNode { get { return null; } }
		public string SelectedNodeKey
		{
			get
			{
				return "connectionsRoot";
			}
		}

		/// <summary>
		/// Prefers the right-clicked row when the controller holds fewer than two selected objects,
		/// otherwise the controller's SelectionIndex. For example, clicked row 3 with one selected
		/// object gives row 3; with two selected objects it gives the row at SelectionIndex.
		/// </summary>
		public DataRow[] SelectedRows { get { if (HasConnectionsSelected) { if (tvList != null) { if (acList != null) { if (tvList.ClickedRow > -1 && acList.SelectedObjects.Length < 2) { var row = ListModel.RowsReadOnly.ToArray()[(long)tvList.ClickedRow]; if (row != null) { return new DataRow[] { row }; } } return new DataRow[] { ListModel.RowsReadOnly.ToArray()[acList.SelectionIndex] }; } } } return new DataRow[] { }; } }
		public new NavigationSELROVIAView View { get { return (NavigationSELROVIAView)base.View; } }

		/// <summary>
		/// A clicked row counts as a selection even when the array controller has none selected, as
		/// when a context menu opens on an unselected row.
		/// </summary>
		private bool HasConnectionsSelected { get { if (tvList.ClickedRow > -1) { return true; } return acList.SelectedObjects.Any(); } }

		private DataTableModel _listModel;

		/// <summary>
		/// Keys are Connection.ID.ToString(), the same text stored in the PK column, so a row's PK
		/// finds its Connection.
		/// </summary>
		private Dictionary<string, Connection> _hashMapConnectionOfPk = new Dictionary<string, Connection>();

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Each binding ties a table column to a DataTable column through DataPropertyName; the
			// image column is 16 wide and the rest 100.
			ColumnBinding[] columnBindings = new ColumnBinding[] {
				new ImageColumnBinding () { Name = "image" , HeaderText = string.Empty, DataPropertyName = ConstantsDB.Name_Image, Width = 16},
				new ColumnBinding () { Name = "Name" , HeaderText = UIResources.gbName, DataPropertyName = ConstantsDB.Name_Name, Width = 100},
				new ColumnBinding () { Name = "LastLogon" , HeaderText = UIResources.gbLastLogon, DataPropertyName = "LastLogon", Width = 100},
				new ColumnBinding () { Name = "Vault" , HeaderText = UIResources.gbVault, DataPropertyName = "Vault", Width = 100}
		  };

			// Detached again in Release.
			tvList.DoubleClick += TvList_DoubleClick;

			columnBindings.ForEach (columnBinding =>
			{
				ModelBinder.BindColumn (tvList, acList, columnBinding);
			});
		}

		public void BeginRefreshView (bool checkOnline)
		{
			throw new NotImplementedException ();
		}

		public void BeginRename ()
		{

		}

		public void EndRefreshView (bool checkOnline)
		{
			throw new NotImplementedException ();
		}

		public void ExpandGroup (string groupName, ConnectionRootType connectionRootType)
		{
		}

		public void Initialize (IMainFormMac frmMain)
		{
			tvList.Menu = frmMain.ConnectionContextMenu;
		}

		/// <summary>
		/// Columns are added in the order PK, image, name, last logon, vault; the positional
		/// Rows.Add below must follow that order.
		/// </summary>
		public void LoadConnectionList (SELROVIAConnectionDetail[] connections)
		{
			DataTable recordSet = new DataTable ();
			recordSet.Columns.Add (new DataColumn (ConstantsDB.PK));
			recordSet.Columns.Add (new DataColumn (ConstantsDB.Name_Image, typeof (NSImage)));
			recordSet.Columns.Add (new DataColumn (ConstantsDB.Name_Name));
			recordSet.Columns.Add (new DataColumn (ConstantsDB.Name_LastLogon));
			recordSet.Columns.Add (new DataColumn (ConstantsDB.Name_Vault));

			// Cleared first so no connection from an earlier load can be resolved from the new
			// rows.
			_hashMapConnectionOfPk.Clear ();

			foreach (SELROVIAConnectionDetail connectionDetail in connections) {
				// Details rejected by the filter are left out of both the dictionary and the
				// table, keeping them in step.
				if (FilterManager.Include (connectionDetail.Connection, false)) {
					// Dictionary.Add throws if the same connection ID appears twice in the SELROVIA
					// details.
					_hashMapConnectionOfPk.Add (connectionDetail.Connection.ID.ToString (), connectionDetail.Connection);
					recordSet.Rows.Add (connectionDetail.Connection.ID, connectionDetail.Connection.SmallImage.ToNSImage (), connectionDetail.Connection.Name, connectionDetail.DateSince, connectionDetail.Connection.RepositoryName);
				}
			}

			// Going through the property setter raises the change notification for the bound
			// table.
			this.ListModel = new DataTableModel (recordSet);
		}

		public void LoadSELROVIAConnections ()
		{
			Loading = true;
			// Re-attaches the main form's context menu to the table on every load.
			Initialize (GlobalManager.MainForm);
			LoadConnectionList (SELROVIAConnectionManager.SELROVIADetails);
			Loading = false;
		}

		public void NotifyCurrentConnectionListChanged ()
		{
		}

		/// <summary>
		/// The checkOnline flag is not consulted; the list is simply reloaded.
		/// </summary>
		public void RefreshView (bool checkOnline)
		{
			LoadSELROVIAConnections ();
		}

		public void RefreshViewChangeRepository (bool checkOnline)
		{
			LoadSELROVIAConnections ();
		}

		public void SelectClickedRow ()
		{
			// ClickedRow is -1 when no row was clicked, in which case the selection is left alone.
			var clickedRow = tvList.ClickedRow;
			if (clickedRow != -1) {
				tvList.SelectRow (clickedRow, byExtendingSelection: false);
			}
		}

		/// <summary>
		/// Scans rows in order comparing the connection ID text with each PK, selects the first
		/// match and replaces the current selection; no match leaves the selection unchanged.
		/// </summary>
		public void SelectConnection (Connection connection, bool extendSelection)
		{
			if (ListModel == null) {
				return;
			}

			var rows = ListModel.RowsReadOnly.ToArray ();
			for (int i = 0; i < rows.Length; i++) {
				var rowPk = ((Dictionary<string, object>)rows[i])[ConstantsDB.PK].ToString ();

				if (!string.IsNullOrEmpty (rowPk)) {
					if (connection.ID.ToString () == rowPk) {
						tvList.SelectRow (i, byExtendingSelection: false);
						return;
					}
				}
			}
		}

		public void SelectConnection (Connection connection)
		{
			SelectConnection (connection, false);
		}

		public void SelectConnections (Connection[] connections)
		{
			SelectConnections (connections, false);
		}

		/// <summary>
		/// Calls SelectConnection for each connection in order, passing false for the first and
		/// true for the rest.
		/// </summary>
		public void SelectConnections (Connection[] connections, bool includeGroups = false)
		{
			bool appendSelect = false;
			foreach (var connection in connections) {
				SelectConnection (connection, appendSelect);
				appendSelect = true;
			}
		}

		/// <summary>
		/// Looks for a group-type row whose Group equals groupName and selects the first such row,
		/// replacing the current selection.
		/// </summary>
		public void SelectGroup (string groupName, ConnectionRootType connectionRootType)
		{
			if (ListModel == null) {
				return;
			}

			var rows = ListModel.RowsReadOnly.ToArray ();
			for (int i = 0; i < rows.Length; i++) {
				var rowPk = ((Dictionary<string, object>)rows[i])[ConstantsDB.PK].ToString ();
				var con = _hashMapConnectionOfPk[rowPk];

				if (con.ConnectionType == ConnectionType.Group) {
					if (con.Group == groupName) {
						tvList.SelectRow (i, byExtendingSelection: false);
						return;
					}
				}
			}
		}

		/// <summary>
		/// The double-click handler is detached only when the base release succeeds; otherwise
		/// false is passed on unchanged.
		/// </summary>
		public override bool Release ()
		{
			if (!base.Release ()) {
				return false;
			}
			tvList.DoubleClick -= TvList_DoubleClick;
			return true;
		}

		/// <summary>
		/// Groups give a null CurrentConnection, so double-clicking a group does nothing.
		/// </summary>
		private void TvList_DoubleClick (object sender, EventArgs e)
		{
			if (CurrentConnection == null)
				return;

			// A connection from another repository triggers a repository switch instead of being
			// opened.
			if (CurrentConnection.RepositoryID != RepositoryManager.RepositoryID) {
				ActionManager.SwitchConnectionRepository (CurrentConnection);
				return;
			}

			ConnectionResult result = ConnectionManager.OpenConnection (CurrentConnection, OpenConnectionMode.Normal);
		}
	}
}
