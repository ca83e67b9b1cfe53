/*
 * Declares native calls for showing and checking certificates. It has a Windows CryptUI dialog
 * that displays one, plus functions from the library in NativeNow.LibName. These fetch a store,
 * read a certificate's raw data, verify a certificate for a hostname and port, and add an
 * exception. Get returns the store pointer that VerifyCert and AddException take first, while
 * Release takes no arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowCert
    {
        /// <summary>
        /// Mirrors the Win32 structure field for field. By Win32 convention, dwSize must hold
        /// Marshal.SizeOf of this struct before the call, and the bool fields marshal as 4-byte
        /// BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPTUI_VIEWCERTIFICATE_STRUCT
        {
            public int dwSize;
            public IntPtr hwndParent;
            public int dwFlags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szTitle;
            public IntPtr pCertContext;
            public IntPtr rgszPurposes;
            public int cPurposes;
            public IntPtr pCryptProviderData;
            public bool fpCryptProviderDataTrustedUsage;
            public int idxSigner;
            public int idxCert;
            public bool fCounterSigner;
            public int idxCounterSigner;
            public int cStores;
            public IntPtr rghStores;
            public int cPropSheetPages;
            public IntPtr rgPropSheetPages;
            public int nStartPage;
        }

        /// <summary>
        /// With SetLastError = true, the Win32 error code survives a false return and is read with
        /// Marshal.GetLastWin32Error. CharSet.Auto selects the Unicode entry point on Windows,
        /// consistent with the LPWStr title.
        /// </summary>
        [DllImport("CryptUI.dll",
        CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool CryptUIDlgViewCertificate(ref CRYPTUI_VIEWCERTIFICATE_STRUCT pCertViewInfo, ref bool pfPropertiesChanged);

        /// <summary>
        /// Returns an IntPtr and also writes a second pointer through data, so the caller gets
        /// both.
        /// </summary>
        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowCert_GetRawData")]
        public static extern IntPtr GetRawData(IntPtr cert, ref IntPtr data);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowCertStore_Get")]
        public static extern IntPtr Get();

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowCertStore_VerifyCert")]
        public static extern int VerifyCert(IntPtr store, IntPtr cert, [MarshalAs(UnmanagedType.LPStr)]string hostname, int port);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowCertStore_Release")]
        public static extern void Release();

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowCertStore_AddException")]
        public static extern int AddException(IntPtr store, IntPtr cert, [MarshalAs(UnmanagedType.LPStr)]string hostname, int port);
    }
}
