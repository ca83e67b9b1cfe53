/*
 * Verifies RSA-PSS signatures using SHA-512 for both the message hash and MGF1, with a 64-byte
 * salt and a 2048-bit key, and also produces SHA-256 digests as dashed hex. VerifyPss undoes the
 * RSA step through RsaPublicOperation and unmasks the data block with Mgf1. It then checks the
 * padding, rebuilds the hash over eight zero bytes, the message hash and the salt, and compares
 * that result with the hash stored in the encoded block.
 */
using System;
using System.Security.Cryptography;

internal static class SignatureVerifier
{
    private const int HashAlgorithmOutputSize = 64;
    private const int Mgf1HashAlgoutput = 64;
    private const int Mgf1HashAlgoSeedSize = 64;
    private const int Mgf1MaskMaxSize = 64;

    public static bool VerifyPss(RSAParameters publicKey, byte[] data, byte[] signatureData)
    {
        // Buffer for the PSS input M': 8 zero bytes, then the 64-byte message hash at offset 8,
        // then the 64-byte salt at offset 72.
        var hVal = new byte[136];

        using (SHA512 sha512 = SHA512.Create())
        {
            sha512.ComputeHash(data).CopyTo(hVal, hVal.Length - HashAlgorithmOutputSize - Mgf1HashAlgoSeedSize);

            var engine = new RsaPublicOperation(publicKey);

            var normalized = engine.Transform(signatureData);

            // With a 256-byte block, 256*8 - 2047 = 1, so firstmask is 0x7F, which clears the
            // single top bit lying outside the 2047-bit encoding.
            var firstmask = byte.MaxValue >> (
                normalized.Length * 8 - (2048 - 1));

            // The top bit must already be zero and the last byte must be the 0xBC trailer,
            // otherwise verification fails before any hashing.
            var numberOk = normalized[0] == (byte)(normalized[0] & firstmask)
                && normalized[normalized.Length - 1] == 188;

            if (!numberOk)
                return false;

            // The stored hash H occupies bytes 191 to 254 and seeds MGF1, which produces a
            // 191-byte mask for the masked data block in front of it.
            var block2 = Mgf1(normalized, normalized.Length - Mgf1HashAlgoSeedSize - 1, Mgf1HashAlgoSeedSize,
                normalized.Length - Mgf1HashAlgoSeedSize - 1);

            for (var i = 0; i != block2.Length; i++)
            {
                normalized[i] ^= block2[i];
            }

            normalized[0] &= (byte)firstmask;

            // After unmasking, the data block must be zero up to index 126 (256 - 64 - 64 - 2),
            // with a single 0x01 separator at index 126.
            for (var i = 0; i != normalized.Length - HashAlgorithmOutputSize - Mgf1HashAlgoSeedSize - 2; i++)
            {
                if (normalized[i] != 0)
                {
                    Clear(normalized);
                    return false;
                }
            }

            if (normalized[normalized.Length - HashAlgorithmOutputSize - Mgf1HashAlgoSeedSize - 2] != 0x01)
            {
                Clear(normalized);
                return false;
            }

            // Copies the 64-byte salt, which starts at index 127, into hVal just after the message
            // hash.
            Array.Copy(normalized, normalized.Length - HashAlgorithmOutputSize - Mgf1HashAlgoSeedSize - 1, hVal, hVal.Length - HashAlgorithmOutputSize,
                HashAlgorithmOutputSize);

            using var sha512Hash = SHA512.Create();

            // Hashes M' and writes the result over the salt slot, so the tail of hVal now holds
            // the recomputed H.
            sha512Hash.TransformFinalBlock(hVal, 0, hVal.Length);
            sha512Hash.Hash.CopyTo(hVal, hVal.Length - HashAlgorithmOutputSize);

            // Compares the recomputed H byte by byte with the stored H starting at index 191; any
            // difference rejects the signature.
            for (int i = normalized.Length - HashAlgorithmOutputSize - 1, j = hVal.Length - HashAlgorithmOutputSize; j != hVal.Length; i++, j++)
            {
                if ((normalized[i] ^ hVal[j]) != 0)
                {
                    Clear(hVal);
                    Clear(normalized);
                    return false;
                }
            }
        }

        return true;
    }

    private static byte[] Mgf1(byte[] data, int offset, int length, int outputLength)
    {
        // The mask is built from SHA-512(seed || counter) blocks. For 191 bytes, counters 0 and 1
        // give two full 64-byte blocks and counter 2 supplies the last 63 bytes.
        var output = new byte[outputLength];
        var counterBuf = new byte[4];

        int i;
        using var sha512 = SHA512.Create();

        for (i = 0; i < outputLength / Mgf1MaskMaxSize; i++)
        {
            ToIntBytes(i, counterBuf);

            sha512.TransformBlock(data, offset, length, null, 0);
            sha512.TransformFinalBlock(counterBuf, 0, counterBuf.Length);

            sha512.Hash.CopyTo(output, i * Mgf1MaskMaxSize);
        }

        if (i * Mgf1MaskMaxSize < outputLength)
        {
            ToIntBytes(i, counterBuf);

            sha512.TransformBlock(data, offset, length, null, 0);
            sha512.TransformFinalBlock(counterBuf, 0, counterBuf.Length);

            Array.Copy(sha512.Hash, 0, output, i * Mgf1MaskMaxSize, output.Length - i * Mgf1MaskMaxSize);
        }

        return output;
    }

    /// <summary>
    /// Writes the counter as four big-endian bytes, the layout MGF1 hashes after the seed.
    /// </summary>
    private static void ToIntBytes(int value, byte[] bytes)
    {
        bytes[0] = (byte)(value >> 24);
        bytes[1] = (byte)(value >> 16);
        bytes[2] = (byte)(value >> 8);
        bytes[3] = (byte)value;
    }

    private static void Clear(byte[] bytes)
    {
        Array.Clear(bytes, 0, bytes.Length);
    }

    public static string ComputeSha256Hex(byte[] input)
    {
        using var sha256Hash = SHA256.Create();

        // BitConverter.ToString gives uppercase byte pairs joined by dashes, such as "0A-FF",
        // rather than unbroken hex.
        return BitConverter.ToString(sha256Hash.ComputeHash(input));
    }
}
