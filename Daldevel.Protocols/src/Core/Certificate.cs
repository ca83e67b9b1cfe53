/*
 * Holds the fields of an OpenSSH certificate that follow its public key, parses them from a
 * certificate text line or a blob, writes them back and checks the CA signature. FromCertText
 * checks the text's type against the associated key, decodes the base64 blob and reads the
 * embedded key. It requires that key to equal the associated key before the constructor reads the
 * remaining fields at the same offset. AppendPublicBlob writes the fields in the order the
 * constructor reads them, and IsValid verifies signatureBlob with the key in signatureKeyBlob.
 */
using System;
using System.IO;
using System.Security.Cryptography;

#pragma warning disable CA1815

namespace Daldevel.Protocols.Core;

class Certificate
{
    /// <summary>
    /// Shared instance whose byte fields are all the same empty array and whose numeric fields are
    /// zero.
    /// </summary>
    public static Certificate Empty = new();

    ulong serial;
    uint type;
    public byte[] nonce;
    public byte[] idString;
    public byte[] principalsString;
    ulong validAfter;
    ulong validBefore;
    public byte[] criticalOptionsString;
    public byte[] extensionsString;
    public byte[] signatureKeyBlob;
    public byte[] signatureBlob;

    private Certificate()
    {
        nonce = Array.Empty<byte>();
        idString = nonce;
        principalsString = nonce;
        criticalOptionsString = nonce;
        extensionsString = nonce;
        signatureKeyBlob = nonce;
        signatureBlob = nonce;
    }

    /// <summary>
    /// Reads the fields in blob order starting at i and leaves i just past the signature; the nonce
    /// comes in separately because it sits before the key fields in the blob.
    /// </summary>
    public Certificate(Span<byte> nonce, Span<byte> blob, ref int i, Upper upper)
    {
        this.nonce = nonce.ToArray();
        serial = (ulong)SpanExtension.ReadSshInt64(blob, ref i);
        type = (uint)SpanExtension.ReadSshInt32(blob, ref i);
        idString = SpanExtension.ReadSshString(blob, ref i).ToArray();
        principalsString = SpanExtension.ReadSshString(blob, ref i).ToArray();
        validAfter = (ulong)SpanExtension.ReadSshInt64(blob, ref i);
        validBefore = (ulong)SpanExtension.ReadSshInt64(blob, ref i);
        criticalOptionsString = SpanExtension.ReadSshString(blob, ref i).ToArray();
        extensionsString = SpanExtension.ReadSshString(blob, ref i).ToArray();
        // The reserved field is read and dropped; AppendPublicBlob writes an empty string in its
        // place.
        SpanExtension.ReadSshString(blob, ref i);
        signatureKeyBlob = SpanExtension.ReadSshString(blob, ref i).ToArray();
        signatureBlob = SpanExtension.ReadSshString(blob, ref i).ToArray();
    }

    public void AppendPublicBlob(WorkBuffer buffer)
    {
        buffer.WriteSshUint64(serial);
        buffer.WriteSshUint32(type);
        buffer.WriteSshString(idString);
        buffer.WriteSshString(principalsString);
        buffer.WriteSshUint64(validAfter);
        buffer.WriteSshUint64(validBefore);
        buffer.WriteSshString(criticalOptionsString);
        buffer.WriteSshString(extensionsString);
        buffer.WriteSshString();
        buffer.WriteSshString(signatureKeyBlob);
        buffer.WriteSshString(signatureBlob);
    }

