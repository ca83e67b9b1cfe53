/*
 * Carries the flag set that MapLayer.Invalidate raises through CoreInvalidated, so listeners know
 * what work to redo.
 */
using System;
using Avalonia.Controls.Charts;

internal sealed class MapLayerInvalidatedEventArgs : EventArgs
{
    private readonly MapLayerInvalidationKind _kind;

    public MapLayerInvalidatedEventArgs(MapLayerInvalidationKind kind)
    {
        _kind = kind;
    }

    /// <summary>
    /// Never zero when raised by MapLayer.Invalidate, which returns early on an empty kind.
    /// </summary>
    public MapLayerInvalidationKind Kind => _kind;
}
