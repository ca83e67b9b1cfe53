/*
 * Describes a native event record. Kind names the event, Payload carries an untyped pointer, and
 * Data holds the event's arguments in a union. EventPayload places every per-event struct at
 * offset 0, so only the member that matches Kind holds meaningful data, and reading any other
 * member reinterprets the same bytes. ICleanupCallback receives a pointer to this struct, so field
 * order and types define the memory layout that native code reads.
 */
using System.Runtime.InteropServices;

internal struct EventMessage
{
    /// <summary>
    /// Flags2 values follow KeyCode's numbering; for example, 267 is
    /// KeyCode.MediaPlayerTimeChanged. Choose the Data member from Kind.
    /// </summary>
    public Flags2 Kind;
    public unsafe void* Payload;
    public EventPayload Data;

    /// <summary>
    /// Explicit layout with every field at offset 0 makes this a union, at least as wide as its
    /// two-pointer TextPair member.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct EventPayload
    {
        [FieldOffset(0)]
        public RenderPayload AsMediaMetaChanged;

        [FieldOffset(0)]
        public ObjectPointer AsMediaSubItemAdded;

        /// <summary>
        /// This member and AsPlayerTimeChanged both read a long at offset 0, so picking the wrong
        /// one yields a plausible but wrong number rather than an error.
        /// </summary>
        [FieldOffset(0)]
        public LongValue AsMediaDurationChanged;

        [FieldOffset(0)]
        public IntValueD AsMediaParsedChanged;

        [FieldOffset(0)]
        public ObjectPointerE AsMediaFreed;

        [FieldOffset(0)]
        public IntValueF AsMediaStateChanged;

        [FieldOffset(0)]
        public ObjectPointerG AsMediaSubItemTreeAdded;

        [FieldOffset(0)]
        public FloatValueH AsPlayerBuffering;

        [FieldOffset(0)]
        public IntValueI AsDrop;

        [FieldOffset(0)]
        public FloatValueJ AsPlayerPositionChanged;

        [FieldOffset(0)]
        public LongValueK AsPlayerTimeChanged;

        [FieldOffset(0)]
        public IntValueL AsWindow;

        [FieldOffset(0)]
        public IntValueM AsPlayerSeekableChanged;

        [FieldOffset(0)]
        public IntValueN AsDialog;

        [FieldOffset(0)]
        public IntValueO AsInput;

        [FieldOffset(0)]
        public IntValueP AsOutput;

        /// <summary>
        /// The four Pair structs share one layout, a pointer followed by an int, which puts Count
        /// at offset 8 on 64-bit targets.
        /// </summary>
        [FieldOffset(0)]
        public PairQ AsSelection;

        [FieldOffset(0)]
        public PairR AsClipboard;

        [FieldOffset(0)]
        public PairS AsDragSource;

        [FieldOffset(0)]
        public PairT AsDragTarget;

        [FieldOffset(0)]
        public ObjectPointerU AsAnimation;

        [FieldOffset(0)]
        public TextPointerV AsLayout;

        [FieldOffset(0)]
        public LongValueW AsPlayerLengthChanged;

        [FieldOffset(0)]
        public TextPair AsResource;

        [FieldOffset(0)]
        public ObjectPointerY AsNetwork;

        [FieldOffset(0)]
        public ResultZ AsStorage;

        [FieldOffset(0)]
        public FloatValue AsAudio;

        [FieldOffset(0)]
        public StringPointer AsVideo;

        [FieldOffset(0)]
        public HandleA AsSensor;

        [FieldOffset(0)]
        public HandleB AsCustom;

        /// <summary>
        /// Each union member gets its own nested type. Several share the same shape (one int, long,
        /// float or pointer) but stay distinct, so each member reads as its own event.
        /// </summary>
        public struct RenderPayload
        {
            public NativeMetaType Item;
        }

        public struct FloatValue
        {
            public float Value;
        }

        public struct StringPointer
        {
            /// <summary>
            /// A raw pointer into native memory; nothing here copies the text, so it stays readable
            /// only as long as the native side keeps that memory.
            /// </summary>
            public unsafe sbyte* Text;
        }

        public struct HandleA
        {
            /// <summary>
            /// HandleA and HandleB have identical layouts, so the union field chosen from Kind is
            /// the only thing that separates them.
            /// </summary>
            public unsafe RendererItem* Handle;
        }

        public struct HandleB
        {
            public unsafe RendererItem* Handle;
        }

        public struct ObjectPointer
        {
            public unsafe NativeMedia* Target;
        }

        public struct LongValue
        {
            public long Value;
        }

        public struct IntValueD
        {
            public int Value;
        }

        public struct ObjectPointerE
        {
            public unsafe NativeMedia* Target;
        }

        public struct IntValueF
        {
            public int Value;
        }

        public struct ObjectPointerG
        {
            public unsafe NativeMedia* Target;
        }

        public struct FloatValueH
        {
            public float Value;
        }

        public struct IntValueI
        {
            public int Value;
        }

        public struct FloatValueJ
        {
            public float Value;
        }

        public struct LongValueK
        {
            public long Value;
        }

        public struct IntValueL
        {
            public int Value;
        }

        public struct IntValueM
        {
            public int Value;
        }

        public struct IntValueN
        {
            public int Value;
        }

        public struct IntValueO
        {
            public int Value;
        }

        public struct IntValueP
        {
            public int Value;
        }

        public struct PairQ
        {
            public unsafe NativeMedia* Target;
            public int Count;
        }

        public struct PairR
        {
            public unsafe NativeMedia* Target;
            public int Count;
        }

        public struct PairS
        {
            public unsafe NativeMedia* Target;
            public int Count;
        }

        public struct PairT
        {
            public unsafe NativeMedia* Target;
            public int Count;
        }

        public struct ObjectPointerU
        {
            public unsafe NativeMedia* Target;
        }

        public struct TextPointerV
        {
            public unsafe sbyte* Text;
        }

        public struct LongValueW
        {
            public long Value;
        }

        public struct TextPair
        {
            public unsafe sbyte* Text;
            public unsafe sbyte* Label;
        }

        public struct ObjectPointerY
        {
            public unsafe NativeMedia* Target;
        }

        public struct ResultZ
        {
            /// <summary>
            /// Status uses Offset2, whose named values run from -1 to 2.
            /// </summary>
            public Offset2 Status;
            public int Count;
        }
    }
}
