using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.Server.Managers
{
    /// <summary>
    /// Counts the kinds of characters in a password, for the complexity rules and password templates.
    /// </summary>
    public static class PasswordValidationManager
    {
        private const string Brackets = "[]{}()<>";

        /// <summary>
        /// Length, lower case and upper case letters, digits, and symbols (every other character).
        /// </summary>
        public static void SetPasswordComplexityCounts(string password, out int length, out int lowerCase, out int upperCase, out int numeric, out int symbol)
        {
            length = lowerCase = upperCase = numeric = symbol = 0;
            foreach (var c in password ?? string.Empty)
            {
                length++;
                if (char.IsLower(c)) lowerCase++;
                else if (char.IsUpper(c)) upperCase++;
                else if (char.IsDigit(c)) numeric++;
                else symbol++;
            }
        }

        /// <summary>
        /// Why a password fails a complexity: the complexity's minimums, then the password's own counts, one per line.
        /// </summary>
        public static string GetWarningDetails(string password, PasswordComplexity passwordComplexity)
        {
            SetPasswordComplexityCounts(password, out int length, out int lowerCase, out int upperCase, out int numeric, out int symbol);
            return PasswordComplexityManager.GetPasswordComplexityRuleDetails(null, passwordComplexity ?? new PasswordComplexity()) + "\r\n\r\n"
                + string.Format(UIResources.lblPasswordLengthX, length) + "\r\n"
                + string.Format(UIResources.lblLowercaseCharacterCountX, lowerCase) + "\r\n"
                + string.Format(UIResources.lblUppercaseCharacterCountX, upperCase) + "\r\n"
                + string.Format(UIResources.lblNumericCharacterCountX, numeric) + "\r\n"
                + string.Format(UIResources.lblSymbolCharacterCountX, symbol);
        }

        /// <summary>
        /// Why a password fails a password template: the template's minimums as its default complexity (Simple modes;
        /// other modes have none), then the password's own counts.
        /// </summary>
        public static string GetWarningDetails(string password, PasswordConfiguration passwordTemplate)
        {
            return GetWarningDetails(password, passwordTemplate == null ? null : PasswordComplexityManager.PasswordTemplateToDefaultComplexity(passwordTemplate));
        }

        /// <summary>
        /// The counts of a password template's classes: letters and digits, then characters above ASCII (high ANSI),
        /// minus, space, underline and brackets apart from the other symbols; the template's custom and excluded
        /// characters are counted besides their class.
        /// </summary>
        public static void SetPasswordComplexityCountsFromPasswordTemplate(string password, string customCharacters, string excludeCustomCharacters,
            out int length, out int lowerCase, out int upperCase, out int numeric, out int symbol, out int highAnsi, out int minus, out int space,
            out int underline, out int brackets, out int custom, out int excludeCustom)
        {
            length = lowerCase = upperCase = numeric = symbol = highAnsi = minus = space = underline = brackets = custom = excludeCustom = 0;
            foreach (var c in password ?? string.Empty)
            {
                length++;
                if (c > 127) highAnsi++;
                else if (char.IsLower(c)) lowerCase++;
                else if (char.IsUpper(c)) upperCase++;
                else if (char.IsDigit(c)) numeric++;
                else if (c == '-') minus++;
                else if (c == ' ') space++;
                else if (c == '_') underline++;
                else if (Brackets.IndexOf(c) >= 0) brackets++;
                else symbol++;

                if (!string.IsNullOrEmpty(customCharacters) && customCharacters.IndexOf(c) >= 0) custom++;
                if (!string.IsNullOrEmpty(excludeCustomCharacters) && excludeCustomCharacters.IndexOf(c) >= 0) excludeCustom++;
            }
        }
    }
}
