using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Which axes zooming and panning act on.
/// </summary>
[Flags]
public enum ZoomMode
{
    X = 1,
    Y = 2,
    XY = 3
}
