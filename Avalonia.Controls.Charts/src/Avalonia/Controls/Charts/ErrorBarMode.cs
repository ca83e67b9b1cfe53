using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Which sides of a value its error bar extends to.
/// </summary>
[Flags]
public enum ErrorBarMode
{
    None = 0,
    Low = 1,
    High = 2,
    Both = 3
}
