/*
 * Represents an ECDSA public key whose private half lives on a FIDO security key, in OpenSSH "sk"
 * wire formats. FromBlob reads a public blob. FromOpenSshFile reads a private-key section, which
 * additionally carries flags and the key handle; AppendPublicBlob, AppendIdentityBlob and
 * SaveOpenSsh write these layouts back. SignAsync delegates to Fido2 and repacks its DER signature
 * as SSH mpints followed by the authenticator flags and counter. Verify rebuilds the message the
 * authenticator signed and checks r and s with BouncyCastle's ECDSA verifier.
 */
using System.Runtime.Versioning;

using Daldevel.Protocols.Core.Fido2;

namespace Daldevel.Protocols.Core
{
    using System;
    using System.Text;
    using System.Threading.Tasks;

    using Org.BouncyCastle.Asn1;
    using Org.BouncyCastle.Asn1.X9;
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.Crypto.Signers;
    using Org.BouncyCastle.Math;

    [SupportedOSPlatform("windows")]
    [SupportedOSPlatform("macos")]
    [SupportedOSPlatform("linux")]
    internal class SkEcdsaKey : PublicKey
    {
        protected string application;
        /// <summary>
        /// Bit 0x01 requests user presence and bit 0x04 user verification in SignAsync; Verify
        /// rejects signatures whose flags do not echo the bits set here.
        /// </summary>
        protected byte flags;
        protected EcdsaKey.Curve curveType;
        /// <summary>
        /// Set only by FromOpenSshFile and the copy constructor; SignAsync throws while it is null,
        /// so a key read by FromBlob cannot sign.
        /// </summary>
        protected byte[] keyHandle;
        protected ECPublicKeyParameters pub;

        public override string AlgoName => this.TypeName;

        public override string AlgoSignatureName => this.TypeName;

        internal override PublicKey BaseKey => this;

        public override Certificate Cert => Certificate.Empty;

        public override bool IsCert => false;

        public override bool IsSha1 => true;

        public override bool IsSha256 => false;

        public override bool IsSha512 => false;

        public override string NistName => this.nistName;

        public override Provider ProviderType => Provider.LOCAL;

        public override string SignatureName => this.TypeName;

        public override SshKeyType Type => SshKeyType.ECDSA;

        /// <summary>
        /// Every name property and every writer here uses this value; only P256 has a mapping.
        /// </summary>
        public override string TypeName
        {
            get
            {
                return this.curveType switch
                {
                    EcdsaKey.Curve.P256 => "sk-ecdsa-sha2-nistp256@openssh.com",
                    _ => throw new Exception(),
                };
            }
        }

        /// <summary>
        /// Replaced in both parsers by EcdsaKey.GetHash for the curve read; Verify uses it for the
        /// application hash, the data hash and the final digest.
        /// </summary>
        protected Hash hash = new Sha1();
        protected string nistName = "none";

        public SkEcdsaKey()
        {
        }

        /// <summary>
        /// Copies references, so the key handle array and pub are shared with the source key rather
        /// than cloned.
        /// </summary>
        public SkEcdsaKey(SkEcdsaKey other)
        {
            this.application = other.application;
            this.flags = other.flags;
            this.keyHandle = other.keyHandle;
            this.hash = other.hash;
            this.curveType = other.curveType;
            this.nistName = other.nistName;
            this.pub = other.pub;
        }

        /// <summary>
        /// Writes the type, curve name, point, application, flags and key handle, then a trailing
        /// empty string, as loose fields with no enclosing length. Requires pub and application to
        /// be set.
        /// </summary>
        public override void AppendIdentityBlob(WorkBuffer buffer)
        {
            if (this.pub == null || this.application == null)
            {
                throw new Exception();
            }

            buffer.WriteSshString(this.TypeName);
            buffer.WriteSshString(this.NistName);
            buffer.WriteSshEcpoint(this.pub.Q);
            buffer.WriteSshString(this.application);
            buffer.WriteSshInt8(this.flags);
            buffer.WriteSshString(this.keyHandle);
            buffer.WriteSshString();
        }

        /// <summary>
        /// Only the type, curve name, point and application are written between StartString and
        /// CompleteString(ptr), so flags and key handle stay out of the public blob.
        /// </summary>
        public override void AppendPublicBlob(WorkBuffer buffer)
        {
            if (this.pub == null || this.application == null)
            {
                throw new Exception();
            }

            var ptr = buffer.StartString();
            buffer.WriteSshString(this.TypeName);
            buffer.WriteSshString(this.NistName);
            buffer.WriteSshEcpoint(this.pub.Q);
            buffer.WriteSshString(this.application);

            buffer.CompleteString(ptr);
        }

        /// <summary>
        /// i is a cursor that is advanced past each field read. Parsing starts at the curve name,
        /// so the caller must already have consumed whatever precedes it. The curve name selects
        /// the curve, hash and domain parameters before the point is decoded on that curve. No
        /// flags or key handle are read.
        /// </summary>
        public static SkEcdsaKey FromBlob(Span<byte> data, ref int i)
        {
            var key = new SkEcdsaKey
            {
                nistName = data.ReadSshUtf8String(ref i),
            };

            key.curveType = EcdsaKey.GetCurveType(key.nistName);
            key.hash = EcdsaKey.GetHash(key.curveType);
            var ecp = EcdsaKey.GetEcParams(key.curveType);
            var point = data.ReadSshEcpoint(ecp.Curve, ref i);
            key.application = data.ReadSshUtf8String(ref i);
            key.pub = new ECPublicKeyParameters(point,
                                            new ECDomainParameters(ecp.Curve, ecp.G, ecp.N, ecp.H, ecp.GetSeed()));

            return key;
        }

