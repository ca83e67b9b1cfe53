/*
 * Exposes the native Wayk API to managed callers as one flat set of static members, so calling
 * code uses the exported names however each call is served. Members take one of two shapes: extern
 * declarations bound to libDaldevelWayk with the cdecl convention, or expression-bodied wrappers
 * that hand the call to a Native* class from Tie.Wayk after adapting the arguments. The adapting
 * is of three kinds: UTF-8 pointers become managed strings through S, numbers are cast between the
 * signed and unsigned types on either side, and enums are cast to integers or back. The class
 * keeps no state; every handle is an opaque IntPtr that native code creates and releases, and the
 * order of calls on it is set by the library. A caller therefore passes the same handle to extern
 * and forwarded members alike, as with a settings handle given to both NowSettings_GetTargetId and
 * NowSettings_GetTargetHostname.
 */
using System;
using System.Runtime.InteropServices;
using Daldevel.Wayk.Net;
using Tie.Wayk;

namespace Daldevel.Wayk.Native
{
    /// <summary>
    /// The entry points of libDaldevelWayk, each under its exported name. Where Tie.Wayk already
    /// declares an entry point in a shape these callers can use, the member forwards to it; the
    /// others are declared here. Strings cross as UTF-8 pointers made by NativeUtf8String, and
    /// bool as the 4-byte BOOL, as in Tie.
    /// </summary>
    public static class NativeNow
    {
        /// <summary>
        /// The name has no file extension, because the runtime adds the platform's prefix and
        /// suffix when it probes for the library. Every extern in this class is bound through this
        /// constant, so changing it retargets all of them at once.
        /// </summary>
        const string Lib = "libDaldevelWayk";
        /// <summary>
        /// Every DllImport here uses this alias, so it must match how the native exports are
        /// compiled. On 32-bit x86 a mismatch corrupts the stack on return; on x64 the runtime
        /// ignores the setting, because that platform has a single convention.
        /// </summary>
        const CallingConvention Cdecl = CallingConvention.Cdecl;

        /// <summary>
        /// Tie takes strings where these callers pass UTF-8 pointers: a null pointer stays null.
        /// </summary>
        static string S(IntPtr utf8) => Marshal.PtrToStringUTF8(utf8);

        // Access control
        public static bool NowAccessControl_CanEnable(IntPtr access, ushort id) => NativeNowAccess.CanEnable(access, id);
        /// <summary>
        /// Both unsigned arguments are cast to int before Tie sees them. In the default unchecked
        /// context the bit pattern is kept, so a reason of 0x80000001 arrives as -2147483647 rather
        /// than throwing.
        /// </summary>
        public static IntPtr NowAccessControl_GetReasonText(uint id, uint reason) => NativeNowAccess.GetReasonText((int)id, (int)reason);
        /// <summary>
        /// Returns Tie's bool unchanged; nothing here turns a status code into a boolean.
        /// </summary>
        public static bool NowAccessControl_IsEnabled(IntPtr access, ushort id) => NativeNowAccess.IsEnabled(access, id);
        /// <summary>
        /// The name, function and param pointers reach the library untouched. If function comes
        /// from Marshal.GetFunctionPointerForDelegate, the delegate has to stay referenced for as
        /// long as the library may call it; otherwise the garbage collector can reclaim it and
        /// leave the pointer dangling.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowAccessControl_RegisterCallback(IntPtr access, IntPtr name, IntPtr function, IntPtr param);
        /// <summary>
        /// The id is the same ushort that CanEnable and IsEnabled take, and the timeout is passed
        /// as a signed int. The int result is the library's status code, returned without
        /// interpretation.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowAccessControl_SendRequest(IntPtr access, ushort id, int timeout);
        /// <summary>
        /// Maps the exported NowShared_ name onto Tie's GetAccess, which takes the sharee handle.
        /// The access handle it returns is the one the NowAccessControl_ members above expect.
        /// </summary>
        public static IntPtr NowShared_GetAccessControl(IntPtr sharee) => NativeNowAccess.GetAccess(sharee);

        // Analytics, crash reporter, diagnostics
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowAnalytics_Flush();
        /// <summary>
        /// Analytics has no handle of its own: Init takes a settings pointer, while Flush and
        /// Release take no arguments, so they act on state kept inside the library.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowAnalytics_Init(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowAnalytics_Release();
        /// <summary>
        /// Both paths cross as raw pointers. autoUpload is marshaled with the same four-byte
        /// convention as the other bool parameters in this class.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCrashReporter_Init(IntPtr handlerPath, IntPtr diagnosticPath, bool autoUpload);
        /// <summary>
        /// Releases a handle made by NowDiagnostics_New; after this call the pointer must not be
        /// passed to the other NowDiagnostics_ members.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowDiagnostics_Free(IntPtr diagnostics);
        /// <summary>
        /// The int result is passed back as the library returned it; no translation happens here.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowDiagnostics_Generate(IntPtr diagnostics);
        /// <summary>
        /// Returns the handle that SetOutputPath, Generate and Free in this block take as their
        /// first argument.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowDiagnostics_New();
        /// <summary>
        /// The path crosses as a raw pointer, so the caller keeps the buffer alive for the duration
        /// of the call.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowDiagnostics_SetOutputPath(IntPtr diagnostics, IntPtr path);

        // Application
        public static IntPtr NowApp_Get() => NativeNowApp.New();
        /// <summary>
        /// This getter and the others below it return raw pointers that this class never converts;
        /// the caller reads them, for example with Marshal.PtrToStringUTF8 as S does.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetBookmarkPath(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetConfigFile(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetDataPath(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetDiagnosticsPath(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetDownloadPath(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetLanguagePath(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetLicense(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetLicenseToken(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetLogFile(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetLogPath(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetRegistrationSerial(IntPtr app);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowApp_GetUpdatePath(IntPtr app);
        /// <summary>
        /// The app handle is the one obtained from NowApp_Get above, which forwards to Tie's
        /// NativeNowApp.New.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowApp_IsEnterpriseVersion(IntPtr app);
        /// <summary>
        /// Returns the library's int status unchanged; callers compare it themselves.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowApp_LoadLicense(IntPtr app);
        /// <summary>
        /// Takes no handle: Tie's NativeNowApp.Release is parameterless, so the release acts on the
        /// instance inside Tie rather than on a pointer supplied here.
        /// </summary>
        public static void NowApp_Release() => NativeNowApp.Release();
        /// <summary>
        /// Unlike the auth setters, the path is not converted to a string; the UTF-8 pointer goes
        /// straight to the library.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowApp_SetDownloadPath(IntPtr app, IntPtr path);

