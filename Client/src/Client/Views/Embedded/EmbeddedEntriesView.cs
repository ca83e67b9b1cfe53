/*
 * Shows a connection source's entries as a dashboard list inside an embedded view. The constructor
 * wires list clicks to the session menu and to opening connections, then calls Reload. Reload
 * stores the engine, source and display mode, and LoadCurrentSource refills the list from them,
 * keeping only the current group's entries when the mode calls for it.
 */
using Client.Helpers;
using Client.Interactions;
using Client.Menus;
using Client.Utils;
using Client.Views.Controls;
using Client.ViewModels;
using Daldevel.Localization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System.Linq;
using ConnectionListView = Client.Views.Controls.ConnectionListView;

namespace Client.Views.Embedded;

public class EmbeddedEntriesView : BaseEmbeddedView
{
    private IConnectionSource source;
    /// <summary>
    /// Read from options on each Reload; if set to Automatic, LoadCurrentSource replaces it with
    /// the mode it resolves to.
    /// </summary>
    private GroupDashboardDisplayMode mode;

    private ConnectionListView connectionListView;

    public EmbeddedEntriesView(ConnectionEngine engine, IConnectionSource source) : this(engine, source, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The UI must be autoconnected and translated before tvEntries is wrapped and Reload fills it.
    /// </summary>
    private EmbeddedEntriesView(ConnectionEngine engine, IConnectionSource source, Builder builder) : base(engine, builder.GetRawOwnedObject("EmbeddedEntriesView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        connectionListView = new ConnectionListView(builder.GetRawOwnedObject("tvEntries"));
        connectionListView.OnRightClick += (connectionSource) =>
        {
            Gtk.Menu menu = Daldevel.RemoteDesktopManager.Managers.UIManager.SessionMenuManager.GetSessionMenu(Engine, connectionSource);
            menu.Popup();
        };
        connectionListView.OnDoubleClick += (connectionSource) =>
        {
            // A double-click opens connections only when the source has a current connection.
            if (connectionSource.CurrentConnection != null)
            {
                ActionManager.OpenConnections(Engine, OpenConnectionMode.Default, connectionSource, false, false);
            }
        };

        Reload(engine, source);
    }

    public void Reload(ConnectionEngine engine, IConnectionSource connectionSource)
    {
        LoadEngine(engine);
        connectionListView.LoadEngine(engine);

        source = connectionSource;
        // Re-reading the option here lets each Reload choose Automatic again after an earlier load
        // resolved it.
        mode = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.GroupDashboardDisplayMode;

        LoadCurrentSource();
    }

    private void LoadCurrentSource()
    {
        connectionListView.Clear();

        var connections = source.CurrentConnections;
        var isRoot = source.IsConnectionRootSelected;
        var group = isRoot ? string.Empty : source.CurrentGroup;

        if (mode == GroupDashboardDisplayMode.Automatic)
        {
            // For example, with a maximum of 50, 80 connections give CurrentConnection and 30 give
            // All.
            mode = connections.Length > Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.GroupDashboardDisplayMax ? GroupDashboardDisplayMode.CurrentConnection : GroupDashboardDisplayMode.All;
        }

        // A null group skips the filter and shows every connection.
        if (mode == GroupDashboardDisplayMode.CurrentConnection && group != null)
        {
            connections = connections.Where(connection => connection.Group == group).ToArray();
        }

        connectionListView.LoadConnectionList(connections, ConnectionViewMode.Dashboard);
    }
}
