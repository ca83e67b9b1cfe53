/*
 * Declares plain-field structs with pointer-sized nint members, float coordinates and a CULong
 * size. As C# structs they default to sequential layout, which keeps the fields in declaration
 * order in memory.
 */
#nullable enable

using System.Runtime.InteropServices;

internal struct NativeBufferInfo
{
    public int Count;
    public nint Start;
    public nint End;
    public uint Capacity;
    public nint Limit;
    public int Status;
}

internal struct FloatPoint
{
    public float X;
    public float Y;
}

internal struct FloatExtent
{
    public float Width;
    public float Height;
}

internal struct FloatQuad
{
    /// <summary>
    /// Four X/Y pairs, one for each point.
    /// </summary>
    public float X1;
    public float Y1;
    public float X2;
    public float Y2;
    public float X3;
    public float Y3;
    public float X4;
    public float Y4;
}

internal struct ShortVector8
{
    public ushort Component1;
    public ushort Component2;
    public ushort Component3;
    public ushort Component4;
    public ushort Component5;
    public ushort Component6;
    public ushort Component7;
    public ushort Component8;
}

internal struct NativeHandleRecord
{
    /// <summary>
    /// CULong matches the C unsigned long: 4 bytes on Windows and 8 on 64-bit Unix-like systems.
    /// </summary>
    public CULong Size;
    public nint Handle;
    public nint Context;
}

internal struct NativeHandleSlot
{
    public int Id;
    public nint Handle;
    public nint Context;
}
