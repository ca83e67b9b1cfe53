/*
 * Holds a server's RSA public key as raw modulus and exponent bytes and derives a SHA-256 hex
 * fingerprint from them.
 */
namespace PririLix.IronVnc.Core;

using System.Security.Cryptography;

public sealed class VncServerRsaKey
{
    public byte[] Modulus { get; }
    public byte[] PublicExponent { get; }

    public VncServerRsaKey(byte[] modulus, byte[] publicExponent)
    {
        // The constructor keeps the caller's arrays without copying them, so later changes to
        // those arrays change the fingerprint.
        Modulus = modulus;
        PublicExponent = publicExponent;
    }

    /// <summary>
    /// Hashes the modulus followed by the exponent and returns 64 lowercase hex characters. For
    /// example, a 2-byte modulus and a 1-byte exponent are hashed as one 3-byte buffer.
    /// </summary>
    public string Sha256Fingerprint()
    {
        var combined = new byte[Modulus.Length + PublicExponent.Length];
        Buffer.BlockCopy(Modulus, 0, combined, 0, Modulus.Length);
        Buffer.BlockCopy(PublicExponent, 0, combined, Modulus.Length, PublicExponent.Length);
        using var sha = SHA256.Create();
        var hashBytes = sha.ComputeHash(combined);
        return Convert.ToHexString(hashBytes).ToLowerInvariant();
    }
}
