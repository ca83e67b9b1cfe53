namespace Daldevel.RemoteDesktopManager.Managers
{
    using System.Collections.Generic;
    using System.Linq;
    using global::Client.Utils;
    using global::Client.Views.Controls;
    using global::Client.Views.Embedded;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gtk;
    using IPAMDashboard = global::Client.Interfaces.IPAMDashboard;

    /// <summary>
    /// The GTK windows' side of EmbeddedViewManager: the notebooks that hold the session tabs (the
    /// main window's and those of undocked windows) and the dashboard view. The manager itself is
    /// the macOS one, so these are static extension members, as UIManagerGtk is for UIManager.
    /// </summary>
    internal static class EmbeddedViewManagerGtk
    {
        private static readonly List<Notebook> tabContainers = new List<Notebook>();

        private static readonly List<Window> undockedWindows = new List<Window>();

        private static Notebook mainTabContainer;

        private static EmbeddedDashboardView dashboard;

        /// <summary>
        /// Picks the notebook whose window has focus and which holds the focused widget. It falls
        /// back to the main notebook when none matches, so the result is non-null once
        /// MainTabContainer is set.
        /// </summary>
        private static Notebook GetCurrentTabContainer()
        {
            return tabContainers.FirstOrDefault(n =>
            {
                var window = WidgetUtils.GetParentOfType<Window>(n);
                if (window != null && window.HasToplevelFocus && WidgetUtils.IsChildFocused(n))
                {
                    return true;
                }

                return false;
            }) ?? EmbeddedViewManager.MainTabContainer;
        }

        extension(EmbeddedViewManager)
        {
            public static EmbeddedDashboardView Dashboard
            {
                get => dashboard;
                set => dashboard = value;
            }

            /// <summary>
            /// The main window's notebook; it is also registered as a tab container.
            /// </summary>
            public static Notebook MainTabContainer
            {
                get => mainTabContainer;
                set
                {
                    mainTabContainer = value;
                    if (value != null)
                    {
                        EmbeddedViewManager.AddTabContainer(value);
                    }
                }
            }

            /// <summary>
            /// Registers a notebook that holds session tabs. A detachable tab dropped outside every
            /// notebook opens in a new undocked window at the drop point.
            /// </summary>
            public static void AddTabContainer(Notebook notebook)
            {
                // Registering the same notebook twice would attach the handler twice.
                if (tabContainers.Contains(notebook))
                {
                    return;
                }

                notebook.CreateWindow += (o, args) =>
                {
                    var undockedWindow = EmbeddedViewManager.GetUndockedWindow();

                    // The new window takes the page's size, so the detached tab keeps it.
                    undockedWindow.SetDefaultSize(args.Page.AllocatedWidth, args.Page.AllocatedHeight);
                    var dstBook = EmbeddedViewManager.InsertNewNotebookInWindow(undockedWindow);
                    undockedWindow.Move(args.X, args.Y);
                    undockedWindow.ShowAll();
                    args.RetVal = dstBook;
                };
                tabContainers.Add(notebook);
            }

            /// <summary>
            /// The session tab pages of every registered notebook (the main window's and those of
            /// undocked windows), notebook by notebook.
            /// </summary>
            public static TabPage[] TabPages => tabContainers.SelectMany(n => n.Children.OfType<TabPage>()).ToArray();

            public static Notebook GetTabContainerForView(BaseEmbeddedView view) =>
                tabContainers.FirstOrDefault(n => n.GetAllChildrenOfType<BaseEmbeddedView>().Any(v => v == view));

            public static TabHeader GetTabHeader(TabPage tabPage)
            {
                // The page must be inside a notebook: the header is its tab label.
                return ((Notebook)tabPage.Parent).GetTabLabel(tabPage) as TabHeader;
            }

            /// <summary>
            /// Creates and registers an undocked window. It disposes itself once its last child is
            /// removed, and closes the sessions inside when destroyed.
            /// </summary>
            public static Window GetUndockedWindow()
            {
                var undockedWindow = new Window(StaticResources.RemoteDesktopManager);
                undockedWindow.Removed += (_, _) =>
                {
                    if (undockedWindow.Children.Length == 0)
                    {
                        undockedWindow.Dispose();
                    }
                };
                undockedWindow.Destroyed += (sender, _) =>
                {
                    if (sender is not Window window)
                    {
                        return;
                    }

                    foreach (var notebook in window.GetAllChildrenOfType<Notebook>().ToArray())
                    {
                        // Closing a page removes it, so the pages are walked from the last one.
                        foreach (var index in Enumerable.Range(0, notebook.NPages).Reverse())
                        {
                            if (notebook.GetNthPage(index) is TabPage { EmbeddedView: { } view })
                            {
                                view.Disconnect();
                                view.ConnectionResult?.Disconnect();
                                view.Close();
                            }
                        }

                        tabContainers.Remove(notebook);
                    }

                    undockedWindows.Remove(window);
                };
                undockedWindows.Add(undockedWindow);
                return undockedWindow;
            }

            public static Notebook InsertNewNotebookInWindow(Window window)
            {
                // All session notebooks share the group name "sessions", which lets GTK drag tabs
                // between them.
                var notebook = new Notebook { GroupName = "sessions" };
                var pane = new AdvancedPaned(Orientation.Horizontal);
                pane.Add(notebook, true);
                window.Add(pane);

                // When the only tab is dragged out, the window is hidden so that no empty frame
                // stays on screen during the drag.
                notebook.DragBegin += (_, _) =>
                {
                    if (notebook.NPages == 1)
                    {
                        window.Hide();
                    }
                };
                EmbeddedViewManager.AddTabContainer(notebook);
                return notebook;
            }

            /// <summary>
            /// Drops a notebook that an undocked pane held (the main notebook and unregistered ones
            /// stay); the pane that wrapped it goes with it.
            /// </summary>
            public static void RemoveTabContainer(Notebook notebook)
            {
                if (notebook == mainTabContainer || !tabContainers.Contains(notebook))
                {
                    return;
                }

                if (notebook.Parent?.Parent.Parent is AdvancedPanedChild child && child.Parent is AdvancedPaned paned)
                {
                    paned.ReorderChildren();
                    paned.Remove(child);
                }

                tabContainers.Remove(notebook);
                notebook.Unparent();
                notebook.Dispose();
            }

            /// <summary>
            /// Shows or hides the drop zones of the panes that hold the session notebooks, while a tab is dragged.
            /// </summary>
            public static void ToggleDragAndDrop(bool value)
            {
                foreach (var paned in tabContainers.Select(n => n.GetParentOfType<AdvancedPaned>()))
                {
                    if (value)
                    {
                        paned.EnableDragAndDrop();
                    }
                    else
                    {
                        paned.DisableDragAndDrop();
                    }
                }
            }

            public static bool IsUndocked(Window window)
            {
                return undockedWindows.Contains(window);
            }

            /// <summary>
            /// Closes a GTK session view: it is disconnected and torn down, the entry is checked in
            /// when set to, and the tab page holding the view leaves its notebook.
            /// </summary>
            public static void Close(global::Client.Interfaces.IEmbeddedView view)
            {
                if (view == null)
                    return;

                view.Disconnect();
                view.ConnectionResult?.Disconnect();

                if (view.Connection != null)
                {
                    ActionManager.CheckInAutomatically(view.Connection, view.Engine);

                    if (ConnectionStateManager.IsRunningElsewhere(view.Connection))
                        ConnectionStateManager.RefreshConnectionStates(view.Engine);
                }

                view.EmbeddedContainer = null;
                view.Terminate();
                view.Close();

                foreach (var notebook in tabContainers.ToArray())
                {
                    // Removing a page renumbers the later ones, so the pages are walked from the last one.
                    foreach (var index in Enumerable.Range(0, notebook.NPages).Reverse())
                    {
                        if (notebook.GetNthPage(index) is TabPage page && ReferenceEquals(page.EmbeddedView, view))
                        {
                            notebook.RemovePage(index);
                        }
                    }
                }

                // A view opened through a secure gateway keeps its own opened-connection entry.
                if (view.Connection != null && !string.IsNullOrEmpty(view.Connection.VPN.SecureGatewayOpenedConnectionID))
                    OpenedConnectionManager.Close(new System.Guid(view.Connection.VPN.SecureGatewayOpenedConnectionID));

                OpenedConnectionManager.UpdateOpenedConnections();
            }

            /// <summary>
            /// A view is undocked when its top-level window is one that GetUndockedWindow made.
            /// </summary>
            public static bool IsUndocked(global::Client.Interfaces.IEmbeddedView view)
            {
                return (view as Widget)?.Toplevel is Window window && undockedWindows.Contains(window);
            }

            /// <summary>
            /// Lists only dashboards that report Ready, so callers never get one still loading.
            /// </summary>
            public static IPAMDashboard[] ActivePamDashboards => EmbeddedViewManager.Children.Where(c => c.EmbeddedView is IPAMDashboard && ((IPAMDashboard)c.EmbeddedView).Ready).Select(c => (IPAMDashboard)c.EmbeddedView).ToArray();

            public static void RefreshDashboard(IConnectionSource source)
            {
                EmbeddedViewManager.Dashboard?.RefreshDashboard(source);
            }

            /// <summary>
            /// Saves what the dashboard's current view holds unsaved (its documentation editor), before the
            /// selection changes.
            /// </summary>
            public static void SaveCurrentEmbeddedForms()
            {
                EmbeddedViewManager.Dashboard?.SaveCurrentView();
            }

            public static void ConnectionDidChange(IConnectionSource source)
            {
                // Each phase is timed separately. The stopwatch may be null, hence the
                // null-conditional disposes.
                var sw = DebugStopwatchManager.Create("LoadConnectionDetails");
                try
                {
                    RefreshDashboard(source);
                }
                finally
                {
                    sw?.Dispose();
                }

                sw = DebugStopwatchManager.Create("Finally");
                try
                {
                    UIManager.FrmMain.SetControlStates();
                }
                finally
                {
                    sw?.Dispose();
                }
            }

            public static bool IsConnectionFocused(Business.Connection connection)
            {
                if (GetCurrentTabContainer().CurrentPageWidget is global::Client.Interfaces.IFormConnectionContainer container && container.IsConnected)
                {
                    return container.EmbeddedView?.Connection == connection;
                }

                return false;
            }

            /// <summary>
            /// The navigation views' form. The built dashboard reads the engine from its source, so
            /// this hands on to the source form.
            /// </summary>
            public static void ConnectionDidChange(ConnectionEngine engine, IConnectionSource source) => ConnectionDidChange(source);

            public static void OpenDashboard()
            {
                if (!OptionManager.Options.ShowDashboardSectionPane)
                {
                    return;
                }

                // The dashboard is reused across calls. It is only re-inserted, always at position 0,
                // when it has been detached (see CloseDashboard).
                if (EmbeddedViewManager.Dashboard == null)
                {
                    EmbeddedViewManager.Dashboard = new EmbeddedDashboardView { Visible = true };
                }

                if (EmbeddedViewManager.Dashboard.Parent == null)
                {
                    EmbeddedViewManager.MainTabContainer?.InsertPage(EmbeddedViewManager.Dashboard, new TabHeader(UIResources.lblDashboard, ImageResources.RibbonDashboardSmall), position: 0);
                }

                if (EmbeddedViewManager.MainTabContainer != null)
                {
                    EmbeddedViewManager.MainTabContainer.CurrentPage = 0;
                }
            }
        }
    }
}
