/*
 * Represents an Ed25519 public key whose private half lives on a FIDO security key, in OpenSSH
 * "sk" wire formats. FromBlob reads a public blob. FromOpenSshFile reads a private-key section,
 * which additionally carries flags and the key handle; the Append and Save methods write these
 * layouts back. SignAsync passes the application, handle and flag bits to Fido2 and stores its raw
 * signature with the flags and counter it reports. Verify checks the Ed25519 signature against the
 * message the authenticator signs. From builds a plain key from a certificate.
 */
using Daldevel.Protocols.Core.Fido2;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    [SupportedOSPlatform("windows")]
    [SupportedOSPlatform("macos")]
    [SupportedOSPlatform("linux")]
    internal class SkEd25519Key : PublicKey
    {
        protected string application;
        /// <summary>
        /// Bit 0x01 asks for user presence and 0x04 for user verification when signing; Verify
        /// requires a signature's flags to include every bit set here.
        /// </summary>
        protected byte flags;
        /// <summary>
        /// Filled only by FromOpenSshFile, From and the copy constructor; SignAsync throws while it
        /// is null.
        /// </summary>
        protected byte[] keyHandle;
        protected Ed25519PublicKeyParameters pub;

        public override string AlgoName
        {
            get { return "sk-ssh-ed25519@openssh.com"; }
        }

        public override string AlgoSignatureName
        {
            get { return "sk-ssh-ed25519@openssh.com"; }
        }

        internal override PublicKey BaseKey => this;

        public override Certificate Cert => Certificate.Empty;

        public override bool IsCert => false;

        public override bool IsSha1 => true;

        public override bool IsSha256 => false;

        public override bool IsSha512 => false;

        public override string NistName => "none";

        public override Provider ProviderType => Provider.LOCAL;

        public override string SignatureName => "sk-ssh-ed25519@openssh.com";

        public override SshKeyType Type => SshKeyType.ED25519;

        public override string TypeName => "sk-ssh-ed25519@openssh.com";

        public SkEd25519Key()
        {
        }

        public SkEd25519Key(SkEd25519Key other)
        {
            this.application = other.application;
            this.flags = other.flags;
            this.keyHandle = other.keyHandle;
            this.pub = other.pub;
        }

        /// <summary>
        /// Writes the type name, key bytes, application, flags, handle and a trailing empty string
        /// as loose fields.
        /// </summary>
        public override void AppendIdentityBlob(WorkBuffer buffer)
        {
            if (this.pub == null || this.application == null)
            {
                throw new Exception();
            }

            buffer.WriteSshString("sk-ssh-ed25519@openssh.com");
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

            // Only the type, key bytes and application go inside the length-prefixed blob; flags
            // and handle are left out.
            var ptr = buffer.StartString();
            buffer.WriteSshString("sk-ssh-ed25519@openssh.com");
            buffer.WriteSshString(this.pub.GetEncoded());
            buffer.WriteSshString(this.application);
            buffer.CompleteString(ptr);
        }

        /// <summary>
        /// Shares the certificate key's fields by reference and drops the certificate itself.
        /// </summary>
        public static SkEd25519Key From(SkEd25519Cert cert)
        {
            return new SkEd25519Key
            {
                application = cert.application,
                flags = cert.flags,
                keyHandle = cert.keyHandle,
                pub = cert.pub,
            };
        }

        /// <summary>
        /// Reads the encoded public key bytes, then the application; the caller has already moved i
        /// past anything before them.
        /// </summary>
        public static SkEd25519Key FromBlob(Span<byte> data, ref int i)
        {
            var key = new SkEd25519Key();
            var buffer = data.ReadSshString(ref i);
            var application = data.ReadSshUtf8String(ref i);
            key.pub = new Ed25519PublicKeyParameters(buffer);
            key.application = application;
            return key;
        }

        /// <summary>
        /// Reads the same fields as FromBlob, plus the flags byte and the handle, which ToArray
        /// copies out of the span.
        /// </summary>
        public static SkEd25519Key FromOpenSshFile(Span<byte> blob, ref int index)
        {
            var key = new SkEd25519Key();
            var buffer = blob.ReadSshString(ref index);
            var application = blob.ReadSshUtf8String(ref index);
            var flags = blob.ReadSshInt8(ref index);
            var keyHandle = blob.ReadSshString(ref index);
            key.pub = new Ed25519PublicKeyParameters(buffer);
            key.application = application;
            key.flags = flags;
            key.keyHandle = keyHandle.ToArray();
            return key;
        }

        public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
        {
            algo = "ED25519-SK";
            bitcount = 256;
            type = SshKeyType.ED25519;
        }

        /// <summary>
        /// Equal when the encoded public key bytes match; application, flags and handle are
        /// ignored.
        /// </summary>
        protected override bool IsEqualTo(PublicKey? other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other is not SkEd25519Key key)
            {
                return false;
            }

            if (this.pub == null || key.pub == null)
            {
                return false;
            }

            var bytes = this.pub.GetEncoded();
            var otherBytes = key.pub.GetEncoded();
            return bytes.AsSpan().SequenceEqual(otherBytes);
        }

        public override void MakeSha1()
        {
        }

        public override void MakeSha256()
        {
        }

        public override void MakeSha512()
        {
        }

        public override void SaveOpenSsh(WorkBuffer privateBlob)
        {
            if (this.pub == null || this.application == null)
            {
                throw new Exception();
            }

            // The fields are written in the order FromOpenSshFile reads them.
            privateBlob.WriteSshString(this.pub.GetEncoded());

            privateBlob.WriteSshString(this.application);
            privateBlob.WriteSshInt8(this.flags);
            privateBlob.WriteSshString(this.keyHandle);
            privateBlob.WriteSshString();
        }

        public override async Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper)
        {
            if (this.application == null || this.keyHandle == null)
            {
                throw new Exception();
            }

            var worker = new Fido2.Fido2
            {
                Upper = upper,
                ApplicationId = this.application,
                KeyHandle = this.keyHandle,
                UserPresence = (this.flags & 0x01) != 0,
                UserVerification = (this.flags & 0x4) != 0
            };

            var (signature, counter, flags) = await worker.SignAsync(data).ConfigureAwait(false);

            if (signature != null)
            {
                // Unlike ECDSA, the raw Ed25519 signature is written directly as one string, with
                // no r/s split.
                var ptr = output.StartString();
                output.WriteSshString(this.SignatureName);
                output.WriteSshString(signature);
                output.WriteSshInt8(flags);
                output.WriteSshInt32(counter);
                output.CompleteString(ptr);
            }
        }

        /// <summary>
        /// The signature is the raw 64-byte Ed25519 value followed by the authenticator flags and
        /// counter; the device signs the application hash, flags, counter and message hash.
        /// </summary>
        public override bool Verify(Span<byte> signature, Span<byte> data)
        {
            // The first 64 bytes are the Ed25519 value, so a signature shorter than 69 bytes
            // throws on this index or on the slice below.
            var sigFlags = signature[64];
            if (((this.flags & 0x01) != 0 && (sigFlags & 0x01) == 0) ||
                ((this.flags & 0x04) != 0 && (sigFlags & 0x04) == 0))
            {
                return false;
            }

            var verifier = new Ed25519Signer();
            verifier.Init(false, this.pub);
            verifier.BlockUpdate(SHA256.HashData(Encoding.UTF8.GetBytes(this.application)));
            // The flags byte and the 4-byte counter are fed in exactly as they appear in the
            // signature.
            verifier.BlockUpdate(signature.Slice(64, 5));
            verifier.BlockUpdate(SHA256.HashData(data));
            // The whole message is passed unhashed to Ed25519, which hashes it internally.
            return verifier.VerifySignature(signature[..64].ToArray());
        }
    }
}
