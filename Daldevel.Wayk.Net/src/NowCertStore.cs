/*
 * Exposes one process-wide native certificate store, obtained on first use of Instance. Through
 * it, hostname-bound certificate exceptions are added and certificates are checked, and both calls
 * return the native integer result unchanged.
 */
using System.Security.Cryptography.X509Certificates;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowCertStore : NowObject {

        private static NowCertStore instance;

        public static NowCertStore Instance => instance ?? (instance = new NowCertStore());

        private NowCertStore() : base(NativeNow.NowCertStore_Get()) { }

        /// <summary>
        /// Pairs the NowCertStore_Get taken in the constructor with NowCertStore_Release. The
        /// static field keeps the instance reachable, so this finalizer doesn't run while the
        /// program holds it.
        /// </summary>
        ~NowCertStore() {
            NativeNow.NowCertStore_Release();
        }

        public int AddException(System.IntPtr cert, string hostname) {
            using (NativeUtf8String nativeHostname = hostname) {
                return NativeNow.NowCertStore_AddException(this, cert, nativeHostname);
            }
        }

        public int VerifyCert(System.IntPtr cert, string hostname) {
            using (NativeUtf8String nativeHostname = hostname) {
                return NativeNow.NowCertStore_VerifyCert(this, cert, nativeHostname);
            }
        }
    }
}
