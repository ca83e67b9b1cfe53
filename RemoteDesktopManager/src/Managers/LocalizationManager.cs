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

        /// <summary>
        /// The status bar's entry count, formatted with its label.
        /// </summary>
        internal static string GetEntryCountLabel(int count) => string.Format(CultureInfo.CurrentCulture, Properties.UIResources.lblEntryCountLabel, count);

        internal static CultureInfo OriginalCultureInfo => Kernel.LocalizationService.OriginalCultureInfo;

        internal static LocalizationSource Source => Kernel.LocalizationService.Source;

        /// <summary>
        /// The culture the user interface is shown in, for translations looked up by name.
        /// </summary>
        internal static CultureInfo UICulture => CultureInfo.CurrentUICulture;

        /// <summary>
        /// The culture dates and numbers are formatted in.
        /// </summary>
        internal static CultureInfo CurrentCulture => CultureInfo.CurrentCulture;

        internal static CultureInfo TreeViewCultureInfo => Kernel.LocalizationService.TreeViewCultureInfo;

        internal static bool IsFrench => Kernel.LocalizationService.IsFrench;

        internal static string GetEnumText<T>(T enumValue) => Kernel.LocalizationService.GetEnumText(enumValue);

        internal static string TranslateEnum<T>(T enumValue) => GetEnumText(enumValue);

        /// <summary>
        /// allowNull is false by default and is forwarded to the service.
        /// </summary>
        internal static string GetUIText(string name, bool allowNull = false) => Kernel.LocalizationService.GetUIText(name, allowNull);

        internal static string GetBusinessTextFromName(string name) => Kernel.LocalizationService.GetBusinessTextFromName(name);

        /// <summary>
        /// One language the application can show: its display text, culture name (e.g. "fr-FR") and the version of its
        /// translation. Lists show the text.
        /// </summary>
        public class LanguageInfo
        {
            public LanguageInfo(string text, string cultureName, string version)
            {
                Text = text;
                CultureName = cultureName;
                Version = version;
            }

            public string Text { get; }

            public string CultureName { get; }

            public string Version { get; }

            public override string ToString() => Text;
        }
    }
}
