/*
 * Draws a swimlane chart: items from ItemsSource are grouped into lanes by the value at LanePath,
 * and each item becomes a horizontal bar placed between its start and end values on a shared
 * timeline. GetSwimlanes reads the items through getters built for each item type from the path
 * properties, and records the smallest start and largest end. GetCachedSwimlanes keeps that result
 * until InvalidateVisualCache clears it. ComputeOverlapRowIndices stacks the overlapping bars of a
 * lane into rows, and Render lays out the timeline, lane backgrounds, labels, bars and hit regions
 * from those caches. ItemsSource and collection changes also replay the entry animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a Swimlane Chart for displaying project phases, timelines, or workflows.
/// </summary>
public class SwimlaneChart : ChartBase
{
	#region Properties

	public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
		AvaloniaProperty.Register<SwimlaneChart, IEnumerable?>(nameof(ItemsSource));

	public static readonly StyledProperty<string?> LanePathProperty =
		AvaloniaProperty.Register<SwimlaneChart, string?>(nameof(LanePath));

	public static readonly StyledProperty<string?> TaskNamePathProperty =
		AvaloniaProperty.Register<SwimlaneChart, string?>(nameof(TaskNamePath));

	public static readonly StyledProperty<string?> StartPathProperty =
		AvaloniaProperty.Register<SwimlaneChart, string?>(nameof(StartPath));

	public static readonly StyledProperty<string?> EndPathProperty =
		AvaloniaProperty.Register<SwimlaneChart, string?>(nameof(EndPath));
		
    public static readonly StyledProperty<string?> BrushPathProperty =
        AvaloniaProperty.Register<SwimlaneChart, string?>(nameof(BrushPath));

	public static readonly StyledProperty<double> LaneHeightProperty =
		AvaloniaProperty.Register<SwimlaneChart, double>(nameof(LaneHeight), 80.0);

	public static readonly StyledProperty<double> TaskHeightProperty =
		AvaloniaProperty.Register<SwimlaneChart, double>(nameof(TaskHeight), 30.0);

	public static readonly StyledProperty<double> TaskSpacingProperty =
		AvaloniaProperty.Register<SwimlaneChart, double>(nameof(TaskSpacing), 5.0);

	public static readonly StyledProperty<IBrush?> LaneSeparatorBrushProperty =
		AvaloniaProperty.Register<SwimlaneChart, IBrush?>(nameof(LaneSeparatorBrush));

	public static readonly StyledProperty<IBrush?> LaneBackgroundBrushProperty =
		AvaloniaProperty.Register<SwimlaneChart, IBrush?>(nameof(LaneBackgroundBrush));

	public static readonly StyledProperty<bool> ShowTaskLabelsProperty =
		AvaloniaProperty.Register<SwimlaneChart, bool>(nameof(ShowTaskLabels), true);

	public static readonly StyledProperty<CornerRadius> TaskCornerRadiusProperty =
		AvaloniaProperty.Register<SwimlaneChart, CornerRadius>(nameof(TaskCornerRadius), new CornerRadius(4));

	/// <summary>
	/// Gets or sets the collection used to generate the chart.
	/// </summary>
	public IEnumerable? ItemsSource
	{
		get => GetValue(ItemsSourceProperty);
		set => SetValue(ItemsSourceProperty, value);
	}

	/// <summary>
	/// Gets or sets a property path to the swimlane (e.g. "Team").
	/// </summary>
	public string? LanePath
	{
		get => GetValue(LanePathProperty);
		set => SetValue(LanePathProperty, value);
	}

	/// <summary>
	/// Gets or sets a property path to the task name (e.g. "Name").
	/// </summary>
	public string? TaskNamePath
	{
		get => GetValue(TaskNamePathProperty);
		set => SetValue(TaskNamePathProperty, value);
	}

	/// <summary>
	/// Gets or sets a property path to the task start value (e.g. "StartDate").
	/// </summary>
	public string? StartPath
	{
		get => GetValue(StartPathProperty);
		set => SetValue(StartPathProperty, value);
	}

	/// <summary>
	/// Gets or sets a property path to the task end value (e.g. "EndDate").
	/// </summary>
	public string? EndPath
	{
		get => GetValue(EndPathProperty);
		set => SetValue(EndPathProperty, value);
	}
	
    /// <summary>
    /// Gets or sets a property path to the task brush or brush string (e.g. "Color").
    /// </summary>
    public string? BrushPath
    {
        get => GetValue(BrushPathProperty);
        set => SetValue(BrushPathProperty, value);
    }

	/// <summary>
	/// Gets or sets the height of each swimlane.
	/// </summary>
	public double LaneHeight
	{
		get => GetValue(LaneHeightProperty);
		set => SetValue(LaneHeightProperty, value);
	}

	/// <summary>
	/// Gets or sets the height of task bars within lanes.
	/// </summary>
	public double TaskHeight
	{
		get => GetValue(TaskHeightProperty);
		set => SetValue(TaskHeightProperty, value);
	}

	/// <summary>
	/// Gets or sets the spacing between tasks in the same lane.
	/// </summary>
	public double TaskSpacing
	{
		get => GetValue(TaskSpacingProperty);
		set => SetValue(TaskSpacingProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush for lane separator lines.
	/// </summary>
	public IBrush? LaneSeparatorBrush
	{
		get => GetValue(LaneSeparatorBrushProperty);
		set => SetValue(LaneSeparatorBrushProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush for alternating lane backgrounds.
	/// </summary>
	public IBrush? LaneBackgroundBrush
	{
		get => GetValue(LaneBackgroundBrushProperty);
		set => SetValue(LaneBackgroundBrushProperty, value);
	}

	/// <summary>
	/// Gets or sets whether to show task labels on the bars.
	/// </summary>
	public bool ShowTaskLabels
	{
		get => GetValue(ShowTaskLabelsProperty);
		set => SetValue(ShowTaskLabelsProperty, value);
	}

	/// <summary>
	/// Gets or sets the corner radius for task bars.
	/// </summary>
	public CornerRadius TaskCornerRadius
	{
		get => GetValue(TaskCornerRadiusProperty);
		set => SetValue(TaskCornerRadiusProperty, value);
	}

	#endregion

	/// <summary>
	/// Every listed property triggers a redraw. ItemsSource changes also move the collection
	/// subscription and replay the animation. Path changes drop the compiled getters so the next
	/// rebuild reads with the new paths, and they do not replay the animation.
	/// </summary>
	static SwimlaneChart()
	{
		// Register AffectsRender for all properties that should trigger a re-render
		AffectsRender<SwimlaneChart>(
			ItemsSourceProperty,
			LanePathProperty,
			TaskNamePathProperty,
			StartPathProperty,
			EndPathProperty,
			BrushPathProperty,
			LaneHeightProperty,
			TaskHeightProperty,
			TaskSpacingProperty,
			LaneSeparatorBrushProperty,
			LaneBackgroundBrushProperty,
			ShowTaskLabelsProperty,
			TaskCornerRadiusProperty
		);

		// Subscribe to property changes
		ItemsSourceProperty.Changed.AddClassHandler<SwimlaneChart>((x, e) => x.OnItemsSourceChanged(e));
		LanePathProperty.Changed.AddClassHandler<SwimlaneChart>((x, _) => x.OnRenderPropertyChanged());
		TaskNamePathProperty.Changed.AddClassHandler<SwimlaneChart>((x, _) => x.OnRenderPropertyChanged());
		StartPathProperty.Changed.AddClassHandler<SwimlaneChart>((x, _) => x.OnRenderPropertyChanged());
		EndPathProperty.Changed.AddClassHandler<SwimlaneChart>((x, _) => x.OnRenderPropertyChanged());
		BrushPathProperty.Changed.AddClassHandler<SwimlaneChart>((x, _) => x.OnRenderPropertyChanged());
	}

	// Cached data structures
	private List<SwimlaneData>? _cachedSwimlanes;
	/// <summary>
	/// Starts true so the first Render builds the lane list; GetCachedSwimlanes clears it and
	/// InvalidateVisualCache sets it again.
	/// </summary>
	private bool _cacheInvalidated = true;
	/// <summary>
	/// Timeline bounds written by GetSwimlanes: the smallest start and the largest end, or 0 and 1
	/// when there are no items. _range is their difference, replaced by 1 when it is zero or
	/// negative.
	/// </summary>
	private double _minValue;
	private double _maxValue;
	private double _range = 1;
	/// <summary>
	/// One list per lane, holding the stacking row of each task in that lane's task order.
	/// </summary>
	private List<List<int>>? _cachedRowAssignments;
	/// <summary>
	/// Getters compiled for _cachedSourceType. They are rebuilt when an item of another type is met
	/// and cleared by InvalidateCachedPropertyAccessors.
	/// </summary>
	private Func<object, string>? _getLane;
	private Func<object, string>? _getTaskName;
	private Func<object, double>? _getStart;
	private Func<object, double>? _getEnd;
	private Func<object, object?>? _getBrush;
	private Type? _cachedSourceType;


	protected override Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
	{
		return new SwimlaneChartAutomationPeer(this);
	}

	/// <summary>
	/// Moves the CollectionChanged handler from the old collection to the new one before
	/// rebuilding, so edits to the previous collection stop redrawing this chart.
	/// </summary>
	private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
	{
		UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnItemsChanged);
		InvalidateCachedPropertyAccessors();
		InvalidateVisualCache(replayAnimation: true);
	}

	/// <summary>
	/// A path change can change what each item yields, so the compiled getters and the cached lanes
	/// are both discarded.
	/// </summary>
	private void OnRenderPropertyChanged()
	{
		InvalidateCachedPropertyAccessors();
		InvalidateVisualCache(replayAnimation: false);
	}

	private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		InvalidateVisualCache(replayAnimation: true);
	}

	/// <summary>
	/// Clearing the lanes and the row assignments together keeps GetCachedRowAssignments from
	/// pairing old row indices with new lanes.
	/// </summary>
	private void InvalidateVisualCache(bool replayAnimation)
	{
		_cacheInvalidated = true;
		_cachedSwimlanes = null;
		_cachedRowAssignments = null;
		if (replayAnimation)
		{
			ReplayAnimation();
		}
		InvalidateVisual();
	}

	/// <summary>
	/// Subscribes to the current ItemsSource after the base attaches, then rebuilds, because no
	/// handler was attached while detached.
	/// </summary>
	protected override void OnLiveCollectionSubscriptionsAttached()
	{
		base.OnLiveCollectionSubscriptionsAttached();
		UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsChanged);
		InvalidateVisualCache(replayAnimation: true);
	}

	/// <summary>
	/// Unsubscribes before the base runs its own detach.
	/// </summary>
	protected override void OnLiveCollectionSubscriptionsDetached()
	{
		UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsChanged);
		base.OnLiveCollectionSubscriptionsDetached();
	}

	/// <summary>
	/// The animation is replayed only when IsAnimationEnabled is set.
	/// </summary>
	public override void ReplayAnimation()
	{
		if (IsAnimationEnabled)
			base.ReplayAnimation();
	}

	/// <summary>
	/// Renders the chart with swimlane visualization.
	/// </summary>
	public override void Render(DrawingContext context)
	{
		base.Render(context);

		var outerBounds = new Rect(Bounds.Size);
		DrawTitle(context, outerBounds);

		// The plot area is the space under the title minus ApplyPlotMargin's margins. The timeline
		// is drawn 20 units above its top, inside the 40-unit top margin.
		var plotBounds = ApplyPlotMargin(GetPlotBoundsWithTitle(outerBounds));

		HitRegions.Clear();
		if (ItemsSource is null) return;

		var swimlanes = GetCachedSwimlanes();
		if (swimlanes.Count == 0) return;

		var minVal = _minValue;
		var maxVal = _maxValue;
		var range = _range;
		var textBrush = GetThemeAwareForeground();
		var typeface = CachedTypeface;
		// Even lanes use LaneBackgroundBrush or a faint black fill, and odd lanes always use an
		// even fainter fill. The separator defaults to a faint gray.
		var separatorBrush = LaneSeparatorBrush ?? new SolidColorBrush(Color.FromArgb(50, 128, 128, 128));
		var separatorPen = new Pen(separatorBrush, 1);
		var lanebrush = LaneBackgroundBrush ?? new SolidColorBrush(Color.FromArgb(10, 0, 0, 0));
		var altlanebrush = new SolidColorBrush(Color.FromArgb(5, 0, 0, 0));
		var animProgress = EasedProgress;
		var captureForInteraction = IsInteractive();
		var taskHeight = TaskHeight;
		var taskSpacing = TaskSpacing;
		var cornerRadius = TaskCornerRadius;
		// The first 100 units of the plot hold the lane labels, so bars map onto the remaining
		// width.
		var laneLabelWidth = 100.0;
		var timelineLeft = plotBounds.Left + laneLabelWidth;
		var timelineWidth = plotBounds.Width - laneLabelWidth;
		HitRegions.Clear();

		// Draw timeline axis
		DrawTimeline(context, timelineLeft, timelineWidth, plotBounds.Top - 20, minVal, maxVal, textBrush, typeface);

		// Draw swimlanes only within the visible vertical range.
		var rowAssignments = GetCachedRowAssignments(swimlanes);
		var firstVisibleLane = 0;
		var lastVisibleLaneExclusive = swimlanes.Count;
		// Lanes start at the plot top, so only as many as fit plus one more are drawn. For
		// example, a 400-high plot with LaneHeight 80 draws at most 5+1 = 6 lanes. When LaneHeight
		// is zero or negative, every lane is drawn.
		if (LaneHeight > 0)
		{
			lastVisibleLaneExclusive = Math.Min(
				swimlanes.Count,
				Math.Max(0, (int)Math.Ceiling(plotBounds.Height / LaneHeight) + 1));
		}

		var taskIndex = 0;
		for (int i = firstVisibleLane; i < lastVisibleLaneExclusive; i++)
		{
			var lane = swimlanes[i];
			var laneTop = plotBounds.Top + i * LaneHeight;

			// Draw alternating lane background
			var bgBrush = i % 2 == 0 ? lanebrush : altlanebrush;
			var laneRect = new Rect(plotBounds.Left, laneTop, plotBounds.Width, LaneHeight);
			context.DrawRectangle(bgBrush, null, laneRect);

			// Draw lane separator
			context.DrawLine(separatorPen,
				new Point(plotBounds.Left, laneTop + LaneHeight),
				new Point(plotBounds.Right, laneTop + LaneHeight));

			// Draw lane label
			var laneLabel = FormattedTextCache.GetFormattedText(lane.Name, 12, textBrush, typeface);
			var labelY = laneTop + (LaneHeight - laneLabel.Height) / 2;
			context.DrawText(laneLabel, new Point(plotBounds.Left + 10, labelY));

			// Draw tasks for this lane
			var taskRows = rowAssignments[i];
			// With the default sizes the stride is 30+5 = 35 and the capacity is floor((80+5)/35)
			// = 2 rows. An empty lane counts as one row, because Max on an empty list throws. The
			// used rows are centered: two rows take 2*30+5 = 65, so they start 7.5 below the lane
			// top.
			var rowStride = Math.Max(1.0, taskHeight + taskSpacing);
			var rowsCapacity = Math.Max(1, (int)Math.Floor((LaneHeight + taskSpacing) / rowStride));
			var rowCount = taskRows.Count == 0 ? 1 : taskRows.Max() + 1;
			var visibleRows = Math.Min(rowsCapacity, rowCount);
			var rowsHeight = visibleRows * taskHeight + Math.Max(0, visibleRows - 1) * taskSpacing;
			var rowStartY = laneTop + Math.Max(0, (LaneHeight - rowsHeight) / 2);
			for (int j = 0; j < lane.Tasks.Count; j++)
			{
				var task = lane.Tasks[j];
				// X is linear in value over the timeline range. For example, with min 0, range 100
				// and width 400, Start 10 maps to timelineLeft + 40.
				var startX = timelineLeft + ((task.Start - minVal) / range) * timelineWidth;
				// endX holds the bar width, not its right edge: the duration scaled to the
				// timeline and multiplied by the animation progress, and never under 5. With the
				// numbers above and End 30, the width is 80 at full progress and 40 halfway.
				var endX = Math.Max(startX + ((task.End - task.Start) / range) * timelineWidth * animProgress - startX, 5);

				// Rows beyond the lane's capacity wrap through the modulo, so with 2 visible rows
				// a task in row 2 is drawn over row 0.
				var taskY = rowStartY + taskRows[j] % visibleRows * rowStride;

				// A brush from BrushPath wins. Otherwise the series palette is indexed by the
				// item's position in ItemsSource.
				var brush = task.Brush ?? GetSeriesBrush(task.ColorIndex);
				var taskRect = new Rect(startX, taskY, endX, taskHeight);
				context.DrawRectangle(brush, null, new RoundedRect(taskRect, cornerRadius));

				if (captureForInteraction)
				{
					// Each hit region carries the task name and its duration. taskIndex counts
					// only the tasks recorded here, across all lanes.
					HitRegions.Add(new DataPointHitRegion(
						taskRect,
						null,
						taskIndex++,
						task.Name,
						task.End - task.Start,
						null,
						null));
				}

				// Draw task label if enabled and bar is wide enough
				if (ShowTaskLabels && !string.IsNullOrEmpty(task.Name) && endX > 30)
				{
					var taskLabel = FormattedTextCache.GetFormattedText(task.Name, 10, Brushes.White, typeface);

					// Only show if it fits within the bar
					if (taskLabel.Width < endX - 10)
					{
						var labelX = startX + (endX - taskLabel.Width) / 2;
						var taskLabelY = taskY + (taskHeight - taskLabel.Height) / 2;
						context.DrawText(taskLabel, new Point(labelX, taskLabelY));
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the timeline axis at the top of the chart.
	/// </summary>
	private void DrawTimeline(DrawingContext context, double x, double width, double y,
		double minVal, double maxVal, IBrush textBrush, Typeface typeface)
	{
		// Six evenly spaced ticks, i from 0 to 5, cover minVal to maxVal and are labeled with no
		// decimals. For example, min 0 and max 100 gives 0, 20, 40, 60, 80 and 100.
		var axisPen = new Pen(textBrush, 1);

		// Draw timeline line
		context.DrawLine(axisPen, new Point(x, y + 15), new Point(x + width, y + 15));

		// Draw timeline labels
		var labelCount = 5;
		var valueRange = maxVal - minVal;

		for (int i = 0; i <= labelCount; i++)
		{
			var value = minVal + (valueRange * i / labelCount);
			var labelX = x + (i * width / labelCount);

			// Draw tick mark
			context.DrawLine(axisPen,
				new Point(labelX, y + 12),
				new Point(labelX, y + 18));

			// Draw label
			var label = FormattedTextCache.GetFormattedText(value.ToString("F0"), 9, textBrush, typeface);
			context.DrawText(label, new Point(labelX - label.Width / 2, y));
		}
	}

	/// <summary>
	/// Returns the cached lanes unless they were invalidated. A rebuild also drops the row
	/// assignments, since those belong to the previous lanes.
	/// </summary>
	private List<SwimlaneData> GetCachedSwimlanes()
	{
		if (!_cacheInvalidated && _cachedSwimlanes is not null)
			return _cachedSwimlanes;

		_cachedSwimlanes = GetSwimlanes();
		_cachedRowAssignments = null;
		_cacheInvalidated = false;
		return _cachedSwimlanes;
	}

	/// <summary>
	/// Reuses the assignments only if they exist and their count matches the lane count; otherwise
	/// it computes one row list per lane.
	/// </summary>
	private List<List<int>> GetCachedRowAssignments(IReadOnlyList<SwimlaneData> orderedLanes)
	{
		if (_cachedRowAssignments is not null && _cachedRowAssignments.Count == orderedLanes.Count)
			return _cachedRowAssignments;

		var assignments = new List<List<int>>(orderedLanes.Count);
		foreach (var lane in orderedLanes)
		{
			assignments.Add(ComputeOverlapRowIndices(lane.Tasks));
		}

		_cachedRowAssignments = assignments;
		return assignments;
	}

	/// <summary>
	/// Extracts swimlane data from the ItemsSource.
	/// </summary>
	private List<SwimlaneData> GetSwimlanes()
	{
		// Lanes are keyed by lane name and created by the first item that names them. index counts
		// non-null items and becomes each task's ColorIndex.
		var lanes = new Dictionary<string, SwimlaneData>();
		var index = 0;
		var minVal = double.PositiveInfinity;
		var maxVal = double.NegativeInfinity;

		if (ItemsSource == null)
			return new List<SwimlaneData>();

		foreach (var item in ItemsSource)
		{
			if (item == null) continue;

			// Getters are compiled once for a run of items sharing a type, and an item of a
			// different type recompiles them all. _getBrush stays null when BrushPath is blank.
			var sourceType = item.GetType();
			if (!ReferenceEquals(_cachedSourceType, sourceType))
			{
				_cachedSourceType = sourceType;
				_getLane = PropertyAccessor.CreateGetter<string>(sourceType, LanePath ?? string.Empty);
				_getTaskName = PropertyAccessor.CreateGetter<string>(sourceType, TaskNamePath ?? string.Empty);
				_getStart = PropertyAccessor.CreateGetter<double>(sourceType, StartPath ?? string.Empty);
				_getEnd = PropertyAccessor.CreateGetter<double>(sourceType, EndPath ?? string.Empty);
				_getBrush = string.IsNullOrWhiteSpace(BrushPath)
					? null
					: PropertyAccessor.CreateGetter<object>(sourceType, BrushPath ?? string.Empty);
			}

			// Without a compiled getter, the value is read through GetPropertyValue; otherwise it
			// goes through InvokeOrDefault with the shown default. A null lane becomes "Default"
			// and a null name becomes empty.
			var lane = (_getLane is null
				? PropertyAccessor.GetPropertyValue<string>(item, LanePath)
				: PropertyAccessor.InvokeOrDefault<string>(_getLane, item, "reading swimlane lane from '" + sourceType.Name + "'", null)) ?? "Default";
			var taskName = (_getTaskName is null
				? PropertyAccessor.GetPropertyValue<string>(item, TaskNamePath)
				: PropertyAccessor.InvokeOrDefault<string>(_getTaskName, item, "reading swimlane task name from '" + sourceType.Name + "'", null)) ?? string.Empty;
			var start = _getStart is null
				? PropertyAccessor.GetPropertyValue<double>(item, StartPath)
				: PropertyAccessor.InvokeOrDefault<double>(_getStart, item, "reading swimlane start from '" + sourceType.Name + "'", 0.0);
			var end = _getEnd is null
				? PropertyAccessor.GetPropertyValue<double>(item, EndPath)
				: PropertyAccessor.InvokeOrDefault<double>(_getEnd, item, "reading swimlane end from '" + sourceType.Name + "'", 0.0);
			var brush = GetBrushFromPath(item, sourceType);

			if (!lanes.ContainsKey(lane))
			{
				lanes[lane] = new SwimlaneData(lane, new List<SwimlaneTask>());
			}

			lanes[lane].Tasks.Add(new SwimlaneTask(taskName, start, end, index) { Brush = brush });

			// The range spans the smallest start and the largest end over all items, regardless of
			// lane.
			minVal = Math.Min(minVal, start);
			maxVal = Math.Max(maxVal, end);
			index++;
		}

		// With no items, the range is 0 to 1. A zero or negative span, such as a single task from
		// 5 to 5, is replaced by 1.
		_minValue = index == 0 ? 0.0 : minVal;
		_maxValue = index == 0 ? 1.0 : maxVal;
		_range = _maxValue - _minValue;
		if (_range <= 0)
			_range = 1;

		return lanes.Values.ToList();
	}

	/// <summary>
	/// Greedy first-fit in list order: each task takes the lowest row whose last end is at or
	/// before its start, and otherwise opens a new row. For example, tasks [0,10], [5,15] and
	/// [10,20] get rows 0, 1 and 0. Tasks are not sorted, so input order affects the result.
	/// </summary>
	private static List<int> ComputeOverlapRowIndices(IReadOnlyList<SwimlaneTask> tasks)
	{
		var rows = new List<int>(tasks.Count);
		var rowEnds = new List<double>();
		foreach (var task in tasks)
		{
			var rowIndex = 0;
			while (rowIndex < rowEnds.Count && task.Start < rowEnds[rowIndex])
			{
				rowIndex++;
			}

			if (rowIndex == rowEnds.Count)
				rowEnds.Add(task.End);
			else
				rowEnds[rowIndex] = task.End;

			rows.Add(rowIndex);
		}

		return rows;
	}

	/// <summary>
	/// Gets the task brush from BrushPath, or null when none is specified.
	/// </summary>
	private IBrush? GetBrushFromPath(object item, Type sourceType)
	{
		// Returns null when BrushPath is blank, when the value is neither a brush nor a non-blank
		// string, or when the string fails to parse. Render then falls back to the series brush.
		if (string.IsNullOrWhiteSpace(BrushPath))
			return null;

		var brushValue = _getBrush is null
			? PropertyAccessor.GetPropertyValue<object>(item, BrushPath)
			: PropertyAccessor.InvokeOrDefault<object>(_getBrush, item, "reading swimlane brush from '" + sourceType.Name + "'", null);
		return brushValue switch
		{
			IBrush brush => brush,
			string brushString when !string.IsNullOrWhiteSpace(brushString) => ParseBrush(brushString),
			_ => null
		};
	}

	/// <summary>
	/// Setting _cachedSourceType to null makes GetSwimlanes recompile the getters for the next
	/// item.
	/// </summary>
	private void InvalidateCachedPropertyAccessors()
	{
		_getLane = null;
		_getTaskName = null;
		_getStart = null;
		_getEnd = null;
		_getBrush = null;
		_cachedSourceType = null;
	}

	/// <summary>
	/// Only FormatException is caught and turned into null; other exceptions propagate.
	/// </summary>
	private static IBrush? ParseBrush(string brushString)
	{
		try
		{
			return Brush.Parse(brushString);
		}
		catch (FormatException)
		{
			return null;
		}
	}

	/// <summary>
	/// Trims 10 on the left, 20 on the right, 40 on top for the timeline and 20 at the bottom. For
	/// example, a 300x200 area becomes 270x140, offset by (10, 40).
	/// </summary>
	private Rect ApplyPlotMargin(Rect bounds)
	{
		// For swimlane, we need extra margin on the left for lane labels
		var laneLabelWidth = 10; // Additional space for lane labels
		return new Rect(
			bounds.Left + laneLabelWidth,
			bounds.Top + 40, // Extra space for timeline
			bounds.Width - laneLabelWidth - 20,
			bounds.Height - 40 - 20
		);
	}
}
