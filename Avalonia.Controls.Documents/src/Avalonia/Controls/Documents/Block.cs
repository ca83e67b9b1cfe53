using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Documents;

/// <summary>
/// Defines block-level elements.
/// Includes elements like Paragraph, Section, etc.
/// </summary>
public abstract class Block : RichTextElement
{
    /// <summary>
    /// Defines the <see cref="Padding"/> property.
    /// </summary>
    public static readonly StyledProperty<Thickness> PaddingProperty =
        AvaloniaProperty.Register<Block, Thickness>(nameof(Padding), new Thickness(double.NaN));

    /// <summary>
    /// Defines the <see cref="Margin"/> property.
    /// </summary>
    public static readonly StyledProperty<Thickness> MarginProperty =
        AvaloniaProperty.Register<Block, Thickness>(nameof(Margin), new Thickness(double.NaN));

    /// <summary>
    /// Defines the <see cref="BorderThickness"/> property.
    /// </summary>
    public static readonly StyledProperty<Thickness> BorderThicknessProperty =
        AvaloniaProperty.Register<Block, Thickness>(nameof(BorderThickness));

    /// <summary>
    /// Defines the <see cref="LineHeight"/> property.
    /// </summary>
    public static readonly AttachedProperty<double> LineHeightProperty =
        AvaloniaProperty.RegisterAttached<Block, Block, double>(nameof(LineHeight), double.NaN, true);

    /// <summary>
    /// Defines the <see cref="TextAlignment"/> property.
    /// </summary>
    public static readonly AttachedProperty<TextAlignment> TextAlignmentProperty =
        AvaloniaProperty.RegisterAttached<Block, Block, TextAlignment>(nameof(TextAlignment), TextAlignment.Start, true);

    /// <summary>
    /// Defines the <see cref="FlowDirection"/> property.
    /// </summary>
    public static readonly AttachedProperty<FlowDirection> FlowDirectionProperty =
        AvaloniaProperty.RegisterAttached<Block, Block, FlowDirection>(nameof(FlowDirection), FlowDirection.LeftToRight, true);

    /// <summary>
    /// Defines the <see cref="TextIndent"/> property.
    /// </summary>
    public static readonly StyledProperty<double> TextIndentProperty =
        AvaloniaProperty.Register<Block, double>(nameof(TextIndent), double.NaN, default);

    /// <summary>
    /// Defines the <see cref="TabStopPositions"/> property.
    /// </summary>
    public static readonly StyledProperty<IReadOnlyList<double>> TabStopPositionsProperty =
        AvaloniaProperty.Register<Block, IReadOnlyList<double>>(nameof(TabStopPositions), null, default);

    /// <summary>
    /// Defines the <see cref="BorderBrush"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> BorderBrushProperty =
        AvaloniaProperty.Register<Block, IBrush?>(nameof(BorderBrush));

    /// <summary>
    /// Defines the <see cref="CornerRadius"/> property.
    /// </summary>
    public static readonly StyledProperty<CornerRadius> CornerRadiusProperty =
        AvaloniaProperty.Register<Block, CornerRadius>(nameof(CornerRadius));

    /// <summary>
    /// Defines the <see cref="BreakPageBefore"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> BreakPageBeforeProperty =
        AvaloniaProperty.Register<Block, bool>(nameof(BreakPageBefore));

    /// <summary>
    /// When true, attempts to keep this block's content on the same page.
    /// If the content doesn't fit in the remaining space on the current page,
    /// the entire block will be moved to the next page.
    /// </summary>
    public static readonly StyledProperty<bool> KeepTogetherProperty =
        AvaloniaProperty.Register<Block, bool>(nameof(KeepTogether));

    /// <summary>
    /// Defines the <see cref="KeepWithNext"/> property.
    /// When true, attempts to render this block and the next block on the same page.
    /// </summary>
    public static readonly StyledProperty<bool> KeepWithNextProperty =
        AvaloniaProperty.Register<Block, bool>(nameof(KeepWithNext));

    /// <summary>
    /// Defines the attached <see cref="BlockDecorationInfo"/> property.
    /// Contains pre-computed border and shading data for the block element.
    /// </summary>
    internal static readonly AttachedProperty<BlockDecorationInfo?> BlockDecorationInfoProperty =
        AvaloniaProperty.RegisterAttached<Block, Block, BlockDecorationInfo?>(nameof(BlockDecorationInfo));

