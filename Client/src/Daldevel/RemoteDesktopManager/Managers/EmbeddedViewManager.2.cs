/*
 * Keeps track of the GTK tab pages that host embedded connection views and places them either in
 * the main notebook or in separate undocked windows. OpenInternal sets up and connects a view,
 * wraps it in a TabPage, decides between docked and undocked from the connection and the open
 * mode, and adds it to the shared children list. The Close overloads undo this: they disconnect
 * the view, remove its page from whichever registered notebook holds it, and drop it from that
 * list. Signal handlers attached in AddTabContainer keep pane drag-and-drop, tab detachment into
 * new windows and tree selection in step. The PAM dashboard, the log views and the update view are
 * kept in static properties, so each is created once and then refocused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Daldevel.Forms;
using Daldevel.IdentityModel.Extensions.Collections;
using Daldevel.Kernel;
using Daldevel.Kernel.Extensions.System;
using Daldevel.Kernel.Extensions.System.Collections.Generic;
using Daldevel.Kernel.Models;
using Daldevel.Kernel.Models.Pam;
using Daldevel.Kernel.Models.Pam.Entities;
using Daldevel.Kernel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Attributes;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Helpers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors.SRA;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Cli.Entities.CliSrv;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Models.UseCases;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.RouterClient.Services;
using Daldevel.Send.RemoteDesktop.Clients;
using Daldevel.Validation.Common.Extensions.System;
using Daldevel.Validation.Windows.Extensions.System;
using Gdk;
using Client.Interfaces;
using Client.Menus;
using Client.Models.Images;
using Client.Properties;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Embedded;
using Client.Views.Embedded.ConnectionSettings;
using Client.Views.Menus.Tools;
using Client.Windows;
using Gtk;
using Client.Windows.ConnectionSettings;
using Window = Gtk.Window;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class EmbeddedViewManager
    {
        /// <summary>
        /// Every notebook registered through AddTabContainer, including those inside undocked
        /// windows. Close and FocusEmbeddedView search all of them, because a page may have been
        /// dragged out of the main notebook.
        /// </summary>
        private static readonly List<Notebook> tabContainers = new List<Notebook>();
        /// <summary>
        /// Every TabPage opened by OpenInternal, in the order it was opened, including pages with
        /// hidden visibility that were never added to a notebook. The private Close removes entries
        /// from this list.
        /// </summary>
        private static readonly List<TabPage> children = new List<TabPage>();
        /// <summary>
        /// Windows created by GetUndockedWindow. A window stays here until its Destroyed handler
        /// removes it, and IsUndocked and FocusEmbeddedView use this list to tell undocked windows
        /// from other toplevels.
        /// </summary>
        private static readonly List<Window> undockedWindows = new List<Window>();

        #region Properties

        /// <summary>
        /// Returns a snapshot array rather than the list itself, so loops that call Close, which
        /// removes from children, do not change the collection they are iterating.
        /// </summary>
        public static TabPage[] Children => children.ToArray();

        public static Connection CurrentConnection
        {
            get
            {
                // Gives a connection only when the current page's view reports IsConnected. A tab
                // that is still connecting or has failed yields null.
                return UIManager.FrmMain == null ? null : CurrentEmbeddedForm?.IsConnected == true ? CurrentEmbeddedForm.Connection : null;
            }
        }

        public static TabPage CurrentEmbeddedForm
        {
            get
            {
                if (UIManager.FrmMain == null)
                {
                    return null;
                }

                // The matching is done by reference against CurrentEmbeddedView. When several
                // pages share one view, the first page in opening order wins.
                foreach (var child in Children)
                {
                    if (child.EmbeddedView == CurrentEmbeddedView)
                    {
                        return child;
                    }
                }

                return null;
            }
        }

        public static IEmbeddedView CurrentEmbeddedView
        {
            get
            {
                if (UIManager.FrmMain == null)
                {
                    return null;
                }

                var foundNotebook = GetCurrentTabContainer();
                // When the dashboard page is selected, the view shown inside the dashboard counts
                // as current, not the dashboard widget itself.
                if (foundNotebook.CurrentPageWidget is EmbeddedDashboardView embeddedDashboardView)
                {
                    return embeddedDashboardView.CurrentView as IEmbeddedView;
                }

                return (foundNotebook.CurrentPageWidget as TabPage)?.EmbeddedView;
            }
        }

        public static IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected
        {
            get
            {
                var list = new List<IEmbeddedConnectionConnected>();
                foreach (var child in Children)
                {
                    // Pages whose view has no connection, such as report or log views, are left
                    // out even when flagged as connected.
                    if (child.Connection != null && child.IsConnected)
                    {
                        list.Add(child);
                    }
                }

                return list.ToArray();
            }
        }

        public static bool HasOpenedConnections => children.Any(embeddedContainer => embeddedContainer.IsConnected);

        public static Notebook MainTabContainer { get; set; }

        #endregion

        public static void AddTabContainer(Notebook notebook)
        {
            // Without this guard, a second registration would attach every handler twice. For
            // example, SwitchPage would then select the tree item twice.
            if (tabContainers.Contains(notebook))
            {
                return;
            }

            notebook.DragBegin += (_, _) => ToggleDragAndDrop(true);
            notebook.DragEnd += (_, _) => ToggleDragAndDrop(false);
            // GTK raises CreateWindow when a detachable tab is dropped outside every notebook in
            // its group. Returning the new notebook in RetVal tells GTK to move the page into it,
            // and the window is sized from the page's current allocation and placed at the drop
            // point.
            notebook.CreateWindow += (_, args) =>
            {
                foreach (var tabContainer in tabContainers)
                {
                    // Turns off pane drag-and-drop in every registered container first, because
                    // the drag that ends in a new window never reaches the paned drop targets.
                    var advancedPaned = WidgetUtils.GetParentOfType<AdvancedPaned>(tabContainer);
                    advancedPaned?.DisableDragAndDrop();
                }

                var window = GetUndockedWindow();
                window.SetDefaultSize(args.Page.AllocatedWidth, args.Page.AllocatedHeight);
                var newNotebook = InsertNewNotebookInWindow(window);
                window.Move(args.X, args.Y);
                window.ShowAll();
                args.RetVal = newNotebook;
            };
            notebook.SwitchPage += (o, _) =>
            {
                var notebook = (Notebook)o;
                // Syncs the connection tree to the newly selected tab, but only when the
                // auto-focus option is on and the user is not already focused on a connection. The
                // ID check below skips the selection when the tree already shows that connection,
                // so the tree is not reselected again and again.
                if (!OptionManager.Options.AutoFocusItemOnTabSelect)
                {
                    return;
                }

                if (UIService.FrmMain == null)
                {
                    return;
                }

                if (IsConnectionFocused(UIService.FrmMain.CurrentConnection))
                {
                    return;
                }

                if (notebook.CurrentPageWidget is not IFormConnectionContainer conn)
                {
                    return;
                }

                var uiCoID = UIService.FrmMain.TreeSource.CurrentConnection?.ID;
                var conID = conn.EmbeddedView?.Connection?.ID;
                if (uiCoID == conID)
                {
                    return;
                }

                if (conn.EmbeddedView != null)
                {
                    UIService.FrmMain.SelectConnection(conn.EmbeddedView.Connection);
                }
            };
            tabContainers.Add(notebook);
        }

        public static Boolean CanUnhideConnection(Connection connection)
        {
            // Returns false for every connection, so callers never offer to unhide.
            return false;
        }

        /// <summary>
        /// Performs a full close of a view. It raises the before-disconnect event, disconnects the
        /// view and its connection result, checks the connection back in automatically, refreshes
        /// states when the connection also runs elsewhere, and then tears down the view and every
        /// page that hosts it.
        /// </summary>
        public static void Close(IEmbeddedView view)
        {
            if (view == null)
            {
                return;
            }

            EventManager.ExecuteOnBeforeDisconnect(view.Connection);
            view.Disconnect();
            view.ConnectionResult?.Disconnect();
            if (view.Connection != null)
            {
                ActionManager.CheckInAutomatically(EngineCurrencyManager.DataSourceEngine.FindConnection(view.Connection.ID), null);
                if (ConnectionStateManager.IsRunningElsewhere(view.Connection))
                {
                    ConnectionStateManager.RefreshConnectionStates();
                }
            }

            // Clears the singleton PAM dashboard reference, so the next FocusPamDashboard call
            // builds a new view instead of trying to focus one that is closed.
            if (view == PamDashboardView)
            {
                PamDashboardView = null;
            }

            // Detaches the container from the view before Terminate and Close, so that later steps
            // of the view's shutdown no longer see the page that is about to be disposed.
            view.EmbeddedContainer = null;
            view.Terminate();
            view.Close();
            foreach (var child in Children)
            {
                if (child.EmbeddedView == view)
                {
                    Close(child, false);
                }
            }

            // Connections opened through a secure gateway keep the opened-connection ID as a
            // string. That ID is parsed as a Guid and closed as well, so the gateway session ends
            // along with the view.
            if (view.Connection != null && !string.IsNullOrEmpty(view.Connection.VPN.SecureGatewayOpenedConnectionID))
            {
                OpenedConnectionManager.Close(new Guid(view.Connection.VPN.SecureGatewayOpenedConnectionID));
            }

            OpenedConnectionManager.UpdateOpenedConnections();
            RefreshDashboard(UIManager.FrmMain.TreeSource);
        }

        /// <summary>
        /// Lighter close path used by containers. It skips containers that refuse to close, and
        /// unlike the view overload it does not raise the before-disconnect event or check the
        /// connection in. Any exception is logged silently instead of reaching the caller.
        /// </summary>
        public static void Close(IFormConnectionContainer childForm)
        {
            if (childForm == null || childForm.CanClose == false)
            {
                return;
            }

            try
            {
                var frame = childForm.EmbeddedView;
                frame.Disconnect();
                frame.ConnectionResult?.Disconnect();
                frame.Terminate();
                frame.Close();
                // Only TabPage containers are registered in the notebooks and the children list.
                // Other container types get their view closed but no page removal.
                if (childForm is TabPage embeddedContainer)
                {
                    Close(embeddedContainer, false);
                }

                OpenedConnectionManager.UpdateOpenedConnections();
                RefreshDashboard(UIManager.FrmMain.TreeSource);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);
            }
        }

        /// <summary>
        /// Removes and disposes every page without disconnecting its view. Because the try wraps
        /// the whole loop, an exception on one page leaves the pages after it open.
        /// </summary>
        public static void CloseAllEmbeddedView()
        {
            try
            {
                foreach (var child in Children)
                {
                    Close(child, false);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        public static void Duplicate(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // A connection whose type has no registered descriptor is ignored rather than passed
            // to OpenConnection.
            ConnectionTypeDescriptor cte = ConnectionTypeService.Find(connection);
            if (cte == null)
            {
                return;
            }

            ConnectionManager.OpenConnection(connection, OpenConnectionMode.Duplicate);
        }

        public static void FocusDocumentation()
        {
        }

        public static void FocusDashboard()
        {
            if (Dashboard == null)
            {
                return;
            }

            // Searches only the main notebook, so a dashboard that is not hosted there is left
            // unfocused.
            foreach (var widget in MainTabContainer.Children)
            {
                if (widget is EmbeddedDashboardView embeddedDashboardView)
                {
                    var num = MainTabContainer.PageNum(embeddedDashboardView);
                    MainTabContainer.CurrentPage = num;
                    return;
                }
            }
        }

        /// <summary>
        /// Focus an embedded view for witch the predicate will return true for the given parameter
        /// </summary>
        public static bool FocusEmbeddedView(Predicate<IFormConnectionContainer> containerViewPredicate)
        {
            // Selects the first page in the notebook that satisfies the predicate, gives its
            // content focus, and reports whether a match was found.
            bool tryFindAndFocus(Notebook notebook)
            {
                foreach (var child in notebook.Children)
                {
                    if (child is TabPage tabPage && containerViewPredicate(tabPage))
                    {
                        notebook.CurrentPage = notebook.PageNum(tabPage);
                        tabPage.EmbeddedView.FocusContent();
                        return true;
                    }
                }

                return false;
            }

            // The main notebook is tried first and wins outright, because its window is the main
            // form and needs no presenting.
            if (tryFindAndFocus(MainTabContainer))
            {
                return true;
            }

            // Where runs tryFindAndFocus lazily, container by container, so a matching page is
            // selected in each container it meets. Only a match inside a registered undocked
            // window returns true and raises that window. A match in any other secondary notebook
            // selects the page but the search goes on, and it ends with false if no undocked match
            // follows.
            foreach (var tabContainer in tabContainers.Where(tryFindAndFocus))
            {
                var window = WidgetUtils.GetParentOfType<Window>(tabContainer);
                if (window != null && undockedWindows.Contains(window))
                {
                    window.PresentWithTime((uint)Environment.TickCount);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Precedence is an explicit tab title, then the group-qualified ToString when
        /// ShowGroupInTabTitle is set, then the formatted name. For example, a RootGroup whose
        /// formatted name is empty gets the root label, while an empty name on any other type stays
        /// empty.
        /// </summary>
        public static string GetConnectionTabTitle(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(connection.TabTitle))
            {
                return connection.TabTitle;
            }

            if (OptionManager.Options.ShowGroupInTabTitle)
            {
                return connection.ToString();
            }

            return string.IsNullOrEmpty(connection.GetNameFormatted()) && connection.ConnectionType == ConnectionType.RootGroup ? UIResources.lblRoot : connection.GetNameFormatted();
        }

        public static IEmbeddedView GetEmbeddedView(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // Matches by connection ID rather than by reference. Duplicated sessions share an ID,
            // so the page opened first is the one returned.
            return children.FirstOrDefault(c => c.Connection != null && c.Connection.ID == connection.ID)?.EmbeddedView;
        }

        public static IEmbeddedView GetEmbeddedView(EmbeddedConnectionResult embeddedConnectionResult)
        {
            return (embeddedConnectionResult.EmbeddedContainer as IFormConnectionContainer)?.EmbeddedView;
        }

        public static TabHeader GetTabHeader(TabPage tabPage)
        {
            // Requires the page to sit directly in a Notebook. A page that is unparented or
            // otherwise parented makes this cast fail.
            return ((Notebook)tabPage.Parent).GetTabLabel(tabPage) as TabHeader;
        }

        public static Window GetUndockedWindow()
        {
            var undockedWindow = new Window(StaticResources.RemoteDesktopManager);
            // Disposes the window once its last child is removed, for example when its only
            // notebook's pane has been taken out.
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

                foreach (var notebook in WidgetUtils.GetAllChildrenOfType<Notebook>(window))
                {
                    // Closes pages from the last index down to 0, because each Close removes a
                    // page and would shift the indices of pages after it.
                    foreach (var index in Enumerable.Range(0, notebook.NPages).Reverse())
                    {
                        if (notebook.GetNthPage(index) is TabPage embeddedContainer)
                        {
                            Close(embeddedContainer.EmbeddedView);
                        }
                    }
                }

                if (undockedWindows.Contains(window))
                {
                    undockedWindows.Remove(window);
                }
            };
            undockedWindows.Add(undockedWindow);
            return undockedWindow;
        }

        public static Notebook InsertNewNotebookInWindow(Window window)
        {
            // Every notebook created here uses the same group name. GTK only lets tabs be dragged
            // between notebooks of the same group, which is what lets tabs move between the main
            // area and undocked windows.
            var notebook = new Notebook { GroupName = "sessions" };
            var pane = new AdvancedPaned(Orientation.Horizontal);
            pane.Add(notebook, true);
            window.Add(pane);
            notebook.DragBegin += (_, _) =>
            {
                // Hides the window while its only tab is being dragged, since dragging that page
                // out leaves the window empty.
                if (notebook.NPages == 1)
                {
                    window.Hide();
                }
            };
            // Registering here attaches the shared drag, detach and switch handlers, so tabs in
            // undocked windows behave like tabs in the main area.
            AddTabContainer(notebook);
            return notebook;
        }

        public static bool IsUndocked(Window window)
        {
            return undockedWindows.Contains(window);
        }

        public static bool IsUndocked(IEmbeddedView view)
        {
            // Uses the widget's toplevel, so a view nested anywhere inside an undocked window
            // counts, while a view that is not a Widget counts as docked.
            var window = (view as Widget)?.Toplevel as Window;
            return window != null && undockedWindows.Contains(window);
        }

        public static IForm Open(Connection connection, IEmbeddedView frame, bool isConnected, OpenConnectionMode openConnectionMode, bool undocked, Daldevel.Drawing.Image image, bool isEmbeddedConnection = true)
        {
            // The disabler lives for the whole of OpenInternal and is disposed even if opening
            // throws.
            using (new SetControlStatesDisabler())
            {
                return OpenInternal(frame, connection, isConnected, openConnectionMode, image, isEmbeddedConnection);
            }
        }

        public static void OpenEmbeddedMenu(Notebook notebook)
        {
            if (notebook.CurrentPageWidget is TabPage tabPage)
            {
                var menu = tabPage.EmbeddedView.GetEmbeddedMenu();
                // Refreshes the menu's action buttons before showing it, so enabled states match
                // the tab at the moment of the right-click.
                menu?.RefreshActionButtons();
                if (menu == null)
                {
                    return;
                }

                menu.Popup();
            }
        }

        public static void TranslateDashboard()
        {
            // Requires Dashboard to be set.
            Dashboard.Translate();
        }

        public static void RemoveTabContainer(Notebook notebook)
        {
            // The main notebook is never removed, and unregistered notebooks are ignored, so
            // calling this twice is harmless.
            if (notebook == MainTabContainer || !tabContainers.Contains(notebook))
            {
                return;
            }

            // Walks three parents up from the notebook to reach the AdvancedPanedChild that wraps
            // it. Children are reordered on the owning AdvancedPaned before that child is removed.
            var pane = notebook.Parent?.Parent.Parent as AdvancedPanedChild;
            if (pane != null)
            {
                var parent = pane.Parent as Container as AdvancedPaned;
                if (parent != null)
                {
                    parent.ReorderChildren();
                    parent.Remove(pane);
                }
            }

            tabContainers.Remove(notebook);
            // Unregisters and unparents before disposing, so later searches of tabContainers never
            // touch a disposed notebook.
            notebook.Unparent();
            notebook.Dispose();
        }

        public static void ToggleDragAndDrop(bool value)
        {
            // Each registered container is expected to have an AdvancedPaned ancestor, since the
            // result is used without a null check.
            if (value)
            {
                foreach (var tabContainer in tabContainers)
                {
                    var advancedPaned = WidgetUtils.GetParentOfType<AdvancedPaned>(tabContainer);
                    advancedPaned.EnableDragAndDrop();
                }
            }
            else
            {
                foreach (var tabContainer in tabContainers)
                {
                    var advancedPaned = WidgetUtils.GetParentOfType<AdvancedPaned>(tabContainer);
                    advancedPaned.DisableDragAndDrop();
                }
            }
        }

        /// <summary>
        /// Does nothing until MainTabContainer has been set. The header's icon and close action
        /// depend on the view type: report viewers use their report image, server views use the
        /// remote process image, and all other views use the connection image and close through
        /// Close(IEmbeddedView).
        /// </summary>
        private static void AddTab(IFormConnectionContainer form)
        {
            if (MainTabContainer == null)
            {
                return;
            }

            var page = (TabPage)form;
            var targetIndex = -1;
            var header = form.EmbeddedView is EmbeddedReportViewerView reportViewerView
                ? new TabHeader(page.Title, reportViewerView.ReportDescriptor.ImageSmall, true) { OnClose = () => Close(reportViewerView) }
                : form.EmbeddedView is EmbeddedDaldevelServerView serverView
                    ? new TabHeader(page.Title, ImageResources.RibbonRemoteProcessSmall, true) { OnClose = () => Close(serverView) }
                    : new TabHeader(page.Title, form.EmbeddedView.Connection?.GetSmallImage(), true) { OnClose = () => Close(form.EmbeddedView) };
            header.ButtonPressEvent += (o, args) =>
            {
                // Button 3 is the right mouse button. The notebook is looked up at click time
                // because the tab may have been dragged to another notebook since it was created.
                if (args.Event.Button != 3)
                {
                    return;
                }

                OpenEmbeddedMenu(WidgetUtils.GetParentOfType<Notebook>(header));
            };
            page.Header = header;
            if (!string.IsNullOrEmpty(form.EmbeddedView.Connection?.Host))
            {
                header.TooltipText = form.EmbeddedView.Connection.Host;
            }

            // AppendPage returns the index of the new page, and that index is used to switch to
            // the tab straight away.
            targetIndex = MainTabContainer.AppendPage(page, header);
            MainTabContainer.SetTabDetachable(page, true);
            MainTabContainer.SetTabReorderable(page, true);
            MainTabContainer.ShowAll();
            MainTabContainer.CurrentPage = targetIndex;
        }

        /// <summary>
        /// Each undocked page gets its own new notebook inside the given window. This path reads
        /// Connection without a null check for every view type except report viewers. Unlike
        /// AddTab, a plain connection view closes through ActionManager.CloseConnection, and the
        /// tab is made detachable but not reorderable.
        /// </summary>
        private static void AddUndocked(IFormConnectionContainer form, Window window)
        {
            var page = (TabPage)form;
            var header = form.EmbeddedView is EmbeddedReportViewerView reportView
                ? new TabHeader(page.Title, reportView.ReportDescriptor.ImageSmall, true) { OnClose = () => Close(reportView) }
                : form.EmbeddedView is EmbeddedFormView embeddedFormView
                    ? new TabHeader(page.Title, form.EmbeddedView.Connection.GetSmallImage(), true) { OnClose = () => Close(embeddedFormView) }
                    : new TabHeader(page.Title, form.EmbeddedView.Connection.GetSmallImage(), true) { OnClose = () => ActionManager.CloseConnection(form.EmbeddedView.Connection) };
            page.Header = header;
            page.Header.ButtonPressEvent += (_, args) =>
            {
                if (args.Event.Button != 3)
                {
                    return;
                }

                OpenEmbeddedMenu(WidgetUtils.GetParentOfType<Notebook>(page.Header));
            };
            if (!string.IsNullOrEmpty(form.EmbeddedView.Connection?.Host))
            {
                page.Header.TooltipText = form.EmbeddedView.Connection.Host;
            }

            var notebook = InsertNewNotebookInWindow(window);
            notebook.AppendPage(page, page.Header);
            notebook.SetTabDetachable(page, true);
            window.ShowAll();
        }

        /// <summary>
        /// Removes the page from the first registered notebook that holds it, drops it from
        /// children, tells the thumbnail manager the view is gone, marks the page disconnected and
        /// disposes it. It does not disconnect the view itself; the public Close overloads do that
        /// before calling here.
        /// </summary>
        private static void Close(TabPage embeddedContainer, bool batch = false)
        {
            if (embeddedContainer == null)
            {
                return;
            }

            if (embeddedContainer.EmbeddedView.Connection != null && ConnectionStateManager.IsRunningElsewhere(embeddedContainer.EmbeddedView.Connection))
            {
                ConnectionStateManager.RefreshConnectionStates();
            }

            // Stops after the first notebook that held the page, since a widget has only one
            // parent.
            foreach (var tabContainer in tabContainers)
            {
                if (WidgetUtils.FindAndRemove(tabContainer, embeddedContainer))
                {
                    break;
                }
            }

            children.Remove(embeddedContainer);
            ThumbnailManager.ViewClosed(embeddedContainer.EmbeddedView);
            embeddedContainer.IsConnected = false;
            embeddedContainer.Dispose();
        }

        private static QueryTooltipHandler GetCustomTooltipHandler(IEmbeddedView embeddedView)
        {
            return (_, args) =>
            {
                var tooltip = args.Tooltip;
                tooltip.Icon = embeddedView.Connection?.GetSmallImage();
                // A custom tooltip set on the view takes precedence. Otherwise the connection host
                // is used, and an empty string when there is no connection.
                tooltip.Text = string.IsNullOrEmpty(embeddedView.CustomTooltip) ? embeddedView.Connection?.Host ?? string.Empty : embeddedView.CustomTooltip;
            };
        }

        #region Widgets

        /// <summary>
        /// Singleton views follow one pattern: a null property means the view is not open, so the
        /// focus methods create it; a non-null property means they select the existing page
        /// instead.
        /// </summary>
        public static EmbeddedSharedConnectionLogsView SharedConnectionLogsView { get; set; }

        public static EmbeddedBRAROVANPamDashboardView PamDashboardView { get; set; }

        public static EmbeddedDashboardView Dashboard { get; set; }

        private static EmbeddedAdministrationLogsView AdministrationLogsView { get; set; }

        private static EmbeddedUpdateAvailableView UpdateAvailableView { get; set; }

        public static void CloseDashboard()
        {
            WidgetUtils.SwitchParent(Dashboard, null);
        }

        /// <summary>
        /// Setup and Connect must both succeed before the page is placed anywhere. On failure,
        /// Close(page) finds the page in no notebook and not in children, so it only disposes it,
        /// and null is returned.
        /// </summary>
        private static IForm OpenInternal(IEmbeddedView frame, Connection connection, bool isConnected, OpenConnectionMode openConnectionMode, Daldevel.Drawing.Image image, bool isEmbeddedConnection)
        {
            if (image == null && connection != null)
            {
                image = ImageManager.GetSmallImage(connection);
            }

            var page = new TabPage(frame) { IsConnected = isConnected, OpenConnectionMode = openConnectionMode };
            if (!frame.Setup(connection, openConnectionMode))
            {
                Close(page);
                return null;
            }

            if (!frame.Connect())
            {
                Close(page);
                return null;
            }

            // && binds tighter than ||. A page goes undocked when the connection is marked
            // Undocked and is not being duplicated, or when the mode is AddToCurrentWindow or
            // Undocked. For example, duplicating an undocked connection opens it as a tab in the
            // main area.
            var undocked = (connection?.Undocked ?? false) && openConnectionMode != OpenConnectionMode.Duplicate || (openConnectionMode == OpenConnectionMode.AddToCurrentWindow || openConnectionMode == OpenConnectionMode.Undocked);
            var needToSetFullscreen = false;
            if (undocked)
            {
                var window = GetUndockedWindow();
                // Window size is chosen in this order: fill modes maximize; Fullscreen or
                // AddToCurrentWindow defer a fullscreen toggle until the view is placed; otherwise
                // the RDP width and height are used when both are positive, with 800 by 600 as the
                // fallback.
                var shouldMaximize = connection is { ScreenSize: ScreenSize.FillMainWindow or ScreenSize.FillAllScreens };
                if (shouldMaximize)
                {
                    window.Maximize();
                }
                else if (connection?.ScreenSize == ScreenSize.Fullscreen || openConnectionMode == OpenConnectionMode.AddToCurrentWindow)
                {
                    needToSetFullscreen = true;
                }
                else if ((connection?.RdpScreenWidth ?? 0) > 0 && (connection?.RdpScreenHeight ?? 0) > 0)
                {
                    window.SetDefaultSize(connection.RdpScreenWidth, connection.RdpScreenHeight);
                }
                else
                {
                    window.SetDefaultSize(800, 600);
                }

                if (connection != null)
                {
                    var screen = ScreenHelperService.GetDestinationScreen(connection.DisplayMonitor);
                    double destScreenLeft = screen.Bounds.Left;
                    double destScreenTop = screen.Bounds.Top;
                    double destScreenRight = screen.Bounds.Right;
                    double destScreenBottom = screen.Bounds.Bottom;
                    // For RDP types with Centered set, the window's top-left is offset so the
                    // requested size sits in the middle of the destination screen. For example, a
                    // screen from 0 to 1920 with a width of 1280 gives a left of 0 + (1920 - 1280)
                    // / 2 = 320. Other types are placed at the screen's top-left.
                    if ((connection.ConnectionType == ConnectionType.RemoteDesktopApp || connection.ConnectionType == ConnectionType.RemoteDesktopServices))
                    {
                        if (connection.RDP.Centered)
                        {
                            if (connection.RdpScreenWidth > 0)
                            {
                                destScreenLeft += ((destScreenRight - destScreenLeft) - connection.RdpScreenWidth) / 2;
                            }

                            if (connection.RdpScreenHeight > 0)
                            {
                                destScreenTop += ((destScreenBottom - destScreenTop) - connection.RdpScreenHeight) / 2;
                            }
                        }
                    }

                    window.Move((int)destScreenLeft, (int)destScreenTop);
                }

                AddUndocked(page, window);
            }
            else if (frame.Connection?.Visibility != DefaultBoolean.Hide)
            {
                AddTab(page);
            }

            // The container is set on the view only after placement, which is after Setup and
            // Connect have already run.
            frame.EmbeddedContainer = page;
            children.Add(page);
            // Fullscreen is toggled only after the page is inside its window, and only for views
            // derived from BaseEmbeddedView.
            if (needToSetFullscreen && frame is BaseEmbeddedView baseEmbeddedView)
            {
                baseEmbeddedView.ToggleFullScreen(true);
            }

            ThumbnailManager.ViewOpened(frame);
            return page;
        }

        public static void FocusPamDashboard()
        {
            // The PAM dashboard needs a server data source that supports it. An unsupported server
            // shows an error, and any other data source returns silently.
            if (ConnectionManager.DataSource is RemoteDesktopManager.Business.DataSources.RDMSConnectionDataSource rdmsConDataSource)
            {
                if (!rdmsConDataSource.SupportPAMDashboard)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.ThisFeatureRequiresADaldevelServerVersionGreaterOrEqualThan, new Version(2022, 3, 0, 0)));
                    return;
                }
            }
            else
            {
                return;
            }

            if (PamDashboardView != null)
            {
                // An existing dashboard is refocused through the page search rather than opened a
                // second time.
                FocusEmbeddedView(container => container.EmbeddedView == PamDashboardView);
                return;
            }

            var dashboardView = new EmbeddedBRAROVANPamDashboardView(null, new PamDashboardManager(rdmsConDataSource.Pam), true);
            // The view is remembered only when Open succeeds, so a failed setup or connect leaves
            // PamDashboardView null and a later call tries again.
            if (Open(dashboardView.DashboardConnection, dashboardView, false, OpenConnectionMode.Normal, false, null) != null)
            {
                PamDashboardView = dashboardView;
            }
        }

        public static void FocusSharedConnectionLogs()
        {
            if (SharedConnectionLogsView == null)
            {
                SharedConnectionLogsView = new EmbeddedSharedConnectionLogsView(ConnectionManager.DataSourceID) { Visible = true };
                var header = new TabHeader(UIResources.gbActivityLogs, ImageResources.RibbonSharedLogSmall, true)
                {
                    OnClose = () =>
                    {
                        // Removing, disposing and nulling the view together lets the next call
                        // create a fresh logs view.
                        MainTabContainer?.Remove(SharedConnectionLogsView);
                        SharedConnectionLogsView.Dispose();
                        SharedConnectionLogsView = null;
                    }
                };
                var index = MainTabContainer.AppendPage(SharedConnectionLogsView, header);
                MainTabContainer.CurrentPage = index;
                return;
            }

            // Only the main notebook is searched, so a logs tab that has been dragged to another
            // notebook is not refocused from here.
            foreach (var widget in MainTabContainer.Children)
            {
                if (widget is EmbeddedSharedConnectionLogsView sharedLogView)
                {
                    var num = MainTabContainer.PageNum(widget);
                    MainTabContainer.CurrentPage = num;
                    return;
                }
            }
        }

        public static void FocusAdministrationLogs()
        {
            if (AdministrationLogsView != null)
            {
                SelectPage(AdministrationLogsView);
                return;
            }

            // Created lazily like the shared logs view. Closing the tab disposes it and clears the
            // property, so it can be rebuilt on the next call.
            AdministrationLogsView = new EmbeddedAdministrationLogsView { Visible = true };
            var header = new TabHeader(UIResources.gbAdministrationLogs, ImageResources.RibbonAdministrationLogSmall, true)
            {
                OnClose = () =>
                {
                    MainTabContainer?.Remove(AdministrationLogsView);
                    AdministrationLogsView.Dispose();
                    AdministrationLogsView = null;
                }
            };
            var index = MainTabContainer.AppendPage(AdministrationLogsView, header);
            MainTabContainer.CurrentPage = index;
        }

        public static void focusDocumentation()
        {
        }

        public static void OpenUpdateAvailable(Version newVersion, string versionHistoryUrl, bool includeBeta, bool autoOpen = true)
        {
            if (UpdateAvailableView != null)
            {
                SelectPage(UpdateAvailableView);
                return;
            }

            UpdateAvailableView = new EmbeddedUpdateAvailableView(newVersion, versionHistoryUrl, includeBeta) { Visible = true };
            // Clears the property and removes the tab when the widget is destroyed by some path
            // other than the header's close button.
            UpdateAvailableView.Destroyed += (_, _) =>
            {
                MainTabContainer.Remove(UpdateAvailableView);
                UpdateAvailableView = null;
            };
            var tabTitle = UIResources.gbUpdateAvailable;
            // Inserted at position 1, right after the first tab, rather than appended. With
            // autoOpen false the tab is added without being selected.
            MainTabContainer.InsertPage(UpdateAvailableView, new TabHeader(tabTitle, ImageResources.RibbonCheckVersionSmall, true)
            {
                OnClose = () =>
                {
                    MainTabContainer?.Remove(UpdateAvailableView);
                    UpdateAvailableView.Dispose();
                    UpdateAvailableView = null;
                }
            }, position: 1);
            if (autoOpen)
            {
                SelectPage(UpdateAvailableView);
            }
        }

        public static void OpenEmbeddedForm(Connection currentConnection, Widget widget)
        {
            Widget embeddedFormWidget;
            // For a settings window, only its embedded form widget is kept and the window itself
            // is disposed. Any other widget is hosted as it is.
            if (widget is BaseConnectionSettingsWindow connectionSettingWindow)
            {
                embeddedFormWidget = connectionSettingWindow.GetEmbeddedForm();
                connectionSettingWindow.Dispose();
            }
            else
            {
                embeddedFormWidget = widget;
            }

            var newEmbeddedForm = new EmbeddedFormView(embeddedFormWidget, currentConnection);
            // currentConnection is dereferenced here, so it must not be null. The view opens in
            // Normal mode, which OpenInternal still places undocked when the connection is marked
            // Undocked.
            Open(currentConnection, newEmbeddedForm, false, OpenConnectionMode.Normal, currentConnection.Undocked, currentConnection.GetSmallImage());
        }

        public static void SetControlStates()
        {
            // Does nothing while no dashboard exists.
            Dashboard?.SetControlStates();
        }

        #endregion
    }
}
