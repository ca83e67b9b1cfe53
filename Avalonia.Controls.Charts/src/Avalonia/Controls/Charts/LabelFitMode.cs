namespace Avalonia.Controls.Charts;

/// <summary>
/// How axis labels that do not fit are laid out.
/// </summary>
public enum LabelFitMode
{
    None,
    Auto,
    Hide,
    Rotate45,
    Rotate90,
    CustomRotation,
    MultipleRows,
    Wrap
}
