/*
 * Reads the fields of a parsed certificate from a native certificate-info object. Construct it,
 * call Init with a NowCert, then read the properties. Each property queries the native object
 * again on every access. String results are decoded from native UTF-8, while integers and flags
 * come back as the native values, and Dispose frees the native object.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowCertInfo : NowObject {
        public NowCertInfo() : base(NativeNow.NowCertInfo_New()) { }

        /// <summary>
        /// True only when the native init returns exactly 1, so any other nonzero code also reads
        /// as failure.
        /// </summary>
        public bool Init(NowCert cert) {
            return NativeNow.NowCertInfo_Init(this, cert) == 1;
        }

        public string SignatureAlgorithm => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetSignatureAlgorithm(this));
        public string SignatureValue => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetSignatureValue(this));
        public int Version => NativeNow.NowCertInfo_GetVersion(this);
        public string SerialNumber => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetSerialNumber(this));

        /// <summary>
        /// On failure the sentinel is DateTime.MaxValue, so a check such as now &gt;=
        /// ValidityNotBefore fails for every now. The native fields are taken as UTC, and a value
        /// outside DateTime's ranges, such as month 0, makes the constructor throw.
        /// </summary>
        public DateTime ValidityNotBefore {
            get {
                int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
                if (!NativeNow.NowCertInfo_GetValidityNotBefore(this, ref year, ref month, ref day, ref hour, ref minute, ref second)) {
                    return DateTime.MaxValue;
                }

                return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Mirrors ValidityNotBefore but uses DateTime.MinValue as the failure sentinel, so now
        /// &lt;= ValidityNotAfter fails as well and an unreadable date never places the certificate
        /// inside a validity window.
        /// </summary>
        public DateTime ValidityNotAfter {
            get {
                int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
                if (!NativeNow.NowCertInfo_GetValidityNotAfter(this, ref year, ref month, ref day, ref hour, ref minute, ref second)) {
                    return DateTime.MinValue;
                }

                return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
            }
        }

        public string Issuer(RelativeDistinguishedName rdn) => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetIssuer(this, rdn));
        public string Subject(RelativeDistinguishedName rdn) => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetSubject(this, rdn));

        public int PublicKeyBitLength => NativeNow.NowCertInfo_GetPublicKeyBitLength(this);
        public string PublicKeyType => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetPublicKeyType(this));

        public string FingerprintSha1 => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetFingerprintSha1(this));
        public string FingerprintSha256 => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetFingerprintSha256(this));

        public int Extensions => NativeNow.NowCertInfo_Extensions(this);
        public int ExtKeyUsage => NativeNow.NowCertInfo_GetExtKeyUsage(this);
        public int ExtPathLength => NativeNow.NowCertInfo_GetExtPathLength(this);
        public bool ExtIsCA => NativeNow.NowCertInfo_GetExtIsCA(this);
        public bool IsCA => NativeNow.NowCertInfo_GetIsCA(this);

        /// <summary>
        /// The native count is converted with ToUInt32, while the index getter below takes an int,
        /// so a loop runs its counter from 0 to count minus 1 and casts it; ExtExKeyUsageCount
        /// pairs with ExtExKeyUsagePurpose the same way.
        /// </summary>
        public UInt32 ExtSubjectAltNameCount => NativeNow.NowCertInfo_GetExtSubjectAltNameCount(this).ToUInt32();
        public string ExtSubjectAltName(int index) => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetExtSubjectAltName(this, index));

        public UInt32 ExtExKeyUsageCount => NativeNow.NowCertInfo_GetExtExKeyUsageCount(this).ToUInt32();
        public string ExtExKeyUsagePurpose(int index) => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetExtExKeyUsagePurpose(this, index));

        public string Json => WaykMarshaller.GetUtf8String(NativeNow.NowCertInfo_GetJson(this));

        /// <summary>
        /// The file name exists as UTF-8 only for the duration of the call, and the returned flag
        /// is the native result.
        /// </summary>
        public bool NowCertInfo_WriteFile(string filename) {
            using (NativeUtf8String nativeFilename = filename) {
                return NativeNow.NowCertInfo_WriteFile(this, nativeFilename);
            }
        }

        /// <summary>
        /// Frees the native object through this wrapper before the base cleanup runs, so the native
        /// call still receives the wrapper in its intact state.
        /// </summary>
        public override void Dispose() {
            NativeNow.NowCertInfo_Free(this);
            base.Dispose();
        }
    }
}
