/*
 * Loads a PKCS#11 (Cryptoki) module from a path on Linux or macOS and uses it to list certificates
 * and public keys on tokens, and to sign data with a token's private key. Open must run first: it
 * loads the library, copies the module's function table into call and initializes the module, and
 * every other member calls through that table. Enumeration walks the slot list, opens one session
 * per slot, searches objects by class and reads variable-length attributes in two passes: first
 * the size, then the data. Signing locates the private key by its CKA_ID and prompts for a PIN
 * only if the key is not found without logging in. Enumeration and signing hold one lock around
 * module calls, and the PIN prompt releases that lock while it waits.
 */
using Concentus;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Channels;

namespace Daldevel.Protocols.Core;

[SupportedOSPlatform("macos")]
[SupportedOSPlatform("linux")]
internal class Pkcs11Unix : Pkcs11
{
    #region CK_* PKCS11 constants transcribed from http://docs.oasis-open.org/pkcs11/pkcs11-base/v2.40/cs01/include/pkcs11-v2.40/pkcs11.h

    /// <summary>
    /// Passed as the tokenPresent argument of C_GetSlotList, so only slots that hold a token are
    /// listed.
    /// </summary>
    private const byte CK_TRUE = 1;

    /// <summary>
    /// Attribute type codes used in search templates and attribute reads. Each is a CK_ULONG, which
    /// is held here as a 64-bit ulong to match the native long on these platforms.
    /// </summary>
    private const ulong CKA_CLASS = 0x00000000UL;
    private const ulong CKA_EC_PARAMS = 0x00000180UL;
    private const ulong CKA_EC_POINT = 0x00000181UL;
    private const ulong CKA_ID = 0x00000102UL;
    private const ulong CKA_KEY_TYPE = 0x00000100UL;
    private const ulong CKA_MODULUS = 0x00000120UL;
    private const ulong CKA_PUBLIC_EXPONENT = 0x00000122UL;
    private const ulong CKA_VALUE = 0x00000011UL;

    /// <summary>
    /// Session flags. Every session here is opened with both flags combined.
    /// </summary>
    private const ulong CKF_RW_SESSION = 0x00000002UL;
    private const ulong CKF_SERIAL_SESSION = 0x00000004UL;

    /// <summary>
    /// Key type values that CheckSlot compares against the CKA_KEY_TYPE read from each public key
    /// object.
    /// </summary>
    private const ulong CKK_ECDSA = 0x00000003UL;
    private const ulong CKK_RSA = 0x00000000UL;

    /// <summary>
    /// Signing mechanisms. SignAsync uses CKM_RSA_PKCS for RSA keys and CKM_ECDSA for every other
    /// key type.
    /// </summary>
    private const ulong CKM_ECDSA = 0x00001041UL;
    private const ulong CKM_RSA_PKCS = 0x00000001UL;

    /// <summary>
    /// Object class values used as the CKA_CLASS filter when searching.
    /// </summary>
    private const ulong CKO_CERTIFICATE = 0x00000001UL;
    private const ulong CKO_PRIVATE_KEY = 0x00000003UL;
    private const ulong CKO_PUBLIC_KEY = 0x00000002UL;

    /// <summary>
    /// Return codes tested explicitly. Any other non-OK code is handled as a generic failure by the
    /// caller.
    /// </summary>
    private const ulong CKR_OK = 0x00000000UL;
    private const ulong CKR_CRYPTOKI_ALREADY_INITIALIZED = 0x00000191UL;
    private const ulong CKR_PIN_INCORRECT = 0x000000A0UL;

    private const ulong CKU_USER = 0x00000001UL;
    #endregion

    /// <summary>
    /// Two-byte version pair that is embedded inside CK_INFO and CK_FUNCTION_LIST.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CK_VERSION
    {
        public byte major;
        public byte minor;
    }

    /// <summary>
    /// Receives the module description from C_GetInfo. Its field order and sizes must mirror the
    /// native struct, because the marshaller copies it byte for byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CK_INFO
    {
        public CK_VERSION cryptokiVersion;

        /// <summary>
        /// Fixed 32-byte text fields. The decoded strings keep whatever padding the module writes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public readonly byte[] manufacturerID;
        public ulong flags;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public readonly byte[] libraryDescription;
        public CK_VERSION libraryVersion;
    }

