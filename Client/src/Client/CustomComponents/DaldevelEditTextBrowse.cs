/*
 * Builds a text-input view with a browse image button beside the field. It swaps in its own layout
 * id through LayoutResourceId. After the DaldevelEditText base constructor has run, InitView looks
 * up butBrowse in that layout and gives it the medium "More" icon. Callers reach the button
 * through ButBrowse.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Resources;
using AndroidResource = Android.Resource;
using RemoteDesktopManager.Helpers;

namespace Client.CustomComponents
{
    public class DaldevelEditTextBrowse : DaldevelEditText
    {
        private ImageButton butBrowse;

        /// <summary>
        /// This constructor runs InitView without attributes, so ButBrowse and the browse icon are
        /// set when the view is built from code alone.
        /// </summary>
        public DaldevelEditTextBrowse(Context context) : base(context, null!)
        {
            InitView(context, null!);
        }

        public DaldevelEditTextBrowse(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelEditTextBrowse(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelEditTextBrowse(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        /// <summary>
        /// This handle constructor does not call InitView, so butBrowse, and with it ButBrowse,
        /// stays null on this path.
        /// </summary>
        protected DaldevelEditTextBrowse(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ImageButton ButBrowse => butBrowse;

        protected override int LayoutResourceId => Resource.Layout.DaldevelEditTextBrowse;

        private void InitView(Context context, IAttributeSet attrs)
        {
            // The null-forgiving ! only silences the compiler; if the layout lacks butBrowse, the
            // next line throws a NullReferenceException.
            butBrowse = FindViewById<ImageButton>(Resource.Id.butBrowse)!;

            var image = ImageResources.GetSvgMediumImage(
                SvgNames.More,
                ImagePaletteType.Enabled);

            butBrowse.DarkThemeSetImageDrawable(image);
        }
    }
}
