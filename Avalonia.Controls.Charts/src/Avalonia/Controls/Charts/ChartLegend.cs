/*
 * Draws a list of legend entries, each a marker followed by its text, either stacked vertically or
 * in a single row. The user can activate an entry by clicking it, or by moving focus with the
 * arrow, Home and End keys and then pressing Enter or Space. MeasureOverride and Render walk the
 * same visible items with the same sizing rules. Render also records each drawn entry's bounds in
 * _hitTestRegions, and pointer and keyboard handling work only against that last rendered layout.
 * While in the visual tree, the control listens to the Items collection and to each item's
 * PropertyChanged, and any change remeasures and redraws. Activation runs the item's ToggleAction
 * and then raises ItemActivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    public class ChartLegend : TemplatedControl
    {
        public static readonly StyledProperty<IEnumerable<ChartLegendItem>> ItemsProperty =
            AvaloniaProperty.Register<ChartLegend, IEnumerable<ChartLegendItem>>(
                nameof(Items));

        public static readonly StyledProperty<Orientation> OrientationProperty =
            AvaloniaProperty.Register<ChartLegend, Orientation>(nameof(Orientation), Orientation.Vertical);

        public static readonly StyledProperty<double> MarkerSizeProperty =
            AvaloniaProperty.Register<ChartLegend, double>(nameof(MarkerSize), 12d);

        public static readonly StyledProperty<double> ItemSpacingProperty =
            AvaloniaProperty.Register<ChartLegend, double>(nameof(ItemSpacing), 8d);
        /// <summary>
        /// Counts how many times each item occurs in Items. The handler is attached once per
        /// distinct item and removed only when its count reaches zero, so an item listed twice
        /// (count 2) stays subscribed after one copy is removed.
        /// </summary>
        private readonly Dictionary<INotifyPropertyChanged, int> _propertySubscriptions = new();
        /// <summary>
        /// Holds the bounds and item of each entry drawn by the last Render, in drawing order.
        /// Focus indices and hit testing refer to this list, not to positions in Items, because
        /// hidden items are skipped.
        /// </summary>
        private readonly List<(Rect Bounds, ChartLegendItem Item)> _hitTestRegions = new();
        /// <summary>
        /// Holds the typeface built from FontFamily, reused until FontFamily no longer equals
        /// _cachedFontFamily.
        /// </summary>
        private Typeface? _cachedTypeface;
        private FontFamily? _cachedFontFamily;
        /// <summary>
        /// Keeps the hooked collection instance, so DetachItemHandlers can unhook it even after
        /// Items has been replaced.
        /// </summary>
        private INotifyCollectionChanged? _collectionChangedSource;
        /// <summary>
        /// Item subscriptions exist only while this is true, so a legend outside the tree keeps no
        /// handlers on its items.
        /// </summary>
        private bool _isAttachedToVisualTree;
        /// <summary>
        /// Indexes _hitTestRegions for the keyboard-focused entry, or is -1 for none. After items
        /// shrink it can exceed the region count, which ActivateFocusedItem checks.
        /// </summary>
        private int _focusedItemIndex = -1;

        static ChartLegend()
        {
            // A change to any of these four properties both remeasures and redraws.
            AffectsRender<ChartLegend>(ItemsProperty, OrientationProperty, MarkerSizeProperty, ItemSpacingProperty);
            AffectsMeasure<ChartLegend>(ItemsProperty, OrientationProperty, MarkerSizeProperty, ItemSpacingProperty);
            // Passes both old and new values, so old subscriptions are dropped before new ones are
            // made.
            ItemsProperty.Changed.AddClassHandler<ChartLegend>((legend, change) =>
                legend.OnItemsChanged(change.GetOldValue<IEnumerable<ChartLegendItem>>(),
                    change.GetNewValue<IEnumerable<ChartLegendItem>>()));
            // The legend is focusable by default so keyboard navigation reaches it, and Continue
            // lets Tab move on past it.
            FocusableProperty.OverrideDefaultValue<ChartLegend>(true);
            KeyboardNavigation.TabNavigationProperty.OverrideDefaultValue<ChartLegend>(
                KeyboardNavigationMode.Continue);
            // When focus arrives with no entry chosen, the first drawn entry becomes focused. The
            // redraw adds or removes the dashed focus rectangle as focus comes and goes.
            IsFocusedProperty.Changed.AddClassHandler<ChartLegend>((legend, _) =>
            {
                if (legend.IsFocused && legend._focusedItemIndex < 0 && legend._hitTestRegions.Count > 0)
                    legend._focusedItemIndex = 0;

                legend.InvalidateVisual();
            });
        }

        public IEnumerable<ChartLegendItem>? Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public Orientation Orientation
        {
            get => GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public double MarkerSize
        {
            get => GetValue(MarkerSizeProperty);
            set => SetValue(MarkerSizeProperty, value);
        }

        public double ItemSpacing
        {
            get => GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        /// <summary>
        /// Raised when a legend item is activated (pointer click or keyboard Enter/Space).
        /// Delegate semantics are owned by <see cref="ChartLegendItem.ToggleAction"/>; this event
        /// is a generic notification so hosts can react without subclassing the legend.
        /// </summary>
        public event EventHandler<ChartLegendItemActivatedEventArgs>? ItemActivated;

        /// <summary>
        /// Always uses normal style, weight and stretch whatever the other font properties say.
        /// MeasureOverride and Render both call it, so text is sized the same way in each.
        /// </summary>
        private Typeface GetActiveTypeface()
        {
            if (_cachedTypeface == null || !Equals(_cachedFontFamily, FontFamily))
            {
                _cachedFontFamily = FontFamily;
                _cachedTypeface = new Typeface(FontFamily, FontStyle.Normal, FontWeight.Normal, FontStretch.Normal);
            }

            return _cachedTypeface.Value;
        }

        private void OnItemsChanged(IEnumerable<ChartLegendItem>? oldItems, IEnumerable<ChartLegendItem>? newItems)
        {
            // Setting the same collection again leaves the existing subscriptions untouched.
            if (ReferenceEquals(oldItems, newItems))
                return;

            // Old subscriptions always go, but new ones are made only when in the tree; otherwise
            // OnAttachedToVisualTree makes them later.
            DetachItemHandlers();
            if (_isAttachedToVisualTree)
                AttachItemHandlers(newItems);

            InvalidateLegend();
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            _isAttachedToVisualTree = true;
            // Clearing first stops the reference counts from doubling if handlers were already
            // attached.
            DetachItemHandlers();
            AttachItemHandlers(Items);
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            DetachItemHandlers();
            _isAttachedToVisualTree = false;
            base.OnDetachedFromVisualTree(e);
        }

        private void AttachItemHandlers(IEnumerable<ChartLegendItem>? items)
        {
            if (items == null)
                return;

            // Only collections that raise change notifications are watched. Adds or removes on
            // other collections go unnoticed until Items is set again.
            if (items is INotifyCollectionChanged notifyCollection)
            {
                _collectionChangedSource = notifyCollection;
                _collectionChangedSource.CollectionChanged += OnItemsCollectionChanged;
            }

            foreach (var item in items)
            {
                AttachItemHandler(item);
            }
        }

        private void DetachItemHandlers()
        {
            if (_collectionChangedSource != null)
            {
                _collectionChangedSource.CollectionChanged -= OnItemsCollectionChanged;
                _collectionChangedSource = null;
            }

            if (_propertySubscriptions.Count == 0)
                return;

            foreach (var item in _propertySubscriptions.Keys)
            {
                item.PropertyChanged -= OnLegendItemPropertyChanged;
            }

            _propertySubscriptions.Clear();
        }

        private void AttachItemHandler(ChartLegendItem? item)
        {
            // ChartLegendItem implements INotifyPropertyChanged, so this test skips only null
            // entries.
            if (item is not INotifyPropertyChanged notify)
                return;

            if (_propertySubscriptions.TryGetValue(notify, out var count))
            {
                _propertySubscriptions[notify] = count + 1;
            }
            else
            {
                _propertySubscriptions[notify] = 1;
                notify.PropertyChanged += OnLegendItemPropertyChanged;
            }
        }

        private void DetachItemHandler(ChartLegendItem? item)
        {
            if (item is not INotifyPropertyChanged notify)
                return;

            // An item that was never subscribed is ignored.
            if (!_propertySubscriptions.TryGetValue(notify, out var count))
                return;

            if (count > 1)
            {
                _propertySubscriptions[notify] = count - 1;
                return;
            }

            _propertySubscriptions.Remove(notify);
            notify.PropertyChanged -= OnLegendItemPropertyChanged;
        }

        private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset carries no OldItems, so every subscription is dropped and then rebuilt from
            // the current Items contents.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var notify in _propertySubscriptions.Keys)
                {
                    notify.PropertyChanged -= OnLegendItemPropertyChanged;
                }

                _propertySubscriptions.Clear();
                if (Items != null)
                {
                    foreach (var item in Items)
                    {
                        AttachItemHandler(item);
                    }
                }
            }
            else
            {
                // Removals run before additions, so a Replace of an item with itself unsubscribes
                // and resubscribes it, ending subscribed with the same count.
                if (e.OldItems != null)
                {
                    foreach (ChartLegendItem item in e.OldItems)
                    {
                        DetachItemHandler(item);
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (ChartLegendItem item in e.NewItems)
                    {
                        AttachItemHandler(item);
                    }
                }
            }

            InvalidateLegend();
        }

        /// <summary>
        /// Every property change, even one with no visible effect, triggers a full remeasure and
        /// redraw.
        /// </summary>
        private void OnLegendItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            InvalidateLegend();
        }

        private void InvalidateLegend()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        public override void Render(DrawingContext context)
        {
            base.Render(context);

            // Regions are rebuilt on each render, so a null, empty or zero-size legend leaves no
            // regions and ignores input.
            _hitTestRegions.Clear();

            if (Items == null)
                return;

            var availableSize = new Rect(Bounds.Size);
            if (availableSize.Width <= 0 || availableSize.Height <= 0)
                return;

            double x = 0;
            double y = 0;
            double markerSize = MarkerSize;
            double spacing = ItemSpacing;
            // Foreground colours the text and the focus rectangle, and is gray when unset. Markers
            // get gray as the fallback for items without Fill.
            var brush = Foreground ?? Brushes.Gray;
            var typeface = GetActiveTypeface();
            // A non-positive FontSize falls back to 11, matching MeasureOverride.
            double fontSize = FontSize > 0 ? FontSize : 11;

            foreach (var item in Items)
            {
                if (!item.IsVisible)
                    continue;

                // The count of regions so far is this entry's index among visible items, the index
                // used by focus and by ItemActivated.
                int regionIndex = _hitTestRegions.Count;
                var formattedText = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, fontSize, brush, typeface);
                double textHeight = formattedText.Height;

                // Example: a 12 marker and text 15 tall and 30 wide give an item 15 tall and 47
                // wide (12 plus a 5 gap plus 30), with the marker lowered by 1.5.
                double itemHeight = Math.Max(markerSize, textHeight);
                double itemWidth = markerSize + 5 + formattedText.Width;

                var itemBounds = new Rect(x, y, itemWidth, itemHeight);

                // Draw marker at the vertical center of the item
                var markerRect = new Rect(x, y + (itemHeight - markerSize) / 2, markerSize, markerSize);
                LegendMarkerRenderer.DrawMarker(context, markerRect, item, Brushes.Gray);

                // Draw text, vertically centered within the item height
                double textY = y + (itemHeight - textHeight) / 2;
                context.DrawText(formattedText, new Point(x + markerSize + 5, textY));

                if (IsFocused && regionIndex == _focusedItemIndex)
                {
                    // Draws the focus outline 2 outside the item bounds, as a 1-wide dashed line.
                    var focusRect = itemBounds.Inflate(2);
                    var focusPen = PenCache.GetPen(brush, 1, DashStyle.Dash, PenLineCap.Flat, PenLineJoin.Miter);
                    context.DrawRectangle(null, focusPen, focusRect);
                }

                _hitTestRegions.Add((itemBounds, item));

                // Only the axis chosen by Orientation advances; the other stays 0, so entries
                // align on the top or left edge.
                if (Orientation == Orientation.Horizontal)
                {
                    x += itemWidth + spacing;
                }
                else
                {
                    y += itemHeight + spacing;
                }
            }
        }

        /// <summary>
        /// Uses the same per-item sizes as Render and ignores availableSize, so nothing wraps.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Items == null)
                return new Size(0, 0);

            double markerSize = MarkerSize;
            double spacing = ItemSpacing;
            var typeface = GetActiveTypeface();
            double fontSize = FontSize > 0 ? FontSize : 11;

            double measuredWidth = 0;
            double measuredHeight = 0;
            double variableDimensionTotal = 0;
            double crossAxisExtent = 0;

            foreach (var item in Items)
            {
                if (!item.IsVisible) continue;

                string text = item.Text ?? string.Empty;
                var formattedText = FormattedTextCache.GetFormattedText(
                    text,
                    fontSize,
                    Foreground ?? Brushes.Gray,
                    typeface);

                double itemWidth = markerSize + 5 + formattedText.Width;
                double itemHeight = Math.Max(markerSize, formattedText.Height);

                if (Orientation == Orientation.Horizontal)
                {
                    // In a row, widths plus spacing add up along the row, and the height is that
                    // of the tallest item.
                    variableDimensionTotal += itemWidth + spacing;
                    crossAxisExtent = Math.Max(crossAxisExtent, itemHeight);
                }
                else
                {
                    measuredWidth = Math.Max(measuredWidth, itemWidth);
                    measuredHeight += itemHeight + spacing;
                }
            }

            if (Orientation == Orientation.Horizontal)
            {
                // Removes the trailing spacing. Widths 40 and 60 with spacing 8 sum to 116, giving
                // 108. With no visible items the result is -8, which Math.Max below turns into 0.
                measuredWidth = variableDimensionTotal - spacing;
                measuredHeight = crossAxisExtent;
            }
            else
            {
                measuredHeight -= spacing;
            }

            return new Size(Math.Max(0d, measuredWidth), Math.Max(0d, measuredHeight));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ChartLegendAutomationPeer(this);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Before any render, or with nothing visible, keys go to base instead of being
            // swallowed.
            if (_hitTestRegions.Count == 0)
            {
                base.OnKeyDown(e);
                return;
            }

            switch (e.Key)
            {
                // Both key pairs step through every entry, whatever the Orientation.
                case Key.Right:
                case Key.Down:
                    MoveFocus(1);
                    e.Handled = true;
                    break;
                case Key.Left:
                case Key.Up:
                    MoveFocus(-1);
                    e.Handled = true;
                    break;
                case Key.Home:
                    _focusedItemIndex = 0;
                    InvalidateVisual();
                    e.Handled = true;
                    break;
                case Key.End:
                    _focusedItemIndex = _hitTestRegions.Count - 1;
                    InvalidateVisual();
                    e.Handled = true;
                    break;
                case Key.Enter:
                case Key.Space:
                    ActivateFocusedItem();
                    e.Handled = true;
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            var point = e.GetPosition(this);

            // Regions are tested in drawing order and the first one containing the point wins.
            // Clicks outside every entry fall through to base.
            for (int i = 0; i < _hitTestRegions.Count; i++)
            {
                if (_hitTestRegions[i].Bounds.Contains(point))
                {
                    // The index is set before Focus, so the IsFocused handler keeps the clicked
                    // entry instead of picking entry 0.
                    _focusedItemIndex = i;
                    Focus();
                    ActivateItem(i);
                    e.Handled = true;
                    return;
                }
            }

            base.OnPointerPressed(e);
        }

        private void MoveFocus(int delta)
        {
            int count = _hitTestRegions.Count;
            if (count == 0)
                return;

            // With nothing focused, any arrow picks the first entry. Adding count before the
            // modulo keeps the result non-negative while wrapping: with 3 entries, from 2 with +1
            // gives (2+1+3)%3 = 0, and from 0 with -1 gives 2.
            int newIndex = _focusedItemIndex < 0
                ? 0
                : (_focusedItemIndex + delta + count) % count;

            _focusedItemIndex = newIndex;
            InvalidateVisual();
        }

        private void ActivateFocusedItem()
        {
            if (_focusedItemIndex < 0 || _focusedItemIndex >= _hitTestRegions.Count)
                return;

            ActivateItem(_focusedItemIndex);
        }

        private void ActivateItem(int index)
        {
            var item = _hitTestRegions[index].Item;
            // ToggleAction runs before ItemActivated, so event handlers see whatever state the
            // action left.
            item.ToggleAction?.Invoke();
            ItemActivated?.Invoke(this, new ChartLegendItemActivatedEventArgs(item, index));
        }
    }

    /// <summary>
    /// Index is the entry's position among the visible entries of the last render, not its position
    /// in Items.
    /// </summary>
    public class ChartLegendItemActivatedEventArgs : EventArgs
    {
        public ChartLegendItemActivatedEventArgs(ChartLegendItem item, int index)
        {
            Item = item;
            Index = index;
        }

        public ChartLegendItem Item { get; }

        public int Index { get; }
    }
}
