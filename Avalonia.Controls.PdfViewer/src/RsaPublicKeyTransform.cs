/*
 * Applies the RSA public-key operation, raising the input to the exponent modulo the modulus, on
 * big-endian unsigned byte arrays. It returns the result left-padded with zeros to a fixed key
 * length. The constructor parses both key parts once, after which PublicTransform can be called
 * repeatedly.
 */
#nullable enable
#pragma warning disable CS1591

using System;
using System.Numerics;

using System.Security.Cryptography;

internal class RsaPublicKeyTransform
{
    private System.Numerics.BigInteger _modulus;
    private System.Numerics.BigInteger _exponent;

    public RsaPublicKeyTransform(
        System.Security.Cryptography.RSAParameters parameters)
    {
        // Both key parts are required; a missing exponent is reported before a missing modulus.
        if (parameters.Exponent is null)
        {
            throw new System.Security.Cryptography.CryptographicException("Missing Exponent");
        }

        if (parameters.Modulus is null)
        {
            throw new System.Security.Cryptography.CryptographicException("Missing Modulus");
        }

        // Parsed as unsigned big-endian, so a leading byte of 0x80 or above is not read as a sign
        // bit.
        _exponent = new System.Numerics.BigInteger(parameters.Exponent, isUnsigned: true, isBigEndian: true);
        _modulus = new System.Numerics.BigInteger(parameters.Modulus, isUnsigned: true, isBigEndian: true);
    }

    /// <summary>
    /// Fixed at 2048 whatever modulus is supplied; it sets the output length.
    /// </summary>
    public int KeySizeBits => 2048;

    public byte[] PublicTransform(
        byte[] input)
    {
        var result = System.Numerics.BigInteger.ModPow(
            new System.Numerics.BigInteger(input, isUnsigned: true, isBigEndian: true),
            _exponent,
            _modulus);

        // (2048 + 7) / 8 = 256, so the output is 256 bytes unless the raw result is already
        // longer.
        return ToFixedLength(result, (KeySizeBits + 7) / 8);
    }

    private byte[] ToFixedLength(
        System.Numerics.BigInteger value,
        int length)
    {
        var bytes = value.ToByteArray(isUnsigned: true, isBigEndian: true);

        // A result at least as long as the target is returned unchanged, with no padding or
        // trimming.
        if (bytes.Length >= length)
        {
            return bytes;
        }

        // Leading zeros restore the fixed width; for example, a 254-byte result is copied to
        // offset 2 of a 256-byte array.
        var padded = new byte[length];

        Buffer.BlockCopy(
            bytes,
            0,
            padded,
            length - bytes.Length,
            bytes.Length);

        // Zeroes the unpadded copy once its bytes are in the padded array.
        Array.Clear(bytes, 0, bytes.Length);

        return padded;
    }
}
