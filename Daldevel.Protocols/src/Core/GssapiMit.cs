/*
 * Loads a GSSAPI shared library (a Kerberos build) at run time and binds its C functions to
 * delegates, so the abstract Gssapi operations can be served by native calls. GetInstance picks a
 * library path, builds the instance and turns any load failure into null. The library handle is
 * static and shared: the first instance loads it under a lock and later instances bind their
 * delegates to that same handle. Native buffers, names, OID sets and contexts are released in
 * finally blocks or in Close, and status codes are turned into text by LogStatus.
 */
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Daldevel.Protocols.Core;

internal partial class GssapiMit : Gssapi
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint DeleteSecContextDelegate(
        out uint minorStatus,
        nint* contextHandle,
        nint outputToken);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private unsafe delegate uint DisplayStatusDelegate(
        out uint minorStatus,
        uint statusValue,
        int statusType,
        gss_OID* mechType,
        out uint messageContent,
        gss_buffer_desc* statusString);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private unsafe delegate uint GetMicDelegate(
        out uint minorStatus,
        nint contextHandle,
        uint qopReq,
        gss_buffer_desc* messageBuffer,
        gss_buffer_desc* messageToken);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint ImportNameDelegate(
        out uint minorStatus,
        gss_buffer_desc* inputNameBuffer,
        gss_OID* inputNameType,
        out nint outputName);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint IndicateMechsDelegate(
        out uint minorStatus,
        gss_OID_set** mechSet);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint InitSecContextDelegate(
        out uint minorStatus,
        nint initiatorCredHandle,
        nint* contextHandle,
        nint targetName,
        gss_OID* inputMechType,
        uint reqFlags,
        uint timeReq,
        gss_channel_bindings* inputChanBindings,
        gss_buffer_desc* inputToken,
        gss_OID** actualMechType,
        gss_buffer_desc* outputToken,
        out uint retFlags,
        out uint timeRec);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint InquireSaslNameForMechDelegate(
        out uint minorStatus,
        gss_OID* desiredMech,
        gss_buffer_desc* saslMechName,
        gss_buffer_desc* mechName,
        gss_buffer_desc* mechDescription);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint ReleaseBufferDelegate(
        out uint minorStatus,
        gss_buffer_desc* buffer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint ReleaseNameDelegate(
        out uint minorStatus,
        nint* inputName);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate uint ReleaseOidSetDelegate(
        out uint minorStatus,
        gss_OID_set** set);

    private const int GSS_C_CALLING_ERROR_MASK = 255;

    private const int GSS_C_CALLING_ERROR_OFFSET = 24;

    private const int GSS_C_QOP_DEFAULT = 0;

    private const int GSS_C_ROUTINE_ERROR_MASK = 255;

    private const int GSS_C_ROUTINE_ERROR_OFFSET = 16;

    private const int GSS_S_COMPLETE = 0;

    private const int GSS_C_MUTUAL_FLAG = 2;
    private const int GSS_C_INTEG_FLAG = 32;
    private const int GSS_C_DELEG_FLAG = 1;

    /// <summary>
    /// Shared by every instance and zero until the first successful load. The lock makes the check
    /// and the load one step, so concurrent constructors load only once. After that, a different
    /// path given to a later instance is ignored.
    /// </summary>
    private static nint libHandle;
    private static readonly Lock libMutex = new();

    private uint flags;

    /// <summary>
    /// Native handles where zero means none; Close releases each non-zero handle and zeroes it
    /// again.
    /// </summary>
    private nint gssContext;
    private nint serverName;

    /// <summary>
    /// Each delegate is bound per instance to an export of the shared library handle and called
    /// with the Cdecl convention its type declares.
    /// </summary>
    private readonly DeleteSecContextDelegate delete_sec_context;
    private readonly DisplayStatusDelegate display_status;
    private readonly GetMicDelegate get_mic;
    private readonly ImportNameDelegate import_name;
    private readonly IndicateMechsDelegate indicate_mechs;
    private readonly InitSecContextDelegate init_sec_context;

    private readonly InquireSaslNameForMechDelegate inquire_saslname_for_mech;

    private readonly ReleaseBufferDelegate release_buffer;
    private readonly ReleaseNameDelegate release_name;
    private readonly ReleaseOidSetDelegate release_oid_set;

    /// <summary>
    /// Read by LogStatus. While it holds fewer than two bytes, as it does at first, no mechanism
    /// OID is passed to gss_display_status.
    /// </summary>
    private byte[] selectedOid = Array.Empty<byte>();

    private GssapiMit(string? path, Upper upper, string qualifiedServerName)
        : base(upper, qualifiedServerName)
    {
        // A null path falls back to a fixed default location for the current platform; on Linux
        // only the file name is given, so the system loader's search rules apply.
        if (path is null)
        {
            if (OperatingSystem.IsWindows())
            {
                path = @"C:\Program Files\MIT\Kerberos\bin\gssapi64.dll";
            }
            else if (OperatingSystem.IsMacOS())
            {
                path = @"/System/Library/Frameworks/GSS.framework/GSS";
            }
            else if (OperatingSystem.IsLinux())
            {
                path = "libgssapi_krb5.so.2";
            }
            else
            {
                // Thrown before the try block, so it is not logged here; GetInstance still catches
                // it and returns null.
                throw new Exception("Unsupported Operating System");
            }
        }

        try
        {
            using (libMutex.EnterScope())
            {
                if (libHandle == IntPtr.Zero)
                {
                    libHandle = NativeLibrary.Load(path);
                }
            }

            // A missing export raises EntryPointNotFoundException, which is caught below;
            // delegates bound before the failure are discarded with the half-built object.
            delete_sec_context = Marshal.GetDelegateForFunctionPointer<DeleteSecContextDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_delete_sec_context"));

            display_status = Marshal.GetDelegateForFunctionPointer<DisplayStatusDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_display_status"));

            get_mic = Marshal.GetDelegateForFunctionPointer<GetMicDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_get_mic"));

            import_name = Marshal.GetDelegateForFunctionPointer<ImportNameDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_import_name"));

            indicate_mechs = Marshal.GetDelegateForFunctionPointer<IndicateMechsDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_indicate_mechs"));

            init_sec_context = Marshal.GetDelegateForFunctionPointer<InitSecContextDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_init_sec_context"));

            inquire_saslname_for_mech = Marshal.GetDelegateForFunctionPointer<InquireSaslNameForMechDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_inquire_saslname_for_mech"));

            release_buffer = Marshal.GetDelegateForFunctionPointer<ReleaseBufferDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_release_buffer"));

            release_name = Marshal.GetDelegateForFunctionPointer<ReleaseNameDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_release_name"));

            release_oid_set = Marshal.GetDelegateForFunctionPointer<ReleaseOidSetDelegate>(
                NativeLibrary.GetExport(libHandle, "gss_release_oid_set"));
        }
        catch (DllNotFoundException)
        {
            // Logs, then rethrows with a bare throw, which keeps the original stack trace for the
            // caller.
            this.upper.LogMessage($"Unable to load lib for GSSAPI: {path}");

            throw;
        }
        catch (EntryPointNotFoundException e)
        {
            this.upper.LogMessage($"Unable to load symbol for GSSAPI: {e.Message}");

            throw;
        }
    }

    /// <summary>
    /// Returns null instead of throwing whenever the library or any symbol cannot be loaded, so
    /// callers must check for null. On Windows the MIT Kerberos InstallDir registry value, when
    /// present, replaces the default path; elsewhere, or without that value, path stays null and
    /// the constructor chooses one.
    /// </summary>
    public static GssapiMit? GetInstance(Upper upper, string qualifiedServerName)
    {
        string? path = null;

        if (OperatingSystem.IsWindows())
        {
            using (var hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MIT\Kerberos"))
                if (hklm != null && hklm.GetValue("InstallDir") is string installDir)
                {
                    path = Path.Combine(installDir, "bin", "gssapi64.dll");
                }
        }

        try
        {
            return new GssapiMit(path, upper, qualifiedServerName);
        }
        catch
        {
            return null;
        }
    }

    /// <inheritdoc />
    public unsafe override void Close()
    {
        if (serverName != IntPtr.Zero)
        {
            // A local copy is needed because the address of a field of a class instance cannot be
            // taken without fixed. Zeroing the field afterwards makes a second Close skip this
            // block.
            nint serverNameHolder = serverName;

            release_name(out uint _, &serverNameHolder);

            serverName = IntPtr.Zero;
        }

        if (gssContext != IntPtr.Zero)
        {
            nint ptr = gssContext;
            // Passing no output token asks for no final context-deletion token.
            delete_sec_context(out uint _, &ptr, IntPtr.Zero);
            gssContext = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Asks the library for the SASL-style name and description of one mechanism OID, passing null
    /// for the SASL name. Throws on a GSS error; both buffers are released in finally whether the
    /// call succeeded or not.
    /// </summary>
    private unsafe (string mechName, string mechDesc) GetMechName(gss_OID* oid)
    {
        gss_buffer_desc mechName = default, mechDesc = default;

        try
        {
            uint status = inquire_saslname_for_mech(out uint minorStatus, oid, null, &mechName, &mechDesc);
            if (GSS_ERROR(status))
            {
                throw new Exception(LogStatus("Error getting GSSAPI MIC", status, minorStatus));
            }

            // The native lengths are 64-bit and are cast to int for decoding.
            return new(SafeGetString(mechName.value, (int)mechName.length),
                SafeGetString(mechDesc.value, (int)mechDesc.length));
        }
        finally
        {
            release_buffer(out uint _, &mechName);
            release_buffer(out uint _, &mechDesc);
        }
    }

    /// <inheritdoc />
    public unsafe override byte[] GetMic(Span<byte> micInput)
    {
        // Pinning keeps the span's memory in place while its address sits in the native buffer
        // descriptor.
        fixed (byte* inputBuffer = micInput)
        {
            gss_buffer_desc input = new()
            {
                length = micInput.Length,
                value = inputBuffer
            };

            // Starts zeroed and is filled by gss_get_mic. It is released in finally only after its
            // bytes are copied, so the returned array is managed memory.
            gss_buffer_desc output = default;

            try
            {
                uint status = get_mic(
                    out uint minorStatus,
                    gssContext,
                    GSS_C_QOP_DEFAULT,
                    &input,
                    &output);

                if (GSS_ERROR(status))
                {
                    throw new Exception(LogStatus("Error getting GSSAPI MIC", status, minorStatus));
                }

                // If the library returns a null pointer or zero length, SafeCopy does nothing and
                // the result is an empty array.
                byte[] outputBuffer = new byte[output.length];

                SafeCopy((nint)output.value, outputBuffer, 0, (int)output.length);

                return outputBuffer;
            }
            finally
            {
                release_buffer(out uint _, &output);
            }
        }
    }

    /// <summary>
    /// Builds an error text from the major and minor status. The OID passed in skips the first two
    /// bytes of selectedOid; when that array is shorter than two bytes no OID is passed.
    /// </summary>
    private unsafe string LogStatus(string message, uint status, uint minStatus)
    {
        fixed (byte* oidElements = selectedOid)
        {
            gss_OID oidObj = new()
            {
                length = selectedOid.Length - 2,
                elements = oidElements + 2
            };

            gss_OID* oidPtr = selectedOid.Length >= 2 ? &oidObj : null;

            gss_buffer_desc majorBuf = default, minorBuf = default;

            try
            {
                // Status type 1 asks for the text of the GSS major code and type 2 for the
                // mechanism's minor code. The message context is discarded, so only the first
                // message of each is used, giving e.g. "Error getting GSSAPI MIC: <major>
                // (<minor>)".
                display_status(out uint _, status, 1, oidPtr, out uint _, &majorBuf);
                display_status(out uint _, minStatus, 2, oidPtr, out uint _, &minorBuf);
                return $"{message}: {SafeGetString(majorBuf.value, (int)majorBuf.length)} ({SafeGetString(minorBuf.value, (int)minorBuf.length)})";
            }
            finally
            {
                release_buffer(out uint _, &majorBuf);
                release_buffer(out uint _, &minorBuf);
            }
        }
    }

    /// <summary>
    /// The two masks shifted into place cover bits 16 to 31, so the test is x &amp; 0xFFFF0000. For
    /// example, 0x00010000 counts as an error, while 0x00000001, with only low bits set, does not.
    /// </summary>
    private static bool GSS_ERROR(uint x)
    {
        return (x & (GSS_C_CALLING_ERROR_MASK << GSS_C_CALLING_ERROR_OFFSET
                     | GSS_C_ROUTINE_ERROR_MASK << GSS_C_ROUTINE_ERROR_OFFSET)) != 0;
    }

    /// <summary>
    /// Skips a null source or a zero length, leaving the destination untouched, so empty native
    /// buffers are not passed to Marshal.Copy.
    /// </summary>
    private static void SafeCopy(nint source, byte[] destination, int index, int length)
    {
        if (source == IntPtr.Zero || length == 0)
        {
            return;
        }

        Marshal.Copy(source, destination, index, length);
    }

    /// <summary>
    /// Decodes the native bytes as UTF-8; a null pointer or zero length yields an empty string
    /// instead.
    /// </summary>
    private static unsafe string SafeGetString(byte* value, int length)
    {
        if (value == (byte*)0 || length == 0)
            return string.Empty;

        return Encoding.UTF8.GetString(value, length);
    }

    /// <inheritdoc />
    public override unsafe void SetupMechanisms()
    {
        // If indicate_mechs never fills this in, it stays null and the finally block skips the
        // release.
        gss_OID_set* mechs = null;

        try
        {
            uint status = indicate_mechs(out uint minorStatus, &mechs);
            // A failure throws before the list is cleared, so Oids keeps its previous contents.
            if (status != 0)
            {
                throw new Exception(LogStatus("Unable to get GSSAPI mechanisms", status, minorStatus));
            }

            oids.Clear();

            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose("Available mechanisms for GSSAPI:");
            }

            // Copies only the set header; its elements pointer still refers to native memory,
            // which stays valid until release_oid_set in finally.
            gss_OID_set set = *mechs;

            for (int i = 0; i < set.count; i++)
            {
                // Pointer arithmetic steps over whole gss_OID structs, so this is the i-th entry.
                // Its bytes are copied into managed memory before they are formatted.
                gss_OID* elem = set.elements + i;

                byte[] oidData = new byte[elem->length];

                SafeCopy((nint)elem->elements, oidData, 0, elem->length);

                string oidStr = Oid.ToString(oidData);

                // Mechanism names are looked up only in verbose mode; a failed lookup logs the
                // OID alone.
                if (upper.VerboseLevel > 0)
                {
                    (string mechName, string mechDesc) = (string.Empty, string.Empty);

                    try
                    {
                        (mechName, mechDesc) = GetMechName(elem);
                    }
                    catch (Exception)
                    {
                    }

                    if (mechName.Length > 0)
                    {
                        upper.LogVerbose($"    {mechName} {mechDesc} {oidStr}");
                    }
                    else
                    {
                        upper.LogVerbose($"    {oidStr}");
                    }
                }

                // Added whether or not verbose mode is on, in the order the library listed the
                // mechanisms.
                oids.Add(oidStr);
            }
        }
        finally
        {
            if (mechs != null)
            {
                release_oid_set(out uint _, &mechs);
            }
        }
    }

    /// <summary>
    /// These structs are passed by pointer to native code, so field order and widths must match the
    /// library's C layout. Lengths here are int, while buffer and set lengths are 64-bit.
    /// </summary>
    public struct gss_OID
    {
        public int length;

        public unsafe byte* elements;
    }

    public struct gss_OID_set
    {
        public long count;

        public unsafe gss_OID* elements;
    }

    public struct gss_buffer_desc
    {
        public long length;
        public unsafe byte* value;
    }

    /// <summary>
    /// Only declared so that a pointer to it fits the gss_init_sec_context signature; its fields
    /// are private and never set here.
    /// </summary>
    public struct gss_channel_bindings
    {
        private uint initiator_addrtype;
        private gss_buffer_desc initiator_address;
        private uint acceptor_addrtype;
        private gss_buffer_desc acceptor_address;
        private gss_buffer_desc application_data;
    }
}
