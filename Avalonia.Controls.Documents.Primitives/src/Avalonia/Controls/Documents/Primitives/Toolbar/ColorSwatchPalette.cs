/*
 * Shows a grid of color swatches plus a fill toggle and a no-fill toggle, and reports each pick
 * through the bubbling ColorSelected routed event instead of setting its own SelectedColor.
 * OnApplyTemplate hooks up the three template parts, first removing handlers from any earlier
 * ones. A tunnelling pointer handler on the swatch list turns a left press on a swatch into an
 * event carrying that swatch's Color DataContext. SelectedColor is pushed in by the owner: each
 * non-null value is remembered as the color the fill toggle re-sends, and each change re-syncs
 * both toggles.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// Displays a grid of color swatches with a "No Fill" toggle
/// and a fill toggle that reapplies the last selected color.
/// </summary>
[TemplatePart(PartFillButton, typeof(ToggleButton))]
[TemplatePart(PartNoFillButton, typeof(ToggleButton))]
[TemplatePart(PartSwatchList, typeof(ItemsControl))]
public class ColorSwatchPalette : TemplatedControl
{
    public const string PartFillButton = "PART_FillButton";
    public const string PartNoFillButton = "PART_NoFillButton";
    public const string PartSwatchList = "PART_SwatchList";

    /// <summary>Default colors (pastel palette).</summary>
    public static readonly IReadOnlyList<Avalonia.Media.Color> DefaultColors = new[]
    {
        Avalonia.Media.Color.Parse("#F9E38F"), // Pastel yellow
        Avalonia.Media.Color.Parse("#B2F196"), // Pastel green
        Avalonia.Media.Color.Parse("#FFA6B2"), // Pastel red
        Avalonia.Media.Color.Parse("#E0C0FF"), // Pastel purple
        Avalonia.Media.Color.Parse("#FFCFAC"), // Pastel orange
        Avalonia.Media.Color.Parse("#FFB6F9"), // Pastel pink
        Avalonia.Media.Color.Parse("#A7D3FF"), // Pastel blue
        Avalonia.Media.Color.Parse("#D4A742"), // Gold
        Avalonia.Media.Color.Parse("#6DC360"), // Green
        Avalonia.Media.Color.Parse("#D5626F"), // Red
        Avalonia.Media.Color.Parse("#A575D6"), // Purple
        Avalonia.Media.Color.Parse("#D08963"), // Gold/Brown
        Avalonia.Media.Color.Parse("#D872D2"), // Pink
        Avalonia.Media.Color.Parse("#5F8AD0"), // Blue
    };

    /// <summary>
    /// Defaults to the shared DefaultColors array, so every palette without its own list shows the
    /// same 14 entries.
    /// </summary>
    public static readonly StyledProperty<IReadOnlyList<Avalonia.Media.Color>> ColorsProperty =
        AvaloniaProperty.Register<ColorSwatchPalette, IReadOnlyList<Avalonia.Media.Color>>(
            nameof(Colors), DefaultColors);

    /// <summary>
    /// Defaults to 7, which splits the 14 default colors into two full rows of 7; this class only
    /// stores the value.
    /// </summary>
    public static readonly StyledProperty<int> ColumnCountProperty =
        AvaloniaProperty.Register<ColorSwatchPalette, int>(nameof(ColumnCount), 7);

    /// <summary>
    /// Nullable so that null can mean no fill; it starts as null, so a fresh palette shows the
    /// no-fill toggle checked once the template is applied.
    /// </summary>
    public static readonly StyledProperty<Avalonia.Media.Color?> SelectedColorProperty =
        AvaloniaProperty.Register<ColorSwatchPalette, Avalonia.Media.Color?>(nameof(SelectedColor));

    public static readonly StyledProperty<bool> IsNoFillEnabledProperty =
        AvaloniaProperty.Register<ColorSwatchPalette, bool>(nameof(IsNoFillEnabled), true);

    public static readonly StyledProperty<double> SwatchSizeProperty =
        AvaloniaProperty.Register<ColorSwatchPalette, double>(nameof(SwatchSize), 28.0);

    /// <summary>
    /// Bubbles, so a handler on any ancestor can catch a pick; ColorTool subscribes through the
    /// ColorSelected wrapper.
    /// </summary>
    public static readonly RoutedEvent<ColorSwatchSelectedEventArgs> ColorSelectedEvent =
        RoutedEvent.Register<ColorSwatchPalette, ColorSwatchSelectedEventArgs>(
            nameof(ColorSelected), RoutingStrategies.Bubble);

    public IReadOnlyList<Avalonia.Media.Color> Colors
    {
        get => GetValue(ColorsProperty);
        set => SetValue(ColorsProperty, value);
    }

    public int ColumnCount
    {
        get => GetValue(ColumnCountProperty);
        set => SetValue(ColumnCountProperty, value);
    }

    /// <summary>Currently selected color. Null means "No Fill" is active.</summary>
    public Avalonia.Media.Color? SelectedColor
    {
        get => GetValue(SelectedColorProperty);
        set => SetValue(SelectedColorProperty, value);
    }

    /// <summary>Whether the "No Fill" option is shown.</summary>
    public bool IsNoFillEnabled
    {
        get => GetValue(IsNoFillEnabledProperty);
        set => SetValue(IsNoFillEnabledProperty, value);
    }

    /// <summary>Size of each swatch button in the grid.</summary>
    public double SwatchSize
    {
        get => GetValue(SwatchSizeProperty);
        set => SetValue(SwatchSizeProperty, value);
    }

    /// <summary>Raised when a color is selected from the palette.</summary>
    public event EventHandler<ColorSwatchSelectedEventArgs>? ColorSelected
    {
        add => AddHandler(ColorSelectedEvent, value);
        remove => RemoveHandler(ColorSelectedEvent, value);
    }

    private ToggleButton? _fillButton;
    private ToggleButton? _noFillButton;
    private ItemsControl? _swatchList;
    /// <summary>
    /// Color that the fill toggle re-sends. It is updated from every non-null SelectedColor and
    /// starts as opaque black, so the fill toggle sends black until some color has been selected.
    /// </summary>
    private Avalonia.Media.Color _lastFillColor = Avalonia.Media.Color.Parse("#000000");

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Detaches from the previous template's parts before looking up the new ones, so
        // re-templating leaves no duplicate or stale handlers.
        if (_fillButton != null)
            _fillButton.Click -= OnFillClicked;
        if (_noFillButton != null)
            _noFillButton.Click -= OnNoFillClicked;
        if (_swatchList != null)
            _swatchList.RemoveHandler(PointerPressedEvent, OnSwatchPointerPressed);

        _fillButton = e.NameScope.Find<ToggleButton>(PartFillButton);
        _noFillButton = e.NameScope.Find<ToggleButton>(PartNoFillButton);
        _swatchList = e.NameScope.Find<ItemsControl>(PartSwatchList);

        if (_fillButton != null)
            _fillButton.Click += OnFillClicked;
        if (_noFillButton != null)
            _noFillButton.Click += OnNoFillClicked;
        if (_swatchList != null)
        {
            // Tunnel routing runs this handler on the way down, before the swatch element under
            // the pointer handles the press; handledEventsToo false skips presses already handled
            // above.
            _swatchList.AddHandler(PointerPressedEvent, OnSwatchPointerPressed,
                RoutingStrategies.Tunnel, handledEventsToo: false);
        }

        // Syncs the new toggles to a SelectedColor that may have been set before the template
        // existed.
        UpdateToggleStates();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == SelectedColorProperty)
        {
            var value = change.GetNewValue<Avalonia.Media.Color?>();
            // Null is not stored, so after switching to no fill the fill toggle still re-sends the
            // earlier color. For example, selecting Blue, then null, then clicking fill sends Blue
            // again.
            if (value.HasValue)
                _lastFillColor = value.Value;
            UpdateToggleStates();
        }
    }

    private void UpdateToggleStates()
    {
        // Exactly one toggle ends up checked: fill when a color is selected, no-fill when
        // SelectedColor is null.
        bool hasColor = SelectedColor.HasValue;

        if (_fillButton != null)
            _fillButton.IsChecked = hasColor;

        if (_noFillButton != null)
            _noFillButton.IsChecked = !hasColor;
    }

    private void OnFillClicked(object? sender, RoutedEventArgs e)
    {
        // The click has already flipped this toggle's IsChecked. Handlers of the raised event run
        // synchronously and may change SelectedColor, and the next call then resets both toggles
        // from SelectedColor rather than from the click.
        RaiseEvent(new ColorSwatchSelectedEventArgs(ColorSelectedEvent, _lastFillColor));
        UpdateToggleStates();
    }

    private void OnNoFillClicked(object? sender, RoutedEventArgs e)
    {
        RaiseEvent(new ColorSwatchSelectedEventArgs(ColorSelectedEvent, null));
        UpdateToggleStates();
    }

    private void OnSwatchPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press picks a color; other presses pass through untouched.
        var props = e.GetCurrentPoint(this).Properties;
        if (!props.IsLeftButtonPressed)
            return;

        // Walk visual ancestors to find the originating element with a Color DataContext
        var source = e.Source as Visual;
        if (source == null)
            return;

        Visual? current = source;
        // Walks up from the pressed element and stops at the list itself, so an item's Color
        // DataContext is found but the list's own DataContext is never used. If no Color turns up,
        // nothing is raised and the press stays unhandled.
        while (current != null && current != _swatchList)
        {
            if (current.DataContext is Avalonia.Media.Color color)
            {
                RaiseEvent(new ColorSwatchSelectedEventArgs(ColorSelectedEvent, color));
                // Marking the press handled ends its routing here, so the swatch element
                // underneath does not also react to it.
                e.Handled = true;
                return;
            }

            current = current.GetVisualParent();
        }
    }
}

/// <summary>Event args for ColorSwatchPalette.ColorSelected.</summary>
public class ColorSwatchSelectedEventArgs : RoutedEventArgs
{
    /// <summary>
    /// Null means no fill was chosen.
    /// </summary>
    public Avalonia.Media.Color? Color { get; }

    public ColorSwatchSelectedEventArgs(RoutedEvent routedEvent, Avalonia.Media.Color? color)
        : base(routedEvent)
    {
        Color = color;
    }
}
