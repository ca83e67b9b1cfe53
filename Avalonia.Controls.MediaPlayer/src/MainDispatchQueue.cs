/*
 * Offers one lazily created, non-owning wrapper around the main dispatch queue. Create first calls
 * dispatch_get_main_queue. If that returns zero or its entry point is missing, it dlopens
 * libdispatch and uses the address of _dispatch_main_q as the queue handle. It throws when the
 * library or the symbol cannot be found.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class MainDispatchQueue : NativeObject
{
    private const string LibDispatch = "/usr/lib/system/libdispatch.dylib";

    [DllImport(LibDispatch, EntryPoint = "dispatch_get_main_queue")]
    private static extern nint dispatch_get_main_queue();

    /// <summary>
    /// Passes false as the owned flag of the base, so the wrapper does not own the queue.
    /// </summary>
    private MainDispatchQueue(nint handle) : base(handle, false)
    {
    }

    private static MainDispatchQueue Create()
    {
        // Only EntryPointNotFoundException is caught here; any other exception propagates out of
        // Create.
        try
        {
            nint queue = dispatch_get_main_queue();
            if (queue != nint.Zero)
                return new MainDispatchQueue(queue);
        }
        catch (EntryPointNotFoundException)
        {
        }

        nint library = ObjCRuntime.dlopen(LibDispatch, 0);
        if (library == nint.Zero)
            throw new DllNotFoundException("Unable to dlopen '/usr/lib/system/libdispatch.dylib'.");

        nint symbol = ObjCRuntime.dlsym(library, "_dispatch_main_q");
        if (symbol == nint.Zero)
            throw new EntryPointNotFoundException("Unable to resolve '_dispatch_main_q' from libdispatch.");

        // The symbol is the address of the queue object itself, so it is used directly as the
        // queue handle.
        nint mainQueue = symbol;
        if (mainQueue == nint.Zero)
            throw new InvalidOperationException("Resolved '_dispatch_main_q' but it was null.");

        return new MainDispatchQueue(mainQueue);
    }

    public static MainDispatchQueue MainQueue => s_mainQueue.Value;

    /// <summary>
    /// Lazy's default thread-safe mode creates at most one instance, even with concurrent first
    /// access.
    /// </summary>
    private static readonly Lazy<MainDispatchQueue> s_mainQueue = new Lazy<MainDispatchQueue>(Create);
}
