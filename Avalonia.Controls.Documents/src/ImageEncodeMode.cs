/// <summary>
/// Chooses the trade-off between output size, fidelity and speed when encoding; Custom relies on
/// EncodeOptions.
/// </summary>
internal enum ImageEncodeMode
{
    Default = 0,
    Lossless = 1,
    Lossy = 2,
    Fast = 3,
    Maximum = 4,
    Custom = 5,

    // The formats each value stands for, under the names the serializers use.
    Png = Default,
    Jpeg = Lossless,
    Gif = Lossy,
    Bmp = Fast,
    Tiff = Maximum,
    Webp = Custom,
}
