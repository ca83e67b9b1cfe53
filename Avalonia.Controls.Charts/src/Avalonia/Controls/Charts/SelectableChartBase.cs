using Avalonia;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using System;
using System.Collections.Generic;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Base class for charts that support data point selection via <see cref="IIndexSelectableChart"/>.
/// </summary>
public abstract class SelectableChartBase : ChartBase, IIndexSelectableChart, ISelectableChart
{
    /// <summary>
    /// Every chart uses this one shared default brush. It has to be assigned before the
    /// SelectionBrush registration that reads it, because static fields are set in the order they
    /// are written.
    /// </summary>
    private static readonly IBrush DefaultSelectionBrush =
        SolidBrushCache.GetSolidBrush(Color.FromRgb(49, 74, 110), 1.0);

    /// <summary>
    /// Defines the <see cref="IsSelectionEnabled"/> styled property.
    /// </summary>
    public static readonly StyledProperty<bool> IsSelectionEnabledProperty =
        AvaloniaProperty.Register<SelectableChartBase, bool>(nameof(IsSelectionEnabled));

    /// <summary>
    /// Defines the <see cref="SelectionMode"/> styled property.
    /// </summary>
    public static readonly StyledProperty<ChartSelectionMode> SelectionModeProperty =
        AvaloniaProperty.Register<SelectableChartBase, ChartSelectionMode>(
            nameof(SelectionMode),
            defaultValue: ChartSelectionMode.SingleDeselect);

    /// <summary>
    /// Defines the <see cref="SelectionBrush"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> SelectionBrushProperty =
        AvaloniaProperty.Register<SelectableChartBase, IBrush?>(
            nameof(SelectionBrush),
            defaultValue: DefaultSelectionBrush);

    /// <summary>
    /// Defines the <see cref="SelectionStroke"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> SelectionStrokeProperty =
        AvaloniaProperty.Register<SelectableChartBase, IBrush?>(nameof(SelectionStroke));

    /// <summary>
    /// Defines the <see cref="SelectionStrokeThickness"/> styled property.
    /// </summary>
    public static readonly StyledProperty<double> SelectionStrokeThicknessProperty =
        AvaloniaProperty.Register<SelectableChartBase, double>(
            nameof(SelectionStrokeThickness),
            defaultValue: 2.0);

    /// <summary>
    /// Defines the <see cref="SelectedIndex"/> property.
    /// </summary>
    public static readonly StyledProperty<int> SelectedIndexProperty =
        AvaloniaProperty.Register<SelectableChartBase, int>(
            nameof(SelectedIndex),
            defaultValue: -1,
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Gets or sets whether data point selection is enabled.
    /// </summary>
    public bool IsSelectionEnabled
    {
        get => GetValue(IsSelectionEnabledProperty);
        set => SetValue(IsSelectionEnabledProperty, value);
    }

    /// <summary>
    /// Gets or sets the selection behavior mode.
    /// </summary>
    public ChartSelectionMode SelectionMode
    {
        get => GetValue(SelectionModeProperty);
        set => SetValue(SelectionModeProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to draw a visual cue on selected data points.
    /// </summary>
    public IBrush? SelectionBrush
    {
        get => GetValue(SelectionBrushProperty);
        set => SetValue(SelectionBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke brush drawn over selected data points.
    /// </summary>
    public IBrush? SelectionStroke
    {
        get => GetValue(SelectionStrokeProperty);
        set => SetValue(SelectionStrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the thickness of the stroke drawn over selected data points.
    /// </summary>
    public double SelectionStrokeThickness
    {
        get => GetValue(SelectionStrokeThicknessProperty);
        set => SetValue(SelectionStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the index of the selected data point.
    /// </summary>
    public int SelectedIndex
    {
        get => GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    /// <summary>
    /// Changing the mode, the brush, the stroke or the index all cause a repaint, because the
    /// selection visuals depend on each of them.
    /// </summary>
    static SelectableChartBase()
    {
        AffectsRender<SelectableChartBase>(
            IsSelectionEnabledProperty,
            SelectionModeProperty,
            SelectionBrushProperty,
            SelectionStrokeProperty,
            SelectionStrokeThicknessProperty,
            SelectedIndexProperty);
    }

    private LazySelectionModel? _selectionController;

    /// <summary>
    /// The model is created on first use, so charts that never select anything do not allocate it.
    /// Attaching a handler to an event also creates it.
    /// </summary>
    private LazySelectionModel SelectionController => _selectionController ??= new LazySelectionModel(
        this,
        idx => SetValue(SelectedIndexProperty, idx),
        InvalidateVisual);

    /// <summary>
    /// Gets the zero-based indexes of every currently selected data point. Empty when
    /// nothing is selected.
    /// </summary>
    public IReadOnlyCollection<int> SelectedIndexes => SelectionController.SelectedIndexes;

    /// <summary>
    /// Occurs before a data point selection change is applied.
    /// </summary>
    public event EventHandler<ChartSelectionChangingEventArgs>? SelectionChanging
    {
        add => SelectionController.ChangingSelection += value;
        remove => SelectionController.ChangingSelection -= value;
    }

    /// <summary>
    /// Occurs after a data point selection change has been applied.
    /// </summary>
    public event EventHandler<ChartSelectionChangedEventArgs>? SelectionChanged
    {
        add => SelectionController.ChangedSelection += value;
        remove => SelectionController.ChangedSelection -= value;
    }

    /// <summary>
    /// Clears any selected data point indices and removes the selection visual.
    /// </summary>
    public void ClearSelection()
    {
        SelectionController.ClearSelection();
    }

    /// <summary>
    /// Attempts to select the data point at <paramref name="index"/>, honoring
    /// <see cref="ChartSelectionMode"/>.
    /// </summary>
    public bool TrySelectDataPoint(int index) => SelectionController.ToggleSelection(index);

    /// <summary>
    /// Returns whether the data point at <paramref name="index"/> is currently selected.
    /// </summary>
    public bool IsDataPointSelected(int index) => SelectionController.IsSelected(index);

    /// <summary>
    /// Calling the base first keeps the render invalidation and the other base handling ahead of
    /// the work on the selection model.
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == SelectedIndexProperty)
        {
            // An index set from outside or through binding, including -1, is passed on to the
            // model, so SelectedIndexes stays in step with the property.
            SelectionController.SelectIndex(change.GetNewValue<int>());
        }
    }
}
