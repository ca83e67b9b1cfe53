/*
 * Loads a PKCS#11 (Cryptoki) module from a DLL path and uses it to list public keys and
 * certificates on tokens and to sign data with a token's private key. Open loads the library,
 * copies its function table into CK_FUNCTION_LIST and initializes the module; the other methods
 * call through that table, so Open must run first. GetKeys and GetCertificates walk each slot that
 * holds a token and open a short session for each slot. SignAsync opens its own session, finds the
 * private key by ID, asks for a PIN and logs in when needed, then signs. The mutex serializes
 * calls into the module, and Login gives it up while it waits for the PIN.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Windows-only because PKCS#11 CK_ULONG values and handles are 32-bit unsigned longs on Windows,
/// which is why every handle, length and code below is a uint.
/// </summary>
[SupportedOSPlatform("windows")]
internal class Pkcs11Windows : Pkcs11
{
    /// <summary>
    /// Standard PKCS#11 values for flags, attribute types (CKA_), object classes (CKO_), key types
    /// (CKK_), mechanisms (CKM_), return codes (CKR_) and user types (CKU_), as passed to and
    /// returned by the module.
    /// </summary>
    private const byte CK_TRUE = 1;
    private const uint CKF_RW_SESSION = 0x00000002;
    private const uint CKF_SERIAL_SESSION = 0x00000004;
    private const uint CKA_CLASS = 0x00000000;
    private const uint CKA_VALUE = 0x00000011;
    private const uint CKA_ID = 0x00000102;
    private const uint CKA_KEY_TYPE = 0x00000100;
    private const uint CKA_MODULUS = 0x00000120;
    private const uint CKA_PUBLIC_EXPONENT = 0x00000122;
    private const uint CKA_EC_POINT = 0x00000181;
    private const uint CKA_EC_PARAMS = 0x00000180;
    private const uint CKO_PUBLIC_KEY = 0x00000002;
    private const uint CKO_PRIVATE_KEY = 0x00000003;
    private const uint CKO_CERTIFICATE = 0x00000001;
    private const uint CKK_RSA = 0x00000000;
    private const uint CKK_ECDSA = 0x00000003;
    private const uint CKM_RSA_PKCS = 0x00000001;
    private const uint CKM_ECDSA = 0x00001041;
    private const uint CKR_OK = 0x00000000;
    private const uint CKR_CRYPTOKI_ALREADY_INITIALIZED = 0x00000191;
    private const uint CKR_PIN_INCORRECT = 0x000000A0;
    private const uint CKU_USER = 1;

    /// <summary>
    /// Function table copied out of the module; it starts with null delegates and is filled only by
    /// a successful Open.
    /// </summary>
    private CK_FUNCTION_LIST call = new();
    /// <summary>
    /// Handle from NativeLibrary.Load; a non-zero value means a module is loaded, which Open and
    /// the finalizer both check.
    /// </summary>
    private nint libHandle = nint.Zero;
    /// <summary>
    /// True only when this instance's C_Initialize returned CKR_OK, so C_Finalize is not called on
    /// a module that some other caller initialized.
    /// </summary>
    private bool initialized;
    private readonly Upper upper;
    /// <summary>
    /// Guards every sequence of calls into the module; SignAsync takes it with Monitor rather than
    /// lock because it awaits inside.
    /// </summary>
    private readonly object mutex = new();

    public Pkcs11Windows(Upper upper)
    {
        this.upper = upper;
    }

    /// <summary>
    /// Finalizes the module only if Open initialized it, and unloads the library only if Open loaded it. libHandle is reset so
    /// this cannot run twice.
    /// </summary>
    ~Pkcs11Windows()
    {
        if (libHandle != nint.Zero)
        {
            if (initialized)
            {
                call.C_Finalize?.Invoke(nint.Zero);
            }

            NativeLibrary.Free(libHandle);
            libHandle = nint.Zero;
        }
    }

    /// <summary>
    /// Used when Open fails after loading: resetting call drops delegates that would otherwise
    /// point into the unloaded DLL.
    /// </summary>
    private void FreeLibrary()
    {
        call = new();
        NativeLibrary.Free(libHandle);
        libHandle = nint.Zero;
    }

    /// <summary>
    /// Adds every RSA or EC public key in one slot to keys. A slot whose session or search cannot
    /// start is skipped silently, and an object whose attributes cannot be read is skipped while
    /// the search goes on.
    /// </summary>
    private unsafe void CheckSlot(uint slotId, List<PublicKey> keys)
    {
        var rv = call.C_OpenSession(slotId, CKF_SERIAL_SESSION | CKF_RW_SESSION, 0, 0, out var session);

        if (rv != CKR_OK)
        {
            return;
        }

        try
        {
            // The template points at this local, which stays at a fixed address for the whole
            // method because it is a local in an unsafe method.
            uint p11ObjectClass = CKO_PUBLIC_KEY;
            var findTemplateClass = new[]
            {
                new CK_ATTRIBUTE
                {
                    type = CKA_CLASS,
                    pValue = &p11ObjectClass,
                    valueLen = sizeof(uint)
                }
            };

            rv = call.C_FindObjectsInit(session, findTemplateClass, 1);

            if (rv != CKR_OK)
            {
                return;
            }

            try
            {
                uint objectKeyType;

                // Reused for every object found; each C_GetAttributeValue call writes the key type
                // into objectKeyType through the pointer.
                var getTemplateKeyType = new[]
                {
                    new CK_ATTRIBUTE
                    {
                        type = CKA_KEY_TYPE,
                        pValue = &objectKeyType,
                        valueLen = sizeof(uint)
                    },
                };

                while (true)
                {
                    // Fetches one object per call; a found count of zero means the search is
                    // finished, and an error ends the loop.
                    rv = call.C_FindObjects(session, out var o, 1, out var found);

                    if (rv != CKR_OK)
                    {
                        break;
                    }

                    if (found == 0)
                    {
                        return;
                    }

                    rv = call.C_GetAttributeValue(session, o, getTemplateKeyType, 1);

                    if (rv != CKR_OK)
                    {
                        continue;
                    }

                    if (objectKeyType == CKK_RSA)
                    {
                        // The first call passes null pointers so the module reports each
                        // attribute's length in valueLen; the [In][Out] marshalling copies those
                        // lengths back into this array.
                        var getTemplateKeyRsa = new[]
                        {
                            new CK_ATTRIBUTE {type = CKA_ID, pValue = null, valueLen = 0},
                            new CK_ATTRIBUTE {type = CKA_MODULUS, pValue = null, valueLen = 0},
                            new CK_ATTRIBUTE {type = CKA_PUBLIC_EXPONENT, pValue = null, valueLen = 0},
                        };

                        rv = call.C_GetAttributeValue(session, o, getTemplateKeyRsa, (uint)getTemplateKeyRsa.Length);

                        if (rv != CKR_OK)
                        {
                            continue;
                        }

                        var id = new byte[getTemplateKeyRsa[0].valueLen];
                        var modulus = new byte[getTemplateKeyRsa[1].valueLen];
                        var exponent = new byte[getTemplateKeyRsa[2].valueLen];

                        // Second pass: the byte arrays are pinned and their addresses placed in
                        // the template so the module can write the values. For a 2048-bit key the
                        // modulus array is typically 256 bytes.
                        fixed (byte* pId = id, pModulus = modulus, pExponent = exponent)
                        {
                            getTemplateKeyRsa[0].pValue = pId;
                            getTemplateKeyRsa[1].pValue = pModulus;
                            getTemplateKeyRsa[2].pValue = pExponent;
                            rv = call.C_GetAttributeValue(session, o, getTemplateKeyRsa, (uint)getTemplateKeyRsa.Length);
                        }

                        if (rv != CKR_OK)
                        {
                            continue;
                        }

                        // The CKA_ID bytes are kept with the key, and FindKey later searches
                        // private keys by these same ID bytes.
                        var pkcs11RsaKey = new Pkcs11Key(RsaKey.From(modulus, exponent), this, slotId, id);
                        keys.Add(pkcs11RsaKey);
                    }
                    else if (objectKeyType == CKK_ECDSA)
                    {
                        // Same two-pass read as the RSA branch; CKA_EC_PARAMS holds the curve
                        // parameters and CKA_EC_POINT the public point.
                        var getTemplateKeyEcdsa = new[]
                        {
                            new CK_ATTRIBUTE {type = CKA_ID, pValue = null, valueLen = 0},
                            new CK_ATTRIBUTE {type = CKA_EC_PARAMS, pValue = null, valueLen = 0},
                            new CK_ATTRIBUTE {type = CKA_EC_POINT, pValue = null, valueLen = 0},
                        };

                        rv = call.C_GetAttributeValue(session, o, getTemplateKeyEcdsa, (uint)getTemplateKeyEcdsa.Length);

                        if (rv != CKR_OK)
                        {
                            continue;
                        }

                        var id = new byte[getTemplateKeyEcdsa[0].valueLen];
                        var eckey = new byte[getTemplateKeyEcdsa[1].valueLen];
                        var ecpoint = new byte[getTemplateKeyEcdsa[2].valueLen];

                        fixed (byte* pId = id, pEckey = eckey, pEcpoint = ecpoint)
                        {
                            getTemplateKeyEcdsa[0].pValue = pId;
                            getTemplateKeyEcdsa[1].pValue = pEckey;
                            getTemplateKeyEcdsa[2].pValue = pEcpoint;
                            rv = call.C_GetAttributeValue(session, o, getTemplateKeyEcdsa,
                                (uint)getTemplateKeyEcdsa.Length);
                        }

                        if (rv != CKR_OK)
                        {
                            continue;
                        }

                        var pkcs11EcdsaKey = new Pkcs11Key(EcdsaKey.From(eckey, ecpoint), this, slotId, id);
                        keys.Add(pkcs11EcdsaKey);
                    }
                    else
                    {
                        upper.LogMessage($"Unsupported PKCS11 key type: {objectKeyType}");
                    }
                }
            }
            finally
            {
                // Runs on every exit from the loop, including the return on an empty result, so
                // the session's search is always ended before the session is closed.
                call.C_FindObjectsFinal(session);
            }
        }
        finally
        {
            call.C_CloseSession(session);
        }
    }

    /// <summary>
    /// Looks for a private-key object whose CKA_ID equals keyId and returns the first match's
    /// handle. The search is ended before its result is checked, so the session can be reused for
    /// signing or a second search after login.
    /// </summary>
    private unsafe CompletionCode FindKey(uint session, byte[] keyId, out uint keyHandle)
    {
        uint p11ObjectClass = CKO_PRIVATE_KEY;

        // Pins keyId so the CKA_ID attribute can point at its bytes while the module compares
        // them.
        fixed (byte* pkid = keyId)
        {
            var template = new[]
            {
                new CK_ATTRIBUTE
                {
                    type = CKA_CLASS,
                    pValue = &p11ObjectClass,
                    valueLen = sizeof(uint)
                },
                new CK_ATTRIBUTE
                {
                    type = CKA_ID,
                    pValue = pkid,
                    valueLen = (uint)keyId.Length
                }
            };

            var rv = call.C_FindObjectsInit(session, template, 2);

            if (rv != CKR_OK)
            {
                keyHandle = 0;
                return CompletionCode.FAIL;
            }

            rv = call.C_FindObjects(session, out keyHandle, 1, out var found);
            call.C_FindObjectsFinal(session);

            if (rv != CKR_OK || found == 0)
            {
                return CompletionCode.FAIL;
            }
        }

        return CompletionCode.SUCCESS;
    }

    /// <summary>
    /// Collects every certificate from every slot that holds a token. The slot list is read twice:
    /// once with a null buffer to get the count, then into an array of that size.
    /// </summary>
    public override unsafe void GetCertificates(List<X509Certificate2> certificates)
    {
        lock (mutex)
        {
            uint count = 0;
            // CK_TRUE restricts the list to slots with a token present.
            call.C_GetSlotList(CK_TRUE, null, ref count);
            if (count == 0)
            {
                return; // no tokens ! or error
            }

            var slots = new uint[count];
            fixed (uint* ps = slots)
            {
                call.C_GetSlotList(CK_TRUE, ps, ref count);
            }

            for (uint i = 0; i < count; i++)
            {
                GetCertificates(slots[i], certificates);
            }
        }
    }

    /// <summary>
    /// Opens a session on one slot and loads the CKA_VALUE of each certificate object into an
    /// X509Certificate2. Unlike CheckSlot, it throws when the session or the search cannot start.
    /// </summary>
    public unsafe void GetCertificates(uint slotId, List<X509Certificate2> certificates)
    {
        var rv = call.C_OpenSession(slotId, CKF_SERIAL_SESSION | CKF_RW_SESSION, 0, 0, out var session);

        if (rv != CKR_OK)
        {
            throw new Exception();
        }

        try
        {
            uint p11ObjectClass = CKO_CERTIFICATE;
            var findTemplateClass = new[]
            {
                new CK_ATTRIBUTE
                {
                    type = CKA_CLASS,
                    pValue = &p11ObjectClass,
                    valueLen = sizeof(uint)
                }
            };

            rv = call.C_FindObjectsInit(session, findTemplateClass, 1);

            if (rv != CKR_OK)
            {
                throw new Exception();
            }

            try
            {
                uint out1, out2;

                while (true)
                {
                    rv = call.C_FindObjects(session, out out1, 1, out out2);
                    if (rv != CKR_OK)
                    {
                        break;
                    }

                    if (out2 == 0)
                    {
                        return;
                    }

                    // A new template is built for each object because valueLen is overwritten by
                    // the length query and must start at zero with a null pointer.
                    var template = new[]
                    {
                        new CK_ATTRIBUTE {type = CKA_VALUE, pValue = null, valueLen = 0}
                    };

                    rv = call.C_GetAttributeValue(session, out1, template, 1);
                    if (rv != CKR_OK)
                    {
                        continue;
                    }

                    var value = new byte[template[0].valueLen];
                    fixed (byte* p = value)
                    {
                        template[0].pValue = p;
                        rv = call.C_GetAttributeValue(session, out1, template, 1);
                        // continue inside the fixed block skips this certificate and goes on to
                        // the next object.
                        if (rv != CKR_OK)
                        {
                            continue;
                        }
                    }

                    // CKA_VALUE of a certificate object holds the encoded certificate, which the
                    // loader parses.
                    var cert = X509CertificateLoader.LoadCertificate(value);
                    certificates.Add(cert);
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
    /// Same slot enumeration as GetCertificates, handing each slot to CheckSlot to collect public
    /// keys.
    /// </summary>
    public override unsafe void GetKeys(List<PublicKey> keys)
    {
        lock (mutex)
        {
            uint count = 0;
            call.C_GetSlotList(CK_TRUE, null, ref count);
            if (count == 0)
            {
                return; // no tokens ! or error
            }

            var slots = new uint[count];
            fixed (uint* ps = slots)
            {
                call.C_GetSlotList(CK_TRUE, ps, ref count);
            }

            for (uint i = 0; i < count; i++)
            {
                CheckSlot(slots[i], keys);
            }
        }
    }

    /// <summary>
    /// Prompts for a PIN until C_Login succeeds. The caller holds the mutex on entry; it is
    /// released for the prompt and held again on every way out, so the caller's own Monitor.Exit
    /// still matches.
    /// </summary>
    private async Task Login(uint session)
    {
        Monitor.Exit(mutex);

        try
        {
            while (true)
            {
                // The prompt is awaited without the mutex, so other threads can use the module
                // while the user types.
                var pinText = await upper.InteractiveStringAsync(
                    (int)Interactive.Message.AUTH_PIN,
                    "PIN:",
                    Interactive.Type.ECHO_OFF, "Smartcard");

                // A null answer means the prompt was dismissed, which ends the loop as a
                // cancellation.
                if (pinText is null)
                {
                    throw new OperationCanceledException();
                }

                var pin = System.Text.Encoding.UTF8.GetBytes(pinText);

                // Each login attempt is made under the mutex; only CKR_PIN_INCORRECT leads to
                // another prompt, while any other failure code throws.
                lock (mutex)
                {
                    var rv = call.C_Login(session, CKU_USER, pin, (uint)pin.Length);

                    if (rv == CKR_OK)
                    {
                        break;
                    }

                    if (rv != CKR_PIN_INCORRECT)
                    {
                        upper.LogMessage("Failed PKCS11 session login for signing");
                        throw new AuthenticationException();
                    }
                }
            }
        }
        catch
        {
            upper.LogMessage("Failed to get required PIN for PKCS11 session login for signing");
            throw;
        }
        finally
        {
            Monitor.Enter(mutex);
        }
    }

    /// <summary>
    /// Loads the module at providerPath and initializes it; a second call while a module is loaded
    /// does nothing, even for a different path.
    /// </summary>
    public override void Open(string providerPath)
    {
        if (libHandle != nint.Zero)
        {
            return;
        }

        libHandle = NativeLibrary.Load(providerPath);
        C_GetFunctionListDelegate C_GetFunctionList =
            Marshal.GetDelegateForFunctionPointer<C_GetFunctionListDelegate>(
                NativeLibrary.GetExport(libHandle, "C_GetFunctionList"));
        // C_GetFunctionList hands back a pointer to the module's function table, which is copied
        // into managed delegates.
        var rv = C_GetFunctionList(out var p);

        if (rv != CKR_OK)
        {
            FreeLibrary();
            throw new Exception($"Unable to get PKCS11 function list: {rv}");
        }

        call = Marshal.PtrToStructure<CK_FUNCTION_LIST>(p);
        // A null argument asks for default initialization.
        rv = call.C_Initialize.Invoke(nint.Zero);
        initialized = rv == CKR_OK;

        switch (rv)
        {
            // CKR_CRYPTOKI_ALREADY_INITIALIZED means another user of the same module initialized
            // it, so the module is usable but initialized stays false.
            case CKR_OK:
            case CKR_CRYPTOKI_ALREADY_INITIALIZED:
                Path = providerPath;

                // Module details are logged only above verbosity level 1.
                if (upper.VerboseLevel > 1)
                {
                    rv = call.C_GetInfo(out CK_INFO info);
                    if (rv == CKR_OK)
                    {
                        // The 32-byte fixed fields are decoded whole, so any padding in them
                        // appears in the log text.
                        var manufacturerId = System.Text.Encoding.UTF8.GetString(info.manufacturerID);
                        var description = System.Text.Encoding.UTF8.GetString(info.libraryDescription);
                        upper.LogVerbose($"manufacturerID[{manufacturerId}] cryptokiVersion[{info.cryptokiVersion.major}.{info.cryptokiVersion.minor}]");
                        upper.LogVerbose($"libraryDescription[{description}] libraryVersion[{info.libraryVersion.major}.{info.libraryVersion.minor}]");
                    }
                    else
                    {
                        upper.LogVerbose($"Unable to get PKCS11 module information: {rv}");
                    }
                }

                break;
            // Any other initialization result unloads the library before throwing, leaving the
            // instance ready for another Open.
            default:
                FreeLibrary();
                throw new Exception($"Error initializing PKCS11 module: {rv}");
        }
    }

    /// <summary>
    /// Signs data with the private key whose CKA_ID is keyId in the given slot, returning the
    /// signature as produced by the module. The mutex is held for the whole operation except while
    /// Login waits for the PIN.
    /// </summary>
    public override async Task<byte[]> SignAsync(ulong slotId, byte[] keyId, SshKeyType keyType, byte[] data)
    {
        Monitor.Enter(mutex);

        try
        {
            // The slot ID is narrowed to uint because CK_ULONG is 32 bits here.
            var rv = call.C_OpenSession((uint)slotId, CKF_SERIAL_SESSION | CKF_RW_SESSION, nint.Zero, nint.Zero, out uint session);

            if (rv != CKR_OK)
            {
                throw new Exception("Failed to open PKCS11 session for signing");
            }

            var loggedIn = false;

            try
            {
                var keyFound = FindKey(session, keyId, out var privateKeyHandle);

                // Private keys are often visible only after login, so a failed first search leads
                // to a PIN login and a second search in the same session.
                if (keyFound < 0)
                {
                    await Login(session);
                    loggedIn = true;
                    keyFound = FindKey(session, keyId, out privateKeyHandle);
                }

                if (keyFound < 0)
                {
                    throw new Exception("Failed to find the PKCS11 private key object for signing");
                }

                // RSA keys use CKM_RSA_PKCS; every other key type is signed with CKM_ECDSA.
                // Neither mechanism takes parameters, so pParameter stays null.
                var mechanism = new CK_MECHANISM
                {
                    mechanism = keyType == SshKeyType.RSA ? CKM_RSA_PKCS : CKM_ECDSA,
                    parameterLen = 0
                };

                rv = call.C_SignInit(session, ref mechanism, privateKeyHandle);

                if (rv != CKR_OK)
                {
                    throw new Exception("Failed to initiate PKCS11 ECDSA signing");
                }

                // The first C_Sign call with a null buffer only reports the signature length; the
                // second fills an array of that size. For a 2048-bit RSA key that length is 256
                // bytes.
                call.C_Sign(session, data, (uint)data.Length, null, out var signLen);
                var signature = new byte[signLen];
                rv = call.C_Sign(session, data, (uint)data.Length, signature, out signLen);

                if (rv != CKR_OK)
                {
                    throw new Exception("Failed to execute PKCS11 signing");
                }

                return signature;
            }
            finally
            {
                // Logout happens only when this call logged in, then the session is always closed,
                // even when signing throws.
                if (loggedIn)
                {
                    call.C_Logout(session);
                }

                call.C_CloseSession(session);
            }
        }
        finally
        {
            Monitor.Exit(mutex);
        }
    }

    /// <summary>
    /// Entry point looked up by name in the DLL; its result pointer is the function table.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate uint C_GetFunctionListDelegate(out nint functionList);

    /// <summary>
    /// Field order must match the PKCS#11 function list exactly, because PtrToStructure reads it
    /// slot by slot. Entries that are never called are kept as raw nint so the later fields keep
    /// their positions.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal unsafe struct CK_FUNCTION_LIST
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

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate uint C_GetSlotListDelegate(byte tokenPresent, uint* slotIds, ref uint count);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_GetInfoDelegate(out CK_INFO info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_OpenSessionDelegate(uint slotId, uint flags, nint pApplication, nint notify,
        out uint phSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_CloseSessionDelegate(uint hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_LoginDelegate(uint hSession, uint userType, byte[] pin,
        uint pinLenght);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_LogoutDelegate(uint hSession);

    /// <summary>
    /// [In][Out] makes the marshaller copy the module's updated valueLen and pointer fields back
    /// into the managed template, which the length queries depend on.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_GetAttributeValueDelegate(uint hSession, uint hObject, [In] [Out] CK_ATTRIBUTE[] pTemplate,
        uint ulCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_FindObjectsInit(uint hSession, CK_ATTRIBUTE[] pTemplate, uint ulCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_FindObjectsDelegate(uint hSession, out uint phObject, uint ulMaxObjectCount, out uint pulObjectCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_FindObjectsFinalDelegate(uint hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_SignInitDelegate(uint session, ref CK_MECHANISM mechanism, uint keyHandle);

    /// <summary>
    /// [Out] on signature lets a null array pass as a null pointer for the length query and a real
    /// array receive the signature bytes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_SignDelegate(uint session, byte[] data, uint dataLen,
        [Out] byte[] signature, out uint signatureLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_InitializeDelegate(nint initArgs);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint C_FinalizeDelegate(nint reserved);

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CK_VERSION
    {
        public byte major;
        public byte minor;
    }

    /// <summary>
    /// One template entry: the attribute type, a pointer to its value buffer and the buffer length
    /// in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal unsafe struct CK_ATTRIBUTE
    {
        public uint type;
        public void* pValue;
        public uint valueLen;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CK_MECHANISM
    {
        public uint mechanism;
        public unsafe void* pParameter;
        public uint parameterLen;
    }

    /// <summary>
    /// Filled by C_GetInfo; the two byte arrays are fixed 32-byte fields inside the structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CK_INFO
    {
        public CK_VERSION cryptokiVersion;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public readonly byte[] manufacturerID;

        public uint flags;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public readonly byte[] libraryDescription;

        public CK_VERSION libraryVersion;
    }
}
