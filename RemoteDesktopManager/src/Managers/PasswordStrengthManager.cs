
/*
 * Turns a numeric password score into a quality level, then into display text and a colour.
 * GetQuality is the only place the score is interpreted. The text and colour overloads that take
 * an int call it first and then map the level with a switch, so changing the bands there changes
 * both outputs.
 */
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PasswordStrengthManager
    {
        /// <summary>
        /// Scores 1 and 2 are checked before the range bands, so they map to PopularPassword and
        /// Forbidden rather than to VeryWeak. Scores 0 and 3 to 19 are VeryWeak, and any negative
        /// score gives None.
        /// </summary>
        public static PasswordQualityEstimator GetQuality(int score)
        {
           if(score < 0)
           { 
               return PasswordQualityEstimator.None;
           }

           if(score == 1)
           {
               return PasswordQualityEstimator.PopularPassword;
           }

           if(score == 2)
           {
               return PasswordQualityEstimator.Forbidden;
           }

           // Scores over 100 are clamped, so 150 is treated as 100 and ends up as Perfect.
           if (score > 100)
           {
               score = 100;
           }

           // Leading zeros are plain decimal in C#, so 020 is twenty. Each band is 20 wide, with
           // an inclusive lower bound and an exclusive upper bound. For example, 45 fails the
           // first two checks and returns Good.
           if (score >= 000 && score < 020)
           {
               return PasswordQualityEstimator.VeryWeak;
           }

           if(score >= 020 && score < 040)
           {
               return PasswordQualityEstimator.Weak;
           }

           if(score >= 040 && score < 060)
           {
               return PasswordQualityEstimator.Good;
           }

           if(score >= 060 && score < 080)
           {
               return PasswordQualityEstimator.Strong;
           }

           if(score >= 080 && score < 100)
           {
               return PasswordQualityEstimator.VeryStrong;
           }

           // Reached only for exactly 100, which includes any score clamped down to 100.
           return PasswordQualityEstimator.Perfect;
        }

        public static string GetQualityText(int score)
        {
            return GetQualityText(GetQuality(score));
        }

        /// <summary>
        /// Labels come from BusinessResources; None and any value not listed give an empty string.
        /// </summary>
        public static string GetQualityText(PasswordQualityEstimator passwordQuality)
        {
            switch (passwordQuality)
            {
                case PasswordQualityEstimator.None:
                    return string.Empty;

                case PasswordQualityEstimator.Forbidden:
                    return BusinessResources.PasswordQualityEstimator_Forbidden;

                case PasswordQualityEstimator.Good:
                    return BusinessResources.PasswordQualityEstimator_Good;

                case PasswordQualityEstimator.Perfect:
                    return BusinessResources.PasswordQualityEstimator_Perfect;

                case PasswordQualityEstimator.PopularPassword:
                    return BusinessResources.PasswordQualityEstimator_PopularPassword;

                case PasswordQualityEstimator.Strong:
                    return BusinessResources.PasswordQualityEstimator_Strong;

                case PasswordQualityEstimator.VeryStrong:
                    return BusinessResources.PasswordQualityEstimator_VeryStrong;

                case PasswordQualityEstimator.VeryWeak:
                    return BusinessResources.PasswordQualityEstimator_VeryWeak;

                case PasswordQualityEstimator.Weak:
                    return BusinessResources.PasswordQualityEstimator_Weak;
            }
            return string.Empty;
        }

        public static ColorWrapper GetQualityColor(int score)
        {
            return GetQualityColor(GetQuality(score));
        }

        /// <summary>
        /// Strong and Perfect share DarkGreen, so they look the same. None and any unlisted value
        /// give Transparent, which shows no colour.
        /// </summary>
        public static ColorWrapper GetQualityColor(PasswordQualityEstimator passwordQuality)
        {
            switch (passwordQuality)
            {
                case PasswordQualityEstimator.None:
                    return ColorWrapper.Transparent;

                case PasswordQualityEstimator.Forbidden:
                    return ColorWrapper.Black;

                case PasswordQualityEstimator.Good:
                    return ColorWrapper.LimeGreen;

                case PasswordQualityEstimator.Perfect:
                    return ColorWrapper.DarkGreen;

                case PasswordQualityEstimator.PopularPassword:
                    return ColorWrapper.DodgerBlue;

                case PasswordQualityEstimator.Strong:
                    return ColorWrapper.DarkGreen;

                case PasswordQualityEstimator.VeryStrong:
                    // An alpha of 255 makes this colour fully opaque.
                    return ColorWrapper.FromArgb(255, 0, 102, 0);

                case PasswordQualityEstimator.VeryWeak:
                    return ColorWrapper.Orange;

                case PasswordQualityEstimator.Weak:
                    return ColorWrapper.Red;
            }
            return ColorWrapper.Transparent;
        }
    };
}
