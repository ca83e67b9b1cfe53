/*
 * Pairs a security-key ECDSA key with an OpenSSH certificate, so it is advertised and serialized
 * under the certificate algorithm name. FromBlob reads the nonce, then the key fields through
 * SkEcdsaKey.FromBlob, then the rest of the certificate, and checks the certificate signature
 * before building the object. Only the P-256 curve has a name here, so other curves throw as soon
 * as AlgoName is read. The remaining behaviour, including the key handle and flags, comes from
 * SkEcdsaKey.
 */
using System;
using System.IO;
using System.Runtime.Versioning;

namespace Daldevel.Protocols.Core;

[SupportedOSPlatform("windows")]
[SupportedOSPlatform("macos")]
[SupportedOSPlatform("linux")]
class SkEcdsaCert : SkEcdsaKey
{

    /// <summary>
    /// Supplies the nonce written after the algorithm name and the trailing certificate fields.
    /// </summary>
    readonly Certificate certificate;


    override public string AlgoName {
        get {
            if (curveType == EcdsaKey.Curve.P256) {
                return "sk-ecdsa-sha2-nistp256-cert-v01@openssh.com";
            } else {
                throw new Exception();
            }
        }
    }

    override public string AlgoSignatureName {
        // The signature name is the same as the algorithm name, so it also throws for curves other
        // than P256.
        get { return AlgoName; }
    }

    override public Certificate Cert {
        get { return certificate; }
    }

    override public bool IsCert {
        get { return true; }
    }


    public SkEcdsaCert(SkEcdsaKey key, Certificate cert) : base(key)
    {
        this.certificate = cert;
    }


    override public void AppendIdentityBlob(WorkBuffer buffer)
    {
        if (pub is null || application is null) {
            throw new Exception();
        }

        // Layout is the name, the full certificate public blob, then application, the flags byte,
        // the key handle and a final empty string.
        buffer.WriteSshString(AlgoName);
        AppendPublicBlob(buffer);
        buffer.WriteSshString(application);
        buffer.WriteSshInt8(flags);
        buffer.WriteSshString(keyHandle);
        buffer.WriteSshString();
    }

    override public void AppendPublicBlob(WorkBuffer buffer)
    {
        if (pub is null || application is null) {
            throw new Exception();
        }

        // Field order is nonce, curve name, public point, application and then the certificate
        // fields, the order FromBlob reads.
        int pos = buffer.StartString();
        buffer.WriteSshString(AlgoName);
        buffer.WriteSshString(certificate.nonce);
        buffer.WriteSshString(NistName);
        buffer.WriteSshEcpoint(pub.Q);
        buffer.WriteSshString(application);
        certificate.AppendPublicBlob(buffer);

        buffer.CompleteString(pos);
    }

    public static new SkEcdsaCert FromBlob(Span<byte> data, ref int i, Upper upper)
    {
        Span<byte> nonce = data.ReadSshString(ref i);
        SkEcdsaKey key = SkEcdsaKey.FromBlob(data, ref i);
        Certificate certificate = new Certificate(nonce, data, ref i, upper);
        // The signed range starts at offset 0 of data and stops before the last length-prefixed
        // field read, the signature. With i = 300 and a 70-byte signature, bytes 0 to 225 are
        // checked.
        Span<byte> dataToCheck = data.Slice(0, i - 4 - certificate.signatureBlob.Length);
        if (!certificate.IsValid(dataToCheck, upper)) {
            throw new InvalidDataException("SSH certificate validation failed");
        }
        return new SkEcdsaCert(key, certificate);
    }

    override public void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        // Bit count and key type come from the base key; only the algorithm label changes.
        base.GetAlgo(out _, out bitcount, out type);
        algo = "ECDSA-SK-CERT";
    }
}
