using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's password checks, reached through BusinessManager.SecurityService: the work
    /// is BusinessPasswordEvaluator's and PasswordStrengthManager's. It is an encryption service too, so
    /// the front end's start sets one instance as both SecurityService and EncryptionService.
    /// </summary>
    public class BusinessSecurityService : BusinessEncryptionService
    {
        /// <summary>
        /// The password's strength by the Google calculator.
        /// </summary>
        public int? EstimatePasswordWithGoogleMethod(string password)
        {
            return new BusinessPasswordEvaluator(PasswordStrengthCalculator.Google).GetPasswordStrength(password);
        }

        /// <summary>
        /// True when the breach list holds the password.
        /// </summary>
        public bool GetPasswordPwned(string password)
        {
            return new BusinessPasswordEvaluator(PasswordStrengthCalculator.Default).GetPasswordPwned(password) == PasswordPwnedResult.Pwned;
        }

        public string GetPasswordQualityString(int score)
        {
            return PasswordStrengthManager.GetQualityText(score);
        }
    }
}
