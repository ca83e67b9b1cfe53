using System.Security.Cryptography;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business.Passwords
{
    /// <summary>
    /// Passwords easy to remember: capitalized consonant-vowel-consonant syllables followed by digits and
    /// symbols ("BanTikRol42!").
    /// </summary>
    public static class HumanReadablePasswordGenerator
    {
        private const string Vowels = "aeiou";
        private const string Consonants = "bcdfghjklmnprstvwz";
        private const string Symbols = "!#$%&*+-=?@_";

        public static string Generate(int syllables, int numerics, int symbols)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < syllables; i++)
            {
                sb.Append(char.ToUpperInvariant(Consonants[RandomNumberGenerator.GetInt32(Consonants.Length)]));
                sb.Append(Vowels[RandomNumberGenerator.GetInt32(Vowels.Length)]);
                sb.Append(Consonants[RandomNumberGenerator.GetInt32(Consonants.Length)]);
            }
            for (int i = 0; i < numerics; i++)
                sb.Append((char)('0' + RandomNumberGenerator.GetInt32(10)));
            for (int i = 0; i < symbols; i++)
                sb.Append(Symbols[RandomNumberGenerator.GetInt32(Symbols.Length)]);
            return sb.ToString();
        }
    }
}
