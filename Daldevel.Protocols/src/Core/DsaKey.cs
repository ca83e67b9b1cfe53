/*
 * Holds a DSA key pair as BouncyCastle parameter objects and converts it between SSH wire blobs,
 * OpenSSH private sections, PKCS#1 and PKCS#8 ASN.1, and PuTTY files, and it also generates keys,
 * signs with SHA-1 and verifies. Each From* factory reads p, q and g first (after any leading name
 * or version), then y, x or both, in the order the matching writer emits them. It fills pub, and
 * fills pri only when the source has a private part. Writers and SignAsync throw when a field they
 * need is null, so a key read from a public-only source can be exported publicly and used to
 * verify, but not to sign.
 */
using System;
using System.Threading.Tasks;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Daldevel.Protocols.Core {
    internal class DsaKey : PublicKey {
        /// <summary>
        /// pri stays null after FromBlob, FromPublicPkcs8 and a public-only FromPuttyFile; pub and
        /// pri built by the same factory share one DsaParameters instance.
        /// </summary>
        protected DsaPrivateKeyParameters pri;
        protected DsaPublicKeyParameters pub;

        public override string AlgoName => "ssh-dss";
        public override string AlgoSignatureName => "ssh-dss";
        internal override PublicKey BaseKey => this;
        public override Certificate Cert => Certificate.Empty;
        public override bool IsCert => false;
        public override bool IsSha1 => true;
        public override bool IsSha256 => false;
        public override bool IsSha512 => false;
        public override string NistName => "none";
        public override Provider ProviderType => Provider.LOCAL;
        public override string SignatureName => "ssh-dss";
        public override SshKeyType Type => SshKeyType.DSA;
        public override string TypeName => "ssh-dss";

        public DsaKey() { }
        /// <summary>
        /// Assigns references, so the new key shares the same parameter objects as other rather
        /// than copies of them.
        /// </summary>
        public DsaKey(DsaKey other) {
            pri = other.pri;
            pub = other.pub;
        }

        /// <summary>
        /// Writes the name and all five numbers as separate fields with no outer framing. The
        /// private x comes last, after the public fields.
        /// </summary>
        public override void AppendIdentityBlob(WorkBuffer buffer) {
            if (pub is null || pri is null) {
                throw new Exception();
            }

            buffer.WriteSshString("ssh-dss");
            buffer.WriteSshMpint(pub.Parameters.P);
            buffer.WriteSshMpint(pub.Parameters.Q);
            buffer.WriteSshMpint(pub.Parameters.G);
            buffer.WriteSshMpint(pub.Y);
            buffer.WriteSshMpint(pri.X);
        }

        public override void AppendPublicBlob(WorkBuffer buffer) {
            if (pub is null) {
                throw new Exception();
            }

            // Unlike AppendIdentityBlob, the fields sit between StartString and CompleteString,
            // and the private x is not written.
            var index = buffer.StartString();
            buffer.WriteSshString("ssh-dss");
            buffer.WriteSshMpint(pub.Parameters.P);
            buffer.WriteSshMpint(pub.Parameters.Q);
            buffer.WriteSshMpint(pub.Parameters.G);
            buffer.WriteSshMpint(pub.Y);
            buffer.CompleteString(index);
        }

        /// <summary>
        /// Keeps only the key material, so the result reports Certificate.Empty and IsCert false.
        /// </summary>
        public static DsaKey From(DsaCert cert) {
            return new DsaKey {
                pub = cert.pub,
                pri = cert.pri,
            };
        }

        /// <summary>
        /// Reads no algorithm name, so i must already point past it. The result has a public part
        /// only.
        /// </summary>
        public static DsaKey FromBlob(Span<byte> data, ref int i) {
            var key = new DsaKey();
            var p = data.ReadSshMpint(ref i);
            var q = data.ReadSshMpint(ref i);
            var g = data.ReadSshMpint(ref i);
            var y = data.ReadSshMpint(ref i);
            key.pub = new DsaPublicKeyParameters(y, new(p, q, g));
            return key;
        }

        /// <summary>
        /// Reads the same p, q, g, y, x order that SaveOpenSsh writes, with no leading name.
        /// </summary>
        public static DsaKey FromOpenSshFile(Span<byte> blob, ref int index) {
            var p = blob.ReadSshMpint(ref index);
            var q = blob.ReadSshMpint(ref index);
            var g = blob.ReadSshMpint(ref index);
            var y = blob.ReadSshMpint(ref index);
            var x = blob.ReadSshMpint(ref index);

            var key = new DsaKey();
            var param = new DsaParameters(p, q, g);
            key.pri = new DsaPrivateKeyParameters(x, param);
            key.pub = new DsaPublicKeyParameters(y, param);
            return key;
        }

        public static DsaKey FromPrivateAsn1(Span<byte> privateBlob) {
            var key = new DsaKey();
            var index = 0;
            var sequence = privateBlob.ReadAsnSequence(ref index);
            // The sequence is a new span that starts at its own contents, so reading restarts at
            // 0.
            index = 0;
            // Skips the leading version integer, which SavePkcs1 writes as 0, before the p, q, g,
            // y, x layout.
            sequence.ReadAsnInt(ref index);
            var p = sequence.ReadAsnMpint(ref index);
            var q = sequence.ReadAsnMpint(ref index);
            var g = sequence.ReadAsnMpint(ref index);
            var y = sequence.ReadAsnMpint(ref index);
            var x = sequence.ReadAsnMpint(ref index);

            var param = new DsaParameters(p, q, g);
            key.pri = new DsaPrivateKeyParameters(x, param);
            key.pub = new DsaPublicKeyParameters(y, param);
            return key;
        }

        public static PublicKey FromPrivatePkcs8(Span<byte> paramSequence, Span<byte> privateBlob) {
            var index = 0;
            var p = paramSequence.ReadAsnMpint(ref index);
            var q = paramSequence.ReadAsnMpint(ref index);
            var g = paramSequence.ReadAsnMpint(ref index);

            index = 0;
            var x = privateBlob.ReadAsnMpint(ref index);
            // The private blob holds only x, so y is derived as g^x mod p; for example p=23, g=5,
            // x=6 gives 15625 mod 23 = 8.
            var y = g.ModPow(x, p);

            var key = new DsaKey();
            var param = new DsaParameters(p, q, g);
            key.pri = new DsaPrivateKeyParameters(x, param);
            key.pub = new DsaPublicKeyParameters(y, param);
            return key;
        }

        public static DsaKey FromPublicPkcs8(Span<byte> dsaParameters, Span<byte> publicBlob) {
            var index = 0;
            var p = dsaParameters.ReadAsnMpint(ref index);
            var q = dsaParameters.ReadAsnMpint(ref index);
            var g = dsaParameters.ReadAsnMpint(ref index);

            index = 0;
            var y = publicBlob.ReadAsnMpint(ref index);

            var key = new DsaKey();
            var param = new DsaParameters(p, q, g);
            key.pub = new DsaPublicKeyParameters(y, param);
            return key;
        }

        public static DsaKey FromPuttyFile(Span<byte> publicBlob, Span<byte> privateBlob, bool isPublicOnly) {
            var index = 0;
            // Discards the algorithm name at the start of the PuTTY public blob.
            publicBlob.ReadSshString(ref index);
            var p = publicBlob.ReadSshMpint(ref index);
            var q = publicBlob.ReadSshMpint(ref index);
            var g = publicBlob.ReadSshMpint(ref index);
            var y = publicBlob.ReadSshMpint(ref index);

            var key = new DsaKey();
            var param = new DsaParameters(p, q, g);
            key.pub = new DsaPublicKeyParameters(y, param);
            // When isPublicOnly is true, privateBlob is never read and pri stays null.
            if (!isPublicOnly) {
                index = 0;
                var x = privateBlob.ReadSshMpint(ref index);
                key.pri = new DsaPrivateKeyParameters(x, param);
            }

            return key;
        }

        public static DsaKey Generate() {
            var pg = new DsaParametersGenerator();
            // Uses a 1024-bit p and a certainty of 80 for the prime tests.
            pg.Init(1024, 80, new SecureRandom());
            var p = pg.GenerateParameters();

            var gen = new DsaKeyGenerationParameters(new SecureRandom(), p);
            var kpg = new DsaKeyPairGenerator();
            kpg.Init(gen);
            var aymm = kpg.GenerateKeyPair();

            return new DsaKey {
                pri = (DsaPrivateKeyParameters)aymm.Private,
                pub = (DsaPublicKeyParameters)aymm.Public,
            };
        }

        /// <summary>
        /// Compares only the public parts, so a key with x and one without x are equal when p, q, g
        /// and y match.
        /// </summary>
        protected override bool IsEqualTo(PublicKey other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }

            if (other is not DsaKey dsa) {
                return false;
            }

            // Returns false when either side has no public part, even if both lack one, unless the
            // check above found the same instance.
            if (pub is null || dsa.pub is null) {
                return false;
            }

            if (!pub.Parameters.P.Equals(dsa.pub.Parameters.P)
                || !pub.Parameters.Q.Equals(dsa.pub.Parameters.Q)
                || !pub.Parameters.G.Equals(dsa.pub.Parameters.G)) {
                return false;
            }

            if (!pub.Y.Equals(dsa.pub.Y)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns fixed values that match the 1024-bit size Generate uses; they are not measured
        /// from p.
        /// </summary>
        public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type) {
            algo = "DSA";
            bitcount = 1024;
            type = SshKeyType.DSA;
        }

        /// <summary>
        /// No-ops: SignAsync and Verify always hash with SHA-1, so there is no hash variant to
        /// switch to.
        /// </summary>
        public override void MakeSha1() { }

        public override void MakeSha256() { }

        public override void MakeSha512() { }

        /// <summary>
        /// Writes p, q, g, y, x with no name, which is the order FromOpenSshFile reads back.
        /// </summary>
        public override void SaveOpenSsh(WorkBuffer privateBlob) {
            if (pub is null || pri is null) {
                throw new Exception();
            }

            privateBlob.WriteSshMpint(pub.Parameters.P);
            privateBlob.WriteSshMpint(pub.Parameters.Q);
            privateBlob.WriteSshMpint(pub.Parameters.G);
            privateBlob.WriteSshMpint(pub.Y);
            privateBlob.WriteSshMpint(pri.X);
        }

        public override string SavePkcs1(string password, SshPkcs1Encryption encryptionType, Upper upper) {
            if (pub is null || pri is null) {
                throw new Exception();
            }

            // Builds the sequence of version 0, then p, q, g, y, x, which is the layout
            // FromPrivateAsn1 parses.
            var keys = new Asn1EncodableVector {
                new DerInteger(0),
                new DerInteger(pub.Parameters.P),
                new DerInteger(pub.Parameters.Q),
                new DerInteger(pub.Parameters.G),
                new DerInteger(pub.Y),
                new DerInteger(pri.X)
            };
            var all = new DerSequence(keys);

            return SavePkcs1Common(all.GetEncoded(), "DSA", password, encryptionType, upper);
        }

        public override string SavePkcs8(string password, SshPkcs8Encryption encryptionType, int rounds, Upper upper) {
            if (pub is null || pri is null) {
                throw new Exception();
            }

            // Builds version 0, an algorithm sequence carrying p, q, g, and an octet string
            // wrapping the DER integer x.
            var all = new Asn1EncodableVector {
                new DerInteger(0),
                new DerSequence(new Asn1EncodableVector {
                    new DerObjectIdentifier("1.2.840.10040.4.1"),
                    new DerSequence(new Asn1EncodableVector {
                        new DerInteger(pub.Parameters.P),
                        new DerInteger(pub.Parameters.Q),
                        new DerInteger(pub.Parameters.G),
                    })
                }),
                new DerOctetString(new DerInteger(pri.X))
            };
            var seq = new DerSequence(all);
            var blob = seq.GetEncoded();
            return SavePkcs8Common(blob, password, encryptionType, rounds, upper);
        }

        public override string SavePublicPkcs8(Upper upper) {
            if (pub is null) {
                throw new Exception();
            }

            // Builds the algorithm sequence with p, q, g, then a bit string that holds the DER
            // encoding of y.
            var all = new Asn1EncodableVector {
                new DerSequence(new Asn1EncodableVector {
                    new DerObjectIdentifier("1.2.840.10040.4.1"),
                    new DerSequence(new Asn1EncodableVector {
                        new DerInteger(pub.Parameters.P),
                        new DerInteger(pub.Parameters.Q),
                        new DerInteger(pub.Parameters.G),
                    })
                }),
                new DerBitString(new DerInteger(pub.Y).GetEncoded())
            };
            var seq = new DerSequence(all);
            return SavePublicPkcs8Common(seq.GetEncoded(), upper);
        }

        public override void SavePutty(WorkBuffer privateBlob, WorkBuffer publicBlob) {
            if (pub is null || pri is null) {
                throw new Exception();
            }

            // The public blob gets the name and p, q, g, y, and the private blob gets only x,
            // matching what FromPuttyFile reads from each.
            publicBlob.WriteSshString("ssh-dss");
            publicBlob.WriteSshMpint(pub.Parameters.P);
            publicBlob.WriteSshMpint(pub.Parameters.Q);
            publicBlob.WriteSshMpint(pub.Parameters.G);
            publicBlob.WriteSshMpint(pub.Y);
            privateBlob.WriteSshMpint(pri.X);
        }

        public override Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper) {
            if (pri is null) {
                throw new Exception();
            }

            var sha1 = new Sha1();
            var hash = sha1.Compute(data.Span);

            var sign = new DsaSigner();
            sign.Init(true, pri);
            var signature = sign.GenerateSignature(hash);

            // Packs r and s as unsigned big-endian values of 20 bytes each into a raw 40-byte
            // block with r first; the block is not DER.
            var derSignature = new byte[40];
            signature[0].ToByteArrayUnsigned(derSignature.AsSpan(0, 20));
            signature[1].ToByteArrayUnsigned(derSignature.AsSpan(20, 20));

            // The signature name and the 40-byte block are framed together as one string. The work
            // runs synchronously, and a completed task is returned.
            var index = output.StartString();
            output.WriteSshString(SignatureName);
            output.WriteSshString((ReadOnlySpan<byte>)derSignature);
            output.CompleteString(index);

            return Task.CompletedTask;
        }

        public override bool Verify(Span<byte> signature, Span<byte> data) {
            if (pub is null) {
                throw new Exception();
            }

            var sha1 = new Sha1();
            var hash = sha1.Compute(data);

            var sign = new DsaSigner();
            sign.Init(false, pub);
            // Expects the bare 40-byte block that SignAsync produces and reads each half as a
            // positive integer.
            var r = new BigInteger(1, (ReadOnlySpan<byte>)signature.Slice(0, 20));
            var s = new BigInteger(1, (ReadOnlySpan<byte>)signature.Slice(20, 20));

            return sign.VerifySignature(hash, r, s);
        }
    }
}
