using Daldevel.RemoteDesktopManager.Managers;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager
{
    internal static class LocalizationManagerLanguages
    {
        extension(LocalizationManager)
        {
            /// <summary>
            /// The languages the application can show. The first commit holds only the neutral (English) resources,
            /// so the list holds that one language.
            /// </summary>
            internal static LocalizationManager.LanguageInfo[] LanguageInfos => new[]
            {
                new LocalizationManager.LanguageInfo(CultureInfo.GetCultureInfo("en").NativeName, "en", ApplicationManager.Version),
            };

            /// <summary>
            /// The culture name of the language the user chose, or, while none is chosen, of the user interface's culture
            /// when the application holds it, else of the first language it holds (the one it shows).
            /// </summary>
            internal static string CurrentLanguage => string.IsNullOrEmpty(OptionManager.Options.CurrentLanguage)
                ? (LocalizationManager.LanguageInfos.FirstOrDefault(l => l.CultureName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? LocalizationManager.LanguageInfos[0]).CultureName
                : OptionManager.Options.CurrentLanguage;

            /// <summary>
            /// Stores the chosen language in the options and makes it the user interface's culture; the caller
            /// translates its open windows again.
            /// </summary>
            internal static void SetLanguage(LocalizationManager.LanguageInfo languageInfo)
            {
                OptionManager.Options.CurrentLanguage = languageInfo.CultureName;
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(languageInfo.CultureName);
            }
        }
    }
}
