/*
 * Answers a Keeper WebAuthn assertion request with a FIDO2 security key through P/Invoke calls
 * into libfido2. AuthenticatePublicKeyRequestAsync runs Authenticate on the thread pool.
 * Authenticate shows a cancellable prompt whose work is RunAssertion and whose cancel action is
 * CancelPending. RunAssertion serializes attempts and resets the cancel flag, then
 * AuthenticateOnce builds and hashes the client data and tries each detected device in turn
 * through TryGetAssertion and GetAssertion. The cancel flag, the cancel counter and the handle of
 * the device being asked are shared state, read and written only under PendingDeviceLock. A null
 * result means cancellation or failure.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using KeeperSecurity.Authentication;
using KeeperSecurity.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Answers Keeper's FIDO2 challenges through the shared libfido2 library.
    /// </summary>
    internal static class KeeperWebAuthnClient
    {
        /// <summary>
        /// Serializes attempts so concurrent Keeper traffic cannot interleave prompts from different devices.
        /// </summary>
        private static readonly SemaphoreSlim AttemptGate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// These masks and markers describe a CBOR byte-string header, the only CBOR that
        /// UnwrapAuthenticatorData recognizes.
        /// </summary>
        private const int CborAdditionalInfoMask = 0x1F;
        private const int CborByteStringMajorType = 0x40;
        private const int CborLengthFollowsInOneByte = 0x18;
        private const int CborLengthFollowsInTwoBytes = 0x19;
        private const int CborMajorTypeMask = 0xE0;
        private const int CborMaxInlineLength = 23;
        private const string CredentialTypePublicKey = "public-key";
        /// <summary>
        /// The value is passed to fido_dev_set_timeout, so each device is given 120000 ms to
        /// answer.
        /// </summary>
        private const int DefaultTimeoutMilliseconds = 120000;
        private const int FidoOk = 0;
        /// <summary>
        /// These three values match libfido2's fido_opt_t, where omit leaves the library default,
        /// false disables the option and true requires it.
        /// </summary>
        private const int FidoOptFalse = 1;
        private const int FidoOptOmit = 0;
        private const int FidoOptTrue = 2;
        private const int GateWaitSeconds = 5;
        private const string Library = "libfido2.so.1";
        /// <summary>
        /// The device list is allocated with this capacity, so at most 64 keys can be listed and
        /// tried.
        /// </summary>
        private const int MaxDeviceCount = 64;

        private static readonly object InitializationLock = new object();
        private static readonly object PendingDeviceLock = new object();

        /// <summary>
        /// CancelPending sets this flag, and RunAssertion recomputes it at the start of each
        /// attempt; it is checked before each device is tried and again right before a device is
        /// published.
        /// </summary>
        private static bool isCancelRequested;
        /// <summary>
        /// Guarded by PendingDeviceLock; counts cancels so an attempt can tell whether one arrived
        /// while it waited for the gate.
        /// </summary>
        private static int cancelGeneration;
        /// <summary>
        /// Guarded by InitializationLock so that fido_init runs once per process.
        /// </summary>
        private static bool isInitialized;
        /// <summary>
        /// Holds the device that is inside fido_dev_get_assert, so CancelPending can interrupt it.
        /// It is non-zero only while TryGetAssertion has the device open, and IntPtr.Zero
        /// otherwise.
        /// </summary>
        private static IntPtr pendingDevice;

        /// <summary>
        /// These declarations bind directly to libfido2 exports. A missing library or export raises
        /// DllNotFoundException or EntryPointNotFoundException on the first call, and
        /// AuthenticateOnce catches both.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_assert_allow_cred(IntPtr assertion, byte[] credentialId, UIntPtr credentialIdLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern UIntPtr fido_assert_authdata_len(IntPtr assertion, UIntPtr index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_assert_authdata_ptr(IntPtr assertion, UIntPtr index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern UIntPtr fido_assert_count(IntPtr assertion);

        /// <summary>
        /// The handle is passed by ref so the library can clear it once it has freed the assertion
        /// and its buffers.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern void fido_assert_free(ref IntPtr assertion);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern UIntPtr fido_assert_id_len(IntPtr assertion, UIntPtr index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_assert_id_ptr(IntPtr assertion, UIntPtr index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_assert_new();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_assert_set_clientdata_hash(IntPtr assertion, byte[] hash, UIntPtr hashLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_assert_set_rp(IntPtr assertion, [MarshalAs(UnmanagedType.LPUTF8Str)] string relyingPartyId);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_assert_set_up(IntPtr assertion, int userPresence);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_assert_set_uv(IntPtr assertion, int userVerification);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern UIntPtr fido_assert_sig_len(IntPtr assertion, UIntPtr index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_assert_sig_ptr(IntPtr assertion, UIntPtr index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_dev_cancel(IntPtr device);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_dev_close(IntPtr device);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern void fido_dev_free(ref IntPtr device);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_dev_get_assert(IntPtr device, IntPtr assertion, [MarshalAs(UnmanagedType.LPUTF8Str)] string pin);

        /// <summary>
        /// The count must equal the capacity given to fido_dev_info_new, which is why
        /// EnumerateDevicePaths passes MaxDeviceCount again.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern void fido_dev_info_free(ref IntPtr deviceList, UIntPtr count);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_dev_info_manifest(IntPtr deviceList, UIntPtr capacity, out UIntPtr found);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_dev_info_new(UIntPtr capacity);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_dev_info_path(IntPtr deviceInfo);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_dev_info_ptr(IntPtr deviceList, UIntPtr index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_dev_new();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_dev_open(IntPtr device, [MarshalAs(UnmanagedType.LPUTF8Str)] string devicePath);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern int fido_dev_set_timeout(IntPtr device, int milliseconds);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern void fido_init(int flags);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr fido_strerr(int result);

        public static Task<string> AuthenticatePublicKeyRequestAsync(PublicKeyCredentialRequestOptions request)
        {
            // Every null outcome, whether from a cancel, no device or a failed attempt, reaches
            // the caller as UserCancelConnectionException.
            return Task.Run(() => Authenticate(request) ?? throw new UserCancelConnectionException());
        }

        private static string Authenticate(PublicKeyCredentialRequestOptions request)
        {
            // The prompt's work lambda sets this captured local, and it is read only after the
            // Invoke call returns.
            string signature = null;
            var prompt = new CancellableWaitProgressViewModel(Properties.MsgResources.TouchSecurityKeyToContinue,
                120, () => signature = RunAssertion(request), CancelPending, "Keeper");

            IServiceExtensions.Instance.Invoke(() => ViewLocator.ShowDialog(prompt), false, false);
            return signature;
        }

        private static string AuthenticateOnce(PublicKeyCredentialRequestOptions request)
        {
            // These exact bytes are hashed for the authenticator and also returned as
            // clientDataJSON, so what the key signs matches what is sent.
            var clientDataBytes = JsonUtils.DumpJson(new SecurityKeyClientData
            {
                dataType = "webauthn.get",
                challenge = request.challenge,
                origin = ResolveOrigin(request)
            });
            var clientDataHash = SHA256.HashData(clientDataBytes);

            try
            {
                // Initialization is inside the try so that a missing or outdated library is
                // reported by the catches below.
                EnsureInitialized();
                var devicePaths = EnumerateDevicePaths();
                if (devicePaths.Length == 0)
                {
                    IServiceExtensions.Instance.LogDebug(
                        "Keeper: no FIDO2 security key was detected.",
                        DebugLevel.Error);
                    return null;
                }

                // Devices are tried in enumeration order, and the first one that yields an
                // assertion ends the loop. A device that fails is logged and the next one is
                // tried.
                foreach (var devicePath in devicePaths)
                {
                    // Each attempt opens the device anew.
                    lock (PendingDeviceLock)
                    {
                        // A cancel stops the loop before the next device is opened.
                        if (isCancelRequested)
                        {
                            return null;
                        }
                    }

                    var assertion = TryGetAssertion(devicePath, request, clientDataBytes, clientDataHash);
                    if (assertion is not null)
                    {
                        // The assertion is returned as UTF-8 JSON text.
                        return Encoding.UTF8.GetString(JsonUtils.DumpJson(assertion));
                    }
                }

                IServiceExtensions.Instance.LogDebug(
                    $"Keeper: security key authentication failed on all {devicePaths.Length} detected device(s).",
                    DebugLevel.Error);
            }
            catch (DllNotFoundException)
            {
                IServiceExtensions.Instance.LogDebug(
                    "Keeper: security keys require libfido2.so.1, which is not installed.",
                    DebugLevel.Error);
            }
            catch (EntryPointNotFoundException ex)
            {
                IServiceExtensions.Instance.LogDebug(
                    $"Keeper: the installed {Library} is too old for security key authentication ({ex.Message}).",
                    DebugLevel.Error);
            }
            catch (Exception ex)
            {
                IServiceExtensions.Instance.LogSilentError(ex, true);
            }

            return null;
        }

        /// <summary>
        /// Runs as the prompt's cancel action, on a thread other than the one in
        /// fido_dev_get_assert.
        /// </summary>
        private static void CancelPending()
        {
            lock (PendingDeviceLock)
            {
                // The flag is set even when no device is open, so the device loop in
                // AuthenticateOnce and the check in TryGetAssertion stop before the next open.
                isCancelRequested = true;
                // Increasing the counter lets a RunAssertion still waiting on the gate see that a
                // cancel arrived during its wait.
                cancelGeneration++;

                if (pendingDevice == IntPtr.Zero)
                {
                    return;
                }

                // libfido2 allows this call while a transaction is in flight.
                var result = fido_dev_cancel(pendingDevice);
                // A failed cancel is only logged, and the pending request then runs until it
                // answers or times out.
                if (result != FidoOk)
                {
                    IServiceExtensions.Instance.LogDebug(
                        $"Keeper: unable to cancel the pending security key request ({DescribeError(result)}).",
                        DebugLevel.Error);
                }
            }
        }

        /// <summary>
        /// The bytes are copied because the native buffers belong to the assertion, which
        /// GetAssertion frees in its finally block.
        /// </summary>
        private static byte[] CopyNativeBytes(IntPtr source, UIntPtr length)
        {
            if (source == IntPtr.Zero || (nint)length == 0)
            {
                return Array.Empty<byte>();
            }

            var value = new byte[(int)length];
            Marshal.Copy(source, value, 0, (int)length);
            return value;
        }

        private static string DescribeError(int result)
        {
            var ptr = fido_strerr(result);
            var message = ptr == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(ptr);
            // For example, result -7 with no message text gives "error -7"; with message text it
            // gives "text (-7)".
            return string.IsNullOrEmpty(message) ? $"error {result}" : $"{message} ({result})";
        }

        private static void EnsureInitialized()
        {
            lock (InitializationLock)
            {
                if (isInitialized)
                {
                    return;
                }

                // No flags, so FIDO_DEBUG stays off.
                fido_init(FidoOk);
                isInitialized = true;
            }
        }

        private static string[] EnumerateDevicePaths()
        {
            var deviceList = fido_dev_info_new((UIntPtr)MaxDeviceCount);
            if (deviceList == IntPtr.Zero)
            {
                return Array.Empty<string>();
            }

            try
            {
                // found receives the number of slots that were filled, which can be lower than the
                // capacity.
                var result = fido_dev_info_manifest(deviceList, (UIntPtr)MaxDeviceCount, out var found);
                if (result != FidoOk)
                {
                    IServiceExtensions.Instance.LogDebug(
                        $"Keeper: unable to enumerate security keys ({DescribeError(result)}).",
                        DebugLevel.Error);
                    return Array.Empty<string>();
                }

                var paths = new List<string>();
                for (var index = UIntPtr.Zero; index < found; index++)
                {
                    var deviceInfo = fido_dev_info_ptr(deviceList, index);
                    if (deviceInfo == IntPtr.Zero)
                    {
                        continue;
                    }

                    // Paths are copied into managed strings here because the native list they
                    // point into is freed in the finally block.
                    var devicePath = Marshal.PtrToStringUTF8(fido_dev_info_path(deviceInfo));
                    if (!string.IsNullOrEmpty(devicePath))
                    {
                        paths.Add(devicePath);
                    }
                }

                return paths.ToArray();
            }
            finally
            {
                fido_dev_info_free(ref deviceList, (UIntPtr)MaxDeviceCount);
            }
        }

        private static KeeperWebAuthnSignature GetAssertion(IntPtr device, string devicePath, PublicKeyCredentialRequestOptions request,
                                                            byte[] clientDataBytes, byte[] clientDataHash)
        {
            // The assertion's parameters must all be set before fido_dev_get_assert is called, and
            // its buffers are read only after that call succeeds.
            var assertion = fido_assert_new();
            if (assertion == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                var result = fido_assert_set_clientdata_hash(assertion, clientDataHash, (UIntPtr)clientDataHash.Length);
                if (result != FidoOk)
                {
                    IServiceExtensions.Instance.LogDebug(
                        $"Keeper: unable to set the security key client data ({DescribeError(result)}).",
                        DebugLevel.Error);
                    return null;
                }

                result = fido_assert_set_rp(assertion, request.rpId);
                if (result != FidoOk)
                {
                    IServiceExtensions.Instance.LogDebug(
                        $"Keeper: unable to set the security key relying party ({DescribeError(result)}).",
                        DebugLevel.Error);
                    return null;
                }

                // When the request has no allowCredentials, no allow list is set on the assertion.
                var allowCredentials = request.allowCredentials ?? Array.Empty<AllowCredential>();
                foreach (var credential in allowCredentials)
                {
                    var allowedId = CryptoUtils.Base64UrlDecode(credential.id);
                    fido_assert_allow_cred(assertion, allowedId, (UIntPtr)allowedId.Length);
                }

                // User presence is mandatory for a security key ceremony.
                fido_assert_set_up(assertion, FidoOptTrue);

                // For example, "required" maps to true and "discouraged" to false; "preferred",
                // null or any other value omits the option, so libfido2's default applies.
                var userVerification = MapUserVerification(request.userVerification);
                if (userVerification != FidoOptOmit)
                {
                    fido_assert_set_uv(assertion, userVerification);
                }

                // No PIN is passed.
                result = fido_dev_get_assert(device, assertion, null);
                if (result != FidoOk)
                {
                    IServiceExtensions.Instance.LogDebug(
                        $"Keeper: security key '{devicePath}' did not produce an assertion ({DescribeError(result)}).",
                        DebugLevel.Error);
                    return null;
                }

                if (fido_assert_count(assertion) == (UIntPtr)0)
                {
                    IServiceExtensions.Instance.LogDebug(
                        $"Keeper: security key '{devicePath}' returned no assertion statement.",
                        DebugLevel.Error);
                    return null;
                }

                // Only the first assertion statement is used, even if the key returned more than
                // one.
                var index = UIntPtr.Zero;
                var authenticatorData = UnwrapAuthenticatorData(CopyNativeBytes(
                    fido_assert_authdata_ptr(assertion, index),
                    fido_assert_authdata_len(assertion, index)));
                var signature = CopyNativeBytes(fido_assert_sig_ptr(assertion, index), fido_assert_sig_len(assertion, index));
                var credentialId = CopyNativeBytes(fido_assert_id_ptr(assertion, index), fido_assert_id_len(assertion, index));

                // When the key omits the credential id and the request allowed exactly one
                // credential, that allowed id is used, since it is the only one that can have
                // signed.
                if (credentialId.Length == 0 && allowCredentials.Length == 1)
                {
                    credentialId = CryptoUtils.Base64UrlDecode(allowCredentials[0].id);
                }

                // id and rawId carry the same base64url-encoded credential id.
                return new KeeperWebAuthnSignature
                {
                    id = CryptoUtils.Base64UrlEncode(credentialId),
                    rawId = CryptoUtils.Base64UrlEncode(credentialId),
                    response = new SignatureResponse
                    {
                        authenticatorData = CryptoUtils.Base64UrlEncode(authenticatorData),
                        clientDataJSON = CryptoUtils.Base64UrlEncode(clientDataBytes),
                        signature = CryptoUtils.Base64UrlEncode(signature)
                    },
                    type = CredentialTypePublicKey,
                    clientExtensionResults = new ClientExtensionResults()
                };
            }
            finally
            {
                fido_assert_free(ref assertion);
            }
        }

        private static int MapUserVerification(string userVerification)
        {
            return userVerification switch
            {
                "required" => FidoOptTrue,
                "discouraged" => FidoOptFalse,
                _ => FidoOptOmit
            };
        }

        private static string ResolveOrigin(PublicKeyCredentialRequestOptions request)
        {
            var appId = request.extensions?.appid;
            return string.IsNullOrEmpty(appId) ? $"https://{request.rpId}" : appId;
        }

        private static string RunAssertion(PublicKeyCredentialRequestOptions request)
        {
            // The counter is read before waiting on the gate so that a cancel made during the wait
            // can be told apart from an older one.
            int startGeneration;
            lock (PendingDeviceLock)
            {
                startGeneration = cancelGeneration;
            }

            // If an earlier attempt still holds the gate after five seconds, this attempt gives up
            // and returns null.
            if (!AttemptGate.Wait(TimeSpan.FromSeconds(GateWaitSeconds)))
            {
                IServiceExtensions.Instance.LogDebug(
                    "Keeper: a previous security key request is still waiting on the authenticator.",
                    DebugLevel.Error);
                return null;
            }

            try
            {
                lock (PendingDeviceLock)
                {
                    // The flag is set only after this thread holds the gate, so a cancel made
                    // before this attempt started cannot leak into it, while one made during the
                    // wait is kept.
                    isCancelRequested = cancelGeneration != startGeneration;
                }

                return AuthenticateOnce(request);
            }
            finally
            {
                // The gate is released even when AuthenticateOnce throws, so later attempts are
                // not blocked.
                AttemptGate.Release();
            }
        }

        private static KeeperWebAuthnSignature TryGetAssertion(string devicePath, PublicKeyCredentialRequestOptions request,
                                                               byte[] clientDataBytes, byte[] clientDataHash)
        {
            var device = fido_dev_new();
            if (device == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                var result = fido_dev_open(device, devicePath);
                if (result != FidoOk)
                {
                    IServiceExtensions.Instance.LogDebug(
                        $"Keeper: unable to open security key '{devicePath}' ({DescribeError(result)}).",
                        DebugLevel.Error);
                    return null;
                }

                try
                {
                    fido_dev_set_timeout(device, DefaultTimeoutMilliseconds);

                    lock (PendingDeviceLock)
                    {
                        // The cancel check and the publishing of the device share one lock. A
                        // cancel either is seen here, or sees the published device and calls
                        // fido_dev_cancel on it, with no gap between the two.
                        if (isCancelRequested)
                        {
                            return null;
                        }

                        pendingDevice = device;
                    }

                    return GetAssertion(device, devicePath, request, clientDataBytes, clientDataHash);
                }
                finally
                {
                    lock (PendingDeviceLock)
                    {
                        // The handle is cleared under the lock before it is closed, so
                        // CancelPending never calls fido_dev_cancel on a closed or freed device.
                        pendingDevice = IntPtr.Zero;
                    }

                    fido_dev_close(device);
                }
            }
            finally
            {
                // fido_dev_free runs whether or not fido_dev_open succeeded, because the handle
                // from fido_dev_new is owned here in every case.
                fido_dev_free(ref device);
            }
        }

        private static byte[] UnwrapAuthenticatorData(byte[] authenticatorDataCbor)
        {
            // libfido2 may hand the authenticator data back wrapped in a CBOR byte string; strip that header when present.
            if (authenticatorDataCbor.Length == 0
                || (authenticatorDataCbor[0] & CborMajorTypeMask) != CborByteStringMajorType)
            {
                return authenticatorDataCbor;
            }

            // The low five bits give either the length itself or the number of length bytes that
            // follow.
            var additionalInfo = authenticatorDataCbor[0] & CborAdditionalInfoMask;
            int payloadOffset;
            int payloadLength;

            switch (additionalInfo)
            {
                // Lengths 0 to 23 are stored in the header byte, and the payload starts right
                // after it.
                case <= CborMaxInlineLength:
                    payloadOffset = 1;
                    payloadLength = additionalInfo;
                    break;
                // For example, a 39-byte buffer that starts with 0x58 0x25 has the byte-string
                // major type and one length byte of 37; 2 + 37 = 39, so the 37 bytes after the
                // header are returned.
                case CborLengthFollowsInOneByte when authenticatorDataCbor.Length >= 2:
                    payloadOffset = 2;
                    payloadLength = authenticatorDataCbor[1];
                    break;
                case CborLengthFollowsInTwoBytes when authenticatorDataCbor.Length >= 3:
                    payloadOffset = 3;
                    // A two-byte length is big-endian, so 0x01 0x00 gives 256.
                    payloadLength = (authenticatorDataCbor[1] << 8) | authenticatorDataCbor[2];
                    break;
                // Longer length forms, and headers whose length bytes are cut off, leave the
                // buffer unchanged.
                default:
                    return authenticatorDataCbor;
            }

            // Only accept the unwrapped interpretation when it accounts for the whole buffer. A blob that merely happens
            // to begin with a byte string header could otherwise be truncated with a bogus length prefix.
            if (payloadOffset + payloadLength != authenticatorDataCbor.Length)
            {
                return authenticatorDataCbor;
            }

            // The payload is copied into a new array, so the input buffer is not modified.
            var payload = new byte[payloadLength];
            Buffer.BlockCopy(authenticatorDataCbor, payloadOffset, payload, 0, payloadLength);
            return payload;
        }
    }
}
