/*
 * Shows a tooltip for the chart data point under the pointer, or for a clicked point, and keeps at
 * most one such tooltip open across all charts. Pointer moves are hit-tested against the chart's
 * hit regions, and the matching region becomes a tooltip. That tooltip is built from the series'
 * data template when one can accept the data, and from formatted text otherwise. A process-wide
 * weak reference records which instance currently owns the open tooltip. Leaving the chart, losing
 * capture, wheel input, scrolling any ancestor ScrollViewer and detaching from the visual tree all
 * clear the tooltip. Click tooltips also close after a timer runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Manages hover and click tooltips for a <see cref="ChartBase"/> instance, including auto-hiding
    /// click tooltips, template-based tooltip rendering, and clearing tooltip state when the
    /// pointer leaves or the chart detaches.
    /// </summary>
    public class ChartTooltip : IDisposable
    {
        /// <summary>
        /// Shared by every instance; it points at whichever instance last opened a tooltip, so
        /// opening one can close another. Being weak, it does not keep a disposed chart's instance
        /// alive.
        /// </summary>
        private static WeakReference<ChartTooltip>? s_activeTooltip;
        private readonly ChartBase _chart;
        /// <summary>
        /// Only a click starts this timer; hover tooltips stay open until some clearing event
        /// happens. Dispose sets it to null, so every use goes through a null check.
        /// </summary>
        private DispatcherTimer? _tooltipTimer;
        /// <summary>
        /// The region behind the open tooltip, compared on pointer moves so the tooltip is not
        /// rebuilt while the pointer stays on the same point.
        /// </summary>
        private DataPointHitRegion? _currentHit;
        /// <summary>
        /// The ScrollViewers whose ScrollChanged handler is currently subscribed, kept so the
        /// handlers can be removed later.
        /// </summary>
        private readonly List<ScrollViewer> _scrollViewers = new();
        private bool _isDisposed;

        /// <summary>
        /// Initializes a new instance associated with the specified chart.
        /// </summary>
        public ChartTooltip(ChartBase chart)
        {
            _chart = chart;
            // A click tooltip closes 2000 ms after the click, unless another click restarts the
            // timer first.
            _tooltipTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2000) };
            _tooltipTimer.Tick += OnTooltipTimerTick;
            // Subscriptions are made here and last until Dispose calls DetachEvents.
            AttachEvents();
        }

        private void AttachEvents()
        {
            _chart.PointerMoved += OnChartPointerMoved;
            _chart.PointerExited += OnChartPointerExited;
            _chart.PointerCaptureLost += OnChartPointerCaptureLost;
            _chart.PointerWheelChanged += OnChartPointerWheelChanged;
            _chart.AttachedToVisualTree += OnChartAttachedToVisualTree;
            _chart.DetachedFromVisualTree += OnChartDetachedFromVisualTree;
            // Click notifications come from the chart itself and arrive as a series plus a data
            // point index, not as a position.
            _chart.InternalClickHandlers += OnChartDataPointClicked;
        }

        private void DetachEvents()
        {
            _chart.PointerMoved -= OnChartPointerMoved;
            _chart.PointerExited -= OnChartPointerExited;
            _chart.PointerCaptureLost -= OnChartPointerCaptureLost;
            _chart.PointerWheelChanged -= OnChartPointerWheelChanged;
            _chart.AttachedToVisualTree -= OnChartAttachedToVisualTree;
            _chart.DetachedFromVisualTree -= OnChartDetachedFromVisualTree;
            _chart.InternalClickHandlers -= OnChartDataPointClicked;
            // The ScrollViewer handlers are removed too, so Dispose leaves no handler on any
            // ancestor.
            DetachScrollViewers();
        }

        private void OnChartAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            // Ancestors are only known once the chart is in the visual tree, so they are collected
            // at this point.
            AttachScrollViewers();
        }

        private void OnChartDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            ClearTooltip();
            DetachScrollViewers();
        }

        private void OnChartPointerMoved(object? sender, Input.PointerEventArgs e)
        {
            if (!_chart.IsTooltipEnabled) return;

            var position = e.GetPosition(_chart);
            var hit = FindHitRegion(position);

            if (hit != null)
            {
                // A rebuild happens only when the hovered point changes or the tooltip was closed.
                // Moving across one bar keeps the same index and source, so no rebuild happens. If
                // the timer or a scroll closed the tooltip, the next move over that bar reopens
                // it.
                if (!IsSameHit(hit, _currentHit) || !ToolTip.GetIsOpen(_chart))
                {
                    _currentHit = hit;
                    UpdateTooltip(hit.Value, position);
                }
            }
            else
            {
                // Moving onto empty space always closes the tooltip.
                ClearTooltip();
            }
        }

        private void OnChartPointerExited(object? sender, Input.PointerEventArgs e)
        {
            ClearTooltip();
        }

        private void OnChartPointerCaptureLost(object? sender, Input.PointerCaptureLostEventArgs e)
        {
            ClearTooltip();
        }

        private void OnChartPointerWheelChanged(object? sender, Input.PointerWheelEventArgs e)
        {
            ClearTooltip();
        }

        private void AttachScrollViewers()
        {
            // Removing the old subscriptions first keeps a viewer from being subscribed twice,
            // since this runs both on attach and on every tooltip update.
            DetachScrollViewers();
            // Every ScrollViewer ancestor is subscribed, not just the nearest one, because
            // scrolling any of them would move the chart away from the tooltip.
            foreach (var ancestor in _chart.GetVisualAncestors().OfType<ScrollViewer>())
            {
                ancestor.ScrollChanged += OnAncestorScrollViewerChanged;
                _scrollViewers.Add(ancestor);
            }
        }

        private void DetachScrollViewers()
        {
            foreach (var viewer in _scrollViewers)
            {
                viewer.ScrollChanged -= OnAncestorScrollViewerChanged;
            }
            _scrollViewers.Clear();
        }

        private void OnAncestorScrollViewerChanged(object? sender, ScrollChangedEventArgs e)
        {
            ClearTooltip();
        }

        private void OnChartDataPointClicked(object? sender, DataPointClickedEventArgs e)
        {
            if (!_chart.IsTooltipEnabled) return;

            // FirstOrDefault on these regions yields a default value with a null Source when
            // nothing matches. That null Source is what the next check relies on.
            var hit = _chart.HitRegions.FirstOrDefault(r => (r.Selectable as ChartSeries) == e.Series && r.DataPointIndex == e.DataPointIndex);

            if (hit.Source != null)
            {
                _currentHit = hit;
                // The tooltip is anchored at the centre of the clicked region, because a click
                // arrives without a pointer position.
                var center = hit.Bounds.Center;
                UpdateTooltip(hit, center);
                // UpdateTooltip calls ClearTooltip, which stops the timer, so the restart has to
                // come after it.
                _tooltipTimer?.Stop();
                _tooltipTimer?.Start();
            }
        }

        private static bool IsSameHit(DataPointHitRegion? a, DataPointHitRegion? b)
        {
            // Two nulls count as the same hit, and one null against a value does not. Otherwise
            // the points match when the index is equal and the source is the same object.
            if (a == null || b == null) return a.HasValue == b.HasValue;
            if (a.Value.DataPointIndex != b.Value.DataPointIndex) return false;
            if (!ReferenceEquals(a.Value.Source, b.Value.Source)) return false;
            return true;
        }

        private DataPointHitRegion? FindHitRegion(Point position)
        {
            // Iterate backwards so top-most items (if any) are favored
            for (int i = _chart.HitRegions.Count - 1; i >= 0; i--)
            {
                var region = _chart.HitRegions[i];
                // Exclude legend items from the chart tooltip.
                if (region.Category is string category && category == "LEGEND_ITEM") continue;

                if (region.Contains(position))
                {
                    return region;
                }
            }
            return null;
        }

        private void UpdateTooltip(DataPointHitRegion hit, Point position)
        {
            // The source can be a series, a technical indicator, or neither. Only a series can
            // turn off its tooltip or supply a template.
            var series = hit.Source as ChartSeries;
            var indicator = hit.Source as ChartTechnicalIndicator;

            // Suppress tooltip if disabled on series
            if (series != null && !series.IsTooltipEnabled)
            {
                ClearTooltip();
                return;
            }

            // Close other tooltips before showing this one
            EnsureExclusiveTooltip();

            // Full reset before opening a new tooltip.
            ClearTooltip();

            // Re-attach ancestor scroll viewers.
            AttachScrollViewers();

            _currentHit = hit;

            if (series?.TooltipTemplate != null)
            {
                var dataItem = hit.DataItem;
                // When the region carries no data item, the item is looked up by index. The lookup
                // uses the series' ItemsSource first and the chart's ItemsSource property second.
                if (dataItem == null && hit.DataPointIndex >= 0)
                {
                    var itemsSource = series.ItemsSource ?? PropertyAccessor.GetPropertyValue<IEnumerable>(_chart, "ItemsSource");
                    if (itemsSource != null)
                    {
                        dataItem = ResolveDataItem(itemsSource, hit.DataPointIndex);
                    }
                }

                var ctx = new TooltipDataContext
                {
                    Series = series,
                    Category = hit.Category,
                    Value = hit.Value,
                    DataItem = dataItem,
                    DataPointIndex = hit.DataPointIndex
                };

                // A null result means neither the wrapper nor the raw item fits the template, and
                // then the text fallback below is used.
                var dataContext = ResolveTooltipDataContext(series.TooltipTemplate, ctx, dataItem);
                object? tooltipContent = null;
                if (dataContext != null)
                {
                    try
                    {
                        tooltipContent = series.TooltipTemplate.Build(dataContext);
                    }
                    catch (Exception ex)
                    {
                        // A template that throws does not break hovering; the warning is reported
                        // and plain text is shown instead.
                        PropertyAccessor.ReportWarning($"building tooltip template for '{series.GetType().Name}'", ex);
                        tooltipContent = null;
                    }
                }

                var tooltipElement = tooltipContent as StyledElement;
                if (tooltipElement != null)
                {
                    try
                    {
                        tooltipElement.DataContext = dataContext;
                    }
                    catch (Exception ex)
                    {
                        PropertyAccessor.ReportWarning($"assigning tooltip data context for '{series.GetType().Name}'", ex);
                        // If the data context cannot be assigned, the built content is dropped, so
                        // the text fallback is used.
                        tooltipContent = null;
                    }
                }

                if (tooltipContent != null)
                {
                    var tooltipControl = new ToolTip { Content = tooltipContent };
                    // Any Border content counts here. When the chart can resolve an "EmptyToolTip"
                    // ControlTheme, the ToolTip takes that theme and loses its box shadow, so the
                    // template's own Border provides the frame.
                    if (IsEmptyBorderContent(tooltipContent) && _chart.TryFindResource("EmptyToolTip", out var emptyToolTipTheme) && emptyToolTipTheme is ControlTheme theme)
                    {
                        tooltipControl.Theme = theme;
                        tooltipControl.ClearValue(Border.BoxShadowProperty);
                    }

                    ToolTip.SetTip(_chart, tooltipControl);
                }
                else
                {
                    // Fallback to simple text if template fails
                    var text = BuildTooltipText(hit, series, indicator);
                    ToolTip.SetTip(_chart, text);
                }
            }
            else
            {
                // Standard text tooltip
                ToolTip.SetTip(_chart, null);

                var text = BuildTooltipText(hit, series, indicator);
                ToolTip.SetTip(_chart, text);
            }

            // Offset to avoid capturing the cursor, which would flicker the tooltip
            ToolTip.SetPlacement(_chart, PlacementMode.Pointer);
            // The tooltip is shifted 10 units right and down from the pointer.
            ToolTip.SetHorizontalOffset(_chart, 10);
            ToolTip.SetVerticalOffset(_chart, 10);

            // Ensure no initial delay for the first tooltip
            ToolTip.SetShowDelay(_chart, 0);

            OpenTooltip();
            // Registered only after opening, because the ClearTooltip call above may have set the
            // shared reference to null.
            s_activeTooltip = new WeakReference<ChartTooltip>(this);
        }

        private void OpenTooltip()
        {
            try
            {
                ToolTip.SetIsOpen(_chart, true);
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("IPopupImpl", StringComparison.Ordinal))
            {
                PropertyAccessor.ReportWarning("Opening chart tooltip popup", ex);
            }
        }

        private void EnsureExclusiveTooltip()
        {
            if (s_activeTooltip?.TryGetTarget(out var active) == true)
            {
                if (!ReferenceEquals(active, this))
                {
                    // Any other live instance's tooltip is closed, so only one chart shows a
                    // tooltip at a time.
                    active.ClearTooltip();
                }
            }
            else
            {
                // A reference whose target has been collected is dropped.
                s_activeTooltip = null;
            }
        }

        private static object? ResolveDataItem(IEnumerable itemsSource, int dataPointIndex)
        {
            if (itemsSource is IList list)
            {
                // An index outside the list gives null rather than an exception.
                if (dataPointIndex < 0 || dataPointIndex >= list.Count) return null;
                return list[dataPointIndex];
            }

            // Other sequences are walked item by item. For example, index 2 returns the third
            // item, and a sequence shorter than that returns null.
            var index = 0;
            foreach (var item in itemsSource)
            {
                if (index == dataPointIndex) return item;
                index++;
            }

            return null;
        }

        private string BuildTooltipText(DataPointHitRegion hit, ChartSeries? series, ChartTechnicalIndicator? indicator)
        {
            // A non-blank "TooltipText" property on the data item replaces all the generated
            // lines.
            var customText = PropertyAccessor.GetPropertyValue<string>(hit.DataItem, "TooltipText");
            if (!string.IsNullOrWhiteSpace(customText)) return customText;

            var lines = new List<string>();
            
            // Series Name
            if (series?.Title != null) lines.Add(series.Title);
            else if (indicator?.Title != null) lines.Add(indicator.Title);
            else if (indicator != null) lines.Add(indicator.GetType().Name.Replace("Indicator", ""));

            // Category
            if (_chart is CartesianChart cartesian)
            {
                // NaN is passed as the second argument of the Cartesian chart's category
                // formatter. Its result is added as given, without the "Category: " prefix.
                var formattedCategory = cartesian.GetFormattedCategory(hit.Category, double.NaN);
                if (!string.IsNullOrEmpty(formattedCategory)) lines.Add(formattedCategory);
            }
            else if (_chart is FinancialChart financial)
            {
                AddCategoryLine(lines, financial.FormatCategoryLabel(hit.Category));
            }
            else
            {
                AddCategoryLine(lines, FormatTooltipCategory(hit.Category));
            }

            // Value
            if (_chart.GetType().Name == "HexbinChart")
            {
                lines.Add($"Count: {hit.Value:N0}");
            }
            else
            {
                lines.Add($"Value: {hit.Value:N2}");
            }

            // Lines are joined with "\n", and a part with no text adds no line at all.
            return string.Join("\n", lines);
        }

        private static void AddCategoryLine(List<string> lines, string? formattedCategory)
        {
            if (string.IsNullOrEmpty(formattedCategory)) return;
            // Text that already holds a colon or a comma is taken as self-labelled and added as
            // is. For example, "x: 3" stays "x: 3", while "Q1" becomes "Category: Q1".
            if (formattedCategory.Contains(":") || formattedCategory.Contains(","))
            {
                lines.Add(formattedCategory);
                return;
            }

            lines.Add($"Category: {formattedCategory}");
        }

        private static string? FormatTooltipCategory(object? category)
        {
            if (category is DateTime dateTime)
            {
                // A value at exactly midnight is shown without a time. Any other value gets a
                // 24-hour HH:mm time after the date.
                if (dateTime.TimeOfDay == TimeSpan.Zero)
                    return dateTime.ToString("MMM d, yyyy");
                return dateTime.ToString("MMM d, yyyy HH:mm");
            }

            return category?.ToString();
        }

        private static bool IsEmptyBorderContent(object content)
        {
            return content is Border;
        }

        private static object? ResolveTooltipDataContext(IDataTemplate template, TooltipDataContext wrapper, object? rawDataItem)
        {
            // The TooltipDataContext wrapper is tried first. The raw item is tried only if the
            // template does not accept the wrapper.
            if (SupportsTooltipDataContext(template, wrapper))
                return wrapper;

            if (rawDataItem != null && SupportsTooltipDataContext(template, rawDataItem))
                return rawDataItem;

            return null;
        }

        private static bool SupportsTooltipDataContext(IDataTemplate template, object dataContext)
        {
            // A typed template that declares a DataType accepts any instance of that type,
            // including subclasses. Other templates decide through their own Match.
            if (template is ITypedDataTemplate typedTemplate && typedTemplate.DataType != null)
            {
                return typedTemplate.DataType.IsInstanceOfType(dataContext);
            }

            return template.Match(dataContext);
        }

        private void OnTooltipTimerTick(object? sender, EventArgs e)
        {
            ClearTooltip();
        }

        /// <summary>
        /// Lets other chart code hide the tooltip without raising any pointer event.
        /// </summary>
        internal void ForceHide()
        {
            ClearTooltip();
        }

        private void ClearTooltip()
        {
            _tooltipTimer?.Stop();
            _currentHit = null;
            ToolTip.SetIsOpen(_chart, false);
            ToolTip.SetTip(_chart, null);

            // The shared reference is cleared when its target has been collected or is this
            // instance. A registration held by another live instance stays in place.
            if (s_activeTooltip?.TryGetTarget(out var active) != true)
            {
                s_activeTooltip = null;
            }
            else if (ReferenceEquals(active, this))
            {
                s_activeTooltip = null;
            }
        }

        /// <summary>
        /// Releases chart subscriptions, timers, and active-tooltip bookkeeping for the chart instance.
        /// </summary>
        public void Dispose()
        {
            // The flag makes Dispose safe to call more than once.
            if (_isDisposed) return;
            _isDisposed = true;

            DetachEvents();

            if (_tooltipTimer != null)
            {
                _tooltipTimer.Tick -= OnTooltipTimerTick;
                _tooltipTimer.Stop();
                // The timer is unhooked before it is dropped, so a pending tick cannot reach this
                // instance.
                _tooltipTimer = null;
            }
            // Runs last and closes any tooltip still open. The null-conditional timer call in
            // ClearTooltip copes with the timer already being null.
            ClearTooltip();
        }
    }

    /// <summary>
    /// Passed as data context to custom tooltip templates.
    /// </summary>
    public class TooltipDataContext
    {
        /// <summary>
        /// Series that produced the hit-test result backing this tooltip request.
        /// </summary>
        public ChartSeries? Series { get; init; }

        /// <summary>
        /// Category or x-axis value associated with the hovered data point.
        /// </summary>
        public object? Category { get; init; }

        /// <summary>
        /// Primary numeric value associated with the hovered data point.
        /// </summary>
        public double Value { get; init; }

        /// <summary>
        /// Raw data item of the hovered data point, if available.
        /// </summary>
        public object? DataItem { get; init; }

        /// <summary>
        /// Index of the hovered data point within its originating series.
        /// </summary>
        public int DataPointIndex { get; init; }
    }
}
