/*
 * Holds an RSA key pair, or only its public half, and converts it between SSH wire blobs, OpenSSH
 * and PuTTY private key layouts, PKCS#1 and PKCS#8 DER, and PEM text. It also signs and verifies
 * with BouncyCastle. Each parser fills the public parameters and, where private data is present,
 * the CRT private parameters. Methods that need a missing half throw. The digest field, SHA-1 by
 * default and changed through the MakeSha methods, decides both the signature algorithm name and
 * the hash used by SignAsync and Verify.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

class RsaKey : PublicKey
{

    /// <summary>
    /// Selects the signature hash and, through SignatureName, the advertised algorithm name; the
    /// constructors always set it.
    /// </summary>
    protected IDigest hash = null!;
    /// <summary>
    /// Null for keys loaded from public-only sources, in which case every export or signing path
    /// that needs it throws.
    /// </summary>
    protected RsaPrivateCrtKeyParameters? pri;
    protected RsaKeyParameters? pub;


    override public string AlgoName {
        get { return "ssh-rsa"; }
    }

    override public string AlgoSignatureName {
        get { return SignatureName; }
    }

    internal override PublicKey BaseKey {
        get { return this; }
    }

    override public Certificate Cert {
        get { return Certificate.Empty; }
    }

    override public bool IsCert {
        get { return false; }
    }

    override public bool IsSha1 {
        get { return hash is Sha1Digest; }
    }

    override public bool IsSha256 {
        get { return hash is Sha256Digest; }
    }

    override public bool IsSha512 {
        get { return hash is Sha512Digest; }
    }

    override public string NistName {
        get { return "none"; }
    }

    override public Provider ProviderType {
        get { return Provider.LOCAL; }
    }

    override public string SignatureName {
        get {
            switch (hash) {
                // SHA-1 keeps the legacy ssh-rsa name; any other digest type throws.
                case Sha1Digest: return "ssh-rsa";
                case Sha256Digest: return "rsa-sha2-256";
                case Sha512Digest: return "rsa-sha2-512";
                default: throw new Exception();
            }
        }
    }

    override public SshKeyType Type {
        get { return SshKeyType.RSA; }
    }

    override public string TypeName {
        get { return "ssh-rsa"; }
    }


    public RsaKey()
    {
        hash = new Sha1Digest();
    }

    /// <summary>
    /// Copies references, not values, so the new key shares the digest object and parameters with
    /// other.
    /// </summary>
    public RsaKey(RsaKey other)
    {
        hash = other.hash;
        this.pri = other.pri;
        this.pub = other.pub;
    }


    override public void AppendIdentityBlob(WorkBuffer buffer)
    {
        if (pub is null || pri is null) {
            throw new Exception();
        }

        // Agent identity order is n, e, d, iqmp, p, q, the same as SaveOpenSsh; note that n comes
        // before e here, unlike the public blob.
        buffer.WriteSshString("ssh-rsa");
        buffer.WriteSshMpint(pub.Modulus);
        buffer.WriteSshMpint(pub.Exponent);
        buffer.WriteSshMpint(pri.Exponent);
        buffer.WriteSshMpint(pri.QInv);
        buffer.WriteSshMpint(pri.P);
        buffer.WriteSshMpint(pri.Q);
    }

    override public void AppendPublicBlob(WorkBuffer buffer)
    {
        if (pub is null) {
            throw new Exception();
        }

        // The fields written between StartString and CompleteString(pos) form one length-prefixed
        // SSH string: name, e, then n.
        int pos = buffer.StartString();
        buffer.WriteSshString("ssh-rsa");
        buffer.WriteSshMpint(pub.Exponent);
        buffer.WriteSshMpint(pub.Modulus);
        buffer.CompleteString(pos);
    }

    /// <summary>
    /// Drops the certificate but keeps its digest choice and shares its key parameters.
    /// </summary>
    public static RsaKey From(RsaCert cert)
    {
        RsaKey key = new RsaKey();
        key.hash = cert.hash;
        key.pub = cert.pub;
        key.pri = cert.pri;
        return key;
    }

    public static RsaKey From(RsaKeyParameters publicKeyParameters)
    {
        RsaKey key = new RsaKey();
        key.pub = publicKeyParameters;
        return key;
    }

    public static RsaKey From(Span<byte> modulus, Span<byte> exponent)
    {
        // Sign 1 makes BouncyCastle read the bytes as an unsigned big-endian magnitude, so a
        // leading 0x80 byte does not yield a negative value.
        BigInteger modulusBig = new BigInteger(1, modulus);
        BigInteger exponentBig = new BigInteger(1, exponent);
        RsaKey key = new RsaKey();
        key.pub = new RsaKeyParameters(false, modulusBig, exponentBig);
        return key;
    }

    public static RsaKey FromBlob(Span<byte> data, ref int i)
    {
        RsaKey key = new RsaKey();
        // Reads e before n starting at i, which must already be past the algorithm name; the
        // result has no private part.
        BigInteger e = data.ReadSshMpint(ref i);
        BigInteger m = data.ReadSshMpint(ref i);
        key.pub = new RsaKeyParameters(false, m, e);
        return key;
    }

    public static RsaKey FromOpenSshFile(Span<byte> blob, ref int index)
    {
        // Field order n, e, d, iqmp, p, q, matching SaveOpenSsh and AppendIdentityBlob.
        BigInteger modulus = blob.ReadSshMpint(ref index);
        BigInteger publicExponent = blob.ReadSshMpint(ref index);
        BigInteger privateExponent = blob.ReadSshMpint(ref index);
        BigInteger u = blob.ReadSshMpint(ref index);
        BigInteger p = blob.ReadSshMpint(ref index);
        BigInteger q = blob.ReadSshMpint(ref index);
        // The CRT exponents are not stored in this layout, so they are derived as d mod (p-1) and
        // d mod (q-1). With p = 11, q = 13, e = 7 and d = 103 this gives 103 mod 10 = 3 and 103
        // mod 12 = 7.
        BigInteger d1 = p.Subtract(BigInteger.One);
        BigInteger exp1 = privateExponent.Mod(d1);
        BigInteger d2 = q.Subtract(BigInteger.One);
        BigInteger exp2 = privateExponent.Mod(d2);

        RsaKey ret = new RsaKey();
        ret.pri = new RsaPrivateCrtKeyParameters(modulus, publicExponent, privateExponent, p, q, exp1, exp2, u);
        ret.pub = new RsaKeyParameters(false, modulus, publicExponent);

        return ret;
    }

    public static RsaKey FromPrivateAsn1(Span<byte> keyBlob)
    {
        RsaKey key = new RsaKey();
        int index = 0;
        // The sequence contents are returned as a new span, so the index is reset to read them
        // from their own start.
        var blob = keyBlob.ReadAsnSequence(ref index);
        index = 0;
        // PKCS#1 RSAPrivateKey order; the version value is read only to advance past it.
        var version = blob.ReadAsnMpint(ref index);
        var modulus = blob.ReadAsnMpint(ref index);
        var publicExp = blob.ReadAsnMpint(ref index);
        var privateExp = blob.ReadAsnMpint(ref index);
        var p = blob.ReadAsnMpint(ref index);
        var q = blob.ReadAsnMpint(ref index);
        var reducedP = blob.ReadAsnMpint(ref index);
        var reducedQ = blob.ReadAsnMpint(ref index);
        var qinv = blob.ReadAsnMpint(ref index);
        key.pri = new RsaPrivateCrtKeyParameters(modulus, publicExp, privateExp, p, q, reducedP, reducedQ, qinv);
        key.pub = new RsaKeyParameters(false, modulus, publicExp);
        return key;
    }

    public static RsaKey FromPublicAsn1(Span<byte> keyBlob)
    {
        RsaKey key = new RsaKey();
        int i = 0;
        var blob = keyBlob.ReadAsnSequence(ref i);
        i = 0;
        // PKCS#1 RSAPublicKey order puts the modulus first, unlike the SSH blob which puts the
        // exponent first.
        var modulus = blob.ReadAsnMpint(ref i);
        var exponent = blob.ReadAsnMpint(ref i);
        key.pub = new RsaKeyParameters(false, modulus, exponent);
        return key;
    }

    public static RsaKey FromPuttyFile(Span<byte> publicBlob, Span<byte> privateBlob, bool isPublicOnly)
    {
        int pubIndex = 0;
        // The algorithm name is skipped without being checked.
        publicBlob.ReadSshString(ref pubIndex); // name string
        BigInteger exponent = publicBlob.ReadSshMpint(ref pubIndex); // public exponent
        BigInteger modulus = publicBlob.ReadSshMpint(ref pubIndex); // public modulus
        RsaKey key = new RsaKey();
        key.pub = new RsaKeyParameters(false, modulus, exponent);

        // When isPublicOnly is set, privateBlob is never read and pri stays null.
        if (!isPublicOnly) {
            int priIndex = 0;
            BigInteger d = privateBlob.ReadSshMpint(ref priIndex); // private exponent
            BigInteger p = privateBlob.ReadSshMpint(ref priIndex); // private prime 1
            BigInteger q = privateBlob.ReadSshMpint(ref priIndex); // private prime 2
            BigInteger u = privateBlob.ReadSshMpint(ref priIndex); // private coefficient
            // PuTTY stores no CRT exponents, so they are derived exactly as in FromOpenSshFile.
            BigInteger d1 = p.Subtract(BigInteger.One);
            BigInteger exp1 = d.Mod(d1);
            BigInteger d2 = q.Subtract(BigInteger.One);
            BigInteger exp2 = d.Mod(d2);
            // Note: Class constructor expects data in different order than SSH format, be careful
            key.pri = new RsaPrivateCrtKeyParameters(modulus, exponent, d, p, q, exp1, exp2, u);
        }

        return key;
    }

    public static RsaKey Generate(int bitCount)
    {
        RsaKeyPairGenerator keyPairGenerator = new RsaKeyPairGenerator();
        // The modulus size is bitCount, and the randomness comes from a fresh SecureRandom.
        keyPairGenerator.Init(new KeyGenerationParameters(new SecureRandom(), bitCount));
        AsymmetricCipherKeyPair keys = keyPairGenerator.GenerateKeyPair();

        RsaKey key = new RsaKey();
        // The casts rely on the RSA generator producing CRT private parameters and plain public
        // parameters.
        key.pri = (RsaPrivateCrtKeyParameters)keys.Private;
        key.pub = (RsaKeyParameters)keys.Public;
        return key;
    }

    override public void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        algo = "RSA";
        // Reports the modulus bit length, for example 2048 for a 2048-bit key, or 0 when no public
        // part is loaded.
        bitcount = pub?.Modulus.BitLength ?? 0;
        type = SshKeyType.RSA;
    }

    override protected bool IsEqualTo(PublicKey other)
    {
        // Only n and e are compared, so digest choice and private data are ignored. Because
        // RsaCert derives from RsaKey, a certificate and a plain key with the same public values
        // compare equal.
        if (this == other) {
            return true;
        }
        if (other is not RsaKey otherRsaKey) {
            return false;
        }
        // Two distinct keys without public parameters are unequal even if both are empty.
        if (pub is null || otherRsaKey.pub is null) {
            return false;
        }
        if (!pub.Modulus.Equals(otherRsaKey.pub.Modulus) || !pub.Exponent.Equals(otherRsaKey.pub.Exponent)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Replacing the digest changes SignatureName and the hash used by later SignAsync and Verify
    /// calls.
    /// </summary>
    override public void MakeSha1()
    {
        hash = new Sha1Digest();
    }

    override public void MakeSha256()
    {
        hash = new Sha256Digest();
    }

    override public void MakeSha512()
    {
        hash = new Sha512Digest();
    }

    override public void SaveOpenSsh(WorkBuffer privateBlob)
    {
        if (pub is null || pri is null) {
            throw new Exception();
        }
        // Mirrors the read order of FromOpenSshFile so the output can be loaded back by it.
        privateBlob.WriteSshMpint(pub.Modulus);
        privateBlob.WriteSshMpint(pub.Exponent);
        privateBlob.WriteSshMpint(pri.Exponent);
        privateBlob.WriteSshMpint(pri.QInv);
        privateBlob.WriteSshMpint(pri.P);
        privateBlob.WriteSshMpint(pri.Q);
    }

    override public string SavePkcs1(string password, SshPkcs1Encryption encryptionType, Upper upper)
    {
        if (pub is null || pri is null) {
            throw new Exception();
        }
        Asn1EncodableVector vector = new Asn1EncodableVector();
        // Builds a PKCS#1 RSAPrivateKey: version 0, then n, e, d, p, q, dP, dQ, qInv.
        vector.Add(new DerInteger(0));
        vector.Add(new DerInteger(pub.Modulus));
        vector.Add(new DerInteger(pub.Exponent));
        vector.Add(new DerInteger(pri.Exponent));
        vector.Add(new DerInteger(pri.P));
        vector.Add(new DerInteger(pri.Q));
        vector.Add(new DerInteger(pri.DP));
        vector.Add(new DerInteger(pri.DQ));
        vector.Add(new DerInteger(pri.QInv));
        DerSequence derSequence = new DerSequence(vector);
        return SavePkcs1Common(derSequence.GetEncoded(), "RSA", password, encryptionType, upper);
    }

    override public string SavePkcs8(string password, SshPkcs8Encryption encryptionType, int rounds, Upper upper)
    {
        if (pub is null || pri is null) {
            throw new Exception();
        }
        Asn1EncodableVector vector = new Asn1EncodableVector();
        vector.Add(new DerInteger(0));

        // rootVector and vector are the same object, as are idAlgVector and
        // securityPrivateAttributes, so the Add order alone fixes the field order. The result is
        // version 0, the rsaEncryption identifier with a NULL parameter, then an OCTET STRING
        // holding the same RSAPrivateKey that SavePkcs1 encodes.
        Asn1EncodableVector rootVector = vector;
        Asn1EncodableVector idAlgVector = new Asn1EncodableVector();
        idAlgVector.Add(new DerObjectIdentifier("1.2.840.113549.1.1.1"));
        Asn1EncodableVector securityPrivateAttributes = idAlgVector;
        securityPrivateAttributes.Add(DerNull.Instance);
        rootVector.Add(new DerSequence(idAlgVector));

        Asn1EncodableVector pubevctr = new Asn1EncodableVector();
        pubevctr.Add(new DerInteger(0));
        pubevctr.Add(new DerInteger(pub.Modulus));
        pubevctr.Add(new DerInteger(pub.Exponent));
        pubevctr.Add(new DerInteger(pri.Exponent));
        pubevctr.Add(new DerInteger(pri.P));
        pubevctr.Add(new DerInteger(pri.Q));
        pubevctr.Add(new DerInteger(pri.DP));
        pubevctr.Add(new DerInteger(pri.DQ));
        pubevctr.Add(new DerInteger(pri.QInv));
        vector.Add(new DerOctetString(new DerSequence(pubevctr)));

        DerSequence derSeq = new DerSequence(rootVector);
        byte[] ret = derSeq.GetEncoded();
        return SavePkcs8Common(ret, password, encryptionType, rounds, upper);
    }

    public string SavePublicPkcs1()
    {
        if (pub is null) {
            throw new Exception();
        }
        // The body is the DER RSAPublicKey (n, e) placed between the RSA PUBLIC KEY armour lines.
        Asn1EncodableVector vector = new Asn1EncodableVector();
        vector.Add(new DerInteger(pub.Modulus));
        vector.Add(new DerInteger(pub.Exponent));
        DerSequence derSequence = new DerSequence(vector);
        byte[] bytes = derSequence.GetEncoded();
        StringBuilder sb = new StringBuilder();
        sb.Append("-----BEGIN RSA PUBLIC KEY-----\n");
        SaveBase64(sb, bytes, 64);
        sb.Append("-----END RSA PUBLIC KEY-----\n");
        return sb.ToString();
    }

    override public string SavePublicPkcs8(Upper upper)
    {
        if (pub is null) {
            throw new Exception();
        }
        // Builds a SubjectPublicKeyInfo: the algorithm identifier sequence followed by a BIT
        // STRING wrapping the DER RSAPublicKey.
        Asn1EncodableVector algVector = new Asn1EncodableVector();
        Asn1EncodableVector idAlgVector = new Asn1EncodableVector();
        idAlgVector.Add(new DerObjectIdentifier("1.2.840.113549.1.1.1"));
        idAlgVector.Add(DerNull.Instance);
        algVector.Add(new DerSequence(idAlgVector));

        Asn1EncodableVector publstVector = new Asn1EncodableVector();
        publstVector.Add(new DerInteger(pub.Modulus));
        publstVector.Add(new DerInteger(pub.Exponent));
        algVector.Add(new DerBitString(new DerSequence(publstVector).GetEncoded()));

        DerSequence derSeq = new DerSequence(algVector);
        byte[] ret = derSeq.GetEncoded();
        return SavePublicPkcs8Common(ret, upper);
    }

    override public void SavePutty(WorkBuffer privateBlob, WorkBuffer publicBlob)
    {
        if (pub is null || pri is null) {
            throw new Exception();
        }

        // Public blob is name, e, n and private blob is d, p, q, iqmp, matching the read order of
        // FromPuttyFile.
        publicBlob.WriteSshString("ssh-rsa");
        publicBlob.WriteSshMpint(pub.Exponent);
        publicBlob.WriteSshMpint(pub.Modulus);
        privateBlob.WriteSshMpint(pri.Exponent);
        privateBlob.WriteSshMpint(pri.P);
        privateBlob.WriteSshMpint(pri.Q);
        privateBlob.WriteSshMpint(pri.QInv);
    }

    override public Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper)
    {
        if (pri is null) {
            throw new Exception();
        }

        // A new signer is built for each call around the shared digest, hashing the data and
        // producing a PKCS#1 v1.5 signature. The work is synchronous, and an already completed
        // task is returned.
        RsaDigestSigner signer = new RsaDigestSigner(hash);
        signer.Init(true, pri);
        signer.BlockUpdate(data.Span);
        byte[] signature = signer.GenerateSignature();

        // Output is one length-prefixed string holding the signature name and the raw signature
        // bytes.
        int pos = output.StartString();
        output.WriteSshString(SignatureName);
        output.WriteSshString(signature);
        output.CompleteString(pos);

        return Task.CompletedTask;
    }

    override public bool Verify(Span<byte> signature, Span<byte> data)
    {
        if (pub is null) {
            throw new Exception();
        }

        // signature must be the raw RSA signature bytes, not the wrapped name-and-signature blob;
        // a mismatch returns false rather than throwing.
        RsaDigestSigner signer = new RsaDigestSigner(hash);
        signer.Init(false, pub);
        signer.BlockUpdate(data);
        return signer.VerifySignature(signature.ToArray());
    }

}
