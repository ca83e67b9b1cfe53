/*
 * Wraps native PDF objects (document, document buffer, page, bitmap, bookmark, text and form) in
 * SafeHandle subclasses, so each is released once, including from the finalizer. Document, buffer
 * and page releases run through SerializedRunner under the native gate. Lifetimes are chained with
 * DangerousAddRef: a buffer holds its document, and a page holds its document and optionally its
 * buffer, so a document is not closed natively until every buffer and page made from it has been
 * released. Document and page accessors throw ObjectDisposedException once closed, while the other
 * handles return zero values when invalid.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class PdfDocumentHandle : SafeHandle
{
    /// <summary>
    /// Set only when a non-zero handle was passed, so ReleaseHandle gives back exactly the loader
    /// reference taken in the constructor.
    /// </summary>
    private readonly bool holdsLoaderReference;
    private readonly IDisposable? ownedResource;

    public PdfDocumentHandle() : base(IntPtr.Zero, true)
    {
    }

    public PdfDocumentHandle(nint handle, IDisposable? ownedResource = null) : base(handle, true)
    {
        this.ownedResource = ownedResource;
        if (handle != IntPtr.Zero)
        {
            PdfiumLoader.Initialize();
            holdsLoaderReference = true;
        }
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    /// <summary>
    /// Null unless the owned resource is a PdfFileAccessor.
    /// </summary>
    public PdfFileAccessor? Owner => ownedResource as PdfFileAccessor;

    protected override bool ReleaseHandle()
    {
        // The native document is closed before the owned resource is disposed, and the loader
        // reference is released last, so both stay alive for the close call.
        SerializedRunner.RunSerialized(() =>
        {
            if (!IsInvalid)
            {
                NativeApi.CloseDocument(handle);
            }
            ownedResource?.Dispose();
            if (holdsLoaderReference)
            {
                PdfiumLoader.Release();
            }
        });
        return true;
    }

    public int PageCount
    {
        get
        {
            if (IsClosed || IsInvalid)
            {
                throw new ObjectDisposedException("PdfDocumentHandle");
            }
            return NativeApi.GetPageCount(handle);
        }
    }

    public int? Permissions
    {
        get
        {
            if (IsClosed || IsInvalid)
            {
                throw new ObjectDisposedException("PdfDocumentHandle");
            }
            // Null when the native query reports no permissions value.
            if (NativeApi.TryGetPermissions(handle, out int permissions))
            {
                return permissions;
            }
            return null;
        }
    }
}

internal sealed class PdfDocumentBuffer : SafeHandle
{
    /// <summary>
    /// Kept so that ReleaseHandle can drop the reference taken in the constructor.
    /// </summary>
    private readonly PdfDocumentHandle document;
    private nint allocatedMemory;
    private GCHandle pinnedHandle;

    public PdfDocumentBuffer(nint handle, PdfDocumentHandle document, nint allocatedMemory, GCHandle pinnedHandle) : base(handle, true)
    {
        // Throws ObjectDisposedException when the document is already closed; the reference taken
        // here keeps the document open until this buffer is released.
        bool added = false;
        document.DangerousAddRef(ref added);
        if (!added)
        {
            throw new ObjectDisposedException("PdfDocumentHandle");
        }
        this.document = document;
        this.allocatedMemory = allocatedMemory;
        this.pinnedHandle = pinnedHandle;
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        SerializedRunner.RunSerialized(() =>
        {
            if (!IsInvalid)
            {
                NativeApi.ReleaseDocumentBuffer(handle);
            }
        });
        // The memory is freed and the pin removed only after the native buffer release; each step
        // is skipped when nothing was allocated or pinned.
        if (allocatedMemory != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(allocatedMemory);
            allocatedMemory = IntPtr.Zero;
        }
        if (pinnedHandle.IsAllocated)
        {
            pinnedHandle.Free();
        }
        // The document reference is dropped last, so the document outlives every step above.
        document?.DangerousRelease();
        return true;
    }
}

internal sealed class PdfPageHandle : SafeHandle
{
    private readonly PdfDocumentHandle? document;
    private readonly PdfDocumentBuffer? buffer;

    /// <summary>
    /// This constructor and the next hold no references; only the three-argument constructor ties
    /// the page to its document.
    /// </summary>
    public PdfPageHandle() : base(IntPtr.Zero, true)
    {
    }

    public PdfPageHandle(nint handle) : base(handle, true)
    {
    }

    public PdfPageHandle(nint handle, PdfDocumentHandle document, PdfDocumentBuffer? buffer) : base(handle, true)
    {
        bool added = false;
        document.DangerousAddRef(ref added);
        if (!added)
        {
            throw new ObjectDisposedException("PdfDocumentHandle");
        }
        this.document = document;
        // The buffer is optional: when its AddRef fails, the page is kept without it and the
        // close-time notification below is skipped.
        if (buffer != null)
        {
            added = false;
            buffer.DangerousAddRef(ref added);
            if (added)
            {
                this.buffer = buffer;
            }
        }
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        SerializedRunner.RunSerialized(() =>
        {
            if (!IsInvalid)
            {
                // The buffer's raw handle is passed to the notification before the page closes,
                // while the reference taken in the constructor still keeps the buffer open.
                if (buffer != null)
                {
                    NativeApi.OnBeforeClosePage(handle, buffer.DangerousGetHandle());
                }
                NativeApi.ClosePage(handle);
            }
        });
        // References are released only after the native close, the buffer before the document,
        // since the buffer holds its own document reference too.
        buffer?.DangerousRelease();
        document?.DangerousRelease();
        return true;
    }

    public double Width
    {
        get
        {
            if (IsClosed || IsInvalid)
            {
                throw new ObjectDisposedException("PdfPageHandle");
            }
            return NativeApi.GetPageWidth(handle);
        }
    }

    public double Height
    {
        get
        {
            if (IsClosed || IsInvalid)
            {
                throw new ObjectDisposedException("PdfPageHandle");
            }
            return NativeApi.GetPageHeight(handle);
        }
    }
}

internal sealed class PdfBitmapHandle : SafeHandle
{
    public PdfBitmapHandle() : base(IntPtr.Zero, true)
    {
    }

    public PdfBitmapHandle(nint handle) : base(handle, true)
    {
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        if (!IsInvalid)
        {
            NativeApi.DestroyBitmap(handle);
        }
        return true;
    }

    /// <summary>
    /// Unlike the document and page handles, these accessors return 0 or a zero pointer on an
    /// invalid handle instead of throwing.
    /// </summary>
    public int Width => !IsInvalid ? NativeApi.GetBitmapWidth(handle) : 0;

    public int Height => !IsInvalid ? NativeApi.GetBitmapHeight(handle) : 0;

    public int Stride => !IsInvalid ? NativeApi.GetBitmapStride(handle) : 0;

    public nint Buffer => !IsInvalid ? NativeApi.GetBitmapBuffer(handle) : IntPtr.Zero;

    public ProgressStage PixelFormat => !IsInvalid ? (ProgressStage)NativeApi.GetBitmapFormat(handle) : ProgressStage.Idle;
}

internal sealed class PdfBookmarkHandle : SafeHandle
{
    public PdfBookmarkHandle() : base(IntPtr.Zero, true)
    {
    }

    public PdfBookmarkHandle(nint handle) : base(handle, true)
    {
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        if (!IsInvalid)
        {
            NativeApi.ReleaseBookmark(handle);
        }
        return true;
    }

    public int ChildCount => !IsInvalid ? NativeApi.GetBookmarkChildCount(handle) : 0;
}

internal sealed class PdfTextHandle : SafeHandle
{
    public PdfTextHandle() : base(IntPtr.Zero, true)
    {
    }

    public PdfTextHandle(nint handle) : base(handle, true)
    {
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        if (!IsInvalid)
        {
            NativeApi.ReleaseText(handle);
        }
        return true;
    }
}

internal sealed class PdfFormHandle : SafeHandle
{
    public PdfFormHandle() : base(IntPtr.Zero, true)
    {
    }

    public PdfFormHandle(nint handle) : base(handle, true)
    {
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        if (!IsInvalid)
        {
            NativeApi.ReleaseForm(handle);
        }
        return true;
    }

    public int ItemCount => !IsInvalid ? NativeApi.GetFormItemCount(handle) : 0;
}
