#nullable enable

enum ImageFormat
{
    /// <summary>
    /// Values are explicit, so persisted numbers stay stable if members are reordered.
    /// </summary>
    Png = 0x00,
    Jpeg = 0x01,
    Tiff = 0x02,
}
