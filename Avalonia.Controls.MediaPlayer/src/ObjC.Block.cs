/*
 * Builds Objective-C block literals from a managed struct laid out like a block header, with a
 * context slot appended after it. CreateGlobalBlock and CreateStackBlock set the invoke pointer
 * and context, and tag the block as global or stack through isa symbols found once with dlsym.
 * They then pass the local block's address to ObjCRuntime.BlockPtr and return its result.
 * GetContext trusts the context slot only when the block points at this code's shared descriptor.
 */
using System;
using System.Runtime.CompilerServices;

internal unsafe ref struct BlockLiteral
{
    [Flags]
    private enum BlockFlags
    {
        ReferenceCountMask   = 0x0000ffff,
        NeedsFree            = 1 << 24,
        HasCopyDispose       = 1 << 25,
        HasCtor              = 1 << 26,
        HasStructor          = 1 << 27,
        IsGlobal             = 1 << 28,
        HasSignature         = 1 << 29,
        /// <summary>
        /// Same bit as HasSignature.
        /// </summary>
        HasSignatureAlias    = 1 << 29,
        HasSignatureExtended = 1 << 30,
    }

    private static nint StackBlockISA;
    private static nint GlobalBlockISA;

    /// <summary>
    /// Field order matches the block ABI header (isa, flags, reserved, invoke, descriptor); Context
    /// must stay last because it lies outside that standard header.
    /// </summary>
    private nint ISA;
    private readonly BlockFlags Flags;
    private readonly int Reserved;
    private readonly nint Invoke;
    private readonly nint Descriptor;
    private nint Context;

    public BlockLiteral(nint invoke)
    {
        ISA = 0;
        Reserved = 0;
        Context = 0;
        // Zero flags: no copy or dispose helpers and no signature.
        Flags = default;
        Invoke = invoke;
        Descriptor = BlockDescriptor.Descriptor;
    }

    private static nint Stack
    {
        get
        {
            // The dlsym result is cached; a zero result is looked up again on the next access.
            if (StackBlockISA == nint.Zero)
            {
                StackBlockISA = ObjCRuntime.dlsym(ObjCRuntime.RtldDefault(), "_NSConcreteStackBlock");
            }

            return StackBlockISA;
        }
    }

    private static nint Global
    {
        get
        {
            if (GlobalBlockISA == nint.Zero)
            {
                GlobalBlockISA = ObjCRuntime.dlsym(ObjCRuntime.RtldDefault(), "_NSConcreteGlobalBlock");
            }

            return GlobalBlockISA;
        }
    }

    public static nint GetInvoke(nint block)
    {
        var literal = (BlockLiteral*) block;
        return (*literal).Invoke;
    }

    public static nint GetContext(nint block)
    {
        BlockLiteral* b = (BlockLiteral*) block;
        // Blocks with any other descriptor yield zero instead of a read past their own layout.
        if ((*b).Descriptor == BlockDescriptor.Descriptor)
        {
            return (*b).Context;
        }
            
        return default;
    }

    public static nint CreateGlobalBlock(nint invoke, nint context)
    {
        var block = new BlockLiteral(invoke);
        block.ISA = Global;
        block.Context = context;
        return ObjCRuntime.BlockPtr(&block);
    }

    public static nint CreateStackBlock(nint invoke, nint context)
    {
        var block = new BlockLiteral(invoke);
        block.ISA = Stack;
        block.Context = context;
        return ObjCRuntime.BlockPtr(&block);
    }

    public static void ReleaseBlock(nint block)
    {
        // A zero handle is ignored.
        if (block != nint.Zero)
            ObjCRuntime.BlockRelease((BlockLiteral*) block);
    }
}
