/*
 * Generates random strings by picking each character independently and uniformly from a character
 * set, using a cryptographic random source. Every public Generate overload funnels into
 * Generate(min, max, char[]). Overloads without a charset use Alpha, Numeric and Symbols joined
 * together, and single-length overloads pass the same value as both min and max. NextInt turns
 * random bytes into an unbiased index by rejection sampling.
 */
using System;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business.Passwords
{
	public class PronounceablePasswordRandomCharacters
	{
		/// <summary>
		/// One shared generator serves every call, and its bytes are consumed only by NextInt.
		/// </summary>
		private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
		public static readonly string Alpha = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(67018);

		public static readonly string Numeric = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(67071);

		public static readonly string Symbols = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(287931);

		public static string Generate(int length)
		{
			return PronounceablePasswordRandomCharacters.Generate(length, length, (PronounceablePasswordRandomCharacters.Alpha + PronounceablePasswordRandomCharacters.Numeric + PronounceablePasswordRandomCharacters.Symbols).ToCharArray());
		}

		public static string Generate(int length, char[] charset)
		{
			return PronounceablePasswordRandomCharacters.Generate(length, length, charset);
		}

		public static string Generate(int length, string charset)
		{
			return PronounceablePasswordRandomCharacters.Generate(length, length, charset.ToCharArray());
		}

		public static string Generate(int min, int max)
		{
			return PronounceablePasswordRandomCharacters.Generate(min, max, (PronounceablePasswordRandomCharacters.Alpha + PronounceablePasswordRandomCharacters.Numeric + PronounceablePasswordRandomCharacters.Symbols).ToCharArray());
		}

		public static string Generate(int min, int max, string charset)
		{
			return PronounceablePasswordRandomCharacters.Generate(min, max, charset.ToCharArray());
		}

		/// <summary>
		/// Length is min when min equals max, and a uniform pick from min to max inclusive when min
		/// is smaller; max + 1 is passed because NextInt's upper bound is exclusive. A min above
		/// max throws ArgumentException. A length of zero or less returns an empty string. An empty
		/// charset with a positive length throws IndexOutOfRangeException, since NextInt(0, 0)
		/// returns 0.
		/// </summary>
		public static string Generate(int min, int max, char[] charset)
		{
			int length = min;
			bool hasLengthRange = min < max;
			if (hasLengthRange)
			{
				length = PronounceablePasswordRandomCharacters.NextInt(min, max + 1);
			}
			else
			{
				bool isRangeInverted = min > max;
				if (isRangeInverted)
				{
					throw new ArgumentException(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(287810));
				}
			}
			string password = string.Empty;
			for (int i = 0; i < length; i++)
			{
				password += charset[PronounceablePasswordRandomCharacters.NextInt(0, charset.Length)].ToString();
			}
			return password;
		}

		/// <summary>
		/// Returns a value in [minValue, maxValue) by drawing 32-bit values and rejecting any at or
		/// above limit, the largest multiple of range not above uint.MaxValue, so every remainder
		/// is equally likely. For range 10, uint.MaxValue % 10 is 5 and limit is 4294967290, so
		/// only draws of 4294967290 or more are retried. A zero range returns minValue without
		/// drawing.
		/// </summary>
		private static int NextInt(int minValue, int maxValue)
		{
			uint range = (uint)(maxValue - minValue);
			if (range == 0)
			{
				return minValue;
			}
			uint limit = uint.MaxValue - (uint.MaxValue % range);
			byte[] buffer = new byte[4];
			uint value;
			do
			{
				PronounceablePasswordRandomCharacters.random.GetBytes(buffer);
				value = BitConverter.ToUInt32(buffer, 0);
			}
			while (value >= limit);
			return (int)(minValue + (value % range));
		}
	}
}
