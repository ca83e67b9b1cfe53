/*
 * Draws a rectangle with slightly rounded corners, filled with one color that starts as
 * password_quality_color_none. Every constructor loads that color and also sets it as the view's
 * plain background. SetCustomBackgroundColor later changes only the drawn fill and calls
 * Invalidate so OnDraw repaints with it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Client.CustomComponents
{
    public class DaldevelPasswordQualityRectangleView : View
    {
        private Color backgroundColor;

        public DaldevelPasswordQualityRectangleView(Context context) : base(context)
        {
            this.backgroundColor = context.Resources.GetColor(Resource.Color.password_quality_color_none);
            Initialize();
        }

        public DaldevelPasswordQualityRectangleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.backgroundColor = context.Resources.GetColor(Resource.Color.password_quality_color_none);
            Initialize();
        }

        public DaldevelPasswordQualityRectangleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.backgroundColor = context.Resources.GetColor(Resource.Color.password_quality_color_none);
            Initialize();
        }

        public void SetCustomBackgroundColor(Color color)
        {
            backgroundColor = color;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Create a Paint object
            Paint paint = new Paint
            {
                AntiAlias = true,
                Color = backgroundColor
            };

            // Draw the rectangle with rounded corners
            var rect = new RectF(0, 0, this.Width, this.Height);
            // DrawRoundRect takes radii in pixels, so the corners stay 2 px at any screen density,
            // and the RectF spans the whole view.
            int cornerRadius = 2;
            canvas.DrawRoundRect(rect, cornerRadius, cornerRadius, paint);
        }

        private void Initialize()
        {
            // Only this initial color goes to the view background; later fills from
            // SetCustomBackgroundColor are painted over it by OnDraw.
            SetBackgroundColor(backgroundColor);
        }
    }
}
