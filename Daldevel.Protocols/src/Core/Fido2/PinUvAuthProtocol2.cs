using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;

#pragma warning disable CA5351 // AES as per CTAP2 protocol, not a flaw here
#pragma warning disable CA1850

namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// FIDO2 PIN/UV Auth Protocol v2 implementation.
/// Handles ECDH key exchange, AES-256-CBC encryption, and HMAC-SHA256.
/// </summary>
public class PinUvAuthProtocol2
{
    private readonly ECPrivateKeyParameters _privateKey;
    private readonly ECPublicKeyParameters _publicKey;
    private byte[] _aesKey;

    /// <summary>
    /// Each instance holds its own fresh key pair, so one instance serves one key agreement.
    /// </summary>
    public PinUvAuthProtocol2()
    {
        // Generate P-256 key pair
        var curve = SecNamedCurves.GetByName("secp256r1");
        var domainParams = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);

        var keyGen = new ECKeyPairGenerator();
        keyGen.Init(new ECKeyGenerationParameters(domainParams, new SecureRandom()));
        var keyPair = keyGen.GenerateKeyPair();

        _privateKey = (ECPrivateKeyParameters)keyPair.Private;
        _publicKey = (ECPublicKeyParameters)keyPair.Public;
    }

    /// <summary>
    /// Decrypts data using AES-256-CBC.
    /// </summary>
    public byte[] Decrypt(byte[] ciphertext)
    {
        // EstablishSharedSecret must run first.
        if (_aesKey == null)
            throw new InvalidOperationException("Shared secret not established");

        using var aes = Aes.Create();
        aes.Key = _aesKey;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.None; // CTAP2 doesn't use padding

        // Extract IV from first 16 bytes
        var iv = new byte[16];
        // Input is a 16-byte IV followed by the ciphertext. Without padding, the remainder must be
        // a whole number of 16-byte blocks.
        Buffer.BlockCopy(ciphertext, 0, iv, 0, 16);
        aes.IV = iv;

        var encryptedData = new byte[ciphertext.Length - 16];
        Buffer.BlockCopy(ciphertext, 16, encryptedData, 0, encryptedData.Length);

        using var decryptor = aes.CreateDecryptor();
        
        return decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
    }

    /// <summary>
    /// Encrypts data using AES-256-CBC.
    /// </summary>
    public byte[] Encrypt(byte[] plaintext)
    {
        if (_aesKey == null)
            throw new InvalidOperationException("Shared secret not established");

        using var aes = Aes.Create();
        aes.Key = _aesKey;

        // Generate random IV
        var iv = new byte[16];
        RandomNumberGenerator.Fill(iv);
        aes.IV = iv;

        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.None; // CTAP2 doesn't use padding

        using var encryptor = aes.CreateEncryptor();
        // Without padding, plaintext must be a multiple of 16 bytes. A 64-byte block becomes 80
        // bytes including the IV.
        var encrypted = encryptor.TransformFinalBlock(plaintext, 0, plaintext.Length);

        // Prepend IV to ciphertext
        var result = new byte[iv.Length + encrypted.Length];
        iv.AsSpan().CopyTo(result);
        encrypted.AsSpan().CopyTo(result.AsSpan(iv.Length));
        
        return result;
    }

    /// <summary>
    /// Establishes shared secret from authenticator's public key.
    /// </summary>
    public void EstablishSharedSecret(Dictionary<int, object> authenticatorPublicKey)
    {
        // Extract x, y coordinates from authenticator's COSE key
        var x = (byte[])authenticatorPublicKey[-2];
        var y = (byte[])authenticatorPublicKey[-3];

        // Create authenticator's public key point
        var curve = SecNamedCurves.GetByName("secp256r1");
        var domainParams = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);

        // The sign argument 1 reads the coordinate bytes as unsigned big-endian.
        var authPoint = curve.Curve.CreatePoint(new BigInteger(1, x), new BigInteger(1, y));
        var authPublicKey = new ECPublicKeyParameters(authPoint, domainParams);

        // Perform ECDH agreement
        var agreement = new ECDHBasicAgreement();
        agreement.Init(_privateKey);
        // The shared secret is the x coordinate of the agreed point.
        var sharedSecret = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(
            agreement.GetFieldSize(), agreement.CalculateAgreement(authPublicKey));

        // Derive AES key using HKDF
        var hkdf = new HkdfBytesGenerator(new Sha256Digest());
        hkdf.Init(new HkdfParameters(sharedSecret, new byte[32], System.Text.Encoding.ASCII.GetBytes("CTAP2 AES key")));
        // Each call replaces the AES key, so Encrypt and Decrypt always use the latest agreement.
        _aesKey = new byte[32];
        hkdf.GenerateBytes(_aesKey, 0, _aesKey.Length);
    }

    /// <summary>
    /// Gets the platform's public key in COSE format.
    /// </summary>
    public Dictionary<int, object> GetPublicKeyCose()
    {
        // Normalize puts the point in affine form, so XCoord and YCoord are the real coordinates.
        // GetEncoded yields 32 bytes each on P-256.
        var point = _publicKey.Q.Normalize();

        var x = point.XCoord.GetEncoded();
        var y = point.YCoord.GetEncoded();

        // COSE key format for ECDH
        return new Dictionary<int, object>
        {
            { 1, 2 },           // kty: EC2 (Elliptic Curve with x and y coordinates)
            { 3, -25 },         // alg: ECDH-ES + HKDF-256
            { -1, 1 },          // crv: P-256
            { -2, x },          // x coordinate
            { -3, y }           // y coordinate
        };
    }

    /// <summary>
    /// Computes PIN hash: first 16 bytes of SHA-256(PIN).
    /// </summary>
    /// <returns>16-byte PIN hash.</returns>
    public static byte[] HashPin(string pin)
    {
        // UTF-8 bytes are hashed, so any PIN, such as a 4-digit one, becomes a 16-byte value. A
        // null pin throws here.
        var hash = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(pin));
        var pinHash = new byte[16];
        hash.AsSpan(0, 16).CopyTo(pinHash);
        return pinHash;
    }
}
