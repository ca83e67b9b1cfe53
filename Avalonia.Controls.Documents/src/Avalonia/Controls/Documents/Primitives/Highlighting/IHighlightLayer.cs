/*
 * A named layer of highlight regions that hands out all its regions or those in a range, renders
 * them for a text view, and raises RegionsChanged; ZIndex orders layers.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Highlighting
{
    public interface IHighlightLayer
    {
        string Name { get; }

        int ZIndex { get; }

        bool IsVisible { get; set; }

        IReadOnlyList<HighlightRegion> GetRegions();

        IEnumerable<HighlightRegion> GetRegionsInRange(TextPointer start, TextPointer end);

        void Render(DrawingContext context, ITextView textView);

        event EventHandler RegionsChanged;
    }
}