    /// <summary>
    /// Tells the value store how each property is handled: Dirty, Attached or Locked. Adding a
    /// property without an entry here leaves it out of that handling.
    /// </summary>
    static Block()
    {
        // Spacing and border thickness changes are flagged Dirty; Margin and Padding default to
        // NaN thickness, which marks a value that has not been set.
        PropertyValueStore.Set(MarginProperty, AttachmentFlags.Dirty);
        PropertyValueStore.Set(PaddingProperty, AttachmentFlags.Dirty);
        PropertyValueStore.Set(BorderThicknessProperty, AttachmentFlags.Dirty);

        // The page-break and keep settings are flagged Dirty like spacing, next to the layout
        // properties.
        PropertyValueStore.Set(BreakPageBeforeProperty, AttachmentFlags.Dirty);
        PropertyValueStore.Set(KeepTogetherProperty, AttachmentFlags.Dirty);
        PropertyValueStore.Set(KeepWithNextProperty, AttachmentFlags.Dirty);

        // The border brush and corner radius take Attached handling rather than Dirty.
        PropertyValueStore.Set(BorderBrushProperty, AttachmentFlags.Attached);
        PropertyValueStore.Set(CornerRadiusProperty, AttachmentFlags.Attached);

        // Inheritable text layout properties, plus TextIndent and TabStopPositions, are Locked.
        PropertyValueStore.Set(LineHeightProperty, AttachmentFlags.Locked);
        PropertyValueStore.Set(TextAlignmentProperty, AttachmentFlags.Locked);
        PropertyValueStore.Set(FlowDirectionProperty, AttachmentFlags.Locked);
        PropertyValueStore.Set(TextIndentProperty, AttachmentFlags.Locked);
        PropertyValueStore.Set(TabStopPositionsProperty, AttachmentFlags.Locked);
    }

    /// <summary>
    /// Gets or sets the amount of space between a property element's content and its interior edges.
    /// </summary>
    public Thickness Padding
    {
        get => GetValue(PaddingProperty);
        set => SetValue(PaddingProperty, value);
    }

    /// <summary>
    /// Gets or sets the amount of space between a property element's content and its outer edges.
    /// </summary>
    public Thickness Margin
    {
        get => GetValue(MarginProperty);
        set => SetValue(MarginProperty, value);
    }

    /// <summary>
    /// Gets or sets the thickness of a property element's stroked border.
    /// </summary>
    public Thickness BorderThickness
    {
        get => GetValue(BorderThicknessProperty);
        set => SetValue(BorderThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether content should start on a new page.
    /// </summary>
    public bool BreakPageBefore
    {
        get => GetValue(BreakPageBeforeProperty);
        set => SetValue(BreakPageBeforeProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this block's content should be kept together on the same page.
    /// </summary>
    public bool KeepTogether
    {
        get => GetValue(KeepTogetherProperty);
        set => SetValue(KeepTogetherProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the next block should remain attached to this block.
    /// </summary>
    public bool KeepWithNext
    {
        get => GetValue(KeepWithNextProperty);
        set => SetValue(KeepWithNextProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to draw the block border.
    /// </summary>
    public IBrush? BorderBrush
    {
        get => GetValue(BorderBrushProperty);
        set => SetValue(BorderBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the corner radius used for the border.
    /// </summary>
    public CornerRadius CornerRadius
    {
        get => GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// Gets or sets the height of the line box which accommodate the text
    /// minimum line height is equal to font size.
    /// </summary>
    public double LineHeight
    {
        get => GetValue(LineHeightProperty);
        set => SetValue(LineHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets the text alignment of rich text block.
    /// </summary>
    public TextAlignment TextAlignment
    {
        get => GetValue(TextAlignmentProperty);
        set => SetValue(TextAlignmentProperty, value);
    }

    /// <summary>
    /// Gets or sets the flow direction of the content in this block.
    /// Default: left-to-right.
    /// </summary>
    public FlowDirection FlowDirection
    {
        get => GetValue(FlowDirectionProperty);
        set => SetValue(FlowDirectionProperty, value);
    }

    /// <summary>
    /// Gets or sets the indentation applied to the first line of text.
    /// </summary>
    public double TextIndent
    {
        get => GetValue(TextIndentProperty);
        set => SetValue(TextIndentProperty, value);
    }

    /// <summary>
    /// Gets or sets the tab stop positions (in device-independent pixels) within this paragraph.
    /// </summary>
    public IReadOnlyList<double> TabStopPositions
    {
        // The default is null, so readers must handle a missing list as well as an empty one.
        get => GetValue(TabStopPositionsProperty);
        set => SetValue(TabStopPositionsProperty, value);
    }
}
