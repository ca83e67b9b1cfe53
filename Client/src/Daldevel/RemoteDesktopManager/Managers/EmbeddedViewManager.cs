/*
 * Tracks every session tab in the application, along with the notebooks and floating windows that
 * hold them, as shared static state. Opening goes through Open and OpenInternal, which wrap a view
 * in a TabPage, run its Setup and Connect, and then either append it to the main notebook or place
 * it in a new undocked window. The page is then recorded in the children list. Each notebook is
 * registered through AddTabContainer, which hooks drag, detach and page-switch events, so pages
 * can be dragged into new windows whose notebooks register in turn. Closing runs the other way:
 * views are disconnected and terminated, and the TabPage overload of Close removes the page from
 * its notebook and from children. Single-instance tool tabs such as logs, templates and network
 * scan are created lazily in the main notebook, and their properties are reset to null when closed
 * so the next request builds them again.
 */
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Rpc;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using GLib;
using Image = Daldevel.Drawing.Image;
using Menu = Gtk.Menu;
using Window = Gtk.Window;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class EmbeddedViewManager
{
    /// <summary>
    /// Holds every notebook that can take session pages, registered through AddTabContainer.
    /// Finding the focused notebook, finding a view's notebook and toggling drag-and-drop all walk
    /// this list in insertion order.
    /// </summary>
    private static readonly List<Notebook> tabContainers = new List<Notebook>();
    /// <summary>
    /// Holds every TabPage opened by OpenInternal, whether tabbed, undocked or shown with no tab at
    /// all. A page leaves this list only through the private TabPage overload of Close.
    /// </summary>
    private static readonly List<TabPage> children = new List<TabPage>();
    
    /// <summary>
    /// Holds windows created by GetUndockedWindow, which removes each one on destruction.
    /// IsUndocked and FocusEmbeddedView use it to tell floating windows apart from the main window.
    /// </summary>
    private static readonly List<Window> undockedWindows = new List<Window>();

    /// <summary>
    /// The dashboard shown when no session is opened.
    /// </summary>
    public static EmbeddedDashboardView Dashboard { get; set; }

    /// <summary>
    /// Returns a buffered array of the ready embedded PAM dashboards
    /// </summary>
    public static IPAMDashboard[] ActivePamDashboards =>
        children.Where(c => c.EmbeddedView is IPAMDashboard dashboard && dashboard.Ready).Select(c => c.EmbeddedView as IPAMDashboard).ToArray();

    /// <summary>
    /// Returns a buffered array of active embedded containers
    /// </summary>
    public static TabPage[] Children => children.ToArray();

    /// <summary>
    /// Returns the connection of the current opened embedded view. Null if none are open
    /// </summary>
    public static Connection CurrentConnection
    {
        get
        {
            // With no main window there is no notebook to inspect, so there is no current
            // connection.
            if (UIManager.FrmMain == null)
                return null;
            var embeddedForm = CurrentEmbeddedForm;
            // Only a connected page reports its connection. An open but disconnected page yields
            // null.
            return embeddedForm is {IsConnected: true} ? embeddedForm.Connection : null;
        }
    }

    /// <summary>
    /// The currently opened embedded form.
    /// </summary>
    public static TabPage CurrentEmbeddedForm
    {
        get
        {
            if (UIManager.FrmMain == null)
                return null;

            // Walks the Children copy and matches pages by view reference, so a current view with
            // no TabPage in the children list yields null.
            foreach (var embeddedForm in Children)
            {
                if (embeddedForm.EmbeddedView == CurrentEmbeddedView)
                {
                    return embeddedForm;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// The currently opened embedded view.
    /// </summary>
    public static IEmbeddedView CurrentEmbeddedView
    {
        get
        {
            if (UIManager.FrmMain == null)
                return null;

            // GetCurrentTabContainer falls back to MainTabContainer. A floating notebook therefore
            // counts as current only while its window holds focus.
            var notebook = GetCurrentTabContainer();

            // When the dashboard is the selected page, the view shown inside the dashboard counts
            // as current. If that view is not an IEmbeddedView, the result is null.
            if (notebook.CurrentPageWidget is EmbeddedDashboardView dashboardView)
                return dashboardView.CurrentView as IEmbeddedView;

            return (notebook.CurrentPageWidget as TabPage)?.EmbeddedView;
        }
    }

    /// <summary>
    /// Returns an array containing all Embedded Connections (E.g SSH/Telnet/RemoteDesktop)
    /// </summary>
    public static IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected
    {
        get
        {
            var list = new List<IEmbeddedConnectionConnected>();

            foreach (var embeddedConnection in Children)
            {
                // Pages without a connection, such as tool views, and disconnected pages are left
                // out.
                if (embeddedConnection.Connection != null && embeddedConnection.IsConnected)
                {
                    list.Add(embeddedConnection);
                }
            }

            return list.ToArray();
        }
    }

    /// <summary>
    /// Return true if there is opened embedded RPC frame in a container.
    /// </summary>
    public static bool HasOpenedConnections => children.Any(embeddedContainer => embeddedContainer.IsConnected);

    public static EmbeddedThumbnailOverview ThumbnailOverview { get; private set; }

    public static EmbeddedSharedConnectionLogsView SharedConnectionLogsView { get; set; }

    public static EmbeddedNetworkScanView NetworkScanView { get; set; }

    public static EmbeddedBRAROVANPamDashboardView PamDashboardView { get; set; }

    public static EmbeddedTemplateOptionsView TemplateOptionsView { get; set; }

    public static EmbeddedLogFileView LogFileView { get; set; }

    public static Notebook MainTabContainer { get; set; }

    public static EmbeddedAdministrationLogsView AdministrationLogsView { get; set; }

    private static EmbeddedUpdateAvailableView UpdateAvailableView { get; set; }

    public static void AddTabContainer(Notebook notebook)
    {
        // Registering twice would attach every handler a second time, so an already registered
        // notebook returns early.
        if (tabContainers.Contains(notebook))
            return;

        // While a tab is dragged, the AdvancedPaned around each registered notebook has
        // drag-and-drop switched on. It is switched off again when the drag ends.
        notebook.DragBegin += (o, args) =>
        {
            ToggleDragAndDrop(true);
        };
        
        notebook.DragEnd += (o, args) =>
        {
            ToggleDragAndDrop(false);
        };
        
        // GTK raises this when a detachable tab is dropped outside any notebook. The handler
        // builds a floating window sized to the page and places it at the drop point. It hands
        // back the window's new notebook through RetVal, and GTK then moves the page into that
        // notebook.
        notebook.CreateWindow += delegate(object o, CreateWindowArgs args)
        {
            // The drop landed outside every pane, so drag-and-drop is switched off on all of them
            // before the window is built.
            foreach (var eachBook in tabContainers)
            {
                var parent = eachBook.GetParentOfType<AdvancedPaned>();
                parent?.DisableDragAndDrop();
            }
            
            var undockedWindow = GetUndockedWindow();
            
            undockedWindow.SetDefaultSize(args.Page.AllocatedWidth, args.Page.AllocatedHeight);
            // InsertNewNotebookInWindow registers the new notebook too, so pages dragged into it
            // can be detached again.
            var dstBook = InsertNewNotebookInWindow(undockedWindow);

            undockedWindow.Move(args.X, args.Y);
            undockedWindow.ShowAll();
            
            args.RetVal = dstBook;
        };

        // With the auto-focus option on, selecting a session tab also selects its connection in
        // the main window. Nothing happens when that connection is already focused, when it is
        // already selected (compared by ID), or when the page is not a connection container.
        notebook.SwitchPage += (o, args) =>
        {
            var notebook = (Notebook)o;

            if(!OptionManager.Options.AutoFocusItemOnTabSelect)
                return;
                
            if(UIManager.FrmMain == null)
                return;

            if (IsConnectionFocused(UIManager.FrmMain.CurrentConnection))
                return;
                
            if(!(notebook.CurrentPageWidget is IFormConnectionContainer formConnectionContainer))
                return;

            if(UIManager.FrmMain.CurrentConnection?.ID == formConnectionContainer.EmbeddedView?.Connection?.ID)
                return;

            if (formConnectionContainer.EmbeddedView != null) UIManager.FrmMain.SelectConnection(formConnectionContainer.EmbeddedView.Connection, false);
        };

        tabContainers.Add(notebook);
    }

    /// <summary>
    /// Tests if a connection can be unhidden
    /// </summary>
    public static bool CanUnhideConnection(Connection connection)
    {
        return false;
    }

    /// <summary>
    /// Close the specified embeddedview
    /// </summary>
    public static void Close(IEmbeddedView view)
    {
        if (view == null)
            return;

        // Before-disconnect listeners run first, while the view still holds its connection.
        EventManager.ExecuteOnBeforeDisconnect(view.Connection);

        // Both the view and its connection result are disconnected before check-in and the state
        // refresh below.
        view.Disconnect();
        view.ConnectionResult?.Disconnect();

        if(view.Connection != null)
        {
            // Before automatic check-in, the connection is looked up by ID in the view's own
            // engine.
            ActionManager.CheckInAutomatically(view.Engine.FindConnection(view.Connection.ID), view.Engine);
            
            // Connection states are refreshed only when the connection is reported as running
            // elsewhere.
            if(ConnectionStateManager.IsRunningElsewhere(view.Engine, view.Connection))
                ConnectionStateManager.RefreshConnectionStates(view.Engine);
        }
        
        // Clearing this reference lets FocusPamDashboard open a fresh PAM dashboard next time.
        if (view == PamDashboardView)
            PamDashboardView = null;

        // The container link is cut before Terminate and Close. The TabPage that wrapped the view
        // is then found in Children by view reference.
        view.EmbeddedContainer = null;
        view.Terminate();
        view.Close();

        // Children is a copy, so pages removed inside this loop do not disturb the iteration.
        foreach (var child in Children)
        {
            if (child.EmbeddedView == view)
            {
                Close(child);
            }
        }

        // A non-empty secure gateway opened-connection ID is parsed as a Guid, and that opened
        // connection is closed too. A value that is not in Guid format makes the Guid constructor
        // throw here.
        if (view.Connection != null && !string.IsNullOrEmpty(view.Connection.VPN.SecureGatewayOpenedConnectionID))
            OpenedConnectionManager.Close(new Guid(view.Connection.VPN.SecureGatewayOpenedConnectionID));

        OpenedConnectionManager.UpdateOpenedConnections();
        // The dashboard is refreshed using the main window as the connection source.
        RefreshDashboard(view.Engine, UIManager.FrmMain);
    }

    /// <summary>
    /// Close the specified IFormConnectionContainer opened for the manager.
    /// </summary>
    public static void Close(IFormConnectionContainer childForm)
    {
        // A null container, or one whose CanClose is false, is left untouched.
        if (childForm == null || !childForm.CanClose)
            return;

        // Any exception during teardown is logged silently and not passed to the caller.
        try
        {

            var embed = childForm.EmbeddedView;
            embed.Disconnect();
            embed.ConnectionResult?.Disconnect();
            embed.Terminate();

            embed.Close();
            
            // Only a TabPage is removed from its notebook and from the children list. Any other
            // container type is only disconnected and terminated.
            if (childForm is TabPage embeddedForm)
            {
                Close(embeddedForm);
            }

            OpenedConnectionManager.UpdateOpenedConnections();
            RefreshDashboard(childForm.EmbeddedView.Engine, UIManager.FrmMain);
        }
        catch (Exception exception)
        {
            LogManager.LogSilentError(exception);
        }
    }

    /// <summary>
    /// Close all opened embedded views.
    /// </summary>
    public static void CloseAllEmbeddedView()
    {
        try
        {
            // Each page goes through the TabPage overload of Close, which removes and disposes it.
            // Because the try surrounds the whole loop, one exception stops it, leaves later pages
            // open and is only logged.
            foreach (var child in Children)
            {
                Close(child);
            }
        }
        catch (Exception exception)
        {
            LogManager.LogSilentError(exception);
        }
    }

    public static void ConnectionDidChange(ConnectionEngine engine, IConnectionSource source)
    {
        // The dashboard refresh runs first and the main window's control-state update second, each
        // inside its own timing scope.
        using(DebugStopwatchManager.Create("LoadConnectionDetails"))
             RefreshDashboard(engine, source);

        using(DebugStopwatchManager.Create("Finally"))
            UIManager.FrmMain.SetControlStates();
    }

    /// <summary>
    /// Duplicate an embedded connection
    /// </summary>
    public static void Duplicate(ConnectionEngine engine, Connection connection)
    {
        if (connection == null)
            return;

        // A connection with no matching connection type is ignored.
        if (ConnectionTypeService.Find(connection) == null)
            return;

        // NewThread mode opens another session. In OpenInternal, this mode also skips undocking
        // for connections marked undocked.
        ConnectionManager.OpenConnection(connection, OpenConnectionMode.NewThread);
    }

    public static void FocusDocumentation()
    {
    }

    /// <summary>
    /// Focus in the home tab to the user
    /// </summary>
    public static void FocusDashboard()
    {
        if (Dashboard == null)
            return;

        // Selects the first dashboard page found in the main notebook; the loop stops there.
        foreach (var child in MainTabContainer.Children)
        {
            if (child is EmbeddedDashboardView eachDashboardView)
            {
                var pageNumber = MainTabContainer.PageNum(eachDashboardView);
                MainTabContainer.CurrentPage = pageNumber;
                break;
            }
        }
    }

    /// <summary>
    /// Focus the embedded view in the main tab or undocked
    /// </summary>
    public static bool FocusEmbeddedView(Predicate<IFormConnectionContainer> containerViewPredicate)
    {
        // Selects the first TabPage in the notebook that matches the predicate and moves keyboard
        // focus into its view's content.
        bool SearchInNotebook(Notebook notebook)
        {
            foreach (var child in notebook.Children)
            {
                if (child is TabPage container && containerViewPredicate(container))
                {
                    notebook.CurrentPage = notebook.PageNum(container);
                    container.EmbeddedView.FocusContent();
                    return true;
                }
            }

            return false;
        }
        
        // The main notebook is searched first, and a match there needs no window activation.
        if(SearchInNotebook(MainTabContainer))
            return true;
        
        // Where is lazy, so each notebook is searched only when the loop reaches it. Matching
        // pages are selected one notebook at a time, and the loop stops at the first match inside
        // a registered floating window.
        var allWindows = tabContainers.Where(SearchInNotebook);

        foreach (var eachWindow in allWindows)
        {
            var window = eachWindow.GetParentOfType<Window>();
            if (window != null && undockedWindows.Contains(window))
            {
                // Brings the floating window to the front. Environment.TickCount, cast to uint,
                // serves as the timestamp.
                window.PresentWithTime((uint)Environment.TickCount);
                return true;
            }
        }
        
        return false;
    }

    public static string GetConnectionTabTitle(ConnectionEngine engine, Connection connection)
    {
        // Title precedence: an explicit TabTitle; then the ToString form when groups are shown;
        // then the formatted name. An unnamed root connection gets the root label instead.
        if (connection == null)
            return string.Empty;
                
        if(!string.IsNullOrEmpty(connection.TabTitle))
            return connection.TabTitle;

        if(OptionManager.Options.ShowGroupInTabTitle)
            return connection.ToString();

        if (string.IsNullOrEmpty(connection.GetNameFormatted(engine)) && connection.ConnectionType == ConnectionType.Root)
            return UIResources.lblRoot;

        return connection.GetNameFormatted(engine);
    }

    /// <summary>
    /// Return the embedded view if exist
    /// </summary>
    public static IEmbeddedView GetEmbeddedView(Connection connection)
    {
        if (connection == null)
            return null;

        // Matches pages by connection ID and returns the view of the first match, or null.
        return Children.FirstOrDefault(c => c.Connection != null && c.Connection.ID == connection.ID)?.EmbeddedView;
    }

    /// <summary>
    /// Returns the embeddedview for a embeddedConnectionResult
    /// </summary>
    public static IEmbeddedView GetEmbeddedView(EmbeddedConnectionResult embeddedConnectionResult)
    {
        return (embeddedConnectionResult.EmbeddedContainer as IFormConnectionContainer)?.EmbeddedView;
    }

    public static TabHeader GetTabHeader(TabPage tabPage)
    {
        // The page must sit directly in a Notebook; otherwise this cast throws.
        return ((Notebook)tabPage.Parent).GetTabLabel(tabPage) as TabHeader;
    }

    public static Window GetUndockedWindow()
    {
        var undockedWindow = new Window(StaticResources.RemoteDesktopManager);

        // A floating window that loses its last child is disposed.
        undockedWindow.Removed += (o, args) =>
        {
            if (undockedWindow.Children.Length == 0)
                undockedWindow.Dispose();
        };

        // On destruction, every session page in every notebook inside the window is closed through
        // Close(IEmbeddedView). Pages are visited from the highest index down so removals do not
        // shift the indices still to visit; with 3 pages the order is 2, 1, 0.
        undockedWindow.Destroyed += (sender, args) =>
        {
            if (!(sender is Window window))
                return;

            foreach (var notebook in window.GetAllChildrenOfType<Notebook>())
                foreach (var index in Enumerable.Range(0, notebook.NPages).Reverse())
                    if (notebook.GetNthPage(index) is TabPage tabPage)
                        Close(tabPage.EmbeddedView);
                    
            if (undockedWindows.Contains(window))
                undockedWindows.Remove(window);
        };

        // The window is registered at once, so IsUndocked counts it as floating before any page is
        // added.
        undockedWindows.Add(undockedWindow);
        return undockedWindow;
    }

    public static Notebook InsertNewNotebookInWindow(Window window)
    {
        // Notebooks that share a group name accept tabs dragged from one another, so sessions can
        // move between notebooks in the "sessions" group.
        var dstBook = new Notebook
        {
            GroupName = "sessions",
        };

        // Each notebook is wrapped in an AdvancedPaned, because ToggleDragAndDrop and the
        // CreateWindow handler look up that ancestor for every registered notebook.
        var paned = new AdvancedPaned(Orientation.Horizontal);
        paned.Add(dstBook, true);
        window.Add(paned);
        
        dstBook.DragBegin += (o, args) =>
        {
            if (dstBook.NPages == 1) //Last one, hide before drag otherwise there is a small refresh delay
                window.Hide();
        };

        // Registration gives the new notebook the drag, detach and page-switch handlers.
        AddTabContainer(dstBook);

        return dstBook;
    }

    public static bool IsConnectionFocused(Connection connection)
    {
        // True only when the selected page of the focused notebook is a connected container whose
        // view holds this connection.
        return GetCurrentTabContainer().CurrentPageWidget is IFormConnectionContainer formConnectionContainer && 
               formConnectionContainer.IsConnected && 
               formConnectionContainer.EmbeddedView?.Connection == connection;
    }

    /// <summary>
    /// Specifies whether the parameter <paramref name="window"/> is a view container.
    /// </summary>
    public static bool IsUndocked(Window window)
    {
        return undockedWindows.Contains(window);
    }

    public static bool IsUndocked(IEmbeddedView view)
    {
        // A view counts as undocked when it is a widget whose toplevel is one of the registered
        // floating windows.
        return view is Widget widget && widget.Toplevel is Window window && undockedWindows.Contains(window);
    }

    /// <summary>
    /// Open a custom UserControl
    /// </summary>
    public static IForm Open(ConnectionEngine engine, Connection connection, IEmbeddedView frame, bool isConnected, OpenConnectionMode openConnectionMode, bool undocked, Image image, bool isEmbeddedConnection = true)
    {
        // OpenInternal runs inside a SetControlStatesDisabler scope, which is disposed whether it
        // returns or throws.
        using(new SetControlStatesDisabler(true))
            return OpenInternal(engine, frame, connection, isConnected, openConnectionMode, image, isEmbeddedConnection);
    }
    
    public static void OpenEmbeddedMenu(Notebook notebook)
    {
        // A popup appears only when the selected page is a TabPage whose view supplies a menu.
        if (!(notebook.CurrentPageWidget is TabPage selectedTab))
            return;
        
        if (!(selectedTab.EmbeddedView.GetEmbeddedMenu() is { } embeddedMenu))
            return;
        
        // The menu is anchored below the selected tab's header allocation. It uses the notebook's
        // GDK window, or the main window's GDK window when the notebook has none.
        embeddedMenu.PopupAtRect(notebook.Window ?? ((MainWindow)UIManager.FrmMain).Window, GetTabHeader(selectedTab).Allocation, Gdk.Gravity.SouthWest, Gdk.Gravity.NorthWest, null);
    }

    public static void RefreshDashboard(ConnectionEngine engine, IConnectionSource source)
    {
        Dashboard?.RefreshDashboard(source);
    }

    public static void TranslateDashboard()
    {
        Dashboard.Translate();
    }

    public static void RemoveTabContainer(Notebook notebook)
    {
        // The main notebook and unregistered notebooks are never removed.
        if(notebook == MainTabContainer || !tabContainers.Contains(notebook))
            return;

        // Walks three parents up to reach the AdvancedPanedChild that wraps the notebook. Any
        // other layout gives null, and the pane update is skipped.
        var child = notebook.Parent?.Parent.Parent as AdvancedPanedChild;

        if (child != null)
        {
            var paned = child.Parent as Container as AdvancedPaned;

            if (paned != null)
            {
                // The pane reorders its children before the wrapping child is removed.
                paned.ReorderChildren();
                paned.Remove(child);
            }
        }

        // The notebook is unregistered first, then unparented and disposed.
        tabContainers.Remove(notebook);
        notebook.Unparent();
        notebook.Dispose();
    }

    public static void ToggleDragAndDrop(bool value)
    {
        // Switches drag-and-drop on or off for the nearest AdvancedPaned of every registered
        // notebook.
        if (value)
        {
            foreach (var eachBook in tabContainers)
            {
                var parent = eachBook.GetParentOfType<AdvancedPaned>();
                parent.EnableDragAndDrop();
            }
        }
        else
        {
            foreach (var eachBook in tabContainers)
            {
                var parent = eachBook.GetParentOfType<AdvancedPaned>();
                parent.DisableDragAndDrop();
            }
        }
    }

    private static void AddTab(IFormConnectionContainer form)
    {
        // Without a main notebook, no tab is added, but OpenInternal still lists the page in
        // children.
        if(MainTabContainer == null)
            return;
        
        var page = (TabPage)form;

        // The header is chosen by view type. Report viewers use the report's small image, server
        // views use the remote-process icon, and all others use the page image. Every close button
        // closes its view through Close(IEmbeddedView).
        var footer = form.EmbeddedView switch
        {
            EmbeddedReportViewerView embedded_ReportViewerView => new TabHeader(page.Title, embedded_ReportViewerView.ReportDescriptor.ImageSmall, true) { OnClose = () => Close(embedded_ReportViewerView) },
            EmbeddedDaldevelServerView daldevelServerView => new TabHeader(page.Title, ImageResources.GetSvgSmallImage(SvgNames.RemoteProcess, ImagePaletteType.Neutral), true) { OnClose = () => Close(daldevelServerView),},
            _ => new TabHeader(page.Title, page.Image, true) { OnClose = () => Close(form.EmbeddedView),}
        };

        // A right-click (button 3) opens the menu of whichever notebook holds the header at that
        // moment, so it still works after the tab is moved.
        footer.ButtonPressEvent += (o, args) =>
        {
            if (args.Event.Button != 3)
                return;

            OpenEmbeddedMenu(footer.GetParentOfType<Notebook>());
        };
        
        page.Header = footer;

        // The connection's host becomes the tooltip when it has one.
        if (!string.IsNullOrEmpty(form.EmbeddedView.Connection?.Host))
            footer.TooltipText = form.EmbeddedView.Connection.Host;

        var index = MainTabContainer.AppendPage(page, footer);
        // Detachable lets the tab be dragged out into a floating window through CreateWindow.
        // Reorderable lets it move within the notebook.
        MainTabContainer.SetTabDetachable(page, true);
        MainTabContainer.SetTabReorderable(page, true);
        MainTabContainer.ShowAll();
        
        // The new tab becomes the selected page.
        MainTabContainer.CurrentPage = index;
    }

    private static void AddUndocked(IFormConnectionContainer form, Window window)
    {
        var page = (TabPage)form;

        // Headers follow the same choice as AddTab, with two differences: form views show the
        // connection's small image, and the default close button goes through
        // ActionManager.CloseConnection.
        page.Header = form.EmbeddedView switch
        {
            EmbeddedReportViewerView embedded => new TabHeader(page.Title, embedded.ReportDescriptor.ImageSmall, true)
                { OnClose = () => Close(embedded) },
            EmbeddedFormView embeddedGui => new TabHeader(page.Title,
                form.EmbeddedView.Connection.GetSmallImage(form.EmbeddedView.Engine), true)
                { OnClose = () => Close(embeddedGui) },
            _ => new TabHeader(page.Title, page.Image, true)
                { OnClose = () => ActionManager.CloseConnection(form.EmbeddedView.Connection) },
        };

        page.Header.ButtonPressEvent += (o, args) =>
        {
            if (args.Event.Button != 3)
                return;
            
            OpenEmbeddedMenu(page.Header.GetParentOfType<Notebook>());
        };
        
        if (!string.IsNullOrEmpty(form.EmbeddedView.Connection?.Host))
            page.Header.TooltipText = form.EmbeddedView.Connection.Host;
        
        // Each undocked page gets its own new, registered notebook inside the window.
        var notebook = InsertNewNotebookInWindow(window);
        notebook.AppendPage(page, page.Header);
        notebook.SetTabDetachable(page, true);

        window.ShowAll();
    }

    /// <summary>
    /// Final removal step: refreshes connection states if the connection runs elsewhere, detaches
    /// the page from whichever registered notebook holds it, unlists it, notifies thumbnails, marks
    /// it disconnected and disposes it.
    /// </summary>
    private static void Close(TabPage embeddedContainer, bool batch = false)
    {
        if (embeddedContainer == null)
            return;
        
        if(embeddedContainer.EmbeddedView.Connection != null && ConnectionStateManager.IsRunningElsewhere(embeddedContainer.EmbeddedView.Engine, embeddedContainer.EmbeddedView.Connection))
            ConnectionStateManager.RefreshConnectionStates(embeddedContainer.EmbeddedView.Engine);
        
        foreach (var container in tabContainers)
        {
            // FindAndRemove reports whether it found the page, so the search stops at the notebook
            // that held it.
            if (container.FindAndRemove(embeddedContainer))
                break;
        }

        // Removing a page that was never listed, as after a failed Setup, leaves the list
        // unchanged.
        children.Remove(embeddedContainer);
        
        ThumbnailManager.ViewClosed(embeddedContainer.EmbeddedView);

        embeddedContainer.IsConnected = false;
        embeddedContainer.Dispose();
    }

    /// <summary>
    /// Returns the first registered notebook with this view among its descendants, or null if none
    /// has it.
    /// </summary>
    public static Notebook GetTabContainerForView(BaseEmbeddedView view) =>
        tabContainers.FirstOrDefault(n => n.GetAllChildrenOfType<BaseEmbeddedView>().ToArray()
            .Where(v => v != null).Any(v => view == v));

    public static Notebook GetCurrentTabContainer()
    {
        // The current notebook is the first registered one whose window has toplevel focus and
        // which holds a focused child. If none qualifies, the main notebook is used.
        return tabContainers.FirstOrDefault(n =>
        {
            var window = n.GetParentOfType<Window>();

            if (window is { HasToplevelFocus: true } && n.IsChildFocused(null))
                return true;

            return false;
        }) ?? MainTabContainer;
    }
    
    private static QueryTooltipHandler GetCustomTooltipHandler(IEmbeddedView embeddedView)
    {
        // The tooltip icon is the connection's small image. The text is the view's CustomTooltip
        // when set, otherwise the host, otherwise an empty string.
        return (sender, args) =>
        {
            var tooltip = args.Tooltip;
            tooltip.Icon = embeddedView.Connection?.GetSmallImage(embeddedView.Engine);
            tooltip.Text = string.IsNullOrEmpty(embeddedView.CustomTooltip) ? embeddedView.Connection?.Host ?? string.Empty : embeddedView.CustomTooltip;
        };
    }
    
    private static IForm OpenInternal(ConnectionEngine engine, IEmbeddedView frame, Connection connection, bool isConnected, OpenConnectionMode openConnectionMode, Image image, bool isEmbeddedConnection)
    {            
        // engine is passed by reference, so the code below uses whatever value AssertNotNull
        // leaves in it.
        EngineCurrencyManager.AssertNotNull(ref engine);
        
        // A missing image is filled from the image manager, but only when a connection is present.
        if(image == null && connection != null)
            image = ImageManager.GetSmallImage(engine, connection);
        
        var embeddedContainer = new TabPage(frame)
        {
            IsConnected = isConnected,
            OpenConnectionMode = openConnectionMode,
            Image = image
        };
        
        // Setup runs before Connect. If either fails, the page is disposed and null is returned,
        // before the page is shown or added to children.
        if(!frame.Setup(engine, connection, openConnectionMode))
        {
            Close(embeddedContainer, true);
            return null;
        }

        if (!(frame.Connect()))
        {
            Close(embeddedContainer, true);
            return null;
        }

        // The floating-window route is taken for a connection marked undocked (except in NewThread
        // mode) and for the two explicit undocked modes.
        var undocked = connection?.Undocked == true;
        var fullScreen = false;
        if ((undocked && openConnectionMode != OpenConnectionMode.NewThread) //For new thread, embed view is already there, no need to undock
            || openConnectionMode == OpenConnectionMode.Undocked
            || openConnectionMode == OpenConnectionMode.UndockedFullScreen)
        {
            var window = GetUndockedWindow();

            // Window sizing has four cases. Gateway or credential URL types, or full or all-screen
            // sizes, maximize the window. Virtual screen or UndockedFullScreen defers to full
            // screen later. A positive width and height set the size. Anything else gets 800 by
            // 600.
            if (connection?.ConnectionType is ConnectionType.Gateway or ConnectionType.CredentialUrl
                || connection?.ScreenSize is ScreenSize.FullScreen or ScreenSize.AllScreen)
            {
                window.Maximize();
            }
            else if (connection?.ScreenSize == ScreenSize.VirtualScreen || openConnectionMode == OpenConnectionMode.UndockedFullScreen)
            {
                // will be updated when we get information on display size
                fullScreen = true;
            }
            else if (connection?.RdpScreenWidth > 0 && connection?.RdpScreenHeight > 0)
            {
                window.SetDefaultSize(connection.RdpScreenWidth, connection.RdpScreenHeight);
            }
            else
            {
                window.SetDefaultSize(800, 600);
            }

            if (connection != null)
            {
                // The window is placed on the monitor chosen from the connection's DisplayMonitor
                // setting, starting at that screen's top-left corner.
                var screen = Kernel.ScreenHelperService.GetDestinationScreen(connection.DisplayMonitor);

                var left = screen.Bounds.Left;
                var top = screen.Bounds.Top;
                var right = screen.Bounds.Right;
                var bottom = screen.Bounds.Bottom;

                if (connection.ConnectionType != ConnectionType.SSHShell &&
                    connection.ConnectionType != ConnectionType.TelnetNG)
                {
                    if (connection.RDP.Centered)
                    {
                        // Centering example on a screen spanning 0 to 1920 by 0 to 1080, with a
                        // 1280 by 720 session: left = 0 + (1920 - 0 - 1280) / 2 = 320 and top = 0
                        // + (1080 - 720) / 2 = 180. A zero dimension keeps the screen edge on that
                        // axis.
                        if (connection.RdpScreenWidth > 0)
                            left += (right - left - connection.RdpScreenWidth) / 2;

                        if (connection.RdpScreenHeight > 0)
                            top += (bottom - top - connection.RdpScreenHeight) / 2;
                    }
                }

                window.Move((int)left, (int)top);
            }

            AddUndocked(embeddedContainer, window);
        }
        else
        {
            // A connection whose Visibility is False gets no tab at all, yet the page is still
            // added to children below.
            if(connection?.Visibility != DefaultBoolean.False)
            {
                AddTab(embeddedContainer);
            }
        }
        
        // The container link is set only after the page is placed. Close(IEmbeddedView) sets it
        // back to null.
        frame.EmbeddedContainer = embeddedContainer;
        
        // The page is listed even when it received no tab.
        children.Add(embeddedContainer);

        // Deferred full screen is applied only after the page is listed and placed, and only for
        // BaseEmbeddedView frames.
        if (fullScreen && frame is BaseEmbeddedView baseEmbeddedView)
            baseEmbeddedView.ToggleFullScreen(true);
        
        // Thumbnails are told about the view only after it has opened successfully.
        ThumbnailManager.ViewOpened(frame);
        
        return embeddedContainer;
    }

    public static void RefreshEngine(ConnectionEngine engine)
    {
        foreach (var child in Children)
        {
            // Only the entry security analyzer and password analyzer views reload with the given
            // engine. Other views are untouched.
            if (child.EmbeddedView is EmbeddedAvaloniaView<EntrySecurityAnalyzerViewModel> embeddedView)
            {
                embeddedView.LoadEngine(engine);
            }
            
            if (child.EmbeddedView is EmbeddedAvaloniaView<PasswordAnalyzerViewModel>  embeddedViewPassword)
            {
                embeddedViewPassword.LoadEngine(engine);
            }
        }
    }

    public static void CloseDashboard()
    {
        // Detaches the dashboard by reparenting it to null. OpenDashboard inserts it again because
        // its Parent is then null.
        Dashboard.SwitchParent(null);
    }

    public static void CloseThumbnailOverview()
    {
        // The overview is removed from the main notebook and disposed. The property is then
        // cleared.
        MainTabContainer?.Remove(ThumbnailOverview);
        ThumbnailOverview.Dispose();
        ThumbnailOverview = null;
    }

    public static void FocusPamDashboard(ConnectionEngine engine)
    {
        // Only an RDMSConnectionDataSource offers the PAM dashboard; any other data source returns
        // silently.
        var dataSource = engine.DataSource as RDMSConnectionDataSource;

        if (dataSource == null)
            return;

        // A server without PAM dashboard support gets an error message, and nothing opens.
        if (!dataSource.SupportPAMDashboard)
        {
            UIManager.ShowErrorMessage(string.Format(MsgResources.ThisFeatureRequiresADaldevelServerVersionGreaterOrEqualThan, new Version(2022, 3, 0, 0)));
            return;
        }
        
        // Keeps at most one PAM dashboard. An existing one is focused wherever it sits. Otherwise
        // a new view is opened and remembered only if Open returns a form.
        if (PamDashboardView != null)
        {
            FocusEmbeddedView(container => container.EmbeddedView == PamDashboardView);
        }
        else
        {
            var view = new EmbeddedBRAROVANPamDashboardView(null, new PamDashboardManager(dataSource.Pam));

            if (Open(engine, view.DashboardConnection, view, false, OpenConnectionMode.Undetermined, false, null) != null)
                PamDashboardView = view; 
        }
    }

    public static void FocusTemplateOptions()
    {
        // Created once and appended to the main notebook. Later calls select the page that already
        // exists.
        if(TemplateOptionsView == null) 
        {
            TemplateOptionsView = new EmbeddedTemplateOptionsView(ConnectionManager.DataSourceID);
            TemplateOptionsView.LoadEngine(EngineCurrencyManager.CurrentUIEngine);

            var footer = new TabHeader(UIResources.lblTemplates, ImageResources.GetSvgSmallImage(SvgNames.Template, ImagePaletteType.Neutral), true)
            {
                OnClose = TemplateOptionsView.Close,
            };
            
            MainTabContainer.CurrentPage = MainTabContainer.AppendPage(TemplateOptionsView, footer);
        }
        else
        {
            MainTabContainer.CurrentPage = MainTabContainer.PageNum(TemplateOptionsView);
        }
    }

    public static void FocusNetworkScanView()
    {
        if (NetworkScanView == null)
        {
            // Created visible, loaded with the current UI engine and connected before its tab is
            // appended.
            NetworkScanView = new EmbeddedNetworkScanView(true) {Visible = true};
            NetworkScanView.LoadEngine(EngineCurrencyManager.CurrentUIEngine);
            
            var footer = new TabHeader(UIResources.lblNetworkScan, 
                ImageResources.GetSvgSmallImage(SvgNames.ImportNetworkScan, ImagePaletteType.Neutral), true)
            {
                OnClose = () =>
                {
                    // Closing disconnects the scan, removes and disposes its page and clears the
                    // property, so the next call builds a new scan.
                    NetworkScanView.Disconnect();

                    MainTabContainer?.Remove(NetworkScanView);
                    NetworkScanView.Dispose();
                    NetworkScanView = null;
                },
            };
            NetworkScanView.Connect();
            MainTabContainer.CurrentPage = MainTabContainer.AppendPage(NetworkScanView, footer);
        }
        else
        {
            // An existing scan page is found by type in the main notebook and selected.
            foreach (var child in MainTabContainer.Children)
            {
                if (child is EmbeddedNetworkScanView networkScanView)
                {
                    MainTabContainer.CurrentPage = MainTabContainer.PageNum(networkScanView);
                    break;
                }
            }
        }
    }
    
    public static void FocusSharedConnectionLogs()
    {
        if (SharedConnectionLogsView == null)
        {
            // Built on the current UI engine. Its close handler removes and disposes the page and
            // clears the property so it can be recreated.
            SharedConnectionLogsView = new EmbeddedSharedConnectionLogsView(EngineCurrencyManager.CurrentUIEngine){Visible = true};
            
            var footer = new TabHeader(UIResources.lblActivityLogs, ImageResources.GetSvgSmallImage(SvgNames.SharedLog, ImagePaletteType.Neutral), true)
            {
                OnClose = () =>
                {
                    MainTabContainer?.Remove(SharedConnectionLogsView);
                    SharedConnectionLogsView.Dispose();
                    SharedConnectionLogsView = null;
                },
            };

            var index = MainTabContainer.AppendPage(SharedConnectionLogsView, footer);
            MainTabContainer.CurrentPage = index;
        }
        else
        {
            // An existing logs page is found by type in the main notebook and selected.
            foreach (var child in MainTabContainer.Children)
            {
                if (child is EmbeddedSharedConnectionLogsView sharedConnectionLogsView)
                {
                    var pageNumber = MainTabContainer.PageNum(sharedConnectionLogsView);
                    MainTabContainer.CurrentPage = pageNumber;
                    break;
                }
            }
        }
    }
  
    
    public static void focusDocumentation()
    {
    }

    public static void OpenDashboard()
    {
        // The dashboard is shown only when its option is enabled.
        if(!OptionManager.Options.ShowDashboardSectionPane)
            return;
        
        if(Dashboard == null)
            Dashboard = new EmbeddedDashboardView(){NoShowAll = true};

        // The dashboard is inserted at index 0 only when unparented, so repeated calls do not add
        // it twice. Page 0 is then selected.
        if (Dashboard.Parent == null)
        {
            MainTabContainer?.InsertPage(Dashboard, new TabHeader(UIResources.lblDashboard,
                ImageResources.GetSvgSmallImage(SvgNames.Dashboard, ImagePaletteType.Neutral), false), 0);
        }

        if (MainTabContainer != null)
        {
            MainTabContainer.CurrentPage = 0;
        }
    }

    public static void OpenThumbnailOverview()
    {
        // Each call creates a new overview and inserts it at index 1, after the dashboard's slot.
        ThumbnailOverview = new EmbeddedThumbnailOverview{Visible = true};
        var tabTitle = UIResources.gbThumbnailsOverview;
        
        MainTabContainer.InsertPage(ThumbnailOverview, new TabHeader(tabTitle,
            ImageResources.GetSvgSmallImage(SvgNames.Thumbnails, ImagePaletteType.Neutral), false), 1);
    }

    public static void OpenUpdateAvailable(Version newVersion, string versionHistoryUrl, bool includeBeta, bool autoOpen = true)
    {
        // An existing update view is selected through SelectPage, which matches by type.
        if (UpdateAvailableView != null)
        {
            SelectPage(UpdateAvailableView);
        }
        else
        {
            UpdateAvailableView = new EmbeddedUpdateAvailableView(newVersion, versionHistoryUrl, includeBeta){Visible = true};
            // Both destruction and the close button remove the page and clear the property, so a
            // later call builds a new view.
            UpdateAvailableView.Destroyed += (sender, args) =>
            {
                MainTabContainer.Remove(UpdateAvailableView);
                UpdateAvailableView = null;
            };
            var tabTitle = UIResources.gbUpdateAvailable;
            MainTabContainer.InsertPage(UpdateAvailableView, new TabHeader(tabTitle,
                ImageResources.GetSvgSmallImage(SvgNames.CheckVersion, ImagePaletteType.Neutral), true)
            {
                OnClose = () =>
                {
                    MainTabContainer?.Remove(UpdateAvailableView);
                    UpdateAvailableView.Dispose();
                    UpdateAvailableView = null;
                },
            }, 1);

            // With autoOpen false, the tab is added but not selected.
            if (autoOpen)
                SelectPage(UpdateAvailableView);
        }
    }

    public static void OpenEmbeddedLogView() // In the main tab container, not in an opened connection
    {
        // An existing log view is selected; otherwise one is created, inserted at index 1 and
        // selected.
        if (LogFileView != null)
        {
            SelectPage(LogFileView);
        }
        else
        {
            LogFileView = new EmbeddedLogFileView{Visible = true};
            
            var tabTitle = UIResources.lblApplicationLogs;

            TabHeader header = new TabHeader(tabTitle, ImageResources.GetSvgSmallImage(SvgNames.ViewApplicationLog,
                                                           ImagePaletteType.Neutral), true)
            {
                OnClose = CloseEmbeddedLogsView
            };

            MainTabContainer.InsertPage(LogFileView, header, 1);
            MainTabContainer.CurrentPage = 1;
        }
    }

    public static void SelectPage(Widget w)
    {
        // Selects by runtime type, not by instance, so the first page of the same type wins.
        SelectPage(w.GetType());
    }

    public static void SelectPage(Type type)
    {
        foreach (var child in MainTabContainer.Children)
        {
            // Only an exact type match counts; a subclass does not. The first match is selected.
            if (child.GetType() != type)
                continue;

            var pageNumber = MainTabContainer.PageNum(child);
            MainTabContainer.CurrentPage = pageNumber;
            break;
        }
    }
    
    public static void OpenEmbeddedForm(ConnectionEngine engine, Connection currentConnection, Widget widget)
    {
        Widget embedded_widget;
        
        // For a settings window, only its embedded form is kept, and the window itself is
        // disposed.
        if (widget is BaseConnectionSettingsWindow connectionForm) 
        {
            embedded_widget = connectionForm.GetEmbeddedForm();
            connectionForm.Dispose();
        }
        else
        {
            embedded_widget = widget;
        }

        var frm = new EmbeddedFormView(embedded_widget, currentConnection);
        // Opens in undetermined mode. currentConnection is dereferenced here, so it must not be
        // null.
        Open(engine, currentConnection, frm, false, OpenConnectionMode.Undetermined, currentConnection.Undocked, currentConnection.GetSmallImage(engine));
    }

    public static void SetControlStates(ConnectionControlStates states)
    {
        // Only the dashboard receives the control-state update, and nothing happens when there is
        // no dashboard.
        Dashboard?.SetControlStates();
    }

    private static void CloseEmbeddedLogsView()
    {
        // The log view is removed and disposed. The property is cleared so OpenEmbeddedLogView
        // builds a new one.
        MainTabContainer?.Remove(LogFileView);
        LogFileView.Dispose();
        LogFileView = null;
    }
}
