using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

/// <summary>
/// Geometry and brush of a shape-drawn list marker.
/// </summary>
internal readonly record struct ListMarkerShape(
    ListMarkerShapeKind Kind,
    double Diameter,
    double StrokeThickness,
    IBrush Brush,
    double BaselineOffset);
