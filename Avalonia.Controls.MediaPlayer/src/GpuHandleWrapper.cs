using Avalonia.Platform;

/// <summary>
/// The decoder's video output: a PixelBufferOutput made from pixel buffer attributes, without
/// adding any behaviour.
/// </summary>
internal class GpuHandleWrapper : PixelBufferOutput
{
    public GpuHandleWrapper(NativeDictionary pb) : base(pb)
    {
    }
}
