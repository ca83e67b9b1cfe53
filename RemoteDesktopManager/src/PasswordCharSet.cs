using System.Collections.Generic;
using System.Text;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// An ordered set of distinct characters that the password generator draws from, with the character
    /// classes it is built of and the pattern letters that name them.
    /// </summary>
    public sealed class PasswordCharSet
    {
        public const string UpperChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public const string LowerChars = "abcdefghijklmnopqrstuvwxyz";
        public const string DigitChars = "0123456789";
        public const string MinusChars = "-";
        public const string UnderlineChars = "_";
        public const string SpaceChars = " ";
        public const string SpecialChars = "!\"#$%&'*+,./:;=?@\\^`|~";
        public const string BracketChars = "()[]{}<>";
        public const string HighAnsiChars = "¡¢£¤¥¦§¨©ª«¬®¯°±²³´µ¶·¸¹º»¼½¾¿ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿ";

        private const string LowerVowels = "aeiou";
        private const string LowerConsonants = "bcdfghjklmnpqrstvwxyz";

        private readonly List<char> chars = new List<char>();
        private readonly HashSet<char> members = new HashSet<char>();

        public PasswordCharSet()
        {
        }

        public PasswordCharSet(string characters)
        {
            Add(characters);
        }

        public int Size => chars.Count;

        public bool IsEmpty => chars.Count == 0;

        public char this[uint index] => chars[(int)index];

        public void Clear()
        {
            chars.Clear();
            members.Clear();
        }

        public bool Contains(char c) => members.Contains(c);

        public void Add(char c)
        {
            if (members.Add(c))
                chars.Add(c);
        }

        /// <summary>The set used when no class is chosen: upper and lower case letters and digits.</summary>
        public void AddDefaults()
        {
            Add(UpperChars);
            Add(LowerChars);
            Add(DigitChars);
        }

        public void Add(string characters)
        {
            if (characters == null)
                return;
            foreach (var c in characters)
                Add(c);
        }

        /// <summary>False when the character wasn't in the set.</summary>
        public bool Remove(char c)
        {
            if (!members.Remove(c))
                return false;
            chars.Remove(c);
            return true;
        }

        /// <summary>Removes every character of the text; false when none was in the set.</summary>
        public bool Remove(string characters)
        {
            bool removed = false;
            if (characters == null)
                return false;
            foreach (var c in characters)
                removed |= Remove(c);
            return removed;
        }

        /// <summary>
        /// Adds the class a pattern letter names: a lower case and digits, A letters and digits, U upper case and
        /// digits, d digits, h/H lower/upper hexadecimal, l lower, L letters, u upper, v/V/Z vowels (lower, both,
        /// upper), c/C/z consonants (lower, both, upper), p punctuation, b brackets, s special, S printable
        /// ASCII, x high ANSI. False (and nothing added) for any other character.
        /// </summary>
        public bool AddCharSet(char c)
        {
            switch (c)
            {
                case 'a': Add(LowerChars); Add(DigitChars); break;
                case 'A': Add(LowerChars); Add(UpperChars); Add(DigitChars); break;
                case 'U': Add(UpperChars); Add(DigitChars); break;
                case 'd': Add(DigitChars); break;
                case 'h': Add(DigitChars); Add("abcdef"); break;
                case 'H': Add(DigitChars); Add("ABCDEF"); break;
                case 'l': Add(LowerChars); break;
                case 'L': Add(LowerChars); Add(UpperChars); break;
                case 'u': Add(UpperChars); break;
                case 'v': Add(LowerVowels); break;
                case 'V': Add(LowerVowels); Add(LowerVowels.ToUpperInvariant()); break;
                case 'Z': Add(LowerVowels.ToUpperInvariant()); break;
                case 'c': Add(LowerConsonants); break;
                case 'C': Add(LowerConsonants); Add(LowerConsonants.ToUpperInvariant()); break;
                case 'z': Add(LowerConsonants.ToUpperInvariant()); break;
                case 'p': Add(SpecialChars); Add(MinusChars); Add(UnderlineChars); break;
                case 'b': Add(BracketChars); break;
                case 's': Add(SpecialChars); Add(MinusChars); Add(UnderlineChars); Add(BracketChars); break;
                case 'S': Add(UpperChars); Add(LowerChars); Add(DigitChars); Add(SpecialChars); Add(MinusChars); Add(UnderlineChars); Add(BracketChars); Add(SpaceChars); break;
                case 'x': Add(HighAnsiChars); break;
                default: return false;
            }
            return true;
        }

        public override string ToString()
        {
            var sb = new StringBuilder(chars.Count);
            foreach (var c in chars)
                sb.Append(c);
            return sb.ToString();
        }
    }
}
