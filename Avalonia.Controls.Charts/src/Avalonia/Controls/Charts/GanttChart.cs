using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Gantt chart for showing project timeline with task durations and progress.
    /// Shows task bars with start/end dates, progress indicators, and task labels.
    /// </summary>
    public class GanttChart : ChartBase
    {
        #region Task Record

        /// <summary>
        /// One entry per item that passed the filter in GetTasks; Start is never default and End is
        /// always after Start.
        /// </summary>
        private readonly record struct GanttTaskData(string TaskName, DateTime Start, DateTime End, double Progress);

        #endregion

        #region Cached Values

        private static readonly Color DefaultBarColor = Color.Parse("#2196F3");
        private static readonly Color DefaultProgressColor = Color.Parse("#1565C0");
        
        private bool _typefaceIsCached;
        private Typeface _cachedTypeface;
        /// <summary>
        /// Starts at the same 100 floor GetCachedMaxLabelWidth applies, so the label column is
        /// never narrower than 100.
        /// </summary>
        private double _cachedMaxLabelWidth = 100;
        
        // Cached task data
        private IReadOnlyList<GanttTaskData>? _cachedTaskData;
        private DateTime _cachedMinDate;
        private DateTime _cachedMaxDate;
        /// <summary>
        /// Both dirty flags start true so the first Render builds the task list and measures
        /// labels.
        /// </summary>
        private bool _taskDataDirty = true;
        private bool _labelWidthDirty = true;

        // Cached property getters
        private Func<object, string>? _taskNameGetter;
        private Func<object, DateTime>? _startGetter;
        private Func<object, DateTime>? _endGetter;
        private Func<object, double>? _progressGetter;
        /// <summary>
        /// Getters are rebuilt only when the item type changes; a source mixing types rebuilds them
        /// at each switch.
        /// </summary>
        private Type? _propertyType;
        
        #endregion

        #region Styled Properties

        /// <summary>
        /// Gets or sets the items source for chart data.
        /// Each item should have TaskNamePath, StartPath, and EndPath properties.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<GanttChart, IEnumerable?>(nameof(ItemsSource));

        /// <summary>
        /// Gets or sets the property name on each item used for task names.
        /// </summary>
        public static readonly StyledProperty<string?> TaskNamePathProperty =
            AvaloniaProperty.Register<GanttChart, string?>(nameof(TaskNamePath));

        /// <summary>
        /// Gets or sets the property name on each item used for start dates.
        /// </summary>
        public static readonly StyledProperty<string?> StartPathProperty =
            AvaloniaProperty.Register<GanttChart, string?>(nameof(StartPath));

        /// <summary>
        /// Gets or sets the property name on each item used for end dates.
        /// </summary>
        public static readonly StyledProperty<string?> EndPathProperty =
            AvaloniaProperty.Register<GanttChart, string?>(nameof(EndPath));

        /// <summary>
        /// Gets or sets the property name on each item used for progress values (0-100).
        /// </summary>
        public static readonly StyledProperty<string?> ProgressPathProperty =
            AvaloniaProperty.Register<GanttChart, string?>(nameof(ProgressPath));

        /// <summary>
        /// Gets or sets the bar height as a ratio of row height (0-1).
        /// </summary>
        public static readonly StyledProperty<double> BarHeightProperty =
            AvaloniaProperty.Register<GanttChart, double>(nameof(BarHeight), 0.6);

        /// <summary>
        /// Gets or sets the row height in logical pixels.
        /// </summary>
        public static readonly StyledProperty<double> RowHeightProperty =
            AvaloniaProperty.Register<GanttChart, double>(nameof(RowHeight), 40.0);

        /// <summary>
        /// Gets or sets the brush used for task bars.
        /// </summary>
        public static readonly StyledProperty<IBrush?> BarBrushProperty =
            AvaloniaProperty.Register<GanttChart, IBrush?>(nameof(BarBrush));

        /// <summary>
        /// Gets or sets the brush used for progress fill.
        /// </summary>
        public static readonly StyledProperty<IBrush?> ProgressBrushProperty =
            AvaloniaProperty.Register<GanttChart, IBrush?>(nameof(ProgressBrush));

        #endregion

        static GanttChart()
        {
            // The path properties also affect the cached getters and task list, which
            // OnPropertyChanged clears before this redraw runs.
            AffectsRender<GanttChart>(
                ItemsSourceProperty, TaskNamePathProperty, StartPathProperty,
                EndPathProperty, ProgressPathProperty, BarHeightProperty,
                RowHeightProperty, BarBrushProperty, ProgressBrushProperty);
        }
        
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GanttChartAutomationPeer(this);
        }

        public override void ReplayAnimation()
        {
            // With animation off, bars always draw at full width, so restarting the base animation
            // would change nothing shown.
            if (IsAnimationEnabled)
                base.ReplayAnimation();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the items source for chart data.
        /// Each item should have TaskNamePath, StartPath, and EndPath properties.
        /// </summary>
        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the property name on each item used for task names.
        /// </summary>
        public string? TaskNamePath
        {
            get => GetValue(TaskNamePathProperty);
            set => SetValue(TaskNamePathProperty, value);
        }

        /// <summary>
        /// Gets or sets the property name on each item used for start dates.
        /// </summary>
        public string? StartPath
        {
            get => GetValue(StartPathProperty);
            set => SetValue(StartPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the property name on each item used for end dates.
        /// </summary>
        public string? EndPath
        {
            get => GetValue(EndPathProperty);
            set => SetValue(EndPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the property name on each item used for progress values (0-100).
        /// </summary>
        public string? ProgressPath
        {
            get => GetValue(ProgressPathProperty);
            set => SetValue(ProgressPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the bar height as a ratio of row height (0-1).
        /// </summary>
        public double BarHeight
        {
            get => GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the row height in logical pixels.
        /// </summary>
        public double RowHeight
        {
            get => GetValue(RowHeightProperty);
            set => SetValue(RowHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used for task bars.
        /// </summary>
        public IBrush? BarBrush
        {
            get => GetValue(BarBrushProperty);
            set => SetValue(BarBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used for progress fill.
        /// </summary>
        public IBrush? ProgressBrush
        {
            get => GetValue(ProgressBrushProperty);
            set => SetValue(ProgressBrushProperty, value);
        }

        #endregion

        #region Cache Invalidation

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == ItemsSourceProperty)
            {
                // Swaps the change handler from the old source to the new one, so edits to a live
                // collection clear the cached tasks.
                UpdateCollectionChangedSubscription(change.OldValue, change.NewValue, OnItemsSourceCollectionChanged);
                InvalidateCaches(replayAnimation: true);
            }
            else if (change.Property == TaskNamePathProperty ||
                     change.Property == StartPathProperty ||
                     change.Property == EndPathProperty ||
                     change.Property == ProgressPathProperty)
            {
                // Getters were built from the old path names; they must be dropped or the next
                // read would keep using the old properties.
                InvalidatePropertyDelegateCache();
                // A path change redraws in place without replaying the grow-in animation.
                InvalidateCaches(replayAnimation: false);
            }
        }

        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            // Subscribes to the current source again, since the handler was removed when
            // subscriptions were detached.
            UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes before the base detaches, leaving no handler on the source while
            // subscriptions are off.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateCaches(replayAnimation: true);
        }

        private void InvalidateCaches(bool replayAnimation)
        {
            _taskDataDirty = true;
            _labelWidthDirty = true;
            // Clearing the list as well as the flag makes GetCachedTasks rebuild even if the flag
            // were reset first.
            _cachedTaskData = null;

            if (replayAnimation)
            {
                ReplayAnimation();
            }

            InvalidateVisual();
        }
        
        #endregion

        #region Rendering

        public override void Render(DrawingContext context)
        {
            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            if (!string.IsNullOrEmpty(Title))
                DrawTitle(context, bounds);

            HitRegions.Clear();
            if (ItemsSource == null) return;

            // Use cached tasks
            var tasks = GetCachedTasks();
            // An empty list leaves both cached dates at DateTime.MinValue, so returning here
            // avoids laying out a zero range.
            if (tasks.Count == 0) return;

            // Layout - calculate title offset
            var titleOffset = MeasureTitleHeight();
            // Fixed gap between the title and the first row, in logical pixels.
            var topMargin = 25.0;
            var typeface = CachedTypeface;
            var labelBrush = GetEffectiveLabelForeground();
            
            // Use cached label width measurement
            var labelWidth = GetCachedMaxLabelWidth(tasks, labelBrush, typeface);

            // Chart area
            var chartRect = new Rect(labelWidth, titleOffset + topMargin,
                bounds.Width - labelWidth - 20, bounds.Height - titleOffset - topMargin - 10);

            // Use cached date range
            var minDate = _cachedMinDate;
            var maxDate = _cachedMaxDate;
            var dateRange = (maxDate - minDate).TotalDays;
            // When every task ends at the latest start point the span can be zero; using one day
            // avoids dividing by zero.
            if (dateRange <= 0) dateRange = 1;

            // Resolve brushes
            var barBrush = BarBrush ?? SolidBrushCache.GetSolidBrush(DefaultBarColor, 1);
            var progressBrush = ProgressBrush ?? SolidBrushCache.GetSolidBrush(DefaultProgressColor, 1);

            var gridPen = PenCache.GetPen(SolidBrushCache.GetSolidBrush(GetThemeAwareTrackColor(), 1), 1, null, PenLineCap.Flat, PenLineJoin.Miter);

            // Reset hit regions
            HitRegions.Clear();
            // Hit regions are cleared on every render but only added back when the chart is
            // interactive.
            var supportsDataPointHitTesting = IsInteractive();

            // Grid lines
            int firstRow = 0;
            int lastRow = tasks.Count;
            if (RowHeight > 0)
                lastRow = Math.Min(tasks.Count, Math.Max(0, (int)Math.Ceiling(chartRect.Height / RowHeight) + 1));

            // Uses <= so lastRow rows get lastRow+1 lines, closing the bottom of the last row.
            for (int i = firstRow; i <= lastRow; i++)
            {
                var y = chartRect.Top + i * RowHeight;
                context.DrawLine(gridPen, new Point(chartRect.Left, y), new Point(chartRect.Right, y));
            }

            // Draw tasks
            for (int i = firstRow; i < lastRow; i++)
            {
                var task = tasks[i];
                // Centres the bar in its row. Example: RowHeight 40, BarHeight 0.6 gives a
                // 24-pixel bar with 8 pixels above it.
                var y = chartRect.Top + i * RowHeight + (RowHeight - RowHeight * BarHeight) / 2;
                var height = RowHeight * BarHeight;

                // A task's position is its fraction of the whole date span. Example: a start 5
                // days into a 20-day span sits a quarter of the way across.
                var startX = chartRect.Left + ((task.Start - minDate).TotalDays / dateRange) * chartRect.Width;
                var endX = chartRect.Left + ((task.End - minDate).TotalDays / dateRange) * chartRect.Width;
                // Bars are at least 5 pixels wide so very short tasks stay visible and clickable.
                var width = Math.Max(5, endX - startX);

                // Apply animation
                var animProgress = 1.0;
                if (IsAnimationEnabled)
                    animProgress = EasedProgress;
                width *= animProgress;

                // Task bar
                var barRect = new Rect(startX, y, width, height);
                context.DrawRectangle(barBrush, null, barRect, 3, 3);

                // Progress bar
                if (task.Progress > 0 && animProgress > 0.5)
                {
                    // Progress is read as a percentage and clamped, so values below 0 or above 100
                    // never draw past the bar.
                    var progressWidth = width * Math.Clamp(task.Progress / 100.0, 0, 1);
                    var progressRect = new Rect(startX, y, progressWidth, height);
                    context.DrawRectangle(progressBrush, null, progressRect, 3, 3);
                }

                // Register hit region
                if (supportsDataPointHitTesting)
                {
                    var tooltip = task.Progress > 0 
                        ? $"{task.TaskName} ({task.Progress:F0}%)"
                        : task.TaskName;
                    
                    // The hit region uses the animated width, so during the grow-in only the drawn
                    // part responds.
                    HitRegions.Add(new DataPointHitRegion(barRect, null, i, tooltip, task.Progress, null, null));
                }
                
                // Task label
                var label = FormattedTextCache.GetFormattedText(task.TaskName ?? string.Empty, 11, labelBrush, typeface);
                // Labels sit at x = 5 inside the label column and are centred vertically in their
                // row.
                context.DrawText(label, new Point(5, chartRect.Top + i * RowHeight + (RowHeight - label.Height) / 2));
            }
        }

        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            // Gantt uses cached formatted text via FormattedTextCache
            var titleText = FormattedTextCache.GetFormattedText(
                Title!, 14, GetEffectiveLabelForeground(), CachedBoldTypeface);
            // Title is centred horizontally, 3 pixels from the top.
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 3));
        }
        
        #endregion

        #region Cache Management

        private IReadOnlyList<GanttTaskData> GetCachedTasks()
        {
            // The dirty flag and the list are both checked, so either one being cleared forces a
            // rebuild.
            if (!_taskDataDirty && _cachedTaskData != null)
                return _cachedTaskData;
            
            // The enumeration is materialised once so min/max and drawing don't run the property
            // getters again.
            _cachedTaskData = GetTasks().ToList();
            
            // Cache min/max dates
            if (_cachedTaskData.Count > 0)
            {
                _cachedMinDate = _cachedTaskData.Min(t => t.Start);
                // The range runs from the earliest start to the latest end, which need not be the
                // same task.
                _cachedMaxDate = _cachedTaskData.Max(t => t.End);
            }
            else
            {
                _cachedMinDate = DateTime.MinValue;
                _cachedMaxDate = DateTime.MinValue;
            }
            
            _taskDataDirty = false;
            return _cachedTaskData;
        }

        private double GetCachedMaxLabelWidth(IReadOnlyList<GanttTaskData> tasks, IBrush labelBrush, Typeface typeface)
        {
            // Widths are measured again if the data changed or a different typeface is in use.
            if (!_labelWidthDirty && _typefaceIsCached && _cachedTypeface.Equals(typeface))
                return _cachedMaxLabelWidth;
            
            double maxWidth = 100;
            foreach (var task in tasks)
            {
                var label = FormattedTextCache.GetFormattedText(task.TaskName ?? string.Empty, 11, labelBrush, typeface);
                // Adds 15 pixels of padding to the widest label; the width never drops below 100.
                maxWidth = Math.Max(maxWidth, label.Width + 15);
            }
            
            _cachedMaxLabelWidth = maxWidth;
            _cachedTypeface = typeface;
            _typefaceIsCached = true;
            _labelWidthDirty = false;
            
            return _cachedMaxLabelWidth;
        }
        
        #endregion

        private IEnumerable<GanttTaskData> GetTasks()
        {
            if (ItemsSource == null) yield break;

            foreach (var item in ItemsSource)
            {
                if (item == null) continue;

                var itemType = item.GetType();
                // Getters are built per item type and reused while consecutive items share a type.
                if (_propertyType != itemType)
                {
                    _propertyType = itemType;
                    _taskNameGetter = PropertyAccessor.CreateGetter<string>(itemType, TaskNamePath ?? string.Empty);
                    _startGetter = PropertyAccessor.CreateGetter<DateTime>(itemType, StartPath ?? string.Empty);
                    _endGetter = PropertyAccessor.CreateGetter<DateTime>(itemType, EndPath ?? string.Empty);
                    _progressGetter = PropertyAccessor.CreateGetter<double>(itemType, ProgressPath ?? string.Empty);
                }

                // When no getter could be built, the value is read by path directly.
                var name = _taskNameGetter == null
                    ? PropertyAccessor.GetPropertyValue<string>(item, TaskNamePath)
                    : PropertyAccessor.InvokeOrDefault<string>(_taskNameGetter, item, $"reading gantt task name from '{itemType.Name}'", null);

                var start = _startGetter == null
                    ? PropertyAccessor.GetPropertyValue<DateTime>(item, StartPath)
                    : PropertyAccessor.InvokeOrDefault<DateTime>(_startGetter, item, $"reading gantt start from '{itemType.Name}'", default);

                var end = _endGetter == null
                    ? PropertyAccessor.GetPropertyValue<DateTime>(item, EndPath)
                    : PropertyAccessor.InvokeOrDefault<DateTime>(_endGetter, item, $"reading gantt end from '{itemType.Name}'", default);

                // Items with no start date or with an end not after the start are skipped, so they
                // never draw and never widen the date range.
                if (start == default || end <= start) continue;

                double progress = _progressGetter == null
                    ? PropertyAccessor.GetPropertyValue<double>(item, ProgressPath)
                    : PropertyAccessor.InvokeOrDefault<double>(_progressGetter, item, $"reading gantt progress from '{itemType.Name}'", 0d);
                
                yield return new GanttTaskData(name, start, end, progress);
            }
        }

        private void InvalidatePropertyDelegateCache()
        {
            _taskNameGetter = null;
            _startGetter = null;
            _endGetter = null;
            _progressGetter = null;
            // Clearing the type forces GetTasks to rebuild the getters on the next item.
            _propertyType = null;
        }
    }
}
