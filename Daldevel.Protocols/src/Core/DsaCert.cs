/*
 * A DSA key that carries an OpenSSH certificate, reporting the certificate key name and writing
 * the certificate key blob. AppendPublicBlob wraps the name, the nonce, the P, Q, G and Y
 * parameters and the certificate fields in one SSH string, and AppendIdentityBlob follows that
 * with the private X. FromBlob reads the same layout and validates the certificate signature
 * before building the key.
 */
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.IO;

namespace Daldevel.Protocols.Core;

class DsaCert : DsaKey
{
    public override string AlgoName => "ssh-dss-cert-v01@openssh.com";
    public override string AlgoSignatureName => "ssh-dss-cert-v01@openssh.com";
    public override Certificate? Cert => certificate;
    public override bool IsCert => true;

    readonly Certificate certificate;

    public DsaCert(DsaKey key, Certificate cert) : base(key)
    {
        certificate = cert;
    }

    public override void AppendIdentityBlob(WorkBuffer buffer)
    {
        if (pub is not DsaPublicKeyParameters || pri is not DsaPrivateKeyParameters)
            // Should never happen.
            throw new Exception();
        buffer.WriteSshString("ssh-dss-cert-v01@openssh.com");
        AppendPublicBlob(buffer);
        buffer.WriteSshMpint(pri.X);
    }

    public override void AppendPublicBlob(WorkBuffer buffer)
    {
        if (pub is not DsaPublicKeyParameters dsaParams)
            // Should never happen.
            throw new Exception();

        int s = buffer.StartString();
        buffer.WriteSshString(AlgoName);
        buffer.WriteSshString(certificate.nonce);
        buffer.WriteSshMpint(dsaParams.Parameters.P);
        buffer.WriteSshMpint(dsaParams.Parameters.Q);
        buffer.WriteSshMpint(dsaParams.Parameters.G);
        buffer.WriteSshMpint(pub.Y);
        certificate.AppendPublicBlob(buffer);
        buffer.CompleteString(s);
    }

    public new static DsaCert FromBlob(Span<byte> data, ref int i, Upper upper)
    {
        // The first string is the nonce, which is handed to Certificate as its nonce.
        Span<byte> blob = SpanExtension.ReadSshString(data, ref i);
        DsaKey key = FromBlob(data, ref i);

        // Parse the certificate (should/will be last in the data)
        Certificate cert = new Certificate(blob, data, ref i, upper);
        // i ends after the signature string, so stepping back over its bytes and its 4-byte length
        // prefix leaves everything before it; for example, a 40-byte signature ending at 300 gives
        // data[..256].
        Span<byte> dataToCheck = data[..(i - 4 - cert.signatureBlob.Length)];
        if (!cert.IsValid(dataToCheck, upper))
            throw new InvalidDataException("SSH certificate validation failed");

        return new DsaCert(key, cert);
    }

    public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        // The bit count and type come from the DSA key; only the label changes.
        base.GetAlgo(out _, out bitcount, out type);
        algo = "DSA-CERT";
    }
}
