using System;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// The sides of a block's border that the border tool sets.
/// </summary>
[Flags]
public enum EditorBorderSides
{
    None = 0,
    Left = 1,
    Top = 2,
    Right = 4,
    Bottom = 8,
    All = Left | Top | Right | Bottom,
}
