/*
 * Stores colors in the order they are added and looks them up by a one-based index, returning null
 * for unusable indexes.
 */
using Avalonia.Media;
using System.Collections.Generic;

internal sealed class ColorTable
{
    private readonly List<Color> _colors = new List<Color>();

    public void Add(Color color)
    {
        _colors.Add(color);
    }

    public Color? GetColor(int colorIndex)
    {
        // Index zero or below has no color, so the nullable result is null.
        if (colorIndex <= 0)
        {
            return default;
        }

        // Shifts to zero-based, so index 3 reads _colors[2]; an index above Count also returns
        // null.
        int index = colorIndex - 1;
        if (index >= _colors.Count)
        {
            return default;
        }

        return _colors[index];
    }

    public int Count => _colors.Count;

    public void Clear()
    {
        _colors.Clear();
    }
}
