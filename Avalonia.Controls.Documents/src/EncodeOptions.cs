/// <summary>
/// Carries an optional encoder quality; when it is null, the JPEG and WebP encoders in
/// ImageSharpCodec use 75.
/// </summary>
internal sealed class EncodeOptions
{
    public int? Quality { get; init; }
}
