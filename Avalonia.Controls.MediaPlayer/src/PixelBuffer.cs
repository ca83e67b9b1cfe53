/*
 * Wraps a CoreVideo pixel buffer handle. Locking and unlocking the base address go straight to
 * CoreVideo, and the size, format and address properties query the handle on every read. Dispose
 * releases the buffer only when it was created as owned. A static constructor loads three
 * attribute key constants from CoreVideo once, before the type is first used.
 */
using System.Runtime.InteropServices;

/// <summary>
/// CoreVideo <see cref="PixelBuffer"/> marshaling class.
/// </summary>
internal partial class PixelBuffer : IDisposable
{
    private bool _ownsHandle;
    private readonly IntPtr handle = IntPtr.Zero;

    [DllImport("/System/Library/Frameworks/CoreVideo.framework/CoreVideo")]
    private static extern ErrorCode CVPixelBufferLockBaseAddress(IntPtr pixelBuffer, AccessFlags lockFlags);

    [DllImport("/System/Library/Frameworks/CoreVideo.framework/CoreVideo")]
    private static extern ErrorCode CVPixelBufferUnlockBaseAddress(IntPtr pixelBuffer, AccessFlags lockFlags);

    [DllImport("/System/Library/Frameworks/CoreVideo.framework/CoreVideo")]
    private static extern IntPtr CVPixelBufferRelease(IntPtr pixelBuffer);

    /// <summary>
    /// Key used to specify the pixel format.
    /// </summary>
    public static readonly NativeString? PixelFormatTypeKey;

    /// <summary>
    /// Key used to specify where the image buffer should allocate pixel memory.
    /// </summary>
    public static readonly NativeString? IOSurfacePropertiesKey;

    /// <summary>
    /// Read in the static constructor, like the other two keys.
    /// </summary>
    public static readonly NativeString? MetalCompatibilityKey;

    public PixelBuffer(IntPtr handle, bool owns)
    {
        _ownsHandle = owns;
        this.handle = handle;
    }

    public IntPtr Handle => handle;

    static PixelBuffer()
    {
        var libraryHandle = DynamicLibrary.OpenLibrary("/System/Library/Frameworks/CoreVideo.framework/CoreVideo", 0);
        PixelFormatTypeKey = DynamicLibrary.ReadObjectSymbol(libraryHandle, "kCVPixelBufferPixelFormatTypeKey");
        IOSurfacePropertiesKey = DynamicLibrary.ReadObjectSymbol(libraryHandle, "kCVPixelBufferIOSurfacePropertiesKey");
        MetalCompatibilityKey = DynamicLibrary.ReadObjectSymbol(libraryHandle, "kCVPixelBufferMetalCompatibilityKey");
    }

    public ErrorCode LockBaseAddress(AccessFlags lockFlags)
    {
        return CVPixelBufferLockBaseAddress(Handle, lockFlags);
    }

    public ErrorCode UnlockBaseAddress(AccessFlags lockFlags)
    {
        return CVPixelBufferUnlockBaseAddress(Handle, lockFlags);
    }

    /// <summary>
    /// Each value is narrowed to int from the native result.
    /// </summary>
    public int Width => (int)GetWidth(Handle);
    public int Height => (int)GetHeight(Handle);
    public int PixelFormat => (int)GetPixelFormatType(Handle);
    /// <summary>
    /// Pixel data at this address should be touched only between LockBaseAddress and
    /// UnlockBaseAddress, as CoreVideo requires.
    /// </summary>
    public IntPtr BaseAddress => GetBaseAddress(Handle);
    public IntPtr DataSize => GetDataSize(Handle);

    public void Dispose()
    {
        if (_ownsHandle)
        {
            CVPixelBufferRelease(Handle);
            // Clearing the flag makes a second Dispose do nothing, so an owned buffer is released
            // once and a borrowed one never.
            _ownsHandle = false;
        }
    }
}
