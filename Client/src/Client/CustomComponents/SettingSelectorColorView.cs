using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.CustomComponents;

/// <summary>
/// Settings row that shows a colour as a filled circle swatch.
/// </summary>
public class SettingSelectorColorView : BaseSettingView
{
    protected override int LayoutResourceId => Resource.Layout.SettingSelectorColorView;

    private ImageView imageView;

    public SettingSelectorColorView(Context context) : base(context)
    {
        InitView();
    }

    public SettingSelectorColorView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InitView();
    }

    public SettingSelectorColorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        InitView();
    }

    public SettingSelectorColorView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        InitView();
    }

    /// <summary>
    /// Builds a new bitmap for every call, so the swatch reflects the latest colour at once.
    /// </summary>
    public void SetColor(Color value)
    {
        imageView.SetImageDrawable(CreateCircle(value));
        imageView.Invalidate();
    }

    protected override void InitView()
    {
        base.InitView();
        imageView = FindViewById<ImageView>(Resource.Id.ivColor);
    }

    /// <summary>
    /// The bitmap is 32 dp square and the circle has centre and radius of 16 dp, so it fills the
    /// bitmap edge to edge; with a scale factor of 2 that is a 64 by 64 pixel bitmap holding a
    /// circle of radius 32.
    /// </summary>
    private static Drawable CreateCircle(Color color)
    {
        var bitmap = Bitmap.CreateBitmap((int)(32 * DpiManager.ScaleFactor), (int)(32 * DpiManager.ScaleFactor),
            Bitmap.Config.Argb8888);
        var canvas = new Canvas(bitmap);
        var paint = new Paint
        {
            Color = color,
            AntiAlias = true
        };

        canvas.DrawCircle((int)(16 * DpiManager.ScaleFactor), (int)(16 * DpiManager.ScaleFactor),
            (int)(16 * DpiManager.ScaleFactor),
            paint);
        return new BitmapDrawable(bitmap);
    }
}
