/*
 * Lists SELROVIA connection details in two views kept in step: a TreeView backed by
 * storeDetailsView and a FlowBox of tiles. The IConnectionSource members read their selection only
 * from the tree rows. Loading clears and refills both views, each tile holding the TreeIter of its
 * row. Selection changes in either view are mirrored into the other and reported to
 * EmbeddedViewManager. Activating a row or tile opens the first selected connection, or switches
 * repository for an external one.
 */
using System;
using System.Linq;
using Gtk;
using Client.Helpers;
using Client.Menus;
using Client.Models;
using Client.Services;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Extensions;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Type = System.Type;

namespace Client.Views.Navigation
{
	public class NavigationSELROVIAConnectionView : BaseView, IConnectionSource
	{
		/// <summary>
		/// This is the index of the SELROVIAConnectionDetail in each row. AppendValues stores pixbuf,
		/// name, group, repository, date, detail, true, so the detail is value 5 counting from 0.
		/// </summary>
		private const int DETAILSVIEW_VALUE_COLUMN = 5;

		public NavigationSELROVIAConnectionView() : this(BuilderHelper.CreateBuilder())
		{
		}
		
		private NavigationSELROVIAConnectionView(Gtk.Builder builder) : base((builder.GetRawOwnedObject(nameof(NavigationSELROVIAConnectionView))))
		{
			builder.Autoconnect(this);
			WidgetUtils.Translate(this);
			WidgetUtils.Translate(popmenuSettings);

			butClearSELROVIA.Sensitive = !RegistrationManager.IsLimitedMode(Engine);
		}

		public ConnectionSourceContext ConnectionSourceContext { get; }
		public Connection CurrentConnection => CurrentConnectionEx.Connection;
		public (ConnectionEngine Engine, Connection Connection) CurrentConnectionEx => CurrentConnectionsEx.FirstOrDefault();
		public Connection[] CurrentConnections => CurrentConnectionsEx.Select(t => t.CurrentConnection).ToArray();
		/// <summary>
		/// A new collection is built from the selected tree rows on every access.
		/// CurrentConnectionEx, CurrentConnections and everything derived from them therefore
		/// re-read the live selection each time.
		/// </summary>
		public ConnectionCollection CurrentConnectionsEx
		{
			get
			{
				ConnectionCollection connections = new ConnectionCollection();
				foreach (var detail in tvDetailsView.GetSelectedValues<SELROVIAConnectionDetail>(DETAILSVIEW_VALUE_COLUMN))
				{
					connections.Add(detail.Engine, detail.Connection);
				}

				return connections;
			}
		}

		public Connection[] CurrentConnectionsWithGroups => CurrentConnections;
		public Connection CurrentConnectionWithGroup => CurrentConnection;
		/// <summary>
		/// Null when no row is selected; otherwise the first selected connection.
		/// </summary>
		public Connection CurrentFocusedConnection => !CurrentConnectionsWithGroups.IsNullOrEmpty() ? CurrentConnection : null;
		public string CurrentGroup => CurrentConnection?.GroupMain;
		public Connection CurrentGroupConnection => Engine.GetVirtualGroupConnection(CurrentGroup);
		public override ConnectionEngine Engine => EngineCurrencyManager.CurrentUIEngine;
		public bool IsConnectionRootSelected => false;
		public bool IsGroupSelected => false;
		public ConnectionRootType RootType { get; }

		[UI] private readonly Gtk.Button butClearSELROVIA = null;
		[UI] private readonly Gtk.FlowBox flowTileView = null;
		[UI] private readonly Gtk.PopoverMenu popmenuSettings = null;
		[UI] private readonly Stack stackView = null;
		[UI] private readonly ListStore storeDetailsView = null;
		[UI] private readonly TreeView tvDetailsView = null;

		public void BeginRefreshView(bool checkOnline)
		{
		}

		public void BeginRename()
		{

		}

		private bool loading;

		public void EndRefreshView(bool checkOnline)
		{
		}

		public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
		{

		}

		public void NotifyCurrentConnectionListChanged()
		{

		}

		public void RefreshView(bool checkOnline)
		{
			LoadSELROVIAConnections();
		}

		public void RefreshViewChangeRepository(bool checkOnline)
		{
			LoadSELROVIAConnections();
		}

		/// <summary>
		/// UnselectAll runs first, so the call replaces the selection. Returning true stops
		/// Foreach, so only the first row whose connection ID matches is selected.
		/// </summary>
		public void SelectConnection(Connection connection, bool expand)
		{
			tvDetailsView.Selection.UnselectAll();
			
			tvDetailsView.Model.Foreach((model, _, iter) =>
			{
				var detail = model.GetValue(iter, DETAILSVIEW_VALUE_COLUMN) as SELROVIAConnectionDetail;
				if (detail == null || connection.ID != detail.Connection.ID) return false;
				tvDetailsView.Selection.SelectIter(iter);
				return true;
			});
		}

		public void SelectConnection(Connection connection)
		{
			SelectConnection(connection, false);
		}

		public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

		/// <summary>
		/// Unlike SelectConnection, the callback always returns false, so every row is visited and
		/// all matching rows are selected. Null entries in the array are skipped.
		/// </summary>
		public void SelectConnections(Connection[] connections, bool includeGroups = false)
		{
			tvDetailsView.Selection.UnselectAll();
			
			tvDetailsView.Model.Foreach((model, _, iter) =>
			{
				var value = model.GetValue(iter, DETAILSVIEW_VALUE_COLUMN); 
				if (value is SELROVIAConnectionDetail detail && connections.Any(c => c != null && c.ID == detail.Connection.ID))
				{
					tvDetailsView.Selection.SelectIter(iter);
				}

				return false;
			});
		}

