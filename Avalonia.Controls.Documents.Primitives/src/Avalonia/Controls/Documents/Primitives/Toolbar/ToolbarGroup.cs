/*
 * Groups tools in a templated panel. The tools live in a ToolbarItemsModel, which moves them into
 * the PART_ItemsHost panel when the template is applied. ToolSpacing is applied to that panel at
 * template application and on every later change.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A named group of <see cref="EditorTool"/> items rendered in the templated items host <see cref="Panel"/>.
/// </summary>
[TemplatePart(PartItemsHost, typeof(Panel))]
public class ToolbarGroup : EditorTool
{
    public const string PartItemsHost = "PART_ItemsHost";

    public static readonly StyledProperty<double> ToolSpacingProperty =
        AvaloniaProperty.Register<ToolbarGroup, double>(nameof(ToolSpacing));

    /// <summary>
    /// Owns the tool list and keeps it mirrored into the host panel.
    /// </summary>
    private readonly ToolbarItemsModel _delegate;

    public ToolbarGroup()
    {
        _delegate = new ToolbarItemsModel();
    }

    public double ToolSpacing
    {
        get => GetValue(ToolSpacingProperty);
        set => SetValue(ToolSpacingProperty, value);
    }

    /// <summary>
    /// Content property, so tools declared as children in XAML go into this list.
    /// </summary>
    [Content]
    public AvaloniaList<EditorTool> Tools => _delegate.Items;

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == ToolSpacingProperty)
        {
            // Before a template has been applied, the host panel passed here is null.
            EditorToolbar.ApplySpacing(_delegate.HostPanel, ToolSpacing);
        }
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        var itemsHost = e.NameScope.Find<Panel>(PartItemsHost);

        if (itemsHost is not null)
        {
            _delegate.AttachItemsHost(itemsHost);
            EditorToolbar.ApplySpacing(itemsHost, ToolSpacing);
        }
    }
}
