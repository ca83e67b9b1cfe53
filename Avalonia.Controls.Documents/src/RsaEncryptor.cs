/*
 * Performs the raw RSA public-key operation: the key's exponent and modulus are read as unsigned
 * big-endian integers, the input is raised to the exponent modulo the modulus, and the result is
 * left-padded with zeros to the key's byte length. No padding scheme is applied here;
 * SignatureVerifier decodes the returned block.
 */
using System;
using System.Numerics;
using System.Security.Cryptography;

/// <summary>
/// Applies an RSA public key to a block of data.
/// </summary>
internal class RsaEncryptor
{
    private BigInteger _modulus;
    private BigInteger _exponent;

    public RsaEncryptor(RSAParameters parameters)
    {
        if (parameters.Exponent == null)
            throw new CryptographicException("Missing Exponent");
        if (parameters.Modulus == null)
            throw new CryptographicException("Missing Modulus");

        _exponent = new BigInteger(parameters.Exponent, isUnsigned: true, isBigEndian: true);
        _modulus = new BigInteger(parameters.Modulus, isUnsigned: true, isBigEndian: true);
    }

    /// <summary>
    /// Fixed at 2048 bits whatever modulus is given, so KeySize &gt;&gt; 3 asks ToFixedLength for
    /// 256 bytes.
    /// </summary>
    public int KeySize => 2048;

    public byte[] ApplyPublicKey(byte[] data)
    {
        var result = BigInteger.ModPow(new BigInteger(data, isUnsigned: true, isBigEndian: true), _exponent, _modulus);
        return ToFixedLength(result, KeySize >> 3);
    }

    private byte[] ToFixedLength(BigInteger value, int length)
    {
        var bytes = value.ToByteArray(isUnsigned: true, isBigEndian: true);
        if (bytes.Length >= length)
            return bytes;

        var padded = new byte[length];
        // Copies to the right end, so a 255-byte result gets one leading zero byte.
        Buffer.BlockCopy(bytes, 0, padded, length - bytes.Length, bytes.Length);
        Array.Clear(bytes, 0, bytes.Length);
        return padded;
    }
}
