/*
 * Wraps a native Windows plugin DLL that encrypts outgoing bytes and decrypts incoming ones. Load
 * checks the file's PE machine type against the process, loads the DLL, obtains a native object
 * from its CreateIntegratedPluginInterface export and calls Startup. The constructor binds the
 * plain exports by name and the object's methods by fixed vtable slot. Callers use
 * SetPasswordData, HandleChallenge, GetResponse and SetHandshakeComplete for the handshake,
 * Transform for each outgoing buffer, and PrepareRestore, SupplyWire and Restore, in that order,
 * for each incoming one. Dispose releases the object, calls Shutdown and unloads the DLL.
 */
using System.Runtime.InteropServices;

namespace PririLix.IronVnc.Core.Dsm;

internal sealed class DsmPlugin : IDisposable
{
    /// <summary>
    /// Indexes into the native object's vtable; VtableSlot multiplies each by the pointer size to
    /// locate the function pointer.
    /// </summary>
    private const int SlotDispose = 0;
    private const int SlotTransformBuffer = 1;
    private const int SlotRestoreBuffer = 2;
    private const int SlotFreeMemory = 3;
    private const int SlotGetLastErrorString = 4;
    private const int SlotSetHandshakeComplete = 6;
    private const int SlotSetPasswordData = 11;
    private const int SlotSetViewerOptions = 14;
    private const int SlotHandleChallenge = 15;
    private const int SlotGetResponse = 16;

    /// <summary>
    /// PE header Machine values that EnsureArchitectureCompatible compares against the running
    /// process.
    /// </summary>
    private const ushort ImageFileMachineI386 = 0x014C;
    private const ushort ImageFileMachineAmd64 = 0x8664;
    private const ushort ImageFileMachineArm64 = 0xAA64;

    /// <summary>
    /// LoadLibraryEx flag that puts the loaded DLL's own directory into the search for its
    /// dependencies.
    /// </summary>
    private const uint LoadWithAlteredSearchPath = 0x00000008;

