using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.Utils
{
    /// <summary>
    /// The string helpers in the extension form the front end calls them in.
    /// </summary>
    public static class StringUtilsExtensions
    {
        public static string ReplaceXmlLine(this string value) => StringUtils.ReplaceXmlLine(value);

        public static bool IsEmailFormatValid(this string value) => ValidationHelper.IsValidEmail(value);
    }
}
