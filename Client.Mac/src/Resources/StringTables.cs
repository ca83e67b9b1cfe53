namespace Daldevel.Resources.Mac.StringTable
{
	/// <summary>
	/// Named keys of the ribbon and toolbar: the identifiers of tab pages, groups, toolbar items and
	/// bindings. Each entry's Key is its own name, so every key stays distinct.
	/// </summary>
	public static class StringTables
	{
		public readonly record struct Entry(string Key);

		public static class ApplicationToolbar
		{
			public static readonly Entry RibbonGroupBatch = new(nameof(RibbonGroupBatch));
			public static readonly Entry RibbonGroupEdit = new(nameof(RibbonGroupEdit));
			public static readonly Entry RibbonGroupTabPageActionsActions = new(nameof(RibbonGroupTabPageActionsActions));
			public static readonly Entry RibbonGroupTabPageActionsConnection = new(nameof(RibbonGroupTabPageActionsConnection));
			public static readonly Entry RibbonGroupTabPageActionsEdit = new(nameof(RibbonGroupTabPageActionsEdit));
			public static readonly Entry RibbonGroupTabPageActionsSettings = new(nameof(RibbonGroupTabPageActionsSettings));
			public static readonly Entry RibbonGroupTabPageActionsSpecialCommands = new(nameof(RibbonGroupTabPageActionsSpecialCommands));
			public static readonly Entry RibbonGroupTabPageAdminManagement = new(nameof(RibbonGroupTabPageAdminManagement));
			public static readonly Entry RibbonGroupTabPageAdminOther = new(nameof(RibbonGroupTabPageAdminOther));
			public static readonly Entry RibbonGroupTabPageAdminSettings = new(nameof(RibbonGroupTabPageAdminSettings));
			public static readonly Entry RibbonGroupTabPageEdit = new(nameof(RibbonGroupTabPageEdit));
			public static readonly Entry RibbonGroupTabPageEditClean = new(nameof(RibbonGroupTabPageEditClean));
			public static readonly Entry RibbonGroupTabPageEditExport = new(nameof(RibbonGroupTabPageEditExport));
			public static readonly Entry RibbonGroupTabPageEditOverrides = new(nameof(RibbonGroupTabPageEditOverrides));
			public static readonly Entry RibbonGroupTabPageFileDataSources = new(nameof(RibbonGroupTabPageFileDataSources));
			public static readonly Entry RibbonGroupTabPageFileImportExport = new(nameof(RibbonGroupTabPageFileImportExport));
			public static readonly Entry RibbonGroupTabPageFileLock = new(nameof(RibbonGroupTabPageFileLock));
			public static readonly Entry RibbonGroupTabPageFileOnline = new(nameof(RibbonGroupTabPageFileOnline));
			public static readonly Entry RibbonGroupTabPageFilePreferences = new(nameof(RibbonGroupTabPageFilePreferences));
			public static readonly Entry RibbonGroupTabPageFileQuit = new(nameof(RibbonGroupTabPageFileQuit));
			public static readonly Entry RibbonGroupTabPageGenerators = new(nameof(RibbonGroupTabPageGenerators));
			public static readonly Entry RibbonGroupTabPageHelpAbout = new(nameof(RibbonGroupTabPageHelpAbout));
			public static readonly Entry RibbonGroupTabPageHelpHelp = new(nameof(RibbonGroupTabPageHelpHelp));
			public static readonly Entry RibbonGroupTabPageHelpSupport = new(nameof(RibbonGroupTabPageHelpSupport));
			public static readonly Entry RibbonGroupTabPageHomeClipboard = new(nameof(RibbonGroupTabPageHomeClipboard));
			public static readonly Entry RibbonGroupTabPageHomeConnect = new(nameof(RibbonGroupTabPageHomeConnect));
			public static readonly Entry RibbonGroupTabPageHomeDataEntry = new(nameof(RibbonGroupTabPageHomeDataEntry));
			public static readonly Entry RibbonGroupTabPageHomeMacro = new(nameof(RibbonGroupTabPageHomeMacro));
			public static readonly Entry RibbonGroupTabPageHomeMiscellaneous = new(nameof(RibbonGroupTabPageHomeMiscellaneous));
			public static readonly Entry RibbonGroupTabPageHomeVPN = new(nameof(RibbonGroupTabPageHomeVPN));
			public static readonly Entry RibbonGroupTabPageManagers = new(nameof(RibbonGroupTabPageManagers));
			public static readonly Entry RibbonGroupTabPageMisc = new(nameof(RibbonGroupTabPageMisc));
			public static readonly Entry RibbonGroupTabPageViewLayout = new(nameof(RibbonGroupTabPageViewLayout));
			public static readonly Entry RibbonGroupTabPageViewLogs = new(nameof(RibbonGroupTabPageViewLogs));
			public static readonly Entry RibbonGroupTabPageViewPanels = new(nameof(RibbonGroupTabPageViewPanels));
			public static readonly Entry RibbonGroupTabPageViewView = new(nameof(RibbonGroupTabPageViewView));
			public static readonly Entry RibbonGroupWindowTreeView = new(nameof(RibbonGroupWindowTreeView));
			public static readonly Entry RibbonGroupWindowWindows = new(nameof(RibbonGroupWindowWindows));
			public static readonly Entry RibbonTabPageActions = new(nameof(RibbonTabPageActions));
			public static readonly Entry RibbonTabPageAdmin = new(nameof(RibbonTabPageAdmin));
			public static readonly Entry RibbonTabPageEdit = new(nameof(RibbonTabPageEdit));
			public static readonly Entry RibbonTabPageFile = new(nameof(RibbonTabPageFile));
			public static readonly Entry RibbonTabPageHelp = new(nameof(RibbonTabPageHelp));
			public static readonly Entry RibbonTabPageHome = new(nameof(RibbonTabPageHome));
			public static readonly Entry RibbonTabPageSoftware = new(nameof(RibbonTabPageSoftware));
			public static readonly Entry RibbonTabPageView = new(nameof(RibbonTabPageView));
			public static readonly Entry RibbonTabPageWindow = new(nameof(RibbonTabPageWindow));
			public static readonly Entry ToolbarEdit = new(nameof(ToolbarEdit));
			public static readonly Entry ToolbarFind = new(nameof(ToolbarFind));
			public static readonly Entry ToolbarFindQuickly = new(nameof(ToolbarFindQuickly));
			public static readonly Entry ToolbarLockDataSource = new(nameof(ToolbarLockDataSource));
			public static readonly Entry ToolbarNewEntry = new(nameof(ToolbarNewEntry));
			public static readonly Entry ToolbarOpenNotifications = new(nameof(ToolbarOpenNotifications));
			public static readonly Entry ToolbarQuickConnect = new(nameof(ToolbarQuickConnect));
			public static readonly Entry ToolbarTitle = new(nameof(ToolbarTitle));
			public static readonly Entry ToolbarToggleLeftPanel = new(nameof(ToolbarToggleLeftPanel));
			public static readonly Entry ToolbarToggleRightPanel = new(nameof(ToolbarToggleRightPanel));
		}

		public static class Constants
		{
			public static readonly Entry GroupNone = new(nameof(GroupNone));
		}

		public static class MenuTools
		{
			public static readonly Entry MnuItemImage = new(nameof(MnuItemImage));
			public static readonly Entry MnuItemImageLarge = new(nameof(MnuItemImageLarge));
		}
	}
}
