namespace Daldevel.RemoteDesktopManager.Search
{
    /// <summary>
    /// Implemented by settings views that add their fields to the settings search index.
    /// </summary>
    public interface ISearchableSettings
    {
        /// <summary>
        /// Register fields on this settings view, then add this settings to the index.
        /// <see cref="categoryIcon"/> is the icon used for category results. Null if not a category.
        /// The root controller is used for navigation: it is in root mode if navigating to a category,
        /// or detail mode if navigating to a detail. 
        /// <see cref="subpageIndex"/> is the detail to navigate to. Null if navigating to a category.
        /// </summary>
        void RegisterSettings(SettingsIndex index, OptionsWindowController rootController, AppKit.NSImage categoryIcon = null, uint? subpageIndex = null);

    }
}
