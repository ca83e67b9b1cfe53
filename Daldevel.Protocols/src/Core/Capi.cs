/*
 * Finds smart card keys and certificates on Windows through the smart card API and CNG.
 * ListReaders asks winscard for the reader names. For each reader, OpenProvider opens the smart
 * card key storage provider and points it at that reader, and CheckProvider then collects keys
 * from the card's certificate store and from its enumerated raw keys. GetKeys sorts what it
 * gathers and appends it to the caller's list, while GetCertificates only copies certificates.
 * Provider and key failures are logged through upper and skipped; reader listing failures throw.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Protocols.Core
{
    [SupportedOSPlatform("windows")]
    class Capi
    {
        private const int ERROR_SUCCESS = 0;
        private const string MS_SMART_CARD_KEY_STORAGE_PROVIDER = "Microsoft Smart Card Key Storage Provider";
        /// <summary>
        /// Suppresses any CNG user interface, such as PIN prompts, on each NCrypt call that passes
        /// it.
        /// </summary>
        private const int NCRYPT_SILENT_FLAG = 0x40;
        /// <summary>
        /// Property name whose value is a handle to the card's certificate store.
        /// </summary>
        private const string NCRYPT_USER_CERTSTORE_PROPERTY = "SmartCardUserCertStore";
        /// <summary>
        /// Returned by NCryptEnumKeys once every key has been listed; it ends the key loop in
        /// CheckProvider.
        /// </summary>
        private const int NTE_NO_MORE_ITEMS = unchecked((int)0x8009002A);
        /// <summary>
        /// Establishes the winscard context in user scope.
        /// </summary>
        private const uint SCARD_SCOPE_USER = 0;

        /// <summary>
        /// Receives all log output, supplies VerboseLevel and is passed on to certificate parsing.
        /// </summary>
        private readonly Upper upper;

        /// <summary>
        /// Layout of the CNG RSA key blob header: Magic identifies the blob type, and the cb fields
        /// give the byte lengths of the values that follow it.
        /// </summary>
        public struct BCRYPT_RSAKEY_BLOB
        {
            public UInt32 Magic;
            public int BitLength;
            public int cbPublicExp;
            public int cbModulus;
            public int cbPrime1;
            public int cbPrime2;
        }

        [DllImport("winscard.dll", EntryPoint=("SCardEstablishContext"))]
        private static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        /// <summary>
        /// Wide-char entry point. Reader names come back as one buffer of null-terminated strings,
        /// ending with an extra null.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Unicode, EntryPoint = ("SCardListReadersW"))]
        internal static extern int SCardListReaders(IntPtr hContext, string mszGroups, char[] mszReaders, ref uint pcchReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardReleaseContext")]
        private static extern int SCardReleaseContext(IntPtr phContext);

        /// <summary>
        /// Marshalled layout of the key name record that NCryptEnumKeys returns; both strings are
        /// read from unmanaged wide-char pointers.
        /// </summary>
        public struct NCryptKeyName
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszAlgid;
            public uint dwLegacyKeySpec;
            public uint dwFlags;
        }

        public struct NCryptProviderName
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszComment;
        }

        /// <summary>
        /// ppEnumState holds the position between calls, and ppKeyName receives a new record on
        /// each call; both must be released with NCryptFreeBuffer.
        /// </summary>
        [DllImport("ncrypt.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern int NCryptEnumKeys(IntPtr hProvider, string? pszScope,
            ref IntPtr ppKeyName, ref IntPtr ppEnumState, uint dwFlags);

        [DllImport("ncrypt.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern int NCryptEnumStorageProviders(
            ref uint pdwProviderCount,
            ref IntPtr ppProviderList,
            uint dwFlags);

        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern int NCryptExportKey(IntPtr hKey, IntPtr hExportKey, string pszBlobType, IntPtr pParameterList, [Out] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern int NCryptFreeBuffer(IntPtr pvInput);

        [DllImport("Ncrypt.dll",ExactSpelling = true, SetLastError = true)]
        internal static extern int NCryptFreeObject(IntPtr hObject);

        /// <summary>
        /// pbOutput is declared as an out IntPtr, so a property whose value is a handle lands
        /// directly in it when cbOutput is the pointer size.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern int NCryptGetProperty(IntPtr hObject, string pszProperty, out IntPtr pbOutput, int cbOutput, out int pcbResult, int dwFlags);

        [DllImport("Ncrypt.dll",ExactSpelling = true,CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int NCryptOpenKey(IntPtr hProvider, out IntPtr hKey, [MarshalAs(UnmanagedType.LPWStr)] string szKeyName, int legacykeyspec, int flags);
 
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern int NCryptOpenStorageProvider(out IntPtr phProvider, string pszProviderName, uint dwFlags);

        /// <summary>
        /// cbInput is a byte count, so a wide string needs two bytes per char plus the terminator.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        internal static extern unsafe int NCryptSetProperty(IntPtr hObject, string pszProperty, char* pbInput, uint cbInput, uint dwFlags);

        public Capi(Upper upper) {
            this.upper = upper;
        }

        /// <summary>
        /// Adds each key it can parse from one reader: first a CapiKey per certificate in the
        /// card's store, then one per raw key the provider enumerates. Failures are logged. The
        /// provider handle and the enumeration buffers are released on every exit path, including
        /// the early return on an enumeration error.
        /// </summary>
        private void CheckProvider(string provider, string reader, List<CapiKey> keys)
        {
            IntPtr hProvider = OpenProvider(provider, reader);
            // OpenProvider has already logged the failure.
            if (hProvider == IntPtr.Zero)
            {
                return;
            }
            try
            {

                int result;
                IntPtr h;
                int resultLength;
                // Reads the store handle straight into h. A nonzero result means the card exposes
                // no store; that is logged, and the raw-key pass still runs.
                result = Capi.NCryptGetProperty(hProvider, Capi.NCRYPT_USER_CERTSTORE_PROPERTY, out h, Marshal.SizeOf(typeof(IntPtr)), out resultLength, Capi.NCRYPT_SILENT_FLAG);
                if (result == 0)
                {
                    using X509Store store = new X509Store(h);
                    foreach (X509Certificate2 cert in store.Certificates)
                    {
                        ParseCertificate(cert, provider, keys);
                    }
                }
                else
                {
                    upper.LogMessage($"No certificate store found for CAPI provider: {provider}/{reader}, {Win32.GetError(result)}");
                }

                // Enumeration state shared by all NCryptEnumKeys calls; it is freed once after the
                // loop, not per key.
                IntPtr zero = IntPtr.Zero;
                try
                {
                    while (true)
                    {
                        // Reset on each pass so the finally block frees only the record returned
                        // by this call.
                        IntPtr ppKeyName = IntPtr.Zero;
                        try
                        {
                            result = Capi.NCryptEnumKeys(hProvider, null, ref ppKeyName, ref zero, Capi.NCRYPT_SILENT_FLAG);
                            if (result == Capi.NTE_NO_MORE_ITEMS)
                            {
                                break;
                            }
                            if (result != 0)
                            {
                                upper.LogMessage($"Error enumerating keys for CAPI provider: {provider}/{reader}, {Win32.GetError(result)}");
                                // Ends the scan for this reader but keeps the keys found so far;
                                // the finally blocks still free the buffers and the provider.
                                return;
                            }
                            // Opens the key by name through the same provider so that its public
                            // part can be read.
                            Capi.NCryptKeyName structure = Marshal.PtrToStructure<Capi.NCryptKeyName>(ppKeyName);
                            using CngKey cngKey = CngKey.Open(structure.pszName, new CngProvider(provider));

                            ParseRawKey(cngKey, provider, keys);

                        }
                        finally
                        {
                            if (ppKeyName != IntPtr.Zero)
                            {
                                Capi.NCryptFreeBuffer(ppKeyName);
                            }
                        }
                    }

                }
                finally
                { 
                    if (zero != IntPtr.Zero) {
                        Capi.NCryptFreeBuffer(zero);
                    }
                }
            }
            finally
            {
                Capi.NCryptFreeObject(hProvider);
            }
        }

        /// <summary>
        /// Copies each certificate from each reader's card store into certificates. ListReaders
        /// errors propagate, while store errors are logged.
        /// </summary>
        public void GetCertificates(List<X509Certificate2> certificates)
        {
            foreach(String reader in ListReaders())
            {
                GetCertificates(Capi.MS_SMART_CARD_KEY_STORAGE_PROVIDER, reader, certificates);
            }
        }
        private void GetCertificates(string provider, string reader, List<X509Certificate2> certificates)
        {
            IntPtr hProvider = OpenProvider(provider, reader);
            if (hProvider == IntPtr.Zero)
            {
                return;
            }
            try
            {
                int result;
                IntPtr h;
                int resultLength;
                result = Capi.NCryptGetProperty(hProvider, Capi.NCRYPT_USER_CERTSTORE_PROPERTY, out h, Marshal.SizeOf(typeof(IntPtr)), out resultLength, Capi.NCRYPT_SILENT_FLAG);
                if (result == 0)
                {
                    using X509Store store = new X509Store(h);
                    foreach (X509Certificate2 cert in store.Certificates)
                    {
                        certificates.Add(cert);
                    }
                    // Returning from inside try still runs the finally, so the provider handle is
                    // freed.
                    return;
                }
                else
                {
                    upper.LogMessage("No certificate store found (CAPI) " + Win32.GetError(result));
                }
                
            }
            finally
            {
                Capi.NCryptFreeObject(hProvider);
            }
        }

        /// <summary>
        /// Collects keys from every reader into a temporary list, sorts them by CapiKey's own
        /// ordering and appends them in one step, so keys from all readers end up ordered together.
        /// </summary>
        public void GetKeys(List<PublicKey> keys)
        {
            List<CapiKey> raw = new List<CapiKey>();
            string[] readers = ListReaders();
            foreach (string reader in readers)
            {
                // Reader names are logged only above verbose level 1.
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose("Checking reader: " + reader);
                }
                CheckProvider(Capi.MS_SMART_CARD_KEY_STORAGE_PROVIDER, reader, raw);
            }
            raw.Sort();
            keys.AddRange(raw);
        }

        /// <summary>
        /// Gets reader names with a two-call pattern: the first call reports the buffer length in
        /// chars, and the second fills the buffer. The context is released in finally whether the
        /// method returns or throws.
        /// </summary>
        private static string[] ListReaders()
        {
            int establishResult = SCardEstablishContext(Capi.SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out var phContext);
            if (establishResult != 0)
            {
                throw new Exception($"Failed establishing SCard context: {establishResult:X}");
            }

            try
            {
                uint pcchReaders = 0;

                // Figure out how big our list is
                int rv = SCardListReaders(phContext, null, null, ref pcchReaders);
                if (rv != 0) { 
                    // This specific code is treated as an empty reader list rather than an error.
                    if (rv == -2146435026)
                    {
                        return Array.Empty<string>();
                    }
                    throw new Exception($"Failed SCard reader allocation: {rv:X}");
                }

                // Allocate the result buffer
                char[] mszReaders = new char[pcchReaders];

                // Request list again - check for empty list
                rv = SCardListReaders(phContext, null, mszReaders, ref pcchReaders);
                if (rv != 0) {
                    if (rv == -2146435026)
                    {
                        return Array.Empty<string>();
                    }
                    throw new Exception($"Failed SCard reader listing: {rv:X}");
                }

                // parse result
                List<string> result = new List<string>();
                // Splits the buffer at each null. Example: for A, null, B, null, null it adds "A"
                // at i=1 and "B" at i=3; at i=4 the null sits where the next name would start,
                // which marks the end.
                int start = 0;
                for (int i = 0; i < mszReaders.Length; i++)
                {
                    if (mszReaders[i] == '\0')
                    {
                        if (i == start)
                        {
                            break;
                        }
                        result.Add(new string(mszReaders, start, i - start));
                        start = i + 1;
                    }

                }

                return result.ToArray();
            }
            finally
            {
                SCardReleaseContext(phContext);
            }
        }

        public void Open()
        {

        }

        /// <summary>
        /// Returns a provider handle bound to reader, or IntPtr.Zero after logging. The caller owns
        /// a nonzero handle and must free it with NCryptFreeObject.
        /// </summary>
        private unsafe IntPtr OpenProvider(string provider, string reader)
        {
            int retval = Capi.NCryptOpenStorageProvider(out IntPtr hProvider, provider, Capi.NCRYPT_SILENT_FLAG);
            if (retval != 0)
            {
                upper.LogMessage("Unable to open CAPI provider: " + provider + ", " + Win32.GetError(retval));
                return IntPtr.Zero;
            }

            // Pinning gives a pointer to the string's chars, which the runtime keeps
            // null-terminated, so the byte count includes the terminator. Example: an 8-char name
            // gives (8 + 1) * 2 = 18 bytes.
            fixed(char* ptr = reader)
            {
                Capi.NCryptSetProperty(hProvider, "SmartCardReader", ptr, (uint)((reader.Length + 1) * 2),0);
            }
            return hProvider;
        }


        /// <summary>
        /// Builds a key from the certificate's DER encoding and keeps the certificate with it. A
        /// parse failure is logged with the friendly name, and that certificate is skipped.
        /// </summary>
        private void ParseCertificate(X509Certificate2 cert, string provider, List<CapiKey> keys)
        {
            try
            {
                PublicKey key = PublicKey.PublicFromDer(cert.RawDataMemory.Span, upper: upper);
                keys.Add(new CapiKey(key, cert, provider));
            }
            catch (Exception ex)
            {
                upper.LogMessage("Unable to add certificate: " + cert.FriendlyName + ", " + ex.Message);
            }
        }

        /// <summary>
        /// Only RSA keys are accepted. Any other algorithm throws into the catch below, so it is
        /// logged and skipped rather than stopping the scan.
        /// </summary>
        private void ParseRawKey(CngKey cngKey, string provider, List<CapiKey> keys)
        {
            try
            {
                CapiKey key;
                if (cngKey.Algorithm == CngAlgorithm.Rsa)
                {
                    // Passing false exports only the public modulus and exponent, so no private
                    // material is requested from the card.
                    RSAParameters parameters = new RSACng(cngKey).ExportParameters(false);

                    key = new CapiKey(RsaKey.From(parameters.Modulus, parameters.Exponent), cngKey.KeyName, provider);

                }
                else
                {
                    throw new Exception($"(CAPI) Unsupported algorithm: {cngKey.Algorithm}");
                }
                keys.Add(key);
            }
            catch (Exception ex)
            {
                upper.LogMessage("Unable to add raw key: " + ex.Message);
            }
        }
    } 
}
