using System.Security.Cryptography;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business.Passwords
{
    /// <summary>
    /// Passwords made of consonant-vowel syllables, so they can be read aloud, with optional digits and
    /// custom characters mixed in.
    /// </summary>
    public static class PronounceablePasswordGenerator
    {
        public enum CaseMode
        {
            LowerCase,
            UpperCase,
            MixedCase,
            RandomCase,
            RandomMixedCase,
        }

        private const string Vowels = "aeiou";
        private const string Consonants = "bcdfghjklmnprstvz";
        private static readonly string[] Clusters = { "bl", "br", "ch", "cl", "cr", "dr", "fl", "fr", "gr", "pl", "pr", "sh", "st", "th", "tr" };

        /// <summary>
        /// A password of <paramref name="length"/> characters. With <paramref name="morePronounceable"/> every
        /// syllable is one consonant and one vowel; otherwise some start with a two-consonant cluster. Digits,
        /// custom characters and symbols, when asked, each take one position.
        /// </summary>
        public static string Generate(int length, bool includeDigits, string customCharacters, bool includeSymbols, CaseMode caseMode, bool morePronounceable)
        {
            if (length <= 0)
                return string.Empty;

            var sb = new StringBuilder(length + 2);
            int syllable = 0;
            while (sb.Length < length)
            {
                var start = sb.Length;
                if (!morePronounceable && RandomNumberGenerator.GetInt32(4) == 0)
                    sb.Append(Clusters[RandomNumberGenerator.GetInt32(Clusters.Length)]);
                else
                    sb.Append(Consonants[RandomNumberGenerator.GetInt32(Consonants.Length)]);
                sb.Append(Vowels[RandomNumberGenerator.GetInt32(Vowels.Length)]);
                if (caseMode == CaseMode.MixedCase && syllable % 2 == 1)
                    sb[start] = char.ToUpperInvariant(sb[start]);
                syllable++;
            }
            sb.Length = length;

            switch (caseMode)
            {
                case CaseMode.UpperCase:
                    return Finish(sb.ToString().ToUpperInvariant(), includeDigits, customCharacters, includeSymbols);
                case CaseMode.RandomCase:
                    return Finish(RandomNumberGenerator.GetInt32(2) == 0 ? sb.ToString() : sb.ToString().ToUpperInvariant(), includeDigits, customCharacters, includeSymbols);
                case CaseMode.RandomMixedCase:
                    for (int i = 0; i < sb.Length; i++)
                        if (RandomNumberGenerator.GetInt32(2) == 0)
                            sb[i] = char.ToUpperInvariant(sb[i]);
                    break;
            }
            return Finish(sb.ToString(), includeDigits, customCharacters, includeSymbols);
        }

        private static string Finish(string password, bool includeDigits, string customCharacters, bool includeSymbols)
        {
            var chars = password.ToCharArray();
            // Each extra class replaces a character at the end, keeping the syllables at the front readable.
            int position = chars.Length - 1;
            if (includeDigits && position >= 0)
                chars[position--] = PasswordCharSet.DigitChars[RandomNumberGenerator.GetInt32(PasswordCharSet.DigitChars.Length)];
            if (!string.IsNullOrEmpty(customCharacters) && position >= 0)
                chars[position--] = customCharacters[RandomNumberGenerator.GetInt32(customCharacters.Length)];
            if (includeSymbols && position >= 0)
                chars[position] = PasswordCharSet.SpecialChars[RandomNumberGenerator.GetInt32(PasswordCharSet.SpecialChars.Length)];
            return new string(chars);
        }
    }
}
