/*
 * Shows the global vault connections in a ConnectionTreeView and lets a filter combo choose which
 * list from the global vault engine is loaded into it. The constructor wires the builder widgets,
 * the filter and the tree events. Double-click opens a session, right-clicks show session or
 * column menus, and selection or focus changes go to EmbeddedViewManager and then to HandleFocus.
 * HandleFocus either focuses the dashboard or queues a focus of the connection's embedded view,
 * depending on ConnectionManager and two options.
 */
using System;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Menus;
using Client.Services;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Extensions;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Type = System.Type;
using TreeIter = Gtk.TreeIter;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Views.Navigation
{
	public class NavigationGlobalConnectionTreeView : BaseView
	{
		public NavigationGlobalConnectionTreeView() : this(BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Autoconnect has to run first because it fills the [Builder.Object] fields, and
		/// cbGlobalVaultFilter is used a few lines below. The combo is filled before Changed is
		/// hooked, so no change event raised while filling it reaches OnFilterChanged and triggers
		/// a reload.
		/// </summary>
		private NavigationGlobalConnectionTreeView(Gtk.Builder builder) : base((builder.GetRawOwnedObject(nameof(NavigationGlobalConnectionTreeView))))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.GlobalConnectionTree = new ConnectionTreeView(ConnectionSourceContext.Global, OptionExtension.ConnectionGlobalTreeListViewInfo, builder.GetRawOwnedObject("tvConnectionTree"), true)
			{
				ViewMode = ConnectionViewMode.Global
			};

			cbGlobalVaultFilter.PopulateLocalized<GlobalVaultConnectionType>(value => value == OptionExtension.GlobalVaultFilter);
			cbGlobalVaultFilter.Changed += OnFilterChanged;
			
			GlobalConnectionTree.OnDoubleClick += OnDoubleClick;
			GlobalConnectionTree.OnTreeRightClick += OnTreeRightClick;
			GlobalConnectionTree.OnHeaderRightClick += OnHeaderRightClick;
			GlobalConnectionTree.OnSelectionChange += OnSelectionChange;
			GlobalConnectionTree.OnFocusIn += OnFocusIn;
			
			GlobalConnectionTree.EnableDragDrop();
		}

		public override ConnectionEngine Engine => EngineCurrencyManager.GlobalEngine;
		public bool CancelFocusDashboard { get; set; }
		public ConnectionTreeView GlobalConnectionTree { get; }

		private RepositoryEntity currentRepository;

		/// <summary>
		/// The tree gets the engine and the manager refreshes before the source list is read, so
		/// the list comes from the refreshed vault data. Any filter value other than Contacts,
		/// ScriptTools or VPNs falls through to the engine's full Connections list.
		/// </summary>
		public void LoadGlobalConnections()
		{
			GlobalConnectionTree.LoadEngine(Engine);
			GlobalConnectionManager.Refresh(Engine);
			
			var source = OptionExtension.GlobalVaultFilter switch
			{
				GlobalVaultConnectionType.Contacts => GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalContactsWithGroups,
				GlobalVaultConnectionType.ScriptTools => GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalMacroScriptToolsWithGroups,
				GlobalVaultConnectionType.VPNs => GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalVPNsWithGroups,

				_ => GlobalConnectionManager.GlobalVaultDataSource.Engine.Connections
			};
			
			GlobalConnectionTree.LoadConnectionList(Engine, source, ConnectionViewMode.Global, true);
		}

		private void OnDoubleClick(IConnectionSource source)
		{
			if (source.CurrentConnection == null) return;
			ActionStateManager.OpenSessionState.ExecuteCommand(Engine, source);			
		}

		private void OnFilterChanged(object sender, EventArgs args)
		{
			// The option is stored before reloading because LoadGlobalConnections reads
			// OptionExtension.GlobalVaultFilter, not the combo.
			OptionExtension.GlobalVaultFilter = cbGlobalVaultFilter.GetSelectedValue<GlobalVaultConnectionType>(-1);

			LoadGlobalConnections();
		}

		private void OnHeaderRightClick(TreeViewColumn column)
		{
			using var menu = new TreeViewColumnMenu(column, GlobalConnectionTree);
			menu.Popup();
		}

		private void OnTreeRightClick(IConnectionSource source)
		{
			UIManager.SessionMenuManager.GetSessionMenu(Engine, source).Popup();
		}

		private void OnSelectionChange(IConnectionSource source)
		{
			EmbeddedViewManager.ConnectionDidChange(Engine, source);

			HandleFocus(source.CurrentConnection);
		}

		private void OnFocusIn(IConnectionSource source)
		{
			HandleFocus(source.CurrentConnection);
		}
		
		/// <summary>
		/// Returns at once if the connection is already focused. If ConnectionManager refuses focus
		/// and AutoFocusDashboard is on, a non-null connection focuses the dashboard unless
		/// CancelFocusDashboard is set. The flag is then cleared either way, so setting it skips
		/// exactly one dashboard focus. A null connection leaves the flag as it is.
		/// </summary>
		private void HandleFocus(Connection connection)
		{
			if (EmbeddedViewManager.IsConnectionFocused(connection)) return;
			
			if (!ConnectionManager.CanFocusConnection(Engine, connection))
			{
				if (connection != null && OptionManager.Options.AutoFocusDashboard)
				{
					if (!this.CancelFocusDashboard)
					{
						EmbeddedViewManager.FocusDashboard();
					}
					this.CancelFocusDashboard = false;
				}
				return;
			}

			if (OptionManager.Options.AutoFocusTabOnItemSelect)
			{
				// The check runs when the queued action executes, so it compares against the
				// embedded view current at that time. If that view already shows a connection with
				// the same ID, only its content gets focus; otherwise FocusConnection is called,
				// including for a null connection.
				ThreadManager.Push(() =>
				{
					if (EmbeddedViewManager.CurrentConnection != null &&
					    connection != null &&
					    EmbeddedViewManager.CurrentConnection.ID == connection.ID)
					{
						EmbeddedViewManager.CurrentEmbeddedView.FocusContent();
					}
					else
					{
						ConnectionManager.FocusConnection(connection);
					}
				}, 100);
			}
		}
		
		[Builder.Object] private readonly ComboBox cbDataSourceList = null;
		[Builder.Object] private readonly ComboBox cbGlobalVaultFilter = null;
		[Builder.Object] private readonly Box boxFilterContainer = null;
	}
}
