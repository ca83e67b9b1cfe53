/*
 * Pairs an RSA key with an OpenSSH certificate, so the key is advertised under the certificate
 * algorithm names and serialized with the certificate fields. FromBlob reads the nonce, then the
 * RSA public values through RsaKey.FromBlob, then the rest of the certificate, and checks the
 * certificate signature before building the object. Signing, verifying and hash selection are
 * inherited from RsaKey. Only the names, the public blob and the identity blob differ.
 */
using System;
using System.IO;

namespace Daldevel.Protocols.Core;

class RsaCert : RsaKey
{

    /// <summary>
    /// Supplies the nonce written right after the algorithm name and the trailing certificate
    /// fields appended by its own AppendPublicBlob.
    /// </summary>
    readonly Certificate certificate;


    override public string AlgoName {
        get { return "ssh-rsa-cert-v01@openssh.com"; }
    }
    override public string AlgoSignatureName {
        get {
            // Maps the digest chosen through MakeSha1, MakeSha256 or MakeSha512 to the matching
            // certificate signature name; any other digest type throws.
            switch (hash) {
                case Org.BouncyCastle.Crypto.Digests.Sha1Digest: return "ssh-rsa-cert-v01@openssh.com";
                case Org.BouncyCastle.Crypto.Digests.Sha256Digest: return "rsa-sha2-256-cert-v01@openssh.com";
                case Org.BouncyCastle.Crypto.Digests.Sha512Digest: return "rsa-sha2-512-cert-v01@openssh.com";
                default: throw new Exception();
            }
        }
    }
    override public Certificate Cert {
        get { return certificate; }
    }
    override public bool IsCert {
        get { return true; }
    }


    /// <summary>
    /// The base constructor copies the digest, public and private parameter references from key, so
    /// both objects use the same key material.
    /// </summary>
    public RsaCert(RsaKey key, Certificate cert) : base(key)
    {
        this.certificate = cert;
    }


    override public void AppendIdentityBlob(WorkBuffer buffer)
    {
        if (pub is null || pri is null) {
            throw new Exception();
        }

        // The modulus and public exponent are not written separately here, because
        // AppendPublicBlob already embeds them inside the certificate; only d, iqmp, p and q
        // follow it.
        buffer.WriteSshString(AlgoName);
        AppendPublicBlob(buffer);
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
        // Field order is nonce, e, n and then the certificate's own fields, which is the order
        // FromBlob reads back.
        int pos = buffer.StartString();
        buffer.WriteSshString(AlgoName);
        buffer.WriteSshString(certificate.nonce);
        buffer.WriteSshMpint(pub.Exponent);
        buffer.WriteSshMpint(pub.Modulus);
        certificate.AppendPublicBlob(buffer);
        buffer.CompleteString(pos);
    }

    public static new RsaCert FromBlob(Span<byte> data, ref int i, Upper upper)
    {
        Span<byte> nonce = data.ReadSshString(ref i);
        RsaKey key = RsaKey.FromBlob(data, ref i);
        Certificate certificate = new Certificate(nonce, data, ref i, upper);
        // The signed range always starts at offset 0, so data must begin at the start of the
        // certificate blob. It stops before the last length-prefixed field read, the signature.
        // With i = 500 and a 83-byte signature, bytes 0 to 412 are checked.
        Span<byte> dataToCheck = data.Slice(0, i - 4 - certificate.signatureBlob.Length);
        if (!certificate.IsValid(dataToCheck, upper)) {
            throw new InvalidDataException("SSH certificate validation failed");
        }
        return new RsaCert(key, certificate);
    }

    override public void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        // Bit count and key type come from the RSA modulus; only the algorithm label is replaced.
        base.GetAlgo(out _, out bitcount, out type);
        algo = "RSA-CERT";
    }
}
