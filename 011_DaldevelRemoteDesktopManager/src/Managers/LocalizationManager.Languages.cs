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
        }
    }
}
