/*
 * Applies a raw RSA public-key operation with a fixed 2048-bit size. The constructor reads the
 * exponent and modulus as big-endian unsigned numbers. Transform raises the input to the exponent
 * modulo the modulus and left-pads the result to a 256-byte block.
 */
using System;
using System.Numerics;
using System.Security.Cryptography;

internal class RsaPublicOperation
{
    private BigInteger _exponent;
    private BigInteger _modulus;

    public RsaPublicOperation(RSAParameters parameters)
    {
        if (parameters.Exponent is null)
        {
            throw new CryptographicException("Missing Exponent");
        }

        if (parameters.Modulus is null)
        {
            throw new CryptographicException("Missing Modulus");
        }

        // The unsigned and big-endian flags match the byte order of RSAParameters, so no sign byte
        // is needed or added.
        _exponent = new BigInteger(parameters.Exponent, true, true);
        _modulus = new BigInteger(parameters.Modulus, true, true);
    }

    public int KeySizeBits => 2048;

    public byte[] Transform(byte[] inBuf)
    {
        var output = BigInteger.ModPow(new BigInteger(inBuf, true, true), _exponent, _modulus);

        return PutNumber(output, KeySizeBits >> 3);
    }

    private byte[] PutNumber(BigInteger output, int blockSize)
    {
        byte[] array = output.ToByteArray(true, true);

        // Results already at or above the block size are returned unpadded.
        if (array.Length >= blockSize)
            return array;

        // Shorter results are right-aligned behind leading zeros, so a 255-byte result lands at
        // offset 1 with byte 0 left at zero.
        var truncated = new byte[blockSize];

        Buffer.BlockCopy(array, 0, truncated, blockSize - array.Length, array.Length);

        Array.Clear(array, 0, array.Length);

        return truncated;
    }
}