        /// <summary>
        /// Reads the same fields as FromBlob, followed by the flags byte and the key handle.
        /// ToArray copies the handle out of the span, so the key does not depend on the blob's
        /// memory afterwards.
        /// </summary>
        public static SkEcdsaKey FromOpenSshFile(Span<byte> blob, ref int index)
        {
            var key = new SkEcdsaKey
            {
                nistName = blob.ReadSshUtf8String(ref index)
            };

            key.curveType = EcdsaKey.GetCurveType(key.nistName);
            key.hash = EcdsaKey.GetHash(key.curveType);
            var ecp = EcdsaKey.GetEcParams(key.curveType);
            var point = blob.ReadSshEcpoint(ecp.Curve, ref index);
            key.application = blob.ReadSshUtf8String(ref index);
            key.flags = blob.ReadSshInt8(ref index);
            key.keyHandle = blob.ReadSshString(ref index).ToArray();
            var curve = new ECDomainParameters(ecp.Curve, ecp.G, ecp.N, ecp.H, ecp.GetSeed());
            key.pub = new ECPublicKeyParameters(point, curve);

            return key;
        }

        /// <summary>
        /// Reports the curve's bit size: 256, 384 or 521. Any other curve throws.
        /// </summary>
        public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
        {
            type = SshKeyType.ECDSA;
            switch (this.curveType)
            {
                case EcdsaKey.Curve.P256:
                    algo = "ECDSA-SK NISTP256";
                    bitcount = 256;
                    return;
                case EcdsaKey.Curve.P384:
                    algo = "ECDSA-SK NISTP384";
                    bitcount = 384;
                    return;
                case EcdsaKey.Curve.P521:
                    algo = "ECDSA-SK NISTP521";
                    bitcount = 521;
                    return;
            }

            throw new Exception("Invalid ECDSA curve type");
        }

        /// <summary>
        /// Equality covers only the curve and the public point; application, flags and key handle
        /// are not compared.
        /// </summary>
        protected override bool IsEqualTo(PublicKey? other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other is not SkEcdsaKey key)
            {
                return false;
            }

            if (this.pub == null || key.pub == null)
            {
                return false;
            }

            return this.pub.Parameters.Curve.Equals(key.pub.Parameters.Curve) &&
                this.pub.Q.Equals(key.pub.Q);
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

        /// <summary>
        /// Writes the fields in the order FromOpenSshFile reads them back, with the trailing empty
        /// string as the last field.
        /// </summary>
        public override void SaveOpenSsh(WorkBuffer privateBlob)
        {
            if (this.pub == null || this.application == null)
            {
                throw new Exception();
            }

            privateBlob.WriteSshString(this.NistName);
            privateBlob.WriteSshEcpoint(this.pub.Q);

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

            // With flags 0x05, for example, both user presence and user verification are requested
            // from the authenticator.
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
                // The authenticator's signature is an ASN.1 sequence of two integers, r then s,
                // which SSH carries as mpints.
                var asn1 = (Asn1Sequence)Asn1Object.FromByteArray(signature);
                var r = ((DerInteger)asn1[0]).Value;
                var s = ((DerInteger)asn1[1]).Value;
                // Layout: an outer string holding the signature name, an inner string with mpint r
                // and mpint s, the flags byte and the 32-bit counter. A null signature leaves
                // output untouched.
                var ptr = output.StartString();
                output.WriteSshString(this.SignatureName);
                var count = output.StartString();
                output.WriteSshMpint(r);
                output.WriteSshMpint(s);
                output.CompleteString(count);
                output.WriteSshInt8(flags);
                output.WriteSshInt32(counter);
                output.CompleteString(ptr);
            }
        }

        /// <summary>
        /// Reads r and s, then the authenticator flags and counter that follow them, and checks the
        /// signature over the application hash, flags, counter and message hash.
        /// </summary>
        public override bool Verify(Span<byte> signature, Span<byte> data)
        {
            var i = 0;
            // Reading starts directly at r, with no algorithm name or enclosing string before it.
            var r = signature.ReadSshMpint(ref i);
            var s = signature.ReadSshMpint(ref i);
            var sigFlags = signature.ReadSshInt8(ref i);
            // The counter is kept as its 4 raw wire bytes so it can be copied into the message
            // unchanged.
            var counter = signature.Slice(i, 4).ToArray();
            // For example, a key with flags 0x01 rejects a signature whose flags byte is 0x00,
            // before any cryptography runs.
            if (((this.flags & 0x01) != 0 && (sigFlags & 0x01) == 0) ||
                ((this.flags & 0x04) != 0 && (sigFlags & 0x04) == 0))
            {
                return false;
            }

            var appHash = this.hash.Compute(Encoding.UTF8.GetBytes(this.application));
            var dataHash = this.hash.Compute(data);
            // appHash, then 1 flags byte, then 4 counter bytes, then dataHash; with 32-byte hashes
            // this is 32 + 1 + 4 + 32 = 69 bytes.
            var message = new byte[appHash.Length + 5 + dataHash.Length];
            appHash.CopyTo(message, 0);
            message[appHash.Length] = sigFlags;
            counter.CopyTo(message, appHash.Length + 1);
            dataHash.CopyTo(message, appHash.Length + 5);
            // The assembled message is hashed once more, and the ECDSA check runs on that digest.
            var digest = this.hash.Compute(message);
            var verifier = new ECDsaSigner();
            verifier.Init(false, this.pub);
            return verifier.VerifySignature(digest, r, s);
        }
    }
}