        // Authentication and password-free pairing
        public const byte NOW_AUTH_TYPE_PFP = (byte)NowAuthType.NOW_AUTH_TYPE_PFP;
        /// <summary>
        /// These constants are cast from Tie's enum at compile time. Because they are const, their
        /// values are copied into every assembly that uses them, so a change in Tie's enum reaches
        /// callers only when those callers are recompiled. A constant cast that does not fit in a
        /// byte is a compile error, not a silent truncation.
        /// </summary>
        public const byte NOW_AUTH_TYPE_PASSWORD = (byte)NowAuthType.NOW_AUTH_TYPE_PASSWORD;
        /// <summary>
        /// Same pattern as the two constants above; all three are bytes so that they compare
        /// directly with the result of NowAuth_GetType.
        /// </summary>
        public const byte NOW_AUTH_TYPE_TASKIN = (byte)NowAuthType.NOW_AUTH_TYPE_TASKIN;
        /// <summary>
        /// Forwards the handle to Tie unchanged; this member makes no null check of its own.
        /// </summary>
        public static void NowAuth_Free(IntPtr auth) => NativeNowAuth.Free(auth);
        /// <summary>
        /// Like the other bool-returning externs, the native four-byte value is turned into a
        /// managed bool by the marshaler.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowAuth_GetAutomaticLogin(IntPtr auth);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowAuth_GetPassword(IntPtr auth);
        /// <summary>
        /// Returns the password-free-pairing handle that the NowPfp_ members below take.
        /// </summary>
        public static IntPtr NowAuth_GetPfp(IntPtr auth) => NativeNowAuth.GetPfp(auth);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowAuth_GetRememberPassword(IntPtr auth);
        /// <summary>
        /// Returns a raw byte that can be compared with the NOW_AUTH_TYPE_ constants above or
        /// passed to NowCredStore_NowAuthTypeToCredStoreType.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowAuth_GetType(IntPtr auth);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowAuth_GetUsername(IntPtr auth);
        /// <summary>
        /// Forwards the auth handle untouched. Any setup work is done inside Tie, not here.
        /// </summary>
        public static void NowAuth_Init(IntPtr auth) => NativeNowAuth.Init(auth);
        /// <summary>
        /// The enum is cast to int because that is the form Tie's IsSupported takes; an
        /// out-of-range enum value passes through unchecked.
        /// </summary>
        public static bool NowAuth_IsSupported(IntPtr auth, NowAuthType type) => NativeNowAuth.IsSupported(auth, (int)type);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowAuth_RegisterCallback(IntPtr auth, IntPtr name, IntPtr function, IntPtr param);
        /// <summary>
        /// Returns the library's bool, whereas the managed setters in this group return nothing.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowAuth_SetAutomaticLogin(IntPtr auth, bool value);
        /// <summary>
        /// S converts the UTF-8 pointer to a managed string before Tie sees it, so a null pointer
        /// reaches Tie as a null string rather than an empty one.
        /// </summary>
        public static void NowAuth_SetPassword(IntPtr auth, IntPtr password) => NativeNowAuth.SetPassword(auth, S(password));
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowAuth_SetRememberPassword(IntPtr auth, bool value);
        /// <summary>
        /// Passing one of the byte NOW_AUTH_TYPE_ constants selects this overload by exact match;
        /// the byte is widened implicitly to whatever parameter type Tie's SetType declares.
        /// </summary>
        public static void NowAuth_SetType(IntPtr auth, byte type) => NativeNowAuth.SetType(auth, type);
        /// <summary>
        /// The enum overload casts to int first. Both overloads end in the same Tie method, so the
        /// resulting type number is the same either way.
        /// </summary>
        public static void NowAuth_SetType(IntPtr auth, NowAuthType type) => NativeNowAuth.SetType(auth, (int)type);
        /// <summary>
        /// Converted through S, like SetPassword, so null in gives null to Tie.
        /// </summary>
        public static void NowAuth_SetUsername(IntPtr auth, IntPtr username) => NativeNowAuth.SetUsername(auth, S(username));
        /// <summary>
        /// Exposes the sharee's auth handle under a NowSharee_ name even though the call is served
        /// by NativeNowAuth.
        /// </summary>
        public static IntPtr NowSharee_GetAuth(IntPtr sharee) => NativeNowAuth.GetAuth(sharee);
        /// <summary>
        /// Returns Tie's pointer unchanged; this class does not read the question text.
        /// </summary>
        public static IntPtr NowPfp_GetQuestion(IntPtr pfp) => NativeNowPfp.GetQuestion(pfp);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowPfp_RegisterCallback(IntPtr pfp, IntPtr name, IntPtr function, IntPtr param);
        /// <summary>
        /// Answer, friendly name and friendly text all go through S, so each needs a UTF-8 pointer
        /// or null.
        /// </summary>
        public static void NowPfp_SetAnswer(IntPtr pfp, IntPtr answer) => NativeNowPfp.SetAnswer(pfp, S(answer));
        public static void NowPfp_SetFriendlyName(IntPtr pfp, IntPtr name) => NativeNowPfp.SetFriendlyName(pfp, S(name));
        public static void NowPfp_SetFriendlyText(IntPtr pfp, IntPtr text) => NativeNowPfp.SetFriendlyText(pfp, S(text));

        // Bookmarks
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmarkList_Append(ref IntPtr head, IntPtr bookmark);
        /// <summary>
        /// Searches from the given head; the id crosses as a raw pointer.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowBookmarkList_FindById(IntPtr head, IntPtr id);
        /// <summary>
        /// Also takes the head by reference, so the library can write to the caller's variable
        /// while it frees the list.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmarkList_Free(ref IntPtr head);
        /// <summary>
        /// Returns a list head built from the file at path; that head is what Append, FindById,
        /// Save, SortByAlpha and Free take.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowBookmarkList_Load(IntPtr path);
        /// <summary>
        /// flags is passed through as a plain uint; no enum for it appears in this class.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowBookmarkList_Save(IntPtr head, IntPtr path, uint flags);
        /// <summary>
        /// The head is passed by reference because sorting can put a different node first; callers
        /// must keep using the variable they passed in, not a copy made before the call.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmarkList_SortByAlpha(ref IntPtr head);
        /// <summary>
        /// Takes both the bookmark and a path, which is where the per-bookmark Save below also
        /// writes.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmark_Delete(IntPtr bookmark, IntPtr path);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmark_Free(IntPtr bookmark);
        /// <summary>
        /// The guid pointer is supplied by the caller, and an IntPtr is returned; this class does
        /// not relate the two.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowBookmark_GetId(IntPtr bookmark, IntPtr guid);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowBookmark_GetLabel(IntPtr bookmark);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowBookmark_GetTargetId(IntPtr bookmark);
        /// <summary>
        /// Writes through the caller's guid pointer and reports success as a bool.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowBookmark_GetUniqueId(IntPtr bookmark, IntPtr guid);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowBookmark_New();
        /// <summary>
        /// Walking the list means starting at the head and calling this repeatedly, feeding each
        /// result back in.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowBookmark_Next(IntPtr bookmark);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowBookmark_Save(IntPtr bookmark, IntPtr path);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmark_SetLabel(IntPtr bookmark, IntPtr label);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmark_SetTargetId(IntPtr bookmark, IntPtr targetId);
        /// <summary>
        /// in passes the Guid by reference but read-only on the managed side, so the library
        /// receives a pointer to the caller's 16-byte value without a copy being made here.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowBookmark_SetUniqueId(IntPtr bookmark, in Guid uniqueId);
        /// <summary>
        /// targetId is a caller-owned buffer whose capacity is given in size; uniqueId and url are
        /// raw pointers.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowClientData_RetrieveTargetId(IntPtr uniqueId, IntPtr url, IntPtr targetId, int size);

        // Command line
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowCLI_Free(IntPtr cli);
        /// <summary>
        /// argv is a single pointer, so the caller builds the native array of argument pointers
        /// itself and passes argc as its length.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCLI_New(int argc, IntPtr argv);
        /// <summary>
        /// Returns the library's int result without interpretation.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCLI_Process(IntPtr cli);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCLI_RegisterCallback(IntPtr cli, IntPtr name, IntPtr function, IntPtr param);

        // Capabilities
        public static IntPtr NowCapabilities_GetInputActionDef(IntPtr capabilities, NowInputAction code) => NativeNowCapabilities.GetInputActionDef(capabilities, (ushort)code);
        /// <summary>
        /// The capset name crosses as a raw pointer, unlike GetInputActionDef just above, which
        /// casts an enum code to ushort.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCapabilities_GetRemoteCapset(IntPtr capabilities, IntPtr name);

