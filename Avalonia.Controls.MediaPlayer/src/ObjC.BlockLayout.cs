/*
 * Holds one process-wide block descriptor that the static constructor allocates in unmanaged
 * memory, setting its size field to sizeof(BlockLiteral); every BlockLiteral points at it and
 * compares against it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[StructLayout(LayoutKind.Sequential)]
internal unsafe ref struct BlockDescriptor
{
    private static readonly nint s_descriptor;

    private readonly long Reserved;
    private long BlockSize;
    private readonly delegate* unmanaged[Cdecl]<void*, void*, void> CopyHelper;
    private readonly delegate* unmanaged[Cdecl]<void*, void> DisposeHelper;

    public static nint Descriptor => s_descriptor;

    static BlockDescriptor()
    {
        s_descriptor = Marshal.AllocHGlobal(sizeof(BlockDescriptor));
        BlockDescriptor* desc = (BlockDescriptor*)Descriptor;
        desc->BlockSize = sizeof(BlockLiteral);
    }
}
