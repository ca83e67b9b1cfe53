/*
 * An image button that flips a checked flag on each click and shows one of two images depending on
 * that flag. Every constructor calls Initialize, which hooks the click handler, reads optional
 * ImageOn and ImageOff drawables from layout attributes, applies a highlight background, padding
 * and a fixed size, then shows the current image. Setting Checked raises ToggleClick and then
 * redraws, while setting either image only redraws. Saved state is a Bundle with both images as
 * bitmaps, the base view state and the flag; restoring rebuilds the images before assigning
 * Checked, so ToggleClick fires again at that point.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Daldevel.Drawing;
using Managers = Daldevel.RemoteDesktopManager.Managers;

namespace Client.CustomComponents
{
    public class ToggleImageButton : ImageButton
    {
        private const string CheckedInstanceState = "CHECKED";
        private const string ImageOffInstanceState = "IMAGE_OFF";
        private const string ImageOnInstanceState = "IMAGE_ON";
        private const string SuperStateInstanceState = "SUPER_STATE";

        private Image _imageOff;
        private Image _imageOn;
        private bool _isChecked;

        /// <summary>
        /// Raised on every assignment to Checked, even when the value is unchanged, including the
        /// assignment made while restoring saved state.
        /// </summary>
        public event EventHandler<CompoundButton.CheckedChangeEventArgs> ToggleClick;

        public bool Checked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;

                if (ToggleClick != null)
                {
                    ToggleClick(this, new CompoundButton.CheckedChangeEventArgs(Checked));
                }

                UpdateImageSource();
            }
        }


        public Image ImageOff
        {
            get => _imageOff;
            set
            {
                _imageOff = value;
                UpdateImageSource();
            }
        }


        public Image ImageOn
        {
            get => _imageOn;
            set
            {
                _imageOn = value;
                UpdateImageSource();
            }
        }

        public ToggleImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }

        public ToggleImageButton(Context context) : base(context)
        {
            Initialize(null);
        }

        public ToggleImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            Initialize(attrs);
        }

        public ToggleImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public ToggleImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            Initialize(attrs);
        }

        /// <summary>
        /// Each click inverts Checked, so the setter raises ToggleClick and swaps the shown image.
        /// </summary>
        protected void OnButtonClick(object sender, EventArgs e)
        {
            Checked = !Checked;
        }

        /// <summary>
        /// Anything other than a Bundle is passed to the base view unchanged. The images are
        /// written to their fields directly, so nothing is redrawn until Checked is assigned at the
        /// end, which redraws once with the restored images.
        /// </summary>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is not Bundle bundle)
            {
                base.OnRestoreInstanceState(state);
                return;
            }

            var imageOn = bundle.GetParcelable(ImageOnInstanceState) as Bitmap;
            var imageOff = bundle.GetParcelable(ImageOffInstanceState) as Bitmap;

            if (imageOn != null)
            {
                // The saved bitmap is wrapped in a BitmapDrawable using system resources, then
                // cast to Image.
                _imageOn = (Image)new BitmapDrawable(Resources.System, imageOn);
            }

            if (imageOff != null)
            {
                _imageOff = (Image)new BitmapDrawable(Resources.System, imageOff);
            }

            // The base view's own state is unwrapped from the bundle and handed back before the
            // flag is applied.
            var superState = bundle.GetParcelable(SuperStateInstanceState) as IParcelable;
            base.OnRestoreInstanceState(superState);

            Checked = bundle.GetBoolean(CheckedInstanceState);
        }

        /// <summary>
        /// Each set image is stored by casting it to a BitmapDrawable and taking its Bitmap, so
        /// both images must be bitmap-backed for the casts to succeed.
        /// </summary>
        protected override IParcelable OnSaveInstanceState()
        {
            IParcelable superState = base.OnSaveInstanceState();
            var state = new Bundle();

            if (ImageOn != null)
            {
                Bitmap imageOn = ((BitmapDrawable)(Drawable)ImageOn).Bitmap;
                state.PutParcelable(ImageOnInstanceState, imageOn);
            }

            if (ImageOff != null)
            {
                Bitmap imageOff = ((BitmapDrawable)(Drawable)ImageOff).Bitmap;
                state.PutParcelable(ImageOffInstanceState, imageOff);
            }

            state.PutParcelable(SuperStateInstanceState, superState);

            state.PutBoolean(CheckedInstanceState, Checked);

            return state;
        }

        private void Initialize(IAttributeSet attrs)
        {
            // Removing before adding leaves exactly one subscription even if Initialize runs more
            // than once.
            Click -= OnButtonClick;
            Click += OnButtonClick;

            if (attrs != null && Context != null)
            {
                TypedArray obtainStyledAttributes =
                    Context.ObtainStyledAttributes(attrs, Resource.Styleable.ToggleImageButton);

                // A result of 0 means the attribute was not given, and that image is left unset.
                int resIdOn = obtainStyledAttributes.GetResourceId(Resource.Styleable.ToggleImageButton_ImageOn, 0);
                int resIdOff = obtainStyledAttributes.GetResourceId(Resource.Styleable.ToggleImageButton_ImageOff, 0);

                if (Resources != null)
                {
                    if (resIdOn != 0)
                    {
                        _imageOn = (Image)Resources.GetDrawable(resIdOn, Context.Theme);
                    }

                    if (resIdOff != 0)
                    {
                        _imageOff = (Image)Resources.GetDrawable(resIdOff, Context.Theme);
                    }
                }

                // The TypedArray is recycled only after both resource ids have been read.
                obtainStyledAttributes.Recycle();
            }

            BackgroundClickEffectAttribute();
            UpdateImageSource();
        }

        /// <summary>
        /// Resolves colorControlHighlight from the theme, or selectableItemBackground below
        /// Lollipop, and uses the resolved resource id as the background. It then applies
        /// DPI-scaled padding of 23 on every side and a 46 by 46 size with a bottom margin of 8.
        /// Without a theme it returns early and skips the padding and size as well.
        /// </summary>
        private void BackgroundClickEffectAttribute()
        {
            TypedValue typedValue = new TypedValue();

            if (Context?.Theme == null)
                return;

            Context.Theme.ResolveAttribute(Resource.Attribute.colorControlHighlight, typedValue, true);

            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop) // for compatibility
                Context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, typedValue, true);

            SetBackgroundResource(typedValue.ResourceId);

            SetPadding(
                Managers.DpiManager.ScaleSize(23),
                Managers.DpiManager.ScaleSize(23),
                Managers.DpiManager.ScaleSize(23),
                Managers.DpiManager.ScaleSize(23));

            // Replaces any layout parameters the view already had with LinearLayout parameters.
            this.LayoutParameters = new LinearLayout.LayoutParams(
                Managers.DpiManager.ScaleSize(46),
                Managers.DpiManager.ScaleSize(46))
            {
                BottomMargin = Managers.DpiManager.ScaleSize(8)
            };
        }

        /// <summary>
        /// Shows ImageOn while checked and ImageOff otherwise.
        /// </summary>
        private void UpdateImageSource()
        {
            var image = Checked ? ImageOn : ImageOff;

            (this as ImageView)!.SetImageDrawable((Drawable)image!);
        }
    }
}
