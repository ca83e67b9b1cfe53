/*
 * Checks on macOS whether a running process satisfies a code-signing requirement string, calling
 * Security and CoreFoundation directly. Check compiles the requirement, builds a pid attribute
 * dictionary through TryCreatePidAttributes, looks up that process's code object, then tests it
 * against the requirement. A step that cannot complete yields Skipped instead of a verdict, and
 * every native object created is released in a finally block.
 */
using System.Runtime.InteropServices;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Skipped means no verdict was reached; Valid and Revoked come only from the final validity check.
/// </summary>
public enum BrokerProcessCheck
{
    Skipped,
    Valid,
    Revoked,
}

public static class BrokerProcessValidator
{
    private const string CoreFoundationFramework = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
    /// <summary>
    /// Status meaning no code was found for the pid; only this status causes a lookup retry.
    /// </summary>
    private const int ErrSecCSNoSuchCode = -67065;
    /// <summary>
    /// Ten attempts 50 ms apart sleep at most 9 × 50 = 450 ms in total.
    /// </summary>
    private const int GuestLookupAttempts = 10;
    private const int GuestLookupDelayMilliseconds = 50;
    private const int KCFNumberIntType = 9;
    private const uint KCFStringEncodingUtf8 = 0x08000100;
    private const string SecurityFramework = "/System/Library/Frameworks/Security.framework/Security";

    // CoreFoundation and Security are well-known system frameworks; resolve them once.
    private static readonly Lazy<nint> CoreFoundationHandle = new(() =>
        NativeLibrary.Load(CoreFoundationFramework));

    private static readonly Lazy<nint> SecurityHandle = new(() =>
        NativeLibrary.Load(SecurityFramework));

    public static BrokerProcessCheck Check(int processId, string requirement)
    {
        // Off macOS, or with no positive pid or no requirement, returns Skipped without any native
        // call.
        if (!OperatingSystem.IsMacOS() || processId <= 0 || string.IsNullOrEmpty(requirement))
        {
            return BrokerProcessCheck.Skipped;
        }

        // Handles start at zero so the finally block releases only objects actually created,
        // however early the method returns.
        var requirementText = nint.Zero;
        var requirement_ = nint.Zero;
        var attributes = nint.Zero;
        var guest = nint.Zero;
        try
        {
            // Marshalled as UTF-8, matching the encoding flag passed alongside.
            requirementText = CFStringCreateWithCString(nint.Zero, requirement, KCFStringEncodingUtf8);
            if (requirementText == nint.Zero ||
                SecRequirementCreateWithString(requirementText, 0, out requirement_) != 0 ||
                requirement_ == nint.Zero)
            {
                return BrokerProcessCheck.Skipped;
            }

            // Returns zero on any failure and already releases its own intermediate number.
            attributes = TryCreatePidAttributes(processId);
            if (attributes == nint.Zero)
            {
                return BrokerProcessCheck.Skipped;
            }

            var status = ErrSecCSNoSuchCode;
            // The loop ends at the first status other than no-such-code, whether success or
            // another error.
            for (var attempt = 0; attempt < GuestLookupAttempts && status == ErrSecCSNoSuchCode; attempt++)
            {
                if (attempt > 0)
                {
                    Thread.Sleep(GuestLookupDelayMilliseconds);
                }

                status = SecCodeCopyGuestWithAttributes(nint.Zero, attributes, 0, out guest);
            }

            if (status != 0 || guest == nint.Zero)
            {
                return BrokerProcessCheck.Skipped;
            }

            // Any nonzero status, not only a revocation, is reported as Revoked.
            status = SecCodeCheckValidity(guest, 0, requirement_);
            return status == 0 ? BrokerProcessCheck.Valid : BrokerProcessCheck.Revoked;
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
        {
            // Only load and binding failures become Skipped; other exceptions propagate after the
            // finally block runs.
            return BrokerProcessCheck.Skipped;
        }
        finally
        {
            // Released in reverse order of creation; zero handles are skipped.
            ReleaseIfNeeded(guest);
            ReleaseIfNeeded(attributes);
            ReleaseIfNeeded(requirement_);
            ReleaseIfNeeded(requirementText);
        }
    }

    private static void ReleaseIfNeeded(nint handle)
    {
        if (handle != nint.Zero)
        {
            CFRelease(handle);
        }
    }

    private static nint TryCreatePidAttributes(int processId)
    {
        var number = nint.Zero;
        try
        {
            // This export is the address of a variable holding the key, so it is dereferenced; the
            // callback exports are structures passed by address.
            var pidAttributeKey = Marshal.ReadIntPtr(
                NativeLibrary.GetExport(SecurityHandle.Value, "kSecGuestAttributePid"));
            var dictionaryKeyCallBacks =
                NativeLibrary.GetExport(CoreFoundationHandle.Value, "kCFTypeDictionaryKeyCallBacks");
            var dictionaryValueCallBacks =
                NativeLibrary.GetExport(CoreFoundationHandle.Value, "kCFTypeDictionaryValueCallBacks");

            if (pidAttributeKey == nint.Zero || dictionaryKeyCallBacks == nint.Zero ||
                dictionaryValueCallBacks == nint.Zero)
            {
                return nint.Zero;
            }

            // A local copy lets the pid be passed by reference to CFNumberCreate.
            var value = processId;
            number = CFNumberCreate(nint.Zero, KCFNumberIntType, ref value);
            if (number == nint.Zero)
            {
                return nint.Zero;
            }

            var keys = new[] { pidAttributeKey };
            var values = new[] { number };

            // The type callbacks make the dictionary retain its key and value, so releasing number
            // in the finally block leaves the dictionary's reference intact.
            return CFDictionaryCreate(
                nint.Zero,
                keys,
                values,
                1,
                dictionaryKeyCallBacks,
                dictionaryValueCallBacks);
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
        {
            return nint.Zero;
        }
        finally
        {
            ReleaseIfNeeded(number);
        }
    }

    [DllImport(CoreFoundationFramework, EntryPoint = "CFDictionaryCreate")]
    private static extern nint CFDictionaryCreate(
        nint allocator,
        nint[] keys,
        nint[] values,
        nint numValues,
        nint keyCallBacks,
        nint valueCallBacks);

    [DllImport(CoreFoundationFramework, EntryPoint = "CFNumberCreate")]
    private static extern nint CFNumberCreate(nint allocator, int theType, ref int value);

    [DllImport(CoreFoundationFramework, EntryPoint = "CFRelease")]
    private static extern void CFRelease(nint cf);

    [DllImport(CoreFoundationFramework, EntryPoint = "CFStringCreateWithCString")]
    private static extern nint CFStringCreateWithCString(
        nint allocator,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string cStr,
        uint encoding);

    [DllImport(SecurityFramework, EntryPoint = "SecCodeCheckValidity")]
    private static extern int SecCodeCheckValidity(nint code, uint flags, nint requirement);

    [DllImport(SecurityFramework, EntryPoint = "SecCodeCopyGuestWithAttributes")]
    private static extern int SecCodeCopyGuestWithAttributes(
        nint host,
        nint attributes,
        uint flags,
        out nint guest);

    [DllImport(SecurityFramework, EntryPoint = "SecRequirementCreateWithString")]
    private static extern int SecRequirementCreateWithString(
        nint text,
        uint flags,
        out nint requirement);
}