		/// <summary>
		/// Only rows whose connection is of type Group and whose Group equals groupName qualify.
		/// The first such row is selected and the walk stops.
		/// </summary>
		public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
		{
			tvDetailsView.Selection.UnselectAll();
			
			tvDetailsView.Model.Foreach((model, _, iter) =>
			{
				if (model.GetValue(iter, DETAILSVIEW_VALUE_COLUMN) is not SELROVIAConnectionDetail detail || detail.Connection.ConnectionType != ConnectionType.Group || detail.Connection.Group != groupName) return false;
				tvDetailsView.Selection.SelectIter(iter);
				return true;
			});
		}

		/// <summary>
		/// When the engine is neither ready nor offline, an empty array is loaded, which still
		/// clears both views.
		/// </summary>
		public void LoadSELROVIAConnections()
		{
			if (Engine.IsReadyOrOffline)
			{
				LoadConnectionList(SELROVIAConnectionManager.SELROVIADetails);
			}
			else
			{
				LoadConnectionList(Array.Empty<SELROVIAConnectionDetail>()); 
			}
		}

		/// <summary>
		/// The loading flag makes both selection handlers return early while the views are cleared
		/// and refilled. It is reset in finally, so an exception (logged without the usual error
		/// handling) cannot leave the handlers disabled. Credential connections are skipped in both
		/// views.
		/// </summary>
		private void LoadConnectionList(SELROVIAConnectionDetail[] details)
		{
			loading = true;
			
			try
			{
				tvDetailsView.Selection.UnselectAll();
				storeDetailsView.Clear();
				flowTileView.ClearWidgets();

				foreach (var detail in details)
				{
					if (detail.Connection.ConnectionType == ConnectionType.Credential) continue;
					var iter = tvDetailsView.Model.AppendValues(detail.Image.ToPixbuf(), detail.Name, detail.GroupName, detail.RepositoryName, detail.DateSince, detail, true);
					// Each tile keeps the iter of its own row; the two selection handlers use it
					// to map a tile to its row.
					flowTileView.Add(new SELROVIAConnectionItem(detail, iter));
				}
			}
			catch (Exception e)
			{
				LogManager.LogSilentErrorWithoutErrorHandling(e);
			}
			finally
			{
				loading = false;
			}

			// This runs after loading is cleared, so selecting the first tile is not suppressed by
			// the selection handlers.
			if (flowTileView.Children.Length > 0)
			{
				flowTileView.SelectChild(flowTileView.Children[0] as FlowBoxChild);
			}
		}

		/// <summary>
		/// Only the first selected connection is acted on. An external-repository connection
		/// switches the repository instead of opening. The opened result gets focus only when it is
		/// non-null and CancelOpenConnection is false.
		/// </summary>
		private void Execute()
		{
			var (engine, connection) = CurrentConnectionEx;
			if (connection == null) return;

			if (connection.IsExternalRepository)
			{
				ActionManager.SwitchConnectionRepository(engine, connection, true);
				return;
			}

			var result = ActionManager.OpenConnection(engine, connection, new OpenConnectionParameter(OpenConnectionMode.Windowed));

			if (result is { CancelOpenConnection: false })
			{
				result.Focus();
			}
		}

		private void OnChildActivated(object sender, ChildActivatedArgs args)
		{
			Execute();
		}

		private void OnClearMostRecentlyUsedSessions(object sender, EventArgs args)
		{
			// The limited-mode check is repeated here even though the constructor disables the
			// button, so the clear is refused on any route into this handler.
			if (RegistrationManager.IsLimitedMode(Engine)) return;
			ActionManager.ClearSELROVIA();
		}

		private void OnRowActivated(object sender, RowActivatedArgs args)
		{
			Execute();
		}

		/// <summary>
		/// OnTreeSelectionChanged is detached while tile selection is copied to the rows, so the
		/// programmatic SelectIter calls do not re-enter and copy back. It is reattached before
		/// notifying EmbeddedViewManager.
		/// </summary>
		private void OnFlowBoxSelectionChanged(object sender, EventArgs args)
		{
			if (loading) return;

			tvDetailsView.Selection.Changed -= OnTreeSelectionChanged;

			foreach (var item in flowTileView.Children.Cast<SELROVIAConnectionItem>())
			{
				if (item.IsSelected)
				{
					tvDetailsView.Selection.SelectIter(item.Iter);
				}
				else
				{
					tvDetailsView.Selection.UnselectIter(item.Iter);
				}
			}

			tvDetailsView.Selection.Changed += OnTreeSelectionChanged;
			EmbeddedViewManager.ConnectionDidChange(Engine, this);
		}

		/// <summary>
		/// The mirror of OnFlowBoxSelectionChanged: the tile handler is detached while row
		/// selection is copied to the tiles, then reattached before the notification.
		/// </summary>
		private void OnTreeSelectionChanged(object sender, EventArgs args)
		{
			if (loading) return;
			
			flowTileView.SelectedChildrenChanged -= OnFlowBoxSelectionChanged;

			foreach (var item in flowTileView.Children.Cast<SELROVIAConnectionItem>())
			{
				if (tvDetailsView.Selection.IterIsSelected(item.Iter))
				{
					flowTileView.SelectChild(item);
				}
				else
				{
					flowTileView.UnselectChild(item);
				}
			}
			
			flowTileView.SelectedChildrenChanged += OnFlowBoxSelectionChanged;
			EmbeddedViewManager.ConnectionDidChange(Engine, this);
		}

		private void OnSettings(object sender, EventArgs args)
		{
			popmenuSettings.Popup();
		}
	}
}
