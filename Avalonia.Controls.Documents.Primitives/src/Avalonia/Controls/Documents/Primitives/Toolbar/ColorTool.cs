/*
 * Connects a toolbar button and its ColorSwatchPalette part to a color that the editor holds
 * through the current action. UpdateState reads that value (a Color, or the color of a solid
 * brush), mirrors it into SelectedColor, IsUnset and the palette, and then calls a hook. A pick
 * from the palette writes a SolidColorBrush, or clears the value for no fill; the tool then
 * re-reads the value, closes the button's flyout and returns focus to the editor. IsUpdating stops
 * a refresh from re-entering itself and makes palette events raised during a refresh be ignored.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// Base class for color selection tools. Subclasses can override how the current color
/// value is read from the target.
/// </summary>
[TemplatePart(PartButton, typeof(Button))]
[TemplatePart(PartPalette, typeof(ColorSwatchPalette))]
public abstract class ColorTool : ActionTool
{
    public const string PartButton = "PART_Button";
    public const string PartPalette = "PART_Palette";

    /// <summary>
    /// Not nullable: a missing color appears as default(Color), with IsUnset set.
    /// </summary>
    public static readonly StyledProperty<Avalonia.Media.Color> SelectedColorProperty =
        AvaloniaProperty.Register<ColorTool, Avalonia.Media.Color>(nameof(SelectedColor));

    /// <summary>
    /// Defaults to false although the palette's own default is true; the tool copies its value over
    /// when the palette is attached, so the palette gets false unless the tool is told otherwise.
    /// </summary>
    public static readonly StyledProperty<bool> IsNoFillEnabledProperty =
        AvaloniaProperty.Register<ColorTool, bool>(nameof(IsNoFillEnabled), false);

    public static readonly StyledProperty<IDataTemplate?> IconTemplateProperty =
        AvaloniaProperty.Register<ColorTool, IDataTemplate?>(nameof(IconTemplate));

    public static readonly StyledProperty<IReadOnlyList<Avalonia.Media.Color>?> ColorsProperty =
        AvaloniaProperty.Register<ColorTool, IReadOnlyList<Avalonia.Media.Color>?>(nameof(Colors));

    public static readonly StyledProperty<int> ColumnCountProperty =
        AvaloniaProperty.Register<ColorTool, int>(nameof(ColumnCount), 7);

    public Avalonia.Media.Color SelectedColor
    {
        get => GetValue(SelectedColorProperty);
        set => SetValue(SelectedColorProperty, value);
    }

    protected bool IsUnset { get; private set; }

    public bool IsNoFillEnabled
    {
        get => GetValue(IsNoFillEnabledProperty);
        set => SetValue(IsNoFillEnabledProperty, value);
    }

    public IDataTemplate? IconTemplate
    {
        get => GetValue(IconTemplateProperty);
        set => SetValue(IconTemplateProperty, value);
    }

    public IReadOnlyList<Avalonia.Media.Color>? Colors
    {
        get => GetValue(ColorsProperty);
        set => SetValue(ColorsProperty, value);
    }

    public int ColumnCount
    {
        get => GetValue(ColumnCountProperty);
        set => SetValue(ColumnCountProperty, value);
    }

    protected Button? Button => _button;
    protected ColorSwatchPalette? Palette => _palette;
    protected bool IsUpdating { get; set; }

    private Button? _button;
    private ColorSwatchPalette? _palette;

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Unsubscribes from a previous palette so that re-templating cannot deliver one pick
        // twice.
        if (_palette != null)
            _palette.ColorSelected -= OnSwatchPaletteColorSelected;

        _button = e.NameScope.Find<Button>(PartButton);
        _palette = e.NameScope.Find<ColorSwatchPalette>(PartPalette);

        if (_palette != null)
        {
            _palette.ColorSelected += OnSwatchPaletteColorSelected;
            _palette.IsNoFillEnabled = IsNoFillEnabled;
            _palette.ColumnCount = ColumnCount;
            // A null Colors leaves the palette on its own DefaultColors list.
            if (Colors != null)
                _palette.Colors = Colors;
        }

        // Runs before the first UpdateState, so a subclass can capture its own parts before
        // OnSelectedColorRefreshed is first called.
        OnTemplateAttached(e);

        UpdateState();
    }

    protected virtual void OnTemplateAttached(TemplateAppliedEventArgs e)
    {
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (_palette == null)
            return;

        if (change.Property == IsNoFillEnabledProperty)
        {
            _palette.IsNoFillEnabled = IsNoFillEnabled;
        }
        else if (change.Property == ColumnCountProperty)
        {
            _palette.ColumnCount = ColumnCount;
        }
        else if (change.Property == ColorsProperty && Colors != null)
        {
            _palette.Colors = Colors;
        }
    }

    protected override void UpdateState()
    {
        base.UpdateState();

        // Only this class's part is skipped on re-entry; base.UpdateState has already run by this
        // point.
        if (IsUpdating)
            return;

        IsUpdating = true;

        try
        {
            var currentColor = ReadColorFromAction();

            if (currentColor != null)
            {
                IsUnset = false;
                // SetCurrentValue changes the value without replacing a binding or a local value
                // set on SelectedColor.
                SetCurrentValue(SelectedColorProperty, currentColor.Value);
            }
            else
            {
                IsUnset = true;
                // With no color, SelectedColor is set back to its default without removing any
                // binding, and IsUnset tells subclasses the default is not a real reading.
                SetCurrentValue(SelectedColorProperty, default(Avalonia.Media.Color));
            }

            OnSelectedColorRefreshed(currentColor);

            // Passing null puts the palette in its no-fill state, so a gradient brush or any other
            // non-solid value also appears as no fill.
            if (_palette != null)
                _palette.SelectedColor = currentColor;
        }
        finally
        {
            IsUpdating = false;
        }
    }

    /// <summary>
    /// Reads the current color from the target action. Returns null if there is no color.
    /// </summary>
    protected virtual Avalonia.Media.Color? ReadColorFromAction()
    {
        // Without a host, or with an action that is not an IPropertyAction, the result is null,
        // which UpdateState treats as no color.
        if (EditorHost is not { } || Action is not IPropertyAction propertyAction)
            return null;

        return propertyAction.GetValueAsObject(EditorHost) switch
        {
            Avalonia.Media.Color color => color,
            ISolidColorBrush brush => brush.Color,
            _ => null,
        };
    }

    protected virtual void OnSelectedColorRefreshed(Avalonia.Media.Color? currentColor)
    {
    }

    protected void PushColor(Avalonia.Media.Color color)
    {
        if (EditorHost is { } && Action is IPropertyAction action)
        {
            // Stores the color as a new SolidColorBrush, one of the two shapes ReadColorFromAction
            // can read back.
            action.SetValueAsObject(EditorHost, new SolidColorBrush(color));
        }

        // SelectedColor is set even when there is no host or suitable action, whereas the palette
        // path re-reads the value from the action instead.
        SetCurrentValue(SelectedColorProperty, color);
    }

    protected void ClearColor()
    {
        if (EditorHost is { } && Action is IPropertyAction action)
        {
            // Leaves SelectedColor unchanged; the palette handler refreshes afterwards through
            // UpdateState.
            action.ClearValue(EditorHost);
        }
    }

    private void OnSwatchPaletteColorSelected(object? sender, ColorSwatchSelectedEventArgs e)
    {
        // Drops events raised while UpdateState is pushing SelectedColor into the palette, and
        // drops every pick while no editor is attached.
        if (IsUpdating || EditorHost == null)
            return;

        if (e.Color is { } color)
        {
            if (Action is IPropertyAction action)
            {
                action.SetValueAsObject(EditorHost, new SolidColorBrush(color));
            }
        }
        else
        {
            ClearColor();
        }

        // Re-reads from the action rather than trusting the pick, so the button and palette show
        // what the editor actually holds.
        UpdateState();

        // Closes the dropdown only when the button's flyout is a Flyout; other kinds of flyout
        // stay open.
        if (_button?.Flyout is Flyout flyout)
            flyout.Hide();

        EnsureEditorFocus();
    }
}
