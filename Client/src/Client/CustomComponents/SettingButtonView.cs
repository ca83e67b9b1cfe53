using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using _Microsoft.Android.Resource.Designer;

namespace Client.CustomComponents
{
    /// <summary>
    /// Settings row drawn fully rounded on its own, not as part of a grouped list.
    /// </summary>
    public class SettingButtonView : BaseSettingView
    {
        public SettingButtonView(Context context)
            : base(context)
        {
            InitView();
        }

        public SettingButtonView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitView();
        }

        public SettingButtonView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            InitView();
        }

        public SettingButtonView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            InitView();
        }

        public override bool FullRounded => true;
        protected override int LayoutResourceId => Resource.Layout.SettingButtonView;
    }
}
