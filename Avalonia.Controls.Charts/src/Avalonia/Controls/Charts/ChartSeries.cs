using Avalonia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Media;
using Avalonia.Data;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Base class for all chart series.
    /// </summary>
    public abstract class ChartSeries : TemplatedControl, IIndexSelectableChart, ISelectableChart
    {
        private IEnumerable? _itemsSource;
        private INotifyCollectionChanged? _itemsSourceCollectionChanged;
        private INotifyPropertyChanged? _itemsSourceItemPropertyChanged;
        private ChartBase? _ownerChart;
        private readonly Action _toggleVisibilityAction;
        private int _seriesIndex;
        private Func<object, double>? _extractDelegate;
        private Type? _cachedItemType;
        private string _cachedDebugContext = string.Empty;
        private bool _cachedDelegateBoolean;

        public static readonly StyledProperty<string?> TitleProperty =
            AvaloniaProperty.Register<ChartSeries, string?>( nameof( Title ) );

        public static readonly DirectProperty<ChartSeries, IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.RegisterDirect<ChartSeries, IEnumerable?>(
                nameof( ItemsSource ),
                o => o.ItemsSource,
                ( o, v ) => o.ItemsSource = v );

        public static readonly StyledProperty<string?> ValuePathProperty =
            AvaloniaProperty.Register<ChartSeries, string?>( nameof( ValuePath ) );

        public static readonly StyledProperty<bool> ShowInLegendProperty =
            AvaloniaProperty.Register<ChartSeries, bool>( nameof( ShowInLegend ), true );

        public static readonly StyledProperty<IBrush?> FillProperty =
            AvaloniaProperty.Register<ChartSeries, IBrush?>( nameof( Fill ) );

        public static readonly StyledProperty<IBrush?> StrokeProperty =
            AvaloniaProperty.Register<ChartSeries, IBrush?>( nameof( Stroke ) );

        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<ChartSeries, double>( nameof( StrokeThickness ), 1.0 );

        public static readonly StyledProperty<double> AnimationProgressProperty =
            AvaloniaProperty.Register<ChartSeries, double>( nameof( AnimationProgress ), 1.0 );

        public static readonly StyledProperty<TimeSpan> AnimationDelayProperty =
            AvaloniaProperty.Register<ChartSeries, TimeSpan>( nameof( AnimationDelay ), TimeSpan.Zero );

        public static readonly StyledProperty<bool> IsTooltipEnabledProperty =
            AvaloniaProperty.Register<ChartSeries, bool>( nameof( IsTooltipEnabled ), true );

        public static readonly StyledProperty<IDataTemplate?> TooltipTemplateProperty =
            AvaloniaProperty.Register<ChartSeries, IDataTemplate?>( nameof( TooltipTemplate ) );

        public static readonly StyledProperty<string?> PointBrushPathProperty =
            AvaloniaProperty.Register<ChartSeries, string?>( nameof( PointBrushPath ) );

        /// <summary>
        /// Enables pointer highlight for data points owned by this series.
        /// </summary>
        public static readonly StyledProperty<bool> IsHighlightEnabledProperty =
            AvaloniaProperty.Register<ChartSeries, bool>( nameof( IsHighlightEnabled ), false );

        // Series-level selection surface reuses the shared SelectableChartBase property
        // registrations via AddOwner.

        public static readonly StyledProperty<bool> IsSelectionEnabledProperty =
            SelectableChartBase.IsSelectionEnabledProperty.AddOwner<ChartSeries>();

        public static readonly StyledProperty<ChartSelectionMode> SelectionModeProperty =
            SelectableChartBase.SelectionModeProperty.AddOwner<ChartSeries>();

        public static readonly StyledProperty<IBrush?> SelectionBrushProperty =
            SelectableChartBase.SelectionBrushProperty.AddOwner<ChartSeries>();

        public static readonly StyledProperty<IBrush?> SelectionStrokeProperty =
            SelectableChartBase.SelectionStrokeProperty.AddOwner<ChartSeries>();

        public static readonly StyledProperty<double> SelectionStrokeThicknessProperty =
            SelectableChartBase.SelectionStrokeThicknessProperty.AddOwner<ChartSeries>();

        /// <summary>
        /// Gets or sets the selected data-point index owned by this series. This is
        /// the series-side counterpart to <c>SelectableChartBase.SelectedIndexProperty</c>.
        /// </summary>
        public static readonly StyledProperty<int> SelectedIndexProperty =
            SelectableChartBase.SelectedIndexProperty.AddOwner<ChartSeries>();

        private LazySelectionModel? _selectableSelection;

        static ChartSeries()
        {
            AffectsRender<ChartSeries>(
                ItemsSourceProperty,
                TitleProperty,
                ValuePathProperty,
                ShowInLegendProperty,
                FillProperty,
                StrokeProperty,
                StrokeThicknessProperty,
                IsVisibleProperty,
                IsTooltipEnabledProperty,
                PointBrushPathProperty,
                SelectedIndexProperty,
                SelectionBrushProperty,
                SelectionStrokeProperty,
                SelectionStrokeThicknessProperty,
                IsHighlightEnabledProperty );
        }

        protected ChartSeries()
        {
            // A single delegate is kept so every legend item refers to the same instance, and
            // handlers can be compared by reference.
            _toggleVisibilityAction = ToggleVisibility;
        }

        /// <summary>
        /// Raised before the selected data-point index changes. Handlers may cancel. Sourced
        /// from the embedded <see cref="LazySelectionModel"/> so series share the same
        /// SelectionChanging / SelectionChanged surface as charts.
        /// </summary>
        public event EventHandler<ChartSelectionChangingEventArgs>? SelectionChanging
        {
            add => SelectionEngine.ChangingSelection += value;
            remove => SelectionEngine.ChangingSelection -= value;
        }

        /// <summary>
        /// Raised after the selected data-point index changes.
        /// </summary>
        public event EventHandler<ChartSelectionChangedEventArgs>? SelectionChanged
        {
            add => SelectionEngine.ChangedSelection += value;
            remove => SelectionEngine.ChangedSelection -= value;
        }

        /// <summary>
        /// Clears any explicit selected data-point index owned by this series.
        /// </summary>
        public void ClearSelection() => SelectionEngine.ClearSelection();

        /// <summary>
        /// Selects a data-point index owned by this series if it exists.
        /// </summary>
        /// <param name="index">The logical data-point index to select.</param>
        /// <returns><c>true</c> when the selection was accepted; otherwise <c>false</c>.</returns>
        public bool TrySelectDataPoint(int index) => SelectionEngine.ToggleSelection(index);

        /// <summary>
        /// Gets a value indicating whether the supplied data-point index is currently selected.
        /// </summary>
        public bool IsDataPointSelected(int index) => SelectionEngine.IsSelected(index);

        /// <inheritdoc />
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Setting SelectedIndex is routed through the selection engine; that engine also
            // writes SelectedIndex back, so the two stay in step in both directions.
            if (change.Property == SelectedIndexProperty)
            {
                SelectionEngine.SelectIndex(change.GetNewValue<int>());
            }
            else if (change.Property == ValuePathProperty)
            {
                InvalidateValueExtractionCache();
            }
            else if (change.Property == StyledElement.DataContextProperty)
            {
                SubscribeItemsSourceItemPropertyChanges(change.OldValue, change.NewValue);
            }

            // Chart caches that read series attributes (legend, brushes, visibility) need to be
            // invalidated when one of those properties changes.
            if (AffectsChartCache(change.Property))
            {
                OwnerChart?.InvalidateLegendCache();
            }
            // Every property change asks the owner to refresh, not only the properties listed in
            // AffectsRender; the legend cache is also dropped when the change can alter a legend
            // entry.
            OwnerChart?.RequestVisualRefresh();
        }

        private static bool AffectsChartCache( AvaloniaProperty property )
        {
            return property == TitleProperty ||
                   property == ShowInLegendProperty ||
                   property == FillProperty ||
                   property == StrokeProperty ||
                   property == IsVisibleProperty;
        }

        /// <summary>
        /// Gets or sets the chart that currently owns this series.
        /// </summary>
        public ChartBase? OwnerChart
        {
            get => _ownerChart;
            internal set
            {
                if (_ownerChart == value)
                {
                    return;
                }

                // Both subscriptions are dropped before the owner changes and rebuilt after it,
                // because each subscribe checks the owner's live-subscription flag. Without this a
                // series moved off a chart would keep receiving change events.
                UnsubscribeItemsSourceChanges();
                UnsubscribeItemsSourceItemPropertyChanges();
                _ownerChart = value;
                SubscribeItemsSourceChanges();
                SubscribeItemsSourceItemPropertyChanges();
            }
        }

        internal int SeriesIndex
        {
            get => _seriesIndex;
            set => _seriesIndex = value;
        }

        /// <summary>
        /// Gets or sets the title of the series.
        /// </summary>
        public string? Title
        {
            get => GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        /// <summary>
        /// Gets or sets collection of items to display.
        /// </summary>
        public IEnumerable? ItemsSource
        {
            get => _itemsSource;
            set
            {
                var oldValue = _itemsSource;
                // Unsubscribe runs before the field changes, so the handler comes off the old
                // collection rather than the new one. OnItemsSourceChanged runs on every
                // assignment, even when the value is unchanged.
                UnsubscribeItemsSourceChanges();
                SetAndRaise( ItemsSourceProperty, ref _itemsSource, value );
                SubscribeItemsSourceChanges();
                // This setter never raises IsUpdatingItems; only RaiseItemsSourceChanged does.
                OnItemsSourceChanged( oldValue, value );
            }
        }

        public string? ValuePath
        {
            get => GetValue( ValuePathProperty );
            set => SetValue( ValuePathProperty, value );
        }

        public bool ShowInLegend
        {
            get => GetValue( ShowInLegendProperty );
            set => SetValue( ShowInLegendProperty, value );
        }

        public IBrush? Fill
        {
            get => GetValue( FillProperty );
            set => SetValue( FillProperty, value );
        }

        public IBrush? Stroke
        {
            get => GetValue( StrokeProperty );
            set => SetValue( StrokeProperty, value );
        }

        public double StrokeThickness
        {
            get => GetValue( StrokeThicknessProperty );
            set => SetValue( StrokeThicknessProperty, value );
        }

        public double AnimationProgress
        {
            get => GetValue( AnimationProgressProperty );
            set => SetValue( AnimationProgressProperty, value );
        }

        public TimeSpan AnimationDelay
        {
            get => GetValue( AnimationDelayProperty );
            set => SetValue( AnimationDelayProperty, value );
        }

        public bool IsTooltipEnabled
        {
            get => GetValue( IsTooltipEnabledProperty );
            set => SetValue( IsTooltipEnabledProperty, value );
        }

        public IDataTemplate? TooltipTemplate
        {
            get => GetValue( TooltipTemplateProperty );
            set => SetValue( TooltipTemplateProperty, value );
        }

        public bool IsHighlightEnabled
        {
            get => GetValue( IsHighlightEnabledProperty );
            set => SetValue( IsHighlightEnabledProperty, value );
        }

        // Series-level selection properties mirror the chart-level surface.
        public bool IsSelectionEnabled
        {
            get => GetValue( IsSelectionEnabledProperty );
            set => SetValue( IsSelectionEnabledProperty, value );
        }

        public ChartSelectionMode SelectionMode
        {
            get => GetValue( SelectionModeProperty );
            set => SetValue( SelectionModeProperty, value );
        }

        public IBrush? SelectionBrush
        {
            get => GetValue( SelectionBrushProperty );
            set => SetValue( SelectionBrushProperty, value );
        }

        public IBrush? SelectionStroke
        {
            get => GetValue( SelectionStrokeProperty );
            set => SetValue( SelectionStrokeProperty, value );
        }

        public double SelectionStrokeThickness
        {
            get => GetValue( SelectionStrokeThicknessProperty );
            set => SetValue( SelectionStrokeThicknessProperty, value );
        }

        public int SelectedIndex
        {
            get => GetValue( SelectedIndexProperty );
            set => SetValue( SelectedIndexProperty, value );
        }

        /// <summary>
        /// Optional property name on each data point that provides a per-point brush override
        /// for the series fill. When set, renderers look up the value via reflection first and
        /// fall back to <see cref="Fill"/> when the path is missing or null. This lets users
        /// bind a "color" property on each item without subclassing the series type.
        /// </summary>
        public string? PointBrushPath
        {
            get => GetValue( PointBrushPathProperty );
            set => SetValue( PointBrushPathProperty, value );
        }

        /// <summary>
        /// The engine is created on first use; subscribing to a selection event or reading a
        /// selection member creates it.
        /// </summary>
        private LazySelectionModel SelectionEngine =>
            _selectableSelection ??= new LazySelectionModel(
                this,
                idx => SetValue( SelectedIndexProperty, idx ),
                () =>
                {
                    // Series-level selection changes affect both the owning chart canvas and
                    // the series itself.
                    OwnerChart?.RequestVisualRefresh();
                    InvalidateVisual();
                } );

        /// <summary>
        /// Gets the selected data-point indexes owned by this series.
        /// </summary>
        public IReadOnlyCollection<int> SelectedIndexes => SelectionEngine.SelectedIndexes;

        /// <summary>
        /// Gets the marker shape used by the chart legend for this series.
        /// </summary>
        public virtual LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Rectangle;

        /// <summary>
        /// Creates the legend item used by chart-level legend content.
        /// </summary>
        /// <param name="seriesIndex">Index of the series in the chart's series list.</param>
        /// <param name="fallbackBrush">Fallback brush generated by the chart.</param>
        /// <returns>A chart legend item for this series.</returns>
        public virtual ChartLegendItem CreateLegendItem( int seriesIndex, IBrush fallbackBrush )
        {
            // The marker falls back from Fill to Stroke to the chart's brush, so a stroke-only
            // series still shows its own colour.
            var fill = Fill ?? Stroke ?? fallbackBrush;
            return new ChartLegendItem
            {
                Text = Title ?? $"Series {seriesIndex + 1}",
                Fill = fill,
                Stroke = Stroke,
                MarkerShape = GetMarkerShape(),
                SeriesIndex = seriesIndex,
                IsVisible = IsVisible,
                Source = this,
                ToggleAction = _toggleVisibilityAction
            };
        }

        /// <summary>
        /// Gets a callback that toggles the series visibility from legend interactions.
        /// </summary>
        protected Action ToggleVisibilityAction => _toggleVisibilityAction;

        /// <summary>
        /// Hiding through the legend sets IsVisible, which drops the legend cache and triggers a
        /// chart refresh in OnPropertyChanged.
        /// </summary>
        private void ToggleVisibility() => IsVisible = !IsVisible;

        /// <summary>
        /// Invalidates the cached ValuePath getter when the ValuePath property changes.
        /// ExtractValue rebuilds it lazily on the next read.
        /// </summary>
        private void InvalidateValueExtractionCache()
        {
            // Clearing the getter and the cached type together makes the next ExtractValue rebuild
            // both from the new path.
            _extractDelegate = null;
            _cachedItemType = null;
            _cachedDebugContext = string.Empty;
            _cachedDelegateBoolean = false;
        }

        /// <summary>
        /// Extracts a double from a data item. Uses the ValuePath property when set, otherwise
        /// tries a few standard numeric types.
        /// </summary>
        /// <remarks>
        /// Caches the resolved getter by item type so repeated calls (per-frame series
        /// rendering, hit-test, etc.) avoid repeated reflection. The cache is rebuilt when the
        /// item type or ValuePath changes.
        /// </remarks>
        [UnconditionalSuppressMessage( "Trimming", "IL2075", Justification = "Uses reflection on runtime data items for ValuePath fallback; iOS demo roots its view model assembly to keep reflected properties." )]
        protected double ExtractValue( object? item )
        {
            // A null item is NaN, so callers must treat NaN as "no value" rather than as zero.
            if ( item == null )
                return double.NaN;

            // Fast paths for primitive types (no ValuePath)
            if ( string.IsNullOrEmpty( ValuePath ) )
            {
                // Without ValuePath the item itself must be the number. Any other type, bool
                // included, reads as NaN, so a series bound to objects shows nothing until
                // ValuePath is set.
                return item switch
                {
                    double d => d,
                    int i => i,
                    float f => f,
                    decimal dec => (double)dec,
                    long l => l,
                    short s => s,
                    byte b => b,
                    bool => double.NaN,
                    _ => double.NaN
                };
            }

            // Boolean values are intentionally rejected (NaN); otherwise a compiled getter
            // is cached for the item type.
            Type type = item.GetType();
            // The getter is keyed on the runtime type of the item being read, so a source mixing
            // item types rebuilds it each time the type changes. Example: items A, A, B, A rebuild
            // three times, on the first A, on B and on the next A.
            if ( _extractDelegate == null || _cachedItemType != type )
            {
                _cachedItemType = type;
                // The first item of a type is probed for its value to decide whether the path
                // yields a bool; the result is then reused for every later item of that type, even
                // if a later item's value differs.
                var probedValue = PropertyAccessor.GetPropertyValue<object>( item, ValuePath );
                _cachedDelegateBoolean = probedValue is bool;
                // When the probe sees a bool, no getter is built and every item of this type reads
                // as NaN until the type or ValuePath changes.
                _extractDelegate = _cachedDelegateBoolean
                    ? null
                    : PropertyAccessor.CreateGetter<double>( type, ValuePath );
                _cachedDebugContext = $"reading value from '{type.Name}'";
            }

            // Bool-typed paths read as NaN, the same result the no-path branch gives for a bare
            // bool item.
            if ( _cachedDelegateBoolean )
                return double.NaN;

            if ( _extractDelegate != null )
            {
                // A getter that throws or cannot convert gives NaN instead of failing the render
                // or hit-test pass; the context string names the item type for diagnostics.
                return PropertyAccessor.InvokeOrDefault<double>( _extractDelegate, item,
                    _cachedDebugContext ?? string.Empty, double.NaN );
            }

            // Fallback for dictionary items keyed by ValuePath.
            if ( item is IDictionary<string, object> dictionary )
            {
                if ( string.IsNullOrEmpty( ValuePath ) ||
                     !dictionary.ContainsKey( ValuePath ) ||
                     !PropertyAccessor.TryGetPropertyValue<double>( item, ValuePath, out var dictionaryValue ) )
                {
                    return double.NaN;
                }

                return dictionaryValue;
            }

            // Only public instance properties are found here; a missing, write-only or getterless
            // property gives NaN.
            PropertyInfo? runtimeProperty = type.GetProperty( ValuePath );
            if ( runtimeProperty == null || !runtimeProperty.CanRead || runtimeProperty.GetMethod == null )
                return double.NaN;

            if ( !PropertyAccessor.TryGetPropertyValue<double>( item, ValuePath, out var value ) )
                return double.NaN;

            return value;
        }

        /// <summary>
        /// Re-evaluates the series data source when externally owned item collections change.
        /// </summary>
        protected virtual void OnItemsSourceChanged( IEnumerable? oldValue, IEnumerable? newValue )
        {
            InvalidateVisual();
            OwnerChart?.InvalidateLegendCache();
            // Cartesian charts are given a point-configuration notice, which other charts do not
            // get; those receive only a visual refresh.
            if ( OwnerChart is CartesianChart cartesianChart )
            {
                cartesianChart.NotifyPointConfigurationChanged();
            }
            else
            {
                OwnerChart?.RequestVisualRefresh();
            }
        }

        private void SubscribeItemsSourceChanges()
        {
            // Collection events are only followed while an owner chart has live subscriptions
            // turned on; otherwise changes are picked up only on explicit refreshes such as
            // Initialize.
            if ( OwnerChart == null || !OwnerChart.IsLiveSubscriptionActive || _itemsSource is not INotifyCollectionChanged notifyCollectionChanged )
                return;
            // Subscribing the same collection again is skipped so a single change does not raise
            // the handler twice.
            if ( ReferenceEquals( _itemsSourceCollectionChanged, notifyCollectionChanged ) )
                return;

            _itemsSourceCollectionChanged = notifyCollectionChanged;
            notifyCollectionChanged.CollectionChanged += OnItemsSourceCollectionChanged;
        }

        private void UnsubscribeItemsSourceChanges()
        {
            if ( _itemsSourceCollectionChanged == null )
                return;

            _itemsSourceCollectionChanged.CollectionChanged -= OnItemsSourceCollectionChanged;
            _itemsSourceCollectionChanged = null;
        }

        private void SubscribeItemsSourceItemPropertyChanges()
        {
            // Unlike the other overload, this one keeps an existing subscription and adds nothing
            // while one is held.
            if ( OwnerChart == null || !OwnerChart.IsLiveSubscriptionActive || _itemsSourceItemPropertyChanged != null || DataContext is not INotifyPropertyChanged notifyPropertyChanged )
                return;

            _itemsSourceItemPropertyChanged = notifyPropertyChanged;
            notifyPropertyChanged.PropertyChanged += OnItemsSourceItemPropertyChanged;
        }

        private void UnsubscribeItemsSourceItemPropertyChanges()
        {
            if ( _itemsSourceItemPropertyChanged == null )
                return;

            _itemsSourceItemPropertyChanged.PropertyChanged -= OnItemsSourceItemPropertyChanged;
            _itemsSourceItemPropertyChanged = null;
        }

        private void SubscribeItemsSourceItemPropertyChanges( object? oldValue, object? newValue )
        {
            // Switching DataContext drops the old subscription first, so at most one
            // PropertyChanged source is held at a time.
            if ( ReferenceEquals( oldValue, newValue ) )
                return;

            UnsubscribeItemsSourceItemPropertyChanges();
            if ( OwnerChart != null && OwnerChart.IsLiveSubscriptionActive && newValue is INotifyPropertyChanged notifyPropertyChanged )
            {
                _itemsSourceItemPropertyChanged = notifyPropertyChanged;
                notifyPropertyChanged.PropertyChanged += OnItemsSourceItemPropertyChanged;
            }
        }

        private protected bool IsUpdatingItems { get; private set; }

        internal void Initialize()
        {
            // Subscriptions are made before the first load so that changes during or right after
            // the load are not missed.
            SubscribeItemsSourceChanges();
            SubscribeItemsSourceItemPropertyChanges();
            RaiseItemsSourceChanged();
        }

        internal void RaiseItemsSourceChanged()
        {
            // The flag is reset in finally so an exception thrown by an override cannot leave it
            // stuck at true.
            IsUpdatingItems = true;
            try
            {
                // Passing null as the old value makes overrides treat this as a full reload rather
                // than a swap from a known collection.
                OnItemsSourceChanged( null, ItemsSource );
            }
            finally
            {
                IsUpdatingItems = false;
            }
        }

        internal void Uninitialize()
        {
            UnsubscribeItemsSourceChanges();
            UnsubscribeItemsSourceItemPropertyChanges();
        }

        private void OnItemsSourceCollectionChanged( object? sender, NotifyCollectionChangedEventArgs e )
        {
            OnItemsSourceChanged( null, ItemsSource );
        }

        private void OnItemsSourceItemPropertyChanged( object? sender, PropertyChangedEventArgs e )
        {
            if ( ShouldUpdateItemsSourceFromItemPropertyChange( sender, e ) )
            {
                OnItemsSourceChanged( null, ItemsSource );
            }
        }

        private bool ShouldUpdateItemsSourceFromItemPropertyChange( object? sender, PropertyChangedEventArgs e )
        {
            // Only a change raised by the DataContext this series subscribed to counts, and only
            // while ItemsSource is set through a binding; a directly assigned ItemsSource never
            // reloads from DataContext changes.
            if ( OwnerChart == null ||
                 ItemsSource == null ||
                 !ReferenceEquals( sender, _itemsSourceItemPropertyChanged ) ||
                 BindingOperations.GetBindingExpressionBase( this, ItemsSourceProperty ) == null )
            {
                return false;
            }

            // A null or empty property name means the sender reported that all of its properties
            // changed, so the data is reloaded without checking which member changed.
            if ( string.IsNullOrEmpty( e.PropertyName ) )
                return true;

            // Otherwise reload only when the changed member now holds this same collection
            // instance. Replacing it with a different instance returns false here; that case
            // reaches the series through its ItemsSource binding setter instead.
            return PropertyAccessor.TryGetPropertyValue<object>( sender!, e.PropertyName!, out var memberValue )
                   && ReferenceEquals( memberValue, ItemsSource );
        }

        protected double ExtractValueOrFallback( object? item, double fallbackValue )
        {
            // The fallback applies only when no ValuePath is set; with a path, a failed read gives
            // NaN instead of the fallback.
            if ( !string.IsNullOrEmpty( ValuePath ) )
            {
                return ExtractValue( item );
            }

            return fallbackValue;
        }
    }
}
