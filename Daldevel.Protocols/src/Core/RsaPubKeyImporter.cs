using System.Security.Cryptography;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Reads the public key of a SPICE link reply, which encrypts the ticket.
/// </summary>
internal static class RsaPubKeyImporter
{
    /// <summary>
    /// The key is a DER SubjectPublicKeyInfo (RSA, 1024 bits).
    /// </summary>
    public static RSA ImportSpiceRsaPublicKey(byte[] publicKey)
    {
        var rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(publicKey, out _);
        return rsa;
    }
}
