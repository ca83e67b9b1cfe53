using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Which crosshair lines follow the pointer.
/// </summary>
[Flags]
public enum CrosshairMode
{
    None = 0,
    Vertical = 1,
    Horizontal = 2,
    Both = 3
}
