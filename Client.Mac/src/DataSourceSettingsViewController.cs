/*
 * Builds the data-source settings dialog. It creates one page controller per settings topic and
 * groups the pages under category headers. It adds each page's view as a tab and lets a side
 * source list switch between tabs. Which optional pages appear depends on the current data source
 * type and its Security capabilities. Each page is bound to this controller's enabled state. On OK
 * every page validates, then the settings are saved for the data source passed to the constructor
 * and the main UI is refreshed. Initialize must supply the settings model before AwakeFromNib
 * builds the pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Decorators;
using Client;
using Client.Scaffolds;
using static Client.SourceListView;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceSettingsViewController")]
	public class DataSourceSettingsViewController : BgalvoTecSourceSettingsViewController
	{
		#region fields

		/// <summary>
		/// Target of the save in OnBeforeOKClick; only the data-source constructor sets it, so it
		/// stays null when the controller comes from a handle or a coder.
		/// </summary>
		private readonly BaseConnectionDataSource dataSource;
		private SimpleTreeModel settingsTabsNamesModel;
		/// <summary>
		/// Category title to (page title to page controller), filled once by BuildModel.
		/// LoadSettingsGroup walks this map once, adding tabs and list items in that same pass, so
		/// tab positions and list tags stay aligned.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, BgalvoTecSourceSettingsViewController>> allSettings =
			new Dictionary<string, Dictionary<string, BgalvoTecSourceSettingsViewController>>();
		private nuint lastSelectedRow = 0;

		#endregion

		#region constructor

		public DataSourceSettingsViewController(IntPtr handle)
			: base(handle) { }

        [Export("initWithCoder:")]
        public DataSourceSettingsViewController(NSCoder coder)
            : base(coder) { }

		/// <summary>
		/// Loads the DataSourceSettings nib from the main bundle and keeps the data source whose
		/// settings OK will save.
		/// </summary>
		public DataSourceSettingsViewController(BaseConnectionDataSource dataSource)
			: base("DataSourceSettings", NSBundle.MainBundle)
		{
			this.dataSource = dataSource;
		}

		#endregion

		#region outlets

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private NSOutlineView ovSettingsTabsNames { get; set; }

		[Outlet]
		private SourceListView slCategories { get; set; }

		[Outlet]
		private NSTreeController tcSettingsTabs { get; set; }

		[Outlet]
		private NSTabView tvSettingsTabs { get; set; }

		/// <summary>
		/// Disposes each designer outlet and clears its reference; the null checks make a repeated
		/// call do nothing further.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (ovSettingsTabsNames != null)
			{
				ovSettingsTabsNames.Dispose();
				ovSettingsTabsNames = null;
			}

			if (tcSettingsTabs != null)
			{
				tcSettingsTabs.Dispose();
				tcSettingsTabs = null;
			}

			if (tvSettingsTabs != null)
			{
				tvSettingsTabs.Dispose();
				tvSettingsTabs = null;
			}

			if (slCategories != null)
			{
				slCategories.Dispose();
				slCategories = null;
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Runs once the nib's outlets are connected, which headerView, slCategories and the tab
		/// view all need here.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmDataSourceSettings_WizardTitle;
			headerView.Image = ImageResources.RibbonDataSourceSettingsLarge;

            var viewHeight = View.Frame.Height;
            var viewWidth = View.Frame.Width;

            // Pages and tabs must exist before the selection handler is attached and a row is
            // selected, because the handler maps a list item's Tag to a tab index.
            LoadSettingsGroup();

			slCategories.OnSelectionChanged += OnFormListSelectionChanged;
			slCategories.SelectRow(1, false);
			ovSettingsTabsNames.ExpandAll();
		}

		/// <summary>
		/// Asks the base and then every page to validate; nothing is saved unless all of them
		/// agree.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			var value = true;

		    foreach (var dict in allSettings)
		    {
                foreach (var keyValuePair in dict.Value)
                {
                    // &= does not short-circuit, so every page is still asked after one fails;
                    // e.g. answers true, false, true leave value false but run all three checks.
                    value &= keyValuePair.Value.OnBeforeOKClick();
                }
		    }

			if (!value)
				return false;

			// Saves the model's DataSourceSettings for the dataSource field, then refreshes the
			// toolbar, main view and navigation views so they show the new settings.
			DataSourceManager.SaveDataSourceSettings(dataSource, DataSourceSettingsModel.DataSourceSettings);

			Kernel.UIService.RefreshNavigationToolbar();
			Kernel.UIService.RefreshView(true);
            DecoratorManager.NavBarControlDecorator.NavigationViewController.ReloadViews();

			return true;
		}

		#endregion

		#region Initialization

        /// <summary>
        /// Creates an empty tree model and a settings model from the current data source's editable
        /// settings; BuildModel reads this model's Serial and Licenses, so it must be set before
        /// AwakeFromNib.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

			SettingsTabsNamesModel = new SimpleTreeModel();
			DataSourceSettingsModel = new DataSourceSettingsModel(Kernel.DataSourceService.DataSource.GetEditDataSourceSettings());
		}

		/// <summary>
		/// Adds one page as a tab and grows the running maximum size; maxWidth and maxHeight only
		/// ever increase.
		/// </summary>
		private void LoadTabPage(BgalvoTecSourceSettingsViewController viewController, string name, ref nfloat maxWidth, ref nfloat maxHeight)
		{
			var tabPage = new TabPage<BgalvoTecSourceSettingsViewController>(name, viewController);
			var tabViewItem = new NSTabViewItem();

            tabPage.ViewController.Bind(NSBinding.EnabledKey.ToNSString(), this, NSBinding.EnabledKey, ObjectHelper.NSDictionaryEmpty);
            // Every page edits this controller's settings model, the one OK saves.
            tabPage.ViewController.Bind("dataSourceSettingsModel".ToNSString(), this, "dataSourceSettingsModel", ObjectHelper.NSDictionaryEmpty);

			// Reading View loads the page's nib, so the page frame used below is known only after
			// this line.
			tabViewItem.View = tabPage.ViewController.View;

            // Example: a 400×300 page gives a candidate of 638×423, which replaces each maximum
            // only where it is larger.
            var height = tabViewItem.View.Frame.Height + 123;
            var width = tabViewItem.View.Frame.Width + 238;

			if (maxHeight < height)
				maxHeight = height;

			if (maxWidth < width)
				maxWidth = width;

			tvSettingsTabs.Add(tabViewItem);

			// Reset after every page, so after the last one it holds the largest candidate seen,
			// or the dialog's starting frame if that was bigger.
			View.PreferredSize = new CGSize(maxWidth, maxHeight);
		}

		/// <summary>
		/// Builds the page map, turns every page into a tab and a list item, then hands the grouped
		/// items to the source list.
		/// </summary>
		private void LoadSettingsGroup()
		{
            BuildModel();

			// index runs across all groups, so a Tag is the page's tab position, not its position
			// within its group; e.g. if General shows four pages (tags 0–3), Password Policy gets
			// tag 4.
			var index = 0;
            // The dialog's current frame is the floor for the preferred size that LoadTabPage
            // computes.
            var tabWidth = View.Frame.Width;
            var tabHeight = View.Frame.Height;
            var groups = new List<HeaderListItem>();

            foreach (var group in allSettings)
            {
                var groupItems = new List<StandardListItem>();

                foreach (var settingsPage in group.Value)
                {
                    LoadTabPage(settingsPage.Value, settingsPage.Key, ref tabWidth, ref tabHeight);
                    groupItems.Add(new StandardListItem(settingsPage.Key) { Tag = index++ });
                }

                groups.Add(new HeaderListItem(group.Key, groupItems.ToArray()));
            }

            slCategories.LoadItems(groups.ToArray());
		}

        /// <summary>
        /// Decides which optional pages apply, then fills allSettings with five categories, or four
        /// without session recording. A second call would throw, because Dictionary.Add rejects the
        /// repeated category keys.
        /// </summary>
        private void BuildModel()
		{
            var isRdmsDataSource = DataSourceManager.DataSource is RDMSConnectionDataSource;
            // Serial page is shown for an RDMOConnectionDataSource, or when the model has a
            // non-empty serial that matches none of the license serials; with no licenses, any
            // non-empty serial qualifies.
            var isSerialValid = DataSourceManager.DataSource as RDMOConnectionDataSource != null || (!string.IsNullOrEmpty(DataSourceSettingsModel.Serial) && DataSourceSettingsModel.DataSourceSettings.Licenses.All(x => x.Serial != DataSourceSettingsModel.Serial));
            // These capability flags read DataSourceManager.DataSource.Security and are false when
            // Security is null.
            var isUserTemplateSupported = DataSourceManager.DataSource.Security != null && DataSourceManager.DataSource.Security.IsUserTemplateSupported;
            var isTagTabVisible = DataSourceManager.DataSource.Security != null && (DataSourceManager.DataSource.Security.IsInstalledAddOnsSupported || DataSourceManager.DataSource.Security.IsDefaultTagsSupported);
            // The custom-user page needs server users of type User and also custom password policy
            // support.
            var isCustomUserAvailable = DataSourceManager.DataSource.Security != null && DataSourceManager.DataSource.Security.SupportedServerUserTypes().Contains(ServerUserType.User) && DataSourceManager.DataSource.Security.IsCustomUserPasswordPolicySupported;

            var generalDict = new Dictionary<string, BgalvoTecSourceSettingsViewController>();
            AddSetting(generalDict, UIResources.gbVault, new DataSourceSettingsVaultViewController());
			AddSetting(generalDict, UIResources.gbPrivateVault, new DataSourceSettingsPrivateVaultViewController());
			AddSetting(generalDict, UIResources.gbSecurity, new DataSourceSettingsSecurityViewController());
			AddSetting(generalDict, UIResources.gbSystemMessage, new DataSourceSettingsMessageTabViewController());
			AddSetting(generalDict, UIResources.gbTags, new DataSourceSettingsMiscTabViewController(), isTagTabVisible);
			AddSetting(generalDict, UIResources.gbUserTemplate, new DataSoureSettingsUserTemplateViewController(), isUserTemplateSupported);
			AddSetting(generalDict, UIResources.gbCustomUser, new DataSourceSettingsCustomUserViewController(), isCustomUserAvailable);
            allSettings.Add(UIResources.gbGeneral, generalDict);

			var passwordManagementDic = new Dictionary<string, BgalvoTecSourceSettingsViewController>();
			AddSetting(passwordManagementDic, UIResources.gbPasswordPolicy, new DataSourceSettingsPasswordPolicyTabViewController());
			AddSetting(passwordManagementDic, UIResources.gbPasswordTemplate, new DataSourceSettingsPasswordTemplatesViewController());
			AddSetting(passwordManagementDic, UIResources.gbForbiddenPassword, new DataSourceSettingsForbiddenPasswordViewController());
			AddSetting(passwordManagementDic, UIResources.gbPasswordValidation, new DataSourceSettingsPasswordValidationViewController());
			allSettings.Add(UIResources.gbPasswordManagement, passwordManagementDic);

			var applicationDic = new Dictionary<string, BgalvoTecSourceSettingsViewController>();
			AddSetting(applicationDic, UIResources.gbApplication, new DataSourceSettingsApplicationsTabViewController());
			AddSetting(applicationDic, UIResources.lblOffline, new DataSourceSettingsOfflineTabViewController());
			AddSetting(applicationDic, UIResources.gbCustomVariables, new DataSourceSettingsCustomVariablesTabViewController());
			AddSetting(applicationDic, UIResources.gbPath, new DataSourceSettingsPathTabViewController());
			AddSetting(applicationDic, UIResources.gbTypeSettings, new DatasourceSettingsTypeSettingsTabViewController());
			AddSetting(applicationDic, UIResources.gbSerial, new DataSourceSettingsSerialTabViewController(), isSerialValid);
			AddSetting(applicationDic, UIResources.gbTypeAvailability, new DataSourceSettingsTypeAvailabilityViewController());
			AddSetting(applicationDic, UIResources.gbVersionManagement, new DataSourceSettingsVersionTabViewController());
			allSettings.Add(UIResources.gbApplication, applicationDic);

			var sessionRecordingDic = new Dictionary<string, BgalvoTecSourceSettingsViewController>();
            AddSetting(sessionRecordingDic, UIResources.gbSessionRecording, new DataSourceSettingsSessionRecordingViewController(), isRdmsDataSource);
            // Only an RDMSConnectionDataSource gets this page; otherwise the category is left out
            // rather than shown as an empty header.
            if (sessionRecordingDic.Count > 0)
                allSettings.Add(UIResources.gbSessionRecording, sessionRecordingDic);

            var advancedSettingsDic = new Dictionary<string, BgalvoTecSourceSettingsViewController>();
			AddSetting(advancedSettingsDic, UIResources.gbAdvanced, new DataSourceSettingsAdvancedTabViewController());
			allSettings.Add(UIResources.gbAdvanced, advancedSettingsDic);
		}

		/// <summary>
		/// Skipped controllers are still constructed by the caller but are not kept. Dictionary.Add
		/// throws ArgumentException if two pages in one category share a name.
		/// </summary>
		private void AddSetting(Dictionary<string, BgalvoTecSourceSettingsViewController> dictionary, string name, BgalvoTecSourceSettingsViewController viewController, bool isEnabled = true)
		{
			if (!isEnabled)
				return;

			dictionary.Add(name, viewController);
		}

		#endregion

		#region event handlers

		/// <summary>
		/// Switches to the tab whose index LoadSettingsGroup stored in the item's Tag; a null
		/// selection leaves the current tab showing.
		/// </summary>
		private void OnFormListSelectionChanged(StandardListItem selectedItem)
		{
            if (selectedItem != null)
            {
				var index = (nint)(int)selectedItem.Tag;
                tvSettingsTabs.SelectAt(index);
            }
		}

		#endregion

        /// <summary>
        /// Returns a cell made from the "TableCellView" identifier for every row and column.
        /// </summary>
        private class TabOutlineDelegate : NSOutlineViewDelegate
        {
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                return (NSTableCellView)outlineView.MakeView("TableCellView", this);
            }
        }

		#region properties

		/// <summary>
		/// Exported under the key settingsTabsNameModel for bindings; Initialize replaces it with
		/// an empty model.
		/// </summary>
		[Export("settingsTabsNameModel")]
		public SimpleTreeModel SettingsTabsNamesModel
		{
			get { return settingsTabsNamesModel; }
			set { settingsTabsNamesModel = value; }
		}

        /// <summary>
        /// Typed view; the cast throws if the nib's view is not a DataSourceSettingsView.
        /// </summary>
        public new DataSourceSettingsView View 
        { 
            get { return (DataSourceSettingsView)base.View; } 
        }

		#endregion
	}
}
