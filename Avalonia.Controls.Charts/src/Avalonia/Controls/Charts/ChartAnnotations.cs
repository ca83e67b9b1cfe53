/*
 * Draws annotations over a cartesian plot in data coordinates. An abstract base holds the shared
 * Avalonia styled properties and declares Render. Each subclass implements Render by mapping its
 * data values to pixels through the render context's DataXToPixel and DataYToPixel and drawing on
 * the DrawingContext. Labels use a default typeface and take their brush from Foreground, falling
 * back to Stroke and then gray. Pens and formatted text come from PenCache and FormattedTextCache,
 * except the rectangle's pen, which is built on each call.
 */
using System;
using Avalonia;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Annotations are AvaloniaObjects rather than controls, so they take part in no layout. Render
    /// is protected internal, so only subclasses and code in this assembly can draw them.
    /// </summary>
    public abstract class ChartAnnotation : AvaloniaObject
    {
        /// <summary>
        /// Properties registered on the base type apply to every subclass. The defaults are
        /// visible, a gray stroke of thickness 1.0, opacity 1.0 and a font size of 12.
        /// </summary>
        public static readonly StyledProperty<bool> IsVisibleProperty = AvaloniaProperty.Register<ChartAnnotation, bool>("IsVisible", true);

        public static readonly StyledProperty<IBrush> StrokeProperty = AvaloniaProperty.Register<ChartAnnotation, IBrush>("Stroke", Brushes.Gray);

        public static readonly StyledProperty<double> StrokeThicknessProperty = AvaloniaProperty.Register<ChartAnnotation, double>("StrokeThickness", 1.0);

        public static readonly StyledProperty<double> OpacityProperty = AvaloniaProperty.Register<ChartAnnotation, double>("Opacity", 1.0);

        /// <summary>
        /// Foreground defaults to null, which makes labels fall back to Stroke and then
        /// Brushes.Gray.
        /// </summary>
        public static readonly StyledProperty<IBrush?> ForegroundProperty = AvaloniaProperty.Register<ChartAnnotation, IBrush?>("Foreground");

        public static readonly StyledProperty<double> FontSizeProperty = AvaloniaProperty.Register<ChartAnnotation, double>("FontSize", 12.0);

        /// <summary>
        /// Creates a new Typeface with the default family and normal style, weight and stretch on
        /// every read.
        /// </summary>
        protected static Typeface DefaultTypeface => new Typeface(FontFamily.Default, FontStyle.Normal, FontWeight.Normal, FontStretch.Normal);

        public bool IsVisible
        {
            get
            {
                return GetValue(IsVisibleProperty);
            }
            set
            {
                SetValue(IsVisibleProperty, value);
            }
        }

        public IBrush Stroke
        {
            get
            {
                return GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        public double StrokeThickness
        {
            get
            {
                return GetValue(StrokeThicknessProperty);
            }
            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }

        public double Opacity
        {
            get
            {
                return GetValue(OpacityProperty);
            }
            set
            {
                SetValue(OpacityProperty, value);
            }
        }

        public IBrush? Foreground
        {
            get
            {
                return GetValue(ForegroundProperty);
            }
            set
            {
                SetValue(ForegroundProperty, value);
            }
        }

        public double FontSize
        {
            get
            {
                return GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        /// <summary>
        /// The base returns false, and the three annotation classes below keep that value.
        /// </summary>
        public virtual bool IsBandAnnotation => false;

        protected ChartAnnotation()
        {
        }

        /// <summary>
        /// Implementations draw in pixel space. renderContext supplies the data-to-pixel mapping
        /// and, as LineAnnotation uses it, the ChartArea rectangle.
        /// </summary>
        protected internal abstract void Render(DrawingContext context, CartesianAnnotationRenderContext renderContext);
    }

    /// <summary>
    /// Draws an ellipse centered at (X, Y) with radii in data units, so its pixel size follows the
    /// axis scales. The defaults, RadiusX 0.25 and RadiusY 10, are data units too.
    /// </summary>
    public class EllipseAnnotation : ChartAnnotation
    {
        public static readonly StyledProperty<double> XProperty = AvaloniaProperty.Register<EllipseAnnotation, double>("X", 0.0);

        public static readonly StyledProperty<double> YProperty = AvaloniaProperty.Register<EllipseAnnotation, double>("Y", 0.0);

        public static readonly StyledProperty<double> RadiusXProperty = AvaloniaProperty.Register<EllipseAnnotation, double>("RadiusX", 0.25);

        public static readonly StyledProperty<double> RadiusYProperty = AvaloniaProperty.Register<EllipseAnnotation, double>("RadiusY", 10.0);

        public static readonly StyledProperty<IBrush?> FillProperty = AvaloniaProperty.Register<EllipseAnnotation, IBrush?>("Fill");

        public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<EllipseAnnotation, string?>("Label");

        public double X
        {
            get
            {
                return GetValue(XProperty);
            }
            set
            {
                SetValue(XProperty, value);
            }
        }

        public double Y
        {
            get
            {
                return GetValue(YProperty);
            }
            set
            {
                SetValue(YProperty, value);
            }
        }

        public double RadiusX
        {
            get
            {
                return GetValue(RadiusXProperty);
            }
            set
            {
                SetValue(RadiusXProperty, value);
            }
        }

        public double RadiusY
        {
            get
            {
                return GetValue(RadiusYProperty);
            }
            set
            {
                SetValue(RadiusYProperty, value);
            }
        }

        public IBrush? Fill
        {
            get
            {
                return GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        public string? Label
        {
            get
            {
                return GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        /// <summary>
        /// Each pixel radius comes from mapping both ends of the diameter and halving the absolute
        /// distance, which stays positive on inverted axes. Example: with 40 pixels per X unit,
        /// RadiusX 0.25 spans 0.5 units, or 20 pixels, giving a pixel radius of 10.
        /// </summary>
        protected internal override void Render(DrawingContext context, CartesianAnnotationRenderContext renderContext)
        {
            if (IsVisible)
            {
                double centerX = renderContext.DataXToPixel(X);
                double centerY = renderContext.DataYToPixel(Y);
                double radiusX = Math.Abs(renderContext.DataXToPixel(X + RadiusX) - renderContext.DataXToPixel(X - RadiusX)) / 2.0;
                double radiusY = Math.Abs(renderContext.DataYToPixel(Y + RadiusY) - renderContext.DataYToPixel(Y - RadiusY)) / 2.0;
                // A thickness of zero or less gives a null pen, so only the fill is drawn; a null
                // Fill leaves the interior unpainted.
                Pen pen = ((StrokeThickness > 0.0) ? PenCache.GetPen(Stroke, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter) : null);
                EllipseGeometry geometry = new EllipseGeometry(new Rect(centerX - radiusX, centerY - radiusY, radiusX * 2.0, radiusY * 2.0));
                context.DrawGeometry(Fill, pen, geometry);
                // The label is centered on the ellipse by offsetting half the text's measured
                // width and height.
                if (!string.IsNullOrEmpty(Label))
                {
                    string label = Label;
                    double fontSize = FontSize;
                    IBrush brush;
                    // The label brush is Foreground, else Stroke, else gray when Stroke is null
                    // too.
                    if ((brush = Foreground) == null)
                    {
                        brush = Stroke ?? Brushes.Gray;
                    }

                    FormattedText formattedText = FormattedTextCache.GetFormattedText(label, fontSize, brush, ChartAnnotation.DefaultTypeface);
                    context.DrawText(formattedText, new Point(centerX - formattedText.Width / 2.0, centerY - formattedText.Height / 2.0));
                }
            }
        }
    }

    /// <summary>
    /// Draws a line across the whole plot area at one data value: Horizontal places it at a Y
    /// value, Vertical at an X value.
    /// </summary>
    public class LineAnnotation : ChartAnnotation
    {
        public static readonly StyledProperty<double> ValueProperty = AvaloniaProperty.Register<LineAnnotation, double>("Value", 0.0);

        public static readonly StyledProperty<Orientation> OrientationProperty = AvaloniaProperty.Register<LineAnnotation, Orientation>("Orientation", Avalonia.Layout.Orientation.Horizontal);

        public static readonly StyledProperty<DashStyle?> DashStyleProperty = AvaloniaProperty.Register<LineAnnotation, DashStyle?>("DashStyle");

        public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<LineAnnotation, string?>("Label");

        public double Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public Orientation Orientation
        {
            get
            {
                return GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        public DashStyle? DashStyle
        {
            get
            {
                return GetValue(DashStyleProperty);
            }
            set
            {
                SetValue(DashStyleProperty, value);
            }
        }

        public string? Label
        {
            get
            {
                return GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        protected internal override void Render(DrawingContext context, CartesianAnnotationRenderContext renderContext)
        {
            if (IsVisible)
            {
                // Here the pen is requested even when StrokeThickness is zero, and it carries the
                // optional DashStyle.
                Pen pen = PenCache.GetPen(Stroke, StrokeThickness, DashStyle, PenLineCap.Flat, PenLineJoin.Miter);
                Rect chartArea = renderContext.ChartArea;
                if (Orientation == Avalonia.Layout.Orientation.Horizontal)
                {
                    double lineY = renderContext.DataYToPixel(Value);
                    // The inclusive check skips values that map outside ChartArea, so an off-scale
                    // line draws nothing, label included.
                    if (lineY >= chartArea.Top && lineY <= chartArea.Bottom)
                    {
                        context.DrawLine(pen, new Point(chartArea.Left, lineY), new Point(chartArea.Right, lineY));
                        if (!string.IsNullOrEmpty(Label))
                        {
                            string label = Label;
                            double fontSize = FontSize;
                            IBrush brush;
                            if ((brush = Foreground) == null)
                            {
                                brush = Stroke ?? Brushes.Gray;
                            }

                            FormattedText formattedText = FormattedTextCache.GetFormattedText(label, fontSize, brush, ChartAnnotation.DefaultTypeface);
                            // The label is right-aligned 4 pixels inside the plot's right edge and
                            // sits 2 pixels above the line. Example: with ChartArea.Right 500,
                            // text 60 by 14 and lineY 200, the origin is (436, 184).
                            context.DrawText(formattedText, new Point(chartArea.Right - formattedText.Width - 4.0, lineY - formattedText.Height - 2.0));
                        }
                    }
                }
                else
                {
                    double lineX = renderContext.DataXToPixel(Value);
                    if (lineX >= chartArea.Left && lineX <= chartArea.Right)
                    {
                        context.DrawLine(pen, new Point(lineX, chartArea.Top), new Point(lineX, chartArea.Bottom));
                        if (!string.IsNullOrEmpty(Label))
                        {
                            string label = Label;
                            double fontSize = FontSize;
                            IBrush brush;
                            if ((brush = Foreground) == null)
                            {
                                brush = Stroke ?? Brushes.Gray;
                            }

                            FormattedText formattedText = FormattedTextCache.GetFormattedText(label, fontSize, brush, ChartAnnotation.DefaultTypeface);
                            // Vertical labels start 4 pixels right of the line and 2 pixels below
                            // the plot's top edge.
                            context.DrawText(formattedText, new Point(lineX + 4.0, chartArea.Top + 2.0));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spans from (X, Y) to (X + Width, Y + Height) in data units; the defaults are Width 0.5 and
    /// Height 10.
    /// </summary>
    public class RectangleAnnotation : ChartAnnotation
    {
        public static readonly StyledProperty<double> XProperty = AvaloniaProperty.Register<RectangleAnnotation, double>("X", 0.0);

        public static readonly StyledProperty<double> YProperty = AvaloniaProperty.Register<RectangleAnnotation, double>("Y", 0.0);

        public static readonly StyledProperty<double> WidthProperty = AvaloniaProperty.Register<RectangleAnnotation, double>("Width", 0.5);

        public static readonly StyledProperty<double> HeightProperty = AvaloniaProperty.Register<RectangleAnnotation, double>("Height", 10.0);

        public static readonly StyledProperty<IBrush?> FillProperty = AvaloniaProperty.Register<RectangleAnnotation, IBrush?>("Fill");

        public static readonly StyledProperty<CornerRadius> CornerRadiusProperty = AvaloniaProperty.Register<RectangleAnnotation, CornerRadius>("CornerRadius", new CornerRadius(0.0));

        public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<RectangleAnnotation, string?>("Label");

        public double X
        {
            get
            {
                return GetValue(XProperty);
            }
            set
            {
                SetValue(XProperty, value);
            }
        }

        public double Y
        {
            get
            {
                return GetValue(YProperty);
            }
            set
            {
                SetValue(YProperty, value);
            }
        }

        public double Width
        {
            get
            {
                return GetValue(WidthProperty);
            }
            set
            {
                SetValue(WidthProperty, value);
            }
        }

        public double Height
        {
            get
            {
                return GetValue(HeightProperty);
            }
            set
            {
                SetValue(HeightProperty, value);
            }
        }

        public IBrush? Fill
        {
            get
            {
                return GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        public CornerRadius CornerRadius
        {
            get
            {
                return GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public string? Label
        {
            get
            {
                return GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        protected internal override void Render(DrawingContext context, CartesianAnnotationRenderContext renderContext)
        {
            if (IsVisible)
            {
                // Both corners are mapped separately, and pairing Min with Max rebuilds a
                // rectangle of positive size, so negative Width or Height and an inverted Y axis
                // still work. Example: Y 0 and Height 10 mapping to pixels 300 and 200 give a top
                // of 200 and a height of 100.
                double startX = renderContext.DataXToPixel(X);
                double endX = renderContext.DataXToPixel(X + Width);
                double startY = renderContext.DataYToPixel(Y);
                double endY = renderContext.DataYToPixel(Y + Height);
                Rect rect = new Rect(new Point(Math.Min(startX, endX), Math.Min(startY, endY)), new Point(Math.Max(startX, endX), Math.Max(startY, endY)));
                // The pen is constructed on every render, and a thickness of zero or less means no
                // outline.
                Pen pen = ((StrokeThickness > 0.0) ? new Pen(Stroke, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter) : null);
                // CornerRadius applies in pixels, because the rectangle has already been mapped to
                // pixel space.
                context.DrawRectangle(Fill, pen, new RoundedRect(rect, CornerRadius));
                if (!string.IsNullOrEmpty(Label))
                {
                    string label = Label;
                    double fontSize = FontSize;
                    IBrush brush;
                    if ((brush = Foreground) == null)
                    {
                        brush = Stroke ?? Brushes.Gray;
                    }

                    FormattedText formattedText = FormattedTextCache.GetFormattedText(label, fontSize, brush, ChartAnnotation.DefaultTypeface);
                    // The label is centered on the pixel rectangle, not on the data point (X, Y).
                    context.DrawText(formattedText, new Point(rect.Center.X - formattedText.Width / 2.0, rect.Center.Y - formattedText.Height / 2.0));
                }
            }
        }
    }
}
