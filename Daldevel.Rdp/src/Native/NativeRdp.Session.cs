/*
 * Wraps one native RDP client instance behind a managed object. The constructor creates the
 * instance and registers managed delegates as its callbacks, and the public methods forward calls
 * to the native side with the current handle. The callbacks turn native pointers into managed
 * strings, byte arrays or certificates and raise the class's events. Several pieces of state are
 * shared between methods: the handle, the active clipboard and NowProto channels, and the
 * coalesced region with its counters. `_OnRegionUpdated` fills the pending region, and
 * `CheckEventHandles` or `WaitForSingleObject` later flush it. Setting setters raise
 * `OnSettingChanged`, and `SettingChanged` answers by setting dependent settings.
 */
using System;
using System.Runtime.InteropServices;
using RdpFfi = Daldevel.Rdp.Native.NativeRdp.Ffi;
using static Daldevel.Rdp.NativeMethods;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
    /// <summary>
    /// Longest time in milliseconds between flushes of the coalesced region while coalescing is On.
    /// `CheckEventHandles` checks it. With 64, a call made 70 ms after the last flush delivers the
    /// pending union, and a call made 40 ms after it leaves the union pending.
    /// </summary>
    public long CoalesceMaxIntervalMs { get; set; } = 64;

    #region Environment Variable Setting

    /// <summary>
    /// If set to 0, FreeRDP forwards all Smart Card IO operations to
    /// the remote server and the server talks directly to the real
    /// Smart Card.
    /// If set to 1, Smart Card operation are handled locally using
    /// keys in the certificate file by default, but can also use a
    /// physical smart card reader.
    /// </summary>
    private EnvSetting<bool?, BoolStringConvertable> winscardUseSystemSmartCard = new("WINSCARD_USE_SYSTEM_SCARD");

    /// <summary>
    /// Name of the Smart Container to use.
    /// </summary>
    private EnvSetting<string, StringConvertable> winscardSmartCardContainerName = new("WINSCARD_SMARTCARD_CONTAINER_NAME");

    /// <summary>
    /// Certificate file path in PEM format (used by the implicit Smart Card) for
    /// WINSCARD_USE_SYSTEM_SCARD=0.
    /// </summary>
    /// <remarks>
    /// Can only be set if WINSCARD_CERTIFICATE_FILE_DATA is not set.
    /// </remarks>
    private EnvSetting<string, StringConvertable> winscardCertificateFilePath = new("WINSCARD_CERTIFICATE_FILE_PATH");

    /// <summary>
    /// Certificate file data in PEM format, base64 encoded (used by the implicit Smart Card)
    /// for WINSCARD_USE_SYSTEM_SCARD = 0.
    /// </summary>
    /// <remarks>
    /// Can only be set if WINSCARD_CERTIFICATE_FILE_PATH is not set.
    /// </remarks>
    private EnvSetting<string, StringConvertable> winscardCertificateFileData = new("WINSCARD_CERTIFICATE_FILE_DATA");

    /// <summary>
    /// DNS server to use explicitly as this client tries to determine the host.
    /// </summary>
    private EnvSetting<string, StringConvertable> sspiDnsUrl = new("SSPI_DNS_URL");

    /// <summary>
    /// KDC server to use explicitly as this client tries to determine the host.
    /// </summary>
    /// <remarks>
    /// To use PKCS #11 this env variable must point to the certificate storage parent folder where the client registered the certificate (e.g. Microsoft/Crypto/UserCerts).
    /// </remarks>
    private EnvSetting<string, StringConvertable> sspiKdcUrl = new("SSPI_KDC_URL");

    /// <summary>
    /// PKCS #11 module path.
    /// </summary>
    private EnvSetting<string, StringConvertable> sspiPkcs11ModulePath = new("SSPI_PKCS11_MODULE_PATH");

    /// <summary>
    /// Alternate smart card container type.
    /// </summary>
    /// <remarks>
    /// Types supported: PIV_II, GIDS.
    /// </remarks>
    private EnvSetting<string, StringConvertable> sspiSCardType = new("SSPI_SCARD_TYPE");

    /// <summary>
    /// SSPI log level.
    /// </summary>
    private EnvSetting<string, StringConvertable> sspiLogLevel = new("SSPI_LOG_LEVEL");

    /// <summary>
    /// SSPI log file path.
    /// </summary>
    private EnvSetting<string, StringConvertable> sspiLogPath = new("SSPI_LOG_PATH");

    #endregion Environment Variable Setting

    /// <summary>
    /// Clipboard settings that will be used to initialize the clipboard virtual channel.
    /// </summary>
    private CliprdrSettings clipboardSettings = new CliprdrSettings();
    /// <summary>
    /// Native instance pointer; `IntPtr.Zero` means there is no instance. `TryAbortConnect` and
    /// `GetConnectionError` read this field directly while holding `handleLifetimeLock`.
    /// </summary>
    private nint handle = IntPtr.Zero;
    /// <summary>
    /// Serializes `Connect` and `Disconnect`, so each waits while the other is running on this
    /// instance. The other forwarding methods do not take it.
    /// </summary>
    private readonly object blockingOperationLock = new object();
    /// <summary>
    /// Held only around the reads of the handle field in `TryAbortConnect` and
    /// `GetConnectionError`.
    /// </summary>
    private readonly object handleLifetimeLock = new object();

    /// <summary>
    /// NowProto setting that will be used to initialize the now proto virtual channel.
    /// </summary>
    private NowProtoSettings nowProtoSettings = new NowProtoSettings();

    private EnvSetting<string, StringConvertable> openH264LibraryPath = new EnvSetting<string, StringConvertable>("FREERDP_OPENH264_LIBRARY_PATH");

    /// <summary>
    /// Being private, this constructor can only be called from inside the class. Callbacks are
    /// registered only when native creation returned a non-zero handle, so a failed creation makes
    /// no `Set*` calls. `SettingChanged` is subscribed either way.
    /// </summary>
    private NativeRdp()
    {
        Handle = CreateInstance();

        if (Handle != IntPtr.Zero)
        {
            RegisterCallbacks();
        }

        OnSettingChanged += SettingChanged;
    }

    /// <summary>
    /// Lets an instance be passed wherever an `nint` is expected. A null instance converts to
    /// `IntPtr.Zero` instead of throwing.
    /// </summary>
    public static implicit operator nint(NativeRdp rdp)
    {
        return rdp?.Handle ?? IntPtr.Zero;
    }

    protected virtual void Dispose(bool disposing)
    {
        // Releasing the handle is the responsibility of the users through freerdp_free(handle)
        // Because that is when settings are actually used.
        Handle = IntPtr.Zero;
    }

    public void Dispose()
    {
        Dispose(true);
        // `Dispose(true)` has already cleared the handle, so the finalizer would only repeat that
        // work.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer takes the same path as explicit disposal: it clears the handle and frees
    /// nothing native.
    /// </summary>
    ~NativeRdp()
    {
        Dispose(false);
    }

    /// <summary>
    /// Runs under `blockingOperationLock`, so a `Disconnect` on another thread waits until the
    /// native connect call returns.
    /// </summary>
    public bool Connect()
    {
        lock (this.blockingOperationLock)
        {
            return Connect(this.Handle);
        }
    }

    public bool Disconnect()
    {
        lock (this.blockingOperationLock)
        {
            return Disconnect(this.Handle);
        }
    }

    /// <summary>
    /// First processes pending native events, which may run callbacks such as `_OnRegionUpdated`.
    /// Then, while coalescing is On, it flushes the accumulated region once the interval has
    /// passed. Example: `lastFlushTick` 1000, tick 1070, interval 64 gives 70 ≥ 64, so it flushes
    /// and stores 1070. The native result is returned whether or not a flush happened.
    /// </summary>
    public bool CheckEventHandles(nint buffer)
    {
        var result = CheckEventHandles(this.Handle, buffer);

        if (coalesceRegionUpdates == CoalesceRegionUpdatesMode.On)
        {
            var tick = Environment.TickCount64;
            if (tick - lastFlushTick >= CoalesceMaxIntervalMs)
            {
                FlushPendingRegionUpdate();
                lastFlushTick = tick;
            }
        }

        return result;
    }

    /// <summary>
    /// Takes no lock and does not check for a zero handle; `TryAbortConnect` is the guarded form.
    /// </summary>
    public bool AbortConnect()
    {
        return AbortConnect(this.Handle);
    }

    /// <summary>
    /// Returns false without a native call when there is no handle. The `&amp;&amp;` stops the call
    /// from being made with zero.
    /// </summary>
    public bool TryAbortConnect()
    {
        lock (handleLifetimeLock)
        {
            return handle != IntPtr.Zero && AbortConnect(handle);
        }
    }

    /// <summary>
    /// Combines the native last error with the NLA SSPI status. With no handle it returns code 0
    /// and no detail.
    /// </summary>
    public RdpError GetConnectionError()
    {
        lock (handleLifetimeLock)
        {
            if (handle == IntPtr.Zero)
            {
                return new RdpError(0, null);
            }

            var code = GetLastError(this.handle);
            var ssiCode = GetLastNlaSspiError(this.handle);
            // An SSPI code of 0 means there is no SSPI detail, so the detail is null. Any other
            // value is wrapped as a `SecurityStatus`.
            var ssi = ssiCode != 0 ? new Native.NlaSspiErrorDetail((SecurityStatus)ssiCode) : null;
            return new RdpError(code, ssi);
        }
    }

    /// <summary>
    /// This obsolete wrapper and the next read the same two native values as `GetConnectionError`,
    /// but without the lock or the zero-handle check.
    /// </summary>
    [Obsolete("Use GetConnectionError() instead")]
    public uint GetLastError()
    {
        return GetLastError(Handle);
    }

    [Obsolete("Use GetConnectionError() instead")]
    public uint GetLastNlaSspiError()
    {
        return GetLastNlaSspiError(Handle);
    }

    /// <summary>
    /// Builds the performance mask by adding one constant for each selected option. `disable*`
    /// arguments add a `PERF_DISABLE_*` constant and `allow*` arguments add a `PERF_ENABLE_*`
    /// constant. All false returns `PERF_FLAG_NONE`. The method is static, so the value can be
    /// computed before any instance exists.
    /// </summary>
    public static uint GetPerformanceFlags(
        bool disableWallpaper,
        bool allowFontSmoothing,
        bool allowDesktopComposition,
        bool disableFullWindowDrag,
        bool disableMenuAnims,
        bool disableThemes)
    {
        uint value = NativeMethods.PERF_FLAG_NONE;

        if (disableFullWindowDrag)
        {
            value += NativeMethods.PERF_DISABLE_FULLWINDOWDRAG;
        }

        if (disableMenuAnims)
        {
            value += NativeMethods.PERF_DISABLE_MENUANIMATIONS;
        }

        if (disableThemes)
        {
            value += NativeMethods.PERF_DISABLE_THEMING;
        }

        if (disableWallpaper)
        {
            value += NativeMethods.PERF_DISABLE_WALLPAPER;
        }

        if (allowDesktopComposition)
        {
            value += NativeMethods.PERF_ENABLE_DESKTOP_COMPOSITION;
        }

        if (allowFontSmoothing)
        {
            value += NativeMethods.PERF_ENABLE_FONT_SMOOTHING;
        }

        return value;
    }

    /// <summary>
    /// This method and the input methods below forward straight to the native call with the current
    /// handle. They take no lock, and any result is whatever the native side returns.
    /// </summary>
    public void RedirectDrive(string name, string path)
    {
        RedirectDrive(this.Handle, name, path);
    }

    /// <summary>
    /// Goes through the native clipboard call. `SendClipboard(string)` instead uses the managed
    /// `CliprdrImpl` channel.
    /// </summary>
    public void SendClipboardText(string text)
    {
        SendClipboard(this.Handle, text);
    }

    public void SendCursorEvent(int x, int y, int flags)
    {
        SendCursorEvent(this.Handle, x, y, flags);
    }

    public void SendCursorEventEx(int x, int y, int flags)
    {
        SendCursorEventEx(this.Handle, x, y, flags);
    }

    public bool SendFocusInEvent(short toggleStates)
    {
        return SendFocusInEvent(Handle, toggleStates);
    }

    public void SendScanCode(int flags, uint scanCode)
    {
        SendScanCode(this.Handle, flags, scanCode);
    }

    public bool SendSynchronizeEvent(uint flags)
    {
        return SendSynchronizeEvent(this.Handle, flags);
    }

    /// <summary>
    /// Older overload taking an `int`. The newer overload passes a 16-bit code unit together with
    /// the key direction.
    /// </summary>
    [Obsolete("Please use SendUnicode(ushort, bool) instead")]
    public void SendUnicode(int unicode)
    {
        SendUnicode(this.Handle, unicode);
    }

    public void SendUnicode(ushort unicode, bool down)
    {
        SendUnicode(this.Handle, unicode, down);
    }

    public void SendVirtualKeyCode(int keycode, bool down)
    {
        SendVirtualKeyCode(this.Handle, keycode, down);
    }

    /// <summary>
    /// The format is pushed only when greater than 0, and the subsystem only when non-empty, so
    /// zero or empty values leave the native settings unchanged. Quality, mode and capture
    /// redirection are always pushed, with the enums cast to `ushort` and `int`.
    /// </summary>
    public void SetAudioSettings(AudioSettings audioSettings)
    {
        if (audioSettings.AudioFormat > 0)
        {
            SetAudioFormat(this.handle, audioSettings.AudioFormat);
        }

        if (!string.IsNullOrEmpty(audioSettings.AudioSubSystem))
        {
            SetAudioSubSystem(this.handle, audioSettings.AudioSubSystem);
        }

        SetAudioQualityMode(this.handle, (ushort)audioSettings.AudioQuality);
        SetRedirectAudio(this.handle, (int)audioSettings.AudioMode, audioSettings.RedirectCapture);
    }

    public uint SetDesktopWidth(uint desktopWidth)
    {
        return SetDesktopWidth(this.Handle, desktopWidth);
    }

    public uint SetDesktopHeight(uint desktopHeight)
    {
        return SetDesktopHeight(this.Handle, desktopHeight);
    }

    /// <summary>
    /// `parsingBehaviour` defaults to `None` and is passed through unchanged for the native side to
    /// apply.
    /// </summary>
    public bool SetConnectionInfo(string hostname, string username, string password,
        string domain, uint colorDepth, uint port, int codecLevel, CredentialParsingBehaviour parsingBehaviour = CredentialParsingBehaviour.None)
    {
        return SetConnectionInfo(this.Handle, hostname, username, password, domain, colorDepth, port, codecLevel, parsingBehaviour);
    }

    public bool SetGatewaySettings(string hostname, uint port, string username, string password, string domain,
        bool bypassLocal, bool httpTransport, bool rpcTransport, CredentialParsingBehaviour parsingBehaviour = CredentialParsingBehaviour.None)
    {
        return SetGatewaySettings(this.Handle, hostname, port, username, password, domain, bypassLocal,
            httpTransport, rpcTransport, parsingBehaviour);
    }

    /// <summary>
    /// This function sets the settings according the their key name
    /// </summary>
    /// <param name="name"> the key name </param>
    /// <param name="value"> string, integer/boolean will be converted accordingly to match the value </param>
    /// <returns></returns>
    public bool SetValueForName(string name, string value)
    {
        return SetValueForName(this.Handle, name, value);
    }

    public bool ShallDisconnect()
    {
        return ShallDisconnect(this.Handle);
    }

    /// <summary>
    /// A wait that ends with `WaitTimeout` means a quiet period. While coalescing is On, the
    /// pending region is then flushed at once instead of waiting for the interval, and the flush
    /// time is reset.
    /// </summary>
    public int WaitForSingleObject()
    {
        var result = WaitForSingleObject(Handle);

        if (coalesceRegionUpdates == CoalesceRegionUpdatesMode.On && result == WaitTimeout)
        {
            FlushPendingRegionUpdate();
            lastFlushTick = Environment.TickCount64;
        }

        return result;
    }

    /// <summary>
    /// `_OnPreConnect` uses this to add the NowProto dynamic channel.
    /// </summary>
    public bool AddDynamicChannel(string[] parameters)
    {
        return AddDynamicChannel(Handle, parameters);
    }

    public void CreateVirtualChannels(string channelNames)
    {
        CreateVirtualChannels(Handle, channelNames);
    }

    public uint VirtualChannelWrite(string channelName, string message, int size)
    {
        return VirtualChannelWrite(Handle, channelName, message, size);
    }

    public void SendKeyEvent(int keycode, bool down)
    {
        SendKeyEvent(this.Handle, keycode, down);
    }

    /// <summary>
    /// Works only when the active channel is the built-in `CliprdrImpl`; with a managed or absent
    /// channel it does nothing. The format list is announced after `SetClipboard` succeeds, which
    /// includes empty text that emptied the clipboard.
    /// </summary>
    public void SendClipboard(string text)
    {
        if (clipboardChannel is not CliprdrImpl clip)
            return;
        if (SetClipboard(text))
        {
            clip.SendFormatList();
        }
    }

    /// <summary>
    /// Returns false only when the active channel is not a `CliprdrImpl`. Null or empty text
    /// empties the clipboard. Other text is stored as UTF-8 with a trailing NUL under the
    /// text/plain format ID, so "hi" becomes the three bytes 0x68 0x69 0x00.
    /// </summary>
    public bool SetClipboard(string text)
    {
        if (clipboardChannel is not CliprdrImpl clip)
            return false;
        if (string.IsNullOrEmpty(text))
        {
            clip.Clipboard.Empty();
        }
        else
        {
            var encoded = System.Text.Encoding.UTF8.GetBytes(text + "\0");
            clip.Clipboard.SetData(
                clip.Clipboard.GetFormatId(NativeMethods.MIME_TEXT_PLAIN), encoded);
        }

        return true;
    }

    public bool HandleTouch(Input.TouchEventType flags, uint finger, uint pressure, int x, int y)
    {
        return HandleTouch(this.Handle, flags, finger, pressure, x, y);
    }

    public bool RegisterPen(PenEventType flags, int deviceId, double maxPressure)
    {
        return RegisterPen(this.Handle, flags, deviceId, maxPressure);
    }

    public bool IsPen(int deviceId)
    {
        return IsPen(this.Handle, deviceId);
    }

    public bool PenCancelAll()
    {
        return PenCancelAll(this.Handle);
    }

    /// <summary>
    /// Unpacks the builder's fields into the native argument order: flags, device, X, Y, pressure,
    /// rotation, tilt X, tilt Y.
    /// </summary>
    public bool HandlePen(PenEventBuilder builder)
    {
        return HandlePen(this.Handle, builder.Flags, builder.DeviceId,
            builder.X, builder.Y, builder.Pressure, builder.Rotation, builder.TiltX, builder.TiltY);
    }

    /// <summary>
    /// Register all callbacks.
    /// </summary>
    /// <remarks>
    /// This function must call all Set* functions in <see cref="NativeRdp.Callbacks"/> with the
    /// appropriate callback so that all callbacks are registered for a given <see cref="NativeRdp"></see> instance.
    /// </remarks>
    private void RegisterCallbacks()
    {
        // Each delegate is stored in a field so it stays reachable as long as this instance does.
        // The native side keeps only a function pointer, which would fail if the delegate were
        // collected. The gateway authentication callback reuses the `AuthenticateCallback`
        // delegate type.
        this.authenticateCallback = new AuthenticateCallback(_OnAuth);
        this.userNotificationCallback = new UserNotificationCallback(_OnUserNotification);
        this.channelConnectedCallback = new ChannelConnectedCallback(_OnChannelConnected);
        this.channelDisconnectedCallback = new ChannelDisconnectedCallback(_OnChannelDisconnected);
        this.channelReceivedDataCallback = new ChannelReceivedDataCallback(_OnChannelReceivedData);
        this.defaultCursorCallback = new DefaultCursorCallback(_OnDefaultCursor);
        this.desktopSizeChangedCallback = new DesktopSizeChangedCallback(_OnDesktopSizeChanged);
        this.errorCallback = new ErrorCallback(_OnError);
        this.freeCursorCallback = new FreeCursorCallback(_OnFreeCursor);
        this.gatewayAuthenticateCallback = new AuthenticateCallback(_OnGatewayAuth);
        this.logonErrorInfoCallback = new LogonErrorInfoCallback(_OnLogonErrorInfo);
        this.newCursorCallback = new NewCursorCallback(_OnNewCursor);
        this.presentGatewayMessageCallback = new PresentGatewayMessageCallback(_OnGatewayMessage);
        this.preConnectCallback = new PreConnectCallback(_OnPreConnect);
        this.regionUpdatedCallback = new RegionUpdatedCallback(_OnRegionUpdated);
        this.setCursorCallback = new SetCursorCallback(_OnSetCursor);
        this.verifyCertificateCallback = new VerifyCertificateCallback(_OnVerifyCertificate);
        this.verifyX509CertificateCallback = new VerifyX509CertificateCallback(_OnVerifyX509Certificate);
        // Every delegate is built before any is registered. The four cursor callbacks go in one
        // call, in the order new, free, set, default.
        SetOnAuthenticate(Handle, authenticateCallback);
        SetOnUserNotification(Handle, userNotificationCallback);
        SetOnChannelConnected(Handle, channelConnectedCallback);
        SetOnChannelDisconnected(Handle, channelDisconnectedCallback);
        SetOnChannelReceivedData(Handle, channelReceivedDataCallback);
        SetOnCursorNotifications(Handle, newCursorCallback, freeCursorCallback, setCursorCallback,
            defaultCursorCallback);
        SetOnDesktopSizeChanged(Handle, desktopSizeChangedCallback);
        SetOnError(Handle, errorCallback);
        SetOnGatewayAuthenticate(Handle, gatewayAuthenticateCallback);
        SetOnGatewayMessage(Handle, presentGatewayMessageCallback);
        SetOnLogonErrorInfo(Handle, logonErrorInfoCallback);
        SetOnPreConnect(Handle, preConnectCallback);
        SetOnRegionUpdated(Handle, regionUpdatedCallback);
        SetOnVerifyCertificate(Handle, verifyCertificateCallback);
        SetOnVerifyX509Certificate(Handle, verifyX509CertificateCallback);
    }

    /// <summary>
    /// Unregister all callbacks.
    /// </summary>
    /// <remarks>
    /// This function must call all Set* functions in <see cref="NativeRdp.Callbacks"/> with <c>null</c>
    /// so that all callbacks are unregistered for a given <see cref="NativeRdp"></see> instance.
    /// </remarks>
    private void UnregisterCallbacks()
    {
        // Passes null for each callback that `RegisterCallbacks` sets. The four cursor callbacks
        // are cleared together in one call.
        SetOnAuthenticate(Handle, null);
        SetOnChannelConnected(Handle, null);
        SetOnChannelDisconnected(Handle, null);
        SetOnChannelReceivedData(Handle, null);
        SetOnCursorNotifications(Handle, null, null, null, null);
        SetOnDesktopSizeChanged(Handle, null);
        SetOnError(Handle, null);
        SetOnGatewayAuthenticate(Handle, null);
        SetOnGatewayMessage(Handle, null);
        SetOnLogonErrorInfo(Handle, null);
        SetOnPreConnect(Handle, null);
        SetOnRegionUpdated(Handle, null);
        SetOnUserNotification(Handle, null);
        SetOnVerifyCertificate(Handle, null);
        SetOnVerifyX509Certificate(Handle, null);
    }

    /// <summary>
    /// Register session for callbacks.
    /// </summary>
    private static bool RegisterSession(NativeRdp nativeRdp)
    {
        return true;
    }

    /// <summary>
    /// Unregister session for callbacks.
    /// </summary>
    private static bool UnregisterSession(NativeRdp nativeRdp)
    {
        return true;
    }

    /// <summary>
    /// Runs on every `OnSettingChanged`. A new home path sets `ConfigPath` to
    /// `&lt;home&gt;/.freerdp`, so "/home/u" gives "/home/u/.freerdp". A null or empty home clears
    /// `ConfigPath`.
    /// </summary>
    private void SettingChanged(object sender, string settingName)
    {
        if (settingName == Settings.FreeRDP_HomePath)
        {
            var homePath = HomePath;
            if (!string.IsNullOrEmpty(homePath))
            {
                var configPath = System.IO.Path.Combine(homePath, ".freerdp");
                ConfigPath = configPath;
            }
            else
            {
                ConfigPath = null;
            }
        }

        // Turning smartcard logon on also turns on smart card redirection, device redirection and
        // the password-as-PIN setting. Turning it off leaves those three as they are.
        if (settingName == Settings.FreeRDP_SmartcardLogon)
        {
            if (SmartcardLogon)
            {
                RedirectSmartCards = true;
                DeviceRedirection = true;
                PasswordIsSmartcardPin = true;
            }
        }
    }

    /// <summary>
    /// Invokes an authentication callback.
    /// </summary>
    /// <remarks>
    /// This function returns 0 if the provided buffer that should receive clear text data cannot hold the response.
    /// As such, the provided text buffers (username, password and domain) should be at least 256 characters long.
    /// </remarks>
    private uint InvokeAuthenticationCallback(nint pszUsername, int cchUsername, nint pszPassword, int cchPassword,
        nint pszDomain, int cchDomain, AuthReason reason, AuthenticateEventHandler eventHandler)
    {
        // The current contents of the native buffers become the starting values, so the handler
        // sees any credentials that are already filled in and may replace them.
        var c_username = NativeMethods.CStringExtensions.FromCString(pszUsername);
        var c_password = NativeMethods.CStringExtensions.FromCString(pszPassword);
        var c_domain = NativeMethods.CStringExtensions.FromCString(pszDomain);
        CredentialParsingBehaviour behaviour = CredentialParsingBehaviour.None;

        // With no handler the result is true, and the original buffer contents are written back.
        bool result = eventHandler?.Invoke(ref c_username, ref c_password, ref c_domain, ref behaviour, reason) ?? true;

        c_username ??= string.Empty;
        c_password ??= string.Empty;
        c_domain ??= string.Empty;

        // Only username and domain pass through `Credentials.Parse`, using the behaviour the
        // handler chose. The password is written as given.
        var parsedCredentials = Credentials.Parse(c_username, c_domain, behaviour);

        using var nativeUsername = (CString)parsedCredentials.Username;
        // The password copy is created with `zeroOnDispose: true`, so its native buffer is wiped
        // when the `using` scope ends.
        using var nativePassword = new CString(c_password, zeroOnDispose: true);
        using var nativeDomain = (CString)parsedCredentials.Domain;
        // Each value needs its length plus one byte for the terminator. A 255-byte username fits a
        // 256-byte buffer, and a 256-byte one does not. If any value fails this check, all three
        // buffers are set to empty strings and 0 is returned, even if the handler accepted.
        if (nativeUsername.Length + 1 > cchUsername
            || nativePassword.Length + 1 > cchPassword
            || nativeDomain.Length + 1 > cchDomain)
        {
            Marshal.WriteByte(pszUsername, 0);
            Marshal.WriteByte(pszPassword, 0);
            Marshal.WriteByte(pszDomain, 0);
            return 0;
        }
        // Copies the length plus one bytes, including the terminator, with the buffer size passed
        // as the destination capacity.
        nativeUsername.Handle.CopyTo(pszUsername, cchUsername, (nint) nativeUsername.Length + 1);
        nativePassword.Handle.CopyTo(pszPassword, cchPassword, (nint) nativePassword.Length + 1);
        nativeDomain.Handle.CopyTo(pszDomain, cchDomain, (nint) nativeDomain.Length + 1);
        // Returns 1 only when the handler returned true, or when there is no handler.
        return (uint) (result ? 1 : 0);
    }

    /// <summary>
    /// Only an exact, case-insensitive match of the security-key prompt maps to `Fido2TouchKey`.
    /// Every other text maps to `Unknown`.
    /// </summary>
    private static UserNotificationMessage MapUserNotificationMessage(string message)
    {
        if (string.Equals(message, "Touch the security key", StringComparison.OrdinalIgnoreCase))
        {
            return UserNotificationMessage.Fido2TouchKey;
        }

        return UserNotificationMessage.Unknown;
    }

    /// <summary>
    /// A null message becomes an empty string, and any non-zero cancel value becomes true.
    /// </summary>
    private void _OnUserNotification(nint context, ulong correlationId, uint cancel, nint message, uint timeoutMs)
    {
        var text = Marshal.PtrToStringUTF8(message) ?? string.Empty;
        OnUserNotification?.Invoke(correlationId, cancel != 0, text, timeoutMs, MapUserNotificationMessage(text));
    }

    /// <summary>
    /// The PIN starts empty. Unlike credential requests, a missing handler yields false. A PIN that
    /// does not fit together with its terminator empties the buffer and returns 0.
    /// </summary>
    private uint InvokePinRequestCallback(nint pszPassword, int cchPassword)
    {
        string pin = string.Empty;
        bool result = OnPinRequest?.Invoke(ref pin) ?? false;

        pin ??= string.Empty;
        using var nativePin = new CString(pin, zeroOnDispose: true);
        if (nativePin.Length + 1 > cchPassword)
        {
            Marshal.WriteByte(pszPassword, 0);
            return 0;
        }
        nativePin.Handle.CopyTo(pszPassword, cchPassword, (nint)nativePin.Length + 1);
        return (uint)(result ? 1 : 0);
    }

    /// <summary>
    /// A smart card PIN request touches only the password buffer and goes to the PIN handler. Every
    /// other reason uses the full credential path with `OnAuthenticate`.
    /// </summary>
    private uint _OnAuth(nint context, nint pszUsername, int cchUsername, nint pszPassword, int cchPassword,
        nint pszDomain, int cchDomain, int reason)
    {
        if (reason == (int)AuthReason.SmartcardPin)
        {
            return InvokePinRequestCallback(pszPassword, cchPassword);
        }

        return InvokeAuthenticationCallback(pszUsername, cchUsername, pszPassword, cchPassword,
            pszDomain, cchDomain, (AuthReason)reason, OnAuthenticate);
    }

    /// <summary>
    /// Gateway requests always use the credential path with `OnGatewayAuthenticate`; there is no
    /// PIN branch here.
    /// </summary>
    private uint _OnGatewayAuth(nint context, nint pszUsername, int cchUsername, nint pszPassword,
        int cchPassword, nint pszDomain, int cchDomain, int reason)
    {
        return InvokeAuthenticationCallback(pszUsername, cchUsername, pszPassword, cchPassword,
            pszDomain, cchDomain, (AuthReason)reason, OnGatewayAuthenticate);
    }

    /// <summary>
    /// Only the built-in channel raises this. The stored data is decoded as UTF-16 and passed
    /// through `TrimFromZero` before `OnClipboardChanged`. If there is no data for the format, no
    /// event is raised.
    /// </summary>
    private void OnServerClipboardData()
    {
        if (clipboardChannel is CliprdrImpl clip)
        {
            // 13 is the standard CF_UNICODETEXT clipboard format id.
            var data = clip.Clipboard.GetData(13);
            if (data is null) return;
            var raw = System.Text.Encoding.Unicode.GetString(data).TrimFromZero();
            OnClipboardChanged?.Invoke(raw);
        }
    }

    private void OnClipboardOperationFailedEventHandler(object sender, ClipboardFailureEventArgs e)
    {
        OnClipboardOperationFailed?.Invoke(sender, e);
    }

    /// <summary>
    /// This handler and the next return true when no subscriber exists, so copying in that
    /// direction goes ahead.
    /// </summary>
    private bool OnBeforeClientCopyEventHandler()
    {
        return OnBeforeClientCopy?.Invoke() ?? true;
    }

    private bool OnBeforeServerCopyEventHandler()
    {
        return OnBeforeServerCopy?.Invoke() ?? true;
    }

    /// <summary>
    /// Returns the new `PasteboardCliprdr` through `ref`, so the caller's variable holds it.
    /// </summary>
    private void CreateClipboardChannel(ref Cliprdr channel, CliprdrSettings settings, nint iface)
    {
        channel = new PasteboardCliprdr(iface, settings);
    }

    /// <summary>
    /// Returns 1 only for the NowProto agent channel and for cliprdr. `OnChannelConnected` is
    /// raised for every channel name, whether recognized or not. The agent name is compared
    /// ordinally and cliprdr with the current culture, both ignoring case.
    /// </summary>
    private uint _OnChannelConnected(nint context, nint channelName, nint iface)
    {
        var channelConnected = false;
        string channel = NativeMethods.CStringExtensions.FromCString(channelName);
        WLog_DBG(NativeMethods.Tag, $"OnChannelConnected ({channel})");
        if (channel.Equals("Daldevel::Now::Agent", StringComparison.OrdinalIgnoreCase))
        {
            this.nowProtoChannel = new NowProto(iface);
            // A failed pipe proxy is only logged. The channel object is kept and the channel still
            // counts as connected.
            if (DvcPipeProxy.TryCreate(this.NowProtoSettings.PipeName, this.nowProtoChannel, out var proxy))
            {
                this.nowProtoProxy = proxy;
                this.nowProtoProxy.Start();
            }
            else
            {
                WLog_WARN(NativeMethods.Tag, $"failed to create dvc proxy");
            }

            channelConnected = true;
        }
        else if (channel.Equals("cliprdr", StringComparison.CurrentCultureIgnoreCase))
        {
            Cliprdr instance = null;
            // A managed clipboard gets the copy-permission and failure relays. The built-in one
            // gets the server-data handler instead. `_OnChannelDisconnected` removes the same
            // subscriptions by type.
            if (ClipboardSettings.EnableManagedClipboard)
            {
                CreateClipboardChannel(ref instance, ClipboardSettings, iface);
                if (instance is not null)
                {
                    instance.OnBeforeClientCopy += OnBeforeClientCopyEventHandler;
                    instance.OnBeforeServerCopy += OnBeforeServerCopyEventHandler;
                    instance.OnClipboardOperationFailed += OnClipboardOperationFailedEventHandler;
                }
            }

            // Falls back to the built-in implementation when the managed clipboard is disabled or
            // its creation left the variable null.
            if (instance is null)
            {
                var builtInClipboard = new CliprdrImpl(iface, ClipboardSettings);
                builtInClipboard.OnServerClipboardData += OnServerClipboardData;
                instance = builtInClipboard;
            }

            this.clipboardChannel = instance;
            channelConnected = true;
        }

        OnChannelConnected?.Invoke(channel);
        return (uint) (channelConnected ? 1 : 0);
    }

    /// <summary>
    /// Returns 1 for the agent channel every time, and for cliprdr only when a clipboard channel
    /// existed. The agent's proxy is stopped before it is disposed.
    /// </summary>
    private uint _OnChannelDisconnected(nint context, nint channelName, nint iface)
    {
        bool channelDisconnected = false;
        string channel = NativeMethods.CStringExtensions.FromCString(channelName);
        WLog_DBG(NativeMethods.Tag, $"OnChannelDisconnected ({channel})");
        if (channel.Equals("Daldevel::Now::Agent", StringComparison.OrdinalIgnoreCase))
        {
            this.nowProtoProxy?.Stop();
            this.nowProtoProxy?.Dispose();
            this.nowProtoChannel = null;
            channelDisconnected = true;
        }
        else if (channel.Equals("cliprdr", StringComparison.CurrentCultureIgnoreCase))
        {
            if (this.clipboardChannel is CliprdrImpl impl)
            {
                impl.OnServerClipboardData -= OnServerClipboardData;
            }
            else if (this.clipboardChannel is not null)
            {
                this.clipboardChannel.OnBeforeClientCopy -= OnBeforeClientCopyEventHandler;
                this.clipboardChannel.OnBeforeServerCopy -= OnBeforeServerCopyEventHandler;
                this.clipboardChannel.OnClipboardOperationFailed -= OnClipboardOperationFailedEventHandler;
            }

            // The field is disposed and cleared, so the type checks in SendClipboard and
            // SetClipboard no longer see the disposed instance.
            channelDisconnected = this.clipboardChannel is not null;
            this.clipboardChannel?.Dispose();
            this.clipboardChannel = null;
        }

        return (uint) (channelDisconnected ? 1 : 0);
    }

    private void _OnChannelReceivedData(nint context, nint channelName, nint buffer, uint size)
    {
        OnChannelReceivedData?.Invoke(NativeMethods.CStringExtensions.FromCString(channelName), buffer, size);
    }

    private void _OnDefaultCursor(nint context)
    {
        OnDefaultCursor?.Invoke();
    }

    /// <summary>
    /// The pending coalesced region is dropped before the handler runs, so a later flush cannot
    /// deliver a rectangle gathered before the resize. Without a handler it returns `IntPtr.Zero`.
    /// </summary>
    private nint _OnDesktopSizeChanged(nint context, int width, int height)
    {
        this.pendingRegion = default;
        return this.OnDesktopSizeChanged?.Invoke(width, height) ?? IntPtr.Zero;
    }

    /// <summary>
    /// Raises the raw-code handler first, then `OnSessionError` with the full error read through
    /// `GetConnectionError`, which takes `handleLifetimeLock`.
    /// </summary>
    private void _OnError(nint context, int code)
    {
        _onError?.Invoke(code);
        OnSessionError?.Invoke(GetConnectionError());
    }

    private nint _OnFreeCursor(nint context, nint id)
    {
        return OnFreeCursor?.Invoke(id) ?? IntPtr.Zero;
    }

    /// <summary>
    /// The message is read only when a handler exists, and is accepted with true otherwise.
    /// `length` is a byte count decoded as UTF-16, so 10 bytes give 5 characters.
    /// </summary>
    private unsafe bool _OnGatewayMessage(nint context, uint type, bool isDisplayMandatory,
        bool isConsentMandatory, nuint length, nint message)
    {
        bool ret = true;
        if (OnGatewayMessage != null)
        {
            string message_content = "";

            byte* p = (byte*)message.ToPointer();

            message_content = System.Text.Encoding.Unicode.GetString(p, (int)length.ToUInt32());
            ret = OnGatewayMessage?.Invoke(type, isDisplayMandatory, isConsentMandatory, message_content) ?? true;
        }

        return ret;
    }

    /// <summary>
    /// Returns 0 when there is no handler.
    /// </summary>
    private int _OnLogonErrorInfo(nint context, uint data, uint type)
    {
        return (int) (OnLogonErrorInfo?.Invoke(data, type) ?? 0);
    }

    private void _OnNewCursor(nint context, nint id, nint data, uint x, uint y, uint w, uint h, uint hotX,
        uint hotY)
    {
        OnNewCursor?.Invoke(id, data, x, y, w, h, hotX, hotY);
    }

    /// <summary>
    /// Adds the NowProto dynamic channel when it is enabled. A failure is logged, and 1 is still
    /// returned, so the connection goes on without the channel.
    /// </summary>
    private uint _OnPreConnect(nint context)
    {
        if(this.NowProtoSettings?.EnableChannel ?? false)
        {
            if(!this.AddDynamicChannel(this.NowProtoSettings.Config))
            {
                WLog_ERR(NativeMethods.Tag, $"failed to add dynamic channel {this.NowProtoSettings.Config}");
            }
        }

        return 1;
    }

    /// <summary>
    /// Does nothing when the region is empty. The field is cleared before the handler is invoked,
    /// so updates raised during the handler start a new region instead of being lost.
    /// </summary>
    private void FlushPendingRegionUpdate()
    {
        if (this.pendingRegion.IsEmpty) return;
        var r = this.pendingRegion;
        this.pendingRegion = default;
        this.OnRegionUpdated?.Invoke(r.X, r.Y, r.Width, r.Height);
    }

    /// <summary>
    /// In Off mode every update passes straight through. In Auto mode updates are counted and
    /// passed through until the stats switch the mode to On, and the update that tipped it is the
    /// first one accumulated. In On mode rectangles are merged with `RegionRect.Union` and
    /// delivered later by a flush.
    /// </summary>
    private void _OnRegionUpdated(nint context, int x, int y, int width, int height)
    {
        var mode = coalesceRegionUpdates;

        if (mode == CoalesceRegionUpdatesMode.Auto)
        {
            UpdateAutoCoalesceStats();
            // If auto-coalesce just turned On, fall through to accumulate this update
            if (coalesceRegionUpdates != CoalesceRegionUpdatesMode.On)
            {
                OnRegionUpdated?.Invoke(x, y, width, height);
                return;
            }
        }
        else if (mode == CoalesceRegionUpdatesMode.Off)
        {
            OnRegionUpdated?.Invoke(x, y, width, height);
            return;
        }

        // On (or auto-triggered On)
        this.pendingRegion = this.pendingRegion.IsEmpty
            ? new RegionRect(x, y, width, height)
            : RegionRect.Union(this.pendingRegion, new RegionRect(x, y, width, height));
    }

    /// <summary>
    /// The counting window starts at the first counted update. It is judged only when an update
    /// arrives at least 1000 ms later. At that point 150 or more updates switch coalescing to On,
    /// so 200 updates by 1005 ms enable it. Fewer reset the count, so 100 updates by 1200 ms start
    /// a new window. Nothing in this method switches the mode back.
    /// </summary>
    private void UpdateAutoCoalesceStats()
    {
        var tick = Environment.TickCount64;

        if (autoCoalesceCount == 0)
        {
            autoCoalesceWindowStart = tick;
        }

        autoCoalesceCount++;

        if (tick - autoCoalesceWindowStart >= 1000)
        {
            if (autoCoalesceCount >= 150)
            {
                coalesceRegionUpdates = CoalesceRegionUpdatesMode.On;
                WLog_INFO(Tag, $"[CoalesceRegionUpdates] Auto-enabled: {autoCoalesceCount} updates in {tick - autoCoalesceWindowStart}ms");
            }
            else
            {
                autoCoalesceCount = 0;
            }
        }
    }

    private void _OnSetCursor(nint context, nint id)
    {
        OnSetCursor?.Invoke(id);
    }

    /// <summary>
    /// Each native string is converted before the handler runs. Without a handler the certificate
    /// is rejected with false.
    /// </summary>
    private bool _OnVerifyCertificate(nint context, nint host, short port, nint commonName,
        nint subject, nint issuer, nint fingerprint, uint flags)
    {
        return OnVerifyCertificate?.Invoke(NativeMethods.CStringExtensions.FromCString(host),
            port,
            NativeMethods.CStringExtensions.FromCString(commonName),
            NativeMethods.CStringExtensions.FromCString(subject),
            NativeMethods.CStringExtensions.FromCString(issuer),
            NativeMethods.CStringExtensions.FromCString(fingerprint), flags) ?? false;
    }

    /// <summary>
    /// When `OnVerifyX509Certificate` is set, the bytes are copied into an array and parsed as an
    /// `X509Certificate`, which is disposed after the handler returns. Otherwise
    /// `OnVerifyX509CertificateEx` gets the data as a string of `length` characters. With neither
    /// handler the result is false.
    /// </summary>
    private bool _OnVerifyX509Certificate(nint context, nint data, nuint length, nint hostname, short port,
        uint flags)
    {
        bool validation;

        if (OnVerifyX509Certificate != null)
        {
            byte[] raw_data = new byte[(int)length];
            Marshal.Copy(data, raw_data, 0, (int)length);
            using var cert = new System.Security.Cryptography.X509Certificates.X509Certificate(raw_data);
            validation = OnVerifyX509Certificate.Invoke(cert, NativeMethods.CStringExtensions.FromCString(hostname),
                port, flags);
        }
        else
        {
            return OnVerifyX509CertificateEx?.Invoke(NativeMethods.CStringExtensions.FromCString(data, (int)length),
                NativeMethods.CStringExtensions.FromCString(hostname), port, flags) ?? false;
        }

        return validation;
    }

    /// <summary>
    /// Looks up the setting key by name on every access and throws if it is negative, meaning not
    /// found. The setter raises `OnSettingChanged` only when the native set succeeds, which is what
    /// lets `SettingChanged` react.
    /// </summary>
    public bool AadSecurity
    {
        get
        {
            nint key = GetKeyForName("FreeRDP_AadSecurity");

            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_AadSecurity not found");
            }

            return RdpFfi.freerdp_settings_get_bool(RdpFfi.GetSettings(this.Handle), key);
        }

        set
        {
            nint key = GetKeyForName("FreeRDP_AadSecurity");

            if (key.ToInt64() < 0)
            {
                throw new System.Exception("key FreeRDP_AadSecurity not found");
            }

            if (RdpFfi.freerdp_settings_set_bool(RdpFfi.GetSettings(this.Handle), key, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_AadSecurity);
            }
        }
    }

    /// <summary>
    /// Same lookup, throw, and notify-on-success pattern as `AadSecurity`, applied to the cache
    /// waiting list flag.
    /// </summary>
    public bool AllowCacheWaitingList
    {
        get
        {
            nint key = GetKeyForName("FreeRDP_AllowCacheWaitingList");

            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_AllowCacheWaitingList not found");
            }

            return RdpFfi.freerdp_settings_get_bool(RdpFfi.GetSettings(this.Handle), key);
        }

        set
        {
            nint key = GetKeyForName("FreeRDP_AllowCacheWaitingList");

            if (key.ToInt64() < 0)
            {
                throw new System.Exception("key FreeRDP_AllowCacheWaitingList not found");
            }

            if (RdpFfi.freerdp_settings_set_bool(RdpFfi.GetSettings(this.Handle), key, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_AllowCacheWaitingList);
            }
        }
    }

}
