/*
 * Signs caller-supplied client data with a FIDO2 credential through the Windows webauthn.dll API.
 * IsSupported probes once whether the library loads and exports WebAuthNAuthenticatorGetAssertion,
 * then caches the answer in a static field. Sign copies the application id, hash algorithm name,
 * credential type and key handle into stack buffers that cannot move, and pins the data. It then
 * builds the native option structs, calls GetAssertion, turns failure HRESULTs into exceptions and
 * reads flags and the counter from the authenticator data. The native assertion is freed before
 * Sign returns. SignAsync only moves Sign onto the thread pool.
 */
using System.Buffers;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Authentication;

namespace Daldevel.Protocols.Core.Fido2;

[SupportedOSPlatform("windows")]
internal class WebAuthn
{
    /// <summary>
    /// Passed as dwTimeoutMilliseconds. When it elapses, GetAssertion returns the code that Sign
    /// turns into TimeoutException.
    /// </summary>
    private const int TIMEOUT_MILLISECONDS = 60000; // one minute
    /// <summary>
    /// Null until the first IsSupported call; after that it holds that call's answer for the life
    /// of the process.
    /// </summary>
    private static bool? isSupported = null;

    /// <summary>
    /// Sent to GetAssertion as a null-terminated UTF-16 string. Its length sizes a stack buffer in
    /// Sign.
    /// </summary>
    public required string ApplicationId { get; init; }

    /// <summary>
    /// Becomes the id of the only credential in the allow list, copied onto the stack for the call.
    /// </summary>
    public required byte[] KeyHandle { get; init; }

    public required Upper Upper { get; init; }

    /// <summary>
    /// Sign throws AuthenticationException when this is false, before it touches any native memory.
    /// </summary>
    public required bool UserPresence { get; init; }

    /// <summary>
    /// Chooses the dwUserVerificationRequirement value: 1 when set, otherwise 3.
    /// </summary>
    public required bool UserVerification { get; init; }

    public static bool IsSupported()
    {
        if (isSupported.HasValue)
        {
            return isSupported.Value;
        }

        // Starts as false so that every path that fails to reach the export check caches false,
        // for example on another OS or when the library is missing.
        isSupported = false;

        if (OperatingSystem.IsWindows())
        {
            try
            {
                // The library is loaded only to look up the export, then freed in the finally
                // block. The DllImport calls below load it on their own.
                nint handle = NativeLibrary.Load("webauthn.dll");
                try
                {
                    NativeLibrary.GetExport(handle, "WebAuthNAuthenticatorGetAssertion");
                    isSupported = true;
                }
                finally
                {
                    NativeLibrary.Free(handle);
                }
            }
            catch (DllNotFoundException)
            {
            }
        }
        return isSupported.Value;
    }

    /// <summary>
    /// Each array already ends in '\0', so copying the whole array gives a terminated native
    /// string; "SHA-256" plus the terminator is 8 chars.
    /// </summary>
    private static readonly char[] hashAlgo = "SHA-256\0".ToCharArray();
    private static readonly char[] credentialType = "public-key\0".ToCharArray();

