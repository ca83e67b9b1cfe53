/*
 * Declares the Cdecl delegate signatures that native code uses to call into managed code for
 * events, buffers, format negotiation, progress, logging and stream reads and writes. Every
 * signature carries a user-data pointer, named opaque or userData, that a callee can use to find
 * its own state. A delegate instance handed to native code must stay referenced for as long as
 * native code may call it; once the garbage collector reclaims it, a call through the stale
 * pointer fails.
 */
using System.Runtime.InteropServices;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate int ICallbackInt(void* opaque);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void ICallbackVoid(void* opaque);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void ICallbackLong(void* opaque, long timestamp);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IEventLong(void* opaque, long timestamp);

/// <summary>
/// samples is an untyped native pointer, so count and the caller's agreed format decide how many
/// bytes it covers.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IBufferCallback(void* opaque, void* samples, uint count, long timestamp);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IProgressCallback(void* opaque, long timestamp);

/// <summary>
/// Here opaque is void**, so the callee may replace the user-data pointer; format, rate and
/// channels are pointers into native storage that the callee can read or overwrite.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate int ISizeCallback(void** opaque, byte* format, uint* rate, uint* channels);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IPointCallback(void* opaque, float volume, byte mute);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void ICleanupCallback(EventMessage* message, void* userData);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IFinalizeCallback(void* opaque);

/// <summary>
/// format and args have the shape that vsnprintf takes, as bound by FormatIntoBuffer; args is a
/// native argument list, not managed data.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IDispatchCallback(void* userData, Phase2 level, NativeLogContext* context, byte* format, void* args);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate int IQueryCallback(void* opaque);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate int IEnumerateCallback(void* opaque, void** data, ulong* size);

/// <summary>
/// Returns a long while length is nuint, so the result can also carry negative values.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate long IReadCallback(void* opaque, byte* buffer, nuint length);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate int IWriteCallback(void* opaque, ulong offset);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void ICallbackPtr(void* opaque);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void ICallbackPair(void* opaque, void* picture);

/// <summary>
/// Uses the same double-pointer opaque as ISizeCallback; chroma, width, height, pitches and lines
/// are native pointers the callee can read or write, and the uint result goes back to native code.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate uint IQueryPairCallback(void** opaque, byte* chroma, uint* width, uint* height, uint* pitches, uint* lines);

/// <summary>
/// planes is void**, letting the callee write plane addresses; the returned pointer goes back to
/// native code.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void* IResolveCallback(void* opaque, void** planes);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IVisitCallback(void* opaque, void* picture, void** planes);
