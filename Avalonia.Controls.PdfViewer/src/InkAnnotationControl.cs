using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Controls.Pdf.Core;

/// <summary>
/// Control that renders ink annotation paths with the annotation color and stroke width.
/// In its simple form it draws a polyline of accumulated screen points. In world-perspective
/// form it maps page points to device points, scales them from the original bounds to the
/// target bounds and rotates them around the target bounds' center, giving real-time
/// feedback during a drag.
/// </summary>
internal sealed class InkAnnotationControl : Control {
	private readonly List<Point> _points = new();

	private List<List<Point>>? _transformedPerspectivePaths;
	private Rect _activeOriginalWorldAABB;
	private Rect _activeTransformedWorldAABB;
	private bool _showRubberBand;
	private double _rotationRadians;
	private Pen? _pen;

	public InkAnnotationControl() {
		// The overlay must never take pointer input from the page below it.
		IsHitTestVisible = false;
	}

	/// <summary>
	/// World-perspective constructor. Pre-transforms the source points through the page's
	/// page→device mapping. Drag feedback is driven by <see cref="SetTargetBounds"/> and
	/// <see cref="SetRotation"/> after construction.
	/// </summary>
	public InkAnnotationControl(
		IReadOnlyList<IReadOnlyList<FloatExtent>> sourcePaths,
		PdfiumPage page,
		double scale,
		Rect originalWorldAABB
	) {
		IsHitTestVisible = false;
		// Stays fixed for the control's lifetime; each drag frame scales from these bounds.
		this._activeOriginalWorldAABB = originalWorldAABB;

		_transformedPerspectivePaths = new List<List<Point>>(sourcePaths.Count);
		foreach (var path in sourcePaths) {
			var transformedPath = new List<Point>(path.Count);
			foreach (var pt in path) {
				// Points are mapped to device space once here so Render only has to scale and
				// rotate them.
				var (sx, sy) = page.PageToDevicePoint(pt.Width, pt.Height, scale);
				transformedPath.Add(new Point(sx, sy));
			}
			_transformedPerspectivePaths.Add(transformedPath);
		}
	}

	/// <summary>Configures the ink stroke style used by subsequent Render calls.</summary>
	public void SetPen(PdfAnnotationColor? color, double lineWidth) {
		// A null color leaves any earlier pen in place, and without a pen Render draws nothing.
		if (color is { } c) {
			_pen = new Pen(
				new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B), 1.0),
				lineWidth,
				dashStyle: null,
				lineCap: PenLineCap.Flat,
				lineJoin: PenLineJoin.Miter,
				miterLimit: 10
			);
		}
	}

	/// <summary>Appends a screen point to the ink path accumulator. Invalidates the visual to trigger re-render.</summary>
	public void AddPoint(Point point) {
		this._points.Add(point);
		InvalidateVisual();
	}

	/// <summary>
	/// Sets the bounds the world-perspective paths are scaled into, relative to the original bounds.
	/// </summary>
	public void SetTargetBounds(Rect scaledWorldAABB) {
		this._activeTransformedWorldAABB = scaledWorldAABB;
		// World-perspective paths stay hidden until the first target bounds arrive, because before
		// that the target rect is empty and would squash the stroke.
		this._showRubberBand = true;
		InvalidateVisual();
	}

	/// <summary>Sets the rotation applied around the center of the target bounds.</summary>
	public void SetRotation(double rotationRadians) {
		this._rotationRadians = rotationRadians;
		InvalidateVisual();
	}

	public override void Render(DrawingContext context) {
		if (this._pen == null) {
			return;
		}

		// The constructor decides the mode: only the world-perspective constructor sets these
		// paths, so AddPoint has no effect in that mode.
		if (this._transformedPerspectivePaths is not null) {
			RenderWorldPerspective(context);
		}
		else {
			RenderLegacy(context);
		}
	}

	private void RenderLegacy(DrawingContext context) {
		// A single point would make a figure with no segments.
		if (_points.Count < 2) {
			return;
		}

		var geometry = new StreamGeometry();
		using (var ctx = geometry.Open()) {
			ctx.BeginFigure(_points[0], isFilled: false);
			for (int i = 1; i < _points.Count; i++) {
				ctx.LineTo(_points[i]);
			}
			ctx.EndFigure(isClosed: false);
		}

		context.DrawGeometry(null, _pen, geometry);
	}

	private void RenderWorldPerspective(DrawingContext context) {
		if (!_showRubberBand || _transformedPerspectivePaths!.Count == 0) {
			return;
		}

		var sourceWidth = _activeOriginalWorldAABB.Width;
		var sourceHeight = _activeOriginalWorldAABB.Height;
		// Degenerate source bounds, such as a horizontal stroke of height 0, would make the scale
		// infinite.
		if (sourceWidth < 0.1 || sourceHeight < 0.1) {
			return;
		}

		// Width and height scale separately, so a resize need not keep the aspect ratio. For
		// example, 100 to 150 gives 1.5.
		var scaleX = _activeTransformedWorldAABB.Width / sourceWidth;
		var scaleY = _activeTransformedWorldAABB.Height / sourceHeight;

		// Rotate around the center of the transformed world AABB
		using var rotationDisposable = BeginRotation(context, _activeTransformedWorldAABB.Center, _rotationRadians);

		foreach (var path in _transformedPerspectivePaths) {
			if (path.Count < 2) {
				continue;
			}
			var geometry = new StreamGeometry();
			using (var ctx = geometry.Open()) {
				var first = ScalePoint(path[0], scaleX, scaleY);
				ctx.BeginFigure(first, isFilled: false);
				for (int i = 1; i < path.Count; i++) {
					ctx.LineTo(ScalePoint(path[i], scaleX, scaleY));
				}
				ctx.EndFigure(isClosed: false);
			}
			context.DrawGeometry(null, _pen, geometry);
		}
	}

	private static IDisposable? BeginRotation(DrawingContext context, Point pivot, double angle) {
		// Angles under a thousandth of a radian skip the transform; `using` on a null result does
		// nothing.
		if (Math.Abs(angle) < 0.001) {
			return null;
		}
		// Moves the pivot to the origin, rotates, then moves it back, so the turn is about the
		// pivot and not the control's origin.
		return context.PushTransform(
			Matrix.CreateTranslation(-pivot.X, -pivot.Y)
			* Matrix.CreateRotation(angle)
			* Matrix.CreateTranslation(pivot.X, pivot.Y)
		);
	}

	private Point ScalePoint(Point p, double scaleX, double scaleY) {
		// Maps relative to the bounds' top-left corner. For example, original X 10, point X 30,
		// scale 2 and target X 50 give 50 + 20 × 2 = 90.
		var worldX = _activeTransformedWorldAABB.X + (p.X - this._activeOriginalWorldAABB.X) * scaleX;
		var worldY = _activeTransformedWorldAABB.Y + (p.Y - this._activeOriginalWorldAABB.Y) * scaleY;
		return new Point(worldX, worldY);
	}
}
