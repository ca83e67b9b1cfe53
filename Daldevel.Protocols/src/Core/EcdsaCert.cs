/*
 * Wraps an EcdsaKey together with an OpenSSH certificate, reporting certificate algorithm names
 * and writing the certificate form of the public blob. FromBlob reads the key fields and the
 * certificate, then checks the certificate's signature over the bytes before it and throws when
 * the check fails.
 */
using System;
using System.IO;

namespace Daldevel.Protocols.Core {
    internal class EcdsaCert : EcdsaKey {
        private readonly Certificate certificate;

        public override string AlgoName {
            get {
                // Picks the name from the curve and throws for any curve other than the three
                // listed.
                var algo = curveType switch {
                    Curve.P256 => "ecdsa-sha2-nistp256-cert-v01@openssh.com",
                    Curve.P384 => "ecdsa-sha2-nistp384-cert-v01@openssh.com",
                    Curve.P521 => "ecdsa-sha2-nistp521-cert-v01@openssh.com",
                    _ => throw new Exception(),
                };
                return algo;
            }
        }

        public override string AlgoSignatureName => AlgoName;
        public override Certificate Cert => certificate;
        public override bool IsCert => true;

        public EcdsaCert(EcdsaKey key, Certificate cert) : base(key) {
            certificate = cert;
        }

        public override void AppendIdentityBlob(WorkBuffer buffer) {
            if (pub is null || pri is null) {
                throw new Exception();
            }

            // Writes the type name, then the whole framed certificate blob, then the private
            // scalar D.
            buffer.WriteSshString(TypeName);
            AppendPublicBlob(buffer);
            buffer.WriteSshMpint(pri.D);
        }

        public override void AppendPublicBlob(WorkBuffer buffer) {
            if (pub is null) {
                throw new Exception();
            }

            // Writes the nonce, curve name and point ahead of the certificate's own fields.
            var index = buffer.StartString();
            buffer.WriteSshString(AlgoName);
            buffer.WriteSshString((ReadOnlySpan<byte>)certificate.nonce);
            buffer.WriteSshString(NistName);
            buffer.WriteSshEcpoint(pub.Q);
            certificate.AppendPublicBlob(buffer);
            buffer.CompleteString(index);
        }

        public static EcdsaCert FromBlob(Span<byte> data, ref int i, Upper upper) {
            var certType = data.ReadSshString(ref i);
            var key = EcdsaKey.FromBlob(data, ref i);
            var cert = new Certificate(certType, data, ref i, upper);

            // An SSH string carries a 4-byte length before its bytes, so the signed data ends just
            // before the signature's length. For example, i=500 with an 83-byte signature keeps
            // bytes 0 to 412.
            var signedData = data.Slice(0, i - 4 - cert.signatureBlob.Length);

            if (!cert.IsValid(signedData, upper)) {
                throw new InvalidDataException("SSH certificate validation failed");
            }

            return new(key, cert);
        }

        /// <summary>
        /// Keeps the base bit count and type and changes only the label.
        /// </summary>
        public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type) {
            base.GetAlgo(out _, out bitcount, out type);
            algo = "ECDSA-CERT";
        }
    }
}
