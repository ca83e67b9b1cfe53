/*
 * Shows a source's connections as a list inside an embedded view. The constructor wires
 * right-click to a session menu and double-click to opening connections, then calls Reload, which
 * stores the source and display mode and refills the list, filtering it to the current group when
 * the mode asks for it.
 */
using System.Linq;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Subview;
using Client.Views.Window;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using NativeSessions.Managers;
using Core = Daldevel.RemoteDesktopManager.Core;
using UI = Daldevel.RemoteDesktopManager.UI;

namespace Client.Views.Embedded
{
	public class EmbeddedEntriesView : BaseEmbeddedView
	{
		private IConnectionSource source;
		private GroupDashboardDisplayMode mode;
		private ConnectionListView connectionListView;

		public EmbeddedEntriesView(IConnectionSource source) : this(source, BuilderHelper.CreateBuilder())
		{
		}

		private EmbeddedEntriesView(IConnectionSource source, Builder builder) : base(builder.GetRawOwnedObject("EmbeddedEntriesView"))
		{
			builder.Autoconnect(this);
			this.Translate();
			connectionListView = new ConnectionListView(builder.GetRawOwnedObject("tvEntries"));
			connectionListView.OnRightClick += connectionSource => SessionMenuManager.GetSessionMenu(connectionSource).Popup();
			connectionListView.OnDoubleClick += connectionSource =>
			{
				// A double-click opens connections only when the source has a current connection.
				if (connectionSource.CurrentConnection != null)
					ActionManager.OpenConnections(OpenConnectionMode.Default, connectionSource);
			};

			this.Reload(source);
		}

		public void Reload(IConnectionSource connectionSource)
		{
			source = connectionSource;
			// The mode is re-read on every Reload because LoadCurrentSource overwrites Auto with a
			// concrete mode.
			mode = OptionManager.Options.GroupDashboardDisplayMode;

			this.LoadCurrentSource();
		}

		private void LoadCurrentSource()
		{
			connectionListView.Clear();

			var allConnections = source.CurrentConnections;
			bool isRoot = source.IsConnectionRootSelected;
			// At the root the group becomes an empty string, so Group mode keeps only connections
			// whose Group is empty.
			var group = isRoot ? string.Empty : source.CurrentGroup;

			if (mode == GroupDashboardDisplayMode.Auto)
			{
				// With a maximum of 50, 51 connections switch Auto to Group, while exactly 50 give
				// GroupAndAllSubGroup.
				mode = allConnections.Length > OptionManager.Options.GroupDashboardDisplayMax ? GroupDashboardDisplayMode.Group : GroupDashboardDisplayMode.GroupAndAllSubGroup;
			}

			// A null group skips the filter, so every connection is listed.
			if (mode == GroupDashboardDisplayMode.Group && group != null)
			{
				allConnections = allConnections.Where(connection => connection.Group == group).ToArray();
			}

			connectionListView.LoadConnectionList(allConnections, ConnectionViewMode.List);
		}
	}
}
