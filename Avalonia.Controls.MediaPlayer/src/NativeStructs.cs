/*
 * Declares plain structs that mirror native memory: linked name/value and text nodes, sizes, time
 * ranges, a table of dialog callbacks, text buffers, frame descriptions, and cursor and region
 * pointers. Layout is sequential in declaration order, so field order and types must match the
 * native side exactly. Pointer fields refer to native memory that these structs neither allocate
 * nor free.
 */
using System.Runtime.InteropServices;

internal struct NodeLink
{
    /// <summary>
    /// Nodes chain through Next, so reaching a given node means following the pointers one at a
    /// time.
    /// </summary>
    public unsafe NodeLink* Next;
    public unsafe sbyte* Name;
    public unsafe sbyte* Value;
}

internal struct TextNode
{
    public unsafe sbyte* Text;
    public unsafe sbyte* Label;
    public unsafe TextNode* Child;
}

internal struct Extent
{
    public uint Width;
    public uint Height;
}

internal struct Range64
{
    public long Begin;
    public long Finish;
    public unsafe sbyte* Tag;
}

/// <summary>
/// These are unmanaged Cdecl function pointers: a managed target must be a static method marked
/// UnmanagedCallersOnly, and an unset field reaches native code as a null pointer.
/// </summary>
internal struct CallbackTable
{
    public unsafe delegate* unmanaged[Cdecl]<void*, sbyte*, sbyte*, void> OnStart;
    public unsafe delegate* unmanaged[Cdecl]<void*, DialogId*, sbyte*, sbyte*, sbyte*, byte, void> OnInit;
    public unsafe delegate* unmanaged[Cdecl]<void*, DialogId*, sbyte*, sbyte*, Mode3, sbyte*, sbyte*, sbyte*, void> OnConfigure;
    public unsafe delegate* unmanaged[Cdecl]<void*, DialogId*, sbyte*, sbyte*, byte, float, sbyte*, void> OnUpdate;
    public unsafe delegate* unmanaged[Cdecl]<void*, DialogId*, void> OnClose;
    public unsafe delegate* unmanaged[Cdecl]<void*, DialogId*, float, sbyte*, void> OnStep;
}

internal struct Pair
{
    public unsafe sbyte* First;
    public unsafe sbyte* Second;
    public Kind2 Kind;
}

internal struct Buffer
{
    public unsafe byte* Data;
    public Encoding2 Encoding;
    public uint Length;
}

internal struct Frame
{
    public uint Flags;
    public uint Id;
    public int Depth;
    public Offset2 Kind;
    public int Width;
    public int Height;
    public FrameExtent Extent;
    public uint Stamp;
    public unsafe byte* Start;
    public unsafe byte* End;

    /// <summary>
    /// All three pointers sit at offset 0, so FrameExtent is one pointer wide and only one
    /// interpretation applies at a time.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct FrameExtent
    {
        [FieldOffset(0)]
        public unsafe Extent* AsExtent;

        [FieldOffset(0)]
        public unsafe Metrics* AsLayer;

        [FieldOffset(0)]
        public unsafe Slot* AsHandle;
    }
}

internal struct Cursor
{
    public unsafe byte* Head;
    public unsafe byte* Tail;
    public unsafe byte* Mark;
    public unsafe byte* Anchor;
    public unsafe Cursor* Next;
}

internal struct Region
{
    public unsafe byte* Start;
    public unsafe byte* End;
}

internal struct Slot
{
    public unsafe byte* Ref;
}

internal struct Record
{
    public long Id;
    public unsafe byte* Payload;
    public RecordFlags Flags;
}

internal struct Node
{
    public int Value;
    public unsafe byte* Data;
    public unsafe Node* Next;
}

internal struct Metrics
{
    public uint MinX;
    public uint MinY;
    public uint MaxX;
    public uint MaxY;
    public uint Pad;
    public uint Spacing;
    public VideoOrientation Rect;
    /// <summary>
    /// Kind uses Mode5, whose named values are 0, 1 and 256.
    /// </summary>
    public Mode5 Kind;
    public Bounds Offset;
}

internal struct Bounds
{
    public float Left;
    public float Top;
    public float Right;
    public float Bottom;
}
