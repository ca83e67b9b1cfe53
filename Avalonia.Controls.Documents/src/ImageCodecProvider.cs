/// <summary>
/// Hands out one shared ImageSharpCodec instance and always reports that a codec is available.
/// </summary>
internal static class ImageCodecProvider
{
    public static IImageCodec Codec => s_default;

    public static bool IsCodecAvailable => true;

    private static readonly IImageCodec s_default = new ImageSharpCodec();
}
