namespace Avalonia.Controls.Charts;

/// <summary>
/// Which vertical axis a series is plotted against.
/// </summary>
public enum YAxisPosition
{
    Primary,
    Secondary
}
