/*
 * Keeps a process-wide registry of the tab containers that host embedded views, whether in the
 * main window or in separate undocked windows, and opens, focuses, looks up and closes them. Open
 * routes a view into a new container through one of the OpenEmbedded overloads, which add it to
 * the shared container list, attach it to a tab host, and then run the view's Setup and Connect.
 * Close and CloseAllEmbeddedView undo this in the reverse order: they disconnect each view,
 * release any wrapped form, and remove the container or the whole undocked window through
 * CloseEmbedded and CloseUndocked. The active host, the dashboard pair and the lists of containers
 * and undocked windows are static state shared by all of these paths, and the current-connection
 * properties derive from the active host's active child.
 */
using Client;
using Client.RemoteDesktopManager;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Engines;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Remoting;
using RemoteDesktopManager;
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using System.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class EmbeddedViewManager
    {
        public delegate void OnActiveMdiHostChanged();
        /// <summary>
        /// Raised on every assignment to ActiveMdiHost, even when the same host is assigned again.
        /// </summary>
        public static event OnActiveMdiHostChanged ActiveMdiHostChanged;

        #region Variables

        /// <summary>
        /// Maps each wrapper view created by OpenEmbeddedForm to the form it hosts, so that Close
        /// can release that form together with the wrapper. Views opened any other way have no
        /// entry here.
        /// </summary>
        private static readonly Dictionary<IEmbeddedView, BaseViewController> _managedEmbeddedViews = new Dictionary<IEmbeddedView, BaseViewController>();
        /// <summary>
        /// Null means the main window is the active host; see ActiveMdiHost.
        /// </summary>
        private static ISplitableForm _activeMdiHost;
        /// <summary>
        /// Set together with _dashboard when the first dashboard frame is opened. CloseDashboard
        /// clears only _dashboard, so this controller survives and OpenDashboard can reuse it
        /// later.
        /// </summary>
        private static EmbeddedDashboardViewController _freEmbeddedDashboard;
        private static EmbeddedContainerViewController _dashboard;
        /// <summary>
        /// Filled by CreateUndockedContainerWindow and by OpenEmbedded when it creates a window;
        /// emptied one window at a time by CloseUndocked.
        /// </summary>
        private static readonly List<UndockedContainerWindowController> _undockedWindows = new List<UndockedContainerWindowController>();
        /// <summary>
        /// Every container created by either OpenEmbedded overload, in opening order, whether it is
        /// hosted in the main window or an undocked one. CloseEmbedded removes entries.
        /// </summary>
        private static readonly List<EmbeddedContainerViewController> Frms = new List<EmbeddedContainerViewController>();

        #endregion

        #region Properties

        public static IForm ActiveMdiChild
        {
            // Yields null when the host's active child does not implement IEmbeddedContainerView,
            // even if some other child is active.
            get => ActiveMdiHost?.ActiveMdiChild as IEmbeddedContainerView;
        }

        public static NSButton ActiveMdiChildButton
        {
            get => (ActiveMdiHost as IFormMac)?.ActiveMdiChildButton;
        }

        public static ISplitableForm ActiveMdiHost
        {
            // With no explicit host this falls back to the main window; it is null if the main
            // window does not implement ISplitableForm.
            get => _activeMdiHost ?? GlobalManager.MainForm as ISplitableForm;
            set
            {
                _activeMdiHost = value;
                ActiveMdiHostChanged?.Invoke();
            }
        }

        /// <summary>
        /// Returns a fresh copy on every read, so a caller can close containers, which removes them
        /// from Frms, while it holds an earlier array.
        /// </summary>
        public static EmbeddedContainerViewController[] Children => Frms.ToArray();

        public static int ConnectionCount
        {
            // The array is already limited to connected containers, so this equals its length at
            // the moment it is read.
            get => EmbeddedConnectionsConnected.Count(c => c.IsConnected);
        }

        public static Connection CurrentConnection
        {
            get
            {
                if (GlobalManager.MainForm == null)
                {
                    return null;
                }

                // A container that is active but not connected yields null, so Duplicate and
                // EditConnection do nothing for it.
                if (ActiveMdiChild is IEmbeddedContainerView embeddedContainerView && embeddedContainerView.IsConnected)
                {
                    return embeddedContainerView.Connection;
                }

                return null;
            }
        }

        public static IEnumerable<IToolStripMenuItem> CurrentContextualActions
        {
            get
            {
                if (CurrentEmbeddedView is IContextualActionProvider contextualActionProvider)
                {
                    // Control states are refreshed before the actions are read so that their
                    // enabled and checked states match the current view. With no provider this
                    // returns an empty sequence, never null.
                    contextualActionProvider.SetControlStates();
                    return contextualActionProvider.ContextualActions;
                }

                return Enumerable.Empty<IToolStripMenuItem>();
            }
        }

        public static IEmbeddedContainerView CurrentEmbeddedForm
        {
            get
            {
                if (GlobalManager.MainForm == null)
                {
                    return null;
                }

                if (ActiveMdiChild == null)
                {
                    return null;
                }

                return ActiveMdiChild as IEmbeddedContainerView;
            }
        }

        public static IEmbeddedView CurrentEmbeddedView
        {
            get
            {
                if (GlobalManager.MainForm == null) return null;

                // ActiveMdiChild is only typed as IForm here, so the child must also implement
                // IFormConnectionContainer to expose its view.
                var container = ActiveMdiChild as IFormConnectionContainer;
                if (container == null) return null;

                return container.EmbeddedView;
            }
        }

        public static IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected
        {
            get
            {
                var embeddedConnectionsConnected = new List<IEmbeddedConnectionConnected>();

                foreach (var tab in Children)
                {
                    // Containers without a connection, such as the dashboard tab, are left out
                    // even if they report being connected.
                    if (tab.Connection != null)
                        if (tab.IsConnected)
                        {
                            embeddedConnectionsConnected.Add(tab);
                        }
                }

                return embeddedConnectionsConnected.ToArray();
            }
        }

        public static EmbeddedDashboardViewController FreEmbeddedDashboard
        {
            get => _freEmbeddedDashboard;
            private set => _freEmbeddedDashboard = value;
        }

        public static EmbeddedContainerViewController FrmDashboard
        {
            get => _dashboard;
            private set => _dashboard = value;
        }

        public static bool HasOpenedConnections
        {
            get
            {
                // Unlike EmbeddedConnectionsConnected, this does not require a connection, so any
                // connected container counts.
                foreach (var tab in Children)
                {
                    if (tab.IsConnected)
                        return true;
                }

                return false;
            }
        }

        public static bool IsDashboardCurrent
        {
            // When no dashboard is open and no container view is active, both sides are null and
            // this returns true.
            get => CurrentEmbeddedForm == FrmDashboard;
        }

        internal static IEnumerable<UndockedContainerWindowController> UndockedWindows => _undockedWindows;

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing for a null container, for one whose view has no subviews yet, or for one
        /// that refuses to close. For each embedded view it notifies the view and then disconnects
        /// it. Next it closes its secure gateway session, releases any form registered by
        /// OpenEmbeddedForm, detaches the view from its container, terminates it, closes it and
        /// releases it. Only then is the container removed. Any exception is logged silently, and
        /// the steps after it are skipped.
        /// </summary>
        public static void Close(IFormConnectionContainer childForm)
        {
            if (childForm == null || childForm.View.Subviews.Length == 0 || !childForm.CanClose)
                return;

            // The disabler is disposed when the block exits, including after an exception has been
            // caught and logged.
            using (new SetControlStatesDisabler(true))
            {
                try
                {
                    foreach (var embeddedView in childForm.EmbeddedViews)
                    {
                        if (embeddedView == null)
                            continue;

                        embeddedView.Disconnecting();

                        if (embeddedView.ConnectionResult != null)
                            embeddedView.ConnectionResult.Disconnect();

                        if (embeddedView.Connection != null)
                            if (!string.IsNullOrEmpty(embeddedView.Connection.VPN.SecureGatewayOpenedConnectionID))
                                OpenedConnectionManager.Close(new System.Guid(embeddedView.Connection.VPN.SecureGatewayOpenedConnectionID));

                        if (_managedEmbeddedViews.ContainsKey(embeddedView))
                        {
                            var releasedPresenter = _managedEmbeddedViews[embeddedView].Release(); // destroy
                            bool remred = _managedEmbeddedViews.Remove(embeddedView);
                        }
                        
                        embeddedView.EmbeddedContainer = null;

                        embeddedView.Terminate();
                        
                        embeddedView.Close();

                        var embeddedViewRelease = embeddedView.Release();  // destroy embedded view
                    }

                    // An undocked window closes every container it holds; a container in a tab is
                    // closed on its own.
                    if (childForm is UndockedContainerWindowController)
                    {
                        CloseUndocked(childForm as UndockedContainerWindowController);
                    }
                    else if (childForm is EmbeddedContainerViewController)
                    {
                        CloseEmbedded(childForm as EmbeddedContainerViewController);
                    }

                    // Runs after the container has been removed, so the refreshed list no longer
                    // includes it.
                    OpenedConnectionManager.UpdateOpenedConnections();
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }
        }

        public static void CloseAllEmbeddedView()
        {
            CloseAllEmbeddedView(null);
        }

        /// <summary>
        /// Walks from the last index to the first and reads Children again on each pass. Because
        /// each Close shrinks Frms, going backwards keeps index i valid; with 3 containers, closing
        /// index 2 leaves 2, and index 1 is still in range. The excluded container is matched by
        /// reference. An exception that escapes Close ends the loop.
        /// </summary>
        public static void CloseAllEmbeddedView(IFormConnectionContainer tabPageExcluded)
        {
            try
            {
                for (int i = Children.Length - 1; i > -1; i--)
                {
                    IFormConnectionContainer childForm = Children[i];
                    
                    if (childForm != tabPageExcluded)
                    {
                        Close(childForm);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Closes the dashboard's tab but keeps the dashboard controller, only disabling it. The
        /// next open of that controller registers a new container, because _dashboard is null
        /// again.
        /// </summary>
        public static void CloseDashboard()
        {
            if (FrmDashboard == null)
                return;

            CloseEmbedded(FrmDashboard);
                
            FrmDashboard = null;
            FreEmbeddedDashboard.Disable();
        }

        /// <summary>
        /// Requires a connected active connection whose type is known to ConnectionTypeService;
        /// otherwise nothing is opened. Each CurrentConnection read evaluates the active child
        /// again.
        /// </summary>
        public static void Duplicate()
        {
            if (CurrentConnection == null)
                return;

            if (ConnectionTypeService.Find(CurrentConnection) == null)
                return;
                
            ConnectionManager.OpenConnection(CurrentConnection, OpenConnectionMode.Duplicate);
        }

        public static void EditConnection()
        {
            if (CurrentConnection == null)
                return;

            // Opens the editor on the active, connected connection; it does nothing when there is
            // none.
            var dr = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters() { Connection = CurrentConnection });
        }

        public static void FocusCurrentView()
        {
            var embeddedView = CurrentEmbeddedView;
            if (embeddedView == null)
                return;

            embeddedView.FocusContent();
        }

        public static void FocusDashboard()
        {
            // Returns early when the dashboard was never created. Otherwise it activates the first
            // container whose view is the dashboard controller.
            if (FreEmbeddedDashboard == null) return;

            var focused = FocusEmbeddedView(container => container.EmbeddedView is EmbeddedDashboardViewController);
        }

        /// <summary>
        /// Searches the main window and every undocked window for a container that matches the
        /// predicate. It activates the first match and brings its window to the front, then returns
        /// true. The active host is sorted to the front so that it is searched first; the order of
        /// the other windows is not guaranteed, because List.Sort is not stable.
        /// </summary>
        public static bool FocusEmbeddedView(Predicate<IEmbeddedContainerView> containerViewPredicate)
        {
            var forms = new List<IForm>();
            forms.Add(GlobalManager.MainForm);
            forms.AddRange(UndockedWindows);
            forms.Sort((form1, form2) =>
            {
                if (form1 == ActiveMdiHost)
                {
                    return -1;
                }

                if (form2 == ActiveMdiHost)
                {
                    return 1;
                }

                return 0;
            });

            foreach (var form in forms)
            {
                foreach (var child in form.MdiChildren)
                {
                    if (child is IEmbeddedContainerView embeddedContainerView)
                    {
                        if (containerViewPredicate(embeddedContainerView))
                        {
                            // A match is skipped when it has the same connection ID as the active
                            // child, and the search goes on. So a match that is already the active
                            // child returns false if nothing else matches. Containers without a
                            // connection, such as the dashboard, are always activated when they
                            // match.
                            if (!(ActiveMdiChild is IEmbeddedContainerView activeIfc) ||
                                activeIfc.Connection == null || embeddedContainerView.Connection == null ||
                                activeIfc.Connection.ID != embeddedContainerView.Connection.ID)
                            {
                                form.ActivateMdiChild(child);

                                var win = form as BaseWindowController;
                                win.Window.OrderFront(null);
                                
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Order of preference: an explicit tab title, then the full ToString form when the option
        /// to show the group is on, and otherwise the formatted name. A null connection gives an
        /// empty string.
        /// </summary>
        public static string GetConnectionTabTitle(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            if (!string.IsNullOrEmpty(connection.TabTitle))
                return connection.TabTitle;
            
            if (OptionManager.Options.ShowGroupInTabTitle)
            {
                return connection.ToString();
            }

            return connection.NameFormatted;
        }

        public static IEmbeddedView GetEmbeddedView(Connection connection)
        {
            if (connection == null) return null;

            var ctrl = GetFormConnectionContainer(connection);
            if (ctrl == null) return null;

            return ctrl.EmbeddedView;
        }

        public static IEmbeddedView GetEmbeddedView(EmbeddedConnectionResult embeddedConnectionResult)
        {
            // Returns null when the result's container is not an IFormConnectionContainer.
            var ctrl = embeddedConnectionResult.EmbeddedContainer as IFormConnectionContainer;
            if (ctrl == null) return null;

            return ctrl.EmbeddedView;
        }

        public static IFormConnectionContainer GetFormConnectionContainer(Connection connection)
        {
            if (connection == null) return null;
            return GetFormConnectionContainer(connection.ID);
        }

        public static IFormConnectionContainer GetFormConnectionContainer(System.Guid connectionId)
        {
            // Guid.Empty never matches a container. When several containers share an ID, as after
            // a duplicate open, the first one in opening order is returned.
            if (connectionId == System.Guid.Empty) return null;

            var container = Children.FirstOrDefault(frm => frm.Connection != null ? frm.Connection.ID == connectionId : false);

            if (container != null) return container;

            return null;
        }

        /// <summary>
        /// Opens a view of the entry (not its session) in a tab of the main window.
        /// </summary>
        public static IFormConnectionContainer Open(Connection connection, IEmbeddedView frame)
        {
            return Open(connection, frame, false, OpenConnectionMode.Default, false, null);
        }

        /// <summary>
        /// Reads the footer flag from the connection, prepares the main window, and routes to one
        /// of two paths: a new container, placed in the main window or in a new undocked window, or
        /// an existing undocked window. The existing-window path always uses Duplicate mode and
        /// ignores the mode, the footer flag, the undocked flag and the embedded-connection flag.
        /// It returns null when setup or connection fails.
        /// </summary>
        public static IFormConnectionContainer Open(Connection connection, IEmbeddedView frame, bool isConnected, OpenConnectionMode openConnectionMode, bool undocked, Core.Graphics.IImage image, bool isEmbeddedConnection = true, UndockedContainerWindowController undockedWindow = null)
        {
            using (new SetControlStatesDisabler(true))
            {

                var isFooterEmbedded = false;
                if (connection != null)
                {
                    isFooterEmbedded = connection.ShowFooterEmbedded;
                }

                // The check is on the exact type, so every view except the dashboard controller
                // triggers main-window initialization.
                if (frame.GetType() != typeof(EmbeddedDashboardViewController))
                {
                    MainFormManager.InitializeMainWindow(GlobalManager.MainForm, false);
                }

                IFormConnectionContainer embeddedContainerViewController;

                if (undockedWindow == null)
                {
                    embeddedContainerViewController = OpenEmbedded(frame, connection, isConnected, isFooterEmbedded, openConnectionMode, image, undocked, isEmbeddedConnection);
                }
                else
                {
                    embeddedContainerViewController = OpenEmbedded(undockedWindow, frame, connection, isConnected, image);
                }

                return embeddedContainerViewController;
            }
        }

       
        /// <summary>
        /// On the first call the dashboard is created through MainFormManager and nothing is opened
        /// here. Later calls reopen the existing dashboard controller as a tab and enable it again.
        /// </summary>
        public static void OpenDashboard(IMainFormMac mainForm)
        {
            if (FreEmbeddedDashboard == null)
            {
                MainFormManager.InitializeDashboard(mainForm);
                return;
            }

            IFormConnectionContainer tabPage =
                Open(null, FreEmbeddedDashboard, false, OpenConnectionMode.Default, false,
                    ImageResources.RibbonDashboardSmall, true);

            FreEmbeddedDashboard.Enable();
        }

        /// <summary>
        /// Wraps a plain view controller in a new embedded view, titled from the connection or,
        /// without a connection, from the form. The form's view is sized to the wrapper and resizes
        /// with it. The pair is registered so that Close releases the form too. The wrapper is
        /// always new, so Dictionary.Add never meets a duplicate key here.
        /// </summary>
        public static void OpenEmbeddedForm(Connection currentConnection, BaseViewController form)
        {
            using (new SetControlStatesDisabler(true))
            {
                var embeddedView = new BaseEmbeddedViewController();

                if (currentConnection != null)
                {
                    embeddedView.Text = GetConnectionTabTitle(currentConnection);
                }
                else
                {
                    embeddedView.Text = form.Text;
                }

                form.View.Frame = embeddedView.View.Frame;
                form.View.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable);

                embeddedView.View.AddSubview(form.View);

                _managedEmbeddedViews.Add(embeddedView, form);

                var undocked = false;
                if (currentConnection != null)
                    undocked = currentConnection.Undocked;

                // Opens undocked only when the connection asks for it; without a connection the
                // view goes into the main window.
                var ifc = Open(currentConnection, embeddedView, false, OpenConnectionMode.Default, undocked, null);
            }
        }

        public static void Tick()
        {
            // Only the active container accumulates active time on each call; others are left
            // unchanged.
            if (CurrentEmbeddedForm == null)
                return;

            CurrentEmbeddedForm.ElapseActiveTime();
        }

        public static void UpdateContainerWindow(NSWindow parentWindow, IEmbeddedContainerView embeddedContainer)
        {
            // For the main window the ribbon title becomes the active child's text, a dash and the
            // application name, for example "Server1 - AppName", or just the application name when
            // nothing is active. A null window fails this type test, so the early return below
            // still covers it.
            if (parentWindow is global::RemoteDesktopManager.MainWindowController.MainWindow)
            {
                if (ActiveMdiChild != null)
                {
                    DecoratorManager.RibbonControlDecorator.Title = (ActiveMdiChild as BaseViewController).Text + " - " + ApplicationManager.ApplicationName;
                }
                else
                {
                    DecoratorManager.RibbonControlDecorator.Title = ApplicationManager.ApplicationName;
                }
            }

            if (parentWindow == null) return;

            // Only undocked containers and the main window get their title synced. The two
            // auto-focus options then either select the connection's tree node or focus the view's
            // content.
            if (parentWindow is Daldevel.RemoteDesktopManager.UndockedContainerWindow || parentWindow.WindowController is global::RemoteDesktopManager.MainWindowController)
            {
                if (embeddedContainer != null)
                {
                    parentWindow.Title = embeddedContainer.Title;

                    if (OptionManager.Options.AutoFocusItemOnTabSelect)
                    {
                        if (embeddedContainer.Connection != null)
                            GlobalManager.MainForm.SelectConnectionNodeOnly(embeddedContainer.Connection);
                    }

                    if (OptionManager.Options.AutoFocusTabContentOnSelect)
                    {
                        embeddedContainer.EmbeddedView?.FocusContent();
                    }
                }
            }
        }

        /// <summary>
        /// Creates an undocked window and sizes its content area to the requested size. It takes
        /// the current content rect, builds a rect of that width and height whose origin is at the
        /// content's left and its top minus the height, and converts it to a frame that includes
        /// the window chrome. The window is registered in _undockedWindows but is not shown here.
        /// </summary>
        internal static UndockedContainerWindowController CreateUndockedContainerWindow(CGSize size)
        {
            var window = new UndockedContainerWindowController();

            var width = size.Width;
            var height = size.Height;

            var nsWindow = (NSWindow)window.Window;

            var rc = nsWindow.ContentRectFor(nsWindow.Frame);

            var windowFrame = nsWindow.FrameRectFor(new CGRect(rc.Left, rc.Top - height, width, height));
            nsWindow.SetFrame(windowFrame, true, false);

            _undockedWindows.Add(window);

            return window;
        }

        #endregion

        #region Private

        /// <summary>
        /// Order: notify the container, check the connection back in, and refresh connection states
        /// if it is also running elsewhere. Then detach it from its tab host, remove it from Frms,
        /// mark it disconnected, drop its view and release it. Containers without a connection skip
        /// the check-in and the refresh. hardClose is passed through to SetTabHost and is true only
        /// when called from CloseUndocked.
        /// </summary>
        private static void CloseEmbedded(EmbeddedContainerViewController childForm, bool hardClose = false)
        {
            if (childForm == null)
                return;

            childForm.NotifyClose();

            if (childForm.Connection != null)
            {
                ActionManager.CheckInAutomaticallyOnClose(EngineCurrencyManager.DataSourceEngine.FindConnection(childForm.Connection.ID));

                if (ConnectionStateManager.IsRunningElsewhere(childForm.Connection))
                {
                    ConnectionStateManager.RefreshConnectionStates();
                }
            }

            childForm.SetTabHost(null, hardClose);
            Frms.Remove(childForm);

            childForm.IsConnected = false;

            childForm.EmbeddedView = null; //release complete

            childForm.Release();
        }

        private static void CloseUndocked(UndockedContainerWindowController childForm)
        {
            if (childForm == null) return;

            // Every container in the window is closed with hardClose before the window itself is
            // unregistered and terminated. The NSWindow is not closed here; the failure paths in
            // OpenEmbedded call Close on it afterwards.
            var containers = childForm.MdiChildren.Where(f => f is EmbeddedContainerViewController).Cast<EmbeddedContainerViewController>();
            containers?.ForEach(f =>
            {
                CloseEmbedded(f, true);
            });

            _undockedWindows.Remove(childForm as UndockedContainerWindowController);

            childForm.Terminate();
            childForm.IsConnected = false;
        }

        /// <summary>
        /// Builds a new container for the frame and adds it to Frms before hosting, so lookups by
        /// connection find it while Setup and Connect run. A missing image is taken from the
        /// connection's small image. The first dashboard frame opened becomes the registered
        /// dashboard and is always inserted as the first tab.
        /// </summary>
        private static IFormConnectionContainer OpenEmbedded(IEmbeddedView frame, Connection connection, bool isConnected, bool showFooter, OpenConnectionMode openConnectionMode, IImage image, bool undocked, bool isEmbeddedConnection)
        {
            if (frame == null || GlobalManager.MainForm == null)
                return null;

            if (image == null && connection != null)
            {
                image = ImageManager.GetSmallImage(connection);
            }

            var embeddedContainerViewController = new EmbeddedContainerViewController(connection, isConnected,
                openConnectionMode, image, isEmbeddedConnection);

            if (_dashboard == null && frame is EmbeddedDashboardViewController)
            {
                _dashboard = embeddedContainerViewController;
                _freEmbeddedDashboard = frame as EmbeddedDashboardViewController;
                embeddedContainerViewController.AlwaysInsertFirstInTabHost = true;
            }

            embeddedContainerViewController.StandardTitle = frame.Text;
            embeddedContainerViewController.Image = image;

            Frms.Add(embeddedContainerViewController);
            UndockedContainerWindowController undockedWindow = null;

            // Example: a connection marked undocked opened in Duplicate mode goes to a main-window
            // tab. Undocked or FullScreen mode always creates a window, whatever the connection's
            // flag says.
            if ((undocked && openConnectionMode != OpenConnectionMode.Duplicate) ||
                openConnectionMode == OpenConnectionMode.Undocked ||
                openConnectionMode == OpenConnectionMode.FullScreen)
            {
                var window = new UndockedContainerWindowController(embeddedContainerViewController.Connection, embeddedContainerViewController.IsConnected);

                window.ShouldResizeToPreferredSizeOnShown = true;

                window.ShowWindow(new NSObject());

                embeddedContainerViewController.SetTabHost(window, false);
                _undockedWindows.Add(window);
                undockedWindow = window;

                // The window is moved to the connection's monitor before any size toggles. With
                // FullScreen mode and a work-area screen size, both toggles run, work area first.
                Kernel.ScreenHelperService.MoveToDisplayMonitor(window.Window.ToIWindow(), connection.DisplayMonitor);

                if (connection != null)
                {
                    if (connection.ScreenSize == ScreenSize.CurrentWorkAreaSize)
                    {
                        window.ToggleFullWorkAreaScreen();
                    }
                }

                if (connection != null)
                {
                    if (connection.ScreenSize == ScreenSize.FullScreen ||
                        openConnectionMode == OpenConnectionMode.FullScreen)
                    {
                        window.ToggleFullScreen();
                    }
                }
            }
            else
            {
                embeddedContainerViewController.SetTabHost((GlobalManager.MainForm as ITabHost), false);
            }

            // The frame's view fills the container's view and resizes with it. Adding it as a
            // subview is also what lets Close accept this container, because Close skips
            // containers whose view has no subviews.
            frame.EmbeddedContainer = embeddedContainerViewController;

            frame.View.Frame = embeddedContainerViewController.View.Frame;
            frame.View.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable);

            embeddedContainerViewController.View.AddSubview(frame.View);
            embeddedContainerViewController.EmbeddedView = frame;

            // Connect runs only after Setup succeeds. If either fails, the container is closed,
            // along with the new undocked window when there is one, and null is returned.
            if (!frame.Setup(connection, openConnectionMode))
            {
                if (undockedWindow != null) { CloseUndocked(undockedWindow); undockedWindow.Close(); } else CloseEmbedded(embeddedContainerViewController);
                return null;
            }
                
            if (!frame.Connect())
            {
                if (undockedWindow != null) { CloseUndocked(undockedWindow); undockedWindow.Close(); } else CloseEmbedded(embeddedContainerViewController);
                return null;
            }

            if (frame.Connection != null)
            {
                // The tab is hidden when the connection sets Visibility to False, or leaves it on
                // Auto while the default tab visibility option is False. Example: Auto with the
                // default True keeps the tab visible.
                if (frame.Connection.Visibility == DefaultBoolean.False ||
                  (frame.Connection.Visibility == DefaultBoolean.Auto && OptionManager.Options.DefaultConnectionTabVisibility == DefaultBoolean.False))  // false = hidden tab
                {
                        embeddedContainerViewController.HideTab();
                    
                }
            }

            return embeddedContainerViewController;
        }

        /// <summary>
        /// Hosts the frame in an existing undocked window, always in Duplicate mode. There is no
        /// dashboard registration and no tab-visibility handling. On failure only the container is
        /// closed and the window stays open.
        /// </summary>
        private static IFormConnectionContainer OpenEmbedded(UndockedContainerWindowController undockedEmbeddedWindow, IEmbeddedView frame, Connection connection, bool isConnected, IImage image)
        {
            if (frame == null || GlobalManager.MainForm == null)
                return null;

            if (image == null)
            {
                if (connection != null)
                {
                    image = ImageManager.GetSmallImage(connection);
                }
            }

            var embeddedContainerViewController = new EmbeddedContainerViewController(connection, isConnected, OpenConnectionMode.Duplicate, image, true);

            embeddedContainerViewController.StandardTitle = frame.Text;
            embeddedContainerViewController.Image = image;

            Frms.Add(embeddedContainerViewController);

            embeddedContainerViewController.SetTabHost(undockedEmbeddedWindow, false);

            frame.EmbeddedContainer = embeddedContainerViewController;

            frame.View.Frame = embeddedContainerViewController.View.Frame;
            frame.View.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable);

            embeddedContainerViewController.View.AddSubview(frame.View);
            embeddedContainerViewController.EmbeddedView = frame;

            if (!frame.Setup(connection, OpenConnectionMode.Duplicate))
            {
                CloseEmbedded(embeddedContainerViewController);
                return null;
            }
               

            if (!frame.Connect())
            {
                CloseEmbedded(embeddedContainerViewController);
                return null;
            }

            return embeddedContainerViewController;
        }

        #endregion

        /// <summary>
        /// True only when an open container for the connection's ID exists and its tab is hidden.
        /// When several exist, only the first in opening order is checked.
        /// </summary>
        public static bool CanUnhideConnection(Connection connection)
        {
            if (connection == null)
                return false;

            var embeddedContainerViewController = Children.FirstOrDefault(frm => frm.Connection != null ? frm.Connection.ID == connection.ID : false);

            if (embeddedContainerViewController == null)
            {
                return false;
            }

            return embeddedContainerViewController.IsTabHidden;
        }
    }
}
