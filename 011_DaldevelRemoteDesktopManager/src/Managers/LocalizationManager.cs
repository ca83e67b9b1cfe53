using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Business;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway to the localization service; culture values are read live on each access.
    /// </summary>
    static class LocalizationManager
    {
        internal static string CurrentDateFormat => Kernel.LocalizationService.CurrentDateFormat;

        internal static CultureInfo OriginalCultureInfo => Kernel.LocalizationService.OriginalCultureInfo;

        internal static LocalizationSource Source => Kernel.LocalizationService.Source;

        internal static CultureInfo TreeViewCultureInfo => Kernel.LocalizationService.TreeViewCultureInfo;

        internal static bool IsFrench => Kernel.LocalizationService.IsFrench;

        internal static string GetEnumText<T>(T enumValue) => Kernel.LocalizationService.GetEnumText(enumValue);

        /// <summary>
        /// allowNull is false by default and is forwarded to the service.
        /// </summary>
        internal static string GetUIText(string name, bool allowNull = false) => Kernel.LocalizationService.GetUIText(name, allowNull);

        internal static string GetBusinessTextFromName(string name) => Kernel.LocalizationService.GetBusinessTextFromName(name);
    }
}
