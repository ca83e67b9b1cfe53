/// <summary>
/// The image options the PDF layout and writer share.
/// </summary>
internal static class TextOptionDefaults
{
    public static TextOptionSet Default { get; } = new(ImageCodecProvider.Codec);

}
