using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordStrengthCalculator
    {
        /// <summary>
        /// List of popular passwords
        /// Accepted char : \",,'|'[\x00-\x7F]*'\",
        /// </summary>
        private static readonly string[] PopularPasswords = new string[]
        {
            "000000", 
            "111111",
            "123",
            "1234",            
            "12345",
            "123456",
            "1234567",
            "12345678",
            "123456789",
            "1234567890",
            "qwerty",
            "aaaaaa",
            "azerty",
            "abc123",
            "password",
            "654321",
            "p@ssword",
            "p@ssw0rd",
            "Pa$$w0rd",
            "!QAZ2wsx",
            "qazwsx",
            "password1",
            "1qaz2wsx",
            "qwertyuiop",
            "1q2w3e4r",
            "1q2w3e4r5t",
            "evolutions12",
            "secret",
            "0000",
            "1111",
            "11111111",
            "321654987",
            "987654321",
            "55555",
            "666666",
            "654321",
            "101010",
            "121212",
            "123123",
            "121314",
            "11111111111",
            "222222",
            "333333",
            "444444",
            "555555",
            "1234554321",
            "777777",
            "2222222",
            "7777777",
            "88888888",
            "777777",
            "987654321",
            "999999",
            "00000000",
            "1234567890",
            "123123",
            "2000000",
            "123321",
            "888888",
            "969696",
            "fuckyou",
            "asdfgh",
            "adobe123",
            "qq5555",
            "fuckyou1",
            "google",
            "google123",
            "330862500",
            "330864300",
            "158065500",
            "166165800",
            "158078700",
            "158078000",
            "2100000",
            "5200000",
            "access",
            "access14",
            "access123",
            "access155",
            "123___",
            "111___",
            "5201314",
            "password23",
            "q1w2e3r4",
            "password2",
            "5841520",
            "159753",
            "123qweasdzxc",
            "1qazxsw2",
            "charlie",
            "iloveyou",
            "trustno1"
        };

        /// <summary>
        /// Zxcvbn core engine
        /// </summary>
        private static readonly global::Zxcvbn.Zxcvbn ZxcvbnEngine = new global::Zxcvbn.Zxcvbn();
        /// <summary>
        /// These options carry the administrator-defined keywords and how they are matched.
        /// IsCaseSensitive selects exact-case comparison, and VerificationMode chooses between a
        /// substring match and a whole-password match.
        /// </summary>
        public class ForbiddenPasswordOptions
        {
            private IEnumerable<string> forbiddenPasswords;
            private bool isCaseSensitive;
            private ForbiddenPasswordVerificationMode verificationMode;

            /// The IEnumerator of all the keyword to forbid in the password to calculate
            public IEnumerable<string> ForbiddenPasswords
            {
                get { return this.forbiddenPasswords; }
                set { this.forbiddenPasswords = value; }
            }

            /// If forbidden keyword are case sensitive  
            public bool IsCaseSensitive
            {
                get { return this.isCaseSensitive; }
                set { this.isCaseSensitive = value; }
            }

            /// The mode to verify the presence of keyword in the password    
            public ForbiddenPasswordVerificationMode VerificationMode
            {
                get { return this.verificationMode; }
                set { this.verificationMode = value; }
            }
        }

        /// <summary>
        /// Get the password strength score on a 0~100 scale
        /// </summary>
        /// <param name="password">The tested password</param>
        /// <param name="forbiddenPasswordOptions">Sets of keyword to forbid</param>
        /// <returns>A PasswordQualityEstimator that represent the strength</returns>
        public static PasswordQualityEstimator GetPasswordStrengthQualityBasedOnGoogle(string password, ForbiddenPasswordOptions forbiddenPasswordOptions = null)
        {
            // The sentinel values -1, 1 and 2 are passed on to GetQuality just like real scores,
            // so it receives whatever this score method returns.
            int score = PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnGoogle(password, forbiddenPasswordOptions);
            return PasswordStrengthManager.GetQuality(score);
        }

        /// <summary>
        /// Get the password strength score based on Zxcvbn algorithm on a 0~100 scale
        /// </summary>
        /// <param name="password">The tested password</param>
        /// <param name="forbiddenPasswordOptions">Sets of keyword to forbid</param>
        /// <returns>A PasswordQualityEstimator that represent the strength</returns>
        public static PasswordQualityEstimator GetPasswordStrengthQualityBasedOnZxcvbn(string password, ForbiddenPasswordOptions forbiddenPasswordOptions = null)
        {
            int score = PasswordStrengthCalculator.GetPasswordStrengthScoreBasedOnZxcvbn(password, forbiddenPasswordOptions);
            return PasswordStrengthManager.GetQuality(score);
        }

        /// <summary>
        /// Get the password strength score on a 0~100 scale based on Google Professional tests
        /// </summary>
        /// <param name="password">The tested password</param>
        /// <param name="forbiddenPasswordOptions">Sets of keyword to forbid</param>
        /// <returns>An int between 0 and 100 where mean the strength of the password</returns>
        public static int GetPasswordStrengthScoreBasedOnGoogle(string password, ForbiddenPasswordOptions forbiddenPasswordOptions = null)
        {
            int score = 0;

            // -1 marks a null or empty password and falls outside the 0 to 100 range. Callers must
            // treat it as "nothing to rate", not as a weak score.
            if (string.IsNullOrEmpty(password))
                return -1;

            // Forbidden words are checked before popular ones, so a password that is both
            // forbidden and popular scores 2 rather than 1. The distinct values 2, 1 and -1 let
            // callers tell the reasons apart, while a real score is 0 or a multiple of 20.
            if (PasswordStrengthCalculator.IsForbiddenPassword(password, forbiddenPasswordOptions))
                return 2;

            if (PasswordStrengthCalculator.IsPopularPassword(password))
                return 1;

            // The five checks each add 20 and are independent, so the total is 0 to 100. For
            // example, "Abcdef1!" scores 20 for length, 20 for mixed case, 20 for a digit and 20
            // for a symbol, which gives 80. It would need more than 12 characters to reach 100.
            if (password.Length > 4)
                score += 20;

            // This holds only when the password has at least one uppercase and one lowercase
            // letter. A password with no letters, such as "1234!", fails both comparisons and gets
            // no points here.
            if (password.ToUpper() != password && password.ToLower() != password)
                score += 20;

            if (password.IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' }) >= 0)
                score += 20;

            // Only these listed symbols count as special. Characters such as '+', '=', '/', space
            // or accented letters add nothing.
            if (password.IndexOfAny(new char[] { '.', '[', '!', '@', '#', '$', '%', '^', '&', '*', '?', '_', '~', '-', '(', ')', ',', ']', '\'' }) >= 0)
                score += 20;

            if (password.Length > 12)
                score += 20;

            return score;
        }

        /// <summary>
        /// Get the password strength score on a 0~100 scale based on Zxcvbn algorithm
        /// </summary>
        /// <param name="password">The tested password</param>
        /// <param name="forbiddenPasswordOptions">Sets of keyword to forbid</param>
        /// <returns>An int between 0 and 100 where mean the strength of the password</returns>
        public static int GetPasswordStrengthScoreBasedOnZxcvbn(string password, ForbiddenPasswordOptions forbiddenPasswordOptions = null)
        {
            if (string.IsNullOrEmpty(password))
                return -1; 

            if (PasswordStrengthCalculator.IsForbiddenPassword(password, forbiddenPasswordOptions))
                return 2;

            if (PasswordStrengthCalculator.IsPopularPassword(password))
                return 1;

            // The engine's score is mapped from 0..4 onto 20..100 in steps of 20. Any other value
            // gives 0, so an unexpected score rates as weakest and never above 100.
            int gettedScore = ZxcvbnEngine.EvaluatePassword(password).Score;

			switch (gettedScore)
			{
				case 0:
					return 20;
				case 1:
					return 40;
				case 2:
					return 60;
				case 3:
					return 80;
				case 4:
					return 100;
				default:
					return 0;
			}
		}

        /// <summary>
        /// Check if a password contains a keyword from a list
        /// </summary>
        /// <param name="password">The tested password</param>
        /// <param name="forbiddenPasswordOptions">Sets of keyword to forbid</param>
        /// <returns>True if the password is in the list and the list is not null</returns>
        public static bool IsForbiddenPassword(string password, ForbiddenPasswordOptions forbiddenPasswordOptions = null)
        {
            // With no options, nothing is forbidden. When options are given, ForbiddenPasswords
            // must not be null, because it is enumerated directly below.
            if (forbiddenPasswordOptions == null)
                return false;

            foreach (string forbiddenPassword in forbiddenPasswordOptions.ForbiddenPasswords)
            {
                // Any single matching keyword rejects the password at once. If the mode is neither
                // Contains nor Equals, no keyword ever matches.
                if (forbiddenPasswordOptions.IsCaseSensitive)
                {
                    switch (forbiddenPasswordOptions.VerificationMode)
                    {
                        case ForbiddenPasswordVerificationMode.Contains:
                            if (password.Contains(forbiddenPassword))
                                return true;
                            break;
                        case ForbiddenPasswordVerificationMode.Equals:
                            if (password.Equals(forbiddenPassword))
                                return true;
                            break;
                    }
                }
                else
                {
                    switch (forbiddenPasswordOptions.VerificationMode)
                    {
                        case ForbiddenPasswordVerificationMode.Contains:
                            // Both sides are lowered with the invariant culture, so the substring
                            // match does not depend on the user's current culture. An empty
                            // keyword in Contains mode matches every password.
                            if (password.ToLowerInvariant().Contains(forbiddenPassword.ToLowerInvariant()))
                                return true;
                            break;
                        case ForbiddenPasswordVerificationMode.Equals:
                            // Equals mode ignores case through an invariant-culture comparison.
                            // This is the counterpart of the lowering used for Contains mode
                            // above.
                            if (password.Equals(forbiddenPassword, StringComparison.InvariantCultureIgnoreCase))
                                return true;
                            break;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Check if a password is equal to one password in the popular password list
        /// </summary>
        /// <param name="password">The tested password</param>
        public static bool IsPopularPassword(string password)
        {
            // Matching ignores case, so "PASSWORD" or "Qwerty" is caught as popular. Because of
            // that, entries that differ only by case, or that appear twice, add nothing and do no
            // harm.
            return PasswordStrengthCalculator.PopularPasswords.Any(popularPassword => popularPassword.ToLowerInvariant() == password.ToLowerInvariant());
        }
    }
}
