/// <summary>
/// Stores and reads a pixel format code under CoreVideo's pixel-format key as a uint.
/// </summary>
internal class PixelBufferAttributes : HandleTableBase
{
    public FourCharCode Table
    {
        set => SetHandleValue(PixelBuffer.PixelFormatTypeKey!, (uint)value);
        get => (FourCharCode)GetHandleValue(PixelBuffer.PixelFormatTypeKey!);
    }
}
