namespace Daldevel.RemoteDesktopManager.Managers
{
    using System.Collections.Generic;
    using System.Linq;
    using global::Client.Utils;
    using global::Client.Views.Controls;
    using global::Client.Views.Embedded;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gtk;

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
            /// A view is undocked when its top-level window is one that GetUndockedWindow made.
            /// </summary>
            public static bool IsUndocked(global::Client.Interfaces.IEmbeddedView view)
            {
                return (view as Widget)?.Toplevel is Window window && undockedWindows.Contains(window);
            }
        }
    }
}
