using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace Daldevel.Protocols.Core;

/// <summary>
/// bcrypt_pbkdf, the key derivation of encrypted OpenSSH private keys: PBKDF2-like rounds over a
/// bcrypt hash built on Blowfish with an expensive key schedule.
/// </summary>
internal static class BcryptPbkdf
{
    private const int Words = 18 + 4 * 256;

    private static uint[] initialState;

    public static byte[] Derive(byte[] password, byte[] salt, int rounds, int length)
    {
        byte[] key = new byte[length];
        int stride = (length + 31) / 32;
        int amount = (length + stride - 1) / stride;
        byte[] sha2pass = SHA512.HashData(password);
        byte[] countSalt = new byte[salt.Length + 4];
        salt.CopyTo(countSalt, 0);

        int remaining = length;
        for (int count = 1; remaining > 0; count++)
        {
            BinaryPrimitives.WriteInt32BigEndian(countSalt.AsSpan(salt.Length), count);
            byte[] tmp = Hash(sha2pass, SHA512.HashData(countSalt));
            byte[] output = (byte[])tmp.Clone();
            for (int r = 1; r < rounds; r++)
            {
                tmp = Hash(sha2pass, SHA512.HashData(tmp));
                for (int j = 0; j < output.Length; j++)
                    output[j] ^= tmp[j];
            }

            int i;
            for (i = 0; i < Math.Min(amount, remaining); i++)
            {
                int dest = i * stride + (count - 1);
                if (dest >= length)
                    break;
                key[dest] = output[i];
            }

            remaining -= i;
        }

        return key;
    }

    private static byte[] Hash(byte[] sha2pass, byte[] sha2salt)
    {
        uint[] s = (uint[])InitialState().Clone();
        Expand(s, sha2salt, sha2pass);
        for (int i = 0; i < 64; i++)
        {
            Expand(s, null, sha2salt);
            Expand(s, null, sha2pass);
        }

        byte[] text = "OxychromaticBlowfishSwatDynamite"u8.ToArray();
        uint[] data = new uint[8];
        for (int i = 0; i < 8; i++)
            data[i] = BinaryPrimitives.ReadUInt32BigEndian(text.AsSpan(i * 4));
        for (int n = 0; n < 64; n++)
            for (int i = 0; i < 8; i += 2)
                Encipher(s, ref data[i], ref data[i + 1]);

        byte[] result = new byte[32];
        for (int i = 0; i < 8; i++)
            BinaryPrimitives.WriteUInt32LittleEndian(result.AsSpan(i * 4), data[i]);
        return result;
    }

    /// <summary>
    /// The eksblowfish key schedule: the key is XORed into P, then the whole state is replaced by
    /// successive encryptions, each block XORed with the data when there is some.
    /// </summary>
    private static void Expand(uint[] s, byte[] data, byte[] key)
    {
        int j = 0;
        for (int i = 0; i < 18; i++)
            s[i] ^= StreamWord(key, ref j);

        j = 0;
        uint left = 0, right = 0;
        for (int i = 0; i < Words; i += 2)
        {
            if (data != null)
            {
                left ^= StreamWord(data, ref j);
                right ^= StreamWord(data, ref j);
            }

            Encipher(s, ref left, ref right);
            s[i] = left;
            s[i + 1] = right;
        }
    }

    private static uint StreamWord(byte[] data, ref int j)
    {
        uint word = 0;
        for (int i = 0; i < 4; i++)
        {
            word = (word << 8) | data[j];
            j = (j + 1) % data.Length;
        }

        return word;
    }

    private static uint F(uint[] s, uint x)
    {
        return ((s[18 + (x >> 24)] + s[18 + 256 + ((x >> 16) & 0xff)]) ^ s[18 + 512 + ((x >> 8) & 0xff)]) + s[18 + 768 + (x & 0xff)];
    }

    private static void Encipher(uint[] s, ref uint left, ref uint right)
    {
        uint l = left ^ s[0], r = right;
        for (int i = 1; i <= 16; i += 2)
        {
            r ^= F(s, l) ^ s[i];
            l ^= F(s, r) ^ s[i + 1];
        }

        left = r ^ s[17];
        right = l;
    }

    /// <summary>
    /// Blowfish's initial P-array and S-boxes are the fractional hexadecimal digits of pi, in
    /// order; they are computed once with Machin's formula.
    /// </summary>
    private static uint[] InitialState()
    {
        if (initialState != null)
            return initialState;

        int bits = Words * 32 + 64;
        System.Numerics.BigInteger pi = 16 * ArcTanInverse(5, bits) - 4 * ArcTanInverse(239, bits);
        System.Numerics.BigInteger fraction = pi - ((pi >> bits) << bits);
        uint[] state = new uint[Words];
        for (int i = 0; i < Words; i++)
            state[i] = (uint)((fraction >> (bits - 32 * (i + 1))) & uint.MaxValue);
        return initialState = state;
    }

    private static System.Numerics.BigInteger ArcTanInverse(int x, int bits)
    {
        System.Numerics.BigInteger power = (System.Numerics.BigInteger.One << bits) / x;
        System.Numerics.BigInteger sum = power;
        int x2 = x * x;
        for (int k = 1; !power.IsZero; k++)
        {
            power /= x2;
            System.Numerics.BigInteger term = power / (2 * k + 1);
            sum = (k & 1) == 1 ? sum - term : sum + term;
        }

        return sum;
    }
}
