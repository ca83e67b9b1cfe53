/*
 * Wraps a security-key Ed25519 key together with an OpenSSH certificate. The blobs written here
 * use the certificate algorithm name and the certificate nonce, and the certificate fields follow
 * the key fields. FromBlob parses the nonce, the key and the certificate in that order, and checks
 * the certificate signature over the bytes before it before building the object. Verify and
 * signing fall through to SkEd25519Key.
 */
using System.Runtime.Versioning;

using Org.BouncyCastle.Crypto.Parameters;

namespace Daldevel.Protocols.Core
{
    using System;

    [SupportedOSPlatform("windows")]
    [SupportedOSPlatform("macos")]
    [SupportedOSPlatform("linux")]
    internal class SkEd25519Cert : SkEd25519Key
    {
        private readonly Certificate certificate;

        public override string AlgoName
        {
            get { return "sk-ssh-ed25519-cert-v01@openssh.com"; }
        }

        public override string AlgoSignatureName
        {
            get { return "sk-ssh-ed25519-cert-v01@openssh.com"; }
        }

        public override Certificate Cert => this.certificate;

        public override bool IsCert => true;

        /// <summary>
        /// The base copy constructor shares the key's handle array and public key object.
        /// </summary>
        public SkEd25519Cert(SkEd25519Key key, Certificate cert) : base(key)
        {
            this.certificate = cert;
        }

        public override void AppendIdentityBlob(WorkBuffer buffer)
        {
            if (this.pub == null || this.application == null)
            {
                throw new Exception();
            }

            // The identity blob nests the full certificate public blob after the algorithm name,
            // followed by the key's own fields.
            buffer.WriteSshString("sk-ssh-ed25519-cert-v01@openssh.com");
            this.AppendPublicBlob(buffer);
            buffer.WriteSshString(this.pub.GetEncoded());
            buffer.WriteSshString(this.application);
            buffer.WriteSshInt8(this.flags);
            buffer.WriteSshString(this.keyHandle);
            buffer.WriteSshString();
        }

        public override void AppendPublicBlob(WorkBuffer buffer)
        {
            if (this.pub == null || this.application == null)
            {
                throw new Exception();
            }

            var ptr = buffer.StartString();
            buffer.WriteSshString(this.AlgoName);
            buffer.WriteSshString(this.certificate.nonce);
            buffer.WriteSshString(this.pub.GetEncoded());
            buffer.WriteSshString(this.application);
            this.certificate.AppendPublicBlob(buffer);
            buffer.CompleteString(ptr);
        }

        public static SkEd25519Cert FromBlob(Span<byte> data, ref int i, Upper upper)
        {
            var nonce = data.ReadSshString(ref i);
            // The embedded key carries no flags or key handle.
            var key = SkEd25519Key.FromBlob(data, ref i);
            var cert = new Certificate(nonce, data, ref i, upper);
            // Everything before the signature field is the signed part. This assumes the
            // certificate's signature is the last field parsed: a 4-byte length plus its bytes.
            // For example, i = 500 with an 83-byte signature gives a signed part of the first 413
            // bytes. The slice starts at 0, so data must begin at the start of the certificate
            // blob.
            var buffer = data.Slice(0, i - 4 - cert.signatureBlob.Length);
            if (!cert.IsValid(buffer, upper))
            {
                throw new System.IO.InvalidDataException("SSH certificate validation failed");
            }

            return new SkEd25519Cert(key, cert);
        }

        public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
        {
            // Bit count and key type come from the base class; only the algorithm label is
            // changed.
            base.GetAlgo(out _, out bitcount, out type);
            algo = "ED25519-SK-CERT";
        }
    }
}