    /// <summary>
    /// Template entry for object searches and attribute reads. With a null pValue, the module fills
    /// in only valueLen, which gives the size needed for a second call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CK_ATTRIBUTE
    {
        public ulong type;
        public void* pValue;
        public ulong valueLen;
    }

    /// <summary>
    /// Selects the signing mechanism. It has no parameter block here, so pParameter stays null and
    /// parameterLen stays zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CK_MECHANISM
    {
        public ulong mechanism;
        public void* pParameter;
        public ulong parameterLen;
    }

    /// <summary>
    /// Mirror of the native function table. Entries must stay in native order, because
    /// PtrToStructure maps them by position; unused functions are kept as raw nint pointers so the
    /// later offsets still line up.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CK_FUNCTION_LIST
    {
        public CK_VERSION version;
        public C_InitializeDelegate C_Initialize;
        public C_FinalizeDelegate C_Finalize;
        public C_GetInfoDelegate C_GetInfo;
        public nint C_GetFunctionList;
        public C_GetSlotListDelegate C_GetSlotList;
        public nint C_GetSlotInfo;
        public nint C_GetTokenInfo;
        public nint C_GetMechanismList;
        public nint C_GetMechanismInfo;
        public nint C_InitToken;
        public nint C_InitPIN;
        public nint C_SetPIN;
        public C_OpenSessionDelegate C_OpenSession;
        public C_CloseSessionDelegate C_CloseSession;
        public nint C_CloseAllSessions;
        public nint C_GetSessionInfo;
        public nint C_GetOperationState;
        public nint C_SetOperationState;
        public C_LoginDelegate C_Login;
        public C_LogoutDelegate C_Logout;
        public nint C_CreateObject;
        public nint C_CopyObject;
        public nint C_DestroyObject;
        public nint C_GetObjectSize;
        public C_GetAttributeValueDelegate C_GetAttributeValue;
        public nint C_SetAttributeValue;
        public C_FindObjectsInit C_FindObjectsInit;
        public C_FindObjectsDelegate C_FindObjects;
        public C_FindObjectsFinalDelegate C_FindObjectsFinal;
        public nint C_EncryptInit;
        public nint C_Encrypt;
        public nint C_EncryptUpdate;
        public nint C_EncryptFinal;
        public nint C_DecryptInit;
        public nint C_Decrypt;
        public nint C_DecryptUpdate;
        public nint C_DecryptFinal;
        public nint C_DigestInit;
        public nint C_Digest;
        public nint C_DigestUpdate;
        public nint C_DigestKey;
        public nint C_DigestFinal;
        public C_SignInitDelegate C_SignInit;
        public C_SignDelegate C_Sign;
        public nint C_SignUpdate;
        public nint C_SignFinal;
        public nint C_SignRecoverInit;
        public nint C_SignRecover;
        public nint C_VerifyInit;
        public nint C_Verify;
        public nint C_VerifyUpdate;
        public nint C_VerifyFinal;
        public nint C_VerifyRecoverInit;
        public nint C_VerifyRecover;
        public nint C_DigestEncryptUpdate;
        public nint C_DecryptDigestUpdate;
        public nint C_SignEncryptUpdate;
        public nint C_DecryptVerifyUpdate;
        public nint C_GenerateKey;
        public nint C_GenerateKeyPair;
        public nint C_WrapKey;
        public nint C_UnwrapKey;
        public nint C_DeriveKey;
        public nint C_SeedRandom;
        public nint C_GenerateRandom;
        public nint C_GetFunctionStatus;
        public nint C_CancelFunction;
        public nint C_WaitForSlotEvent;
    }

    /// <summary>
    /// Copy of the module's function table made in Open. It is reset to default by FreeLibrary so
    /// that no delegate outlives the library.
    /// </summary>
    private CK_FUNCTION_LIST call;
    /// <summary>
    /// Native handle of the loaded module. A non-zero value makes Open return early.
    /// </summary>
    private nint libHandle;
    /// <summary>
    /// True only when this instance's own C_Initialize call succeeded, so the finalizer calls
    /// C_Finalize only for a module it initialized itself.
    /// </summary>
    private bool initialized;
    private readonly Upper upper;
    /// <summary>
    /// Lock that serializes module access for GetCertificates, GetKeys and SignAsync. Login drops
    /// it and re-takes it around the PIN prompt.
    /// </summary>
    private readonly object mutex = new();

