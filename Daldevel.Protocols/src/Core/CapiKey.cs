/*
 * Wraps an SSH public key whose private half lives in a Windows CNG key storage provider, found by
 * key name and provider name. Public-key properties and blob output pass straight to the wrapped
 * key. SignAsync hashes the data, opens the CNG key silently and signs with PKCS#1 padding through
 * ncrypt.dll, and if that first attempt fails it asks the user for a PIN and retries once. The
 * certificate constructor takes the key name from the certificate's private key and records the
 * certificate's validity state and expiry, which CompareTo uses to rank keys.
 */
using Microsoft.Win32.SafeHandles;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

#pragma warning disable IDE0007, CA1415

namespace Daldevel.Protocols.Core;

[SupportedOSPlatform("windows")]
class CapiKey : PublicKey, IComparable<CapiKey>
{
    /// <summary>
    /// Declaration order matters: CompareTo ranks keys by the numeric value, so ACTIVE sorts first
    /// and RAW last.
    /// </summary>
    public enum State
    {
        ACTIVE,
        INACTIVE,
        EXPIRED,
        RAW,
    }

    readonly PublicKey key;
    readonly string keyName;
    readonly string provider;
    readonly State state;
    readonly DateTime time;

    internal override PublicKey BaseKey => key.BaseKey;
    public override string AlgoName => key.AlgoName;
    public override string AlgoSignatureName => key.AlgoSignatureName;
    public override Certificate? Cert => key.Cert;
    public override string Comment
    {
        get => key.Comment;
        set => key.Comment = value;
    }
    public override bool IsCert => key.IsCert;
    public override bool IsSha1 => key.IsSha1;
    public override bool IsSha256 => key.IsSha256;
    public override bool IsSha512 => key.IsSha512;
    public override string NistName => key.NistName;
    public override Provider ProviderType => Provider.PKCS11;
    public override string SignatureName => key.SignatureName;
    public override SshKeyType Type => key.Type;
    public override string TypeName => key.TypeName;

    /// <summary>
    /// Used when the CNG key name is already known; no validity is tracked, so the key stays RAW
    /// and compares equal to any other RAW key.
    /// </summary>
    public CapiKey(PublicKey key, string keyName, string provider)
    {
        this.key = key;
        this.state = State.RAW;
        this.keyName = keyName;
        this.provider = provider;
    }

    public CapiKey(PublicKey key, X509Certificate2 cert, string provider)
    {
        // The certificate's key algorithm OID picks the RSA or ECDSA branch; a private key that is
        // not CNG-backed is rejected, because only the CNG object exposes the key name used later
        // by CngKey.Open.
        string algo = cert.GetKeyAlgorithm();
        CngKey capiKey;
        AsymmetricAlgorithm privateKey;

        switch (algo)
        {
            case "1.2.840.113549.1.1.1":
                if (cert.GetRSAPrivateKey() is not RSACng rsa)
                    throw new Exception("Unable to get RSA public key from certificate");
                privateKey = rsa;
                capiKey = rsa.Key;
                break;
            case "1.2.840.10045.2.1":
                if (cert.GetECDsaPrivateKey() is not ECDsaCng ecdsa)
                    throw new Exception("Unable to get ECDSA public key from certificate");
                privateKey = ecdsa;
                capiKey = ecdsa.Key;
                break;
            default:
                throw new NotSupportedException("Unsupported algo for CAPI certificate key: " + algo);
        }

        // The name is read before privateKey is disposed, since capiKey was taken from that same
        // object.
        string? capiKeyName = capiKey.KeyName;
        privateKey.Dispose();
        if (capiKeyName == null)
            throw new Exception("Unable to get key name for CAPI certificate key: " + algo);
        keyName = capiKeyName;

        this.key = key;
        this.state = State.RAW;
        this.provider = provider;

        // NotBefore and NotAfter are local times, so they are converted to UTC before comparing
        // with now.
        DateTime now = DateTime.UtcNow;
        // A certificate not yet valid is INACTIVE and one past NotAfter is EXPIRED; a time exactly
        // on either bound counts as ACTIVE.
        if (now < cert.NotBefore.ToUniversalTime())
        {
            state = State.INACTIVE;
        }
        else if (now > cert.NotAfter.ToUniversalTime())
        {
            state = State.EXPIRED;
        }
        else
        {
            state = State.ACTIVE;
        }
        // Kept as the local NotAfter value; CompareTo only compares it with other keys' values
        // stored the same way.
        time = cert.NotAfter;
    }

