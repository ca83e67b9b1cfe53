/*
 * Converts physical page measurements to device independent pixels at 96 per inch, and builds
 * common page sizes from them. Two helpers swap width and height to force an orientation.
 */
namespace Avalonia.Controls.Documents;

/// <summary>Standard page sizes in device independent pixels.</summary>
public static class PageSizes
{
    /// <summary>Converts millimetres to device independent pixels at 96 DPI.</summary>
    public static double Millimeters(double millimeters) => millimeters / 25.4 * 96;

    /// <summary>Converts inches to device independent pixels at 96 DPI.</summary>
    public static double Inches(double inches) => inches * 96;

    /// <summary>
    /// For example, 210 by 297 mm becomes about 793.7 by 1122.5, because each millimetre is 96/25.4
    /// pixels.
    /// </summary>
    public static Size FromMillimeters(double width, double height) => new(Millimeters(width), Millimeters(height));

    public static Size FromInches(double width, double height) => new(Inches(width), Inches(height));

    /// <summary>
    /// Swaps only when the size is taller than it is wide; a square or already wide size comes back
    /// unchanged.
    /// </summary>
    public static Size Landscape(Size size) => size.Height > size.Width ? new Size(size.Height, size.Width) : size;

    public static Size Portrait(Size size) => size.Width > size.Height ? new Size(size.Height, size.Width) : size;

    public static Size A3 { get; } = FromMillimeters(297, 420);

    public static Size A4 { get; } = FromMillimeters(210, 297);

    public static Size A5 { get; } = FromMillimeters(148, 210);

    public static Size Letter { get; } = FromInches(8.5, 11);

    public static Size Legal { get; } = FromInches(8.5, 14);

    public static Size Tabloid { get; } = FromInches(11, 17);
}
