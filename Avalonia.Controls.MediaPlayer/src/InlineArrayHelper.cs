/*
 * Views a fixed-size struct buffer as a span of its elements. The caller supplies the element
 * count.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal sealed class InlineArrayHelper
{
    /// <summary>
    /// The span's length is not checked against the struct's size, so the caller must pass the real
    /// capacity.
    /// </summary>
    internal static Span<TElement> InlineArrayAsSpan<TBuffer, TElement>(ref TBuffer buffer, int length) where TBuffer : struct
        => MemoryMarshal.CreateSpan(ref Unsafe.As<TBuffer, TElement>(ref buffer), length);
}
