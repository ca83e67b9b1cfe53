/// <summary>
/// The colour model an encoded image stores its samples in.
/// </summary>
internal enum ColorSpace
{
    Gray,
    Rgb,
    Cmyk,
}
