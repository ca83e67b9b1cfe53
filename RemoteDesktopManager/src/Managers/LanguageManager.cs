/*
 * Exposes the current culture's two-letter ISO language code, such as "en".
 */
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class LanguageManager
    {
        public static string TwoLetterISOLanguageName => CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }
}
