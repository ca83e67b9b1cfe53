/*
 * Checks an RSA signature in the PSS form over SHA-512. The signature is raised to the public
 * exponent through RsaPublicKeyTransform, and the data block is unmasked with a counter-based
 * generator. The recovered salt is then rehashed together with the data's hash and compared to the
 * hash embedded in the signature. VerifySignature returns false on any layout or hash mismatch,
 * but a key with a missing part throws from the transform. ComputeSha256Hex is a separate
 * hex-digest helper.
 */
#nullable enable
#pragma warning disable CS1591

using System;

using System.Security.Cryptography;
using System.Runtime.CompilerServices;

internal static class SignatureVerifier
{
    /// <summary>
    /// Both lengths are 64 bytes, the SHA-512 output size, so the salt is expected to be
    /// hash-sized.
    /// </summary>
    private const int HashLength = System.Security.Cryptography.SHA512.HashSizeInBytes;
    private const int SaltLength = System.Security.Cryptography.SHA512.HashSizeInBytes;

    public static bool VerifySignature(
        System.Security.Cryptography.RSAParameters publicKey,
        byte[] data,
        byte[] signature)
    {
        // Holds 8 zero bytes, the data hash and the salt: 8 + 64 + 64 = 136 bytes. Hashing it
        // later gives the value to compare.
        var message = new byte[8 + HashLength + SaltLength];

        // The data hash goes at offset 136 - 64 - 64 = 8, right after the zero prefix.
        System.Security.Cryptography.SHA512.HashData(data).CopyTo(message, message.Length - HashLength - SaltLength);

        var transform = new RsaPublicKeyTransform(publicKey);
        var encoded = transform.PublicTransform(signature);

        // 2047 bits fits the 2048-bit length fixed in RsaPublicKeyTransform, leaving the top bit
        // of the encoding unused.
        var emBits = 2047;
        var trailer = 0xBC;

        // With a 256-byte encoding, 256 * 8 - 2047 = 1, so the mask is 0x7F. The check below then
        // requires the first byte's top bit to be zero and the last byte to equal 0xBC.
        var mask = 255u >> (encoded.Length * 8 - emBits);

        if (encoded[0] != (encoded[0] & mask) || encoded[encoded.Length - 1] != trailer)
        {
            return false;
        }

        // The 64 bytes just before the trailer, starting at 256 - 64 - 1 = 191, seed a 191-byte
        // mask that covers everything before them.
        var dbMask = MaskGeneration(
            encoded,
            encoded.Length - HashLength - 1,
            HashLength,
            encoded.Length - HashLength - 1);

        // Unmasking in place turns bytes 0 to 190 into the data block: zero padding, a 0x01
        // separator, then the salt.
        for (var index = 0; index != dbMask.Length; index++)
        {
            encoded[index] ^= dbMask[index];
        }

        // Clears the top bit that the mask check left free, since the generated mask may have set
        // it.
        encoded[0] &= (byte)mask;

        // Bytes 0 to 125 must all be zero padding; that is 256 - 64 - 64 - 2 = 126 bytes.
        for (var index = 0; index != encoded.Length - HashLength - SaltLength - 2; index++)
        {
            if (encoded[index] != 0)
            {
                Clear(encoded);

                return false;
            }
        }

        // Byte 126 must be the 0x01 separator that precedes the salt.
        if (encoded[encoded.Length - HashLength - SaltLength - 2] != 1)
        {
            Clear(encoded);

            return false;
        }

        // The salt is bytes 127 to 190, copied into the last 64 bytes of message after the zeros
        // and the data hash.
        Array.Copy(
            encoded,
            encoded.Length - HashLength - SaltLength - 1,
            message,
            message.Length - SaltLength,
            SaltLength);

        // The hash of the full 136-byte message overwrites the message's own salt area, offsets 72
        // to 135, for the comparison below.
        System.Security.Cryptography.SHA512.HashData(message).CopyTo(message, message.Length - HashLength);

        var offset = encoded.Length - HashLength - 1;

        // Compares the recomputed hash with encoded bytes 191 to 254 and stops at the first
        // differing byte.
        for (var index = message.Length - HashLength; index != message.Length; index++)
        {
            if ((encoded[offset] ^ message[index]) != 0)
            {
                Clear(message);
                Clear(encoded);

                return false;
            }

            offset++;
        }

        return true;
    }

    /// <summary>
    /// Builds length bytes by hashing the seed slice followed by a 4-byte big-endian counter 0, 1,
    /// 2 and so on, then concatenating the digests. For length 191, blocks 0 and 1 fill 128 bytes
    /// and block 2 supplies the last 63.
    /// </summary>
    private static byte[] MaskGeneration(
        byte[] seed,
        int offset,
        int count,
        int length)
    {
        const int counterLength = sizeof(uint);

        var mask = new byte[length];
        var counter = new byte[counterLength];

        var block = 0;

        // One SHA-512 instance is reused; TransformFinalBlock completes each digest and resets the
        // instance, so the next block starts fresh.
        var hash = System.Security.Cryptography.SHA512.Create();

        for (; block < length / HashLength; block++)
        {
            WriteCounter(block, counter);

            hash.TransformBlock(seed, offset, count, null, 0);
            hash.TransformFinalBlock(counter, 0, counter.Length);

            hash.Hash!.CopyTo(mask, block * HashLength);
        }

        // A partial final block is truncated to the bytes that remain.
        if (block * HashLength < length)
        {
            WriteCounter(block, counter);

            hash.TransformBlock(seed, offset, count, null, 0);
            hash.TransformFinalBlock(counter, 0, counter.Length);

            Array.Copy(hash.Hash!, 0, mask, block * HashLength, mask.Length - block * HashLength);
        }

        return mask;
    }

    private static void WriteCounter(
        int value,
        byte[] buffer)
    {
        // The unsigned shift writes the counter big-endian; for example, block 2 becomes bytes 00
        // 00 00 02.
        buffer[0] = (byte)(value >>> 24);
        buffer[1] = (byte)(value >>> 16);
        buffer[2] = (byte)(value >>> 8);
        buffer[3] = (byte)value;
    }

    private static void Clear(
        byte[] buffer)
    {
        Array.Clear(buffer);
    }

    public static string ComputeSha256Hex(
        byte[] data)
    {
        // BitConverter.ToString gives uppercase hex pairs joined by hyphens, so 32 bytes become 95
        // characters such as "0A-1F-...".
        var hash = System.Security.Cryptography.SHA256.HashData(data);

        return BitConverter.ToString(hash);
    }
}
