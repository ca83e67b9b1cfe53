namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The vault's password rating by its configured calculator, on the 0~100 scale of
    /// Business.PasswordStrengthCalculator (-1 empty, 1 popular, 2 forbidden). Hub's own helper of
    /// the same name (053) rates by Zxcvbn alone.
    /// </summary>
    public static class PasswordQualityHelper
    {
        /// <summary>
        /// The passwords that the current vault's settings forbid (none when it sets no list).
        /// </summary>
        public static string[] GetForbiddenPasswords()
        {
            return Managers.EngineCurrencyManager.CurrentUIEngine?.DataSourceSettings?.ForbiddenPasswords ?? System.Array.Empty<string>();
        }

        /// <summary>
        /// Writes the local forbidden-password list, one password a line, to the file the password
        /// dialogs read it from.
        /// </summary>
        public static void SaveForbiddenPasswords(string[] passwords)
        {
            System.IO.File.WriteAllLines(Kernel.FileService.ForbiddenPasswordFileName, passwords ?? System.Array.Empty<string>());
        }

        /// <summary>
        /// How many times the password appears in the breach list (see PwnedManager); null when unknown.
        /// </summary>
        public static int? GetAppearanceCount(string password)
        {
            return Managers.PwnedManager.GetAppearanceCount(password);
        }

        public static int EstimatePassword(string password, PasswordStrengthCalculator calculator)
        {
            switch (calculator)
            {
                case PasswordStrengthCalculator.Zxcvbn:
                case PasswordStrengthCalculator.ZxcvbnUpdate:
                case PasswordStrengthCalculator.Zxcvbn1:
                case PasswordStrengthCalculator.Zxcvbn2:
                case PasswordStrengthCalculator.ZxcvbnWithBruteForce:
                case PasswordStrengthCalculator.ZxcvbnWithWordList:
                    return Business.PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnZxcvbn(password);
                default:
                    return Business.PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnGoogle(password);
            }
        }

        public static int EstimatePasswordWithGoogleMethod(string password)
        {
            return Business.PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnGoogle(password);
        }

        public static int EstimatePasswordWithZxcvbnMethod(string password)
        {
            return Business.PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnZxcvbn(password);
        }

        /// <summary>The rating with the forbidden passwords of that engine's vault settings.</summary>
        public static int EstimatePasswordWithGoogleMethod(Managers.ConnectionEngine engine, string password)
        {
            return Business.PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnGoogle(password, GetForbiddenPasswordOptions(engine));
        }

        public static int EstimatePasswordWithZxcvbnMethod(Managers.ConnectionEngine engine, string password)
        {
            return Business.PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnZxcvbn(password, GetForbiddenPasswordOptions(engine));
        }

        /// <summary>Whether the current vault's settings forbid the password.</summary>
        public static bool IsForbiddenPassword(string password)
        {
            return Business.PasswordStrengthCalculator.IsForbiddenPassword(password, GetForbiddenPasswordOptions(Managers.EngineCurrencyManager.CurrentUIEngine));
        }

        private static Business.PasswordStrengthCalculator.ForbiddenPasswordOptions GetForbiddenPasswordOptions(Managers.ConnectionEngine engine)
        {
            var settings = engine?.DataSourceSettings;
            if (settings?.ForbiddenPasswords == null || settings.ForbiddenPasswords.Length == 0)
            {
                return null;
            }

            return new Business.PasswordStrengthCalculator.ForbiddenPasswordOptions
            {
                ForbiddenPasswords = settings.ForbiddenPasswords,
                IsCaseSensitive = settings.ForbiddenPasswordsCaseSensitive,
                VerificationMode = settings.ForbiddenPasswordsVerificationMode,
            };
        }
    }
}
