/*
 * A spinner control with an extra browse image button beside it. The base constructor wires the
 * spinner first; then this class's InitView finds the button and sets its icon. Click handling is
 * left to callers through ButBrowse.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using RemoteDesktopManager.Helpers;
using System;

namespace Client.CustomComponents
{
    public class DaldevelSpinnerBrowse : DaldevelSpinner
    {
        private ImageButton butBrowse;

        public DaldevelSpinnerBrowse(Context context) : base(context)
        {
            InitView(context, null);
        }

        public DaldevelSpinnerBrowse(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelSpinnerBrowse(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelSpinnerBrowse(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelSpinnerBrowse(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        /// <summary>
        /// Exposed so callers can attach their own click handler; this class attaches none.
        /// </summary>
        public ImageButton ButBrowse => butBrowse;

        protected override int LayoutResourceId => Resource.Layout.DaldevelSpinnerBrowse;

        private void InitView(Context context, IAttributeSet attrs)
        {
            // Used without a null check, so a view with this id must exist; DaldevelSpinner's own
            // InitView has already run, because base constructors run first.
            butBrowse = FindViewById<ImageButton>(Resource.Id.butBrowse);
            butBrowse.DarkThemeSetImageDrawable(Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgMediumImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.More));
        }
    }
}