    [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryExW")]
    private static extern nint LoadLibraryEx(string lpLibFileName, nint hFile, uint dwFlags);

    /// <summary>
    /// Handle from LoadLibraryEx. Dispose frees it last because every delegate below points into
    /// this module.
    /// </summary>
    private readonly nint module;
    /// <summary>
    /// Native object returned by CreateIntegratedPluginInterface. Its first pointer-sized word is
    /// the vtable, and every vtable delegate receives this pointer as its first argument.
    /// </summary>
    private readonly nint self;

    private readonly StartupFn startup;
    private readonly ShutdownFn shutdown;
    /// <summary>
    /// Optional exports stay null when the DLL lacks them; ReadParams and WriteParams choose their
    /// path from which of them exist.
    /// </summary>
    private readonly GetParamsFn? getParams;
    private readonly SetParamsFn? setParams;
    private readonly ConfigFn? config;

    private readonly TransformBufferFn transformBuffer;
    private readonly RestoreBufferFn restoreBuffer;
    private readonly SetHandshakeCompleteFn setHandshakeComplete;
    private readonly SetPasswordDataFn setPasswordData;
    private readonly SetViewerOptionsFn setViewerOptions;
    private readonly HandleChallengeFn handleChallenge;
    private readonly GetResponseFn getResponse;
    /// <summary>
    /// Optional slot; when it is null, error text is empty instead of the constructor failing.
    /// </summary>
    private readonly GetLastErrorStringFn? getLastErrorString;

    /// <summary>
    /// State shared by PrepareRestore, SupplyWire and Restore: the plugin's fill buffer and the
    /// wire length it requested. A restoreWireLen of -1 means no restore is pending, and Restore
    /// puts both back to that state.
    /// </summary>
    private nint restoreFillBuffer;
    private int restoreWireLen = -1;
    private bool disposed;

    private DsmPlugin(nint module, nint self)
    {
        this.module = module;
        this.self = self;

        // Startup and Shutdown are required, and GetExport throws if either is missing; Load's
        // catch then frees the module handle.
        startup = GetExport<StartupFn>("Startup");
        shutdown = GetExport<ShutdownFn>("Shutdown");
        getParams = TryGetExport<GetParamsFn>("GetParams");
        setParams = TryGetExport<SetParamsFn>("SetParams");
        config = TryGetExport<ConfigFn>("Config");

        // Required slots throw when null; only the error-string slot is optional.
        transformBuffer = VtableSlot<TransformBufferFn>(SlotTransformBuffer);
        restoreBuffer = VtableSlot<RestoreBufferFn>(SlotRestoreBuffer);
        setHandshakeComplete = VtableSlot<SetHandshakeCompleteFn>(SlotSetHandshakeComplete);
        setPasswordData = VtableSlot<SetPasswordDataFn>(SlotSetPasswordData);
        setViewerOptions = VtableSlot<SetViewerOptionsFn>(SlotSetViewerOptions);
        handleChallenge = VtableSlot<HandleChallengeFn>(SlotHandleChallenge);
        getResponse = VtableSlot<GetResponseFn>(SlotGetResponse);
        getLastErrorString = TryVtableSlot<GetLastErrorStringFn>(SlotGetLastErrorString);
    }

    public static DsmPlugin Load(string path)
    {
        if (string.IsNullOrEmpty(path))
            throw new ArgumentException("A DSM plugin path is required.", nameof(path));
        if (!OperatingSystem.IsWindows())
            throw new PlatformNotSupportedException("UltraVNC DSM plugins are native Windows DLLs and are only supported on Windows.");

        // The full path is used for the architecture check, for loading and in every error
        // message.
        var fullPath = Path.GetFullPath(path);
        if (!File.Exists(fullPath))
            throw new FileNotFoundException($"The DSM plugin was not found at '{fullPath}'.", fullPath);

        // Runs before loading, so a mismatch is reported with both architectures named instead of
        // as a bare load error.
        EnsureArchitectureCompatible(fullPath);

        // Tries the altered search path first and, if that fails, retries with default flags.
        // loadError keeps the code from the last failed attempt.
        var handle = LoadLibraryEx(fullPath, nint.Zero, LoadWithAlteredSearchPath);
        int loadError = handle == nint.Zero ? Marshal.GetLastWin32Error() : 0;
        if (handle == nint.Zero)
        {
            handle = LoadLibraryEx(fullPath, nint.Zero, 0);
            if (handle == nint.Zero)
                loadError = Marshal.GetLastWin32Error();
        }
        if (handle == nint.Zero)
        {
            // Codes 126 and 193 get the specific hints below; any other code gets the general one.
            var diagnosis = loadError switch
            {
                126 => "The plugin or one of its dependencies could not be found (a companion DLL or a required runtime such as the Visual C++ redistributable).",
                193 => "The plugin is not a valid image for this process architecture (bitness mismatch).",
                _ => "Ensure the file exists, matches the process architecture, and its dependencies are present.",
            };
            throw new DllNotFoundException($"Failed to load the DSM plugin '{fullPath}' (Win32 error {loadError}). {diagnosis}");
        }

        // Until the wrapper exists, only the module handle needs freeing. After that, Dispose
        // releases the object, calls Shutdown and frees the module.
        DsmPlugin? plugin = null;
        try
        {
            var createPtr = NativeLibrary.GetExport(handle, "CreateIntegratedPluginInterface");
            var create = Marshal.GetDelegateForFunctionPointer<CreateIntegratedPluginInterfaceFn>(createPtr);
            var instance = create();
            if (instance == nint.Zero)
                throw new InvalidOperationException("The DSM plugin's CreateIntegratedPluginInterface returned null.");

            plugin = new DsmPlugin(handle, instance);
            // Only a negative result counts as failure; zero and positive values are accepted.
            int startupResult = plugin.startup();
            if (startupResult < 0)
                throw new InvalidOperationException($"The DSM plugin's Startup() failed (returned {startupResult}).");

            return plugin;
        }
        catch
        {
            if (plugin is not null)
                plugin.Dispose();
            else
                NativeLibrary.Free(handle);
            throw;
        }
    }

    /// <summary>
    /// Sends the plugin its parameter string. When GetParams reports 'VNCPasswordNeeded' in any
    /// case, the string is the password followed by ',viewer'; otherwise it is 'NoPassword,viewer'.
    /// Example: password 'abc' with a requesting plugin gives 'abc,viewer', and a null password
    /// there gives ',viewer'.
    /// </summary>
    public void Configure(string? password)
    {
        EnsureNotDisposed();

        string currentParams = ReadParams() ?? string.Empty;
        bool passwordRequested = string.Equals(currentParams, "VNCPasswordNeeded", StringComparison.OrdinalIgnoreCase);

        string mode = passwordRequested
            ? (password ?? string.Empty)
            : "NoPassword";

        WriteParams(mode + ",viewer");
    }

    /// <summary>
    /// The span is pinned only for the duration of the call, so the pointer passed is valid only
    /// while setPasswordData runs.
    /// </summary>
    public void SetPasswordData(ReadOnlySpan<byte> password)
    {
        EnsureNotDisposed();
        unsafe
        {
            fixed (byte* ptr = password)
                setPasswordData(self, (nint)ptr, password.Length);
        }
    }

    public void SetViewerOptions(string options)
    {
        EnsureNotDisposed();
        // The options are copied to unmanaged ANSI memory, which is freed once the call returns,
        // even if it throws.
        var optionPtr = Marshal.StringToHGlobalAnsi(options);
        try
        {
            setViewerOptions(self, optionPtr);
        }
        finally
        {
            Marshal.FreeHGlobal(optionPtr);
        }
    }

    /// <summary>
    /// Each out byte becomes a boolean, with any nonzero value treated as true.
    /// </summary>
    public (bool passwordOk, bool passphraseRequired) HandleChallenge(ReadOnlySpan<byte> challenge, int sequenceNumber)
    {
        EnsureNotDisposed();
        unsafe
        {
            fixed (byte* ptr = challenge)
            {
                handleChallenge(
                    self,
                    (nint)ptr,
                    challenge.Length,
                    sequenceNumber,
                    out byte passwordOk,
                    out byte passphraseRequired);

                return (passwordOk != 0, passphraseRequired != 0);
            }
        }
    }

    public (byte[] response, bool expectChallengeAgain) GetResponse(int sequenceNumber)
    {
        EnsureNotDisposed();
        // The plugin returns its own buffer, which is copied into a managed array so the result
        // does not depend on that native memory. A null pointer or a length of 0 or less gives an
        // empty response.
        getResponse(self, out nint responsePtr, out int responseLen, sequenceNumber, out byte expectChallenge);

        var response = responseLen > 0 && responsePtr != nint.Zero
            ? new byte[responseLen]
            : Array.Empty<byte>();
        if (response.Length > 0)
            Marshal.Copy(responsePtr, response, 0, responseLen);

        return (response, expectChallenge != 0);
    }

    public void SetHandshakeComplete()
    {
        EnsureNotDisposed();
        setHandshakeComplete(self);
    }

    /// <summary>
    /// Encrypts one outgoing buffer. The result points to plugin memory, so it is copied out at
    /// once. A negative length, or a positive length with a null pointer, is rejected with the
    /// plugin's last error. Example: a length of 0 returns an empty array even when the pointer is
    /// null.
    /// </summary>
    public byte[] Transform(ReadOnlySpan<byte> plaintext)
    {
        EnsureNotDisposed();
        unsafe
        {
            fixed (byte* ptr = plaintext)
            {
                var ret = transformBuffer(self, (nint)ptr, plaintext.Length, out int transformedLen);
                if (transformedLen < 0 || (transformedLen > 0 && ret == nint.Zero))
                    throw new InvalidOperationException($"DSM plugin TransformBuffer returned an invalid result (len={transformedLen}). {LastError()}");

                var transformed = transformedLen == 0 ? Array.Empty<byte>() : new byte[transformedLen];
                if (transformedLen > 0)
                    Marshal.Copy(ret, transformed, 0, transformedLen);

                return transformed;
            }
        }
    }

    /// <summary>
    /// First half of the two-call RestoreBuffer exchange. With a null data pointer, the plugin
    /// receives the wanted plaintext size and returns a buffer to fill, together with the number of
    /// wire bytes it needs. Both values are stored for SupplyWire and Restore.
    /// </summary>
    public int PrepareRestore(int wantPlaintextLen)
    {
        EnsureNotDisposed();
        restoreFillBuffer = restoreBuffer(self, nint.Zero, wantPlaintextLen, out int wireLen);
        restoreWireLen = wireLen;

        // A negative wire length, or a positive one with no fill buffer, cannot be supplied, so it
        // fails here.
        if (wireLen < 0 || (wireLen > 0 && restoreFillBuffer == nint.Zero))
            throw new InvalidOperationException($"DSM plugin RestoreBuffer(query) returned an invalid wire length ({wireLen}). {LastError()}");

        return wireLen;
    }

    /// <summary>
    /// Copies the wire bytes into the plugin's fill buffer. The length must exactly match what
    /// PrepareRestore returned, and zero bytes copy nothing.
    /// </summary>
    public void SupplyWire(ReadOnlySpan<byte> wire)
    {
        EnsureNotDisposed();
        if (restoreWireLen < 0)
            throw new InvalidOperationException($"{nameof(SupplyWire)} called before {nameof(PrepareRestore)}.");
        if (wire.Length != restoreWireLen)
            throw new ArgumentException($"SupplyWire expected exactly {restoreWireLen} wire byte(s) but got {wire.Length}.", nameof(wire));
        if (wire.IsEmpty)
            return;

        unsafe
        {
            fixed (byte* src = wire)
                Buffer.MemoryCopy(
                    src,
                    (void*)restoreFillBuffer,
                    wire.Length,
                    wire.Length);
        }
    }

    /// <summary>
    /// Second RestoreBuffer call. With a real destination and the stored wire length, the plugin
    /// decrypts its filled buffer into dest and reports the plaintext length, which must lie
    /// between 0 and dest.Length.
    /// </summary>
    public int Restore(Span<byte> dest)
    {
        EnsureNotDisposed();
        if (restoreWireLen < 0)
            throw new InvalidOperationException($"{nameof(Restore)} called before {nameof(PrepareRestore)}.");

        int wireLen = restoreWireLen;
        try
        {
            unsafe
            {
                fixed (byte* ptr = dest)
                {
                    restoreBuffer(self, (nint)ptr, wireLen, out int restoredLen);
                    if (restoredLen < 0 || restoredLen > dest.Length)
                        throw new InvalidOperationException($"DSM plugin RestoreBuffer(decrypt) produced an invalid plaintext length ({restoredLen}). {LastError()}");

                    return restoredLen;
                }
            }
        }
        finally
        {
            // Reset even when the call throws, so each PrepareRestore pairs with at most one
            // Restore; a later SupplyWire or Restore without a new PrepareRestore fails.
            restoreFillBuffer = nint.Zero;
            restoreWireLen = -1;
        }
    }

    /// <summary>
    /// Does its work once, and later calls return immediately. Teardown order is object, then
    /// Shutdown, then unloading the DLL, since the first two steps call code inside the module.
    /// </summary>
    public void Dispose()
    {
        if (disposed)
            return;
        disposed = true;

        try
        {
            // Slot 0 is the interface's deleting destructor; flag 1 also frees the object.
            TryVtableSlot<DisposeFn>(SlotDispose)?.Invoke(self, 1);
        }
        catch
        {
            // The plugin is being torn down regardless.
        }

        try
        {
            shutdown();
        }
        catch
        {
            // The plugin is being torn down regardless.
        }

        if (module != nint.Zero)
            NativeLibrary.Free(module);
    }

    /// <summary>
    /// Returns an empty string when the export is missing or returns null, so Configure treats
    /// either case as no password request.
    /// </summary>
    private string ReadParams()
    {
        if (getParams is null)
            return string.Empty;

        var ptr = getParams();
        return ptr == nint.Zero ? string.Empty : (Marshal.PtrToStringAnsi(ptr) ?? string.Empty);
    }

    /// <summary>
    /// Prefers Config; if Config returns 0 or less and SetParams exists, the same string is also
    /// passed to SetParams. With neither export the plugin cannot be configured, so this throws. No
    /// window handle is ever passed.
    /// </summary>
    private void WriteParams(string value)
    {
        var ptr = Marshal.StringToHGlobalAnsi(value);
        try
        {
            if (config is not null)
            {
                int result = config(nint.Zero, ptr, nint.Zero, nint.Zero);
                if (result <= 0 && setParams is not null)
                    setParams(nint.Zero, ptr);
            }
            else if (setParams is not null)
            {
                setParams(nint.Zero, ptr);
            }
            else
            {
                throw new InvalidOperationException("The DSM plugin exposes neither Config nor SetParams; cannot configure it.");
            }
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    /// <summary>
    /// Formats the plugin's error text as a sentence to append to exception messages, or returns an
    /// empty string so that nothing is appended.
    /// </summary>
    private string LastError()
    {
        var message = LastErrorMessage();
        return string.IsNullOrEmpty(message) ? string.Empty : "Plugin error: " + message + ".";
    }

    public string? LastErrorMessage() => ReadPluginString(getLastErrorString);

    /// <summary>
    /// Any exception from the native call is swallowed and gives an empty string, so fetching error
    /// text never replaces the failure being reported.
    /// </summary>
    private string ReadPluginString(GetLastErrorStringFn? fn)
    {
        if (fn is null)
            return string.Empty;

        try
        {
            var ptr = fn(self);
            return ptr == nint.Zero ? string.Empty : (Marshal.PtrToStringAnsi(ptr) ?? string.Empty);
        }
        catch
        {
            return string.Empty;
        }
    }

    private void EnsureNotDisposed() => ObjectDisposedException.ThrowIf(disposed, this);

    /// <summary>
    /// NativeLibrary.GetExport throws when the export is missing, whereas TryGetExport below
    /// returns null instead.
    /// </summary>
    private T GetExport<T>(string name) where T : Delegate
    {
        var ptr = NativeLibrary.GetExport(module, name);
        return Marshal.GetDelegateForFunctionPointer<T>(ptr);
    }

    private T? TryGetExport<T>(string name) where T : Delegate
    {
        if (!NativeLibrary.TryGetExport(module, name, out var ptr))
            return null;
        return Marshal.GetDelegateForFunctionPointer<T>(ptr);
    }

    /// <summary>
    /// The object's first word is the vtable pointer, and the slot index times the pointer size
    /// gives the entry. Example: in a 64-bit process, slot 15 is read at byte offset 120.
    /// </summary>
    private T VtableSlot<T>(int index) where T : Delegate
    {
        var vtable = Marshal.ReadIntPtr(self);
        var slot = Marshal.ReadIntPtr(vtable, index * IntPtr.Size);
        if (slot == nint.Zero)
            throw new InvalidOperationException($"DSM plugin vtable slot {index} is null.");
        return Marshal.GetDelegateForFunctionPointer<T>(slot);
    }

    private T? TryVtableSlot<T>(int index) where T : Delegate
    {
        var vtable = Marshal.ReadIntPtr(self);
        var slot = Marshal.ReadIntPtr(vtable, index * IntPtr.Size);
        return slot == nint.Zero ? null : Marshal.GetDelegateForFunctionPointer<T>(slot);
    }

    /// <summary>
    /// IO and access failures skip the check and leave LoadLibraryEx to report the problem. A
    /// malformed header throws from ReadPeMachine and aborts the load. Unknown process
    /// architectures also skip the check.
    /// </summary>
    private static void EnsureArchitectureCompatible(string path)
    {
        ushort pluginMachine;
        try
        {
            pluginMachine = ReadPeMachine(path);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return;
        }

        var expected = RuntimeInformation.ProcessArchitecture switch
        {
            Architecture.X64 => ImageFileMachineAmd64,
            Architecture.X86 => ImageFileMachineI386,
            Architecture.Arm64 => ImageFileMachineArm64,
            _ => (ushort)0,
        };

        if (expected == 0 || pluginMachine == expected)
            return;

        // Plugin machine values outside the three known ones are shown as four hex digits.
        var pluginArch = pluginMachine switch
        {
            ImageFileMachineAmd64 => "x64",
            ImageFileMachineI386 => "x86",
            ImageFileMachineArm64 => "arm64",
            _ => $"0x{pluginMachine:X4}",
        };

        throw new BadImageFormatException(
            $"The DSM plugin '{path}' is {pluginArch}, which cannot be loaded into this {RuntimeInformation.ProcessArchitecture} process. " +
            $"Run PririLix as a {pluginArch} process (on an arm64 host, launch it under x64 emulation) to use this plugin.");
    }

    // Reads the PE "Machine" field from a file's headers without mapping the whole image.
    private static ushort ReadPeMachine(string path)
    {
        // One 4-byte buffer is reused throughout; 2-byte slices serve the MZ and Machine reads.
        using var fs = File.OpenRead(path);
        Span<byte> word = stackalloc byte[4];

        ReadAt(fs, 0, word[..2]);
        if (word[0] != (byte)'M' || word[1] != (byte)'Z')
            throw new BadImageFormatException($"'{path}' is not a valid Windows DLL (missing MZ header).");

        // Offset 0x3C holds the 32-bit file offset of the PE signature, which BitConverter reads
        // in host byte order.
        ReadAt(fs, 0x3C, word);
        int peOffset = BitConverter.ToInt32(word);

        ReadAt(fs, peOffset, word);
        if (!(word[0] == (byte)'P' && word[1] == (byte)'E' && word[2] == 0 && word[3] == 0))
            throw new BadImageFormatException($"'{path}' is not a valid PE image (missing PE signature).");

        // The Machine field is the first 16 bits after the 4-byte signature.
        ReadAt(fs, peOffset + 4, word[..2]);
        return BitConverter.ToUInt16(word);
    }

    /// <summary>
    /// Seeks to an absolute offset and loops until dest is full; reaching end of file first means
    /// the header is truncated.
    /// </summary>
    private static void ReadAt(FileStream fs, long offset, Span<byte> dest)
    {
        fs.Seek(offset, SeekOrigin.Begin);
        int total = 0;
        while (total < dest.Length)
        {
            int read = fs.Read(dest[total..]);
            if (read == 0)
                throw new BadImageFormatException("Unexpected end of file while reading the PE header.");
            total += read;
        }
    }

    /// <summary>
    /// Every delegate is declared StdCall. The vtable ones take the object pointer as their first
    /// argument, and each call site passes self there.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate nint CreateIntegratedPluginInterfaceFn();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DisposeFn(nint self, uint flags);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int StartupFn();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int ShutdownFn();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate nint GetParamsFn();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int SetParamsFn(nint hwnd, nint szParams);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int ConfigFn(nint hwnd, nint szConfig, nint reserved1, nint reserved2);

    /// <summary>
    /// Returns a pointer to the plugin's output buffer, with its length in transformedLen.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate nint TransformBufferFn(nint self, nint data, int dataLen, out int transformedLen);

    /// <summary>
    /// Used twice for each incoming buffer: with null data it returns a buffer to fill, and with a
    /// destination it decrypts into it. restoredLen carries the wire length on the first call and
    /// the plaintext length on the second.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate nint RestoreBufferFn(nint self, nint data, int dataLen, out int restoredLen);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void SetHandshakeCompleteFn(nint self);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void SetPasswordDataFn(nint self, nint passwordData, int length);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void SetViewerOptionsFn(nint self, nint szOptions);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void HandleChallengeFn(nint self, nint challenge, int challengeLen, int sequenceNumber, out byte passwordOk, out byte passphraseRequired);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetResponseFn(nint self, out nint response, out int responseLen, int sequenceNumber, out byte expectChallenge);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate nint GetLastErrorStringFn(nint self);
}
