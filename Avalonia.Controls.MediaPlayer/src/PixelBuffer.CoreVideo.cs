using System.Runtime.InteropServices;

internal partial class PixelBuffer
{
    private const string CoreVideo = "/System/Library/Frameworks/CoreVideo.framework/CoreVideo";

    [DllImport(CoreVideo, EntryPoint = "CVPixelBufferGetWidth")]
    private static extern nuint GetWidth(IntPtr pixelBuffer);

    [DllImport(CoreVideo, EntryPoint = "CVPixelBufferGetHeight")]
    private static extern nuint GetHeight(IntPtr pixelBuffer);

    [DllImport(CoreVideo, EntryPoint = "CVPixelBufferGetBytesPerRow")]
    private static extern nuint GetBytesPerRow(IntPtr pixelBuffer);

    [DllImport(CoreVideo, EntryPoint = "CVPixelBufferGetPixelFormatType")]
    private static extern uint GetPixelFormatType(IntPtr pixelBuffer);

    [DllImport(CoreVideo, EntryPoint = "CVPixelBufferGetBaseAddress")]
    private static extern IntPtr GetBaseAddress(IntPtr pixelBuffer);

    [DllImport(CoreVideo, EntryPoint = "CVPixelBufferGetDataSize")]
    private static extern IntPtr GetDataSize(IntPtr pixelBuffer);

    /// <summary>
    /// Bytes from one row to the next, narrowed to int.
    /// </summary>
    public int BytesPerRow => (int)GetBytesPerRow(Handle);
}
