/*
 * Shows the tickets of the configured ticketing service in a window where the user can search,
 * page through and pick one. A double-click closes the hosting dialog with OK. AwakeFromNib loads
 * the filters, registers key-value observers on searchText, selectedFilter, pageSizeSelected and
 * the array controller's selection, then starts LoadTickets after a short delay. LoadTickets fills
 * loadedTickets from either the ServiceNow branch or a JiraTicketingSystem filter query.
 * FilterItemsInTableView then cuts the current page out of that list for the table, and
 * SetControlStates computes the page label and button flags with the same search predicate.
 * currentPage, pageSize and searchText are shared by all these paths, so page 1 is restored before
 * each reload or search.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using Daldevel.Cloud.ApiWrapper.Code;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Shared.Ticketing;
using Daldevel.RemoteDesktopManager.Business.TicketingSystems;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Action = System.Action;
using NSPopUpButton = AppKit.NSPopUpButton;
using Scaffolds = Client.Scaffolds;
using RemoteDesktopManager.Business.Shared.Ticketing;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Controller whose exported properties are used through key-value coding. Each setter raises
    /// WillChangeValue/DidChangeValue itself, so bound controls and the ObservingHandler callbacks
    /// registered in AwakeFromNib see every change made through the property.
    /// </summary>
    [Register("SelectTicketingServiceTicketWindowController")]
    public class SelectTicketingServiceTicketWindowController : BaseViewController
    {
        #region Variables
        
        /// <summary>
        /// Supplies the service type, enforcement mode, server URI and credentials. Only the engine
        /// constructor assigns it; the two runtime constructors leave it null.
        /// </summary>
        private readonly DataSourceSettings dataSourceSettings;

        private Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel[] availableFilters;
        private Foundation.NSArray availablePageSizes;
        private BaseView detailsView;
        private bool isServiceNow;
        /// <summary>
        /// Complete result of the last load, not yet paged. Searching and paging work on this array
        /// in memory and never query the service again.
        /// </summary>
        private TicketingServiceTicketItem[] loadedTickets;
        private string searchText;
        private Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel selectedFilter;
        private bool showNextButton;
        private bool showPreviousButton;
        private ITicketingSystem ticketingSystem;
        /// <summary>
        /// Taken from the engine context at construction and read again in assignedToMeToggle
        /// before the flag is flipped.
        /// </summary>
        private DataSourceUserSettings userSettings;
        /// <summary>
        /// Picks the "Dashboard" analytics label over "System" in LoadServiceNowTickets.
        /// </summary>
        private readonly bool IsTicketingSystemFromCallerUsed = false;

        /// <summary>
        /// Page numbers start at 1. The 100 default equals the largest entry of AvailablePageSizes
        /// and the fallback used by the PageSizeSelected setter.
        /// </summary>
        private int currentPage = 1;
        private int pageSize = 100;

        #endregion

        #region Constructors

		/// <summary>
		/// Used by the runtime when it wraps an existing native object; no settings are assigned
		/// here.
		/// </summary>
		public SelectTicketingServiceTicketWindowController(NativeHandle handle) : base(handle)
        {
		}
		
        [Export ("initWithCoder:")]
		public SelectTicketingServiceTicketWindowController (NSCoder coder) : base (coder)
		{
		}

        /// <summary>
        /// Constructor for code callers: it loads the nib and captures the settings. Both
        /// ServiceNow and ServiceNowNative set IsServiceNow, which sends LoadTickets and
        /// LoadFiltersInCombobox down the ServiceNow branch.
        /// </summary>
        public SelectTicketingServiceTicketWindowController(Managers.ConnectionEngine engine, DataSourceSettings dataSourceSettings) : base(engine, "SelectTicketingServiceTicketWindow", NSBundle.MainBundle)
        {
            this.dataSourceSettings = dataSourceSettings;
            this.userSettings = engine.Context.UserSettings;
            IsServiceNow = this.dataSourceSettings.TicketingServiceType is TicketingServiceType.ServiceNow or TicketingServiceType.ServiceNowNative;
        }
        
        #endregion

        #region Outlets

        /// <summary>
        /// Holds only the tickets of the current page, never the whole loaded list. Its selection
        /// feeds the details pane and ServiceTicket.
        /// </summary>
        [Outlet]
        private NSArrayController acTickets { get; set; }

        [Outlet]
        private NSButton assignedToMeBtn { get; set; }

        [Outlet]
        private NSPopUpButton butFilters { get; set; }

        [Outlet]
        private NSButton butNext { get; set; }

        [Outlet]
        private NSButton butPrevious { get; set; }

        [Outlet]
        private HeaderView hvSelectTicketingServiceTicket { get; set; }

        [Outlet]
        private NSTextField lblPageXofY { get; set; }

        [Outlet]
        private NSPopUpButton popPageSize { get; set; }

        [Outlet]
        private NSSplitView splitView { get; set; }

        [Outlet]
        private NSTableView tvTickets { get; set; }

        #endregion

        #region Properties

        [Export("availableFilters")]
        public Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel[] AvailableFilters
        {
            get => availableFilters;
            set
            {
                WillChangeValue("availableFilters");
                availableFilters = value;
                DidChangeValue("availableFilters");
            }
        }

        /// <summary>
        /// Builds the four choices (10, 25, 50, 100) on first access and caches them. Later reads
        /// return the same instances, which lets the PageSizeSelected getter match them by value.
        /// </summary>
        [Export("availablePageSizes")]
        public NSArray AvailablePageSizes
        {
            get
            {
                if (availablePageSizes is null)
                {
                    NSMutableArray sizes = new NSMutableArray();
                    sizes.Add(new PageSizeModel(10));
                    sizes.Add(new PageSizeModel(25));
                    sizes.Add(new PageSizeModel(50));
                    sizes.Add(new PageSizeModel(100));
                    availablePageSizes = sizes;
                }

                return availablePageSizes;
            }
        }

        [Export("pageSizeSelected")]
        public PageSizeModel PageSizeSelected
        {
            // Turns the integer pageSize back into its model instance, or returns null when the
            // value is not one of the four cached sizes.
            get { return this.AvailablePageSizes.Cast<PageSizeModel>().FirstOrDefault(value => value.PageSize == this.pageSize); }
            set
            {
                this.WillChangeValue("pageSizeSelected");
                // A null selection falls back to 100 items per page.
                this.pageSize = value?.PageSize ?? 100;
                this.DidChangeValue("pageSizeSelected");
                // Paging must go back to page 1 before refiltering. Example: with 120 tickets on
                // page 5 at size 25, switching to size 100 would skip 400 items and show an empty
                // table.
                ResetPaging();     // Reset Paging
                FilterItemsInTableView(this.searchText); // Filter ServiceTicket
                // The pageSizeSelected observer already ran at DidChangeValue, before the paging
                // reset and the refilter. This call redraws the label with the final page number.
                this.SetControlStates();
            }
        }

        private string pageXofY;

        [Export("pageXofY")]
        public string PageXofY
        {
            get => pageXofY;
            set
            {
                WillChangeValue("pageXofY");
                pageXofY = value;
                DidChangeValue("pageXofY");
            }
        }

        /// <summary>
        /// DidChangeValue here triggers TextSearch_Changed through the observer registered in
        /// AwakeFromNib.
        /// </summary>
        [Export("searchText")]
        public string SearchText
        {
            get => searchText;
            set
            {
                WillChangeValue("searchText");
                searchText = value;
                DidChangeValue("searchText");
            }
        }

        /// <summary>
        /// Only this setter notifies observers for this key, because automatic notification is
        /// turned off for it. A notification reloads tickets through SelectedFilter_Changed.
        /// Writing the field directly, as the fallback in LoadFiltersInCombobox does, triggers
        /// neither the notification nor the reload.
        /// </summary>
        [Export("selectedFilter")]
        public Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel SelectedFilter
        {
            get => selectedFilter;
            set
            {
                WillChangeValue("selectedFilter");
                selectedFilter = value;
                DidChangeValue("selectedFilter");
            }
        }

        /// <summary>
        /// Returns the first selected ticket, or null when nothing is selected.
        /// TvTickets_OnDoubleClick checks it before closing the dialog.
        /// </summary>
        public TicketingServiceTicketItem ServiceTicket => acTickets.SelectedObjects.Length >= 1 ? acTickets.SelectedObjects[0] as TicketingServiceTicketItem : null;

        [Export("showNextButton")]
        public bool ShowNextButton
        {
            get => showNextButton;
            set
            {
                WillChangeValue("showNextButton");
                showNextButton = value;
                DidChangeValue("showNextButton");
            }
        }

        [Export("showPreviousButton")]
        public bool ShowPreviousButton
        {
            get => showPreviousButton;
            set
            {
                WillChangeValue("showPreviousButton");
                showPreviousButton = value;
                DidChangeValue("showPreviousButton");
            }
        }

        [Export("isServiceNow")]
        private bool IsServiceNow
        {
            get => isServiceNow;
            set
            {
                WillChangeValue("isServiceNow");
                isServiceNow = value;
                DidChangeValue("isServiceNow");
            }
        }

        #endregion


        #region Overrides and Events

        /// <summary>
        /// Returning false for "selectedFilter" turns off Cocoa's automatic notification for that
        /// key. Then only the explicit calls in the SelectedFilter setter notify, so one assignment
        /// triggers one reload, not two.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            return key != "selectedFilter";
        }

        /// <summary>
        /// The order matters here. ticketingSystem must be resolved before LoadFiltersInCombobox,
        /// whose Jira branch checks it. Filters are loaded before the observers exist, so picking
        /// the first SelectedFilter does not start a reload; the delayed LoadTickets does the first
        /// load.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvSelectTicketingServiceTicket.Image = ImageResources.RibbonNoteLarge;
            hvSelectTicketingServiceTicket.Title = UIResources.gbSelectTicketingServiceTicket;

            ticketingSystem = TicketingServiceManager.GetTicketingServiceSystem(this.dataSourceSettings);

            tvTickets.DoubleClick += this.TvTickets_OnDoubleClick;

            this.LoadFiltersInCombobox();
            
            ObservingHandler.StartObserving(this, "searchText", NSKeyValueObservingOptions.New, this.TextSearch_Changed);
            ObservingHandler.StartObserving(this, "selectedFilter", NSKeyValueObservingOptions.New, this.SelectedFilter_Changed);
            ObservingHandler.StartObserving(this.acTickets, "selectedObjects", NSKeyValueObservingOptions.New, this.SelectedTicket_Changed);
            ObservingHandler.StartObserving(this, "pageSizeSelected", NSKeyValueObservingOptions.New, this.SetControlStates);
            
            // ToggleDetails then adds this view as the second arranged pane, because at this point
            // the split view has at most one.
            this.detailsView = new BaseView(Engine);
            this.ToggleDetails();
            this.SetControlStates();
            // Defers load to still be able to display the UI before starting loading
            Task.Delay(100).ContinueWith(task => ThreadManager.Invoke(this.LoadTickets));
        }
        
        #endregion

        #region Private methods

        /// <summary>
        /// Clears the details pane and rebuilds a grid for the first selected ticket; with no
        /// selection the pane stays empty. It runs after every table fill and on every selection
        /// change.
        /// </summary>
        private void BuildDetailsView()
        {
            this.detailsView.Subviews = System.Array.Empty<NSView>();

            if (this.acTickets.SelectedObjects.FirstOrDefault() is TicketingServiceTicketItem item)
            {
                UIGrid.UIGrid container = new UIGrid.UIGrid(Class.Name);

                // Create Ticket Generic Information Section
                {
                    UIBox box = container.CreateBox();
                    
                    UITextFieldCell summary = new UITextFieldCell() { Enabled = false, NativeTextField = { StringValue = item.Ticket.Summary } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblSummary, 150), summary);

                    UITextFieldCell code = new UITextFieldCell() { Enabled = false, NativeTextField = { StringValue = item.Ticket.Code } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblCode, 150), code);

                    // The row height of 50 matches the text view height, so the description can
                    // span several lines.
                    UITextViewCell description = new UITextViewCell(50) { NativeTextView = { Value = item.Ticket.Description } };
                    box.CreateRow(50, new UILabelCell(UIResources.lblDescription, 150), description);

                    UITextFieldCell priority = new UITextFieldCell() { Enabled = false, NativeTextField = { StringValue = item.Ticket.Priority } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblPriority, 150), priority);

                    UITextFieldCell status = new UITextFieldCell() { Enabled = false, NativeTextField = { StringValue = item.Ticket.Status } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblStatus, 150), status);

                    UITextFieldCell resolution = new UITextFieldCell() { Enabled = false, NativeTextField = { StringValue = item.Ticket.Resolution } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblResolution, 150), resolution);

                    UITextFieldCell impact = new UITextFieldCell() { Enabled = false, NativeTextField = { StringValue = item.Ticket.Impact } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblImpact, 150), impact);

                    // Dates are shown with DateTime.ToString() in the current culture's default
                    // format.
                    UILabelCell creationDate = new UILabelCell(item.Ticket.CreationDateTime.ToString(), 150, false) { NativeLabel = { Alignment = NSTextAlignment.Left } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblCreationDate, 150), creationDate);

                    UILabelCell lastUpdatedDate = new UILabelCell(item.Ticket.LastUpdatedDateTime.ToString(), 150, false) { NativeLabel = { Alignment = NSTextAlignment.Left } };
                    box.CreateStandardRow(new UILabelCell(UIResources.lblLastUpdated, 150), lastUpdatedDate);

                    box.CreateStandardRow(new UILabelCell(UIResources.lblLastUpdateBy, 150));
                }

                container.EmbedUnder(this.detailsView, null, null);
            }
        }

        /// <summary>
        /// Does nothing when no tickets are loaded, which leaves the table as it was. Otherwise it
        /// matches the search text as a case-insensitive substring of Summary or Code, then takes
        /// one page. Example: 230 matches, pageSize 100, currentPage 3 gives skip 200, take 100, so
        /// 30 rows.
        /// </summary>
        private void FilterItemsInTableView(string searchValue)
        {
            if (this.loadedTickets is null || this.loadedTickets.Length == 0)
            {
                return;
            }
            try
            {
                acTickets.Clear();

                // If a ticket has a null Summary or Code, ToLower throws. The catch below then
                // empties the table and logs the exception.
                TicketingServiceTicketItem[] available = string.IsNullOrEmpty(searchValue) ? this.loadedTickets : this.loadedTickets.Where(ticket => ticket.Summary.ToLower().Contains(searchValue.ToLower()) || ticket.Code.ToLower().Contains(searchValue.ToLower())).ToArray();

                var skip = (this.currentPage - 1) * this.pageSize;

                var displayed = available.Skip(skip).Take(this.pageSize).ToArray();

                var content = new NSMutableArray();
                content.AddObjects(displayed);
                this.acTickets.Content = content;
                this.BuildDetailsView();
            }
            catch (Exception ex)
            {
                acTickets.Clear();
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Uses the same predicate as FilterItemsInTableView. Both must stay in step, or the page
        /// count will not match the rows shown.
        /// </summary>
        private int GetFilteredTicketCount()
        {
            if (this.loadedTickets is null || this.loadedTickets.Length == 0) return 0;
            if (string.IsNullOrEmpty(this.searchText)) return this.loadedTickets.Length;
            return this.loadedTickets.Count(ticket => ticket.Summary.ToLower().Contains(this.searchText.ToLower()) || ticket.Code.ToLower().Contains(this.searchText.ToLower()));
        }

        private void LoadFiltersInCombobox()
        {
            if (IsServiceNow)
            {
                // Three fixed filters. Their ids are the strings that LoadServiceNowTickets maps
                // to filter modes.
                this.AvailableFilters = new[]
                {
                    new Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel(new TicketingServiceFilter("incident", "Incident", string.Empty, string.Empty)),
                    new Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel(new TicketingServiceFilter("problem", "Problem", string.Empty, string.Empty)),
                    new Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel(new TicketingServiceFilter("changerequest", "Change Request", string.Empty, string.Empty))
                };
                
                // The user's setting wins. Default falls back to the data source setting, and a
                // second Default selects Incidents below.
                TicketingServiceFilterModes mode = this.userSettings.ServiceNowFilterMode;
                if (mode == TicketingServiceFilterModes.Default)
                {
                    mode = this.dataSourceSettings.TicketingServiceFilterMode;
                }

                // A mode not listed here leaves SelectedFilter untouched, which is null on the
                // first call.
                switch (mode)
                {
                    case TicketingServiceFilterModes.Default:
                    case TicketingServiceFilterModes.Incidents:
                        this.SelectedFilter = AvailableFilters[0];
                        break;
                    case TicketingServiceFilterModes.Problems:
                        this.SelectedFilter = AvailableFilters[1];
                        break;
                    case TicketingServiceFilterModes.ChangeRequest:
                        this.SelectedFilter = AvailableFilters[2];
                        break;
                }
            }
            else
            {
                if (ticketingSystem is not JiraTicketingSystem jiraTicketingSystem)
                {
                    return;
                }

                // Runs as a blocking call while the nib is being set up, using the data source's
                // server URI, user name and password.
                var result = jiraTicketingSystem.GetFilters(new TicketingServiceJiraFiltersInvocationInfo
                {
                    JiraFilterEndpoint = JiraFilterEndpoint.MyFilters,
                    ServerUri = this.dataSourceSettings.TicketingServiceServerUri,
                    UserName = this.dataSourceSettings.TicketingServiceUsername,
                    ApiKey = this.dataSourceSettings.TicketingServicePassword
                });

                this.AvailableFilters = result.Items.Select(filter => new Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel(filter)).ToArray();
                
                // Keeps a filter that is already selected.
                if (this.selectedFilter is not null)
                {
                    return;
                }

                // Prefers the filter whose Id equals the one stored in
                // ConnectionManager.DataSourceSettings, not in this instance's dataSourceSettings.
                Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel selectedFilter =
                    this.AvailableFilters.FirstOrDefault(filter => filter.Id == ConnectionManager.DataSourceSettings.TicketingServiceFilterID);
                if (selectedFilter is not null && this.AvailableFilters.Length != 0)
                {
                    this.SelectedFilter = selectedFilter;
                }
                else
                {
                    if (this.AvailableFilters.IsEmpty())
                    {
                        return;
                    }
                    // Falls back to the first filter by writing the field, so no selectedFilter
                    // notification is raised here.
                    this.selectedFilter = AvailableFilters[0];
                }
            }
        }

        /// <summary>
        /// Needs a non-null SelectedFilter, because SelectedFilter.Id is read without a check. An
        /// unknown id keeps the Incidents mode. The toggle button is first synced from the user
        /// setting, so it follows the flag flipped in assignedToMeToggle.
        /// </summary>
        private void LoadServiceNowTickets()
        {
            this.assignedToMeBtn.State = this.userSettings.ServiceNowAssignedToMe ? NSCellStateValue.On : NSCellStateValue.Off;
            var result = new SortableBindingList<TicketingServiceTicket>();

            TicketingServiceFilterModes filterMode = TicketingServiceFilterModes.Incidents;

            switch (this.SelectedFilter.Id)
            {
                case "incident":
                    break;
                case "problem":
                    filterMode = TicketingServiceFilterModes.Problems;
                    break;
                case "changerequest":
                    filterMode = TicketingServiceFilterModes.ChangeRequest;
                    break;
            }


            if (IsTicketingSystemFromCallerUsed)
            {
                AnalyticsManager.AddFeatureEvent(FeatureType.ServiceNow, this.dataSourceSettings?.TicketingServiceType.ToString() ?? string.Empty, "Dashboard");
            }
            else
            {
                if (this.dataSourceSettings.TicketingServiceType != TicketingServiceType.None)
                {
                    AnalyticsManager.AddFeatureEvent(FeatureType.ServiceNow, this.dataSourceSettings.TicketingServiceType.ToString(), "System");
                }
            }

            // The ServiceNowNative path sends the mode name and the assigned-to-me flag; a null
            // result or null Items becomes an empty array.
            switch (this.dataSourceSettings.TicketingServiceType)
            {
                case TicketingServiceType.ServiceNowNative:
                    TicketingServiceInvocationInfo serviceInfo = new TicketingServiceInvocationInfo(filterMode.ToString(), string.Empty, this.userSettings.ServiceNowAssignedToMe);

                    var serviceExecutionResult = TicketingServiceManager.DoServiceNowNative(this.Engine, serviceInfo);
                    this.loadedTickets = serviceExecutionResult?.Items?.Select(ticket => new TicketingServiceTicketItem(ticket)).ToArray() ?? Array.Empty<TicketingServiceTicketItem>();
                    break;
                default:
                    // If the first DoServiceNow call fails, the account settings dialog opens. If
                    // that dialog is not confirmed or the credentials are still empty, the method
                    // returns quietly when enforcement is None and otherwise throws
                    // UserCancelConnectionException. Otherwise it retries once; a failed retry
                    // keeps the previous loadedTickets.
                    if (!TicketingServiceManager.DoServiceNow(this.Engine, result, filterMode))
                    {
                        if ((!Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.ServiceNow) || string.IsNullOrEmpty(this.userSettings.ServiceNowUsername) || string.IsNullOrEmpty(this.userSettings.ServiceNowPassword)))
                        {
                            if (this.dataSourceSettings.TicketingServiceEnforcement == TicketingServiceEnforcement.None)
                            {
                                return;
                            }
                            throw new UserCancelConnectionException();
                        }
                        if (TicketingServiceManager.DoServiceNow(this.Engine, result, filterMode))
                        {
                            this.loadedTickets = result.Select(ticket => new TicketingServiceTicketItem(ticket)).ToArray();
                        }
                    }
                    else
                    {
                        this.loadedTickets = result.Select(ticket => new TicketingServiceTicketItem(ticket)).ToArray();
                    }
                    break;
            }

            // Stops on a null result, or on an empty result while the table is empty. With an
            // empty result and a non-empty table it goes on, but FilterItemsInTableView returns
            // early on an empty list, so the old rows stay.
            if (this.loadedTickets is null || (this.loadedTickets.Length == 0 && this.acTickets?.GetCount() == 0))
            {
                return;
            }

            this.FilterItemsInTableView(this.searchText);
            this.SetControlStates();
        }

        /// <summary>
        /// The ServiceNow branch has its own error handling. For any other service, each missing
        /// precondition shows the NoTicketsFound message and stops.
        /// </summary>
        private void LoadTickets()
        {
            if (IsServiceNow)
            {
                this.LoadServiceNowTickets();
                return;
            }
            if (ticketingSystem is null)
            {
                UIManager.ShowErrorMessage(MsgResources.NoTicketsFound);
                return;
            }
            if (this.dataSourceSettings.TicketingServiceType == TicketingServiceType.None)
            {
                UIManager.ShowErrorMessage(MsgResources.NoTicketsFound);
                return;
            }
            if (this.SelectedFilter is null)
            {
                UIManager.ShowErrorMessage(MsgResources.NoTicketsFound);
                return;
            }
            if (ticketingSystem is not JiraTicketingSystem jiraTicketingSystem)
            {
                UIManager.ShowErrorMessage(MsgResources.NoTicketsFound);
                return;
            }

            // The whole result for the filter is fetched in one call; paging is then done locally
            // over loadedTickets.
            var executionResult = jiraTicketingSystem.GetTickets(this.SelectedFilter.Id, int.MaxValue, 0, null);
            this.loadedTickets = executionResult?.Items?.Select(ticket => new TicketingServiceTicketItem(ticket)).ToArray() ?? Array.Empty<TicketingServiceTicketItem>();

            if (this.loadedTickets is null || (this.loadedTickets.Length == 0 && this.acTickets?.GetCount() == 0))
            {
                UIManager.ShowErrorMessage(MsgResources.NoTicketsFound);
                return;
            }

            this.FilterItemsInTableView(this.searchText);
            this.SetControlStates();
        }

        private void ResetPaging()
        {
            this.currentPage = 1;
        }

        /// <summary>
        /// A null selection is ignored. Otherwise page 1 is restored and the table cleared before
        /// reloading, so stale rows never mix with the new filter's tickets.
        /// </summary>
        private void SelectedFilter_Changed()
        {
            if (this.selectedFilter is null)
            {
                return;
            }

            this.ResetPaging();
            
            this.acTickets.Clear();

            this.LoadTickets();
        }

        private void SelectedTicket_Changed()
        {
            this.BuildDetailsView();
        }

        /// <summary>
        /// Example: 230 tickets at 100 per page gives 3 pages. On page 3, Next is hidden because
        /// 300 &lt; 230 is false, and Previous is shown because 3 &gt; 1 and 230 &gt; 100. With no
        /// tickets the label reads page 1 of 1.
        /// </summary>
        private void SetControlStates()
        {
            var count = this.GetFilteredTicketCount();
            var totalPages = (count > 0) ? (int)Math.Ceiling((double)count / this.pageSize) : 1;

            this.PageXofY = string.Format(UIResources.lblPageXofY, this.currentPage, totalPages);
            this.ShowPreviousButton = this.currentPage > 1 && count > this.pageSize;
            this.ShowNextButton = this.currentPage * this.pageSize < count;
        }

        /// <summary>
        /// A search only refilters loadedTickets in memory and never queries the service. Page 1 is
        /// restored first, since the number of matches may shrink.
        /// </summary>
        private void TextSearch_Changed()
        {
            this.ResetPaging();
            this.FilterItemsInTableView(searchText);
            this.SetControlStates();
        }

        /// <summary>
        /// Removes the second pane if it is present, otherwise adds detailsView back. The view is
        /// kept in a field, so it comes back with its current content.
        /// </summary>
        private void ToggleDetails()
        {
            if (this.splitView.ArrangedSubviews.Length > 1)
            {
                this.splitView.RemoveArrangedSubview(this.splitView.ArrangedSubviews[1]);
            }
            else
            {
                this.splitView.AddArrangedSubview(this.detailsView);
            }
        }

        /// <summary>
        /// ClickedRow is negative when the double-click lands outside any row, for example in empty
        /// space. That case is ignored even while a row is still selected.
        /// </summary>
        private void TvTickets_OnDoubleClick(object sender, EventArgs e)
        {
            if (this.ServiceTicket is null || this.tvTickets.ClickedRow < 0)
                return;

            this.DialogHost?.Close(global::System.Windows.Forms.DialogResult.OK);
        }

        /// <summary>
        /// Disposes each outlet and sets it to null. Methods that use the outlets must not run
        /// after this.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acTickets != null)
            {
                acTickets.Dispose();
                acTickets = null;
            }

            if (butFilters != null)
            {
                butFilters.Dispose();
                butFilters = null;
            }

            if (butNext != null)
            {
                butNext.Dispose();
                butNext = null;
            }

            if (butPrevious != null)
            {
                butPrevious.Dispose();
                butPrevious = null;
            }

            if (hvSelectTicketingServiceTicket != null)
            {
                hvSelectTicketingServiceTicket.Dispose();
                hvSelectTicketingServiceTicket = null;
            }

            if (lblPageXofY != null)
            {
                lblPageXofY.Dispose();
                lblPageXofY = null;
            }

            if (popPageSize != null)
            {
                popPageSize.Dispose();
                popPageSize = null;
            }

            if (splitView != null)
            {
                splitView.Dispose();
                splitView = null;
            }

            if (tvTickets != null)
            {
                tvTickets.Dispose();
                tvTickets = null;
            }

            if (assignedToMeBtn != null)
            {
                assignedToMeBtn.Dispose();
                assignedToMeBtn = null;
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Reads the user settings from the engine context again, flips the flag, then resets
        /// paging, clears the table and reloads. LoadServiceNowTickets syncs the button from the
        /// flag; the Jira branch does not read it.
        /// </summary>
        [Action("assignedToMeToggle:")]
        private void assignedToMeToggle(NSObject sender)
        {
            userSettings = this.Engine.Context.UserSettings;

            this.userSettings.ServiceNowAssignedToMe = !userSettings.ServiceNowAssignedToMe;

            // Paging is reset here, as for a refresh or a filter change.
            this.ResetPaging();
            this.acTickets.Clear();
            LoadTickets();
        }

        [Action("butRefreshClick:")]
        private void butRefreshClick(NSObject sender)
        {
            this.ResetPaging(); // Reset Paging
            this.acTickets.Clear();
            this.LoadTickets();
        }

        /// <summary>
        /// Uses the same condition as ShowNextButton, so a stray call on the last page changes
        /// nothing.
        /// </summary>
        [Action("NextPage:")]
        private void NextPage(NSObject sender)
        {
            var count = GetFilteredTicketCount();
            if (this.currentPage * this.pageSize >= count) return;
            currentPage++;
            FilterItemsInTableView(this.searchText);
            SetControlStates();
        }

        [Action("PreviousPage:")]
        private void PreviousPage(NSObject sender)
        {
            if (currentPage <= 1) return;
            currentPage--;
            FilterItemsInTableView(this.searchText);
            SetControlStates();
        }

        [Action("showDetails:")]
        private void showDetails(NSObject sender)
        {
            this.ToggleDetails();
        }
        #endregion

        #region "classes"
        /// <summary>
        /// NSObject wrapper so the page-size choices can be shown through key-value coding. The
        /// exported "text" is the number as a string.
        /// </summary>
        public class PageSizeModel : NSObject
        {
            public PageSizeModel(int pageSize)
            {
                PageSize = pageSize;
            }

            public int PageSize { get; set; }

            [Export("text")]
            public string Text => PageSize.ToString();
        }

        /// <summary>
        /// Wraps a ticket so table columns can bind to its exported keys. "name" returns Code, not
        /// a separate field.
        /// </summary>
        [Register("TicketingServiceTicketItem")]
        public class TicketingServiceTicketItem : NSObject
        {
            public TicketingServiceTicket Ticket;
            public TicketingServiceTicketItem(TicketingServiceTicket ticket)
            {
                this.Ticket = ticket;
            }

            [Export("code")]
            public string Code => Ticket.Code;

            [Export("description")]
            public string Description => Ticket.Description;

            [Export("name")]
            public string Name => Ticket.Code;

            [Export("project")]
            public string Project => Ticket.Project;

            [Export("summary")]
            public string Summary => Ticket.Summary;

            public override string ToString()
            {
                // Joins Code and Description with no separator.
                return Ticket.Code + Ticket.Description;
            }
        }
        #endregion
    }
}
