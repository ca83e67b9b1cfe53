/*
 * Modal dialog that lets the user pick one non-group session from the shared vault or, when
 * supported, the private vault, each shown in its own ConnectionTreeView on a notebook page. Both
 * session arrays are read once in the constructor, and each search entry re-filters its own array
 * and reloads its tree. Selection changes, double-clicks and page switches all lead to
 * SetControlState, which enables OK only for a real session on the current page. OnOk then copies
 * that session into SelectedSession before responding Ok.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using UIBuild = Gtk.Builder;

namespace Client.Windows.Select
{
	public class SelectSessionGlobalWindow : BaseModalDialog
	{
		/// <summary>
		/// CurrentPage holds the raw page number reported by the notebook, so these values are
		/// compared with it directly.
		/// </summary>
		private const int PAGE_SHAREDVAULT = 0;
		private const int PAGE_PRIVATEVAULT = 1;

		[UIBuild.Object] private readonly Button butOk = null;
		[UIBuild.Object] private readonly SearchEntry txtSearch = null;
		[UIBuild.Object] private readonly SearchEntry txtSearchPrivateVault = null;
		[UIBuild.Object] private readonly Box boxCredentials = null;
		[UIBuild.Object] private readonly Box boxPrivateVault = null;

		private readonly Connection[] sharedSessions;
		private readonly Connection[] privateSessions;

		private readonly ConnectionTreeView treeVault;
		private readonly ConnectionTreeView treePrivateVault;

		/// <summary>
		/// Starts at 0, so the shared vault page counts as current until the user switches pages.
		/// </summary>
		private uint CurrentPage { get; set; }
		public Connection SelectedSession { get; private set; }

		public SelectSessionGlobalWindow() : this(BuilderHelper.CreateBuilder()) { }

		private SelectSessionGlobalWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectSessionGlobalWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			treeVault = new ConnectionTreeView(ConnectionSourceContext.Vault, builder.GetRawOwnedObject("treeVault"));
			treePrivateVault = new ConnectionTreeView(ConnectionSourceContext.PrivateVault, builder.GetRawOwnedObject("treePrivateVault"));

			treeVault.UseOptionFilter = false;
			treePrivateVault.UseOptionFilter = false;
			treePrivateVault.ViewMode = ConnectionViewMode.Folders;
			treeVault.OnDoubleClick += OnDoubleClick;
			treeVault.OnSelectionChange += OnSelectionChange;
			treePrivateVault.OnDoubleClick += OnDoubleClick;
			treePrivateVault.OnSelectionChange += OnSelectionChange;

			// When private vaults are unsupported, the page box is hidden and privateSessions
			// stays null, so RefreshPrivateConnections returns without loading anything.
			if (!PrivateConnectionManager.IsSupported())
			{
				boxPrivateVault.Visible = false;
			}
			else
			{
				privateSessions = EngineCurrencyManager.PrivateVaultEngine.Sessions;
				RefreshPrivateConnections();
			}
			sharedSessions = EngineCurrencyManager.DataSourceEngine.Sessions;
			
			RefreshConnections();
		}

		private void OnDoubleClick(IConnectionSource source)
		{
			// Going through the OK button reuses its enabled state, so double-clicking a group or
			// root node selects nothing.
			if (butOk.Sensitive) butOk.Click();
		}

		private void OnModeChanged(object sender, SwitchPageArgs args)
		{
			CurrentPage = args.PageNum;
			SetControlState();
		}

		private void OnOk(object sender, EventArgs args)
		{
			// Any page number other than the two known ones yields a null selection, but the
			// dialog still responds Ok.
			SelectedSession = CurrentPage switch
			{
				PAGE_SHAREDVAULT => treeVault.CurrentConnection,
				PAGE_PRIVATEVAULT => treePrivateVault.CurrentConnection,
				_ => null,
			};
			Respond(ResponseType.Ok);
		}

		private void OnSearchChange(object sender, EventArgs args)
		{
			// Events from anything that isn't an entry are ignored; the filter text itself is read
			// from txtSearch.
			if (!(sender is Entry entry)) return;

			RefreshConnections();
		}

		private void OnPrivateSearchChange(object sender, EventArgs args)
		{
			if (!(sender is Entry entry)) return;

			RefreshPrivateConnections();
		}

		private void OnSelectionChange(IConnectionSource source)
		{
			SetControlState();
		}

		private void RefreshConnections()
		{
			// Nothing is loaded when the engine gave no session array.
			if (sharedSessions == null) return;

			string textEntryStr = StringUtils.NullToEmpty(txtSearch.Text);
			var filteredConnections = new System.Collections.Generic.List<Connection>();
			foreach (Connection session in sharedSessions)
			{
				// Groups are dropped and expanded names are matched as case-insensitive
				// substrings, so an empty search keeps every session; for example, the search
				// "SRV" keeps "web-srv01" because both sides are lowercased.
				if (session.ConnectionType != ConnectionType.Group && session.GetNameExpanded().ToLowerInvariant().Contains(textEntryStr.ToLowerInvariant()))
				{
					filteredConnections.Add(session);
				}
			}

			// The tree is rebuilt from the flat filtered list on each call and then fully
			// expanded, so no match stays collapsed.
			treeVault.LoadConnectionList(filteredConnections.ToArray(), ConnectionViewMode.Default, true);
			treeVault.ExpandAll();
		}

		private void RefreshPrivateConnections()
		{
			if (privateSessions == null) return;

			string textEntryStr = StringUtils.NullToEmpty(txtSearchPrivateVault.Text);
			var filteredConnections = new System.Collections.Generic.List<Connection>();
			foreach (Connection session in privateSessions)
			{
				if (session.ConnectionType != ConnectionType.Group && session.GetNameExpanded().ToLowerInvariant().Contains(textEntryStr.ToLowerInvariant()))
				{
					filteredConnections.Add(session);
				}
			}

			treePrivateVault.LoadConnectionList(filteredConnections.ToArray(), ConnectionViewMode.Default, true);
			treePrivateVault.ExpandAll();
		}

		private void SetControlState()
		{
			switch (CurrentPage)
			{
			case PAGE_SHAREDVAULT:
				// A selected row alone isn't enough, because selecting the root node or a group
				// node also disables OK.
				butOk.Sensitive = treeVault.CurrentConnection != null && !treeVault.IsConnectionRootSelected && !treeVault.IsGroupSelected;
				break;
			case PAGE_PRIVATEVAULT:
				butOk.Sensitive = treePrivateVault.CurrentConnection != null && !treePrivateVault.IsConnectionRootSelected && !treePrivateVault.IsGroupSelected;
				break;
			}
		}
	}
}
