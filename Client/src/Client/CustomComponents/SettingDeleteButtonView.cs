using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Managers;
using _Microsoft.Android.Resource.Designer;

namespace Client.CustomComponents
{
    /// <summary>
    /// Settings row with a red cross icon for delete actions. The layout and icon are set in
    /// InitView.
    /// </summary>
    public class SettingDeleteButtonView : BaseSettingView
    {
        public SettingDeleteButtonView(Context context)
            : base(context)
        {
            InitView();
        }

        public SettingDeleteButtonView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitView();
        }

        public SettingDeleteButtonView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            InitView();
        }

        public SettingDeleteButtonView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            InitView();
        }

        protected override int LayoutResourceId => Resource.Layout.SettingDeleteButtonView;

        protected override void InitView()
        {
            // The base must run first, since it sets up lblLabel used below.
            base.InitView();

            var ivConnectionImage = FindViewById<ImageView>(Resource.Id.ivConnectionImage);
            ivConnectionImage.SetImageDrawable(ImageResources.GetSvgImage(SvgNames.Cross, ImagePaletteType.Red));
            // Uses the default typeface and drops any style the base or the layout gave the label.
            lblLabel.Typeface = Typeface.Default;
        }
    }
}
