/*
 * Lets the user select a sub-range, SelectedMinimum to SelectedMaximum, inside Minimum to Maximum.
 * The user can drag a start grip, an end grip or the band between them, or use the arrow keys.
 * ToRatio turns values into 0–1 ratios, either linearly or through the optional ValueToRatio
 * mapping, and ToValue maps them back. The template parts are placed by setting their margins and
 * sizes within the length left after PlotAreaOffset is taken off each end. ArrangeOverride caches
 * the arranged size, and property changes go through RequestLayoutRefresh, which re-places the
 * parts at that size unless a BeginUpdate/EndUpdate batch defers it to a single refresh. Pointer
 * handlers share drag flags and press-time snapshots, EndDrag clears them and raises
 * RangeDragCompleted, and each keyboard step is wrapped in both drag events.
 */
using System;

using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A two-ended range selector.
    /// </summary>
    [TemplatePart("PART_Track", typeof(Control))]
    [TemplatePart("PART_Thumb", typeof(Control))]
    [TemplatePart("PART_StartGrip", typeof(Control))]
    [TemplatePart("PART_EndGrip", typeof(Control))]
    public class ChartRangeSelector : TemplatedControl
    {
        /// <summary>
        /// Fires when the user starts a drag that changes the range.
        /// </summary>
        public event EventHandler RangeDragStarted;

        /// <summary>
        /// Fires when the user finishes a drag that changed the range.
        /// </summary>
        public event EventHandler RangeDragCompleted;

        /// <summary>
        /// Template parts resolved in OnApplyTemplate. A part the template does not provide stays
        /// null, which is why the handler and layout code test each one before use.
        /// </summary>
        private Control _track = null!;
        private Control _thumb = null!;
        private Control _startGrip = null!;
        private Control _endGrip = null!;

        /// <summary>
        /// Pointer position in this control's coordinates when a drag began. Thumb drags measure
        /// the total movement from this point and apply it to the snapshotted _dragStartMinimum and
        /// _dragStartMaximum, so each move recomputes the window from the press state instead of
        /// adding small increments.
        /// </summary>
        private Point _dragStartPoint = new Point();
        private double _dragStartMinimum;
        private double _dragStartMaximum;
        /// <summary>
        /// Which part owns the current drag. A press sets one flag, and each part's move and
        /// release handlers act only when their own flag is set. EndDrag clears all three together.
        /// </summary>
        private bool _isDraggingRange;
        private bool _isDraggingStart;
        private bool _isDraggingEnd;
        /// <summary>
        /// Nesting depth of BeginUpdate calls. While it is above zero, refresh requests only set
        /// _layoutPending, and the last matching EndUpdate performs a single refresh.
        /// </summary>
        private int _updateDepth;
        private bool _layoutPending;
        /// <summary>
        /// Optional caller mappings between values and 0–1 ratios. ToRatio uses the first whenever
        /// it is set and ToValue uses the second, each independently of the other. The ratio
        /// keyboard path in MoveByKeyboard needs both.
        /// </summary>
        private Func<double, double>? _valueToRatio;
        private Func<double, double>? _ratioToValue;
        /// <summary>
        /// Guards against subscribing twice, because AttachHandlers is called from both
        /// OnApplyTemplate and OnAttachedToVisualTree.
        /// </summary>
        private bool _handlersAttached;

        /// <summary>
        /// Orientation of the selector. Horizontal means horizontal movement selects the range (min left, max right).
        /// </summary>
        public static readonly StyledProperty<Orientation> OrientationProperty;
        /// <summary>
        /// Full range minimum.
        /// </summary>
        public static readonly StyledProperty<double> MinimumProperty;
        /// <summary>
        /// Full range maximum.
        /// </summary>
        public static readonly StyledProperty<double> MaximumProperty;
        /// <summary>
        /// Selected range minimum. Supports two-way binding.
        /// </summary>
        public static readonly StyledProperty<double> SelectedMinimumProperty;
        /// <summary>
        /// Selected range maximum. Supports two-way binding.
        /// </summary>
        public static readonly StyledProperty<double> SelectedMaximumProperty;
        /// <summary>
        /// Size of the grip thumbs in pixels.
        /// </summary>
        public static readonly StyledProperty<double> GripSizeProperty;
        /// <summary>
        /// The offset from the ends at which slider coordinates are mapped, in logical pixels.
        /// </summary>
        public static readonly StyledProperty<double> PlotAreaOffsetProperty;
        /// <summary>
        /// The amount to move the selected range when pressing arrow keys on the control.
        /// </summary>
        public static readonly StyledProperty<double> SmallChangeProperty;
        /// <summary>
        /// Optional ratio-domain step used when <see cref="ValueToRatio"/> and
        /// <see cref="RatioToValue"/> are provided. When omitted, arrow keys use
        /// <see cref="SmallChange"/> as a value delta for compatibility.
        /// </summary>
        public static readonly StyledProperty<double?> KeyboardStepRatioProperty;

        /// <summary>
        /// Orientation of the selector.
        /// </summary>
        public Orientation Orientation
        {
            get => GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Minimum possible range value.
        /// </summary>
        public double Minimum
        {
            get => GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>
        /// Maximum possible range value.
        /// </summary>
        public double Maximum
        {
            get => GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// The selected minimum value.
        /// </summary>
        public double SelectedMinimum
        {
            get => GetValue(SelectedMinimumProperty);
            set => SetValue(SelectedMinimumProperty, value);
        }

        /// <summary>
        /// The selected maximum value.
        /// </summary>
        public double SelectedMaximum
        {
            get => GetValue(SelectedMaximumProperty);
            set => SetValue(SelectedMaximumProperty, value);
        }

        /// <summary>
        /// Width and height of the grip thumbs.
        /// </summary>
        public double GripSize
        {
            get => GetValue(GripSizeProperty);
            set => SetValue(GripSizeProperty, value);
        }

        /// <summary>
        /// The offset from the ends at which slider coordinates are mapped, in logical pixels.
        /// </summary>
        public double PlotAreaOffset
        {
            get => GetValue(PlotAreaOffsetProperty);
            set => SetValue(PlotAreaOffsetProperty, value);
        }

        /// <summary>
        /// Arrow-key movement delta for the selected range.
        /// </summary>
        public double SmallChange
        {
            get => GetValue(SmallChangeProperty);
            set => SetValue(SmallChangeProperty, value);
        }

        /// <summary>
        /// Optional fixed keyboard step in normalized ratio coordinates. When set with
        /// value-domain mapping delegates, arrow-key movement shifts the selected
        /// window by this amount in the arrow's direction: left shifts the selected window left,
        /// right shifts it right. When null, keyboard navigation falls back to nudges based on
        /// <see cref="SmallChange"/>. Values that are not positive and finite are ignored.
        /// Does not affect orientation or selection direction.
        /// </summary>
        public double? KeyboardStepRatio
        {
            get => GetValue(KeyboardStepRatioProperty);
            set => SetValue(KeyboardStepRatioProperty, value);
        }

        /// <summary>
        /// Optional mapping from value-space into normalized ratio-space [0, 1].
        /// </summary>
        public Func<double, double>? ValueToRatio
        {
            get => _valueToRatio;
            set
            {
                // Delegate equality check: assigning an equal mapping does nothing, while a
                // different one re-places the parts because every ratio changes.
                if (_valueToRatio == value)
                    return;

                _valueToRatio = value;
                RequestLayoutRefresh();
            }
        }

        /// <summary>
        /// Optional mapping from normalized ratio-space [0, 1] into value-space.
        /// </summary>
        public Func<double, double>? RatioToValue
        {
            get => _ratioToValue;
            set
            {
                if (_ratioToValue == value)
                    return;

                // Same rule as ValueToRatio: only a changed mapping triggers a refresh. Drags and
                // keyboard moves read it through ToValue.
                _ratioToValue = value;
                RequestLayoutRefresh();
            }
        }

        /// <summary>
        /// Registers the properties. SelectedMinimum and SelectedMaximum bind two-way by default so
        /// drag results flow back to the binding source. No coercion is registered, so selected
        /// values outside Minimum..Maximum or in reverse order are stored as given; they are only
        /// clamped and sorted when turned into ratios.
        /// </summary>
        static ChartRangeSelector()
        {
            OrientationProperty = AvaloniaProperty.Register<ChartRangeSelector, Orientation>(nameof(Orientation), Orientation.Horizontal);
            MinimumProperty = AvaloniaProperty.Register<ChartRangeSelector, double>(nameof(Minimum), 0.0);
            MaximumProperty = AvaloniaProperty.Register<ChartRangeSelector, double>(nameof(Maximum), 100.0);
            SelectedMinimumProperty = AvaloniaProperty.Register<ChartRangeSelector, double>(nameof(SelectedMinimum), 0.0, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
            SelectedMaximumProperty = AvaloniaProperty.Register<ChartRangeSelector, double>(nameof(SelectedMaximum), 100.0, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
            GripSizeProperty = AvaloniaProperty.Register<ChartRangeSelector, double>(nameof(GripSize), 24.0);
            PlotAreaOffsetProperty = AvaloniaProperty.Register<ChartRangeSelector, double>(nameof(PlotAreaOffset), 0.0);
            SmallChangeProperty = AvaloniaProperty.Register<ChartRangeSelector, double>(nameof(SmallChange), 1.0);
            KeyboardStepRatioProperty = AvaloniaProperty.Register<ChartRangeSelector, double?>(nameof(KeyboardStepRatio));

            AffectsRender<ChartRangeSelector>(OrientationProperty);
            // A change to any of these invalidates arrange, so ArrangeOverride re-places the parts
            // at the current size. This is in addition to the direct refresh from
            // OnPropertyChanged.
            AffectsArrange<ChartRangeSelector>(OrientationProperty, MinimumProperty, MaximumProperty, SelectedMinimumProperty,
                SelectedMaximumProperty, GripSizeProperty, PlotAreaOffsetProperty);

            // Focusable by default so the control can receive the arrow keys handled in OnKeyDown.
            FocusableProperty.OverrideDefaultValue<ChartRangeSelector>(true);
        }

        /// <summary>
        /// Size from the last ArrangeOverride that had a positive length along the orientation
        /// axis. It stays zero until the first such arrange, and RefreshLayout and EndUpdate do
        /// nothing while it is zero.
        /// </summary>
        private Size _lastArrangeSize;

        /// <summary>
        /// Starts a batch update; layout refresh is suppressed until <see cref="EndUpdate"/>.
        /// </summary>
        public void BeginUpdate()
        {
            // Calls nest and must be balanced by EndUpdate; there is no upper limit.
            _updateDepth++;
        }

        /// <summary>
        /// Ends a batch update and refreshes the layout once when no updates are pending. If
        /// <see cref="SelectedMinimum"/> and <see cref="SelectedMaximum"/> were changed within
        /// the batch, the refresh also applies the final range.
        /// </summary>
        public void EndUpdate()
        {
            // Extra EndUpdate calls never take the depth below zero.
            if (_updateDepth > 0)
                _updateDepth--;

            if (_updateDepth == 0 && _layoutPending)
            {
                _layoutPending = false;
                // The pending flag is cleared even when nothing has been arranged yet; the first
                // ArrangeOverride lays the parts out anyway.
                if (_lastArrangeSize.Width > 0 || _lastArrangeSize.Height > 0)
                    RefreshLayout();
            }
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            // Unsubscribe while the fields still point at the previous template's parts. Once the
            // fields are replaced those parts can no longer be reached, and the _handlersAttached
            // guard would stop the new parts from being wired.
            DetachHandlers();
            _track = e.NameScope.Find<Control>("PART_Track")!;
            _thumb = e.NameScope.Find<Control>("PART_Thumb")!;
            _startGrip = e.NameScope.Find<Control>("PART_StartGrip")!;
            _endGrip = e.NameScope.Find<Control>("PART_EndGrip")!;
            AttachHandlers();
            // Places the new parts at once from the cached size; before the first arrange this is
            // a no-op.
            RefreshLayout();
        }

        /// <summary>
        /// Subscribes press, move, release and capture-lost handlers on each part that exists, and
        /// marks the handlers as attached even if no part was found.
        /// </summary>
        private void AttachHandlers()
        {
            if (_handlersAttached)
                return;

            if (_thumb != null)
            {
                _thumb.PointerPressed += Thumb_PointerPressed;
                _thumb.PointerMoved += Thumb_PointerMoved;
                _thumb.PointerReleased += Thumb_PointerReleased;
                // All three parts share one capture-lost handler, which ends whichever drag is
                // active.
                _thumb.PointerCaptureLost += Part_PointerCaptureLost;
            }
            if (_startGrip != null)
            {
                _startGrip.PointerPressed += StartGrip_PointerPressed;
                _startGrip.PointerMoved += StartGrip_PointerMoved;
                _startGrip.PointerReleased += StartGrip_PointerReleased;
                _startGrip.PointerCaptureLost += Part_PointerCaptureLost;
            }
            if (_endGrip != null)
            {
                _endGrip.PointerPressed += EndGrip_PointerPressed;
                _endGrip.PointerMoved += EndGrip_PointerMoved;
                _endGrip.PointerReleased += EndGrip_PointerReleased;
                _endGrip.PointerCaptureLost += Part_PointerCaptureLost;
            }

            _handlersAttached = true;
        }

        /// <summary>
        /// Mirror of AttachHandlers. It must see the same part references that were subscribed, so
        /// it runs before the fields change.
        /// </summary>
        private void DetachHandlers()
        {
            if (!_handlersAttached)
                return;

            if (_thumb != null)
            {
                _thumb.PointerPressed -= Thumb_PointerPressed;
                _thumb.PointerMoved -= Thumb_PointerMoved;
                _thumb.PointerReleased -= Thumb_PointerReleased;
                _thumb.PointerCaptureLost -= Part_PointerCaptureLost;
            }
            if (_startGrip != null)
            {
                _startGrip.PointerPressed -= StartGrip_PointerPressed;
                _startGrip.PointerMoved -= StartGrip_PointerMoved;
                _startGrip.PointerReleased -= StartGrip_PointerReleased;
                _startGrip.PointerCaptureLost -= Part_PointerCaptureLost;
            }
            if (_endGrip != null)
            {
                _endGrip.PointerPressed -= EndGrip_PointerPressed;
                _endGrip.PointerMoved -= EndGrip_PointerMoved;
                _endGrip.PointerReleased -= EndGrip_PointerReleased;
                _endGrip.PointerCaptureLost -= Part_PointerCaptureLost;
            }

            _handlersAttached = false;
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // Restores the handlers that OnDetachedFromVisualTree removed when the control
            // re-enters the tree.
            AttachHandlers();
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            // Abandons any active drag without raising RangeDragCompleted and without releasing
            // capture, since no pointer is passed.
            EndDrag(null, completeDrag: false);
            DetachHandlers();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Only these properties move the parts; SmallChange and KeyboardStepRatio take effect
            // on the next key press.
            if (change.Property == MinimumProperty || change.Property == MaximumProperty ||
                change.Property == SelectedMinimumProperty || change.Property == SelectedMaximumProperty ||
                change.Property == OrientationProperty || change.Property == GripSizeProperty ||
                change.Property == PlotAreaOffsetProperty)
            {
                RequestLayoutRefresh();
            }
        }

        private void RequestLayoutRefresh()
        {
            // Inside a batch, only remember that a refresh is owed.
            if (_updateDepth > 0)
            {
                _layoutPending = true;
                return;
            }

            RefreshLayout();
        }

        private void RefreshLayout()
        {
            // Use cached last rendered dimensions for reliability in all code paths.
            if (_lastArrangeSize.Width <= 0 && _lastArrangeSize.Height <= 0)
                return;
            // The refresh goes ahead when either dimension is positive; the orientation-specific
            // arrange then returns early if its own axis length is zero.
            UpdatePartLayout(_lastArrangeSize);
        }

        /// <summary>
        /// Turns the selection into ratios and hands them to the arrange method for the current
        /// orientation. It needs all four parts and Minimum &lt; Maximum. Example: Minimum 0,
        /// Maximum 100, SelectedMinimum 20 and SelectedMaximum 60 give l = 0.2 and r = 0.6.
        /// </summary>
        private void UpdatePartLayout(Size size)
        {
            if (size.Width <= 0 && size.Height <= 0)
                return;
            if (_track == null || _thumb == null || _startGrip == null || _endGrip == null)
                return;
            if (Maximum <= Minimum)
                return;

            double l = ToRatio(SelectedMinimum);
            double r = ToRatio(SelectedMaximum);

            // An inverted selection is drawn as the same range with its ends swapped, so the start
            // grip is always at the lower ratio.
            if (l > r)
            {
                double swap = r;
                r = l;
                l = swap;
            }

            if (Orientation == Orientation.Horizontal)
            {
                ArrangeHorizontal(size, l, r);
                return;
            }

            ArrangeVertical(size, l, r);
        }

        /// <summary>
        /// Places each part by a left margin with left alignment, inside the usable width between
        /// the two PlotAreaOffset margins, with the grips centred on the window edges. Example:
        /// width 500, offset 10, l 0.2, r 0.6 and GripSize 24 give usable 480, x1 106, x2 298 and
        /// thumb width 192. The start grip margin is then 94 and the end grip margin 286.
        /// </summary>
        private void ArrangeHorizontal(Size size, double l, double r)
        {
            double width = size.Width;
            if (width <= 0)
                return;

            double offset = PlotAreaOffset;
            // The offset is taken off both ends; a control no wider than twice the offset lays
            // nothing out.
            double usable = Math.Max(0, width - PlotAreaOffset * 2);
            if (usable <= 0)
                return;

            double x1 = offset + l * usable;
            double x2 = offset + r * usable;
            double half = GripSize / 2;
            double thumbWidth = Math.Max(0, x2 - x1);

            if (_track != null)
            {
                _track.Margin = new Thickness(offset, 0, 0, 0);
                _track.Width = usable;
                _track.HorizontalAlignment = HorizontalAlignment.Left;
                // Clearing these undoes the height and alignment that ArrangeVertical sets on the
                // track, so switching orientation leaves no stale values.
                _track.ClearValue(HeightProperty);
                _track.ClearValue(VerticalAlignmentProperty);
            }

            if (_thumb != null)
            {
                _thumb.Margin = new Thickness(x1, 0, 0, 0);
                _thumb.Width = thumbWidth;
                _thumb.HorizontalAlignment = HorizontalAlignment.Left;
                _thumb.ClearValue(HeightProperty);
                _thumb.ClearValue(VerticalAlignmentProperty);
            }

            if (_startGrip != null)
            {
                _startGrip.Width = GripSize;
                _startGrip.Height = GripSize;
                _startGrip.Margin = new Thickness(x1 - half, 0, 0, 0);
                _startGrip.HorizontalAlignment = HorizontalAlignment.Left;
                _startGrip.VerticalAlignment = VerticalAlignment.Center;
            }

            if (_endGrip != null)
            {
                _endGrip.Width = GripSize;
                _endGrip.Height = GripSize;
                _endGrip.Margin = new Thickness(x2 - half, 0, 0, 0);
                _endGrip.HorizontalAlignment = HorizontalAlignment.Left;
                _endGrip.VerticalAlignment = VerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Works like ArrangeHorizontal on the vertical axis, but flipped so that ratio 0 is at the
        /// bottom and larger values go up; the start grip sits at the lower edge of the band.
        /// Example: height 300, offset 0, l 0.2 and r 0.6 give y1 240 and y2 120, so the thumb has
        /// top margin 120 and height 120.
        /// </summary>
        private void ArrangeVertical(Size size, double l, double r)
        {
            double height = size.Height;
            if (height <= 0)
                return;

            double offset = PlotAreaOffset;
            double usable = Math.Max(0, height - PlotAreaOffset * 2);
            if (usable <= 0)
                return;

            double y1Unclamped = offset + usable - l * usable;
            double y2Unclamped = offset + usable - r * usable;
            double half = GripSize / 2;
            double thumbHeight = Math.Max(0, y1Unclamped - y2Unclamped);

            if (_track != null)
            {
                _track.Margin = new Thickness(0, offset, 0, 0);
                _track.Height = usable;
                _track.VerticalAlignment = VerticalAlignment.Top;
                _track.ClearValue(WidthProperty);
                _track.ClearValue(HorizontalAlignmentProperty);
            }

            if (_thumb != null)
            {
                _thumb.Margin = new Thickness(0, y2Unclamped, 0, 0);
                _thumb.Height = thumbHeight;
                _thumb.VerticalAlignment = VerticalAlignment.Top;
                _thumb.ClearValue(WidthProperty);
                _thumb.ClearValue(HorizontalAlignmentProperty);
            }

            if (_startGrip != null)
            {
                _startGrip.Width = GripSize;
                _startGrip.Height = GripSize;
                _startGrip.Margin = new Thickness(0, y1Unclamped - half, 0, 0);
                _startGrip.VerticalAlignment = VerticalAlignment.Top;
                // Vertical grips keep their styled horizontal alignment, instead of the Center
                // alignment used for horizontal grips.
                _startGrip.ClearValue(HorizontalAlignmentProperty);
            }

            if (_endGrip != null)
            {
                _endGrip.Width = GripSize;
                _endGrip.Height = GripSize;
                _endGrip.Margin = new Thickness(0, y2Unclamped - half, 0, 0);
                _endGrip.VerticalAlignment = VerticalAlignment.Top;
                _endGrip.ClearValue(HorizontalAlignmentProperty);
            }
        }

        /// <summary>
        /// Maps arrow keys along the current orientation to a signed SmallChange: Left and Down
        /// lower the range, Right and Up raise it. Other keys, keys on the other axis and a
        /// SmallChange of zero leave the event unhandled for ancestors.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Handled)
                return;

            double delta = 0;
            if (Orientation == Orientation.Horizontal)
            {
                if (e.Key == Key.Left)
                    delta = -SmallChange;
                else if (e.Key == Key.Right)
                    delta = SmallChange;
            }
            else
            {
                if (e.Key == Key.Up)
                    delta = SmallChange;
                else if (e.Key == Key.Down)
                    delta = -SmallChange;
            }

            if (delta != 0)
            {
                MoveByKeyboard(delta);
                e.Handled = true;
            }
        }

        /// <summary>
        /// With both mappings set, the ratio path is used. A positive, finite KeyboardStepRatio
        /// moves the window by that many ratio units in the arrow's direction; otherwise the step
        /// is delta divided by the value range, so SmallChange 1 over 0..100 gives 0.01. Without
        /// both mappings, the values themselves are shifted.
        /// </summary>
        private void MoveByKeyboard(double delta)
        {
            if (ValueToRatio != null && RatioToValue != null)
            {
                // Ratio-domain step: left arrow moves the selected window to the LEFT in ratio-domain;
                // right arrow moves it to the RIGHT. ValueToRatio preserves value-domain direction;
                // this does not affect orientation or which grip moves.
                // Route every arrow press through the same ratio-domain path regardless of whether
                // KeyboardStepRatio is explicitly set. When KeyboardStepRatio is unset, derive the
                // step from SmallChange divided by the value range, and ignore invalid configured steps.
                double? configuredStep = KeyboardStepRatio;
                if (configuredStep is double step && double.IsFinite(step) && step > 0)
                {
                    ShiftByRatio(Math.Sign(delta) * step);
                    return;
                }

                double valueRange = Maximum - Minimum;
                // An empty or inverted full range gives no step, so the key is marked handled but
                // nothing changes.
                if (valueRange <= 0)
                    return;

                ShiftByRatio(delta / valueRange);
                return;
            }

            // Linear value path: shift both ends by delta, then push back from whichever bound was
            // crossed while keeping the width. Example: range 0..100, selection 90..98 and delta 5
            // give 95..103, then 92..100.
            double width = SelectedMaximum - SelectedMinimum;
            double nextMin = SelectedMinimum + delta;
            double nextMax = SelectedMaximum + delta;

            if (nextMin < Minimum)
            {
                nextMin = Minimum;
                nextMax = nextMin + width;
            }

            if (nextMax > Maximum)
            {
                nextMax = Maximum;
                nextMin = nextMax - width;
            }

            // This check fails only when the selection is wider than the full range or a value is
            // NaN; in the first case, nextMin is still below Minimum after both clamps. When it
            // fails, nothing changes.
            if (nextMin >= Minimum && nextMax <= Maximum)
            {
                // A key press that cannot move the window, such as at an edge, raises no events.
                if (nextMin == SelectedMinimum && nextMax == SelectedMaximum)
                    return;

                // Each key press is reported as one complete drag, with the values changed between
                // RangeDragStarted and RangeDragCompleted.
                RangeDragStarted?.Invoke(this, EventArgs.Empty);
                SelectedMinimum = nextMin;
                SelectedMaximum = nextMax;
                RangeDragCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Moves the window by ratioDelta in ratio space, keeping its ratio width and stopping at 0
        /// and 1, then maps both ends back through ToValue. Example: ratios 0.7..0.95 shifted by
        /// 0.1 become 0.8..1.05, then 0.75..1.0.
        /// </summary>
        private void ShiftByRatio(double ratioDelta)
        {
            double l = ToRatio(SelectedMinimum);
            double r = ToRatio(SelectedMaximum);

            if (l > r)
            {
                double swap = r;
                r = l;
                l = swap;
            }

            // ToRatio clamps both ends, so the width lies between 0 and 1 and the clamped window
            // stays inside 0..1.
            double width = r - l;
            double nextL = l + ratioDelta;
            double nextR = r + ratioDelta;

            if (nextL < 0)
            {
                nextL = 0;
                nextR = nextL + width;
            }

            if (nextR > 1)
            {
                nextR = 1;
                nextL = nextR - width;
            }

            double nextSelectedMinimum = ToValue(nextL);
            double nextSelectedMaximum = ToValue(nextR);

            // The comparison is made after mapping and snapping, so a shift that rounds back to
            // the current values raises no events.
            if (nextSelectedMinimum == SelectedMinimum && nextSelectedMaximum == SelectedMaximum)
                return;

            RangeDragStarted?.Invoke(this, EventArgs.Empty);
            SelectedMinimum = nextSelectedMinimum;
            SelectedMaximum = nextSelectedMaximum;
            RangeDragCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = base.ArrangeOverride(finalSize);
            // Only an arrange with positive length along the orientation axis updates the cache
            // and the parts; a zero-length arrange keeps the previous size for later refreshes.
            if (Orientation == Orientation.Horizontal
                ? finalSize.Width > 0
                : finalSize.Height > 0)
            {
                _lastArrangeSize = finalSize;
                UpdatePartLayout(finalSize);
            }

            return size;
        }

        // --- Start thumb drag ---
        private void StartGrip_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Left button only. The press point and the start value are recorded, and the grip
            // captures the pointer so that later moves and the release keep reaching it. The press
            // is marked handled before the drag is announced.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                _isDraggingStart = true;
                _dragStartPoint = e.GetPosition(this);
                _dragStartMinimum = SelectedMinimum;
                e.Pointer.Capture(_startGrip);
                e.Handled = true;
                RangeDragStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        // --- End thumb drag ---
        private void EndGrip_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Same as the start grip, but snapshots SelectedMaximum and captures on the end grip.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                _isDraggingEnd = true;
                _dragStartPoint = e.GetPosition(this);
                _dragStartMaximum = SelectedMaximum;
                e.Pointer.Capture(_endGrip);
                e.Handled = true;
                RangeDragStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        // --- Range (middle) thumb drag ---
        private void Thumb_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Snapshots both ends, because the whole window moves relative to the press point.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                _isDraggingRange = true;
                _dragStartPoint = e.GetPosition(this);
                _dragStartMinimum = SelectedMinimum;
                _dragStartMaximum = SelectedMaximum;
                e.Pointer.Capture(_thumb);
                e.Handled = true;
                RangeDragStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        private void StartGrip_PointerMoved(object? sender, PointerEventArgs e)
        {
            if (!_isDraggingStart)
                return;

            // A move that arrives with the left button already up ends and completes the drag
            // instead of moving the grip.
            if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                EndDrag(e.Pointer, completeDrag: true);
                return;
            }

            MoveGrip(e, true);
        }

        private void EndGrip_PointerMoved(object? sender, PointerEventArgs e)
        {
            if (!_isDraggingEnd)
                return;

            if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                EndDrag(e.Pointer, completeDrag: true);
                return;
            }

            MoveGrip(e, false);
        }

        /// <summary>
        /// Converts the pointer's total travel since the press into a ratio delta over the plot
        /// length taken from the current Bounds. It then moves the snapshotted window by that
        /// delta, keeping its width at 0 and 1. Example: plot length 480, 48 px to the right and
        /// start window 0.2..0.6 give delta 0.1 and a new window of 0.3..0.7.
        /// </summary>
        private void Thumb_PointerMoved(object? sender, PointerEventArgs e)
        {
            if (!_isDraggingRange)
                return;

            if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                EndDrag(e.Pointer, completeDrag: true);
                return;
            }

            Point p = e.GetPosition(this);
            if (Maximum - Minimum <= 0)
                return;

            // Math.Max(1, ...) keeps the division finite when the control is no longer than both
            // offsets together.
            double plotLength = Orientation == Orientation.Horizontal
                ? Math.Max(1, Bounds.Width - PlotAreaOffset * 2)
                : Math.Max(1, Bounds.Height - PlotAreaOffset * 2);
            // Vertical travel is negated because upward movement raises the values.
            double rawDelta = Orientation == Orientation.Horizontal
                ? p.X - _dragStartPoint.X
                : -(p.Y - _dragStartPoint.Y);
            double delta = rawDelta / plotLength;

            double l = ToRatio(_dragStartMinimum);
            double r = ToRatio(_dragStartMaximum);

            if (l > r)
            {
                double swap = r;
                r = l;
                l = swap;
            }

            double width = r - l;
            double nextL = l + delta;
            double nextR = r + delta;

            if (nextL < 0)
            {
                nextL = 0;
                nextR = nextL + width;
            }

            if (nextR > 1)
            {
                nextR = 1;
                nextL = nextR - width;
            }

            // Each assignment goes through OnPropertyChanged and refreshes the layout; no drag
            // event is raised per move.
            SelectedMinimum = ToValue(nextL);
            SelectedMaximum = ToValue(nextR);
        }

        /// <summary>
        /// Puts the dragged end at the ratio under the pointer, inverted vertically. It uses the
        /// absolute pointer position, not the offset from the press. The ends are kept at least
        /// GripSize pixels apart, expressed as a ratio. Example: usable 480 and GripSize 24 give
        /// gripRatio 0.05, so with the maximum at 0.6 the minimum can go no higher than 0.55.
        /// </summary>
        private void MoveGrip(PointerEventArgs e, bool isMinimum)
        {
            Point p = e.GetPosition(this);
            if (Maximum - Minimum <= 0)
                return;

            double offset = PlotAreaOffset;
            double usable = Orientation == Orientation.Horizontal
                ? Math.Max(1, Bounds.Width - offset * 2)
                : Math.Max(1, Bounds.Height - offset * 2);

            double t;
            if (Orientation == Orientation.Horizontal)
            {
                t = Math.Clamp((p.X - offset) / usable, 0, 1);
            }
            else
            {
                double y = p.Y - offset;
                t = 1 - Math.Clamp(y / usable, 0, 1);
            }

            double gripRatio = Math.Clamp(GripSize / usable, 0, 1);
            if (isMinimum)
            {
                double maximum = ToRatio(SelectedMaximum);
                // If the maximum is closer to the start than gripRatio, the cap becomes 0 and the
                // minimum is pinned at the start.
                double maxCap = Math.Max(0, maximum - gripRatio);
                SelectedMinimum = ToValue(Math.Clamp(t, 0, maxCap));
            }
            else
            {
                double minimum = ToRatio(SelectedMinimum);
                // Likewise, if the minimum is within gripRatio of the end, the maximum is pinned
                // at 1.
                double minCap = Math.Min(1, minimum + gripRatio);
                SelectedMaximum = ToValue(Math.Clamp(t, minCap, 1));
            }
        }

        /// <summary>
        /// Uses ValueToRatio when it is set, turning non-finite results into 0; otherwise maps
        /// linearly over Minimum..Maximum. The result is always clamped to 0..1. Example: Minimum
        /// 0, Maximum 200 and value 50 give 0.25, while value 250 gives 1.
        /// </summary>
        private double ToRatio(double value)
        {
            if (ValueToRatio != null)
            {
                double mapped = ValueToRatio(value);
                if (!double.IsFinite(mapped))
                    return 0d;

                return Math.Clamp(mapped, 0d, 1d);
            }

            double range = Maximum - Minimum;
            // An empty or inverted full range maps every value to 0.
            if (range <= 0)
                return 0;

            return Math.Clamp((value - Minimum) / range, 0, 1);
        }

        /// <summary>
        /// Inverse of ToRatio. The ratio is clamped to 0..1 first. A mapped result is clamped to
        /// Minimum..Maximum, and a non-finite mapped result becomes Minimum. The linear result is
        /// Minimum + ratio × range, and both kinds of result go through SnapValue.
        /// </summary>
        private double ToValue(double ratio)
        {
            ratio = Math.Clamp(ratio, 0d, 1d);
            if (RatioToValue != null)
            {
                double mapped = RatioToValue(ratio);
                if (!double.IsFinite(mapped))
                    return Minimum;

                return SnapValue(Math.Clamp(mapped, Minimum, Maximum));
            }

            return SnapValue(Minimum + ratio * (Maximum - Minimum));
        }

        /// <summary>
        /// Replaces a value with its 12-decimal rounding when the two differ by less than 1e-9,
        /// which removes floating-point noise from ratio arithmetic. Example: 0.1 * 3 evaluates to
        /// 0.30000000000000004 and is returned as 0.3.
        /// </summary>
        private static double SnapValue(double value)
        {
            double rounded = Math.Round(value, 12);
            return Math.Abs(value - rounded) < 1e-9 ? rounded : value;
        }

        /// <summary>
        /// Each release handler ends a drag only if its own part started it.
        /// </summary>
        private void Thumb_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            if (_isDraggingRange)
                EndDrag(e.Pointer, completeDrag: true);
        }

        private void StartGrip_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            if (_isDraggingStart)
                EndDrag(e.Pointer, completeDrag: true);
        }

        private void EndGrip_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            if (_isDraggingEnd)
                EndDrag(e.Pointer, completeDrag: true);
        }

        /// <summary>
        /// Losing capture for any reason ends the drag and reports it as completed.
        /// </summary>
        private void Part_PointerCaptureLost(object? sender, PointerCaptureLostEventArgs e)
        {
            EndDrag(null, completeDrag: true);
        }

        private void EndDrag(IPointer? pointer, bool completeDrag)
        {
            // No-op when nothing is being dragged, which makes repeated calls from the release and
            // capture-lost handlers harmless.
            if (!_isDraggingRange && !_isDraggingStart && !_isDraggingEnd)
                return;

            // Flags are cleared before capture is released. If releasing capture raises
            // PointerCaptureLost, the nested EndDrag returns early and RangeDragCompleted fires
            // only once.
            _isDraggingRange = false;
            _isDraggingStart = false;
            _isDraggingEnd = false;

            if (pointer != null)
                pointer.Capture(null);

            if (completeDrag)
                RangeDragCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Supplies the peer that reports this control to accessibility clients as a slider.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ChartRangeSelectorAutomationPeer(this);
        }
    }
}
