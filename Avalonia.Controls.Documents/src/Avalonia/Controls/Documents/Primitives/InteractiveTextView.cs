using Avalonia.Controls.Documents.Primitives.Adorners;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives;

/// <summary>
/// A base class for controls that display <see cref="RichTextElement"/> and support user interactions.
/// </summary>
[TemplatePart("PART_ContentHost", typeof(VirtualizingContentHost))]
[TemplatePart("PART_AdornerLayer", typeof(BlockAdornerLayer))]
[TemplatePart("PART_Caret", typeof(CaretElement))]
public class InteractiveTextView : TextViewBase
{
    /// <summary>
    /// Defines the <see cref="CaretBrushProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> CaretBrushProperty =
        CaretElement.CaretBrushProperty.AddOwner<InteractiveTextView>();

    private BlockAdornerLayer? _adornerLayer;
    private CaretElement? _caretElement;

    static InteractiveTextView()
    {
        // Focusable by default, so the view can take keyboard focus without extra styling.
        FocusableProperty.OverrideDefaultValue<InteractiveTextView>(true);
    }

    /// <summary>
    /// Gets or sets the brush used to draw the caret.
    /// </summary>
    public IBrush? CaretBrush
    {
        get => GetValue(CaretBrushProperty);
        set => SetValue(CaretBrushProperty, value);
    }

    /// <summary>
    /// Gets the <see cref="BlockAdornerLayer"/> part used to draw adornments.
    /// </summary>
    public BlockAdornerLayer? AdornerLayer => _adornerLayer;

    /// <summary>
    /// Gets the <see cref="Primitives.CaretElement"/> that is currently attached to this editor.
    /// </summary>
    public CaretElement? CaretElement => _caretElement;

    /// <inheritdoc/>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Find returns null when the template lacks a part, so AdornerLayer and CaretElement can
        // be null. Each template application replaces the previous references.
        _adornerLayer = e.NameScope.Find<BlockAdornerLayer>("PART_AdornerLayer");
        _caretElement = e.NameScope.Find<CaretElement>("PART_Caret");
    }
}