    public unsafe (byte[] signature, int counter, byte flags) Sign(ReadOnlyMemory<byte> data)
    {
        if (!UserPresence)
        {
            throw new AuthenticationException("User presence is required for WebAuthn signing");
        }

        using MemoryHandle pin = data.Pin();

        // MainWindowHandle is zero for a process without a main window; that value is still passed
        // through as the parent handle.
        nint hWnd = Process.GetCurrentProcess().MainWindowHandle;

        // One extra slot holds the terminator. An 11-char id uses a 12-char buffer, and '\0' goes
        // at index 11.
        var appId = stackalloc char[this.ApplicationId.Length + 1];
        this.ApplicationId.AsSpan().CopyTo(new Span<char>(appId, this.ApplicationId.Length));
        appId[this.ApplicationId.Length] = '\0';

        // No extra slot is needed here because hashAlgo already carries its terminator.
        var hashAlgoString = stackalloc char[hashAlgo.Length];
        hashAlgo.AsSpan().CopyTo(new Span<char>(hashAlgoString, hashAlgo.Length));

        // pbClientDataJSON points into memory pinned by the using statement above. That pin lasts
        // until Sign returns, so it covers the native call.
        WEBAUTHN_CLIENT_DATA clientData = new WEBAUTHN_CLIENT_DATA
        {
            dwVersion = 1,
            cbClientDataJSON = (uint)data.Length,
            pbClientDataJSON = (byte*)pin.Pointer,
            pwszHashAlgId = hashAlgoString,
        };

        var credentialTypeString = stackalloc char[credentialType.Length];
        credentialType.AsSpan().CopyTo(new Span<char>(credentialTypeString, credentialType.Length));

        // Managed arrays can move during garbage collection but stackalloc memory cannot, so the
        // native struct gets a stable pointer.
        var keyHandleBytes = stackalloc byte[this.KeyHandle.Length];
        this.KeyHandle.AsSpan().CopyTo(new Span<byte>(keyHandleBytes, this.KeyHandle.Length));

        WEBAUTHN_CREDENTIAL credential = new WEBAUTHN_CREDENTIAL
        {
            dwVersion = 1,
            cbId = (uint)this.KeyHandle.Length,
            pbId = keyHandleBytes,
            pwszCredentialType = credentialTypeString,
        };

        // CredentialList points at the local credential, so the allow list holds exactly one
        // entry. Every field not set here stays zero: no extensions, no attachment preference and
        // no flags.
        var assertionOptions = new WEBAUTHN_AUTHENTICATOR_GET_ASSERTION_OPTIONS
        {
            dwVersion = 1,
            dwTimeoutMilliseconds = TIMEOUT_MILLISECONDS,
            CredentialList = new WEBAUTHN_CREDENTIALS
            {
                cCredentials = 1,
                pCredentials = &credential,
            },
            dwUserVerificationRequirement = (uint)(this.UserVerification ? 1 : 3), // WEBAUTHN_USER_VERIFICATION_REQUIREMENT_DISCOURAGED
        };

        // Blocks until the user responds to the prompt, the timeout passes or an error occurs. On
        // return, assertion points to memory owned by the library.
        var result = WebAuthNAuthenticatorGetAssertion(hWnd, appId, &clientData, &assertionOptions, out WEBAUTHN_ASSERTION* assertion);
        try
        {
            // A nonzero HRESULT is a failure. The timeout and cancel codes get their own exception
            // types so callers can tell them apart. Any other code becomes AuthenticationException
            // carrying the system message and the hex value.
            if (result != 0)
            {
                if (result == unchecked((int)0x800705B4)) // HRESULT_FROM_WIN32(ERROR_TIMEOUT)
                {
                    throw new TimeoutException("WebAuthn GetAssertion timed out");
                }

                if (result == unchecked((int)0x800704c7)) // https://learn.microsoft.com/en-us/windows/win32/api/winerror/ne-winerror-win32_error
                {
                    throw new OperationCanceledException("WebAuthn GetAssertion aborted");
                }

                Win32Exception win32Exception = new Win32Exception(result);

                throw new AuthenticationException($"WebAuthn GetAssertion failed: {win32Exception.Message} 0x{result:X8}");
            }

            // This span reads native memory owned by the assertion. It stays valid only until the
            // finally block frees the assertion.
            Span<byte> authenticatorData = new Span<byte>(assertion->pbAuthenticatorData,
                (int)assertion->cbAuthenticatorData);

            // cf. https://developers.yubico.com/WebAuthn/WebAuthn_Developer_Guide/WebAuthn_Client_Registration.html
            if (authenticatorData.Length < 37)
            {
                // Authenticator data starts with a 32-byte relying-party id hash, one flags byte
                // and a 4-byte sign counter, so fewer than 37 bytes cannot hold the fields read
                // below.
                throw new Exception("WebAuthn GetAssertion returned invalid authenticator data");
            }

            // The flags byte sits at offset 32, right after the 32-byte hash.
            byte flags = authenticatorData[32];
            // Big-endian assembly: bytes 00 00 01 02 give 258. A first byte of 0x80 or more sets
            // the int's sign bit, so the counter comes out negative.
            int counter = (authenticatorData[33] << 24)
                          + (authenticatorData[34] << 16)
                          + (authenticatorData[35] << 8)
                          + authenticatorData[36];

            // ToArray copies the signature out of native memory before the finally block releases
            // it.
            return (new Span<byte>(assertion->pbSignature, (int)assertion->cbSignature).ToArray(), counter, flags);
        }
        finally
        {
            // Runs on every path after the call returns, including the exceptions thrown above.
            WebAuthNFreeAssertion(assertion);
        }
    }

    public async Task<(byte[] signature, int counter, byte flags)> SignAsync(ReadOnlyMemory<byte> data, CancellationToken cancel)
    {
        // The token only stops Sign from starting if it is cancelled before Task.Run schedules it.
        // Once Sign is running, the native call ends only on user action or the timeout.
        return await Task.Run(() => Sign(data), cancel);
    }

