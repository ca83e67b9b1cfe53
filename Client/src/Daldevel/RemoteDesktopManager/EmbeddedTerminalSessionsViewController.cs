/*
 * Shows the terminal sessions on one host and the processes of the chosen session, with buttons to
 * log off a session, send it a message, or reboot or shut down the host. Initialize stores the
 * host and credentials, then Connect, the refresh button, the Enter key and a one-second timer
 * fetch the session list off the UI thread. UpdateServer applies the result on the UI thread,
 * keeping the scroll position and the selection matched by SessionID. Key-value observed
 * properties such as sessionModels, processModels, selection and hostEnabled feed the array
 * controllers and the button bindings. A change of selection rebuilds the process list, which then
 * republishes "selection" to enable or disable the session buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedTerminalSessionsViewController")]
    public class EmbeddedTerminalSessionsViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// One-shot debounce: its Elapsed handler stops it first, and DelayedSetControlStates
        /// restarts it, so calls less than 250 ms apart run SetControlStates only once.
        /// </summary>
        private readonly Timer _delayedTimer = new Timer(250);
        /// <summary>
        /// Enabled only through CAutoRefresh and cleared by Disconnecting. Its Elapsed handler is
        /// attached in Initialize() and runs on a thread-pool thread.
        /// </summary>
        private readonly Timer _autoRefreshTimer = new Timer(1000);
        /// <summary>
        /// Recomputed on every read, so during a context menu it gives the right-clicked row rather
        /// than the selection (see GetCurrentTerminalSessionModel).
        /// </summary>
        public Client.Scaffolds.TerminalSessionModel CurrentSessionModel => GetCurrentTerminalSessionModel();

        public TerminalSession CurrentSession => CurrentSessionModel?.TerminalSession;

        public bool IsSilent { get; set; }

        public new EmbeddedTerminalSessionsView View => (EmbeddedTerminalSessionsView)base.View;

        string _hostPassword;

        string _hostDomain;

        bool _autoRefresh = true;
        /// <summary>
        /// Bound to "autoRefresh". For ordinary connections the value is also saved as the global
        /// option; for terminal connections it stays local to this controller.
        /// </summary>
        [Export("autoRefresh")]
        bool CAutoRefresh
        {
            get => _autoRefresh;
            set
            {
                WillChangeValue("autoRefresh");
                _autoRefresh = value;
                if (!_isTerminalConnection)
                {
                    OptionManager.Options.AutoRefreshTerminalSessions = _autoRefresh;
                }
                _autoRefreshTimer.Enabled = _autoRefresh;
                DidChangeValue("autoRefresh");
            }
        }

        string _host;
        [Export("host")]
        string CHost { get => _host; set { WillChangeValue("host"); _host = value; DidChangeValue("host"); } }

        /// <summary>
        /// True only when Initialize got no server name, so the host can be typed. The shutdown
        /// button's enabled state is bound to it.
        /// </summary>
        bool _hostEnabled;
        [Export("hostEnabled")]
        bool HostEnabled { get => _hostEnabled; set { WillChangeValue("hostEnabled"); _hostEnabled = value; DidChangeValue("hostEnabled"); } }

        Client.Scaffolds.TerminalSessionProcessModel[] _processModels = new Client.Scaffolds.TerminalSessionProcessModel[] { };
        [Export("processModels")]
        Client.Scaffolds.TerminalSessionProcessModel[] ProcessModels { get => _processModels; set { WillChangeValue("processModels"); _processModels = value; DidChangeValue("processModels"); } }

        NSIndexSet _indexSet;
        /// <summary>
        /// Every set rebuilds the process list through SetProcessModels, so any selection change
        /// refreshes both the processes and the button states.
        /// </summary>
        [Export("selectedSessionsIndexes")]
        NSIndexSet NSIndexSet { get => _indexSet; set { WillChangeValue("selectedSessionsIndexes"); _indexSet = value; SetProcessModels(); DidChangeValue("selectedSessionsIndexes"); } }

        Client.Scaffolds.TerminalSessionModel _selection;
        [Export("selection")]
        Client.Scaffolds.TerminalSessionModel CSelection { get => _selection; set { WillChangeValue("selection"); _selection = value; DidChangeValue("selection"); } }
        string _serverName;
        string _hostUsername;

        ServerModel _server;
        [Export("server")]
        ServerModel CServer { get => _server; set { WillChangeValue("server"); _server = value; DidChangeValue("server"); } }

        Client.Scaffolds.TerminalSessionModel[] _sessionModels = new Client.Scaffolds.TerminalSessionModel[] { };
        /// <summary>
        /// Replacing the list also resets selectedSessionsIndexes to empty, so callers that want to
        /// keep a selection must read it before assigning.
        /// </summary>
        [Export("sessionModels")]
        Client.Scaffolds.TerminalSessionModel[] SessionModels { get => _sessionModels; set { WillChangeValue("sessionModels"); _sessionModels = value; DidChangeValue("sessionModels"); NSIndexSet = NSIndexSet.FromArray(new uint[] { }); } }
        bool _isTerminalConnection;

        public EmbeddedTerminalSessionsViewController(nint handle) : base(handle)
        {

        }

        public EmbeddedTerminalSessionsViewController() : base("EmbeddedTerminalSessionsViewController")
        {

        }

        [Outlet]
        private ActionBar abActions { get; set; }
        [Outlet]
        private NSArrayController acProcesses { get; set; }
        [Outlet]
        private NSArrayController acSessions { get; set; }
        [Outlet]
        private NSTableView tvProcesses { get; set; }
        [Outlet]
        private NSMenu tvProcessesMenu { get; set; }
        [Outlet]
        private NSTableView tvSessions { get; set; }
        [Outlet]
        private NSMenu tvSessionsMenu { get; set; }
        [Outlet]
        private NSScrollView tvSessionsScrollView { get; set; }

        [Action("butLogOffClick:")]
        private void butLogOffClick(NSObject sender)
        {
            butLogOffClick(sender, EventArgs.Empty);
        }

        [Action("butRebootClick:")]
        private void butRebootClick(NSObject sender)
        {
            butRebootClick(sender, EventArgs.Empty);
        }

        [Action("butRefreshClick:")]
        private void butRefreshClick(NSObject sender)
        {
            RefreshTerminalSessions();
        }

        [Action("butSendMessageClick:")]
        private void butSendMessageClick(NSObject sender)
        {
            butSendMessageClick(sender, EventArgs.Empty);
        }

        [Action("butShutdownClick:")]
        private void butShutdownClick(NSObject sender)
        {
            butShutdownClick(sender, EventArgs.Empty);
        }

        [Action("txtHostEnterKeyPressed:")]
        private void txtHostEnterKeyPressed(NSObject sender)
        {
            RefreshTerminalSessions();
        }

        /// <summary>
        /// Disposes each outlet and sets it to null. The null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acProcesses != null)
            {
                acProcesses.Dispose();
                acProcesses = null;
            }
            if (acSessions != null)
            {
                acSessions.Dispose();
                acSessions = null;
            }
            if (tvProcesses != null)
            {
                tvProcesses.Dispose();
                tvProcesses = null;
            }
            if (tvProcessesMenu != null)
            {
                tvProcessesMenu.Dispose();
                tvProcessesMenu = null;
            }
            if (tvSessions != null)
            {
                tvSessions.Dispose();
                tvSessions = null;
            }
            if (tvSessionsMenu != null)
            {
                tvSessionsMenu.Dispose();
                tvSessionsMenu = null;
            }
            if (tvSessionsScrollView != null)
            {
                tvSessionsScrollView.Dispose();
                tvSessionsScrollView = null;
            }
            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        /// <summary>
        /// The log off, reboot and send message buttons are enabled only while "selection" is
        /// non-nil, through the NSIsNotNil transformer; shutdown follows "hostEnabled".
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            abActions.TranslatesAutoresizingMaskIntoConstraints = false;

            abActions.AddActionButton(butLogOffClick, Resources.LogOffTemplate, UIResources.butLogOff).Bind(new NSString("enabled"), this, "selection", NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            abActions.AddActionButton(butShutdownClick, Resources.ShutdownTemplate, UIResources.butShutdown).Bind(new NSString("enabled"), this, "hostEnabled", ObjectHelper.NSDictionaryEmpty);
            abActions.AddActionButton(butRebootClick, Resources.ResetTemplate, UIResources.butReboot).Bind(new NSString("enabled"), this, "selection", NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            abActions.AddActionButton(butSendMessageClick, Resources.SendMessageTemplate, UIResources.butSendMessage).Bind(new NSString("enabled"), this, "selection", NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            TableViewExportHelper.AddTableViewExportMenus(tvSessionsMenu, tvSessions);
            TableViewExportHelper.AddTableViewExportMenus(tvProcessesMenu, tvProcesses);

            tvSessionsMenu.Delegate = new tvSessionsMenuDelegate(this);

            // System.Timers fires off the UI thread, so SetControlStates is sent through
            // Kernel.UIService.Invoke.
            _delayedTimer.Elapsed += (sender, e) =>
            {
                _delayedTimer.Stop();
                Kernel.UIService.Invoke(() =>
                {
                    SetControlStates();
                });
            };
        }

        /// <summary>
        /// Only starts the fetch; true is returned before any sessions arrive.
        /// </summary>
        public override bool Connect()
        {
            RefreshTerminalSessions();
            return true;
        }

        public void DelayedSetControlStates()
        {
            _delayedTimer.Stop();
            _delayedTimer.Start();
        }

        public override void Disconnecting()
        {
            base.Disconnecting();
            // Stops further fetches, but _autoRefresh keeps its value.
            _autoRefreshTimer.Enabled = false;
        }

        /// <summary>
        /// Credentials are kept only so GetContext can send them with each remote command.
        /// </summary>
        public void Initialize(Business.Connection connection, string serverName, string hostUsername, string hostDomain, string hostPassword, bool autoRefresh = false, bool isTerminalConnection = false)
        {
            Connection = connection;
            _hostUsername = hostUsername;
            _hostPassword = hostPassword;
            _hostDomain = hostDomain;
            _serverName = serverName;
            CHost = serverName;
            HostEnabled = string.IsNullOrEmpty(serverName);

            Text = UIResources.FreEmbeddedTerminalSessionsTitle + serverName;

            // This must be set before CAutoRefresh, because its setter reads it to decide whether
            // to write the global option. If it were set later, a terminal connection's local
            // value would overwrite the user default.
            _isTerminalConnection = isTerminalConnection;
            CAutoRefresh = _isTerminalConnection ? autoRefresh : OptionManager.Options.AutoRefreshTerminalSessions;

            // Clearing the lists also empties the selection, so the buttons start disabled until a
            // fetch completes.
            ClearDataContext();
            SetControlStates();
        }

        private void ClearDataContext()
        {
            SessionModels = new Client.Scaffolds.TerminalSessionModel[] { };
            ProcessModels = new Client.Scaffolds.TerminalSessionProcessModel[] { };
        }

        /// <summary>
        /// Built fresh for each command from the current _host, which the host field can change
        /// through its binding, plus the stored credentials.
        /// </summary>
        private ConnectionContext GetContext()
        {
            return new ConnectionContext()
            {
                Host = _host,
                HostUsername = _hostUsername,
                HostDomain = _hostDomain,
                HostPassword = _hostPassword
            };
        }

        /// <summary>
        /// With clicked true, a right-clicked row wins when at most one row is selected. Example:
        /// rows A, B, C with B selected; right-clicking C returns C. With A and B selected,
        /// right-clicking C returns A. A ClickedRow of -1 falls through to the first selected
        /// object.
        /// </summary>
        Client.Scaffolds.TerminalSessionModel GetCurrentTerminalSessionModel(bool clicked = true)
        {
            var arrangedObjects = acSessions.ArrangedObjects();
            if (arrangedObjects == null || arrangedObjects.Length == 0)
            {
                return null;
            }

            if (clicked)
            {
                if (tvSessions.ClickedRow > -1)
                {
                    if (acSessions.SelectedObjects.Length < 2)
                    {
                        return arrangedObjects[tvSessions.ClickedRow] as Client.Scaffolds.TerminalSessionModel;
                    }
                }
            }

            if (acSessions.SelectedObjects.Length > 0)
            {
                return acSessions.SelectedObjects[0] as Client.Scaffolds.TerminalSessionModel;
            }

            return null;
        }

        public void RefreshData()
        {
            RefreshTerminalSessions();
        }

        /// <summary>
        /// Result of one fetch. "opened" becomes true only when the remote call returned a non-null
        /// list.
        /// </summary>
        class ServerModel : NSObject
        {
            public readonly string _serverName;
            private bool _opened = false;
            public readonly List<TerminalSession> _sessions = new List<TerminalSession>();

            public ServerModel(string serverName)
            {
                _serverName = serverName;
            }

            [Export("opened")]
            public bool CSelection
            {
                get => _opened;
                set
                {
                    WillChangeValue("opened");
                    _opened = value;
                    DidChangeValue("opened");
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. A null server means an empty host or a failed fetch: the lists
        /// are cleared and, unless IsSilent, the credential message is shown.
        /// </summary>
        private void UpdateServer(ServerModel server)
        {
            CServer = server;

            if (server == null)
            {
                ClearDataContext();

                if (!IsSilent)
                {
                    Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveTerminalSessionsCheckYourCredential);
                }

                SetControlStates();
                return;
            }

            // Read with clicked false so a leftover right-clicked row is not taken as the
            // selection. It must be read before SessionModels is replaced, because that clears the
            // selection.
            var oldSelection = GetCurrentTerminalSessionModel(false)?.TerminalSession;

            // Reloading the table would jump to the top, so the visible rect is captured here and
            // scrolled back to after the new models are set.
            var scrollPosition = tvSessionsScrollView.ContentView.DocumentVisibleRect();
            var sessions = new List<Client.Scaffolds.TerminalSessionModel>();
            if (server._sessions != null)
            {
                server._sessions.ForEach(ts => sessions.Add(new Client.Scaffolds.TerminalSessionModel(ts)));
            }
            SessionModels = sessions.ToArray();
            tvSessionsScrollView.ContentView.ScrollToPoint(scrollPosition.Location);
            tvSessionsScrollView.ReflectScrolledClipView(tvSessionsScrollView.ContentView);

            if (oldSelection != null)
            {
                // Every refresh builds new model objects, so the old selection is matched by
                // SessionID and not by reference. If that session has gone away, the selection is
                // cleared.
                var sessionModel = SessionModels.FirstOrDefault(ts => ts.SessionID == oldSelection.SessionID);
                acSessions.SelectedObjects = sessionModel != null ? new NSObject[] { sessionModel } : new NSObject[] { };
            }
            // Rebuilds the processes for the restored selection, or empties them if none matched.
            SetProcessModels();
        }

        /// <summary>
        /// Each process of CurrentSession is wrapped in a new model; a missing session or a null
        /// process list gives an empty array. It ends with SetControlStates so the buttons follow
        /// the new selection.
        /// </summary>
        void SetProcessModels()
        {
            if (CurrentSession == null || CurrentSession.Processes == null)
            {
                ProcessModels = new Client.Scaffolds.TerminalSessionProcessModel[] { };
            }
            else
            {
                ProcessModels = CurrentSession.Processes.Select(s => new Client.Scaffolds.TerminalSessionProcessModel(s)).ToArray();
            }
            SetControlStates();
        }

        public void RefreshTerminalSessions()
        {
            // An empty host takes the failure path, so the list clears and, unless IsSilent, the
            // credential message appears.
            if (string.IsNullOrEmpty(CHost))
            {
                UpdateServer(null);
                return;
            }

            // The remote call runs off the UI thread. A null list leaves the server with no
            // sessions and opened false. A failed call gives UpdateServer a null server, so the
            // credential message is shown.
            ThreadManager.Execute(() =>
            {
                // The host is read when the background work starts; GetContext reads _host again
                // for the call itself.
                var server = new ServerModel(_host);

                try
                {
                    var list = RemoteCommandManager.Execute<TerminalSession[], object>(Connection, RemoteCommands.TerminalSessionGetList, GetContext(), null);

                    if (list != null)
                    {
                        server._sessions.AddRange(list);
                        server.CSelection = true;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    server = null;
                }

                ThreadManager.Invoke(() =>
                {
                    UpdateServer(server);
                }, false, false);
            });
        }

        /// <summary>
        /// Publishes the current session model under "selection", which drives the enabled state of
        /// three action buttons.
        /// </summary>
        public override void SetControlStates()
        {
            CSelection = CurrentSessionModel;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Reading View makes NSViewController load its view if it is not loaded yet.
            var view = View;

            // Every 1000 ms while enabled and a host is set, this calls RefreshTerminalSessions on
            // a pool thread. The fetch itself runs through ThreadManager and the result is applied
            // through Invoke.
            _autoRefreshTimer.Elapsed += (sender, e) =>
            {
                // This check keeps the timer from reaching the empty-host path, which would show
                // the credential message every second.
                if (string.IsNullOrEmpty(CHost))
                {
                    return;
                }

                RefreshTerminalSessions();
            };
        }

        /// <summary>
        /// The remote call runs in the click handler itself, not through ThreadManager, and the
        /// list is not refreshed afterwards. The change shows on the next manual or automatic
        /// refresh. Failures are logged and reported with a generic error.
        /// </summary>
        void butLogOffClick(object sender, EventArgs e)
        {
            var session = CurrentSession;

            if (session == null)
            {
                return;
            }

            try
            {
                RemoteCommandManager.Execute<bool, TerminalSession>(Connection, RemoteCommands.TerminalSessionLogOff, GetContext(), session);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured, false);
            }
        }

        /// <summary>
        /// Needs a completed fetch (CServer non-null) and a Yes answer. The prompt names the host
        /// stored in CServer, while the command goes to GetContext's current host.
        /// </summary>
        void butRebootClick(object sender, EventArgs e)
        {
            if (CServer == null)
            {
                return;
            }

            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToRebootTheServerX, CServer._serverName)) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            try
            {
                RemoteCommandManager.Execute<bool, object>(Connection, RemoteCommands.TerminalServerReboot, GetContext(), null);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured, false);
            }
        }

        void butSendMessageClick(object sender, EventArgs e)
        {
            var session = CurrentSession;

            if (session == null)
            {
                return;
            }

            var controller = new SendMessageViewController();

            // Nothing is sent unless the sheet ends with OK; the message and title are then read
            // from the sheet's controller.
            if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            try
            {
                RemoteCommandManager.Execute<bool, SendMessageParameters>(Connection, RemoteCommands.TerminalSessionSendMessage, GetContext(), new SendMessageParameters { Session = session, Message = controller.Message, Title = controller.MessageTitle });
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured, false);
            }
        }

        /// <summary>
        /// Same flow as reboot: a fetched server, then a Yes answer, then one remote command whose
        /// failures are logged and reported.
        /// </summary>
        void butShutdownClick(object sender, EventArgs e)
        {
            if (CServer == null)
            {
                return;
            }

            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToShutdownTheServerX, CServer._serverName)) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            try
            {
                RemoteCommandManager.Execute<bool, object>(Connection, RemoteCommands.TerminalServerShutdown, GetContext(), null);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured, false);
            }
        }

        /// <summary>
        /// Keeps the session buttons in step with the session table's context menu as it opens and
        /// closes.
        /// </summary>
        class tvSessionsMenuDelegate : NSMenuDelegate
        {
            readonly EmbeddedTerminalSessionsViewController _parentViewController;
            public tvSessionsMenuDelegate(EmbeddedTerminalSessionsViewController parentViewController)
            {
                _parentViewController = parentViewController;
            }

            public override void MenuDidClose(NSMenu menu)
            {
                // After the menu closes, SetControlStates waits for the debounce timer before
                // recomputing.
                _parentViewController.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {

            }

            public override void MenuWillOpen(NSMenu menu)
            {
                // With auto-refresh on, the clicked row is made the real selection. UpdateServer
                // restores the selection with clicked false, so otherwise the menu's target could
                // be lost in a refresh while the menu is open.
                if (_parentViewController.CAutoRefresh)
                {
                    _parentViewController.UpdateSessionsSelectionForClickedRow();
                }

                _parentViewController.SetControlStates();
            }
        }

        /// <summary>
        /// A ClickedRow of -1, such as a click below the last row, leaves the selection unchanged.
        /// </summary>
        void UpdateSessionsSelectionForClickedRow()
        {
            var row = tvSessions.ClickedRow;
            if (row > -1)
            {
                NSIndexSet = NSIndexSet.FromIndex(row);
            }
        }
    }
}