    public static Certificate FromCertText(string certText, PublicKey associatedKey, Upper upper)
    {
        // The first field is the type name and the second the base64 blob; anything after, such as
        // a comment, is ignored, and a line with fewer than two fields makes parts[1] throw.
        string[] parts = certText.Split([' ', '\t'], StringSplitOptions.RemoveEmptyEntries);
        SshKeyType type;
        switch (parts[0])
        {
            case "ssh-rsa-cert-v01@openssh.com":
                type = SshKeyType.RSA;
                break;
            case "ssh-dss-cert-v01@openssh.com":
                type = SshKeyType.DSA;
                break;
            case "ecdsa-sha2-nistp256-cert-v01@openssh.com":
                type = SshKeyType.ECDSA;
                break;
            case "ecdsa-sha2-nistp384-cert-v01@openssh.com":
                type = SshKeyType.ECDSA;
                break;
            case "ecdsa-sha2-nistp521-cert-v01@openssh.com":
                type = SshKeyType.ECDSA;
                break;
            case "sk-ecdsa-sha2-nistp256-cert-v01@openssh.com":
                type = SshKeyType.ECDSA;
                break;
            case "ssh-ed25519-cert-v01@openssh.com":
                type = SshKeyType.ED25519;
                break;
            case "sk-ssh-ed25519-cert-v01@openssh.com":
                type = SshKeyType.ED25519;
                break;
            default:
                throw new NotSupportedException("Unknown certificate type: " + parts[0]);
        }

        // All three NIST curves and the security-key variant map to ECDSA, so this check only
        // rules out a different key family, not a different curve.
        if (associatedKey.Type != type)
            throw new ArgumentException("Certificate type does not match associated key type");

        Span<byte> blob = Convert.FromBase64String(parts[1]);
        int z = 0;
        // The name inside the blob picks the key parser on its own; it is not compared with the
        // type name from the text.
        string certName = SpanExtension.ReadSshUtf8String(blob, ref z);
        Span<byte> nonce = SpanExtension.ReadSshString(blob, ref z);

        PublicKey key;

        switch (certName)
        {
            case "ssh-rsa-cert-v01@openssh.com":
                key = RsaKey.FromBlob(blob, ref z);
                break;
            case "ssh-dss-cert-v01@openssh.com":
                key = DsaKey.FromBlob(blob, ref z);
                break;
            case "ecdsa-sha2-nistp256-cert-v01@openssh.com":
                key = EcdsaKey.FromBlob(blob, ref z);
                break;
            case "ecdsa-sha2-nistp384-cert-v01@openssh.com":
                key = EcdsaKey.FromBlob(blob, ref z);
                break;
            case "ecdsa-sha2-nistp521-cert-v01@openssh.com":
                key = EcdsaKey.FromBlob(blob, ref z);
                break;
            case "sk-ecdsa-sha2-nistp256-cert-v01@openssh.com":
                key = Helper.SkEcdsaKeyFromBlob(blob, ref z);
                break;
            case "ssh-ed25519-cert-v01@openssh.com":
                key = Ed25519Key.FromBlob(blob, ref z);
                break;
            case "sk-ssh-ed25519-cert-v01@openssh.com":
                key = Helper.SkEd25519KeyFromBlob(blob, ref z);
                break;
            default:
                throw new NotSupportedException("Unknown type for certificate key: " + certName);
        }

        // z now points just past the embedded key fields, which is where the constructor continues
        // reading.
        if (!PublicKey.AreEquals(key, associatedKey))
            throw new InvalidDataException("Key/certificate key mismatch");

        return new Certificate(nonce, blob, ref z, upper);
    }

    public bool IsValid(Span<byte> data, Upper upper)
    {
        // The CA key that signed the certificate, decoded from its own blob.
        PublicKey key = PublicKey.PublicFromBlob(signatureKeyBlob, upper);

        Span<byte> sigBlob = signatureBlob;
        int k = 0;
        string algo = SpanExtension.ReadSshUtf8String(sigBlob, ref k);
        // After this read k is past the signature; for example, "rsa-sha2-256" (12 bytes) with a
        // 256-byte signature gives k = 4+12+4+256 = 276, so k - sig.Length = 20 is where the
        // signature bytes start.
        Span<byte> sig = SpanExtension.ReadSshString(sigBlob, ref k);

        // RSA signature names set the CA key's hash mode so that AlgoSignatureName matches below;
        // any other name leaves the key unchanged and must already equal its name.
        switch (algo)
        {
            case "ssh-rsa":
                key.MakeSha1();
                break;
            case "rsa-sha2-256":
                key.MakeSha256();
                break;
            case "rsa-sha2-512":
                key.MakeSha512();
                break;
        }

        if (algo != key.AlgoSignatureName)
            throw new InvalidDataException("Key/signature algo mismatch");

        // A security-key signature carries its flags and counter after the signature string, so
        // the bytes that follow it are passed on too.
        return key.Verify(sigBlob[(k - sig.Length)..], data);
    }
}
