using System;
using System.Text;

namespace Daldevel.Protocols
{
    /// <summary>
    /// Represents a string value whose contents are obfuscated.
    /// </summary>
    public class SecretString
    {
        private char[] chars = Array.Empty<char>();

        /// <summary>
        /// Seed of the mask stream; Get and GetUtf8 rebuild the same sequence from it, so it must
        /// never change after characters are stored.
        /// </summary>
        private readonly int seed = Environment.TickCount;
        private bool isReadOnly;

        /// <summary>
        /// A read-only string that is empty.
        /// </summary>
        public static SecretString Empty { get; private set; }
        /// <summary>
        /// The length of the string.
        /// </summary>
        public int Length { get; private set; }

        static SecretString()
        {
            Empty = new SecretString();
            Empty.MakeReadOnly();
        }

        /// <summary>
        /// Initializes a read-write, empty string.
        /// </summary>
        public SecretString()
        {
        }

        /// <summary>
        /// Initializes a new instance of the obfuscated string using given string. 
        /// </summary>
        public SecretString(string text)
        {
            for (var i = 0; i < text.Length; i++)
            {
                AppendChar(text[i]);
            }
        }

        public void AppendChar(char c)
        {
            // Read-only instances silently ignore appends rather than throwing.
            if (isReadOnly)
            {
                return;
            }

            // Capacity grows in blocks of 16; slot i always holds the character XORed with the
            // i-th value of the seeded stream.
            if (Length % 16 == 0)
            {
                var newArr = new char[Length + 16];
                Array.Copy(chars, newArr, Length);

                var r = new Random(seed);

                // Skips the values already used by existing slots so the new block continues the
                // same stream; e.g. at Length 32 it discards 32 values.
                for (var i = 0; i < Length; i++)
                {
                    r.Next();
                }

                // Unused slots are pre-filled with mask values, so XOR with the incoming char
                // stores it masked.
                for (var i = 0; i < 16; i++)
                {
                    newArr[Length + i] = (char)r.Next();
                }

                chars = newArr;
            }

            // Append order matters: slot position decides which mask value applies.
            chars[Length] ^= c;
            Length++;
        }

        /// <summary>
        /// Creates a SecretString from <paramref name="text"/>.
        /// </summary>
        public static SecretString? FromString(string? text)
        {
            if (text is null)
            {
                return null;
            }

            // Empty input returns the shared read-only instance, so callers cannot append to it.
            if (text.Length == 0)
            {
                return Empty;
            }

            var secureString = new SecretString();

            for (var i = 0; i < text.Length; i++)
            {
                secureString.AppendChar(text[i]);
            }

            return secureString;
        }

        /// <summary>
        /// Return the actual contents of the string as a char[]. This method will leave a managed copy of the string
        /// in memory.
        /// </summary>
        public char[] Get()
        {
            var buff = new char[Length];
            var r = new Random(seed);

            for (var i = 0; i < Length; i++)
            {
                // Casting to ushort keeps the low 16 bits, matching the char truncation used when
                // masking.
                buff[i] = (char)(chars[i] ^ (ushort)r.Next());
            }

            return buff;
        }

        /// <summary>
        /// Return the actual contents of the string in an UTF-8 encoded array.
        /// </summary>
        public byte[] GetUtf8()
        {
            var r1 = new Random(seed);

            // Decrypt string.
            for (var i = 0; i < Length; i++)
            {
                // Unmasks in place; the plain text sits in the array until re-masked below, and
                // concurrent Get calls during this window would read wrong values.
                chars[i] ^= (char)r1.Next();
            }

            var encrypted = Encoding.UTF8.GetBytes(chars, 0, Length);

            // Encrypt again - use new Random to support concurrent execution of GetUtf8.
            var r2 = new Random(seed);

            for (var i = 0; i < Length; i++)
            {
                chars[i] ^= (char)r2.Next();
            }

            return encrypted;
        }

        /// <summary>
        /// Indicates whether this string is read-only. 
        /// Although we have no means in C# to protect memory contents from edition, 
        /// we need this method for API compatibility with .Net core
        /// </summary>
        public bool IsReadOnly()
        {
            return isReadOnly;
        }

        public void MakeReadOnly()
        {
            isReadOnly = true;
        }

        public override string ToString()
        {
            // Builds a managed string holding the plain text.
            return Length == 0 ? "" : new string(this.Get());
        }
    }
}
