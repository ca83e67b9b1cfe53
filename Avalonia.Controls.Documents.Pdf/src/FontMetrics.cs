/// <summary>
/// Immutable font bounding box, italic angle, vertical metrics, stem width and flags.
/// </summary>
internal readonly record struct FontMetrics(
    int Flags,
    double XMin,
    double YMin,
    double XMax,
    double YMax,
    double ItalicAngle,
    double Ascent,
    double Descent,
    double CapHeight,
    int StemV
);
