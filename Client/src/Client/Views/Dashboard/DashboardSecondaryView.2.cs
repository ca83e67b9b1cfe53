/*
 * Hosts the secondary dashboard: a notebook of tab pages whose visibility and content follow the
 * selected entry. LoadAllowedViews picks which pages exist from AllowedDashboards.
 * LoadConnectionViews then hides the pages the user may not see through SetControlState and fills
 * only the page on screen through LoadCurrentView. Tab switches and theme changes rerun that load
 * through OnTabChange, which the isLoading flag mutes while visibility is being rearranged. The
 * overview page shows HTML in one static web view shared by all instances; it is built on
 * background threads and handed back to the UI thread with ThreadManager.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Client.Bases;
using Client.Controls;
using Client.Controls.Menus;
using Client.Enums;
using Client.Humanizer;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.DetailViews;
using Client.Views.Embedded;
using Daldevel.HubPersonal.HubPersonalAPI.Configuration;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using MenuItem = Gtk.MenuItem;
using Label = Gtk.Label;
using MouseButton = Client.Enums.MouseButton;
using ExtensionUtils = Daldevel.Utils.ExtensionUtils;

namespace Client.Views.Dashboard
{
    /// <summary>
    /// Pages are plain vertical boxes. Each loader either clears a box or reuses its first child,
    /// and the Current* properties below read that first child to find the embedded view.
    /// </summary>
    public class DashboardSecondaryView : CustomBox
    {
        /// <summary>
        /// Bound from the UI builder definition before the constructor body runs. The constructor
        /// appends every page to it, so page numbers follow that append order.
        /// </summary>
        [Builder.Object] private readonly Notebook notebookViews;

        private readonly List<DashboardViewsOption> dashboardViews;

        /// <summary>
        /// True only while LoadAllowedViews rearranges page visibility. While it is set,
        /// OnTabChange returns early and LoadCurrentView skips the administration, documentation,
        /// attachment, log and recording loads.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Set while a PAM vault root overview is being generated in the background. It blocks a
        /// second generation, and when LoadConnectionOverview clears it, the pending result is
        /// dropped.
        /// </summary>
        private bool isPAMRootLoading;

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
        /// Expand lets the notice page fill the notebook; the constructor adds its single label.
        /// </summary>
        private readonly Box boxUnsupported = new Box(Orientation.Vertical, 0) {Expand = true};
        /// <summary>
        /// Kept as a field because SetControlState rewrites the documentation tab title for each
        /// entry.
        /// </summary>
        private readonly Label lblDocumentation = new Label();

        /// <summary>
        /// One web view for the whole process. The first InitWebView creates it and attaches its
        /// script and navigation handlers only then; each instance moves it into its own overview
        /// box.
        /// </summary>
        private static WebView webView;

        public DashboardSecondaryView() : base()
        {
            boxUnsupported.Add(new Label(UIResources.lblNotSupportedInLinux) {Visible = true, Sensitive = true, MarginTop = 20, MarginStart = 20});

            // Append order fixes page numbers: the overview box is page 0, which LoadAllowedViews
            // and SetControlState fall back to.
            notebookViews.AppendPage(boxDashboard, new Label(UIResources.gbOverview));
            notebookViews.AppendPage(boxEntries, new Label(UIResources.lblEntries)); 
            notebookViews.AppendPage(boxDocumentation, lblDocumentation);
            notebookViews.AppendPage(boxAttachements, new Label(UIResources.lblAttachments));
            notebookViews.AppendPage(boxLogs, new Label(UIResources.lblLogs));
            notebookViews.AppendPage(boxRecordings, new Label(UIResources.gbRecordings));
            notebookViews.AppendPage(boxAdministration, new Label(UIResources.lblAdministration));
            notebookViews.AppendPage(boxUnsupported, new Label(UIResources.lblUnsupported));

            // With NoShowAll set, a ShowAll on the notebook leaves each page's Visible as
            // LoadAllowedViews and SetControlState set it, so hidden tabs stay hidden.
            foreach (var child in notebookViews.Children)
                child.NoShowAll = true; // Prevents notebook from showing all tabs: Ticket: 30933

            // A theme change reloads the current page the same way a tab switch does. The args are
            // passed as null, and OnTabChange does not read them.
            Gtk.Settings.Default.AddSignalHandler("notify::gtk-theme-name", new EventHandler((sender, _) => OnTabChange(sender, null)));
            notebookViews.SwitchPage += OnTabChange;
        }

        /// <summary>
        /// Must be set before LoadAllowedViews, LoadConnectionViews or any tab change, since those
        /// read it without a null check.
        /// </summary>
        public DashboardViewsOption[] AllowedDashboards { get; set; }
        public Container CurrentContainer => notebookViews.CurrentPageWidget as Container;

        /// <summary>
        /// The current page's first child when that child is a BaseEmbeddedView; null when the page
        /// is empty or holds another kind of widget.
        /// </summary>
        public Widget CurrentEmbeddedView =>
            (CurrentPageWidget as Container)?.Children is { Length: > 0 } children
                ? children[0] as BaseEmbeddedView
                : null;
        
        public Widget CurrentPageWidget => notebookViews.CurrentPageWidget;
        
        /// <summary>
        /// Falls back to the current page's first child. When no embedded view is found, it expects
        /// the page to be a container with at least one child.
        /// </summary>
        public Widget CurrentView => CurrentEmbeddedView ?? CurrentContainer.Children[0];
        
        /// <summary>
        /// Set by callers so the next documentation load reloads even an unchanged entry;
        /// LoadDocumentation clears it when it runs to the end.
        /// </summary>
        public bool ForceRefreshDocumentation { get; set; }
        
        /// <summary>
        /// The last entry passed to LoadDocumentation, recorded even when that load fails. It is
        /// used to skip reloading the same entry.
        /// </summary>
        public Connection PreviousConnectionDocumentation { get; set; }
        
        private Widget[] DashboardWidgets => notebookViews.Children;

        /// <summary>
        /// Maps each allowed option to its page and makes only those pages visible; several options
        /// share the overview box. Example: with {ROOT_OVERVIEW, LOGS} allowed while documentation
        /// is on screen, only the overview and logs pages stay visible and the notebook jumps to
        /// page 0.
        /// </summary>
        public void LoadAllowedViews()
        {
            // Set so that the visibility changes and page switch below do not trigger OnTabChange
            // reloads.
            isLoading = true;

            var visibleViews = new List<Widget>();

            foreach (var dashboardView in AllowedDashboards)
            {
                switch (dashboardView)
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
                        // The policy that hides all recording panels keeps the recordings page
                        // hidden even when the option is allowed.
                        if (PolicyManager.Policy.DashboardHideAllRecordingsPanels)
                            break;
                        visibleViews.Add(boxRecordings);
                        break;
                    case DashboardViewsOption.UNSUPPORTED:
                        visibleViews.Add(boxUnsupported);
                        break;
                }
            }

            // Computed before visibility changes: if the page on screen is not among the new
            // pages, the notebook goes back to page 0.
            var needUpdateNotebookDisplay = !visibleViews.Contains(CurrentPageWidget);
            DashboardWidgets.ForEach(view => { view.Visible = visibleViews.Contains(view); });

            if (needUpdateNotebookDisplay)
                notebookViews.CurrentPage = 0;

            isLoading = false;
        }

        /// <summary>
        /// Order matters. The web view must be inside the overview box before SetControlState picks
        /// the page, and LoadCurrentView fills whatever page is current after that. Refresh is
        /// false here, so documentation for the same entry is not reloaded.
        /// </summary>
        public void LoadConnectionViews(IConnectionSource source)
        {
            InitWebView();
            SetControlState(source);
            LoadCurrentView(source, false);
        }

        /// <summary>
        /// Forwards to the administration view only when LoadAdministration has already created
        /// one; otherwise nothing happens.
        /// </summary>
        public void SaveAsAdministrationDashboardOverView()
        {
            if (boxAdministration?.Children.Length > 0)
            {
                if (boxAdministration.Children[0] is EmbeddedAdministrationView eav)
                    eav.SaveAsAdministrationDashboardOverView();
            }
        }
        
        /// <summary>
        /// Only the documentation page is checked here: CheckSave is called on its handbook view
        /// when that page is on screen. OnTabChange calls this before reloading.
        /// </summary>
        public void SaveEmbeddedViews()
        {
            if (CurrentPageWidget == boxDocumentation)
            {
                if (boxDocumentation.Children.Length > 0)
                {
                    if (boxDocumentation.Children[0] is ConnectionHandbookView cvhbv)
                        cvhbv.CheckSave();
                }
            }
        }

        /// <summary>
        /// Switches to the page for the given option. ENTRIES, UNSUPPORTED and policy-hidden
        /// RECORDINGS leave widget null, so the current page is kept.
        /// </summary>
        public void SelectDashboardView(DashboardViewsOption view)
        {
            Box widget = null;
            
            switch (view)
            {
                case DashboardViewsOption.OVERVIEW:
                case DashboardViewsOption.ROOT_OVERVIEW:
                case DashboardViewsOption.PAM_VAULT_ROOT:
                    widget = boxDashboard;
                    break;
                case DashboardViewsOption.LOGS:
                    widget = boxLogs;
                    break;
                case DashboardViewsOption.DOCUMENTATION:
                    widget = boxDocumentation;
                    break;
                case DashboardViewsOption.ATTACHMENTS:
                    widget = boxAttachements;
                    break;
                case DashboardViewsOption.ADMINISTRATION:
                    widget = boxAdministration;
                    break;
                case DashboardViewsOption.RECORDINGS:
                    if (PolicyManager.Policy.DashboardHideAllRecordingsPanels)
                        break;
                    widget = boxRecordings;
                    break;
            }
            
            if (widget == null)
                return;
            
            // PageNum gives the box's index in the notebook. Setting CurrentPage fires SwitchPage,
            // which reloads the page through OnTabChange unless isLoading is set.
            notebookViews.CurrentPage = notebookViews.PageNum(widget);
        }
        
        /// <summary>
        /// Raised by the recordings list to jump to a log; does nothing when the logs page is
        /// hidden or not in the notebook. The list is read from the box after the page switch
        /// rather than kept, so the selection goes to whatever list the box holds at that point.
        /// </summary>
        private void GoToLogs(object sender, GoToLogsEventArgs args)
        {
            if (!boxLogs.Visible || notebookViews.PageNum(boxLogs) == -1)
                return;
            
            notebookViews.CurrentPage = notebookViews.PageNum(boxLogs);

            if (boxLogs.Children is { Length: > 0 } children)
            {
                if (children[0] is ConnectionLogListView clv)
                    clv.SelectLogById(args.LogId);
            }
        }

        /// <summary>
        /// The mirror of GoToLogs, raised by the log list: it shows the recordings page and selects
        /// the recording by id in the list the box holds after the switch.
        /// </summary>
        private void GoToRecordings(object sender, GoToRecordingsEventArgs args)
        {
            if (!boxRecordings.Visible || notebookViews.PageNum(boxRecordings) == -1)
                return;
            
            notebookViews.CurrentPage = notebookViews.PageNum(boxRecordings);
            
            if (boxRecordings.Children is { Length: > 0 } children)
            {
                if (children[0] is ConnectionRecordingListView crlv)
                    crlv.SelectRecordingById(args.RecordingId);
            }
        }
        
        /// <summary>
        /// Creates the shared web view once and registers the nativeListener script channel, whose
        /// messages reach OnMessageReceived. Every call then reparents the view into this
        /// instance's overview box.
        /// </summary>
        private void InitWebView()
        {
            if (webView == null)
            {
                webView = new WebView(false)
                {
                    Visible = true,
                    Expand = true,
                    CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
                    ContextMenuEnabled = false
                };

                webView.RegisterScriptMessageHandler("nativeListener");
                webView.OnScriptMessageReceivedHandler += OnMessageReceived;
                webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
            }

            WidgetUtils.SwitchParent(webView, boxDashboard);
        }
        
        /// <summary>
        /// Handles messages that page script posts on the nativeListener channel. Only UNSEAL is
        /// acted on; empty and other messages are ignored. Unsealing asks for confirmation naming
        /// the entry, and the view is refreshed only when ConnectionManager.UnsealEntry reports
        /// success.
        /// </summary>
        private void OnMessageReceived(IntPtr contentmanager, IntPtr result)
        {
            var msg = WebView.GetJavascriptResultMessage(result);

            if (string.IsNullOrEmpty(msg))
                return;

            if (msg == "UNSEAL")
            {
                // The entry comes from the main window's current selection, not from the message.
                var entry = UIManager.FrmMain.CurrentConnection;
                if (entry != null)
                {
                    if (UIManager.ShowYesNoWarningMessage(string.Format(MsgResources.SealedEntryXIsAboutToBeUnsealedAndNotifyAllAdministratorsAreYouSureYouWantToProceed, entry.Name)) == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (ConnectionManager.UnsealEntry(entry))
                            UIManager.RefreshView();
                    }
                }
            }
        }
        
        /// <summary>
        /// Reuses an existing administration view by reloading it; otherwise packs a new one built
        /// for the selected entry's engine. Unlike attachments and logs, this page is not cleared
        /// first.
        /// </summary>
        private void LoadAdministration(IConnectionSource source)
        {
            if (!AllowedDashboards.Contains(DashboardViewsOption.ADMINISTRATION))
                return;

            if (!boxAdministration.Children.IsNullOrEmpty())
            {
                var eav = boxAdministration.GetFirstChildOfType<EmbeddedAdministrationView>();

                if (eav != null)
                {
                    eav.Reload();
                    return;
                }
            }
            
            boxAdministration.PackStart(new EmbeddedAdministrationView(null, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection)), true, true, 0);
        }
        
        /// <summary>
        /// Same reuse rule as the administration page: an existing entries view is reloaded with
        /// the new source, and only an empty box gets a new view.
        /// </summary>
        private void LoadEntriesOverview(IConnectionSource source)
        {
            if (!AllowedDashboards.Contains(DashboardViewsOption.ENTRIES))
                return;
            
            if (!boxEntries.Children.IsNullOrEmpty())
            {
                var eev = boxEntries.GetFirstChildOfType<EmbeddedEntriesView>();

                if (eev != null)
                {
                    eev.Reload(source);
                    return;
                }
            }

            boxEntries.PackStart(new EmbeddedEntriesView(source), true, true, 0);
        }
        
        /// <summary>
        /// Rebuilds the attachment list for the entry each time; a null entry leaves the previous
        /// list in place. Errors while building are shown as a silent error message instead of
        /// propagating into the tab switch.
        /// </summary>
        private void LoadAttachments(Connection connection)
        {
            if (connection == null)
                return;

            try
            {
                Extensions.ClearWidgets(boxAttachements);
                boxAttachements.PackStart(new AttachmentListView(connection), true, true, 0);
            }
            catch (Exception ex)
            {
                UIService.ShowSilentErrorMessage(ex.Message);
            }
        }
        
        /// <summary>
        /// Builds a fresh log list on each load and wires its recordings link to GoToRecordings, so
        /// a log can open its recording on the recordings page.
        /// </summary>
        private void LoadConnectionLogs(Connection connection)
        {
            if (connection == null)
                return;
            
            var list = new ConnectionLogListView(connection);
            list.OnGoToRecordings += GoToRecordings;

            Extensions.ClearWidgets(boxLogs);
            boxLogs.PackStart(list, true, true, 0);
        }

        /// <summary>
        /// Fills only the page on screen. The entry is the engine's root connection when the root
        /// is selected outside favorites and the engine has a root; otherwise it is the selected
        /// entry or group. The overview check stands alone, so with OVERVIEW allowed the entry
        /// overview loads and the chain below still runs. Each later branch needs its page current,
        /// its option allowed and its access check true; all but the first three also need
        /// isLoading false.
        /// </summary>
        private void LoadCurrentView(IConnectionSource source, bool refresh)
        {
            if (source == null)
                return;

            // Same entry choice as SetControlState, so visibility and content are decided for the
            // same entry.
            var connection = source.IsConnectionRootSelected && !FavoriteManager.IsCurrent &&
                             EngineCurrencyManager.CurrentUIEngine.HasRootConnection
                ? EngineCurrencyManager.CurrentUIEngine.RootConnection
                : source.CurrentConnectionWithGroup;

            // These checks omit the seal-state, handbook-document and recording-policy conditions
            // that SetControlState adds. Here they only gate loading; visibility was already
            // decided there.
            var allowLog = HasLogAccess(connection);
            var allowDocumentation = HasHandbookAccess(connection, source);
            var allowAdministration = source.IsConnectionRootSelected && !PrivateConnectionManager.IsCurrent && EngineCurrencyManager.EngineOrDefault(connection).Context.IsAdministrator && !OptionManager.Options.HideRootAdministrationPanel;
            var allowAttachment = HasAttachmentAccess(connection);
            var allowRecording = HasRecordingAccess(connection);
            
            // Protects the overview loads below when InitWebView has not run yet, for example on a
            // tab change before LoadConnectionViews.
            if (webView == null)
                InitWebView();

            if (AllowedDashboards.Contains(DashboardViewsOption.OVERVIEW) && CurrentPageWidget == boxDashboard)
            {
                LoadConnectionOverview(connection);
            }

            if (AllowedDashboards.Contains(DashboardViewsOption.ENTRIES) && CurrentPageWidget == boxEntries)
            {
                LoadEntriesOverview(source);
            }
            else if (AllowedDashboards.Contains(DashboardViewsOption.ROOT_OVERVIEW) && CurrentPageWidget == boxDashboard)
            {
                LoadRootOverview(false);
            }
            else if (AllowedDashboards.Contains(DashboardViewsOption.PAM_VAULT_ROOT) && CurrentPageWidget == boxDashboard)
            {
                LoadPamVaultRootOverview();
            }
            else if (!isLoading && CurrentPageWidget == boxAdministration && AllowedDashboards.Contains(DashboardViewsOption.ADMINISTRATION) && allowAdministration && !ConnectionManager.DataSource.IsReadOnly)
            {
                LoadAdministration(source);
            }
            else if (!isLoading && CurrentPageWidget == boxDocumentation && AllowedDashboards.Contains(DashboardViewsOption.DOCUMENTATION) && allowDocumentation)
            {
                LoadDocumentation(connection, refresh);
            }
            else if (!isLoading && CurrentPageWidget == boxAttachements && AllowedDashboards.Contains(DashboardViewsOption.ATTACHMENTS) && allowAttachment)
            {
                LoadAttachments(connection);
            }
            else if (!isLoading && CurrentPageWidget == boxLogs && AllowedDashboards.Contains(DashboardViewsOption.LOGS) && allowLog)
            {
                LoadConnectionLogs(connection);
            }
            else if (!isLoading && CurrentPageWidget == boxRecordings && AllowedDashboards.Contains(DashboardViewsOption.RECORDINGS) && allowRecording)
            {
                // With the root selected, a null entry is passed instead of the root connection.
                LoadRecordings(source.IsConnectionRootSelected ? null : connection);
            }
        }
        
        /// <summary>
        /// Creates the handbook view on first use, and that new view is built for the entry. Later
        /// calls reuse it and reload only when the entry changed or a refresh is asked for.
        /// Example: a tab switch (refresh true) on the same entry reloads, while
        /// LoadConnectionViews (refresh false) for the same entry returns early.
        /// </summary>
        private void LoadDocumentation(Connection connection, bool refresh)
        {
            if (connection == null)
                return;

            try
            {
                // An empty box or a different child is replaced by a new handbook view for this
                // entry, and the method returns without the reload below.
                if (boxDocumentation.Children.Length == 0 || !(boxDocumentation.Children[0] is ConnectionHandbookView viewer))
                {
                    Extensions.ClearWidgets(boxDocumentation);
                    boxDocumentation.PackStart(new ConnectionHandbookView(connection){AllowOpenInTab = true}, true, true, 0);
                    return;
                }

                if (!refresh && PreviousConnectionDocumentation == connection)
                    return;

                viewer.LoadConnectionInControls(connection, refresh || ForceRefreshDocumentation);
            }
            catch (Exception ex)
            {
                UIService.ShowSilentErrorMessage(ex.Message);
            }
            finally
            {
                // Runs on every path, including early returns and errors, so the next call
                // compares against this entry.
                PreviousConnectionDocumentation = connection;
            }

            // Reached only when the try block finishes without returning; the returns inside it
            // leave ForceRefreshDocumentation set for the next load.
            ForceRefreshDocumentation = false;
        }

        /// <summary>
        /// Rebuilds the recording list each time and links it to GoToLogs; a null entry is passed
        /// through unchanged.
        /// </summary>
        private void LoadRecordings(Connection connection)
        {
            var list = new ConnectionRecordingListView(connection);
            list.OnGoToLogs += GoToLogs;
            
            Extensions.ClearWidgets(boxRecordings);
            boxRecordings.PackStart(list, true, true, 0);
        }

        /// <summary>
        /// Runs on notebook page switches and theme changes. It saves pending documentation, then
        /// reloads the current page from the main window's tree source with refresh true. It is
        /// muted while isLoading is set, and a null tree source makes LoadCurrentView return.
        /// </summary>
        private void OnTabChange(object sender, SwitchPageArgs args)
        {
            if (isLoading)
                return;

            SaveEmbeddedViews();
            LoadCurrentView(UIManager.FrmMain?.TreeSource, true);
        }

        /// <summary>
        /// Decides which optional pages are visible for the selected entry. The current page is
        /// kept if it stays visible; otherwise the notebook goes to page 0. Only logs,
        /// documentation, administration, attachments and recordings are toggled; overview, entries
        /// and unsupported keep the visibility LoadAllowedViews gave them.
        /// </summary>
        private void SetControlState(IConnectionSource source)
        {
            var connection = source.IsConnectionRootSelected && !FavoriteManager.IsCurrent &&
                             EngineCurrencyManager.CurrentUIEngine.HasRootConnection
                ? EngineCurrencyManager.CurrentUIEngine.RootConnection
                : source.CurrentConnectionWithGroup;

            // The tab title is the entry's documentation title, capped at 60 characters. A
            // 70-character title shows its first 57 characters plus "...", 60 in all; an empty or
            // missing title uses the default label.
            lblDocumentation.Text = string.IsNullOrEmpty(connection?.DocumentationTitle) ? UIResources.lblDocumentation :
                connection.DocumentationTitle.Length > 60
                    ? connection.DocumentationTitle.Substring(0, 57) + "..."
                    : connection.DocumentationTitle;
                
            // HasLogAccess is false for a null entry, so the seal state is read only on a non-null
            // one; sealed entries hide their logs.
            var allowLog = HasLogAccess(connection) && connection.SealState != SealState.Sealed;
            // A document entry of handbook type gets no documentation tab; other document types
            // and non-document entries follow the access check.
            var allowDocumentation = HasHandbookAccess(connection, source) && connection != null &&
                    (connection.ConnectionType != ConnectionType.Document || connection.Document.DocumentType != DocumentConnectionType.Handbook);

            // Administration shows only at the root, while PrivateConnectionManager is not
            // current, for administrators of the entry's engine, and when the option that hides
            // the root administration panel is off.
            var allowAdministration = source.IsConnectionRootSelected && !PrivateConnectionManager.IsCurrent && EngineCurrencyManager.EngineOrDefault(connection).Context.IsAdministrator && !OptionManager.Options.HideRootAdministrationPanel;
            var allowAttachment = HasAttachmentAccess(connection);
            var allowRecording = HasRecordingAccess(connection) && !PolicyManager.Policy.DashboardHideAllRecordingsPanels;

            // Captured before the visibility changes so the same page can be reselected by number
            // afterwards.
            var widget = notebookViews.CurrentPageWidget;
            
            boxLogs.Visible = AllowedDashboards.Contains(DashboardViewsOption.LOGS) && allowLog;
            boxDocumentation.Visible = AllowedDashboards.Contains(DashboardViewsOption.DOCUMENTATION) && allowDocumentation;
            boxAdministration.Visible = AllowedDashboards.Contains(DashboardViewsOption.ADMINISTRATION) &&  allowAdministration;
            boxAttachements.Visible = AllowedDashboards.Contains(DashboardViewsOption.ATTACHMENTS) && allowAttachment;
            boxRecordings.Visible = AllowedDashboards.Contains(DashboardViewsOption.RECORDINGS) && allowRecording;

            // If the captured page is now hidden, page 0 is selected instead; the resulting page
            // switch triggers OnTabChange.
            notebookViews.CurrentPage = widget.Visible ? notebookViews.PageNum(widget) : 0;
        }
        
        /// <summary>
        /// Does nothing until the shared web view exists. With quick load, HTML built from a stored
        /// layout is generated on the calling thread and shown first; then the full overview is
        /// generated in the background and replaces it. LoadCurrentView passes false, which skips
        /// the quick step.
        /// </summary>
        public static void LoadRootOverview(bool doQuickLoad = true)
        {
            if (webView == null)
                return;

            // The same engine is used for both loads, so the quick and full pages describe one
            // data source.
            var engine = EngineCurrencyManager.DataSourceEngine;
            
            if (doQuickLoad)
            {
                using (DebugStopwatchManager.Create("RootDashboardOverviewManager.LoadRootDashboardOverView - Quick Load"))
                {
                    string defaultHtml;
                    using (DebugStopwatchManager.Create("HandleCurrentWidgetLayoutForQuickLoad", true, ProfilerLevel.VERBOSE))
                        defaultHtml = HandleCurrentWidgetLayoutForQuickLoad(engine);
                    
                    using (DebugStopwatchManager.Create("Set DocumentText"))
                         ThreadManager.Invoke(() => { webView.LoadHtml(defaultHtml); }, false);
                }
            }

            ThreadManager.Execute(() =>
            {
                LoadRootDashboardOverviewAsync(engine);
            });
        }
        
        /// <summary>
        /// Opens the web view's save dialog for the page it shows, titled with the dashboard label;
        /// the shared web view must already exist.
        /// </summary>
        public static void SaveAsRootDashboardOverView()
        {
            webView.ShowSaveAsDialog(UIResources.lblDashboard);
        }

        #region Private

        /// <summary>
        /// Resolves the documentation tab setting. The entry's own Inherit gives true, Deny gives
        /// false, and any other value defers to the inherited groups. A null entry, or no deciding
        /// group, gives true.
        /// </summary>
        private static bool GetDocumentationTabVisibilityPermission(Connection connection, ConnectionEngine engine)
        {
            var con = connection;
            if (con != null)
            {
                switch (con.ShowDocumentationTab)
                {
                    case SecurityRoleOverride.Inherit:
                        return true;
                    case SecurityRoleOverride.Deny:
                        return false;
                }

                // The inherited-group lookup receives false when the entry's credential
                // inheritance mode is Strict, and true otherwise.
                var allow = con.CredentialInheritedMode != CredentialInheritedMode.Strict;

                // Inherit from group
                Connection[] groupInherit = GroupConnectionTypeManager.GetInheritedGroups(con,
                    allow,
                    engine);
                // Scans from the last array element to the first; the first group whose setting is
                // Inherit or Deny decides. Example: for [A, B, C] with C FromParent and B Deny,
                // the result is false without looking at A.
                for (int i = groupInherit.Length - 1; i > -1; i--)
                {
                    Connection groupInheritCon = groupInherit[i];
                    if (groupInheritCon != null)
                    {
                        if (groupInheritCon.ShowDocumentationTab != SecurityRoleOverride.FromParent)
                        {
                            switch (groupInheritCon.ShowDocumentationTab)
                            {
                                case SecurityRoleOverride.Inherit:
                                    return true;
                                case SecurityRoleOverride.Deny:
                                    return false;
                            }
                        }
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Produces the quick-load HTML. The global layout is swapped for a stored one only while
        /// generating: the layout read by ID for locally saved dashboards, or the first offline
        /// layout when offline mode is supported. The previous layout is put back before returning.
        /// Without a dashboard, when Initialize fails, or when offline mode is not supported, the
        /// HTML is generated from the current layout unchanged.
        /// </summary>
        private static string HandleCurrentWidgetLayoutForQuickLoad(ConnectionEngine engine)
        {
            var currentDashboardWidgetLayout = DashboardWidgetManager.CurrentDashboardWidgetLayout;
            if (engine?.DataSource?.Dashboard is not null && engine.DataSource.Initialize())
            {
                if (engine.DataSource.Dashboard.IsLocalAppDataSave || engine.DataSource.Dashboard.IsLocalDatabaseSave)
                {
                    DashboardWidgetManager.CurrentDashboardWidgetLayout = engine.DataSource.Dashboard.GetDashboardVaultLayoutByID(Guid.Empty, "D4F9086B-BF33-4A86-8CF8-C59D4350E15D".ToGuid(), engine.RepositoryID.ToGuid());
                }
                else
                {
                    if (!OfflineManager.IsSupported)
                        return RootDashboardOverviewManager.GenerateHtml(engine: engine); 
                    
                    // Becomes null when the offline engine has no layouts, and GenerateHtml below
                    // then runs with that null layout set.
                    DashboardWidgetManager.CurrentDashboardWidgetLayout = engine.OfflineEngine?.DashboardInfo?.OfflineDashboardWidgetLayout?.Layouts?.FirstOrDefault();   
                }
            }
            else
            {
                return RootDashboardOverviewManager.GenerateHtml(engine: engine);
            }

            var html = RootDashboardOverviewManager.GenerateHtml(engine: engine);

            // Restores the layout the rest of the UI reads, so the quick load leaves it unchanged.
            DashboardWidgetManager.CurrentDashboardWidgetLayout = currentDashboardWidgetLayout;
            return html;
        }
        
        private static bool HasAssetAccess(Connection connection)
        {
            return !IsExternalRepository(connection) && EngineCurrencyManager.EngineOrDefault(connection).Context.CanViewInformations && !IsShortcutType(connection);
        }
        
        /// <summary>
        /// External-repository entries never get attachments; for the rest, AttachmentManager
        /// decides against the data source's engine.
        /// </summary>
        private static bool HasAttachmentAccess(Connection connection)
        {
            return !IsExternalRepository(connection) && AttachmentManager.HasAttachmentAccess(connection, ConnectionManager.DataSource.Engine);
        }

        private static bool HasConfluenceAccess(Connection connection)
        {
            return !string.IsNullOrEmpty(connection?.ConfluenceDocumentationUrl) &&
                   DataSourceManager.CurrentUIDataSource.Handbook.IsExternalSupported &&
                   EngineCurrencyManager.EngineOrDefault(connection).Role.HasAccess(connection, SecurityRoleRight.ViewDocument) &&
                   !ConnectionManager.DataSource.IsOffline &&
                   GetDocumentationTabVisibilityPermission(connection, EngineCurrencyManager.EngineOrDefault(connection)) &&
                   !IsBRAROVANSubConnection(connection);
        }
        
        /// <summary>
        /// Every condition must hold: handbook support and the view-document right on the entry's
        /// engine, the tab-visibility setting, IsBRAROVANSubConnection false, not a shortcut, not
        /// the root while GlobalConnectionManager is current, and not offline when documentation is
        /// synchronized only for the current entry.
        /// </summary>
        private static bool HasHandbookAccess(Connection connection, IConnectionSource source)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).DataSource.Handbook.IsSupported
                   && EngineCurrencyManager.EngineOrDefault(connection).Role.HasAccess(connection, SecurityRoleRight.ViewDocument)
                   && GetDocumentationTabVisibilityPermission(connection, EngineCurrencyManager.EngineOrDefault(connection))
                   && !IsBRAROVANSubConnection(connection)
                   && !IsShortcutType(connection)
                   && (!source.IsConnectionRootSelected || !GlobalConnectionManager.IsCurrent)
                   && !(OfflineManager.IsOffline && OfflineManager.GetSynchronizeDocumentationToOfflineMode(EngineCurrencyManager.CurrentUIEngine, connection) == SynchronizeDocumentationToOfflineMode.OnlyCurrentEntry);
        }
        
        /// <summary>
        /// Null and external-repository entries have no logs. Otherwise it needs log support, the
        /// data-source right to view log entries and a non-shortcut entry; on a hub, the
        /// entry-level ViewLogs right must also hold. Private entries also need the
        /// IncludePrivateVaultLogs setting.
        /// </summary>
        private static bool HasLogAccess(Connection connection)
        {
            if (connection?.IsExternalRepository ?? true)
                return false;

            var log = ConnectionManager.DataSource.Log.IsSupported &&
                      SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewLogEntries) &&
                      !IsShortcutType(connection);

            if (log && DataSourceManager.IsHub)
            {
                log = EngineCurrencyManager.EngineOrDefault(connection).Role.HasAccess(connection, SecurityRoleRight.ViewLogs);
            }

            return log && (!connection.IsPrivate || connection is { IsPrivate: true } && ConnectionManager.DataSourceSettings.IncludePrivateVaultLogs);
        }
        
        private static bool HasMacroScriptToolsAccess(Connection connection)
        {
            if (IsExternalRepository(connection))
                return false;

            if (IsShortcutType(connection))
                return false;

            return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewMacroScriptTools) ||
                   SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewMacroScriptToolsOutput);
        }
        
        private static bool HasPermissionAccess(Connection connection)
        {
            return ConnectionManager.DataSource.Security.IsRoleSupported && !PrivateConnectionManager.IsCurrent &&
                   !DataSourceManager.IsHubPersonal &&
                   !IsShortcutType(connection);
        }

        /// <summary>
        /// Null and external entries get no recordings page. An Inherit target is resolved through
        /// RecorderManager, and Off is treated like PlayBackOnly, so both hide the page. Other
        /// targets pass only when DataSourceManager.IsBrarovan holds, session recording is
        /// supported, the user may view the recordings list, and the entry is neither private nor a
        /// shortcut.
        /// </summary>
        private static bool HasRecordingAccess(Connection connection)
        {
            if (connection == null)
                return false;

            if (IsExternalRepository(connection))
                return false;

            var sessionRecordingTarget = connection.Recording.SessionRecordingTarget == SessionRecordingTarget.Inherit
                ? RecorderManager.GetInheritedSessionRecordingTarget(connection)
                : connection.Recording.SessionRecordingTarget;

            if (sessionRecordingTarget == SessionRecordingTarget.Off)
                sessionRecordingTarget = SessionRecordingTarget.PlayBackOnly;

            return DataSourceManager.IsBrarovan &&
                   SessionRecordingManager.IsSupported(ConnectionManager.DataSource) &&
                   SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewRecordingsList) &&
                   connection != null &&
                   !connection.IsPrivate &&
                   !IsShortcutType(connection) &&
                   sessionRecordingTarget != SessionRecordingTarget.PlayBackOnly;
        }
        
        private static bool HasRemoteManagementAccess(Connection connection)
        {
            if (IsExternalRepository(connection))
                return false;

            if (IsShortcutType(connection))
                return false;

            return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewManageDevicesAssetHardware) ||
                   SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewManageDevicesAssetSoftware) ||
                   SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewManageDevicesRemoteControl);
        }
        
        private static bool HasSubConnectionAccess(Connection connection)
        {
            if (IsExternalRepository(connection))
                return false;

            if (SubConnectionManager.IsSupported && (connection is not { IsChildLegacy: true }))
            {
                if (!IsShortcutType(connection))
                    return (connection?.HasChildrenLegacy ?? true) || EngineCurrencyManager.CurrentUIEngine.HasSubConnections(connection);
            }

            return false;
        }
        
        /// <summary>
        /// True for a legacy child entry when the data source is an RDMSConnectionDataSource;
        /// HasHandbookAccess uses it to deny documentation.
        /// </summary>
        private static bool IsBRAROVANSubConnection(Connection connection)
        {
            return connection is { IsChildLegacy: true } &&
                   ConnectionManager.DataSource is RDMSConnectionDataSource;
        }
        
        /// <summary>
        /// Null counts as not external, so callers still reach their other checks.
        /// </summary>
        private static bool IsExternalRepository(Connection connection)
        {
            if (connection == null)
                return false;
            return connection.IsExternalRepository;
        }
        
        private static bool IsShortcutType(Connection connectionToCheck)
        {
            return connectionToCheck != null && connectionToCheck.ConnectionType == ConnectionType.Shortcut;
        }

        /// <summary>
        /// A null entry shows a blank page. Otherwise the HTML is built on a background thread:
        /// sealed entries get the sealed export, others the overview export, and variables are then
        /// expanded. Exceptions are logged and leave a blank page.
        /// </summary>
        private void LoadConnectionOverview(Connection connection)
        {
            if (webView == null)
                return;
            
            if (connection == null)
            {
                webView.Open("about:blank");
                return;
            }

            // Clearing the flag lets a later PAM load start, and a PAM root overview still being
            // generated then skips showing its result.
            isPAMRootLoading = false;

            ThreadManager.Execute(() =>
            {
                var parameters = new HtmlExportParameters() {Mode = HtmlExportMode.Overview, ShowState = true};

                try
                {
                    var html = string.Empty;

                    html = connection.SealState == SealState.Sealed
                        ? HtmlExportManager.Sealed(connection, parameters)
                        : HtmlExportManager.Export(new List<Connection>() {connection}, connection.GetNameExpanded(), parameters);

                    // Variables are expanded on a clone with AllowPasswordVariable turned off, so
                    // changing that flag does not touch the selected entry.
                    var connectionToPass = connection.Clone(false, true);
                    connectionToPass.AllowPasswordVariable = false;
                    // Masked secure notes that include a password type skip variable expansion
                    // entirely; every other entry gets it.
                    if (!(connectionToPass.ConnectionType == ConnectionType.SecureNote && connectionToPass.DataEntry.ConnectionTypes.Any(info => info.DataEntryConnectionType == DataEntryConnectionType.Password) && connectionToPass.DataEntry.SecureNoteType == SecureNoteType.Masked))
                    {
                        html = VariableManager.ReplaceVariables(html, connectionToPass);
                    }
                    

                    // LoadHtml is always called through ThreadManager.Invoke, so the web view is
                    // touched only on the UI thread.
                    ThreadManager.Invoke(() => { webView.LoadHtml(html); }, false);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    ThreadManager.Invoke(() => { webView.Open("about:blank"); }, false);
                }
            });
        }

        /// <summary>
        /// Skips when a generation is already running. On error the flag is cleared and the
        /// previous page stays. The flag is checked again before the HTML goes to the UI thread, so
        /// a LoadConnectionOverview in between drops the result; the UI callback clears the flag
        /// after loading.
        /// </summary>
        private void LoadPamVaultRootOverview()
        {
            if (webView == null || isPAMRootLoading)
                return;
            
            isPAMRootLoading = true;

            ThreadManager.Execute(() =>
            {
                using (DebugStopwatchManager.Create("PamVaultManager.GenerateRootDashboardOverview"))
                {
                    string completeHtml;
                    try
                    {
                        completeHtml = PamVaultManager.GenerateRootDashboardOverview();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex);
                        isPAMRootLoading = false;
                        return;
                    }
                    if (isPAMRootLoading)
                        ThreadManager.Invoke(() =>
                        {
                            webView.LoadHtml(completeHtml);
                            isPAMRootLoading = false;
                        }
                        );
                }
            });
        }

        /// <summary>
        /// Full root overview load; when no engine is given, it falls back to the current UI
        /// engine. The PAM approval support flag and TemporaryAccessManager readiness go to
        /// GenerateHtml along with the engine.
        /// </summary>
        private static void LoadRootDashboardOverviewAsync(ConnectionEngine engine)
        {
            if (engine is null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            using (DebugStopwatchManager.Create("RootDashboardOverviewManager.LoadRootDashboardOverViewAsync - Full Load"))
            {
                var html = RootDashboardOverviewManager.GenerateHtml(engine.DataSource?.SupportPAMApproval ?? false, TemporaryAccessManager.IsReady(engine), true, engine);

                ThreadManager.Invoke(() =>
                {
                    webView.LoadHtml(html);
                }, false);
            }
        }

        private static bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
                return false;

            var uri = WebView.GetDecisionUri(decision);
            if (string.IsNullOrEmpty(uri)) 
                return false;

            // about:blank has no "://" but must not be prefixed, which is what the second check
            // prevents.
            if (!uri.Contains("://", StringComparison.OrdinalIgnoreCase) && !uri.Contains("about:blank", StringComparison.OrdinalIgnoreCase))
                uri = "https://" + uri;

            if (!Uri.TryCreate(uri, UriKind.Absolute, out var newUri))
                return false;

            if (!NavigationInternalManager.IsInternal(newUri))
            {
                if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NEW_WINDOW_ACTION)
                {
                    WebBrowserService.OpenBrowser(uri);
                    return false;
                }

                return false;
            }
            webView.StopLoading();
            NavigationInternalManager.Navigate(newUri, EngineCurrencyManager.CurrentUIEngine);
            return true;
        }
        
        #endregion
        
    }
}
