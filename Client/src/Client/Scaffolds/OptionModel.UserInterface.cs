using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// The user interface preference page's settings under the names it binds (theme, language, the navigation
	/// panels' locations, tab behaviour), over the wrapped options' own settings.
	/// </summary>
	public partial class OptionModel
	{
		private NSArray userInterfaceThemeList;
		private NSArray languageList;
		private NSArray repositoryTreeLocationList;

		/// <summary>Sets a value, telling the observers of its key (the property's name, as the page observes it).</summary>
		private void ChangeUserInterfaceValue(string name, Action set)
		{
			WillChangeValue(name);
			set();
			DidChangeValue(name);
			OnPropertyChanged(name);
		}

		public NSArray UserInterfaceThemeList => userInterfaceThemeList ??= UIHelper.GetEnumValues<CommonUITheme>();

		/// <summary>The position of the chosen theme in UserInterfaceThemeList.</summary>
		public int UserInterfaceThemeSelectIndex
		{
			get => option == null ? 0 : Array.FindIndex(UserInterfaceThemeList.ToManagedArray<EnumValueModel>(), v => v.Value == (int)option.CommonUITheme);
			set => ChangeUserInterfaceValue(nameof(UserInterfaceThemeSelectIndex), () => option.CommonUITheme = (CommonUITheme)UserInterfaceThemeList.ToManagedArray<EnumValueModel>()[value].Value);
		}

		public bool HideStatusBar
		{
			get => option != null && !option.ShowStatusBar;
			set => ChangeUserInterfaceValue(nameof(HideStatusBar), () => option.ShowStatusBar = !value);
		}

		/// <summary>
		/// True while the footer must stay shown (the page then disables its hide-footer box). No option of this
		/// version keeps the footer shown, so it is false.
		/// </summary>
		public bool CloseButtonDisplaySearch => false;

		/// <summary>The texts of the languages the application can show.</summary>
		public NSArray LanguageList => languageList ??= NSArray.FromStrings(LocalizationManager.LanguageInfos.Select(li => li.Text).ToArray());

		/// <summary>
		/// The language the user chose (the user interface's while none is chosen); choosing one stores it in the
		/// options, applied at the next start.
		/// </summary>
		internal LocalizationManager.LanguageInfo Language
		{
			get => LocalizationManager.LanguageInfos.FirstOrDefault(li => li.CultureName == LocalizationManager.CurrentLanguage) ?? LocalizationManager.LanguageInfos[0];
			set => ChangeUserInterfaceValue(nameof(Language), () => option.CurrentLanguage = value?.CultureName);
		}

		public NSArray ToggleTreeLocationList => AvailableNavigationToggleLocation;

		public int ToggleTreeLocation
		{
			get => option == null ? 0 : (int)option.NavigationToggleLocation;
			set => ChangeUserInterfaceValue(nameof(ToggleTreeLocation), () => option.NavigationToggleLocation = (NavigationToggleLocation)value);
		}

		public NSArray TabTreeLocationList => AvailableNavigationTabLocation;

		public int TabTreeLocation
		{
			get => option == null ? 0 : (int)option.NavigationTabLocation;
			set => ChangeUserInterfaceValue(nameof(TabTreeLocation), () => option.NavigationTabLocation = (DataSourceLocation)value);
		}

		public NSArray RecentlyUsedTreeLocationList => AvailableDataSourceLocation;

		public int RecentlyUsedTreeLocation
		{
			get => option == null ? 0 : (int)option.DataSourceLocation;
			set => ChangeUserInterfaceValue(nameof(RecentlyUsedTreeLocation), () => option.DataSourceLocation = (DataSourceLocation)value);
		}

		public NSArray RepositoryTreeLocationList => repositoryTreeLocationList ??= UIHelper.GetEnumValues<RepositoryLocation>();

		public int RepositoryTreeLocation
		{
			get => option == null ? 0 : (int)option.RepositoryLocation;
			set => ChangeUserInterfaceValue(nameof(RepositoryTreeLocation), () => option.RepositoryLocation = (RepositoryLocation)value);
		}

		public bool AllowRearrangingTabs { get => AllowTabArrangement; set => AllowTabArrangement = value; }

		public bool AllowLeftTabStripToDock { get => AllowTabUndocking; set => AllowTabUndocking = value; }

		public bool PasswordHide { get => SaveViewPasswordMaskPasswordState; set => SaveViewPasswordMaskPasswordState = value; }

		public bool ShowTabStripUndockedWindows { get => ShowTabsOnUndockedWindows; set => ShowTabsOnUndockedWindows = value; }
	}
}
