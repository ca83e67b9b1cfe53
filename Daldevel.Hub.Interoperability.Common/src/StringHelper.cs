/*
 * Static string helpers for trailing separators, hex conversion, quote trimming, SQL LIKE
 * escaping, file-name checks and diacritic-insensitive byte codes. Most return null or the input
 * unchanged for null or empty strings, but EscapeForSqlLike and ReplaceAll need a non-null value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Daldevel.Hub.Interoperability.Common
{
	public static class StringHelper
	{
		public static string EnsureTraillingSlash(string str)
		{
			// Appends a backslash unless one is already there: C:\dir becomes C:\dir\, and C:\dir\
			// stays as it is.
			return StringHelper.EnsureTraillingString(str, "\\");
		}

		public static string EnsureTraillingString(string str, string trail)
		{
			if (string.IsNullOrEmpty(str))
				return str;
			if (str.EndsWith(trail))
				return str;
			return str + trail;
		}

		public static byte[] HexStringToByteArray(string hex)
		{
			if (string.IsNullOrEmpty(hex))
				return new byte[] { };

			if ((hex.Length % 2) == 1)
				throw new ArgumentException("Hexadecimal string with odd number of characters", "hex");

			byte[] arr = new byte[hex.Length >> 1];

			for (var i = 0; i < (hex.Length >> 1); i++)
			{
				// Pair i starts at character 2i and is parsed as base 16, so 0aFF gives 0x0A,
				// 0xFF; a non-hex digit makes Convert.ToByte throw.
				arr[i] = System.Convert.ToByte(hex.Substring(i << 1, 2), 16);
			}

			return arr;
		}

		public static string ByteArrayToHexString(byte[] array)
		{
			if (array == null)
				return null;

			int length = array.Length;

			if (length == 0)
				return string.Empty;

			var builder = new StringBuilder();
			for (int i = 0; i < length; i++)
			{
				byte b = array[i];

				byte nibble1 = (byte)(b >> 4);
				byte nibble2 = (byte)(b & 0xF);

				// 65 - 10 maps nibble 10 to 'A', so output is upper case: for 0x3C, 12 gives 55 +
				// 12 = 67, 'C', and 3 gives 48 + 3, '3'.
				const int baseA = 65 - 10; // A
				const int base0 = 48; // 0

				if (nibble1 >= 10) // A
					builder.Append((char)(baseA + nibble1));
				else
					builder.Append((char)(base0 + nibble1));

				if (nibble2 >= 10) // A
					builder.Append((char)(baseA + nibble2));
				else
					builder.Append((char)(base0 + nibble2));
			}

			return builder.ToString();
		}

		public static string RemoveQuotes(string str)
		{
			if (string.IsNullOrEmpty(str))
				return str;

			// A single character is kept, so a lone quote is not turned into an empty string.
			if (str.Length == 1)
				return str;

			// One leading and one trailing quote are removed independently, so "abc gives abc and
			// two quotes give an empty string.
			if (str.StartsWith("\""))
				str = str.Substring(1, str.Length - 1);

			if (str.EndsWith("\""))
				str = str.Substring(0, str.Length - 1);

			return str;
		}

		public static string DefaultIfEmpty(String value, String defaultValue)
		{
			return String.IsNullOrEmpty(value) ? defaultValue : value;
		}

		public static String EscapeForSqlLike(String value)
		{
			// A first pass counts the characters to escape, so the builder gets its exact size and
			// a value with none comes back unchanged.
			int escapeCount = 0;
			int backslashCount = 0;

			foreach (char ch in value)
			{
				switch (ch)
				{
					case '%':
					case '[':
					case '_':
						{
							escapeCount++;
							break;
						}
					case '\\':
						{
							backslashCount++;
							break;
						}
				}
			}
			if (escapeCount > 0 || backslashCount > 0)
			{
				var result = new StringBuilder(value.Length + escapeCount + backslashCount);
				foreach (char ch in value)
				{
					switch (ch)
					{
						case '%':
						case '[':
						case '_':
						case '\\':
							{
								// Each %, [, _ and backslash gets a backslash before it: 50%_a
								// becomes 50\%\_a.
								result.Append('\\');
								break;
							}
					}
					result.Append(ch);
				}
				return result.ToString();
			}
			return value;
		}

		public static int GetFirstInvalidFileNameCharIndex(String value, bool isUrlFriendly = false)
		{
			int invalidCharIndex = -1;

			if (!String.IsNullOrEmpty(value))
			{
				// GetInvalidFileNameChars depends on the platform, so the same value can pass on
				// one system and fail on another.
				char[] invalidCharacters = Path.GetInvalidFileNameChars();
				if (isUrlFriendly)
				{
					// In URL-friendly mode ':', '?' and '/' are allowed and the search resumes
					// past them; for a:b*c on Windows the ':' at 1 is skipped and 3 is returned.
					invalidCharIndex = 0;
					while ((invalidCharIndex = value.IndexOfAny(invalidCharacters, invalidCharIndex)) >= 0)
					{
						char ch = value[invalidCharIndex];
						switch (ch)
						{
							case ':':
							case '?':
							case '/':
								{
									invalidCharIndex++;
									continue;
								}
							default:
								{
									return invalidCharIndex;
								}
						}
					}
				}
				else
				{
					invalidCharIndex = value.IndexOfAny(invalidCharacters);
				}
			}

			return invalidCharIndex;
		}

		public static String NullIfEmpty(String value)
		{
			return String.IsNullOrEmpty(value) ? null : value;
		}

		public static String RemoveDiacritics(String value)
		{
			if (String.IsNullOrEmpty(value))
			{
				return null;
			}

			// FormD splits é into e plus a combining accent; dropping NonSpacingMark characters
			// and recomposing with FormC leaves e. Empty input returns null, not an empty string.
			String normalizedValue = value.Normalize(NormalizationForm.FormD);

			var builder = new StringBuilder();

			foreach (char ch in normalizedValue)
			{
				if (CharUnicodeInfo.GetUnicodeCategory(ch) !=
					UnicodeCategory.NonSpacingMark)
				{
					builder.Append(ch);
				}
			}

			return (builder.ToString().Normalize(NormalizationForm.FormC));
		}

		public static String ReplaceAll(String value, char[] oldChars, char newChar)
		{
			int currentIndex = value.IndexOfAny(oldChars);

			if (currentIndex < 0)
			{
				return value;
			}

			var result = new StringBuilder(value.Length);

			// Text before the first match is copied, then each pass writes newChar and the run up
			// to the next match; a-b_c with - and _ replaced by * becomes a*b*c.
			result.Append(value, 0, currentIndex);

			do
			{
				result.Append(newChar);

				int nextIndex = currentIndex + 1;

				currentIndex = value.IndexOfAny(oldChars, nextIndex);

				if (currentIndex < 0)
				{
					currentIndex = value.Length;
				}

				result.Append(value, nextIndex, currentIndex - nextIndex);
			}
			while (currentIndex < value.Length);

			return result.ToString();
		}

		public static byte[] ToHashes(String value)
		{
			if (String.IsNullOrEmpty(value))
			{
				return null;
			}

			// Upper-casing and removing diacritics first makes ä and A give the same byte, 65.
			value = RemoveDiacritics(value.ToUpperInvariant());

			var hashes = new List<byte>(value.Length);

			for (int i = 0; i < value.Length; i++)
			{
				int codePoint = Char.ConvertToUtf32(value, i);

				// Only the code point modulo 128 is kept, so distinct characters can share a byte;
				// a surrogate pair yields one entry, making the array shorter than the string.
				hashes.Add((byte)(codePoint % 128));

				if (codePoint > 0xFFFF)
				{
					i++;
				}
			}

			return hashes.ToArray();
		}

		public static String ToPrintableString(Char character)
		{
			if (Char.IsControl(character))
			{
				// Control characters become U+ and four hex digits, so a newline (10) prints as
				// U+000A.
				return ("U+" + ((int)character).ToString("X").PadLeft(4, '0'));
			}
			else
			{
				return character.ToString(CultureInfo.InvariantCulture);
			}
		}

		public static String TrimNullIfEmpty(String value)
		{
			if (!String.IsNullOrEmpty(value))
			{
				value = value.Trim();
			}

			// Whitespace-only input trims to empty and so returns null.
			return NullIfEmpty(value);
		}
	}
}