        // Certificates
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertInfo_Extensions(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowCertInfo_Free(IntPtr certInfo);
        /// <summary>
        /// The count comes back as UIntPtr (a native size), while GetExtExKeyUsagePurpose takes an
        /// int index, so callers convert; for example a count of 3 is read with ToUInt32() and
        /// indexed with 0, 1 and 2.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern UIntPtr NowCertInfo_GetExtExKeyUsageCount(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetExtExKeyUsagePurpose(IntPtr certInfo, int index);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCertInfo_GetExtIsCA(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertInfo_GetExtKeyUsage(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertInfo_GetExtPathLength(IntPtr certInfo);
        /// <summary>
        /// Same pairing as the key-usage purposes: the index is int while GetExtSubjectAltNameCount
        /// returns UIntPtr.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetExtSubjectAltName(IntPtr certInfo, int index);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern UIntPtr NowCertInfo_GetExtSubjectAltNameCount(IntPtr certInfo);
        /// <summary>
        /// Both fingerprint getters return raw pointers; this class does no formatting of them.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetFingerprintSha1(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetFingerprintSha256(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCertInfo_GetIsCA(IntPtr certInfo);
        /// <summary>
        /// The enum is marshaled by value as its underlying integer, selecting which component of
        /// the issuer name to return.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetIssuer(IntPtr certInfo, RelativeDistinguishedName rdn);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetJson(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertInfo_GetPublicKeyBitLength(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetPublicKeyType(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetSerialNumber(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetSignatureAlgorithm(IntPtr certInfo);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetSignatureValue(IntPtr certInfo);
        /// <summary>
        /// Takes the same RelativeDistinguishedName selector as GetIssuer, applied to the subject.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_GetSubject(IntPtr certInfo, RelativeDistinguishedName rdn);
        /// <summary>
        /// Because these are ref and not out, C# requires every variable to be assigned before the
        /// call, typically with zero; the library writes the six date and time parts through them
        /// and returns a bool.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCertInfo_GetValidityNotAfter(IntPtr certInfo, ref int year, ref int month, ref int day, ref int hour, ref int minute, ref int second);
        /// <summary>
        /// Same six ref parts as NotAfter, for the start of the validity period.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCertInfo_GetValidityNotBefore(IntPtr certInfo, ref int year, ref int month, ref int day, ref int hour, ref int minute, ref int second);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertInfo_GetVersion(IntPtr certInfo);
        /// <summary>
        /// Takes a handle from NowCertInfo_New and a cert handle; the int status tells whether the
        /// getters above have anything to read.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertInfo_Init(IntPtr certInfo, IntPtr cert);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCertInfo_New();
        /// <summary>
        /// The filename crosses as a raw pointer; the result is a bool, not a status code.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCertInfo_WriteFile(IntPtr certInfo, IntPtr filename);
        /// <summary>
        /// store is the handle returned by NowCertStore_Get; cert and hostname are raw pointers.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertStore_AddException(IntPtr store, IntPtr cert, IntPtr hostname);
        /// <summary>
        /// Unlike NowCredStore_Get, which is an extern, the cert store is obtained through Tie.
        /// </summary>
        public static IntPtr NowCertStore_Get() => NativeNowCert.Get();
        /// <summary>
        /// Takes no handle, mirroring Get, so it releases the store held inside Tie.
        /// </summary>
        public static void NowCertStore_Release() => NativeNowCert.Release();
        /// <summary>
        /// Shares its argument list with AddException and returns an int code.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCertStore_VerifyCert(IntPtr store, IntPtr cert, IntPtr hostname);
        /// <summary>
        /// data is forwarded by reference, so whatever Tie writes into it lands in the caller's
        /// variable, alongside the IntPtr result.
        /// </summary>
        public static IntPtr NowCert_GetRawData(IntPtr cert, ref IntPtr data) => NativeNowCert.GetRawData(cert, ref data);

        // Chat, clipboard, remote execution and file transfer channels
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowChat_GetRemoteFriendlyName(IntPtr chat);
        /// <summary>
        /// text is a raw pointer; flags is a plain int.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowChat_SendText(IntPtr chat, IntPtr text, int flags);
        /// <summary>
        /// Goes through S and returns Tie's int unchanged.
        /// </summary>
        public static int NowChat_SetFriendlyName(IntPtr chat, IntPtr name) => NativeNowChat.SetFriendlyName(chat, S(name));
        /// <summary>
        /// Returns an int for the clipboard channel's event handle, which GetEventHandle returns as
        /// an IntPtr.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowClipboardChannel_CheckEventHandle(IntPtr channel);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowClipboardChannel_GetEventHandle(IntPtr channel);
        /// <summary>
        /// Start and Stop forward the channel handle to Tie with no added checks.
        /// </summary>
        public static void NowClipboardChannel_Start(IntPtr channel) => NativeNowClipboard.Start(channel);
        public static void NowClipboardChannel_Stop(IntPtr channel) => NativeNowClipboard.Stop(channel);
        /// <summary>
        /// These NowTie_Set*Callback entries take a name and function but no param, unlike the
        /// RegisterCallback members, and return an int rather than a bool.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTie_SetCallback(IntPtr channel, IntPtr name, IntPtr function);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTie_SetChatCallback(IntPtr channel, IntPtr name, IntPtr function);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTie_SetClipboardCallback(IntPtr channel, IntPtr name, IntPtr function);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTie_SetRemoteExecCallback(IntPtr channel, IntPtr name, IntPtr function);
        /// <summary>
        /// Cancel is an extern here, whereas Execute and Stop go through Tie.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowExecChannel_Cancel(IntPtr channel, IntPtr session);
        /// <summary>
        /// session is forwarded by reference so a session handle set by Tie reaches the caller.
        /// </summary>
        public static int NowExecChannel_Execute(IntPtr channel, ref IntPtr session, IntPtr parameters, IntPtr param) => NativeNowExec.Execute(channel, ref session, parameters, param);
        /// <summary>
        /// Returns the raw uint; this class defines no flags type for it.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowExecChannel_GetServerExecStyles(IntPtr channel);
        public static void NowExecChannel_Stop(IntPtr channel) => NativeNowExec.Stop(channel);
        /// <summary>
        /// Cancel, Resume and Suspend forward to Tie, while Create and Retry are externs; all of
        /// them take the same channel and session handles.
        /// </summary>
        public static int NowFileTransferChannel_Cancel(IntPtr channel, IntPtr session) => NativeNowFileTransfer.Cancel(channel, session);
        /// <summary>
        /// out means the managed side never reads the incoming value; the library must write
        /// session before returning.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowFileTransferChannel_Create(IntPtr channel, out IntPtr session, IntPtr filename);
        /// <summary>
        /// The ushort id is the one NowFileTransferSessionContext_GetId returns.
        /// </summary>
        public static IntPtr NowFileTransferChannel_GetSessionById(IntPtr channel, ushort id) => NativeNowFileTransfer.GetSessionById(channel, id);
        public static int NowFileTransferChannel_Resume(IntPtr channel, IntPtr session) => NativeNowFileTransfer.Resume(channel, session);
        /// <summary>
        /// Retry takes the old session's ushort id together with the file name and writes a fresh
        /// session through out.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowFileTransferChannel_Retry(IntPtr channel, out IntPtr session, IntPtr filename, ushort sessionId);
        /// <summary>
        /// Returns Tie's int unchanged, which Start on the clipboard channel does not, since that
        /// one returns void.
        /// </summary>
        public static int NowFileTransferChannel_Start(IntPtr channel) => NativeNowFileTransfer.Start(channel);
        public static void NowFileTransferChannel_Stop(IntPtr channel) => NativeNowFileTransfer.Stop(channel);
        public static int NowFileTransferChannel_Suspend(IntPtr channel, IntPtr session) => NativeNowFileTransfer.Suspend(channel, session);
        public static IntPtr NowFileTransferSessionContext_GetFileName(IntPtr session) => NativeNowFileTransfer.GetFileName(session);
        /// <summary>
        /// Tie's GetFileLength result is cast to ulong. If that value is signed, a negative number
        /// wraps in the default unchecked context, so -1 would become 18446744073709551615.
        /// </summary>
        public static ulong NowFileTransferSessionContext_GetFileSize(IntPtr session) => (ulong)NativeNowFileTransfer.GetFileLength(session);
        public static ushort NowFileTransferSessionContext_GetId(IntPtr session) => NativeNowFileTransfer.GetId(session);
        /// <summary>
        /// Returned directly as ulong, with no cast, unlike GetFileSize above.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern ulong NowFileTransferSessionContext_GetTransferSize(IntPtr session);
        /// <summary>
        /// output is a caller-supplied buffer and no length is passed with it, so the caller
        /// decides how large it is.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowFileTransfer_GetSizeString(ulong size, IntPtr output);
        /// <summary>
        /// Same caller-supplied output buffer as GetSizeString, plus an int level passed through
        /// unchanged.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowFileTransfer_GetTimeString(ulong seconds, IntPtr output, int level);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowFile_Base(IntPtr filename);
        /// <summary>
        /// rate is a handle from NowTransferRate_New; each sample is a plain int.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTransferRate_Add(IntPtr rate, int sample);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowTransferRate_Free(IntPtr rate);
        /// <summary>
        /// count is passed straight to the library; the returned handle goes to Add, Reset and
        /// Free.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowTransferRate_New(int count);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTransferRate_Reset(IntPtr rate);

        // Codec and graphics
        public static void NowCodec_Decode(IntPtr codec, IntPtr dstData, uint dstStep, uint x, uint y, uint width, uint height, IntPtr srcData, uint srcSize, ushort codecId) =>
            NativeNowCodec.Decode(codec, dstData, dstStep, (int)x, (int)y, (int)width, (int)height, srcData, srcSize, codecId);
        /// <summary>
        /// Declared with uint coordinates and passed as is, whereas NowCodec_Decode above casts x,
        /// y, width and height to int before Tie sees them; a coordinate above int.MaxValue
        /// therefore arrives intact here but wraps negative there.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowCodec_DecodeAndRecord(IntPtr codec, IntPtr dstData, uint dstStep, uint x, uint y, uint width, uint height, IntPtr srcData, uint srcSize, ushort codecId);
        /// <summary>
        /// codecId is the same ushort that Decode and DecodeAndRecord take.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCodec_IsSupported(IntPtr codec, ushort codecId);
        public static void NowCodec_Reset(IntPtr codec) => NativeNowCodec.Reset(codec);
        /// <summary>
        /// width and height stay uint here, with no cast, unlike the coordinates in Decode.
        /// </summary>
        public static void NowCodec_SetSize(IntPtr codec, uint width, uint height) => NativeNowCodec.SetSize(codec, width, height);
        /// <summary>
        /// Fetches the codec handle from a sharee; it is that handle the NowCodec_ members take.
        /// </summary>
        public static IntPtr NowSharee_GetCodec(IntPtr sharee) => NativeNowCodec.GetCodec(sharee);
        /// <summary>
        /// Both steps and sizes are signed ints passed through to Tie without conversion.
        /// </summary>
        public static void NowMouse_CopySwapRGB(IntPtr dstData, int dstStep, int width, int height, IntPtr srcData, int srcStep) => NativeNowMouse.CopySwapRGB(dstData, dstStep, width, height, srcData, srcStep);
        /// <summary>
        /// bmpData is forwarded by reference, so a buffer pointer written by Tie reaches the
        /// caller; premultiplied is a managed bool handed to Tie as is.
        /// </summary>
        public static void NowMouse_MakeAlphaFromCursor(ref IntPtr bmpData, ushort width, ushort height, bool premultiplied, IntPtr xorData, uint xorSize, IntPtr andData, uint andSize, int bpp) =>
            NativeNowMouse.MakeAlphaFromCursor(ref bmpData, width, height, premultiplied, xorData, xorSize, andData, andSize, bpp);
        /// <summary>
        /// Exported under a NowTie_ name but served by Tie's CreateCursor.
        /// </summary>
        public static IntPtr NowTie_CreateCursorHandle(IntPtr cursor) => NativeNowTie.CreateCursor(cursor);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowShared_GetSharing(IntPtr sharee);
        /// <summary>
        /// Returns the surface manager handle used by the NowSurfaceManager_ members below.
        /// </summary>
        public static IntPtr NowShared_GetSurfaceManager(IntPtr sharee) => NativeNowSurfaceManager.GetSurfaceManager(sharee);
        /// <summary>
        /// index is a ushort and matches the type of GetSurfaceCount, so indices run below that
        /// count.
        /// </summary>
        public static IntPtr NowSurfaceManager_GetSurface(IntPtr surfaceManager, ushort index) => NativeNowSurfaceManager.GetSurface(surfaceManager, index);
        public static ushort NowSurfaceManager_GetSurfaceCount(IntPtr surfaceManager) => NativeNowSurfaceManager.GetSurfaceCount(surfaceManager);
        public static ushort NowSurfaceManager_GetSurfaceId(IntPtr surfaceManager) => NativeNowSurfaceManager.GetSurfaceId(surfaceManager);
        /// <summary>
        /// Takes both a surface handle and an int index, and writes into a caller buffer named by
        /// name, with no length.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSurfaceManager_GetSurfaceName(IntPtr surfaceManager, IntPtr surface, int index, IntPtr name);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSurfaceManager_IsSelectEnabled(IntPtr surfaceManager);
        /// <summary>
        /// Forwards to Tie's SetSurface; the exported name says Select, the Tie method says Set.
        /// </summary>
        public static int NowSurfaceManager_SelectSurface(IntPtr surfaceManager, ushort index) => NativeNowSurfaceManager.SetSurface(surfaceManager, index);

        // Credential store
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStoreEntry_ClearData(IntPtr store, IntPtr entry, byte type, ref GUID id);
        /// <summary>
        /// data is filled through ref, so the caller allocates the struct and reads its fields
        /// after the call; index is a uint.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowCredStoreEntry_GetData(IntPtr store, IntPtr entry, byte type, uint index, ref NowCredStoreEntryData data);
        /// <summary>
        /// Returns a native-size count for one credential type; GetData takes a uint index, so
        /// callers convert the count down.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern UIntPtr NowCredStoreEntry_GetElementCount(IntPtr store, IntPtr entry, byte type);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCredStoreEntry_GetHostnameEx(IntPtr entry);
        /// <summary>
        /// Walking the entries starts from NowCredStore_GetEntries and repeats this call on each
        /// entry returned.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCredStoreEntry_GetNext(IntPtr entry);
        /// <summary>
        /// password is a caller buffer and size its capacity in UIntPtr form, for example new
        /// UIntPtr(256u); the bool tells whether anything was written.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStoreEntry_GetPasswordEx(IntPtr store, IntPtr entry, byte type, ref GUID id, IntPtr password, UIntPtr size);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStoreEntry_GetUsernameEx(IntPtr store, IntPtr entry, byte type, ref GUID id, IntPtr username, UIntPtr size);
        /// <summary>
        /// Returned as a raw byte rather than a marshaled bool, so the caller compares it with a
        /// numeric value itself.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowCredStoreEntry_HasAutoLoginEx(IntPtr store, IntPtr entry, ref GUID id);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStoreEntry_HasPassword(IntPtr store, IntPtr entry, byte type, ref GUID id);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStoreEntry_SetAutoLogin(IntPtr store, IntPtr entry, byte type, ref GUID id);
        /// <summary>
        /// autoLogin is the only bool parameter among the credential setters; username and password
        /// are raw pointers.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStoreEntry_SetData(IntPtr store, IntPtr entry, byte type, IntPtr username, IntPtr password, bool autoLogin);
        /// <summary>
        /// Creates an entry under hostname and returns its handle.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCredStore_AddEntry(IntPtr store, IntPtr hostname);
        /// <summary>
        /// Returns an int for the entries handle, whereas GetElementCount on a single entry returns
        /// UIntPtr.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowCredStore_GetElementCount(IntPtr entries);
        /// <summary>
        /// An extern, unlike NowCertStore_Get, which goes through Tie.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCredStore_Get();
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCredStore_GetEntries(IntPtr store);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowCredStore_GetEntry(IntPtr store, IntPtr hostname);
        /// <summary>
        /// type is written back through ref, so after the call it holds the kind of credential
        /// found; the two buffers and sizes work as in GetPasswordEx.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStore_GetLoginForHostEx(IntPtr store, IntPtr hostname, ref byte type, IntPtr username, UIntPtr usernameSize, IntPtr password, UIntPtr passwordSize);
        /// <summary>
        /// Same output convention as GetLoginForHostEx, but the lookup key is a GUID by reference
        /// instead of a hostname pointer.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStore_GetLoginForIdEx(IntPtr store, ref GUID id, ref byte type, IntPtr username, UIntPtr usernameSize, IntPtr password, UIntPtr passwordSize);
        /// <summary>
        /// Returns a byte, not a bool, and fills the two caller buffers bounded by their sizes.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowCredStore_GetSharedEntry(IntPtr store, ref GUID key, IntPtr username, UIntPtr usernameSize, IntPtr password, UIntPtr passwordSize);
        /// <summary>
        /// The two converters map between the auth-type bytes, such as the NOW_AUTH_TYPE_ constants
        /// above, and the credential-store type bytes that the NowCredStoreEntry_ members take.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowCredStore_NowAuthTypeToCredStoreType(byte authType);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowCredStore_NowCredStoreTypeToNowAuthType(byte credStoreType);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStore_RegisterCallback(IntPtr store, IntPtr name, IntPtr function, IntPtr param);
        /// <summary>
        /// Takes no handle, so it acts on the store the library returned from NowCredStore_Get.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowCredStore_Release();
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStore_Save(IntPtr store);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowCredStore_SetSharedEntry(IntPtr store, ref GUID key, byte type, IntPtr username, IntPtr password);

        // Den (relay server) and its OAuth client
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowDenClientInfo_GetDenErrorMessage(NowDenError error);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowDenOAuthData_Free(IntPtr data);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowDenOAuthData_GetOAuthClient(IntPtr data);
        /// <summary>
        /// config is passed by ref, as in NowDenUtil_GetConfiguration, so a struct filled by that
        /// call can be handed here unchanged.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowDenOAuthData_Init(IntPtr data, ref NowDenConfigurationStruct config);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowDenOAuthData_New();
        /// <summary>
        /// url is a raw pointer; the configuration is written into the caller's struct.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowDenUtil_GetConfiguration(IntPtr url, ref NowDenConfigurationStruct config);
        /// <summary>
        /// The Jet URL comes back in a caller buffer whose capacity is jetUrlSize; the outcome is a
        /// NowDenError, not an int status.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern NowDenError NowDen_CreateAndTestPwshSession(IntPtr den, IntPtr hostname, IntPtr username, IntPtr password, IntPtr jetUrl, int jetUrlSize);
        /// <summary>
        /// Two caller buffers, listener and token, each bounded by its own int size.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern NowDenError NowDen_CreateAndTestRdpTcpSession(IntPtr den, IntPtr hostname, IntPtr listener, int listenerSize, IntPtr token, int tokenSize);
        /// <summary>
        /// EditEnter and EditLeave are forwarded to Tie here, whereas the settings pair with the
        /// same names are externs.
        /// </summary>
        public static void NowDen_EditEnter(IntPtr den) => NativeNowDen.EditEnter(den);
        public static bool NowDen_EditLeave(IntPtr den) => NativeNowDen.EditLeave(den);
        /// <summary>
        /// The URL goes through S, so Tie looks the den up by managed string; a null pointer
        /// reaches it as null.
        /// </summary>
        public static IntPtr NowDen_Get(IntPtr url) => NativeNowDen.Get(S(url));
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowDen_GetAuthContextId(IntPtr den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowDen_GetEnabled(IntPtr den);
        /// <summary>
        /// Turns an int status from the other calls into a NowDenError, which
        /// NowDenClientInfo_GetDenErrorMessage can then describe.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern NowDenError NowDen_GetError(int status);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern NowDenError NowDen_GetLastError(IntPtr den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowDen_GetOnDemand(IntPtr den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern NowDenState NowDen_GetState(IntPtr den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowDen_GetUrl(IntPtr den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowDen_Refresh(IntPtr den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowDen_RegisterCallback(IntPtr den, IntPtr name, IntPtr function, IntPtr param);
        /// <summary>
        /// Takes the den handle, unlike NowApp_Release and NowCertStore_Release, which take none.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowDen_Release(IntPtr den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowDen_SetAuthContextId(IntPtr den, IntPtr authContextId);
        /// <summary>
        /// Tie's numeric result becomes a bool by comparison with zero: 0 gives false and any other
        /// value, 1 or -1 alike, gives true.
        /// </summary>
        public static bool NowDen_SetEnabled(IntPtr den, bool enabled) => NativeNowDen.SetEnabled(den, enabled) != 0;
        /// <summary>
        /// Same conversion as SetEnabled, applied to the on-demand flag.
        /// </summary>
        public static bool NowDen_SetOnDemand(IntPtr den, bool onDemand) => NativeNowDen.SetOnDemand(den, onDemand) != 0;
        public static void NowDen_SetSettings(IntPtr den, IntPtr settings) => NativeNowDen.SetSettings(den, settings);
        /// <summary>
        /// Converts the URL through S and returns Tie's int unchanged, unlike the two setters
        /// above, which collapse their result to bool.
        /// </summary>
        public static int NowDen_SetUrl(IntPtr den, IntPtr url) => NativeNowDen.SetUrl(den, S(url));
        /// <summary>
        /// Returns Tie's int without the zero test used by SetEnabled.
        /// </summary>
        public static int NowDen_Start(IntPtr den) => NativeNowDen.Start(den);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowOAuthClient_GetAccessToken(IntPtr client);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowOAuthClient_GetUsername(IntPtr client);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowOAuthClient_GetVerificationUri(IntPtr client);
        /// <summary>
        /// Returns a marshaled bool; the token and user name getters around it return raw pointers.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowOAuthClient_LoggedIn(IntPtr client);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowOAuthClient_Logout(IntPtr client);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowOAuthClient_RegisterCallback(IntPtr client, IntPtr name, IntPtr function, IntPtr param);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowOAuthClient_SendAuthorizationRequest(IntPtr client);
        /// <summary>
        /// Start and Stop for the token request thread take only the client handle and return
        /// nothing.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowOAuthClient_StartTokenRequestThread(IntPtr client);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowOAuthClient_StopTokenRequestThread(IntPtr client);

        // Internationalisation
        public static IntPtr NowI18n_Get(bool init) => NativeNowI18n.Get(init);
        /// <summary>
        /// Forwards the handle to Tie; NowI18n_Get's init flag is the other way that setup is
        /// requested.
        /// </summary>
        public static void NowI18n_Init(IntPtr i18n) => NativeNowI18n.Init(i18n);
        /// <summary>
        /// language and json are both raw pointers to the library.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowI18n_InsertLanguage(IntPtr i18n, IntPtr language, IntPtr json);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowI18n_Release();
        /// <summary>
        /// The language name goes through S, while SetLanguagePath below passes its path pointer
        /// unconverted.
        /// </summary>
        public static void NowI18n_SetLanguage(IntPtr i18n, IntPtr language) => NativeNowI18n.SetLanguage(i18n, S(language));
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowI18n_SetLanguagePath(IntPtr i18n, IntPtr path);
        /// <summary>
        /// The text key goes through S, but the result from Tie comes back as a raw pointer.
        /// </summary>
        public static IntPtr NowT(IntPtr text) => NativeNowI18n.NowT(S(text));

        // Input
        public static void NowInput_Free(IntPtr input) => NativeNowInput.Free(input);
        /// <summary>
        /// Forwards to Tie and returns its bool unchanged.
        /// </summary>
        public static bool NowInput_IsEnabled(IntPtr input) => NativeNowInput.IsEnabled(input);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowInput_RegisterCallback(IntPtr input, IntPtr name, IntPtr function, IntPtr param);
        /// <summary>
        /// Returns an int, not the new mode; callers read the mode through IsEnabled.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowInput_ToggleViewOnlyMode(IntPtr input);
        /// <summary>
        /// Returns the input handle that NowInput_IsEnabled, RegisterCallback and
        /// ToggleViewOnlyMode take.
        /// </summary>
        public static IntPtr NowShared_GetInput(IntPtr sharee) => NativeNowInput.GetInput(sharee);
        /// <summary>
        /// Both key code and flags are uint on both sides, so nothing is converted.
        /// </summary>
        public static uint NowTie_GetVirtualKeyCodeFromKeyCode(uint keycode, uint flags) => NativeNowInput.GetVirtualKeyCodeFromKeyCode(keycode, flags);
        public static void NowKeyboard_Free(IntPtr keyboard) => NativeNowKeyboard.Free(keyboard);
        /// <summary>
        /// The uint input is cast to int for Tie; values above int.MaxValue wrap negative in the
        /// default unchecked context.
        /// </summary>
        public static int NowKeyboard_Input(IntPtr keyboard, uint input) => NativeNowKeyboard.Input(keyboard, (int)input);
        /// <summary>
        /// Exported as New but served by Tie's GetKeyboard; the handle it returns is freed with
        /// NowKeyboard_Free.
        /// </summary>
        public static IntPtr NowKeyboard_New() => NativeNowKeyboard.GetKeyboard();
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowKeyboard_RegisterCallback(IntPtr keyboard, IntPtr name, IntPtr function, IntPtr param);

        // Invitations and URL protocol
        public static IntPtr NowInvitation_GetDenUrl(IntPtr invitation) => NativeNowInvitation.GetDenUrl(invitation);
        /// <summary>
        /// Returns Tie's raw pointer; GetDenUrl above does the same.
        /// </summary>
        public static IntPtr NowInvitation_GetTargetId(IntPtr invitation) => NativeNowInvitation.GetTargetId(invitation);
        public static IntPtr NowInvitation_New() => NativeNowInvitation.New();
        /// <summary>
        /// The link goes through S, and Tie's int result is returned unchanged.
        /// </summary>
        public static int NowInvitation_OpenLink(IntPtr invitation, IntPtr link) => NativeNowInvitation.OpenLink(invitation, S(link));
        public static void NowInvitation_SetWaykLink(IntPtr invitation, IntPtr link) => NativeNowInvitation.SetWaykLink(invitation, S(link));
        /// <summary>
        /// Converts the id string through S and returns Tie's int.
        /// </summary>
        public static int NowProto_ParseId(IntPtr id) => NativeNowProto.ParseId(S(id));
        /// <summary>
        /// Forwards to a Tie method of the same exported name, NativeNowProto.NowUrlProtocol_Free.
        /// </summary>
        public static void NowUrlProtocol_Free(IntPtr protocol) => NativeNowProto.NowUrlProtocol_Free(protocol);
        /// <summary>
        /// Invitation, password and target id come back as raw pointers from a protocol handle
        /// filled by NowUrlProtocol_Parse.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowUrlProtocol_GetInvitation(IntPtr protocol);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowUrlProtocol_GetPassword(IntPtr protocol);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowUrlProtocol_GetTargetId(IntPtr protocol);
        /// <summary>
        /// This extern takes (protocol, url) and parses into an existing handle. The overload below
        /// takes (url, ref protocol); the ref keyword at the call site decides which one runs, and
        /// the argument order is reversed between them.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowUrlProtocol_Parse(IntPtr protocol, IntPtr url);
        /// <summary>
        /// The URL goes through S and protocol is forwarded by reference, so a handle created or
        /// replaced by Tie reaches the caller.
        /// </summary>
        public static bool NowUrlProtocol_Parse(IntPtr url, ref IntPtr protocol) => NativeNowProto.NowUrlProtocol_Parse(S(url), ref protocol);

        // Licence
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowLicense_Free(IntPtr license);
        /// <summary>
        /// Returns Tie's int count unchanged for the licence handle.
        /// </summary>
        public static int NowLicense_GetCount(IntPtr license) => NativeNowLicense.GetCount(license);
        /// <summary>
        /// The three parts are out parameters written by the library in day, month, year order, not
        /// year first as in NowCertInfo_GetValidityNotAfter.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowLicense_GetExpirationDate(IntPtr license, out int day, out int month, out int year);
        /// <summary>
        /// Flags, product and type come back as Tie's Licorice enums, marshaled from their
        /// underlying integers.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern LicoriceFlags NowLicense_GetFlags(IntPtr license);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern LicoriceProduct NowLicense_GetProduct(IntPtr license);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern LicoriceType NowLicense_GetType(IntPtr license);
        /// <summary>
        /// IsExpired and IsTrial go through Tie, while IsLegacy and IsProduct are externs; all of
        /// them take the same licence handle.
        /// </summary>
        public static bool NowLicense_IsExpired(IntPtr license) => NativeNowLicense.IsExpired(license);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowLicense_IsLegacy(IntPtr license);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowLicense_IsProduct(IntPtr license, LicoriceProduct product);
        public static bool NowLicense_IsTrial(IntPtr license) => NativeNowLicense.IsTrial(license);
        /// <summary>
        /// Returns a handle from Tie that NowLicense_Free, an extern, releases.
        /// </summary>
        public static IntPtr NowLicense_New() => NativeNowLicense.New();
        /// <summary>
        /// The serial goes through S and Tie's int result is returned.
        /// </summary>
        public static int NowLicense_Parse(IntPtr license, IntPtr serial) => NativeNowLicense.Parse(license, S(serial));
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowLicenseToken_RegisterCallback(IntPtr token, IntPtr name, IntPtr function, IntPtr param);

        // Logging, paths, status, version, update
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowLog_Init(uint level, IntPtr filter, IntPtr path, IntPtr file);
        /// <summary>
        /// Each byte[] is pinned and passed as a pointer to its first element for the call. No
        /// lengths go with them, so the content of each array is all the library has to go on.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowLog_PrintMessage(byte[] tag, uint level, uint line, byte[] file, byte[] module, byte[] message);
        /// <summary>
        /// result is a caller buffer of size bytes that receives the combined path built from the
        /// two env pointers.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowPath_CombineEnv(IntPtr result, int size, IntPtr env1, IntPtr env2);
        /// <summary>
        /// GetName is an extern, while GetText below goes through Tie with the status cast to int.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowStatus_GetName(uint status);
        public static IntPtr NowStatus_GetText(uint status) => NativeNowTie.GetText((int)status);
        /// <summary>
        /// Takes the same uint status as GetName and GetText.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowStatus_IsDisconnectReason(uint status);
        /// <summary>
        /// Writes into the caller's buffer, bounded by size, and returns an int.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowUserAgent_Get(IntPtr userAgent, int size);
        /// <summary>
        /// The major, minor and patch getters return bytes, which widen implicitly to the ushort
        /// parameters of NowClientUpdate_New, so NowClientUpdate_New(NowVersion_GetMajor(),
        /// NowVersion_GetMinor(), NowVersion_GetPatch()) needs no casts.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowVersion_GetMajor();
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowVersion_GetMinor();
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern byte NowVersion_GetPatch();
        /// <summary>
        /// update is the handle from NowClientUpdate_New; the int result is returned unchanged.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowClientUpdate_CheckVersion(IntPtr update);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowClientUpdate_CurrentVersion(IntPtr update);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowClientUpdate_Free(IntPtr update);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowClientUpdate_LatestVersion(IntPtr update);
        /// <summary>
        /// Creates an update handle from a version triple; it is released with
        /// NowClientUpdate_Free.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowClientUpdate_New(ushort major, ushort minor, ushort patch);
        /// <summary>
        /// flags is an int and quiet a marshaled bool; workingDir and args are raw pointers.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowUpdate_Install(int flags, IntPtr workingDir, bool quiet, IntPtr args);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowUpdate_InstallLocalPackage(IntPtr package, bool quiet, IntPtr args);
        /// <summary>
        /// The name crosses as a raw pointer; the int result is returned unchanged.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowUpdate_Uninstall(IntPtr name);

        // Settings
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowSettings_ChainFile(IntPtr settings, IntPtr filename);
        /// <summary>
        /// Returns a second handle, which is released with NowSettings_Free like the first.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_Clone(IntPtr settings);
        /// <summary>
        /// These EditEnter and EditLeave calls are externs, while the den's pair of the same names
        /// is forwarded to Tie.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_EditEnter(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_EditLeave(IntPtr settings);
        /// <summary>
        /// Frees a handle from NowSettings_New or NowSettings_Clone.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_Free(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetAnalyticsEnabled(IntPtr settings);
        /// <summary>
        /// Returns a plain uint; no enum for it is declared in this class.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetApplyKeyCombinations(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetChatLogEnabled(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetCrashReporterAutoUpload(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetCrashReporterEnabled(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetDenEnabled(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetDenUrl(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetDesktopHeight(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetDesktopWidth(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetDisableFullWindowDrag(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetDisableMenuAnimations(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetDisableWallpaper(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetFileDownloadPath(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetFriendlyName(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetLanguage(IntPtr settings);
        /// <summary>
        /// Returns an int, while NowSettings_SetLanguageId takes NowLanguageId, so the result needs
        /// a cast before it can be stored.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowSettings_GetLanguageIdFromName(IntPtr name);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetLoggingFilter(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetLoggingLevel(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetMaxFrameRate(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetPreferRelay(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetPreferredCodecId(IntPtr settings);
        /// <summary>
        /// Returned as the enum and set through NowSettings_SetPreferredLoginSessionType with the
        /// same enum, with no cast on either side.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern NowLoginSessionType NowSettings_GetPreferredLoginSessionType(IntPtr settings);
        /// <summary>
        /// The getter returns NowQualityMode from native code, while the setter further down casts
        /// the enum to int and goes through Tie.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern NowQualityMode NowSettings_GetQualityMode(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetRecordingEnabled(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetRecordingFrameRate(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetRecordingPath(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetRecordingVideoQuality(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetRegistrationSerial(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowSettings_GetScalingMode(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetShareeEnabled(IntPtr settings);
        /// <summary>
        /// GetTargetHostname and GetTargetPort go through Tie, while the id, password and user name
        /// getters are externs; all of them read the same settings handle.
        /// </summary>
        public static IntPtr NowSettings_GetTargetHostname(IntPtr settings) => NativeNowSettings.GetTargetHostname(settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetTargetId(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetTargetPassword(IntPtr settings);
        /// <summary>
        /// Tie's port value is cast to uint, the same type that the extern
        /// NowSettings_SetTargetPort takes, so a port read here can be written back without a cast.
        /// </summary>
        public static uint NowSettings_GetTargetPort(IntPtr settings) => (uint)NativeNowSettings.GetTargetPort(settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_GetTargetUsername(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_GetVersionCheck(IntPtr settings);
        /// <summary>
        /// name is a raw pointer to the setting's name.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSettings_HasValue(IntPtr settings, IntPtr name);
        /// <summary>
        /// The filename goes through S and Tie's int result is returned.
        /// </summary>
        public static int NowSettings_LoadFile(IntPtr settings, IntPtr filename) => NativeNowSettings.LoadFile(settings, S(filename));
        /// <summary>
        /// The int overload is the extern; the uint overload below forwards to it.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowSettings_New(int argc, IntPtr argv);
        /// <summary>
        /// argc is cast to int before the extern call, so 3u arrives as 3, and a value above
        /// int.MaxValue would wrap negative in the default unchecked context.
        /// </summary>
        public static IntPtr NowSettings_New(uint argc, IntPtr argv) => NowSettings_New((int)argc, argv);
        /// <summary>
        /// Returns an int from the library, as NowSettings_WriteFile does.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowSettings_Refresh(IntPtr settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetAnalyticsEnabled(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetAutomatedMode(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetChatLogEnabled(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetCrashReporterAutoUpload(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetCrashReporterEnabled(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetDenEnabled(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetDenUrl(IntPtr settings, IntPtr value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetDesktopHeight(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetDesktopWidth(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetDisableFullWindowDrag(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetDisableMenuAnimations(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetDisableWallpaper(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetFileDownloadPath(IntPtr settings, IntPtr value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetFriendlyName(IntPtr settings, IntPtr value);
        /// <summary>
        /// Takes the NowLanguageId enum by value as its underlying integer.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetLanguageId(IntPtr settings, NowLanguageId value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetLoggingFilter(IntPtr settings, IntPtr value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetLoggingLevel(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetMaxFrameRate(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetPreferRelay(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetPreferredCodecId(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetPreferredLoginSessionType(IntPtr settings, NowLoginSessionType value);
        /// <summary>
        /// The enum is cast to int for Tie; the matching getter above returns the enum directly
        /// from native code.
        /// </summary>
        public static void NowSettings_SetQualityMode(IntPtr settings, NowQualityMode mode) => NativeNowSettings.SetQualityMode(settings, (int)mode);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetRecordingEnabled(IntPtr settings, bool value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetRecordingFrameRate(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetRecordingPath(IntPtr settings, IntPtr value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetRecordingVideoQuality(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetRegistrationSerial(IntPtr settings, IntPtr value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetScalingMode(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetShareeEnabled(IntPtr settings, bool value);
        /// <summary>
        /// Converts the host name through S and hands it to Tie's SetTargetHost; the port setter
        /// below stays an extern.
        /// </summary>
        public static void NowSettings_SetTargetHostname(IntPtr settings, IntPtr value) => NativeNowSettings.SetTargetHost(settings, S(value));
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetTargetId(IntPtr settings, IntPtr value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetTargetPassword(IntPtr settings, IntPtr value);
        /// <summary>
        /// Takes a uint, the same type that GetTargetPort above returns after its cast.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetTargetPort(IntPtr settings, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetTargetUsername(IntPtr settings, IntPtr value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowSettings_SetVersionCheck(IntPtr settings, bool value);
        /// <summary>
        /// filename is a raw pointer; the int result is returned unchanged.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowSettings_WriteFile(IntPtr settings, IntPtr filename);

        // Sharee (the viewing side of a session)
        public static int NowSharee_CheckEventHandles(IntPtr sharee) => NativeNowSharee.CheckEventHandles(sharee);
        /// <summary>
        /// The uint status is cast to int for Tie, keeping the bit pattern in the default unchecked
        /// context.
        /// </summary>
        public static void NowSharee_Close(IntPtr sharee, uint status) => NativeNowSharee.Close(sharee, (int)status);
        public static int NowSharee_Closing(IntPtr sharee) => NativeNowSharee.Closing(sharee);
        /// <summary>
        /// The URL goes through S, while timeout and connectEvent are passed through untouched.
        /// </summary>
        public static int NowSharee_ConnectUrl(IntPtr sharee, IntPtr url, int timeout, IntPtr connectEvent) => NativeNowSharee.ConnectUrl(sharee, S(url), timeout, connectEvent);
        public static void NowSharee_Free(IntPtr sharee) => NativeNowSharee.Free(sharee);
        public static IntPtr NowSharee_GetCapabilities(IntPtr sharee) => NativeNowSharee.GetCapabilities(sharee);
        /// <summary>
        /// Writes into the unmanaged buffer at handles and returns a uint count, whereas
        /// NowTie_WaitForMultipleObjects takes a managed IntPtr[]; the two are not interchangeable
        /// without a copy.
        /// </summary>
        public static uint NowSharee_GetEventHandles(IntPtr sharee, IntPtr handles) => NativeNowSharee.GetEventHandles(sharee, handles);
        /// <summary>
        /// Tie's numeric state is cast to NowState. Any value is accepted, so one with no named
        /// member still yields a NowState, holding that number.
        /// </summary>
        public static NowState NowSharee_GetState(IntPtr sharee) => (NowState)NativeNowSharee.GetState(sharee);
        /// <summary>
        /// The status, surface height and surface width all come back from Tie as uint,
        /// unconverted.
        /// </summary>
        public static uint NowSharee_GetStatus(IntPtr sharee) => NativeNowSharee.GetStatus(sharee);
        public static uint NowSharee_GetSurfaceHeight(IntPtr sharee) => NativeNowSharee.GetSurfaceHeight(sharee);
        public static uint NowSharee_GetSurfaceWidth(IntPtr sharee) => NativeNowSharee.GetSurfaceWidth(sharee);
        /// <summary>
        /// Creates the sharee from a settings handle; NowSharee_Free releases it.
        /// </summary>
        public static IntPtr NowSharee_New(IntPtr settings) => NativeNowSharee.New(settings);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowSharee_RegisterCallback(IntPtr sharee, IntPtr name, IntPtr function, IntPtr param);
        /// <summary>
        /// The flags enum is cast to byte and the action code to ushort. In the default unchecked
        /// context a value that does not fit is truncated; for example 0x1FF would become 0xFF.
        /// </summary>
        public static int NowSharee_SendActionEvent(IntPtr sharee, NowInputActionFlags flags, NowInputAction code) => NativeNowSharee.SendActionEvent(sharee, (byte)flags, (ushort)code);
        /// <summary>
        /// flags and sessionId already have the types Tie takes, so nothing is cast.
        /// </summary>
        public static int NowSharee_SendAssociateRequest(IntPtr sharee, ushort flags, uint sessionId) => NativeNowSharee.SendAssociateRequest(sharee, flags, sessionId);
        public static int NowSharee_SendKeyboardEvent(IntPtr sharee, byte flags, ushort code) => NativeNowSharee.SendKeyboardEvent(sharee, flags, code);
        /// <summary>
        /// Mouse coordinates are signed ints, passed through with the flag byte.
        /// </summary>
        public static int NowSharee_SendMouseEvent(IntPtr sharee, byte flags, int x, int y) => NativeNowSharee.SendMouseEvent(sharee, flags, x, y);
        /// <summary>
        /// Exported as SendScrollEvent but served by Tie's SendMouseScrollEvent, with the same
        /// arguments as SendMouseEvent.
        /// </summary>
        public static int NowSharee_SendScrollEvent(IntPtr sharee, byte flags, int x, int y) => NativeNowSharee.SendMouseScrollEvent(sharee, flags, x, y);
        public static int NowSharee_SendToggleEvent(IntPtr sharee, byte flags, ushort keys) => NativeNowSharee.SendToggleEvent(sharee, flags, keys);
        /// <summary>
        /// Start is an extern, while New and the Send* members go through Tie; all of them take the
        /// same sharee handle.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowSharee_Start(IntPtr sharee);

        // Transport and WinPR events
        public static bool NowTransport_IsAddress(IntPtr address, int flags) => NativeNowSharee.NowTransport_IsAddress(S(address), (uint)flags);
        /// <summary>
        /// Startup and cleanup take no arguments and return the library's int result.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTransport_WSACleanup();
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern int NowTransport_WSAStartup();
        /// <summary>
        /// count is passed separately from the array, so it is the caller that keeps the two
        /// consistent.
        /// </summary>
        public static uint NowTie_WaitForMultipleObjects(uint count, IntPtr[] handles, bool waitAll, uint milliseconds) => NativeNowTie.WaitForMultipleObjects(count, handles, waitAll, milliseconds);
        /// <summary>
        /// Forwards all four arguments to Tie unchanged; name is a raw pointer, not converted
        /// through S.
        /// </summary>
        public static IntPtr WinPR_CreateEvent(IntPtr attributes, bool manualReset, bool initialState, IntPtr name) => NativeNowTie.CreateEvent(attributes, manualReset, initialState, name);

        // Virtual clipboard
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_ConvertDataFormat(IntPtr clipboard, uint formatId, IntPtr srcData, uint srcSize, ref IntPtr dstData, ref uint dstSize);
        /// <summary>
        /// Returns a marshaled bool for the clipboard handle.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowVirtualClipboard_Empty(IntPtr clipboard);
        /// <summary>
        /// Releases a handle from NowVirtualClipboard_New.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowVirtualClipboard_Free(IntPtr clipboard);
        /// <summary>
        /// formatIds is a caller buffer holding at most maxFormats entries; the returned uint says
        /// how many were written.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_GetDataFormats(IntPtr clipboard, IntPtr formatIds, uint maxFormats);
        /// <summary>
        /// Looks a format up by name pointer and returns its uint id; GetFormatName below does the
        /// reverse.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_GetFormatId(IntPtr clipboard, IntPtr name);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowVirtualClipboard_GetFormatName(IntPtr clipboard, uint formatId);
        /// <summary>
        /// Same buffer-and-maximum convention as GetDataFormats, applied to the registered formats.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_GetRegisteredFormats(IntPtr clipboard, IntPtr formatIds, uint maxFormats);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_GetSequenceNumber(IntPtr clipboard);
        /// <summary>
        /// Lock and Unlock take only the handle; any calls made between them are for the caller to
        /// arrange.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowVirtualClipboard_Lock(IntPtr clipboard);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern IntPtr NowVirtualClipboard_New();
        /// <summary>
        /// Registers a format by name pointer and returns the uint id used by the other members.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_RegisterFormat(IntPtr clipboard, IntPtr name);
        /// <summary>
        /// Registers alias for the format called name and returns a uint.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_RegisterFormatAlias(IntPtr clipboard, IntPtr name, IntPtr alias);
        /// <summary>
        /// function is an unmanaged pointer; if it comes from a delegate, that delegate has to stay
        /// referenced for as long as the clipboard may call it.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowVirtualClipboard_RegisterSynthesizer(IntPtr clipboard, uint formatId, uint syntheticId, IntPtr function);
        /// <summary>
        /// The by-name form of RegisterSynthesizer, taking format names as pointers instead of uint
        /// ids.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowVirtualClipboard_RegisterSynthesizerByName(IntPtr clipboard, IntPtr formatName, IntPtr syntheticName, IntPtr function);
        /// <summary>
        /// formatIds points to count uint ids supplied by the caller.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern bool NowVirtualClipboard_SetDataFormats(IntPtr clipboard, IntPtr formatIds, uint count);
        /// <summary>
        /// Sets the counter that GetSequenceNumber reads and returns a uint from the library.
        /// </summary>
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern uint NowVirtualClipboard_SetSequenceNumber(IntPtr clipboard, uint value);
        [DllImport(Lib, CallingConvention = Cdecl)] public static extern void NowVirtualClipboard_Unlock(IntPtr clipboard);
    }
}
