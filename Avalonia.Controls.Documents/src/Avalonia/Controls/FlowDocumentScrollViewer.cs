using Avalonia.Controls.Documents;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls;

/// <summary>
/// Read-only, scrollable view of a <see cref="FlowDocument"/>: its template shows the document in a
/// text view inside a scroll viewer.
/// </summary>
[TemplatePart("PART_ScrollViewer", typeof(ScrollViewer))]
public class FlowDocumentScrollViewer : TemplatedControl
{
    public static readonly StyledProperty<FlowDocument?> DocumentProperty =
        AvaloniaProperty.Register<FlowDocumentScrollViewer, FlowDocument?>(nameof(Document));

    public FlowDocument? Document
    {
        get => GetValue(DocumentProperty);
        set => SetValue(DocumentProperty, value);
    }
}
