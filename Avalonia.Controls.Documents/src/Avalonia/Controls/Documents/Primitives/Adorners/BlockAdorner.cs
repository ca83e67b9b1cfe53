/*
 * Base for styled adorners that draw around a document block or supply a control for it. A
 * subclass overrides ShouldRender, Render, CreateControl and UpdateControl; the defaults render
 * for every node, draw nothing and create no control. Changing Visibility, IsEnabled or ZIndex
 * raises Changed, which BlockAdornerCollection forwards to its own listeners.
 */
using System;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Adorners;

/// <summary>
/// Draws content or supplies a control that is displayed around a block
/// (toolbars, glyphs, etc.).
/// </summary>
public abstract class BlockAdorner : StyledElement
{
    /// <summary>
    /// Gets the current targeted area for block overlay controls (e.g. table editing toolbar).
    /// </summary>
    public abstract ToolbarTargetAreas TargetAreas { get; }

    public static readonly StyledProperty<BlockAdornerVisibility> VisibilityProperty =
        AvaloniaProperty.Register<BlockAdorner, BlockAdornerVisibility>(nameof(Visibility),
            defaultValue: BlockAdornerVisibility.Always);

    public static readonly StyledProperty<bool> IsEnabledProperty =
        AvaloniaProperty.Register<BlockAdorner, bool>(nameof(IsEnabled), defaultValue: true);
    
    /// <summary>
    /// Ordering key for BlockAdornerCollection: it sorts ascending by this value.
    /// </summary>
    public static readonly StyledProperty<int> ZIndexProperty =
        AvaloniaProperty.Register<BlockAdorner, int>(nameof(ZIndex), defaultValue: 0);

    /// <summary>
    /// The collection re-sorts only when ZIndexProperty itself changes.
    /// </summary>
    public virtual int ZIndex
    {
        get => GetValue(ZIndexProperty);
        set => SetValue(ZIndexProperty, value);
    }

    public BlockAdornerVisibility Visibility
    {
        get => GetValue(VisibilityProperty);
        set => SetValue(VisibilityProperty, value);
    }

    public bool IsEnabled
    {
        get => GetValue(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }

    public event EventHandler? Changed;

    public virtual bool ShouldRender(DocumentNode node) => true;

    public virtual void Render(DrawingContext context, DocumentNode node, Rect blockBounds)
    {
    }

    /// <summary>
    /// Returning null means the adorner adds no control for this node.
    /// </summary>
    public virtual Control? CreateControl(DocumentNode node) => null;

    public virtual void UpdateControl(Control control, DocumentNode node, Rect blockBounds)
    {
    }

    protected void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // Only these three properties raise Changed; other property changes stay silent.
        if (change.Property == VisibilityProperty || change.Property == IsEnabledProperty
            || change.Property == ZIndexProperty)
        {
            RaiseChanged();
        }
    }
}
