internal sealed partial class LineAdornerControl
{
    /// <summary>
    /// Whether the curve handle is drawn and can be grabbed. The adorner stands only on the
    /// selected line, so it shows by default.
    /// </summary>
    public bool ShowControlPoint { get; set; } = true;
}