    /// <summary>
    /// Fields follow the native struct's order under sequential layout, so reordering them would
    /// break the reads. Sign uses only the authenticator data and signature lengths and pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WEBAUTHN_ASSERTION
    {
        public uint dwVersion; // Version of this structure, to allow for modifications in the future.
        public uint cbAuthenticatorData; // Size of pbAuthenticatorData.
        public unsafe byte* pbAuthenticatorData; // Authenticator data that was created for this assertion.
        public uint cbSignature; // Size of pbSignature.
        public unsafe byte* pbSignature; // Signature that was generated for this assertion.
        public WEBAUTHN_CREDENTIAL Credential; // Credential that was used for this assertion. This field may be zero if credential wasn't specified in input list and there was only one credential that has a
        public uint cbUserId; // Size of pbUserId.
        public unsafe byte* pbUserId; // User that was identified for this assertion. This field may be zero if the authenticator didn't identify the user. For Ctap1/U2F or if the assertion's user verificationwasn't pe
        public WEBAUTHN_EXTENSIONS Extensions; // Extensions
        public uint cbCredLargeBlob;
        public unsafe byte* pbCredLargeBlob;
        public uint dwCredLargeBlobStatus;
        public unsafe byte* pHmacSecret;
        public uint dwUsedTransport; // WEBAUTHN_CTAP_TRANSPORT_* - only valid if WEBAUTHN_API_VERSION_4
        public uint cbUnsignedExtensionOutputs; // only valid if WEBAUTHN_API_VERSION_5
        public unsafe byte* pbUnsignedExtensionOutputs; // only valid if WEBAUTHN_API_VERSION_5
        public uint cbClientDataJSON; // only valid if WEBAUTHN_API_VERSION_6
        public unsafe byte* pbClientDataJSON; // only valid if WEBAUTHN_API_VERSION_6
        public uint cbAuthenticationResponseJSON; // only valid if WEBAUTHN_API_VERSION_6
        public unsafe byte* pbAuthenticationResponseJSON; // only valid if WEBAUTHN_API_VERSION_6
    }

    /// <summary>
    /// Sign fills only the version, timeout, credential list and verification requirement; every
    /// later field stays zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WEBAUTHN_AUTHENTICATOR_GET_ASSERTION_OPTIONS
    {
        public uint dwVersion;
        public uint dwTimeoutMilliseconds;
        public WEBAUTHN_CREDENTIALS CredentialList;
        private WEBAUTHN_EXTENSIONS Extensions;
        public uint dwAuthenticatorAttachment;
        public uint dwUserVerificationRequirement;
        public uint dwFlags;
        public unsafe char* pwszU2fAppId;
        public unsafe uint* pbU2fAppId;
        public unsafe byte* pCancellationId;
        public unsafe byte* pAllowCredentialExList;
        public uint dwCredLargeBlobOperation;
        public uint cbCredLargeBlob;
        public unsafe byte* pbCredLargeBlob;
        public unsafe byte* pHmacSecretSaltValues;
        public uint bBrowserInPrivateMode;
        public unsafe byte* pLinkedDevice;
        public uint bAutoFill;
        public uint cbJsonExt;
        public unsafe byte* pbJsonExt;
        public uint cCredentialHints;
        public unsafe char** ppwszCredentialHints;
        public unsafe char* pwszRemoteWebOrigin;
        public uint cbPublicKeyCredentialRequestOptionsJSON;
        public unsafe byte* pbPublicKeyCredentialRequestOptionsJSON;
        public uint cbAuthenticatorId;
        public unsafe byte* pbAuthenticatorId;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WEBAUTHN_CLIENT_DATA
    {
        public uint dwVersion;
        public uint cbClientDataJSON;
        public unsafe byte* pbClientDataJSON;
        public unsafe char* pwszHashAlgId;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WEBAUTHN_CREDENTIAL
    {
        public uint dwVersion;
        public uint cbId;
        public unsafe byte* pbId;
        public unsafe char* pwszCredentialType;
    }

    /// <summary>
    /// A struct without StructLayout still gets sequential layout by default in C#, so these fields
    /// keep their declared order.
    /// </summary>
    private struct WEBAUTHN_CREDENTIALS
    {
        public uint cCredentials;
        public unsafe WEBAUTHN_CREDENTIAL* pCredentials;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WEBAUTHN_CREDENTIAL_EX
    {
#pragma warning disable 0649 // disabled warning about not being assigned
        public uint dwVersion;
        public uint cbId;
        public unsafe byte* pbId;
        public unsafe char* pwszCredentialType;
#pragma warning restore 0649
    }

    private struct WEBAUTHN_EXTENSIONS
    {
        public uint cExtensions;
        public unsafe byte* pExtensions;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WEBAUTHN_RP_ENTITY_INFORMATION
    {
        public uint dwVersion;
        public unsafe char* pwszId;
        public unsafe char* pwszName;
#pragma warning disable 0649 // disabled warning about not being assigned
        public nint pwszIcon; // Wstr - Not supported.
#pragma warning restore 0649
    }

    /// <summary>
    /// Strings go in as char* pointers, so CharSet performs no conversion on them. The out
    /// parameter receives a library-allocated assertion that must go back to WebAuthNFreeAssertion.
    /// </summary>
    [DllImport("webauthn.dll", CharSet = CharSet.Unicode)]
    private static extern unsafe int WebAuthNAuthenticatorGetAssertion(nint hWnd, char* pwszRpId, WEBAUTHN_CLIENT_DATA* pWebAuthNClientData, WEBAUTHN_AUTHENTICATOR_GET_ASSERTION_OPTIONS* pWebAuthNGetAssertionOptions, out WEBAUTHN_ASSERTION* ppWebAuthNAssertion);

    // pWebAuthNAssertion must be the exact address provided by win api
    [DllImport("webauthn.dll")]
    private static extern unsafe void WebAuthNFreeAssertion(WEBAUTHN_ASSERTION* pWebAuthNAssertion);
}
