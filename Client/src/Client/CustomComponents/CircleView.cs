/*
 * A SkiaSharp canvas view that clears to transparent and fills a circle in Color, centred in the
 * view, on every paint pass.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using SkiaSharp.Views.Android;

namespace Client.CustomComponents;

public class CircleView : SKCanvasView
{
    public CircleView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    /// <summary>
    /// The XML-inflated constructor leaves Color unset, so only this one gives it a value.
    /// </summary>
    public CircleView(Color color, Context context) : base(context)
    {
        Color = color;
    }

    public Color Color { get; set; }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);

        var canvas = e.Surface.Canvas;
        canvas.Clear(SkiaSharp.SKColors.Transparent);

        using var paint = new SkiaSharp.SKPaint
        {
            Style = SkiaSharp.SKPaintStyle.Fill,
            Color = Color.ToSKColor()
        };
        // The radius comes from the height alone. A 100x60 surface draws centre (50,30) with
        // radius 30. When the width is less than the height, the circle spills past the sides.
        canvas.DrawCircle(e.Info.Width * 0.5f, e.Info.Height * 0.5f, (e.Info.Height * 0.5f), paint);
    }
}