    public Pkcs11Unix(Upper upper)
    {
        this.upper = upper;
    }

    /// <summary>
    /// The finalizer shuts down the module, if Open initialized it, before unloading it. Freeing the
    /// library first would leave C_Finalize pointing into unmapped code.
    /// </summary>
    ~Pkcs11Unix()
    {
        if (libHandle != IntPtr.Zero)
        {
            if (initialized)
                call.C_Finalize?.Invoke(IntPtr.Zero);
            NativeLibrary.Free(libHandle);
            libHandle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Unloads after a failure in Open. The table is cleared first so that no delegate keeps
    /// pointing into the freed library.
    /// </summary>
    private void FreeLibrary()
    {
        call = new();
        NativeLibrary.Free(libHandle);
        libHandle = IntPtr.Zero;
    }

    /// <summary>
    /// Appends one Pkcs11Key to keys for each RSA or EC public key object in the slot. A session or
    /// search that fails simply yields no keys for that slot, and a key whose attributes cannot be
    /// read is skipped.
    /// </summary>
    private unsafe void CheckSlot(ulong slotId, List<PublicKey> keys)
    {
        ulong res;

        // If the session cannot be opened, the slot is skipped silently, unlike the per-slot
        // GetCertificates, which throws.
        res = call.C_OpenSession(slotId, CKF_SERIAL_SESSION | CKF_RW_SESSION, nint.Zero, nint.Zero, out var session);

        if (res != CKR_OK)
            return;

        try
        {
            // The template points at this stack local, which stays valid for the whole search
            // because the search runs inside this method.
            ulong filter = CKO_PUBLIC_KEY;

            CK_ATTRIBUTE[] template = [
                new() {
                    type = CKA_CLASS,
                    pValue = &filter,
                    valueLen = sizeof(ulong)
                }
            ];

            res = call.C_FindObjectsInit(session, template, 1);

            if (res != CKR_OK)
                return;

            try
            {
                // The module writes the key type through the pointer in attributes, so keyType is
                // only meaningful after C_GetAttributeValue returns CKR_OK.
                ulong keyType;

                CK_ATTRIBUTE[] attributes = [
                    new()
                    {
                        type = CKA_KEY_TYPE,
                        pValue = &keyType,
                        valueLen = sizeof(ulong)
                    }
                ];

                // Objects are fetched one at a time. An error from C_FindObjects ends the loop,
                // and a count of zero means the search is exhausted; in both cases the finally
                // blocks end the search and close the session.
                while (true)
                {
                    res = call.C_FindObjects(session, out var handle, 1, out var numberOfObjects);
                    if (res != CKR_OK)
                        break;
                    if (numberOfObjects == 0)
                        return;

                    // If the key type cannot be read, only this object is skipped and the search
                    // continues with the next one.
                    res = call.C_GetAttributeValue(session, handle, attributes, 1);

                    if (res != CKR_OK)
                        continue;

                    if (keyType == CKK_RSA)
                    {
                        // First pass. With pValue left null, the module fills in only each
                        // valueLen, and those sizes are used below to allocate the buffers.
                        CK_ATTRIBUTE[] keyAttributes = [
                            new()
                            {
                                type = CKA_ID,
                                valueLen = 0
                            },
                            new()
                            {
                                type = CKA_MODULUS,
                                valueLen = 0
                            },
                            new()
                            {
                                type = CKA_PUBLIC_EXPONENT,
                                valueLen = 0
                            }
                        ];

                        res = call.C_GetAttributeValue(session, handle, keyAttributes, 3);

                        if (res != CKR_OK)
                            continue;

                        // Each buffer is sized from the first pass. For example, a 2048-bit
                        // modulus reports a valueLen of 256, so modulus becomes a 256-byte array.
                        byte[] kid = new byte[keyAttributes[0].valueLen];
                        byte[] modulus = new byte[keyAttributes[1].valueLen];
                        byte[] exponent = new byte[keyAttributes[2].valueLen];

                        fixed (byte *kidPtr = kid, modulusPtr = modulus, exponentPtr = exponent)
                        {
                            // CK_ATTRIBUTE array must be reset fully. E.g., calling with CKA_CLASS, CKA_ID, CKA_MODULUS, CKA_PUBLIC_EXPONENT
                            // but only setting CKA_ID, CKA_MODULUS fails.
                            keyAttributes[0].pValue = kidPtr;
                            keyAttributes[1].pValue = modulusPtr;
                            keyAttributes[2].pValue = exponentPtr;
                            res = call.C_GetAttributeValue(session, handle, keyAttributes, 3);
                        }

                        if (res != CKR_OK)
                            continue;

                        // The key keeps the slot id and CKA_ID, so SignAsync can later find the
                        // matching private key in the same slot.
                        var key = new Pkcs11Key(RsaKey.From(modulus, exponent), this, slotId, kid);
                        keys.Add(key);

                        continue;
                    }

                    if (keyType == CKK_ECDSA)
                    {
                        // Same two-pass read as for RSA, but for the curve parameters and the
                        // encoded public point.
                        CK_ATTRIBUTE[] keyAttributes = [
                            new()
                            {
                                type = CKA_ID,
                                valueLen = 0
                            },
                            new()
                            {
                                type = CKA_EC_PARAMS,
                                valueLen = 0
                            },
                            new()
                            {
                                type = CKA_EC_POINT,
                                valueLen = 0
                            }
                        ];

                        res = call.C_GetAttributeValue(session, handle, keyAttributes, 3);

                        if (res != CKR_OK)
                            continue;

                        byte[] kid = new byte[keyAttributes[0].valueLen];
                        byte[] curve = new byte[keyAttributes[1].valueLen];
                        byte[] point = new byte[keyAttributes[2].valueLen];

                        fixed (byte *kidPtr = kid, curvePtr = curve, pointPtr = point)
                        {
                            keyAttributes[0].pValue = kidPtr;
                            keyAttributes[1].pValue = curvePtr;
                            keyAttributes[2].pValue = pointPtr;
                            res = call.C_GetAttributeValue(session, handle, keyAttributes, 3);
                        }

                        if (res != CKR_OK)
                            continue;

                        // The curve and point bytes are passed on exactly as the module returned
                        // them; EcdsaKey.From is left to interpret them.
                        var key = new Pkcs11Key(EcdsaKey.From(curve, point), this, slotId, kid);
                        keys.Add(key);

                        continue;
                    }

                    // Other key types are logged and the loop moves on to the next object.
                    upper.LogMessage($"Unsupported PKCS11 key type: {keyType}");
                }
            }
            finally
            {
                // Ends the search started above, whether the loop ended normally, on an error or
                // through an exception.
                call.C_FindObjectsFinal(session);
            }
        }
        finally
        {
            call.C_CloseSession(session);
        }
    }

    /// <summary>
    /// Searches the session for a private key whose CKA_ID equals keyId and takes the first match.
    /// It returns FAIL if the search cannot start or finds nothing, and SUCCESS with keyHandle set
    /// otherwise.
    /// </summary>
    private unsafe CompletionCode FindKey(ulong session, byte[] keyId, out ulong keyHandle)
    {
        // Both the class filter and the pinned keyId buffer must stay valid until C_FindObjects
        // returns, which is why the search runs inside the fixed block.
        ulong filter = CKO_PRIVATE_KEY;

        fixed (byte *kidPtr = keyId)
        {
            CK_ATTRIBUTE[] template = [
                new() {
                    type = CKA_CLASS,
                    pValue = &filter,
                    valueLen = sizeof(ulong)
                },
                new() {
                    type = CKA_ID,
                    pValue = kidPtr,
                    valueLen = (ulong)keyId.Length
                }
            ];

            var res = call.C_FindObjectsInit(session, template, 2);

            if (res != CKR_OK)
            {
                keyHandle = 0;
                return CompletionCode.FAIL;
            }

            res = call.C_FindObjects(session, out keyHandle, 1, out var n);
            // The search is ended right away, before the result is checked, so that the session
            // can start another search, such as the retry after login in SignAsync.
            call.C_FindObjectsFinal(session);

            if (res != CKR_OK || n == 0)
                return CompletionCode.FAIL;
        }

        return CompletionCode.SUCCESS;
    }

    /// <summary>
    /// Collects certificates from every slot that has a token, while holding the lock.
    /// </summary>
    public override unsafe void GetCertificates(List<X509Certificate2> certificates)
    {
        lock (mutex)
        {
            ulong numberOfSlots = 0;

            // First call: with a null array, the module stores only the slot count in
            // numberOfSlots.
            call.C_GetSlotList(CK_TRUE, null, ref numberOfSlots);
            if (numberOfSlots == 0)
                return;

            // numberOfSlots is also the loop bound below. The second call writes back how many ids
            // it actually stored.
            var slotIds = new ulong[numberOfSlots];
            fixed (ulong *slotIdsPtr = slotIds)
            {
                call.C_GetSlotList(CK_TRUE, slotIdsPtr, ref numberOfSlots);
            }

            // An exception from one slot propagates and ends the enumeration for the remaining
            // slots.
            for (ulong slot = 0; slot < numberOfSlots; slot++)
            {
                GetCertificates(slotIds[slot], certificates);
            }
        }
    }

    /// <summary>
    /// Appends every certificate object in the slot to certificates. This overload takes no lock
    /// itself; the all-slot overload calls it while holding mutex.
    /// </summary>
    public unsafe void GetCertificates(ulong slotId, List<X509Certificate2> certificates)
    {
        // Unlike CheckSlot, a failure to open the session or start the search throws here instead
        // of skipping the slot.
        if (call.C_OpenSession(slotId, CKF_SERIAL_SESSION | CKF_RW_SESSION, nint.Zero, nint.Zero, out var session) != CKR_OK)
            throw new Exception();

        try
        {
            ulong filter = CKO_CERTIFICATE;

            CK_ATTRIBUTE[] template = [
                new() {
                    type = CKA_CLASS,
                    pValue = &filter,
                    valueLen = sizeof(ulong)
                },
            ];

            if (call.C_FindObjectsInit(session, template, 1) != CKR_OK)
                throw new Exception();

            try
            {
                while (true)
                {
                    if (call.C_FindObjects(session, out var handle, 1, out var numberOfObjects) != CKR_OK)
                        break;
                    if (numberOfObjects == 0)
                        return;

                    // First pass reads only the length of CKA_VALUE, which holds the encoded
                    // certificate. The second pass reads the bytes into a buffer of that size.
                    CK_ATTRIBUTE[] attributes = [
                        new()
                        {
                            type = CKA_VALUE,
                            valueLen = 0
                        }
                    ];

                    if (call.C_GetAttributeValue(session, handle, attributes, 1) != CKR_OK)
                        continue;

                    // The length is cast to int, because a managed array length is an int.
                    var certificateData = new byte[(int)attributes[0].valueLen];
                    fixed (byte *dataPtr = certificateData)
                    {
                        attributes[0].pValue = dataPtr;
                        if (call.C_GetAttributeValue(session, handle, attributes, 1) != CKR_OK)
                            continue;
                    }

                    // The raw CKA_VALUE bytes are parsed as one certificate and added to the list.
                    var certificate = X509CertificateLoader.LoadCertificate(certificateData);
                    certificates.Add(certificate);
                }
            }
            finally
            {
                call.C_FindObjectsFinal(session);
            }
        }
        finally
        {
            call.C_CloseSession(session);
        }
    }

    /// <summary>
    /// Same slot walk as GetCertificates, but CheckSlot gathers public keys instead of
    /// certificates.
    /// </summary>
    public override unsafe void GetKeys(List<PublicKey> keys)
    {
        lock (mutex)
        {
            ulong numberOfSlots = 0;

            // Size query first, then fill. The lock is held across both calls and all the slot
            // scans.
            call.C_GetSlotList(CK_TRUE, null, ref numberOfSlots);
            if (numberOfSlots == 0)
                return;

            var slotIds = new ulong[numberOfSlots];
            fixed (ulong* slotIdsPtr = slotIds)
            {
                call.C_GetSlotList(CK_TRUE, slotIdsPtr, ref numberOfSlots);
            }

            for (ulong slot = 0; slot < numberOfSlots; slot++)
            {
                CheckSlot(slotIds[slot], keys);
            }
        }
    }

    /// <summary>
    /// Prompts for a PIN until C_Login succeeds. The caller must hold mutex on entry; the lock is
    /// released during the prompt and held again on every exit path.
    /// </summary>
    private async Task Login(ulong session)
    {
        // Releases the lock while waiting for user input, so other callers are not blocked for the
        // length of the prompt.
        Monitor.Exit(mutex);

        try
        {
            while (true)
            {
                // A null reply means the user cancelled. It becomes an OperationCanceledException,
                // which the catch below logs and rethrows.
                var pin = await upper.InteractiveStringAsync(55, "PIN:", Interactive.Type.ECHO_OFF, "Smartcard");

                if (pin is null)
                    throw new OperationCanceledException();

                var pinBytes = Encoding.UTF8.GetBytes(pin);

                lock (mutex)
                {
                    // Only the login call itself runs under the lock, and the PIN bytes are passed
                    // as UTF-8.
                    var res = call.C_Login(session, CKU_USER, pinBytes, (ulong)pinBytes.Length);

                    if (res == CKR_OK)
                        break;

                    // A wrong PIN goes back round the loop for another prompt. Any other failure
                    // ends the attempt with an AuthenticationException.
                    if (res != CKR_PIN_INCORRECT)
                    {
                        upper.LogMessage("Failed PKCS11 session login for signing");
                        throw new AuthenticationException();
                    }
                }
            }
        }
        catch
        {
            // Logs every failure path, including cancellation, before rethrowing the original
            // exception.
            upper.LogMessage("Failed to get required PIN for PKCS11 session login for signing");
            throw;
        }
        finally
        {
            // Takes the lock again so that the caller's Monitor.Exit in SignAsync stays balanced.
            Monitor.Enter(mutex);
        }
    }

    /// <summary>
    /// Loads the module once per instance. Later calls return early while libHandle is set, and
    /// every failure before Path is set unloads the library and throws.
    /// </summary>
    public override void Open(string providerPath)
    {
        if (libHandle != IntPtr.Zero)
            return; // Already opened or closed.

        libHandle = NativeLibrary.Load(providerPath);

        var addr = NativeLibrary.GetExport(libHandle, "C_GetFunctionList");
        // C_GetFunctionList is the only symbol resolved by name. Every other function comes from
        // the table it returns.
        var C_GetFunctionList = Marshal.GetDelegateForFunctionPointer<C_GetFunctionListDelegate>(addr);
        var res = C_GetFunctionList(out var p);

        if (res != CKR_OK)
        {
            FreeLibrary();
            throw new Exception($"Unable to get PKCS11 function list: {res}");
        }

        // Copies the native table and turns each typed entry into a managed delegate.
        call = Marshal.PtrToStructure<CK_FUNCTION_LIST>(p);
        res = call.C_Initialize(nint.Zero);
        // The initialization args pointer is null. initialized is set only on CKR_OK, so a module
        // that was already initialized is used but never finalized by this instance.
        initialized = res == CKR_OK;

        // CKR_CRYPTOKI_ALREADY_INITIALIZED is accepted, which lets the module be used when it was
        // initialized elsewhere in the process.
        if (res != CKR_OK && res != CKR_CRYPTOKI_ALREADY_INITIALIZED)
        {
            FreeLibrary();
            throw new Exception($"Error initializing PKCS11 module: {res}");
        }

        // Path is recorded only after initialization has succeeded.
        Path = providerPath;

        // Module information is fetched only when the verbose level is above 1. Failing to fetch
        // it is logged rather than treated as fatal.
        if (upper.VerboseLevel > 1)
        {
            res = call.C_GetInfo(out var info);

            if (res == CKR_OK)
            {
                var manufacturerId =Encoding.UTF8.GetString(info.manufacturerID);
                var libraryDescription =Encoding.UTF8.GetString(info.libraryDescription);

                upper.LogVerbose($"manufacturerID[{manufacturerId}] cryptokiVersion[{info.cryptokiVersion.major}.{info.cryptokiVersion.minor}]");
                upper.LogVerbose($"libraryDescription[{libraryDescription}] libraryVersion[{info.libraryVersion.major}.{info.libraryVersion.minor}]");
            }
            else
            {
                upper.LogVerbose($"Unable to get PKCS11 module information: {res}");
            }
        }
    }

    /// <summary>
    /// Signs data with the private key in slotId whose CKA_ID is keyId. It opens a session, finds
    /// the key, logs in if needed, runs a two-call C_Sign and returns the signature bytes.
    /// </summary>
    public override async Task<byte[]> SignAsync(ulong slotId, byte[] keyId, SshKeyType keyType, byte[] data)
    {
        // PKCS11 is single threaded
        try
        {
            // The lock is taken inside the try, and the outer finally always releases it. Login
            // may release and re-take it while this method waits.
            Monitor.Enter(mutex);

            if (call.C_OpenSession(slotId, CKF_SERIAL_SESSION | CKF_RW_SESSION, nint.Zero, nint.Zero, out var session) != CKR_OK)
                throw new Exception("Failed to open PKCS11 session for signing");

            bool sessionOpened = true;
            bool isLoggedIn = false;
            try
            {
                // Some keys are visible without a login. Only when this first search fails does
                // the user get a PIN prompt, and then the search runs again.
                if (FindKey(session, keyId, out var privKeyHandle) < 0)
                {
                    await Login(session);
                    isLoggedIn = true;

                    if (FindKey(session, keyId, out privKeyHandle) < 0)
                        throw new Exception("Failed to find the PKCS11 private key object for signing");
                }

                // keyType RSA selects CKM_RSA_PKCS; every other value selects CKM_ECDSA. Neither
                // mechanism takes a parameter.
                var mechanism = new CK_MECHANISM()
                {
                    mechanism = keyType == SshKeyType.RSA ? CKM_RSA_PKCS : CKM_ECDSA,
                    parameterLen = 0
                };

                var ret = call.C_SignInit(session, ref mechanism, privKeyHandle);

                if (ret != CKR_OK)
                    throw new Exception("Failed to initiate PKCS11 ECDSA signing");

                // Sign twice: first to get signature length, second to get signature
                call.C_Sign(session, data, (ulong)data.Length, null, out var signatureLength);

                // The buffer is sized from the length reported by the first call, and the second
                // call writes the signature into it.
                var signature = new byte[signatureLength];
                ret = call.C_Sign(session, data, (ulong)data.Length, signature, out signatureLength);

                if (ret != CKR_OK)
                    throw new Exception("Failed to execute PKCS11 signing");

                return signature;
            }
            finally
            {
                // Logs out only if this call logged in. The session is then closed on every path,
                // including exceptions.
                if (isLoggedIn)
                    call.C_Logout(session);

                if (sessionOpened)
                    call.C_CloseSession(session);
            }
        }
        finally
        {
            Monitor.Exit(mutex);
        }
    }

    /// <summary>
    /// Every function uses the C calling convention. Every ulong parameter and return value stands
    /// for a native CK_ULONG or CK_RV.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate ulong C_GetFunctionListDelegate(out nint functionList);

    /// <summary>
    /// A null slotIds pointer turns this into a count query, which both slot walks use before
    /// allocating their arrays.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate ulong C_GetSlotListDelegate(byte tokenPresent, ulong* slotIds, ref ulong count);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_InitializeDelegate(nint initArgs);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_FinalizeDelegate(nint reserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_GetInfoDelegate(out CK_INFO info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_OpenSessionDelegate(ulong slotId, ulong flags, nint pApplication, nint notify, out ulong phSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_CloseSessionDelegate(ulong hSession);

    /// <summary>
    /// In and Out together make the marshaller copy the module's updates to valueLen back into the
    /// managed array, which the two-pass attribute reads depend on.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_GetAttributeValueDelegate(ulong hSession, ulong hObject, [Out, In] CK_ATTRIBUTE[] pTemplate, ulong ulCount);

    /// <summary>
    /// The template array is copied to native memory only for the duration of the call, so its
    /// pValue pointers must stay valid while the search is active.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_FindObjectsInit(ulong hSession, CK_ATTRIBUTE[] pTemplate, ulong ulCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_FindObjectsDelegate(ulong hSession, out ulong phObject, ulong ulMaxObjectCount, out ulong pulObjectCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_FindObjectsFinalDelegate(ulong hSession);

    /// <summary>
    /// The PIN is passed as raw bytes with an explicit length.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_LoginDelegate(ulong hSession, ulong userType, byte[] pin, ulong pinLenght);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_LogoutDelegate(ulong hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_SignInitDelegate(ulong session, ref CK_MECHANISM mechanism, ulong keyHandle);

    /// <summary>
    /// Passing null for signature asks only for the required length, which is returned through
    /// signatureLen.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong C_SignDelegate(ulong session, byte[] data, ulong dataLen, [Out] byte[] signature, out ulong signatureLen);
}
