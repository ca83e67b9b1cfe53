/*
 * Derives the buffer geometry of a video frame from the source's stride, height and visible size,
 * and maps the device pixel tag to an Avalonia pixel format.
 */
using System;
using Avalonia;
using Avalonia.Platform;

internal class VideoContext
{
    public VideoContext(int stride, int height, int visibleWidth, int visibleHeight, DeviceTag videoPixelFormat)
    {
        SourceFormat = videoPixelFormat;
        Format = ToPixelFormat(videoPixelFormat);
        // The stride passed in counts pixels and is converted to bytes. For example, Bgra8888 has
        // 4 bytes per pixel, so a stride of 1920 and a height of 1080 give an 8,294,400-byte
        // buffer and a 7,680-byte row stride.
        var bytesPerPixel = Format.BitsPerPixel / 8;
        BufferSize = stride * height * bytesPerPixel;
        Size = new PixelSize(stride, height);
        TargetSize = new PixelSize(visibleWidth, visibleHeight);
        Stride = stride * bytesPerPixel;
    }

    public static PixelFormat ToPixelFormat(DeviceTag videoPixelFormat)
    {
        return videoPixelFormat switch
        {
            DeviceTag.TagA => PixelFormats.Bgr555,
            DeviceTag.TagB => PixelFormats.Bgr565,
            DeviceTag.TagC => PixelFormats
                .Bgr24,
            DeviceTag.TagD => PixelFormats.Bgr32,
            DeviceTag.TagM => PixelFormats.Bgra8888,
            _ => throw new NotSupportedException($"Not support pixel format: {videoPixelFormat}")
        };
    }

    public int BufferSize { get; }
    public PixelSize Size { get; }
    public PixelSize TargetSize { get; }
    public int Stride { get; }
    public PixelFormat Format { get; }
    public DeviceTag SourceFormat { get; }
}