    public override void AppendPublicBlob(WorkBuffer buffer)
    {
        key.AppendPublicBlob(buffer);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct BCRYPT_PKCS1_PADDING_INFO
    {
        /// <summary>
        /// Marshalled as a pointer to a UTF-16 string naming the hash, which the provider uses to
        /// build the PKCS#1 digest encoding.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)] public string pszAlgId;
    }

    /// <summary>
    /// Ranks by state first; within the same certificate state the key that expires later comes
    /// first, so two ACTIVE keys where this one's time is later return -1. A null other ranks
    /// before this key.
    /// </summary>
    public int CompareTo(CapiKey? other)
    {
        if (other == null)
            return 1;
        if (state < other.state)
            return -1;
        if (state > other.state)
            return 1;
        if (state == State.RAW)
            return 0;
        if (time < other.time)
            return 1;
        if (time > other.time)
            return -1;
        return 0;
    }

    const int ERROR_SUCCESS = 0;
    const int BCRYPT_PAD_PKCS1 = 0x2;
    const int NCRYPT_SILENT_FLAG = 0x40;
    public const string NCRYPT_PIN_PROPERTY = "SmartCardPin";

    /// <summary>
    /// pbInput is marshalled as a UTF-16 string, so cbInput must be a byte count, twice the
    /// character count.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern int NCryptSetProperty(SafeNCryptHandle hKey, string pszProperty, string pbInput,
        int cbInput, int dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern int NCryptSignHash(SafeNCryptHandle hKey, ref BCRYPT_PKCS1_PADDING_INFO pPaddingInfo,
        byte[] pbHashValue, int cbHashValue, byte[] pbSignature, int cbSignature, ref int pcbResult, int dwFlags);

    public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        key.GetAlgo(out algo, out bitcount, out type);
    }

    protected override bool IsEqualTo(PublicKey other)
    {
        throw new NotImplementedException("can only be called on main key types");
    }

    public override void MakeSha1()
    {
        key.MakeSha1();
    }

    public override void MakeSha256()
    {
        key.MakeSha256();
    }

    public override void MakeSha512()
    {
        key.MakeSha512();
    }

    public override async Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper)
    {
        BCRYPT_PKCS1_PADDING_INFO padding;
        byte[] hash;
        // The hash follows the wrapped key's mode: SHA-1, then SHA-256, and SHA-512 when neither
        // of the first two is set.
        if (key.Type == SshKeyType.RSA)
        {
            if (key.IsSha1)
            {
                hash = SHA1.HashData(data.Span);
                padding.pszAlgId = "SHA1";
            }
            else if (key.IsSha256)
            {
                hash = SHA256.HashData(data.Span);
                padding.pszAlgId = "SHA256";
            }
            else
            {
                hash = SHA512.HashData(data.Span);
                padding.pszAlgId = "SHA512";
            }
        }
        else if (key.Type == SshKeyType.ECDSA)
        {
            throw new NotImplementedException("ECDSA not supported with CAPI");
        }
        else
        {
            throw new Exception();
        }

        using CngKey? capiKey = CngKey.Open(keyName, new CngProvider(provider), CngKeyOpenOptions.Silent);
        using SafeNCryptKeyHandle keyHandle = capiKey.Handle;

        // 512 bytes holds an RSA signature of up to 4096 bits; signatureSize receives the length
        // actually written.
        byte[] signature = new byte[512];
        int signatureSize = 0;

        // NCRYPT_SILENT_FLAG keeps the provider from showing its own UI, so a key that needs a PIN
        // fails here instead of prompting.
        int ret = NCryptSignHash(keyHandle, ref padding, hash, hash.Length, signature,
            signature.Length, ref signatureSize, BCRYPT_PAD_PKCS1 | NCRYPT_SILENT_FLAG);

        // Any failure code, not only a missing PIN, leads to the prompt; the PIN is set on the
        // same handle and the signature is tried once more.
        if (ret != ERROR_SUCCESS)
        {
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("PIN required for smartcard signature");
            string? pin = await upper.InteractiveStringAsync(55, "PIN:", Interactive.Type.ECHO_OFF, "Smartcard");
            // A null or empty answer is treated as the user cancelling.
            if (string.IsNullOrEmpty(pin))
                throw new OperationCanceledException();
            // For example, a four-digit PIN is passed as 8 bytes.
            ret = NCryptSetProperty(keyHandle, NCRYPT_PIN_PROPERTY, pin, pin.Length * 2, 0);
            if (ret != 0)
                throw new AuthenticationException("Unable to set PIN for CAPI key object " + Win32.GetError(ret));
            ret = NCryptSignHash(keyHandle, ref padding, hash, hash.Length, signature,
                signature.Length, ref signatureSize, BCRYPT_PAD_PKCS1 | NCRYPT_SILENT_FLAG);
            if (ret != 0)
                throw new Exception("Unable to sign using CAPI key object " + Win32.GetError(ret));
        }

        // The algorithm name and the raw signature are nested in one outer SSH string, using the
        // length returned by the call rather than the buffer size.
        int strLoc = output.StartString();
        output.WriteSshString(key.SignatureName);
        output.WriteSshString(signature.AsSpan(0, signatureSize));
        output.CompleteString(strLoc);
    }

    public override bool Verify(Span<byte> signature, Span<byte> data)
    {
        return key.Verify(signature, data);
    }
}
