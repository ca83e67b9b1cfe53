using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.Helpers;

namespace Client.CustomComponents
{
    /// <summary>
    /// Autocomplete field with a browse button; it swaps in a layout that must hold a butBrowse
    /// image button next to the base controls.
    /// </summary>
    public class DaldevelAutoCompleteEditTextBrowse : DaldevelAutoCompleteEditText
    {
        #region Fields

        ImageButton butBrowse;

        #endregion

        #region Properties

        public ImageButton ButBrowse => butBrowse;

        protected override int LayoutResourceId => Resource.Layout.DaldevelAutoCompleteEditTextBrowse;

        #endregion

        #region Constructors

        public DaldevelAutoCompleteEditTextBrowse(Context context) : base(context)
        {
        }

        public DaldevelAutoCompleteEditTextBrowse(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelAutoCompleteEditTextBrowse(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelAutoCompleteEditTextBrowse(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelAutoCompleteEditTextBrowse(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Runs after the base InitView, so the base fields are already bound; a layout without
        /// butBrowse throws here.
        /// </summary>
        private void InitView(Context context, IAttributeSet attrs)
        {
            butBrowse = FindViewById<ImageButton>(Resource.Id.butBrowse);

            butBrowse.DarkThemeSetImageDrawable(ImageResources.GetSvgMediumImage(SvgNames.More, ImagePaletteType.Gray));
        }

        #endregion
    }
}
