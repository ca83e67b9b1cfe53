using System.Collections.Generic;
using Avalonia.Media;

/// <summary>A list of colors.</summary>
internal sealed class ColorList : List<Color>
{
}
