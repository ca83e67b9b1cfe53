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

        public static int EstimatePassword(string password, PasswordStrengthCalculator calculator)
        {
            switch (calculator)
            {
                case PasswordStrengthCalculator.Zxcvbn:
                case PasswordStrengthCalculator.ZxcvbnUpdate:
                case PasswordStrengthCalculator.Zxcvbn1:
                case PasswordStrengthCalculator.Zxcvbn2:
                case PasswordStrengthCalculator.ZXCVBN:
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
    }
}
