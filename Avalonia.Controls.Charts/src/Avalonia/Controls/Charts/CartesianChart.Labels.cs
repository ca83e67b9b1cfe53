/*
 * Lays out and draws the chart's horizontal axis labels and its axis titles, and holds the chart's
 * property registrations, working collections and technical-indicator bookkeeping.
 * DrawHorizontalLabels gets label points, formats each one through FormatLabelText, and picks a
 * fit strategy: several rows placed by PlaceLabelInRow, rotation, or hiding labels that collide.
 * FormatLabelText turns DateTime-axis values into dates and, for numerical axes with no explicit
 * format, hands numbers to FormatAxisValue for precision that follows the spacing. Technical
 * indicators are reference-counted, so an indicator listed more than once is attached to the chart
 * on its first entry and released only when its last entry leaves.
 */
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Metadata;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Avalonia.Controls.Charts
{
	public partial class CartesianChart : AxisGridPlotAreaChartBase
	{
		void DrawHorizontalLabels(DrawingContext drawingContext, Rect plotArea,
			double dataMin, double dataMax, double screenSpacing,
			double? plotAreaWidth = null, double? plotAreaHeight = null, List<(double, object)>? labelData = null)
		{
			// Clips drawing to the control's own bounds rather than the plot area, so labels may
			// extend below the plot; the finally block pops this clip on every exit, including the
			// early return when there are no labels.
			var clip = drawingContext.PushClip(new Rect(0, 0, Bounds.Width, Bounds.Height));

			try
			{
				var labelFitMode = HorizontalAxis?.LabelFitMode ?? LabelFitMode.None;
				var labelRotation = HorizontalAxis?.GetRotationAngle() ?? 0d;
				var labelForeground = HorizontalAxis?.LabelForeground ?? GetEffectiveLabelForeground();
				var labelFontSize = HorizontalAxis?.LabelFontSize ?? 12;
				var typeface = GetAxisTypeface(HorizontalAxis!);

				// Generate labels with the specified screen spacing or custom labels
				var labels = labelData ?? GenerateLabelPoints(dataMin, dataMax, screenSpacing,
					CalculateTickCount(plotArea), plotAreaWidth, plotAreaHeight);

				// Find first label to estimate text height
				if (labels.Count == 0) return;

				// Only the first label is measured to estimate how wide labels are, so a much
				// longer later label can still overlap in None mode.
				var firstFormattedText = FormattedTextCache.GetFormattedText(
					FormatLabelText(labels[0].Item2, screenSpacing), labelFontSize, labelForeground, typeface);

				// N labels span the width with N - 1 gaps; for example, 11 labels over 400 px
				// gives 40 px per label, and a single label gets the full width.
				var horizontalPixelsPerLabel = labels.Count > 1 ? plotArea.Width / Math.Max(1, labels.Count - 1) : plotArea.Width;

				// Auto-determine fit mode based on available space
				if (labelFitMode == LabelFitMode.Auto)
				{
					// If labels would be too close together, try different strategies
					if (horizontalPixelsPerLabel < firstFormattedText.Width + 10)
					{
						// Example: with 40 px per label and a first label 50 px wide, 40 < 60
						// triggers a fallback; 11 labels is more than 8 but no more than 16, so
						// Rotate45 is chosen.
						if (labels.Count <= 8)
						{
							labelFitMode = LabelFitMode.MultipleRows;
						}
						else if (labels.Count <= 16)
						{
							labelFitMode = LabelFitMode.Rotate45;
						}
						else
						{
							labelFitMode = LabelFitMode.Hide;
						}
					}
					else
					{
						labelFitMode = LabelFitMode.None;
					}
				}

				// Calculate rotation angle
				var rotationAngle = labelFitMode switch
				{
					LabelFitMode.Rotate45 => 45,
					LabelFitMode.Rotate90 => 90,
					LabelFitMode.CustomRotation => HorizontalAxis?.LabelRotation ?? 0,
					_ => 0
				};
				labelRotation = rotationAngle;

				var maxRowHeights = new List<double>();
				var rowGroups = new List<List<(double start, double end)>>();

				// Pre-calculate positions and formatted text
				var labelPositions = new List<(FormattedText text, double x, int row)>(labels.Count);

				foreach (var label in labels)
				{
					// Maps the data value to a screen x: the normalized position is scaled by the
					// plot width and offset by the plot's left edge.
					var x = plotArea.Left + (HorizontalValueToNormalizedPosition(label.Item1, dataMin, dataMax) * plotArea.Width);
					var text = FormattedTextCache.GetFormattedText(
						FormatLabelText(label.Item2, screenSpacing), labelFontSize, labelForeground, typeface);

					// Row handling for MultipleRows mode
					var rowIndex = 0;
					if (labelFitMode == LabelFitMode.MultipleRows)
					{
						// Assigns the first row where this label's span, padded by 5 px, clears
						// every label already in that row; row heights are tracked per row to
						// stack them later.
						rowIndex = PlaceLabelInRow(x, text.Width, rowGroups);
						// Grows the height list so that the returned row index is always a valid
						// index.
						while (maxRowHeights.Count <= rowIndex)
						{
							maxRowHeights.Add(0);
						}
						maxRowHeights[rowIndex] = Math.Max(maxRowHeights[rowIndex], text.Height);
					}

					labelPositions.Add((text, x, rowIndex));
				}

				// Only show labels that can fit for Hide mode
				if (labelFitMode == LabelFitMode.Hide)
				{
					var visibleLabels = new List<(FormattedText text, double x, int row)>();
					// The frontier starts at the lowest double so the first label is always
					// accepted.
					double lastAcceptedEdge = double.MinValue;

					foreach (var label in labelPositions)
					{
						// Greedy left-to-right pass, which assumes labels are ordered by x.
						// Example: a 40 px label at x=100 spans 80–120 and sets the frontier to
						// 125; a label at x=130 starting at 110 is dropped, and one at x=160
						// starting at 140 is kept.
						var start = label.x - (label.text.Width / 2);
						var end = label.x + (label.text.Width / 2);

						// Left edge must not overlap previous accepted label's right edge (+ 5px spacing)
						if (start >= lastAcceptedEdge)
						{
							visibleLabels.Add(label);
							lastAcceptedEdge = end + 5; // update frontier
						}
					}

					labelPositions = visibleLabels;
				}

				foreach (var (text, x, row) in labelPositions)
				{
					// Labels hang 5 px below the plot's bottom edge; rows below the first are
					// pushed down by the tallest text of each earlier row plus 2 px.
					var yPosition = plotArea.Bottom + 5; // Small padding

					// Calculate y position for multi-row
					if (labelFitMode == LabelFitMode.MultipleRows && row > 0)
					{
						// Example: a row-2 label sits at Bottom + 5 + h0 + 2 + h1 + 2, where h0
						// and h1 are the tallest heights in rows 0 and 1.
						for (int r = 0; r < row; r++)
						{
							yPosition += maxRowHeights[r] + 2; // Small spacing between rows
						}
					}

					// Apply custom rotation if specified
					if (rotationAngle != 0)
					{
						// Translate, rotate, translate back: this rotates the text about its
						// anchor point (x, yPosition), with degrees converted to radians.
						var transform = Matrix.CreateTranslation(-x, -yPosition) *
									   Matrix.CreateRotation(rotationAngle * Math.PI / 180) *
									   Matrix.CreateTranslation(x, yPosition);

						using (drawingContext.PushTransform(transform))
						{

							// The centered origin is replaced by one of the two branches below:
							// positive angles start the text at the anchor, and negative angles
							// (possible with CustomRotation) end it at the anchor.
							var origin = new Point(x - (text.Width / 2), yPosition);

							// Adjust for rotation angle
							if (rotationAngle > 0)
							{
								// For positive rotations, draw from the top
								origin = new Point(x, yPosition);
							}
							else
							{
								// For negative rotations, draw from the bottom
								origin = new Point(x - text.Width, yPosition);
							}

							drawingContext.DrawText(text, origin);
						}
					}
					else
					{
						// Unrotated labels are centered horizontally on their tick position.
						drawingContext.DrawText(text, new Point(x - (text.Width / 2), yPosition));
					}
				}
			}
			finally
			{
				clip.Dispose();
			}
		}

		/// <summary>
		/// Exposes the label points that DrawHorizontalLabels draws; the int argument fills the
		/// slot that DrawHorizontalLabels fills with CalculateTickCount.
		/// </summary>
		internal IReadOnlyList<(double value, object label)> GenerateTickValues(
			double dataMin, double dataMax, double screenSpacing, int plotAreaMaxWidth,
			double? plotAreaWidth = null, double? plotAreaHeight = null)
		{
			return GenerateLabelPoints(dataMin, dataMax, screenSpacing, plotAreaMaxWidth, plotAreaWidth, plotAreaHeight);
		}

		internal string FormatLabelText(object value, double currentHorizontalSpacing)
		{
			object labelValue = value;

			// On a DateTime axis, a double label value is read as DateTime ticks, passed through
			// ToTicksClamped before the DateTime is built.
			if (HorizontalAxis is DateTimeAxis && value is double ticks)
			{
				labelValue = new DateTime(ToTicksClamped(ticks));
			}
			else if (HorizontalAxis is DateTimeAxis && value is DateTimeOffset offset)
			{
				// DateTimeOffset values are formatted as their UTC DateTime, so the offset is not
				// shown.
				labelValue = offset.UtcDateTime;
			}

			// Fallback chain: the axis formatter, then the value's own ToString, then an empty
			// string when the value is null and there is no axis.
			var text = HorizontalAxis?.FormatLabel(labelValue) ?? labelValue?.ToString() ?? string.Empty;

			// Numerical axes without an explicit format adapt their precision to the spacing
			if (string.IsNullOrEmpty(HorizontalAxis?.LabelFormat) && HorizontalAxis is NumericalAxis &&
				double.IsFinite(currentHorizontalSpacing) && currentHorizontalSpacing > 0 && labelValue is double number)
			{
				text = FormatAxisValue(number, currentHorizontalSpacing);
			}

			return text;
		}

		/// <summary>
		/// Returns the text unchanged if it fits maxWidth, an empty string if even the ellipsis
		/// alone does not fit, and otherwise a shortened form ending in "...".
		/// </summary>
		static string TruncateLabel(string text, double maxWidth, Typeface typeface, double fontSize, IBrush foreground)
		{
			if (FormattedTextCache.GetFormattedText(text, fontSize, foreground, typeface).Width <= maxWidth)
			{
				return text;
			}

			if (FormattedTextCache.GetFormattedText("...", fontSize, foreground, typeface).Width >= maxWidth)
			{
				return string.Empty;
			}

			// Prefer cutting at word boundaries
			var words = text.Split(' ');
			if (words.Length > 1)
			{
				// Drops trailing words one at a time, from the longest candidate down, and returns
				// the first one that fits with the ellipsis; for example, "Total sales volume"
				// tries "Total sales..." before "Total...".
				for (int wordCount = words.Length - 1; wordCount > 0; wordCount--)
				{
					var candidate = string.Join(" ", words.Take(wordCount)) + "...";
					if (FormattedTextCache.GetFormattedText(candidate, fontSize, foreground, typeface).Width <= maxWidth)
					{
						return candidate;
					}
				}
			}

			// Binary search for the longest prefix that fits
			int low = 0;
			// Searches over prefix lengths 1..Length, since mid + 1 is the length tried; fitting
			// is assumed to be monotonic in prefix length, and the longest fitting length is kept.
			int high = text.Length - 1;
			int bestLength = 0;
			while (low <= high)
			{
				int mid = (low + high) / 2;
				if (FormattedTextCache.GetFormattedText(text.Substring(0, mid + 1) + "...", fontSize, foreground, typeface).Width <= maxWidth)
				{
					bestLength = mid + 1;
					low = mid + 1;
				}
				else
				{
					high = mid - 1;
				}
			}

			// When no one-character prefix fits with the ellipsis, the bare "..." is returned; the
			// earlier check shows it fits maxWidth.
			if (bestLength <= 0)
			{
				return "...";
			}

			return text.Substring(0, bestLength) + "...";
		}

		/// <summary>
		/// Places a label span into the first row where it clears every existing span by a 5 px gap
		/// on both sides, and mutates rows by recording the span there.
		/// </summary>
		static int PlaceLabelInRow(double center, double width, List<List<(double start, double end)>> rows)
		{
			double start = center - width / 2;
			double end = center + width / 2;

			for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
			{
				bool overlaps = false;
				foreach (var (rowStart, rowEnd) in rows[rowIndex])
				{
					// Interval overlap test widened by 5 px; for example, spans 0–40 and 43–80
					// collide, because 43 < 45.
					if (start < rowEnd + 5 && end > rowStart - 5)
					{
						overlaps = true;
						break;
					}
				}

				if (!overlaps)
				{
					rows[rowIndex].Add((start, end));
					return rowIndex;
				}
			}

			// At most three rows; overflow goes into the last one
			if (rows.Count < 3)
			{
				rows.Add(new List<(double start, double end)> { (start, end) });
				return rows.Count - 1;
			}

			rows[rows.Count - 1].Add((start, end));
			return rows.Count - 1;
		}

		/// <summary>
		/// Registers the chart's styled and direct properties with their defaults, and builds its
		/// shared static dash styles, brush and colors.
		/// </summary>
		static CartesianChart()
		{
			HorizontalAxisProperty = AvaloniaProperty.Register<CartesianChart, ChartAxis?>("HorizontalAxis");
			VerticalAxisProperty = AvaloniaProperty.Register<CartesianChart, ChartAxis?>("VerticalAxis");
			SecondaryVerticalAxisProperty = AvaloniaProperty.Register<CartesianChart, ChartAxis?>("SecondaryVerticalAxis");
			DefaultDashStyle = new ImmutableDashStyle(new double[] { 4, 4 }, 0);
			CrosshairModeProperty = AvaloniaProperty.Register<CartesianChart, CrosshairMode>("CrosshairMode", CrosshairMode.None);
			CrosshairStrokeProperty = AvaloniaProperty.Register<CartesianChart, IBrush?>("CrosshairStroke");
			CrosshairStrokeThicknessProperty = AvaloniaProperty.Register<CartesianChart, double>("CrosshairStrokeThickness", 1);
			ShowCrosshairLabelsProperty = AvaloniaProperty.Register<CartesianChart, bool>("ShowCrosshairLabels", true);
			CrosshairLabelBackgroundProperty = AvaloniaProperty.Register<CartesianChart, IBrush?>("CrosshairLabelBackground");
			CrosshairLabelForegroundProperty = AvaloniaProperty.Register<CartesianChart, IBrush?>("CrosshairLabelForeground");
			CrosshairLabelFontSizeProperty = AvaloniaProperty.Register<CartesianChart, double>("CrosshairLabelFontSize", 10);
			CrosshairDashStyleProperty = AvaloniaProperty.Register<CartesianChart, DashStyle?>("CrosshairDashStyle");
			DefaultCrosshairDash = new ImmutableDashStyle(new double[] { 4, 4 }, 0);
			DefaultCrosshairBrush = new SolidColorBrush(Color.FromArgb(220, 60, 60, 60), 1);
			DefaultAxisColor = Color.Parse("#4CAF50");
			DefaultGridColor = Color.Parse("#F44336");
			DefaultSeriesColor = Color.Parse("#2196F3");
			TrackballModeProperty = AvaloniaProperty.Register<CartesianChart, TrackballMode>("TrackballMode", TrackballMode.None);
			TrackballDisplayModeProperty = AvaloniaProperty.Register<CartesianChart, TrackballDisplayMode>("TrackballDisplayMode", TrackballDisplayMode.FloatAllPoints);
			TrackballLineStrokeProperty = AvaloniaProperty.Register<CartesianChart, IBrush?>("TrackballLineStroke");
			TrackballLineStrokeThicknessProperty = AvaloniaProperty.Register<CartesianChart, double>("TrackballLineStrokeThickness", 1);
			TrackballDashStyle = new ImmutableDashStyle(new double[] { 6, 3 }, 0);
			IsZoomEnabledProperty = AvaloniaProperty.Register<CartesianChart, bool>("IsZoomEnabled", false);
			IsPanEnabledProperty = AvaloniaProperty.Register<CartesianChart, bool>("IsPanEnabled", false);
			ZoomModeProperty = AvaloniaProperty.Register<CartesianChart, ZoomMode>("ZoomMode", ZoomMode.XY);
			// Zoom sensitivity values pass through CoerceNonNegative before they are stored.
			ZoomSensitivityProperty = AvaloniaProperty.Register<CartesianChart, double>("ZoomSensitivity", 0.1, coerce: CoerceNonNegative);
			ShowRangeSelectorProperty = AvaloniaProperty.Register<CartesianChart, bool>("ShowRangeSelector", true);
			// Registered as a direct property with only a getter, so its value comes from the
			// CanGoBackZoom member.
			CanGoBackZoomProperty = AvaloniaProperty.RegisterDirect<CartesianChart, bool>("CanGoBackZoom", o => o.CanGoBackZoom);

			// Changes to each listed property invalidate the chart's visual, so it redraws without
			// an explicit call.
			AffectsRender<CartesianChart>(
				HorizontalAxisProperty,
				VerticalAxisProperty,
				SecondaryVerticalAxisProperty,
				ShowLegendProperty,
				LegendPositionProperty,
				LegendAlignmentProperty,
				ToggleSeriesVisibilityProperty,
				CrosshairModeProperty,
				CrosshairStrokeProperty,
				CrosshairStrokeThicknessProperty,
				ShowCrosshairLabelsProperty,
				CrosshairLabelBackgroundProperty,
				CrosshairLabelForegroundProperty,
				CrosshairLabelFontSizeProperty,
				CrosshairDashStyleProperty,
				TrackballModeProperty,
				TrackballDisplayModeProperty,
				TrackballLineStrokeProperty,
				TrackballLineStrokeThicknessProperty);
		}

		readonly AvaloniaList<ChartAnnotation> annotationItems = new();

        /// <summary>
        /// Occurrence counts per annotation, kept alongside annotationItems.
        /// </summary>
        readonly Dictionary<ChartAnnotation, int> annotationRefCounts = new();

        /// <summary>
        /// Backing list for the public Series property and for GetSeriesCore; its change events are
        /// hooked in the constructor.
        /// </summary>
        readonly AvaloniaList<CartesianSeries> Series2 = new();

        /// <summary>
        /// Counts how many times each indicator appears in TechnicalIndicators, so duplicates
        /// attach once and detach only on their last removal.
        /// </summary>
        readonly Dictionary<ChartTechnicalIndicator, int> technicalIndicatorRefCounts = new();

        readonly List<double> legendItemWidths = new();
        readonly List<double> legendItemHeights = new();
        readonly List<ChartLegendItem> legendItems = new();
        readonly List<ChartLegendItem> legendItemsSnapshot = new();
        readonly Dictionary<object, int> EmptyCategoryMap = new();

        internal readonly List<Point> seriesPoints = new();
        internal readonly List<Point> secondaryPoints = new();
        internal readonly List<Rect> segmentBounds = new();
        internal readonly List<Rect> columnBounds = new();
        internal readonly List<Rect> labelBounds = new();
        internal readonly List<Bucket> pointGroups = new();
        internal readonly List<PointInfo> renderItems = new();
        internal readonly Dictionary<(int, int), int> cellIndices = new();
        internal readonly Dictionary<string, object> RenderCache = new();
        internal readonly List<CartesianDataPointWithItem> dataPointsWithItems = new();
        readonly List<CartesianDataPoint> dataPointBuffer = new();
        readonly List<CartesianDataPointWithItem> dataPointWithItemBuffer = new();
        readonly HashSet<CartesianSeries> IndicatorTargetSeries = new();
        readonly Dictionary<object, double> StackedTotals = new();
        internal readonly Dictionary<object, double> stackedBases = new();
        internal readonly Dictionary<object, double> stackedTops = new();
        internal readonly Dictionary<object, double> groupOffsets = new();
        internal readonly Dictionary<int, double> columnWidths = new();
        readonly Dictionary<int, Point> activePointers = new();
        /// <summary>
        /// Each entry stores four nullable range values for one zoom step.
        /// </summary>
        readonly List<(double?, double?, double?, double?)> zoomHistory = new();

        public CartesianChart()
        {
            // Turns off clipping to bounds so chart content may draw past the control's bounds.
            ClipToBounds = false;
            // Both collections are subscribed at construction, so items added before the chart is
            // attached are still tracked.
            Series2.CollectionChanged += OnSeriesCollectionChanged!;
            TechnicalIndicators.CollectionChanged += OnTechnicalIndicatorsChanged!;

            SubscribeAnnotations();
        }

        void OnTechnicalIndicatorsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset events carry no OldItems, so the counts are rebuilt from the current
            // collection instead of being adjusted item by item.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                RebuildTechnicalIndicators();
                InvalidateLegendItems();
                RefreshAllIndicators();
                return;
            }

            // Old items are removed before new ones are added, so replacing an indicator with
            // itself leaves its count unchanged and re-sets its owner.
            if (e.OldItems != null)
            {
                foreach (ChartTechnicalIndicator indicator in e.OldItems)
                {
                    RemoveTechnicalIndicator(indicator);
                }
            }

            if (e.NewItems != null)
            {
                foreach (ChartTechnicalIndicator indicator in e.NewItems)
                {
                    AddTechnicalIndicator(indicator);
                }
            }

            InvalidateLegendItems();
            RefreshAllIndicators();
        }

        /// <summary>
        /// On the first occurrence this sets the owner chart and invalidates the indicator's data;
        /// further occurrences only raise the count.
        /// </summary>
        void AddTechnicalIndicator(ChartTechnicalIndicator indicator)
        {
            if (technicalIndicatorRefCounts.TryGetValue(indicator, out int count))
            {
                technicalIndicatorRefCounts[indicator] = count + 1;
                return;
            }

            technicalIndicatorRefCounts[indicator] = 1;
            indicator.OwnerChart = this;

            indicator.InvalidateData();
        }

        void RemoveTechnicalIndicator(ChartTechnicalIndicator indicator)
        {
            // Indicators that are not tracked are ignored, so extra removals do nothing.
            if (!technicalIndicatorRefCounts.TryGetValue(indicator, out int count))
            {
                return;
            }

            // When the last occurrence is removed, the entry is dropped and the indicator is
            // detached from the chart.
            if (count == 1)
            {
                technicalIndicatorRefCounts.Remove(indicator);
                indicator.OwnerChart = null;
                return;
            }

            technicalIndicatorRefCounts[indicator] = count - 1;
        }

        void RebuildTechnicalIndicators()
        {
            // Detaches every tracked indicator before clearing, so items that are no longer in the
            // collection lose their owner; AddTechnicalIndicator then reattaches the current ones
            // and counts duplicates again.
            foreach (var indicator in technicalIndicatorRefCounts.Keys)
            {
                indicator.OwnerChart = null;
            }

            technicalIndicatorRefCounts.Clear();

            foreach (var indicator in TechnicalIndicators)
            {
                AddTechnicalIndicator(indicator);
            }
        }
        
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new ChartAutomationPeer(this);
		}
        
        /// <summary>
        /// Raised when a series is added to the chart
        /// </summary>
        public event EventHandler<SeriesChangedEventArgs>? SeriesAdded;
        
        /// <summary>
        /// Raised when a series is removed from the chart
        /// </summary>
        public event EventHandler<SeriesChangedEventArgs>? SeriesRemoved;
        
        [Content]
        public AvaloniaList<CartesianSeries> Series => Series2;

        public AvaloniaList<ChartTechnicalIndicator> TechnicalIndicators { get; } = new();

        protected override IEnumerable<ChartSeries> GetSeriesCore()
        {
            return Series2;
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // Trackball and range selectors are set up after the base attach, on every attach, so
            // a chart that is detached and reattached gets a new trackball.
            InitializeTrackball();
            UpdateRangeSelectors();
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            // Disposes the trackball and clears the reference, so a detached chart keeps no
            // trackball alive.
            Trackball?.Dispose();
            Trackball = null;
        }
        
        void DrawAxisTitles(DrawingContext drawingContext, Rect plotArea, Rect bounds)
        {
            var typeface = GetAxisLabelTypeface(VerticalAxis!);

            // Vertical Axis Title (Left) - rotated -90°
            var verticalTitle = VerticalAxis?.Title;
            // A missing axis gives a null title, and the check stops before the axis is
            // dereferenced; the cast is only used to read visibility.
            if (!string.IsNullOrEmpty(verticalTitle) && ((Visual)VerticalAxis!).IsVisible)
            {
                // Brush falls back from the title foreground to the label foreground, then to the
                // chart's effective label color.
                var titleBrush = VerticalAxis.TitleForeground ?? VerticalAxis.LabelForeground ?? GetEffectiveLabelForeground();
                var titleFontSize = VerticalAxis.TitleFontSize;
                var formattedText = FormattedTextCache.GetFormattedText(verticalTitle, titleFontSize, titleBrush, typeface);
                var center = plotArea.Center;
                var titleX = 10d;
                var titleY = center.Y;

                // Rotates -90 degrees about (10, plot center Y), and the text is centered on that
                // point so it reads bottom-to-top along the left edge.
                using (drawingContext.PushTransform(
                    Matrix.CreateTranslation(-titleX, -titleY) *
                    Matrix.CreateRotation(-Math.PI / 2) *
                    Matrix.CreateTranslation(titleX, titleY)))
                {
                    var txt = new Point(titleX - (formattedText.Width / 2), titleY - (formattedText.Height / 2));
                    drawingContext.DrawText(formattedText, txt);
                }
            }

            // Horizontal Axis Title (Bottom) - no rotation
            var horizontalTitle = HorizontalAxis?.Title;
            if (!string.IsNullOrEmpty(horizontalTitle) && ((Visual)HorizontalAxis!).IsVisible)
            {
                var titleBrush = HorizontalAxis.TitleForeground ?? HorizontalAxis.LabelForeground ?? GetEffectiveLabelForeground();
                var titleFontSize = HorizontalAxis.TitleFontSize;
                var formattedText = FormattedTextCache.GetFormattedText(horizontalTitle, titleFontSize, titleBrush, GetAxisLabelTypeface(HorizontalAxis!));
                var titleX = plotArea.Center.X;

                // Vertically center in the bottom edge strip
                var titleY = bounds.Height - 10;

                var txt = new Point(titleX - (formattedText.Width / 2), titleY - (formattedText.Height / 2));
                drawingContext.DrawText(formattedText, txt);
            }

            // Secondary Vertical Axis Title (Right) - rotated 90°
            var secondaryVerticalTitle = SecondaryVerticalAxis?.Title;
            if (!string.IsNullOrEmpty(secondaryVerticalTitle) && ((Visual)SecondaryVerticalAxis!).IsVisible)
            {
                var titleBrush = SecondaryVerticalAxis.TitleForeground ?? SecondaryVerticalAxis.LabelForeground ?? GetEffectiveLabelForeground();
                var titleFontSize = SecondaryVerticalAxis.TitleFontSize;
                var formattedText = FormattedTextCache.GetFormattedText(secondaryVerticalTitle, titleFontSize, titleBrush, GetAxisLabelTypeface(SecondaryVerticalAxis!));
                // Anchored 10 px in from the right edge; a right-side legend pushes it a further
                // 80 px left.
                var titleX = bounds.Width - 10;

                // Position closer to text if legend is on the right
                if (ShowLegend && LegendPosition == LegendPosition.Right)
                {
                    titleX -= 80;
                }

                // Vertically center in the plot area
                var titleY = plotArea.Center.Y;

                // Rotates +90 degrees about the anchor, so the text reads top-to-bottom beside the
                // secondary axis.
                using (drawingContext.PushTransform(
                    Matrix.CreateTranslation(-titleX, -titleY) *
                    Matrix.CreateRotation(Math.PI / 2) *
                    Matrix.CreateTranslation(titleX, titleY)))
                {
                    var txt = new Point(titleX - (formattedText.Width / 2), titleY - (formattedText.Height / 2));
                    drawingContext.DrawText(formattedText, txt);
                }
            }
        }

		/// <summary>
		/// Formats numerical values with precision based on the current value spacing to reduce clutter.
		/// </summary>
		/// <param name="value">The value to format</param>
		/// <param name="currentValueSpacing">Current spacing between values for adaptive precision</param>
		/// <returns>Formatted string representation of the value</returns>
		string FormatAxisValue(double value, double currentValueSpacing)
		{
			// Non-finite, zero or negative spacing falls back to five significant digits.
			if (!double.IsFinite(currentValueSpacing) || currentValueSpacing <= 0)
			{
				return value.ToString("G5");
			}

			// Spacing below 1e-6 also uses G5 rather than a long fixed-decimal string.
			if (currentValueSpacing < 1e-6)
			{
				return value.ToString("G5");
			}

			if (currentValueSpacing < 1)
			{
				// Uses enough decimals to tell neighbouring values apart; for example, spacing
				// 0.05 gives log10(20) ≈ 1.30, which rounds up to 2, so "F2".
				int decimals = Math.Max(0, (int)Math.Ceiling(Math.Log10(1 / currentValueSpacing)));
				decimals = Math.Min(decimals, 10);
				return value.ToString("F" + decimals.ToString());
			}

			// Spacing from 1 up to under 10 uses one decimal with group separators; for example,
			// spacing 5 gives "1,234.5" in cultures that use commas.
			if (currentValueSpacing < 10)
			{
				return value.ToString("N1");
			}

			// Spacing of 10 or more shows whole numbers with group separators.
			return value.ToString("N0");
		}
    }
}
