using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using _Microsoft.Android.Resource.Designer;

namespace Client.CustomComponents
{
    /// <summary>
    /// Rounded banner whose fill, stroke and side stripe colors follow the message type.
    /// </summary>
    public class HeaderWarningView : LinearLayout
    {
        public enum MessageType
        {
            Warning,
            Error,
            Info,
            Success
        }

        private TextView lblMessage;
        private ViewGroup mainView;

        public HeaderWarningView(Context context)
            : base(context)
        {
            InitView();
        }

        public HeaderWarningView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitView();
        }

        public HeaderWarningView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            InitView();
        }

        public HeaderWarningView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            InitView();
        }

        public void SetMessage(string message)
        {
            lblMessage.Text = message;
        }

        public void SetMessageType(MessageType messageType)
        {
            // The warning colors are the defaults for any value the switch does not handle.
            var fillColorResourceId = Resource.Color.header_warning_background;
            var stripeAndStrokeColorResourceId = Resource.Color.header_warning_border;

            switch (messageType)
            {
                case MessageType.Warning:
                    fillColorResourceId = Resource.Color.header_warning_background;
                    stripeAndStrokeColorResourceId = Resource.Color.header_warning_border;

                    break;
                case MessageType.Info:
                    fillColorResourceId = Resource.Color.header_info_background;
                    stripeAndStrokeColorResourceId = Resource.Color.header_info_border;

                    break;
                case MessageType.Error:
                    fillColorResourceId = Resource.Color.header_error_background;
                    stripeAndStrokeColorResourceId = Resource.Color.header_error_border;

                    break;
                case MessageType.Success:
                    fillColorResourceId = Resource.Color.header_success_background;
                    stripeAndStrokeColorResourceId = Resource.Color.header_success_border;

                    break;
            }

            ChangeBackgroundWithStripeAndColors(mainView, fillColorResourceId, stripeAndStrokeColorResourceId);
        }

        protected virtual void InitView()
        {
            LayoutInflater.From(Context).Inflate(Resource.Layout.HeaderWarningView, this, true);

            lblMessage = FindViewById<TextView>(Resource.Id.lblMessage);
            mainView = FindViewById<ViewGroup>(Resource.Id.mainView);
        }

        private void ChangeBackgroundWithStripeAndColors(ViewGroup viewGroup, int fillColorResourceId,
            int stripeAndStrokeColorResourceId)
        {
            // Mutate gives this view its own copy of the drawable, so changing its colors does not
            // change other banners built from the same resource.
            var drawable = (LayerDrawable) ContextCompat
                .GetDrawable(Context, Resource.Drawable.header_warning_rounded).Mutate();

            // Layer 0 is the filled shape with a 2px stroke. Layer 1 is the stripe, painted in the
            // stroke color.
            var topLeftShape = (GradientDrawable) drawable.GetDrawable(0);
            var stripeAndStroke = Resources.GetColor(stripeAndStrokeColorResourceId);

            topLeftShape.SetColor(Resources.GetColor(fillColorResourceId));
            topLeftShape.SetStroke(2, stripeAndStroke);

            var bottomRightShape = (GradientDrawable) drawable.GetDrawable(1);
            bottomRightShape.SetColor(stripeAndStroke);

            viewGroup.SetBackgroundDrawable(drawable);
        }
    }
}
