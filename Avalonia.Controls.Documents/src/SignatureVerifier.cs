/*
 * Applies the public key to the signature, then unpacks the resulting block in PSS order: top bit
 * and trailer byte, MGF1 unmasking of the data block, zero padding followed by a 0x01 byte, salt
 * extraction, and a final hash compared with the hash stored in the block. messagePrime is built
 * once and reused: its first 8 bytes stay zero, the message hash goes at 8..71, and the salt,
 * later overwritten by the final hash, at 72..135.
 */
using System;
using System.Security.Cryptography;

/// <summary>
/// Verifies RSA-PSS signatures (SHA-512, MGF1, 64 byte salt) for a 2048 bit key.
/// </summary>
internal static class SignatureVerifier
{
    private const int HashLength = 64;
    private const int SaltLength = 64;
    private const int EncodedMessageBits = 2047;
    private const byte TrailerByte = 0xBC;

    public static bool VerifySignature(RSAParameters publicKey, byte[] message, byte[] signature)
    {
        // M' = 8 zero bytes || mHash || salt
        var messagePrime = new byte[8 + HashLength + SaltLength];
        using var messageHash = SHA512.Create();
        // The message hash lands at offset 136 - 128 = 8, right after the zero prefix.
        messageHash.ComputeHash(message).CopyTo(messagePrime, messagePrime.Length - HashLength - SaltLength);

        var encryptor = new RsaEncryptor(publicKey);
        var encoded = encryptor.ApplyPublicKey(signature);

        // For a 256-byte block, 2048 - 2047 = 1, so topMask is 255 >> 1 = 127 and the block's
        // highest bit must be zero.
        uint topMask = 255u >> (encoded.Length * 8 - EncodedMessageBits);
        if (encoded[0] != (byte)(encoded[0] & topMask) || encoded[encoded.Length - 1] != TrailerByte)
            return false;

        // With 256 bytes, the masked data block is bytes 0..190 and the stored hash H is bytes
        // 191..254; the mask is MGF1 of H, 191 bytes long.
        var dbMask = GenerateMask(encoded, encoded.Length - HashLength - 1, HashLength, encoded.Length - HashLength - 1);
        for (int i = 0; i != dbMask.Length; i++)
            encoded[i] ^= dbMask[i];

        // Clears the top bit again, since the unmasking may have set it.
        encoded[0] &= (byte)topMask;

        // Bytes 0..125 (256 - 64 - 64 - 2 = 126 bytes) are padding and must all be zero.
        for (int i = 0; i != encoded.Length - HashLength - SaltLength - 2; i++)
        {
            if (encoded[i] != 0)
            {
                Clear(encoded);
                return false;
            }
        }

        // Byte 126 separates the padding from the salt and must equal 1.
        if (encoded[encoded.Length - HashLength - SaltLength - 2] != 1)
        {
            Clear(encoded);
            return false;
        }

        // The salt is bytes 127..190; copying it to messagePrime 72..135 completes M'.
        Array.Copy(encoded, encoded.Length - HashLength - SaltLength - 1, messagePrime, messagePrime.Length - SaltLength, SaltLength);

        using var finalHash = SHA512.Create();
        // The hash of M' overwrites the salt slot, leaving it at 72..135 for the comparison below.
        finalHash.TransformFinalBlock(messagePrime, 0, messagePrime.Length);
        finalHash.Hash!.CopyTo(messagePrime, messagePrime.Length - HashLength);

        int offset = encoded.Length - HashLength - 1;
        // Compares the computed hash with H at encoded 191..254 byte by byte, returning false at
        // the first difference.
        for (int i = messagePrime.Length - HashLength; i != messagePrime.Length; i++)
        {
            if ((encoded[offset] ^ messagePrime[i]) != 0)
            {
                Clear(messagePrime);
                Clear(encoded);
                return false;
            }

            offset++;
        }

        return true;
    }

    // MGF1 with SHA-512.
    private static byte[] GenerateMask(byte[] seed, int seedOffset, int seedLength, int maskLength)
    {
        var mask = new byte[maskLength];
        var counterBytes = new byte[4];
        int counter = 0;
        using var digest = SHA512.Create();

        // Each block is SHA-512 of the seed followed by a 4-byte counter; for maskLength 191,
        // counters 0 and 1 fill 128 bytes and counter 2 supplies the last 63.
        for (; counter < maskLength / HashLength; counter++)
        {
            WriteCounter(counter, counterBytes);
            digest.TransformBlock(seed, seedOffset, seedLength, null, 0);
            // TransformFinalBlock completes the hash and resets the digest, so the next counter
            // starts from a fresh state.
            digest.TransformFinalBlock(counterBytes, 0, counterBytes.Length);
            digest.Hash!.CopyTo(mask, counter * HashLength);
        }

        // Only the remaining bytes of the last hash are kept for a partial final block.
        if (counter * HashLength < maskLength)
        {
            WriteCounter(counter, counterBytes);
            digest.TransformBlock(seed, seedOffset, seedLength, null, 0);
            digest.TransformFinalBlock(counterBytes, 0, counterBytes.Length);
            Array.Copy(digest.Hash!, 0, mask, counter * HashLength, mask.Length - counter * HashLength);
        }

        return mask;
    }

    /// <summary>
    /// Writes the counter big-endian, so 2 becomes the bytes 00 00 00 02.
    /// </summary>
    private static void WriteCounter(int value, byte[] buffer)
    {
        buffer[0] = (byte)(value >>> 24);
        buffer[1] = (byte)(value >>> 16);
        buffer[2] = (byte)(value >>> 8);
        buffer[3] = (byte)value;
    }

    private static void Clear(byte[] buffer)
    {
        Array.Clear(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Returns the SHA-256 digest as uppercase hex pairs joined by hyphens, as
    /// BitConverter.ToString formats them.
    /// </summary>
    public static string ComputeSha256Hex(byte[] data)
    {
        using var sha = SHA256.Create();
        return BitConverter.ToString(sha.ComputeHash(data));
    }
}
