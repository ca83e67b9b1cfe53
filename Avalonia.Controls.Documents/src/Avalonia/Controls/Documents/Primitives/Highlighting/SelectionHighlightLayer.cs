/*
 * Shows the current text selection as one half-opaque background region, in a layer named
 * Selection at z-index 100. Each UpdateSelection replaces the region, and changing SelectionBrush
 * recolors it in place.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Highlighting;

public class SelectionHighlightLayer : HighlightLayerBase
{
    private IBrush _selectionBrush = Brushes.LightBlue;
    private HighlightRegion? _currentHighlight;

    public SelectionHighlightLayer() : base("Selection", 100)
    {
    }

    public IBrush SelectionBrush
    {
        get => _selectionBrush;
        set
        {
            // Null resets to light blue.
            _selectionBrush = value ?? Brushes.LightBlue;
            if (_currentHighlight != null)
            {
                _currentHighlight.Brush = _selectionBrush;
                OnRegionsChanged();
            }
        }
    }

    public void UpdateSelection(TextPointer? start, TextPointer? end)
    {
        ClearRegions();
        
        // A missing pointer or a collapsed range, where both pointers compare equal, leaves the
        // layer empty.
        if (start != null && end != null && start.CompareTo(end) != 0)
        {
            _currentHighlight = new HighlightRegion(start, end, _selectionBrush, 0.5, HighlightStyle.Background);
            AddRegion(_currentHighlight);
        }
        else
        {
            _currentHighlight = null;
        }
    }
}
