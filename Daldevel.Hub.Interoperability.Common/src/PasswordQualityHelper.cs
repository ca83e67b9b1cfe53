/*
 * Rates a password by passing it to the Zxcvbn evaluator and converting the numeric score it
 * returns into a PasswordQualityEstimator value. GetZxcvbnPasswordStrength is the only public
 * entry point, and it calls EvaluatePassword and then ScoreToQuality.
 */
using Daldevel.Zxcvbn;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Helper class to check a password quality
    /// </summary>
    public static class PasswordQualityHelper
    {
        public static PasswordQualityEstimator GetZxcvbnPasswordStrength(string password)
        {
            return ScoreToQuality(
                EvaluatePassword(password).Score);
        }

        /// <summary>
        /// Returns the quality of the password
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static ZxcvbnResult EvaluatePassword(string password)
        {
            return Zxcvbn.Zxcvbn.Evaluate(password);
        }

        private static PasswordQualityEstimator ScoreToQuality(int score)
        {
            // Scores 0 through 4 map in order from VeryWeak to VeryStrong, so a score of 2 yields
            // Good; any other value falls through to None.
            switch (score)
            {
                case 0:
                    return PasswordQualityEstimator.VeryWeak;
                case 1:
                    return PasswordQualityEstimator.Weak;
                case 2:
                    return PasswordQualityEstimator.Good;
                case 3:
                    return PasswordQualityEstimator.Strong;
                case 4:
                    return PasswordQualityEstimator.VeryStrong;
                default:
                    return PasswordQualityEstimator.None;
            }
            
        }
    }
}
