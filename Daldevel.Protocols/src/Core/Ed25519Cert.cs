/*
 * Pairs an Ed25519 key with an OpenSSH certificate: the algorithm name and public blob take the
 * certificate form, while the key material comes from the base key. FromBlob parses the key and
 * then the certificate, and rejects the blob unless the certificate validates.
 */
namespace Daldevel.Protocols.Core;

internal class Ed25519Cert : Ed25519Key
{
    private readonly Certificate certificate;

    public override string AlgoName => "ssh-ed25519-cert-v01@openssh.com";
    public override string AlgoSignatureName => "ssh-ed25519-cert-v01@openssh.com";
    public override Certificate Cert => certificate;
    public override bool IsCert => true;

    public Ed25519Cert(Ed25519Key key, Certificate cert) : base(key)
    {
        certificate = cert;
    }

    public override void AppendIdentityBlob(WorkBuffer buffer)
    {
        if (pub is null || pri is null)
            throw new Exception();

        buffer.WriteSshString("ssh-ed25519-cert-v01@openssh.com");
        AppendPublicBlob(buffer);
        buffer.WriteSshString(pub.GetEncoded());
        var pos = buffer.StartString();
        buffer.Append(pri.GetEncoded());
        buffer.Append(pub.GetEncoded());
        buffer.CompleteString(pos);
    }

    public override void AppendPublicBlob(WorkBuffer buffer)
    {
        if (pub is null)
            throw new Exception();

        var position = buffer.StartString();
        buffer.WriteSshString(AlgoName);
        buffer.WriteSshString(certificate.nonce);
        buffer.WriteSshString(pub.GetEncoded());
        certificate.AppendPublicBlob(buffer);
        buffer.CompleteString(position);
    }

    public static Ed25519Cert FromBlob(Span<byte> data, ref int i, Upper upper)
    {
        var certTypeName = data.ReadSshString(ref i);
        var key = Ed25519Key.FromBlob(data, ref i);
        var cert = new Certificate(certTypeName, data, ref i, upper);

        // Covers the blob up to the signature: i is already past the signature, so subtracting its
        // length and its 4-byte length prefix leaves exactly the signed bytes.
        var dataWithoutSignature = data.Slice(0, i - 4 - cert.signatureBlob.Length);
        if (cert.IsValid(dataWithoutSignature, upper) == false)
            throw new InvalidDataException("SSH certificate validation failed");

        return new Ed25519Cert(key, cert);
    }

    public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        // Keeps the base key's bit count and type and replaces only the display name.
        base.GetAlgo(out _, out bitcount, out type);
        algo = "ED25519-CERT";
    }
}
