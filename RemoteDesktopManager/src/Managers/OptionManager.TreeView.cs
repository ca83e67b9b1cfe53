using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The tree's hide-by-status settings: the user's shared setting where the data source shares
    /// settings (SharedSettingsManager), else the local option.
    /// </summary>
    internal static class OptionManagerTreeView
    {
        extension(OptionManager)
        {
            internal static bool GetTreeViewHideExpiredEntries(bool isSharedSettingsSupported, UserEntity user) =>
                isSharedSettingsSupported
                    ? SharedSettingsManager.GetValue<bool>(nameof(OptionManager.Options.TreeViewHideExpiredEntries), user)
                    : OptionManager.Options.TreeViewHideExpiredEntries;

            internal static bool GetTreeViewHideArchivedEntries(bool isSharedSettingsSupported, UserEntity user) =>
                isSharedSettingsSupported
                    ? SharedSettingsManager.GetValue<bool>(nameof(OptionManager.Options.TreeViewHideArchivedEntries), user)
                    : OptionManager.Options.TreeViewHideArchivedEntries;

            internal static bool GetTreeViewHideDisabledEntries(bool isSharedSettingsSupported, UserEntity user) =>
                isSharedSettingsSupported
                    ? SharedSettingsManager.GetValue<bool>(nameof(OptionManager.Options.TreeViewHideDisabledEntries), user)
                    : OptionManager.Options.TreeViewHideDisabledEntries;
        }
    }
}
