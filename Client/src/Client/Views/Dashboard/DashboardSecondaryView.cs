/*
 * Hosts a GTK notebook of dashboard tabs for the selected connection: overview, entries,
 * documentation, attachments, logs, recordings and administration. LoadAllowedViews shows the tabs
 * the host permits. LoadConnectionViews then binds the engine and attaches the shared web view. It
 * hides the tabs the user's rights rule out and fills only the current tab. A tab switch or GTK
 * theme change goes through OnTabChange, which saves pending handbook edits and reloads the
 * current tab. One static WebView serves every instance; overview HTML is built on worker threads
 * by ThreadManager.Execute and loaded back on the UI thread by ThreadManager.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Client.Controls;
using Client.Enums;
using Client.ProxyCore.Commands;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.DetailViews;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.PAM.Vault;
using Daldevel.RemoteDesktopManager.Business.Shared.Dashboard;
using Daldevel.RemoteDesktopManager.ConnectionTypes.Types;
using Daldevel.RemoteDesktopManager.Events;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;
using Microsoft.Win32;
using Action = System.Action;
using Notebook = Gtk.Notebook;
using Thread = System.Threading.Thread;
using AttachmentListView = Client.Views.DetailViews.AttachmentListView;
using ConnectionHandbookView = Client.Views.DetailViews.ConnectionHandbookView;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;
using DashboardWidgetVaultLayout = global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout;
using static Daldevel.RemoteDesktopManager.Kernel;



namespace Client.Views.Dashboard
{
    // Client and Client.Views hold macOS and older views of the same names: the GTK detail views are meant.
    using AttachmentListView = Client.Views.DetailViews.AttachmentListView;
    using BaseEmbeddedView = Client.Views.Embedded.BaseEmbeddedView;
    using ConnectionHandbookView = Client.Views.DetailViews.ConnectionHandbookView;
    using ConnectionLogListView = Client.Views.DetailViews.ConnectionLogListView;
    using ConnectionRecordingListView = Client.Views.DetailViews.ConnectionRecordingListView;

    public class DashboardSecondaryView : BaseView
    {
        #region Fields
        
        /// <summary>
        /// Tabs the host permits. It defaults to an empty array, so the Contains checks in
        /// LoadAllowedViews and the loaders simply fail until it is set.
        /// </summary>
        public DashboardViewsOption[] AllowedDashboards { get; set; } = Array.Empty<DashboardViewsOption>();
        
        /// <summary>
        /// Bound through the Builder attribute rather than this initializer. The constructor
        /// appends pages to it, so it must already be bound when the constructor body runs.
        /// </summary>
        [Builder.Object] private readonly Notebook notebookViews = null;
        
        /// <summary>
        /// Each box is one notebook page. The loaders below either reuse the view packed into a box
        /// or clear the box and pack a new view.
        /// </summary>
        private readonly Box boxLogs = new Box(Orientation.Vertical, 0);

        private readonly Box boxDashboard = new Box(Orientation.Vertical, 0);
        private readonly Box boxDocumentation = new Box(Orientation.Vertical, 0);
        private readonly Box boxAttachements = new Box(Orientation.Vertical, 0);
        private readonly Box boxAdministration = new Box(Orientation.Vertical, 0);
        private readonly Box boxReferencedBy = new Box(Orientation.Vertical, 0);
        private readonly Box boxMacroScriptTools = new Box(Orientation.Vertical, 0);
        private readonly Box boxManagementTools = new Box(Orientation.Vertical, 0);
        private readonly Box boxAsset = new Box(Orientation.Vertical, 0);
        private readonly Box boxRecordings = new Box(Orientation.Vertical, 0);
        private readonly Box boxPermissions = new Box(Orientation.Vertical, 0);
        private readonly Box boxEntries = new Box(Orientation.Vertical, 0);
        /// <summary>
        /// Warning packed on the overview page. NoShowAll keeps a ShowAll on a parent from
        /// revealing it; only the last step of LoadCurrentView sets its visibility.
        /// </summary>
        private readonly InfoTextView infoUnsupported = new InfoTextView { Text = UIResources.lblFeatureNotSupported, SvgName = SvgNames.Warning, ImagePalette = ImagePaletteType.AccentColor, OutlineVisible = false, Visible = false, NoShowAll = true };
        /// <summary>
        /// Kept as a field, unlike the other tab labels, so SetControlState can retitle the
        /// documentation tab with the connection's documentation title.
        /// </summary>
        private readonly Label lblDocumentation = new Label();

        private readonly List<DashboardViewsOption> dashboardViews;
        /// <summary>
        /// True while LoadAllowedViews changes page visibility and the current page. OnTabChange
        /// ignores switches raised meanwhile, and LoadCurrentView then skips the administration,
        /// documentation, attachment, log and recording loaders.
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// Set while a PAM vault root overview is being generated, so a second generation is not
        /// started. LoadConnectionOverview clears it, and a pending PAM result that finds it
        /// cleared is dropped instead of replacing the connection overview.
        /// </summary>
        private bool isPAMRootLoading = false;

        private Connection loadedConnection;
        /// <summary>
        /// The setter stores the result of Clone(true, true), not the assigned instance; a null
        /// value stays null through the null-conditional call.
        /// </summary>
        protected Connection LoadedConnection
        {
            get
            {
                return loadedConnection;
            }
            set
            {
                loadedConnection = value?.Clone(true, true);
            }
        }

        private ConnectionEngine currentEngine;

        /// <summary>
        /// Static, so every dashboard view shares one browser. It is created once and moved into
        /// the calling instance's overview box by SwitchParent. The script and policy handlers are
        /// moved to the calling instance along with it.
        /// </summary>
        private static WebView webView = null;

        /// <summary>
        /// Instance whose OnMessageReceived and policy handler are currently attached to the shared
        /// webView. InitWebView compares against it to move those subscriptions.
        /// </summary>
        private static DashboardSecondaryView webViewOwner = null;

        #endregion

        #region Constructors

        /// <summary>
        /// The order of the pages fixes their numbers. The overview box is page 0, which
        /// LoadAllowedViews and SetControlState fall back to.
        /// </summary>
        public DashboardSecondaryView(ConnectionEngine engine) : base(engine)
        {
            notebookViews.AppendPage(boxDashboard, new Label(UIResources.gbOverview));
            notebookViews.AppendPage(boxEntries, new Label(UIResources.lblEntries));
            notebookViews.AppendPage(boxDocumentation, lblDocumentation);
            notebookViews.AppendPage(boxAttachements, new Label(UIResources.lblAttachments));
            notebookViews.AppendPage(boxLogs, new Label(UIResources.lblLogs));
            notebookViews.AppendPage(boxRecordings, new Label(UIResources.gbRecordings));
            notebookViews.AppendPage(boxAdministration, new Label(UIResources.lblAdministration));
            boxDashboard.PackStart( infoUnsupported, false, false, 0);
            

            // Pages are shown or hidden one by one through Visible, based on rights. NoShowAll
            // keeps a ShowAll on the view from revealing pages that were hidden on purpose.
            foreach (Widget widget in notebookViews.Children)
            {
                widget.NoShowAll = true;
            }

            // On a GTK theme change this replays a tab switch for the current page, so the current
            // view is reloaded. Settings.Default is process-wide, so the handler is removed on
            // Destroyed; otherwise it would keep calling a destroyed instance.
            GLib.NotifyHandler themeHandler = (sender, _) => OnTabChange(sender, new SwitchPageArgs { Args = [notebookViews.CurrentPageWidget, (uint)notebookViews.CurrentPage] });
            Settings.Default.AddNotification("gtk-theme-name", themeHandler);
            this.Destroyed += delegate
            {
                Settings.Default.RemoveNotification("gtk-theme-name", themeHandler);
            };

            // Subscribed after the pages are appended, so the page selection GTK makes while the
            // first page is appended does not reach OnTabChange.
            notebookViews.SwitchPage += OnTabChange;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every page is a Box, so this is null only when there is no current page.
        /// </summary>
        public Container CurrentContainer => notebookViews.CurrentPageWidget as Container;

        /// <summary>
        /// Returns the first child of the current page only when it is a BaseEmbeddedView;
        /// otherwise it returns null.
        /// </summary>
        public Widget CurrentEmbeddedView => (CurrentPageWidget as Container)?.Children?.FirstOrDefault() as BaseEmbeddedView;

        public Widget CurrentPageWidget => notebookViews.CurrentPageWidget;

        /// <summary>
        /// Falls back to the first child of any type, and returns null when the current page is
        /// empty.
        /// </summary>
        public Widget CurrentView => CurrentEmbeddedView ?? (CurrentContainer.Children.IsNullOrEmpty() ? null : CurrentContainer.Children[0]);

        public bool ForceRefreshDocumentation { get; set; }

        /// <summary>
        /// The connection last passed to LoadDocumentation. Equality against it lets a reload of
        /// the same connection be skipped unless a refresh is asked for.
        /// </summary>
        public Connection PreviousConnectionDocumentation { get; set; }

        private Widget[] DashboardWidgets => notebookViews.Children;

        #endregion

        #region Methods


        /// <summary>
        /// Maps each allowed option to its page. The three overview options all map to
        /// boxDashboard, and a repeated option is harmless because the list is only searched.
        /// Recordings are left out when policy hides all recording panels. isLoading keeps the
        /// resulting visibility and page changes from triggering tab loads.
        /// </summary>
        public void LoadAllowedViews()
        {
            isLoading = true;

            List<Widget> visibleViews = [];
            foreach (DashboardViewsOption option in AllowedDashboards)
            {
                switch (option)
                {
                    case DashboardViewsOption.OVERVIEW:
                    case DashboardViewsOption.ROOT_OVERVIEW:
                    case DashboardViewsOption.PAM_VAULT_ROOT:
                        visibleViews.Add(boxDashboard);
                        break;
                    case DashboardViewsOption.ENTRIES:
                        visibleViews.Add(boxEntries);
                        break;
                    case DashboardViewsOption.LOGS:
                        visibleViews.Add(boxLogs);
                        break;
                    case DashboardViewsOption.DOCUMENTATION:
                        visibleViews.Add(boxDocumentation);
                        break;
                    case DashboardViewsOption.ATTACHMENTS:
                        visibleViews.Add(boxAttachements);
                        break;
                    case DashboardViewsOption.ADMINISTRATION:
                        visibleViews.Add(boxAdministration);
                        break;
                    case DashboardViewsOption.RECORDINGS:
                        if (!PolicyManager.Policy.DashboardHideAllRecordingsPanels)
                        {
                            visibleViews.Add(boxRecordings);
                        }
                        break;
                }
            }

            // If current page is not in allowed views, we must change the page selected
            bool changeCurrentPage = !visibleViews.Contains(CurrentPageWidget);
            
            // Set visibility for all widgets at once
            DashboardWidgets.ForEach(view => view.Visible = visibleViews.Contains(view));

            if (changeCurrentPage)
            {
                // Page 0 is boxDashboard, the first page appended in the constructor.
                notebookViews.CurrentPage = 0;
            }

            isLoading = false;
        }

        /// <summary>
        /// Order matters. The rights helpers and loaders read Engine, so the engine is loaded
        /// first. InitWebView moves the shared browser into this instance's overview box.
        /// SetControlState hides forbidden tabs and may move the current page before
        /// LoadCurrentView fills that page.
        /// </summary>
        public void LoadConnectionViews(ConnectionEngine engine, IConnectionSource source)
        {
            LoadEngine(engine);
            InitWebView();
            SetControlState(source);

            LoadCurrentView(source);
        }

        /// <summary>
        /// Delegates only when the administration tab has been built and its first child is the
        /// administration view; otherwise it does nothing.
        /// </summary>
        public void SaveAsAdministrationDashboardOverView()
        {
            if (boxAdministration?.Children.Length > 0 && boxAdministration.Children[0] is EmbeddedAdministrationView embeddedAdministrationView)
            {
                embeddedAdministrationView.SaveAsAdministrationDashboardOverView();
            }
        }

        /// <summary>
        /// Calls CheckSave only when the documentation page is current and holds a handbook view;
        /// other pages have nothing saved here.
        /// </summary>
        public void SaveEmbeddedViews()
        {
            if (CurrentPageWidget == boxDocumentation && boxDocumentation.Children.Length > 0 && boxDocumentation.Children[0] is ConnectionHandbookView handbookView)
            {
                handbookView.CheckSave();
            }
        }

        /// <summary>
        /// Options with no page mapped here, and Recordings when policy hides recording panels,
        /// leave boxToSelect null and return without changing the page.
        /// </summary>
        public void SelectDashboardView(DashboardViewsOption view)
        {
            Box boxToSelect = null;
            switch (view)
            {
                case DashboardViewsOption.OVERVIEW:
                case DashboardViewsOption.ROOT_OVERVIEW:
                case DashboardViewsOption.PAM_VAULT_ROOT:
                    boxToSelect = boxDashboard;
                    break;
                case DashboardViewsOption.LOGS:
                    boxToSelect = boxLogs;
                    break;
                case DashboardViewsOption.DOCUMENTATION:
                    boxToSelect = boxDocumentation;
                    break;
                case DashboardViewsOption.ATTACHMENTS:
                    boxToSelect = boxAttachements;
                    break;
                case DashboardViewsOption.ADMINISTRATION:
                    boxToSelect = boxAdministration;
                    break;
                case DashboardViewsOption.RECORDINGS:
                    if (!PolicyManager.Policy.DashboardHideAllRecordingsPanels)
                    {
                        boxToSelect = boxRecordings;
                    }
                    break;
            }
            if (boxToSelect == null)
            {
                return;
            }
            // PageNum gives the box's index among the appended pages, for example 4 for boxLogs.
            notebookViews.CurrentPage = notebookViews.PageNum(boxToSelect);
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Raised by the recordings list. It jumps only if the logs page is visible and is part of
        /// the notebook. The child check runs after the page switch, so it sees whichever view that
        /// switch left in the box.
        /// </summary>
        private void GoToLogs(object sender, GoToLogsEventArgs args)
        {
            if (!boxLogs.Visible || notebookViews.PageNum(boxLogs) == -1)
            {
                return;
            }

            notebookViews.CurrentPage = notebookViews.PageNum(boxLogs);
            if (boxLogs.Children.Length == 0 || boxLogs.Children[0] is not ConnectionLogListView logListView)
            {
                return;
            }

            logListView.SelectLogById(args.LogId);
        }

        /// <summary>
        /// Mirror of GoToLogs for the recordings page, raised by the log list. It selects the
        /// recording only when the page's first child is a recording list.
        /// </summary>
        private void GoToRecordings(object sender, GoToRecordingsEventArgs args)
        {
            if (!boxRecordings.Visible || notebookViews.PageNum(boxRecordings) == -1)
            {
                return;
            }

            notebookViews.CurrentPage = notebookViews.PageNum(boxRecordings);

            if (boxRecordings.Children.Length == 0 || boxRecordings.Children[0] is not ConnectionRecordingListView recordingListView)
            {
                return;
            }

            recordingListView.SelectRecordingById(args.RecordingId);
        }

        #endregion

        #region Methods: Private

        /// <summary>
        /// Creates the single browser on first use, with the document-viewer cache model and the
        /// context menu off. Registering "nativeListener" lets page script post messages that
        /// arrive through OnScriptMessageReceivedHandler.
        /// </summary>
        private void InitWebView()
        {
            if (webView == null)
            {
                webView = new WebView()
                {
                    Visible = true,
                    Expand = true,
                    CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
                    ContextMenuEnabled = false
                };

                webView.RegisterScriptMessageHandler("nativeListener");
            }

            // Moves the message and navigation handlers from the previous owner to this instance,
            // so only one dashboard reacts to a script message or link. Otherwise an older
            // instance would also answer, for example with a second unseal prompt.
            if (webViewOwner != this)
            {
                if (webViewOwner != null)
                {
                    webView.OnScriptMessageReceivedHandler -= webViewOwner.OnMessageReceived;
                    webView.OnDecidePolicyHandler -= webViewOwner.WebViewOnOnDecidePolicyHandler;
                }
                webView.OnScriptMessageReceivedHandler += OnMessageReceived;
                webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
                webViewOwner = this;
            }
            
            // Runs on every call, so the browser is reparented into whichever instance called
            // last.
            webView.SwitchParent(boxDashboard);
        }

        /// <summary>
        /// Only the "UNSEAL" message is handled; an empty or other message is ignored.
        /// </summary>
        private void OnMessageReceived(nint contentmanager, nint result)
        {
            string message = WebView.GetJavascriptResultMessage(result);

            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            if (message == "UNSEAL")
            {
                // Uses the main form's current connection, not LoadedConnection. The prompt shows
                // its name with variables replaced. The view refreshes only when the user answers
                // Yes and UnsealEntry succeeds.
                Connection connection = ((IConnectionSource)UIManager.FrmMain).CurrentConnection;

                if (connection != null && UIManager.ShowYesNoWarningMessage(string.Format(MsgResources.SealedEntryXIsAboutToBeUnsealedAndNotifyAllAdministratorsAreYouSureYouWantToProceed, VariableManager.ReplaceVariables(Engine, connection.Name, connection))) == System.Windows.Forms.DialogResult.Yes && ConnectionManager.UnsealEntry(Engine, connection))
                {
                    UIManager.RefreshView();
                }
            }
        }

        /// <summary>
        /// Reuses an existing administration view through Reload, and builds and packs a new one
        /// only when the box holds none.
        /// </summary>
        private void LoadAdministration(IConnectionSource source)
        {
            if (!AllowedDashboards.Contains(DashboardViewsOption.ADMINISTRATION))
            {
                return;
            }

            EmbeddedAdministrationView administrationView;
            if (!boxAdministration.Children.IsNullOrEmpty())
            {
                administrationView = boxAdministration.GetFirstChildOfType<EmbeddedAdministrationView>();

                if (administrationView != null)
                {
                    administrationView.Reload();
                    return;
                }
            }

            administrationView = new EmbeddedAdministrationView(null, Engine);

            boxAdministration.PackStart(administrationView, true, true, 0);
        }

        /// <summary>
        /// Same reuse pattern as LoadAdministration. An existing entries view is reloaded with the
        /// current engine and source; otherwise a new one is packed.
        /// </summary>
        private void LoadEntriesOverview(IConnectionSource source)
        {
            if (!AllowedDashboards.Contains(DashboardViewsOption.ENTRIES))
            {
                return;
            }

            EmbeddedEntriesView entriesView;
            if (!boxEntries.Children.IsNullOrEmpty())
            {

                entriesView = boxEntries.GetFirstChildOfType<EmbeddedEntriesView>();
                if (entriesView != null)
                {
                    entriesView.Reload(Engine, source);
                    return;
                }

            }

            entriesView = new EmbeddedEntriesView(Engine, source);
            boxEntries.PackStart(entriesView, true, true, 0);
        }

        /// <summary>
        /// Rebuilds the attachment list on every load. ClearWidgets runs first, so if the
        /// constructor throws, the tab stays empty and the error is only shown silently.
        /// </summary>
        private void LoadAttachments(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            try
            {
                boxAttachements.ClearWidgets();
                AttachmentListView connectionAttachmentView = new AttachmentListView(Engine, connection);
                boxAttachements.PackStart(connectionAttachmentView, true, true, 0);
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowSilentErrorMessage(ex.Message);
            }
        }

        private void LoadConnectionLogs(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Subscribing GoToRecordings lets a log entry jump to the recordings tab. The new list
            // replaces any earlier one.
            ConnectionLogListView connectionLogListView = new ConnectionLogListView(Engine, connection);
            connectionLogListView.OnGoToRecordings += GoToRecordings;
            boxLogs.ClearWidgets();
            boxLogs.PackStart(connectionLogListView, true, true, 0);
        }

        /// <summary>
        /// Chooses the connection to show. The vault root is used when the root is selected,
        /// favorites are not current and the engine has a root. Otherwise the current connection
        /// with its group is used, falling back to the root. After the rights are computed, only
        /// the current page is loaded.
        /// </summary>
        private void LoadCurrentView(IConnectionSource source, bool refresh = false)
        {
            if (source == null)
            {
                return;
            }
            Connection connection = source.IsConnectionRootSelected && !FavoriteManager.IsCurrent && EngineCurrencyManager.CurrentUIEngine.HasRootConnection ? EngineCurrencyManager.CurrentUIEngine.RootConnection : source.CurrentConnectionWithGroup ?? EngineCurrencyManager.CurrentUIEngine.RootConnection;

            LoadedConnection = connection;
            // These rights are recomputed here rather than taken from SetControlState. They omit
            // the seal, Apple Notes and recording-policy checks that SetControlState adds for
            // visibility.
            bool logAccess = HasLogAccess(Engine, connection);
            bool handbookAccess = HasHandbookAccess(Engine, connection, source);
            bool connectionRootAdministration = source.IsConnectionRootSelected && !PrivateConnectionManager.IsCurrent && Engine.Context.IsAdministrator && !OptionManager.Options.HideRootAdministrationPanel;
            bool attachmentAccess = HasAttachmentAccess(Engine, connection);
            bool recordingsAccess = HasRecordingAccess(Engine, connection);

            // Makes sure the shared browser exists before an overview loader uses it; this also
            // makes this instance its owner.
            if (webView == null)
            {
                InitWebView();
            }

            // Stands apart from the chain below, so the connection overview is loaded whenever
            // OVERVIEW is allowed and the overview page is current.
            if (AllowedDashboards.Contains(DashboardViewsOption.OVERVIEW) && CurrentPageWidget == boxDashboard)
            {
                LoadConnectionOverview(connection);
            }
            // At most one branch of this chain runs. For example, with the logs page current, LOGS
            // allowed, logAccess true and isLoading false, only LoadConnectionLogs runs.
            if (AllowedDashboards.Contains(DashboardViewsOption.ENTRIES) && CurrentPageWidget == boxEntries)
            {
                LoadEntriesOverview(source);
            }
            else if (AllowedDashboards.Contains(DashboardViewsOption.ROOT_OVERVIEW) && CurrentPageWidget == boxDashboard)
            {
                LoadRootOverview(doQuickLoad: false);
            }
            else if (AllowedDashboards.Contains(DashboardViewsOption.PAM_VAULT_ROOT) && CurrentPageWidget == boxDashboard)
            {
                LoadPamVaultRootOverview();
            }
            else if (!isLoading && CurrentPageWidget == boxAdministration && AllowedDashboards.Contains(DashboardViewsOption.ADMINISTRATION) 
                                                                          && connectionRootAdministration 
                                                                          && !ConnectionManager.DataSource.IsReadOnly)
            {
                LoadAdministration(source);
            }
            else if (!isLoading && CurrentPageWidget == boxDocumentation && AllowedDashboards.Contains(DashboardViewsOption.DOCUMENTATION) && handbookAccess)
            {
                LoadDocumentation(connection, refresh);
            }
            else if (!isLoading && CurrentPageWidget == boxAttachements && AllowedDashboards.Contains(DashboardViewsOption.ATTACHMENTS) && attachmentAccess)
            {
                LoadAttachments(connection);
            }
            else if (!isLoading && CurrentPageWidget == boxLogs && AllowedDashboards.Contains(DashboardViewsOption.LOGS) && logAccess)
            {
                LoadConnectionLogs(connection);
            }
            else if (!isLoading && CurrentPageWidget == boxRecordings && AllowedDashboards.Contains(DashboardViewsOption.RECORDINGS) && recordingsAccess)
            {
                // At the vault root the recordings list gets null instead of the root connection.
                LoadRecordings(source.IsConnectionRootSelected ? null : connection);
            }

            // Shows the warning only for a non-root, non-PAM-root connection that is neither a
            // Shortcut nor a PAM vault root folder. A VPN with a supported VPN type is excluded.
            // The warning then appears when SupportManager rejects the connection type's
            // descriptor.
            infoUnsupported.Visible = !source.IsConnectionRootSelected && !ConnectionDefinitionManager.IsPamRootType(connection) && (connection != null || !PamVaultManager.IsCurrent) && (connection != null && connection.ConnectionType != ConnectionType.Shortcut && connection.ConnectionType != ConnectionType.PamVaultRootFolder) && (connection.ConnectionType != ConnectionType.VPN || !VPNManager.IsSupported(Engine, connection.VPN)) && !SupportManager.IsSupported(ConnectionTypeManager.GetDescriptor(Engine, connection));
        }

        /// <summary>
        /// The first call builds and packs a handbook view for the connection and returns. Later
        /// calls reuse that view, and skip the reload when refresh is false and the connection
        /// equals PreviousConnectionDocumentation. OnTabChange always passes refresh true.
        /// </summary>
        private void LoadDocumentation(Connection connection, bool refresh)
        {
            if (connection == null)
            {
                return;
            }
            try
            {
                ConnectionHandbookView documentationView;
                if (boxDocumentation.Children.Length != 0 && boxDocumentation.Children[0] is ConnectionHandbookView connectionHandbookView)
                {
                    documentationView = connectionHandbookView;
                }
                else
                {
                    boxDocumentation.ClearWidgets();
                    ConnectionHandbookView connectionDocumentationView = new ConnectionHandbookView(Engine, connection)
                    {
                        AllowOpenInTab = true
                    };
                    boxDocumentation.PackStart(connectionDocumentationView, true, true, 0);

                    return;
                }
                // This return happens inside try, so finally still records the connection.
                // ForceRefreshDocumentation below stays set until a call runs to the end.
                if (!refresh && PreviousConnectionDocumentation == connection)
                {
                    return;
                }

                documentationView.LoadEngine(Engine);
                // A pending ForceRefreshDocumentation turns a non-refresh call into a refreshing
                // load.
                documentationView.LoadConnectionInControls(connection, refresh || ForceRefreshDocumentation);
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowSilentErrorMessage(ex.Message);
            }
            finally
            {
                // Runs on every path out of the try, including early returns and caught errors.
                PreviousConnectionDocumentation = connection;
            }

            ForceRefreshDocumentation = false;
        }

        /// <summary>
        /// Accepts null, which the root case passes. The view is rebuilt on each load and wired to
        /// GoToLogs so a recording can jump to its log.
        /// </summary>
        private void LoadRecordings(Connection connection)
        {
            ConnectionRecordingListView recordingsView = new ConnectionRecordingListView(Engine, connection);
            recordingsView.OnGoToLogs += GoToLogs;
            boxRecordings.ClearWidgets();
            boxRecordings.PackStart(recordingsView, true, true, 0);
        }

        /// <summary>
        /// Ignored while LoadAllowedViews is changing pages. Pending handbook edits are saved
        /// before the reload, which uses the main form as the source and asks for a refresh.
        /// </summary>
        private void OnTabChange(object sender, SwitchPageArgs args)
        {
            if (isLoading)
            {
                return;
            }

            SaveEmbeddedViews();

            LoadCurrentView(UIManager.FrmMain, true);
        }

        private void SetControlState(IConnectionSource source)
        {
            // Same connection choice as LoadCurrentView, but without the fallback to the root, so
            // connection can be null here.
            Connection connection = source.IsConnectionRootSelected && !FavoriteManager.IsCurrent && EngineCurrencyManager.CurrentUIEngine.HasRootConnection ? EngineCurrencyManager.CurrentUIEngine.RootConnection : source.CurrentConnectionWithGroup;

            if (string.IsNullOrEmpty(connection?.DocumentationTitle))
            {
                lblDocumentation.Text = UIResources.lblDocumentation;
            }
            else
            {
                // Titles longer than 60 characters are cut to fit 60. For example, a 75-character
                // title becomes its first 57 characters plus "...".
                lblDocumentation.Text = connection.DocumentationTitle.Length > 60 ? connection.DocumentationTitle.Substring(0, 57) + "..." : connection.DocumentationTitle;
            }
            // Stricter than LoadCurrentView. Logs are hidden for sealed entries, documentation for
            // Apple Notes documents, and recordings when policy hides recording panels.
            bool logAccess = HasLogAccess(Engine, connection) && connection.SealState != SealState.Sealed;
            bool handbookAccess = HasHandbookAccess(Engine, connection, source) && connection != null && (connection.ConnectionType != ConnectionType.DocumentApple || connection.Document.DocumentType != DocumentConnectionType.AppleNotes);
            bool connectionRootAdministration = source.IsConnectionRootSelected && !PrivateConnectionManager.IsCurrent && Engine.Context.IsAdministrator && !OptionManager.Options.HideRootAdministrationPanel;
            bool attachmentAccess = HasAttachmentAccess(Engine, connection);
            bool recordingsAccess = HasRecordingAccess(Engine, connection) && !PolicyManager.Policy.DashboardHideAllRecordingsPanels;
            Widget currentPage = notebookViews.CurrentPageWidget;
            // Each tab needs both the host's permission and the user's right. The overview and
            // entries pages are not touched here.
            boxLogs.Visible = AllowedDashboards?.Contains(DashboardViewsOption.LOGS) == true && logAccess;
            boxDocumentation.Visible = AllowedDashboards?.Contains(DashboardViewsOption.DOCUMENTATION) == true && handbookAccess;
            boxAdministration.Visible = AllowedDashboards?.Contains(DashboardViewsOption.ADMINISTRATION) == true && connectionRootAdministration;
            boxAttachements.Visible = AllowedDashboards?.Contains(DashboardViewsOption.ATTACHMENTS) == true && attachmentAccess;
            boxRecordings.Visible = AllowedDashboards?.Contains(DashboardViewsOption.RECORDINGS) == true && recordingsAccess;
            // Keeps the current page if it is still visible and otherwise falls back to page 0,
            // the overview.
            notebookViews.CurrentPage = currentPage.Visible ? notebookViews.PageNum(currentPage) : 0;
        }

        #endregion

        #region Methods: Static

        /// <summary>
        /// Does nothing until a browser exists. With doQuickLoad, HTML from the locally or offline
        /// stored layout is shown at once. In every case, full generation then starts on a worker
        /// thread and replaces the page when it is done.
        /// </summary>
        public static void LoadRootOverview(bool doQuickLoad)
        {
            if (webView == null)
            {
                return;
            }

            ConnectionEngine engine = EngineCurrencyManager.DataSourceEngine;

            if (doQuickLoad)
            {
                using (DebugStopwatchManager.Create("RootDashboardOverviewManager.LoadRootDashboardOverView - Quick Load"))
                {
                    string defaultHtml;
                    using (DebugStopwatchManager.Create("HandleCurrentWidgetLayoutForQuickLoad", true, ProfilerLevel.Detailed))
                    {
                        defaultHtml = HandleCurrentWidgetLayoutForQuickLoad(engine);
                    }
                    
                    using (DebugStopwatchManager.Create("Set DocumentText"))
                    {
                        // LoadHtml has to run through ThreadManager.Invoke, as in the other
                        // loaders, because the browser is a GTK widget.
                        ThreadManager.Invoke(() => webView.LoadHtml(defaultHtml));
                    }
                }
            }

            ThreadManager.Execute(() => { LoadRootDashboardOverviewAsync(engine); });
        }

        /// <summary>
        /// Saves whatever the shared browser currently shows. It uses webView without a null check,
        /// so InitWebView must have run first.
        /// </summary>
        public static void SaveAsRootDashboardOverView()
        {
            webView.ShowSaveAsDialog(UIResources.lblDashboard);
        }

        /// <summary>
        /// An explicit Allowed or Denied on the connection decides. Any other value walks the
        /// inherited groups from the end of the array toward the start, and the first explicit
        /// setting wins. With no explicit setting, or a null connection, the result is true. For
        /// example, groups [A Denied, B Inherited, C Allowed] yield true from C.
        /// </summary>
        private static bool GetDocumentationTabVisibilityPermission(ConnectionEngine engine, Connection connection)
        {
            if (connection != null)
            {
                switch (connection.ShowDocumentationTab)
                {
                    case SecurityRoleOverride.Allowed:
                        return true;
                    case SecurityRoleOverride.Denied:
                        return false;
                    default:
                        // The connection itself is included in the group list unless its
                        // credential inheritance mode is Data.
                        bool includeCurrent = connection.CredentialInheritedMode != CredentialInheritedMode.Data;
                        Connection[] groups = GroupConnectionTypeManager.GetInheritedGroups(engine, connection, includeCurrent);
                        for (int i = groups.Length - 1; i > -1; i--)
                        {
                            Connection group = groups[i];
                            if (group != null && group.ShowDocumentationTab != SecurityRoleOverride.Inherited)
                            {
                                switch (group.ShowDocumentationTab)
                                {
                                    case SecurityRoleOverride.Allowed:
                                        return true;
                                    case SecurityRoleOverride.Denied:
                                        return false;
                                }
                            }
                        }

                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Temporarily swaps the global CurrentDashboardWidgetLayout for the stored one, generates
        /// HTML, then restores the previous layout. Local app-data or database saves fetch the
        /// layout by ID; other data sources take the first offline layout. The HTML uses the
        /// current layout when there is no dashboard, Initialize returns false, or offline mode is
        /// unavailable.
        /// </summary>
        private static string HandleCurrentWidgetLayoutForQuickLoad(ConnectionEngine engine)
        {
            DashboardWidgetVaultLayout locaDashboardWidgetLayout = DashboardWidgetManager.CurrentDashboardWidgetLayout;
            // Initialize is called as part of this check, so the data source is initialized before
            // any layout is read.
            if (engine?.DataSource?.Dashboard == null || !engine.DataSource.Initialize())
            {
                return RootDashboardOverviewManager.GenerateHtml();
            }

            if (engine.DataSource.Dashboard.IsLocalAppDataSave || engine.DataSource.Dashboard.IsLocalDatabaseSave)
            {
                DashboardWidgetManager.CurrentDashboardWidgetLayout = engine.DataSource.Dashboard.GetDashboardVaultLayoutByID(Guid.Empty, "D4F9086B-BF33-4A86-8CF8-C59D4350E15D".ToGuid(), engine.RepositoryID.ToGuid());
            }
            else
            {
                if (!engine.OfflineModeAvailable())
                {
                    return RootDashboardOverviewManager.GenerateHtml();
                }
                DashboardWidgetManager.CurrentDashboardWidgetLayout = engine.OfflineEngine?.DashboardInfo?.OfflineDashboardWidgetLayout?.Layouts?.FirstOrDefault();
            }
            string html = RootDashboardOverviewManager.GenerateHtml();
            DashboardWidgetManager.CurrentDashboardWidgetLayout = locaDashboardWidgetLayout;
            return html;
        }

        private static bool HasAssetAccess(ConnectionEngine engine, Connection connection)
        {
            // True for a non-external, non-shortcut connection when the context can view
            // information. A null connection passes both connection checks.
            return !IsExternalRepository(connection) && engine.Context.CanViewInformations && !IsShortcutType(connection);
        }

        private static bool HasAttachmentAccess(ConnectionEngine engine, Connection connection)
        {
            // External repository entries never get attachments; otherwise the role decides per
            // connection.
            return !IsExternalRepository(connection) && engine.Role.CanViewAttachment(connection);
        }

        private static bool HasConfluenceAccess(ConnectionEngine engine, Connection connection)
        {
            // Requires a non-empty external documentation URL, external handbook support, the
            // write right, an online data source and documentation-tab permission. BRAROVAN
            // sub-connections are excluded.
            return !string.IsNullOrEmpty(connection?.ConfluenceDocumentationUrl) && DataSourceManager.CurrentUIDataSource.Handbook.IsExternalSupported && engine.Role.HasAccess(connection, SecurityRoleRight.WriteConnection) && !ConnectionManager.DataSource.IsOffline && GetDocumentationTabVisibilityPermission(engine, connection) && !IsBRAROVANSubConnection(connection);
        }

        /// <summary>
        /// Needs handbook support, the write right, documentation-tab permission, and a connection
        /// that is neither a BRAROVAN sub-connection nor a shortcut. It is false when the root is
        /// selected while GlobalConnectionManager is current. When offline, documentation must be
        /// synchronized in a mode other than Never.
        /// </summary>
        private static bool HasHandbookAccess(ConnectionEngine engine, Connection connection, IConnectionSource source)
        {
            if (engine.DataSource.Handbook.IsSupported && engine.Role.HasAccess(connection, SecurityRoleRight.WriteConnection) && GetDocumentationTabVisibilityPermission(engine, connection) && !IsBRAROVANSubConnection(connection) && !IsShortcutType(connection))
            {
                if (!source.IsConnectionRootSelected || !GlobalConnectionManager.IsCurrent)
                {
                    return !engine.IsOffline || OfflineManager.GetSynchronizeDocumentationToOfflineMode(engine, connection) != SynchronizeDocumentationToOfflineMode.Never;
                }
            }

            return false;
        }

        /// <summary>
        /// Null or external connections get no log tab. Otherwise log support, the
        /// AdvancedLogModification right and a non-shortcut connection are required.
        /// </summary>
        private static bool HasLogAccess(ConnectionEngine engine, Connection connection)
        {
            if (connection?.IsExternalRepository ?? true)
            {
                return false;
            }

            bool hasAccess = engine.DataSource.Log.IsSupported && engine.Role.HasAccess(SecurityRoleDataSourceRight.AdvancedLogModification) && !IsShortcutType(connection);

            if (hasAccess && DataSourceManager.IsHub)
            {
                // For a Hub data source the per-connection LogCreateDelete right replaces the
                // result computed above.
                hasAccess = engine.Role.HasAccess(connection, SecurityRoleRight.LogCreateDelete);
            }

            // Entries in the private vault show logs only when the data-source setting includes
            // private vault logs.
            return hasAccess && (!connection.IsPrivate || (connection.IsPrivate && engine.DataSourceSettings.IncludePrivateVaultLogs));
        }

        /// <summary>
        /// Excludes external and shortcut entries. Either the ShowHideManagementTools right or the
        /// ViewCredentialPasswordFullyMaskedHalfMasked right is enough.
        /// </summary>
        private static bool HasMacroScriptToolsAccess(ConnectionEngine engine, Connection connection)
        {
            if (IsExternalRepository(connection))
            {
                return false;
            }

            if (IsShortcutType(connection))
            {
                return false;
            }

            return engine.Role.HasAccess(SecurityRoleDataSourceRight.ShowHideManagementTools) || engine.Role.HasAccess(SecurityRoleDataSourceRight.ViewCredentialPasswordFullyMaskedHalfMasked);
        }

        private static bool HasPermissionAccess(Connection connection)
        {
            // Needs role support in the data source, outside the private vault and Hub personal. A
            // null connection counts as not a shortcut.
            return ConnectionManager.DataSource.Security.IsRoleSupported && !PrivateConnectionManager.IsCurrent && !DataSourceManager.IsHubPersonal && !IsShortcutType(connection);
        }

        /// <summary>
        /// An Inherited target is resolved through RecorderManager, and Default counts as Disable.
        /// For example, Inherited resolving to Default gives Disable and hides the tab. The data
        /// source must also be BRAROVAN with recording support, the Video right must be held, and
        /// the entry must be neither private nor a shortcut.
        /// </summary>
        private static bool HasRecordingAccess(ConnectionEngine engine, Connection connection)
        {
            if (connection == null || IsExternalRepository(connection))
            {
                return false;
            }
            SessionRecordingTarget recordingTarget = connection.Recording.SessionRecordingTarget;
            if (recordingTarget == SessionRecordingTarget.Inherited)
            {
                recordingTarget = RecorderManager.GetInheritedSessionRecordingTarget(engine, connection);
            }

            if (recordingTarget == SessionRecordingTarget.Default)
            {
                recordingTarget = SessionRecordingTarget.Disable;
            }

            return DataSourceManager.IsBrarovan && SessionRecordingManager.IsSupported(ConnectionManager.DataSource) && engine.Role.HasAccess(SecurityRoleDataSourceRight.Video) && connection != null && !connection.IsPrivate && !IsShortcutType(connection) && recordingTarget != SessionRecordingTarget.Disable;
        }

        /// <summary>
        /// A null connection passes the child and shortcut checks, and HasChildrenLegacy defaults
        /// to true. With sub-connections supported, null therefore gives true. Otherwise legacy
        /// children or engine-known sub-connections are required.
        /// </summary>
        private static bool HasSubConnectionAccess(Connection connection)
        {
            if (IsExternalRepository(connection))
            {
                return false;
            }
            return SubConnectionManager.IsSupported && (connection == null || !connection.IsChildLegacy) && !IsShortcutType(connection) && ((connection?.HasChildrenLegacy ?? true) || EngineCurrencyManager.CurrentUIEngine.HasSubConnections(connection));
        }

        private static bool IsBRAROVANSubConnection(Connection connection)
        {
            // True only for a child entry on an RDMSConnectionDataSource.
            return connection != null && ConnectionManager.DataSource is RDMSConnectionDataSource && connection.IsChildLegacy;
        }

        private static bool IsExternalRepository(Connection connection)
        {
            // Null counts as not external, so the callers' other checks decide for null
            // connections.
            if (connection == null)
            {
                return false;
            }
            return connection.IsExternalRepository;
        }

        private static bool IsShortcutType(Connection connectionToCheck)
        {
            return connectionToCheck != null && connectionToCheck.ConnectionType == ConnectionType.Shortcut;
        }

        #endregion

        #region Methods: Private Static

        /// <summary>
        /// A null connection blanks the browser. Clearing isPAMRootLoading makes a pending PAM
        /// vault root result drop itself instead of replacing this overview.
        /// </summary>
        private void LoadConnectionOverview(Connection connection)
        {
            if (webView == null)
            {
                return;
            }

            if (connection == null)
            {
                webView.Open("about:blank");
                return;
            }

            isPAMRootLoading = false;

            ThreadManager.Execute(() =>
            {
                // Runs on a worker thread. A sealed entry gets the sealed placeholder HTML instead
                // of its export.
                HtmlExportParameters parameters = new HtmlExportParameters { Mode = HtmlExportMode.Html, ShowState = true };
                try
                {
                    string html = connection.SealState == SealState.Sealed ? HtmlExportManager.Sealed(Engine, connection, parameters) : HtmlExportManager.Export(Engine, new List<Connection> { connection }, connection.GetNameExpanded(Engine), parameters);

                    //we clone the connection because we do not want to modify the connection that is in the datasource and we want to prevent showing the variables in the documentation tab
                    Connection clone = connection.Clone(false, true);
                    clone.AllowPasswordVariable = false;

                    // Variable replacement is skipped only for an EmbeddedEdgeChromiumWV2 entry
                    // that has a LoginValue data-entry type and an editor secure note. Every other
                    // case is replaced against the clone, which has AllowPasswordVariable off.
                    if (clone.ConnectionType != ConnectionType.EmbeddedEdgeChromiumWV2 || clone.DataEntry.ConnectionTypes.All(info => info.DataEntryConnectionType != DataEntryConnectionType.LoginValue) || clone.DataEntry.SecureNoteType != SecureNoteType.Editor)
                    {
                        html = VariableManager.ReplaceVariables(Engine, html, clone);
                    }

                    ThreadManager.Invoke(() => webView.LoadHtml(html));
                }
                catch (Exception ex)
                {
                    // On failure the error is logged silently and the browser is blanked on the UI
                    // thread.
                    LogManager.LogSilentError(ex, true);
                    ThreadManager.Invoke(() => webView.Open("about:blank"));
                }
            });
        }

        /// <summary>
        /// Returns at once while a generation is pending. If generation throws, the flag is reset
        /// so a later call can retry.
        /// </summary>
        private void LoadPamVaultRootOverview()
        {
            if (webView == null || isPAMRootLoading)
            {
                return;
            }
            isPAMRootLoading = true;
            ThreadManager.Execute(() =>
            {
                using (DebugStopwatchManager.Create("PamVaultManager.GenerateRootDashboardOverview"))
                {
                    string completeHtml;
                    try
                    {
                        completeHtml = PamVaultManager.GenerateRootDashboardOverview(Engine);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex, true);
                        isPAMRootLoading = false;
                        return;
                    }

                    // The flag is cleared when LoadConnectionOverview ran meanwhile; the PAM
                    // result is then dropped so it cannot overwrite that overview.
                    if (!isPAMRootLoading)
                    {
                        return;
                    }

                    ThreadManager.Invoke(() =>
                    {
                        webView.LoadHtml(completeHtml);
                        isPAMRootLoading = false;
                    });
                }
            });
        }

        /// <summary>
        /// Runs on a worker thread from LoadRootOverview. A null engine falls back to the current
        /// UI engine, and a missing data source turns PAM approval off in the generated HTML.
        /// </summary>
        private static void LoadRootDashboardOverviewAsync(ConnectionEngine engine)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }
            using (DebugStopwatchManager.Create("RootDashboardOverviewManager.LoadRootDashboardOverViewAsync - Full Load"))
            {
                string html = RootDashboardOverviewManager.GenerateHtml(engine.DataSource?.SupportPAMApproval ?? false);
                ThreadManager.Invoke(() => webView.LoadHtml(html));
            }
        }

        private bool WebViewOnOnDecidePolicyHandler(nint view, nint decision, WebView.WebKitPolicyDecisionType type)
        {
            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
            {
                return false;
            }

            string uriString = WebView.GetDecisionUri(decision);

            if (string.IsNullOrEmpty(uriString))
            {
                return false;
            }

            if (!uriString.Contains("://", StringComparison.OrdinalIgnoreCase) && !uriString.Contains("about:blank", StringComparison.OrdinalIgnoreCase))
            {
                uriString = "https://" + uriString;
            }

            if (!Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri))
            {
                return false;
            }

            // Internal links stop the page load and are routed by NavigationInternalManager. This
            // is the only path that returns true.
            if (NavigationInternalManager.IsInternal(uri))
            {
                webView.StopLoading();
                NavigationInternalManager.Navigate(Engine, uri);
                return true;
            }

            // A new-window request for an external link opens it in the system browser, yet still
            // returns false like every other navigation that falls through.
            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NEW_WINDOW_ACTION)
            {
                //if it is not an internal link, we will open it externally
                WebBrowserService.OpenBrowser(uriString);
                return false;
            }

            return false;
        }

        #endregion
    }
}
