/*
 * Holds uniquely named highlight layers and draws them in ascending ZIndex order, so higher layers
 * paint over lower ones. Adding a layer marks the list unsorted, and the sort happens lazily on
 * the next indexed read, enumeration or Render. While it holds a layer the collection subscribes
 * to that layer's RegionsChanged and re-raises it, along with its own add, remove and clear
 * changes, as one RegionsChanged event.
 */
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Avalonia.Controls.Documents.Primitives.Highlighting;

public class HighlightLayerCollection : IReadOnlyList<IHighlightLayer>
{
    private readonly List<IHighlightLayer> _layers = new();
    /// <summary>
    /// False after an Add until EnsureSorted runs; removal keeps relative order, so it leaves the
    /// flag alone.
    /// </summary>
    private bool _sorted = true;

    public int Count => _layers.Count;

    public IHighlightLayer this[int index]
    {
        get
        {
            // Indexed reads see the layers in z-order.
            EnsureSorted();
            return _layers[index];
        }
    }

    public event EventHandler? RegionsChanged;

    public void Add(IHighlightLayer layer)
    {
        if (layer is null)
            throw new ArgumentNullException(nameof(layer));

        // Names must be unique, compared with ordinal string equality.
        if (GetLayer(layer.Name) is not null)
            throw new ArgumentException($"A highlight layer named '{layer.Name}' is already in the collection.", nameof(layer));

        _layers.Add(layer);
        _sorted = false;
        layer.RegionsChanged += OnLayerRegionsChanged;
        RegionsChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool Remove(IHighlightLayer layer)
    {
        if (_layers.Remove(layer))
        {
            layer.RegionsChanged -= OnLayerRegionsChanged;
            RegionsChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }
        return false;
    }

    public IHighlightLayer? GetLayer(string name)
    {
        // Linear search over the list in its current, possibly unsorted, order.
        return _layers.FirstOrDefault(layer => layer.Name == name);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public IEnumerable<IHighlightLayer> GetLayers()
    {
        EnsureSorted();
        return _layers;
    }

    public IEnumerator<IHighlightLayer> GetEnumerator()
    {
        EnsureSorted();
        return _layers.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Clear()
    {
        foreach (var layer in _layers)
        {
            layer.RegionsChanged -= OnLayerRegionsChanged;
        }
        _layers.Clear();
        // Raised even when the collection was already empty.
        RegionsChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Render(DrawingContext context, ITextView textView)
    {
        EnsureSorted();
        foreach (var layer in _layers)
        {
            if (layer.IsVisible)
            {
                layer.Render(context, textView);
            }
        }
    }

    private void OnLayerRegionsChanged(object? sender, EventArgs e)
    {
        RegionsChanged?.Invoke(this, EventArgs.Empty);
    }

    private void EnsureSorted()
    {
        if (!_sorted)
        {
            // List.Sort is not stable, so layers with equal ZIndex have no guaranteed order among
            // themselves.
            _layers.Sort((a, b) => a.ZIndex.CompareTo(b.ZIndex));
            _sorted = true;
        }
    }
}
