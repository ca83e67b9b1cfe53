/*
 * Top-level data source settings window. It builds a two-level catalogue (category name to tab
 * name to tab controller) and shows it as a source list beside a tab view. Initialize creates the
 * shared settings model, and AwakeFromNib, which needs that model, builds the catalogue, loads
 * every tab's view and binds each tab's model to this controller's, so all tabs edit one object.
 * On OK, every tab validates, and only if all pass are the settings saved for the constructor's
 * data source and the main views refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
	[Register ("DataSourceSettingsViewController")]
	public class DataSourceSettingsViewController : BgalvoTecSourceSettingsViewController
	{
		#region Constructors

		public DataSourceSettingsViewController (IntPtr handle) : base (handle)
		{
			
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsViewController (NSCoder coder) : base (coder)
		{
			
		}

		/// <summary>
		/// Keeps the data source that OnBeforeOKClick later saves the settings for; the
		/// DataSourceSettingsView nib supplies the outlets below.
		/// </summary>
		public DataSourceSettingsViewController (BaseConnectionDataSource dataSource) : base ("DataSourceSettingsView", NSBundle.MainBundle)
		{
			this.dataSource = dataSource;
		}

		#endregion

		#region Outlets

		[Outlet]
		HeaderView headerView { get; set; }

		[Outlet]
		NSOutlineView ovSettingsTabsNames { get; set; }

		[Outlet]
		SourceListView slCategories { get; set; }

		[Outlet]
		NSTreeController tcSettingsTabs { get; set; }

		[Outlet]
		NSTabView tvSettingsTabs { get; set; }

		#endregion

		#region Private members

		readonly BaseConnectionDataSource dataSource;

		/// <summary>
		/// Filled by SetupTabControl. Its enumeration order decides both the source list order and
		/// the tab view indexes.
		/// </summary>
		readonly Dictionary<string, Dictionary<string, BgalvoTecSourceSettingsViewController>> tabs = new Dictionary<string, Dictionary<string, BgalvoTecSourceSettingsViewController>> ();
		nuint sourceListSelectedItemIndex = 0;

		#endregion

		#region Private methods

		void DisposeBindings ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (ovSettingsTabsNames != null) {
				ovSettingsTabsNames.Dispose ();
				ovSettingsTabsNames = null;
			}

			if (tcSettingsTabs != null) {
				tcSettingsTabs.Dispose ();
				tcSettingsTabs = null;
			}

			if (tvSettingsTabs != null) {
				tvSettingsTabs.Dispose ();
				tvSettingsTabs = null;
			}

			if (slCategories != null) {
				slCategories.Dispose ();
				slCategories = null;
			}
		}

		#endregion

		#region Getters/Setters

		SimpleTreeModel _settingsTabsNamesModel;
		[Export("settingsTabsNameModel")]
		public SimpleTreeModel SettingsTabsNamesModel
		{
			get { return _settingsTabsNamesModel; }
			set { _settingsTabsNamesModel = value; }
		}

		public new DataSourceSettingsView View {
			get {
				return (DataSourceSettingsView)base.View;
			}
		}

		#endregion

		#region Base Class Override Methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			headerView.Title = UIResources.FrmDataSourceSettings_WizardTitle;
			headerView.Image = ImageResources.RibbonDataSourceSettingsLarge;

            var height = View.Frame.Height;
            var width = View.Frame.Width;

			// This must run before the selection handler and the initial selection below, because
			// the source list has no items until SetupControlStructure loads them.
			SetupControlStructure ();

			slCategories.OnSelectionChanged += selectionChanged;
			// Selects row 1 without extending the selection; the handler attached above maps the
			// selected item's Tag to a tab view index.
			slCategories.SelectRow (1, false);

            ovSettingsTabsNames.ExpandAll();
		}

        /// <summary>
        /// The order is the base check, then every tab, and only then the save and the refresh of
        /// the toolbar, main view and navigation views.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            var dataSourceSettingsValid = true;

            foreach (var item in tabs)
            {
                foreach (var vm in item.Value)
                {
                    // Using &= instead of && still calls OnBeforeOKClick on every tab after one
                    // fails. For example, results true, false, true leave the flag false while all
                    // three tabs still ran.
                    dataSourceSettingsValid &= vm.Value.OnBeforeOKClick();
                }
            }

            if (!dataSourceSettingsValid)
                return false;

            // The tabs wrote into the shared model through their bindings, so its
            // DataSourceSettings carries the edits of all tabs.
            DataSourceManager.SaveDataSourceSettings(dataSource, DataSourceSettingsModel.DataSourceSettings);
            Kernel.UIService.RefreshNavigationToolbar();
            Kernel.UIService.RefreshView(true);
            DecoratorManager.NavBarControlDecorator.NavigationViewController.ReloadViews();
            return true;
        }

		protected override void Initialize ()
		{
			base.Initialize ();

			SettingsTabsNamesModel = new SimpleTreeModel ();
			// Builds the single model every tab is later bound to, from the current data source's
			// editable settings. SetupTabControl reads its Serial and licenses, so the model must
			// exist before AwakeFromNib.
			DataSourceSettingsModel = new Client.Scaffolds.DataSourceSettingsModel (Kernel.DataSourceService.DataSource.GetEditDataSourceSettings ());
		}

        #endregion

        #region Private Methods

        /// <summary>
        /// Wraps one tab controller as an NSTabViewItem and binds its dataSourceSettingsModel to
        /// this controller's, so it edits the shared model. Width and height are passed by ref so
        /// the caller keeps the maximum over all tabs, and PreferredSize follows that running
        /// maximum.
        /// </summary>
        void loadTabsView(BgalvoTecSourceSettingsViewController viewController, string name, ref nfloat width, ref nfloat height)
        {
            var tab = new TabPage<BgalvoTecSourceSettingsViewController>(name, viewController);
            var nsTab = new NSTabViewItem();
            tab.ViewController.Bind("dataSourceSettingsModel".ToNSString(), this, "dataSourceSettingsModel", new NSDictionary());
            nsTab.View = tab.ViewController.View;
            // Adds fixed margins of 123 and 238 to the tab's own frame. For a tab 300 high and 400
            // wide with a running size of 350 by 700, height becomes 423 and width stays 700.
            var minHeight = nsTab.View.Frame.Height + 123;
            var minWidth = nsTab.View.Frame.Width + 238;

            if (height < minHeight)
                height = minHeight;

            if (width < minWidth)
                width = minWidth;

            tvSettingsTabs.Add(nsTab);
            View.PreferredSize = new CGSize(width, height);
        }

        /// <summary>
        /// Builds one source list header per category and one item per tab. The same loop adds each
        /// tab to the tab view and tags its item with a shared counter, so an item's Tag equals its
        /// tab's index in tvSettingsTabs; with five general tabs shown, the first password tab gets
        /// Tag 5.
        /// </summary>
        void SetupControlStructure()
        {
            SetupTabControl();

            var index = 0;

            // Starting from the current view size keeps PreferredSize from ending below the nib's
            // own frame.
            var width = View.Frame.Width;
            var height = View.Frame.Height;

            var headers = new List<SourceListView.HeaderListItem>();

            foreach (var header in tabs)
            {
                var items = new List<SourceListView.StandardListItem>();
                foreach (var tab in header.Value)
                {
                    loadTabsView(tab.Value, tab.Key, ref width, ref height);
                    items.Add(new SourceListView.StandardListItem(tab.Key, null, null) { Tag = index++ });
                }
                headers.Add(new SourceListView.HeaderListItem(header.Key, items.ToArray()));
            }
            slCategories.LoadItems(headers.ToArray());
        }

        /// <summary>
        /// Decides which tabs exist from the data source type and its Security flags, and fills
        /// tabs in display order. Tabs with a false flag are left out, and a duplicate name within
        /// one dictionary makes Add throw.
        /// </summary>
        void SetupTabControl()
        {
            var hasRDMSRights = DataSourceManager.DataSource is RDMSConnectionDataSource;

            // The serial tab is shown for an RDMO data source, or when a serial is entered that no
            // license carries. An empty license list passes All, while a serial matching a license
            // hides the tab.
            var hasAddonsRights = DataSourceManager.DataSource is RDMOConnectionDataSource || (!string.IsNullOrEmpty(DataSourceSettingsModel.Serial)
                && DataSourceSettingsModel.DataSourceSettings.Licenses.All(a => a.Serial != DataSourceSettingsModel.Serial));

            var isUserTemplateSupported = DataSourceManager.DataSource.Security != null && DataSourceManager.DataSource.Security.IsUserTemplateSupported;

            var isTagsSupported = DataSourceManager.DataSource.Security != null && (DataSourceManager.DataSource.Security.IsInstalledAddOnsSupported || DataSourceManager.DataSource.Security.IsDefaultTagsSupported);

            // The null-conditional with == true turns a missing Security into false, and the right
            // operand only runs when Security is present.
            var isCustomUserSupported = DataSourceManager.DataSource.Security?.SupportedServerUserTypes().Contains(ServerUserType.RDM) == true && DataSourceManager.DataSource.Security.IsCustomUserPasswordPolicySupported;
            //General
            var generalTabs = new Dictionary<string, BgalvoTecSourceSettingsViewController>();

             AddTab(generalTabs, UIResources.gbVault, new DataSourceSettingsVaultViewController(), true);
             AddTab(generalTabs, UIResources.gbPrivateVault, new DataSourceSettingsPrivateVaultViewController(), true);
             AddTab(generalTabs, UIResources.gbSecurity, new DataSourceSettingsSecurityViewController(), true);
             AddTab(generalTabs, UIResources.gbSystemMessage, new DataSourceSettingsMessageTabViewController(), true);
             AddTab(generalTabs, UIResources.gbTags, new DataSourceSettingsMiscTabViewController(), isTagsSupported);
             AddTab(generalTabs, UIResources.gbUserTemplate, new DataSoureSettingsUserTemplateViewController(), isUserTemplateSupported);
             AddTab(generalTabs, UIResources.gbCustomUser, new DataSourceSettingsCustomUserViewController(), isCustomUserSupported);

            tabs.Add(UIResources.gbGeneral, generalTabs);

            // Password Management 
            var passwordMangementTabs = new Dictionary<string, BgalvoTecSourceSettingsViewController>();

             AddTab(passwordMangementTabs, UIResources.gbPasswordPolicy, new DataSourceSettingsPasswordPolicyTabViewController(), true);
             AddTab(passwordMangementTabs, UIResources.gbPasswordTemplate, new DataSourceSettingsPasswordTemplatesViewController(), true);
             AddTab(passwordMangementTabs, UIResources.gbForbiddenPassword, new DataSourceSettingsForbiddenPasswordViewController(), true);
             AddTab(passwordMangementTabs, UIResources.gbPasswordValidation, new DataSourceSettingsPasswordValidationViewController(), true);

            tabs.Add(UIResources.gbPasswordManagement, passwordMangementTabs);

            // Application
            var applicationTabs = new Dictionary<string, BgalvoTecSourceSettingsViewController>();

            AddTab(applicationTabs, UIResources.gbApplication, new DataSourceSettingsApplicationsTabViewController(), true);
            AddTab(applicationTabs, UIResources.lblOffline, new DataSourceSettingsOfflineTabViewController(), true);
            AddTab(applicationTabs, UIResources.gbCustomVariables, new DataSourceSettingsCustomVariablesTabViewController(), true);
            AddTab(applicationTabs, UIResources.gbPath, new DataSourceSettingsPathTabViewController(), true);
            AddTab(applicationTabs, UIResources.gbTypeSettings, new DatasourceSettingsTypeSettingsTabViewController(), true);
            AddTab(applicationTabs, UIResources.gbSerial, new DataSourceSettingsSerialTabViewController(), hasAddonsRights);
            AddTab(applicationTabs, UIResources.gbTypeAvailability, new DataSourceSettingsTypeAvailabilityViewController(), true);
            AddTab(applicationTabs, UIResources.gbVersionManagement, new DataSourceSettingsVersionTabViewController(), true);
            
            tabs.Add(UIResources.gbApplication, applicationTabs);
            


            // Session Recording
            var recordingTabs = new Dictionary<string, BgalvoTecSourceSettingsViewController>();

            AddTab(recordingTabs, UIResources.gbSessionRecording, new DataSourceSettingsSessionRecordingViewController(), hasRDMSRights);

            // Only this category can end up empty, since the others each hold tabs added with
            // true; leaving it out avoids an empty header.
            if (recordingTabs.Count > 0)
                tabs.Add(UIResources.gbSessionRecording, recordingTabs);

            // Advanced
            var advancedTabs = new Dictionary<string, BgalvoTecSourceSettingsViewController>();

            AddTab(advancedTabs, UIResources.gbAdvanced, new DataSourceSettingsAdvancedTabViewController(), true);

            tabs.Add(UIResources.gbAdvanced, advancedTabs);
        }

        void AddTab(Dictionary<string, BgalvoTecSourceSettingsViewController> tabsList, string name, BgalvoTecSourceSettingsViewController viewController, bool isSupported = true)
        {
            if (isSupported)
                tabsList.Add(name, viewController);
        }

        /// <summary>
        /// Tag holds the tab view index set in SetupControlStructure; a null item leaves the
        /// current tab showing.
        /// </summary>
        void selectionChanged(SourceListView.StandardListItem item)
        {
            if (item != null)
            {
                var index = (nint)(int)item.Tag;
                tvSettingsTabs.SelectAt(index);
            }
        }
        #endregion

        #region Outline View Delegate

        class SettingsTabsOutlineDelegate : NSOutlineViewDelegate
        {
            public SettingsTabsOutlineDelegate()
            {
            }

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                return (NSTableCellView)outlineView.MakeView("CELL_IDENTIFIER", this);
            }
        }

        #endregion
    }
}
