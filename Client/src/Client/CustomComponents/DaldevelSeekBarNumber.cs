/*
 * A numeric field that pairs a SeekBar with an EditText and plus/minus buttons, all showing one
 * value. The slider's Progress holds the current value: Value reads it, writing Value sets both
 * the slider and the text, and slider movements come back through OnProgressChanged. Typed text is
 * applied only when the text box loses focus, and only if it lies within Min..Max. Where the
 * limits are stored depends on the Android version, and the limits, the value and the raw text are
 * kept across recreation in a Bundle.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using RemoteDesktopManager.Helpers;
using System;

namespace Client.CustomComponents
{
    public class DaldevelSeekBarNumber : BaseDaldevelView, SeekBar.IOnSeekBarChangeListener, View.IOnFocusChangeListener
    {
        private const string BUNDLE_KEY_MAX = "MAX";
        private const string BUNDLE_KEY_MIN = "MIN";
        private const string BUNDLE_KEY_TEXT = "TEXT";
        private const string BUNDLE_KEY_VALUE = "VALUE";

        private const int DEFAULT_MAX = 9999;
        private const int DEFAULT_MIN = 0;

        private ImageButton butAdd;
        private ImageButton butRemove;
        /// <summary>
        /// The Max and Min properties read these fields only below API 26; on newer versions they
        /// just keep the values read from attributes.
        /// </summary>
        private int maxCount;
        private int minCount;
        private SeekBar seekBar;
        /// <summary>
        /// True while the Value setter runs, so OnFocusChange ignores focus changes caused by that
        /// write.
        /// </summary>
        private bool textChanged;
        private EditText txtValue;
        private LinearLayout vgLabel;

        public DaldevelSeekBarNumber(Context context)
            : base(context)
        {
        }

        public DaldevelSeekBarNumber(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelSeekBarNumber(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelSeekBarNumber(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelSeekBarNumber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                // Passes the state to the text box and the slider.
                txtValue.Enabled = value;
                seekBar.Enabled = value;
            }
        }

        public int Max
        {
            get
            {
#pragma warning disable XA0002 // API not supported on all versions of Android
                // SeekBar.Min exists only from API 26 (Android O); below that the limits live in
                // maxCount/minCount and the slider itself is told only the maximum.
                return Build.VERSION.SdkInt >= BuildVersionCodes.O ? seekBar.Max : maxCount;
#pragma warning restore XA0002 // API not supported on all versions of Android
            }
            set
            {
#pragma warning disable XA0002 // API not supported on all versions of Android
                // On API below 26 the field and the slider maximum both change.
                if (Build.VERSION.SdkInt < BuildVersionCodes.O)
#pragma warning restore XA0002 // API not supported on all versions of Android
                {
                    // Below API 26 the slider's own range starts at 0, so it receives the raw
                    // maximum, while minCount is checked only by OnFocusChange and the remove
                    // button.
                    maxCount = value;
                    seekBar.Max = value;
                }
                else
                {
                    seekBar.Max = value;
                }
            }
        }

        public int Min
        {
            get
            {
#pragma warning disable XA0002 // API not supported on all versions of Android
                return Build.VERSION.SdkInt >= BuildVersionCodes.O ? seekBar.Min : minCount;
#pragma warning restore XA0002 // API not supported on all versions of Android
            }
            set
            {
#pragma warning disable XA0002 // API not supported on all versions of Android
                if (Build.VERSION.SdkInt < BuildVersionCodes.O)
#pragma warning restore XA0002 // API not supported on all versions of Android
                {
                    // The slider has no minimum on these versions, so only minCount records it.
                    minCount = value;
                }
                else
                {
                    seekBar.Min = value;
                }
            }
        }

        public bool ShowTitle
        {
            set => vgLabel.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
        }

        public string Text
        {
            get => txtValue.Text;
            set => txtValue.Text = value;
        }

        public int Value
        {
            get => seekBar.Progress;
            set
            {
                // Setting Progress to a different number makes Android call OnProgressChanged,
                // which runs this setter again with the same number before the outer call writes
                // the text.
                textChanged = true;

                seekBar.Progress = value;
                txtValue.Text = value.ToString();

                textChanged = false;
            }
        }

        protected override int LayoutResourceId => Resource.Layout.DaldevelSeekBar;

        /// <summary>
        /// Out-of-range or unparsable text stays as typed and the slider keeps its position; with
        /// 0..9999, "500" moves the slider to 500, while "12000" or "abc" changes nothing.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            if (hasFocus)
                return;

            if (textChanged)
                return;

            if (int.TryParse(txtValue.Text, out int progress))
            {
                if (progress >= Min && progress <= Max)
                    Value = progress;
            }
        }

        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // Runs for drags and for programmatic Progress changes alike; fromUser is ignored, and
            // the text box is always rewritten to match.
            Value = progress;
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        public void SetSelectAllOnFocus(bool select) => txtValue.SetSelectAllOnFocus(select);

        protected override void DispatchRestoreInstanceState(SparseArray container)
        {
            // Only this view's own save and restore methods run, not the children's; the text and
            // progress travel inside this view's Bundle instead.
            DispatchThawSelfOnly(container);
        }

        protected override void DispatchSaveInstanceState(SparseArray container)
        {
            DispatchFreezeSelfOnly(container);
        }

        /// <summary>
        /// Max and Min go back first, then the slider progress, then the text.
        /// </summary>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle bundle)
            {
                // Max and Min are restored before Value, so the slider range already covers the
                // saved progress when it is assigned; a missing value key falls back to the
                // restored Min.
                Max = bundle.GetInt(BUNDLE_KEY_MAX, DEFAULT_MAX);
                Min = bundle.GetInt(BUNDLE_KEY_MIN, DEFAULT_MIN);
                Value = bundle.GetInt(BUNDLE_KEY_VALUE, Min);
                // Written after Value, replacing the text Value just set, so typed text that was
                // never applied reappears as it was.
                txtValue.Text = bundle.GetString(BUNDLE_KEY_TEXT, string.Empty);

                IParcelable superState = bundle.GetParcelable(BUNDLE_KEY_SUPER_STATE) as IParcelable;

                base.OnRestoreInstanceState(superState);
                return;
            }
            base.OnRestoreInstanceState(state);
        }

        protected override IParcelable OnSaveInstanceState()
        {
            IParcelable state = base.OnSaveInstanceState();
            Bundle bundle = new Bundle();
            bundle.PutParcelable(BUNDLE_KEY_SUPER_STATE, state);
            bundle.PutString(BUNDLE_KEY_TEXT, txtValue.Text);
            // Text and Value are saved separately because typed text may not yet have reached the
            // slider.
            bundle.PutInt(BUNDLE_KEY_VALUE, Value);
            bundle.PutInt(BUNDLE_KEY_MAX, Max);
            bundle.PutInt(BUNDLE_KEY_MIN, Min);
            return bundle;
        }

        private void ButAdd_OnClick(object sender, EventArgs e)
        {
            // Value++ reads Progress, adds one and writes the result through the setter; with Max
            // 9999, 9998 becomes 9999 and a further click does nothing.
            if (Value != Max)
                Value++;
        }

        private void ButRemove_OnClick(object sender, EventArgs e)
        {
            // With Min 0, a value of 1 becomes 0, and a click at 0 does nothing.
            if (Value != Min)
                Value--;
        }

        private void InitView(Context context, IAttributeSet attrs)
        {
            vgLabel = FindViewById<LinearLayout>(Resource.Id.vgLabel);
            seekBar = FindViewById<SeekBar>(Resource.Id.seekBar);
            txtValue = FindViewById<EditText>(Resource.Id.txtValue);
            butAdd = FindViewById<ImageButton>(Resource.Id.butAdd);
            butAdd.DarkThemeSetImageDrawable(Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.Add));
            butRemove = FindViewById<ImageButton>(Resource.Id.butRemove);
            butRemove.DarkThemeSetImageDrawable(Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.Minimize));

            // Focus changes of the text box go to OnFocusChange, which applies typed numbers.
            txtValue.OnFocusChangeListener = this;
            butRemove.Click -= ButRemove_OnClick;
            butRemove.Click += ButRemove_OnClick;
            butAdd.Click -= ButAdd_OnClick;
            butAdd.Click += ButAdd_OnClick;

            // SetPadding takes pixels, not density-independent units.
            seekBar.SetPadding(18, 0, 20, 0);

            TypedArray a = null;
            try
            {
                a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.BaseDaldevelView);
                // Limits come from the maxCount/minCount attributes of BaseDaldevelView,
                // defaulting to 0..9999.
                maxCount = a.GetInteger(Resource.Styleable.BaseDaldevelView_maxCount, DEFAULT_MAX);
                minCount = a.GetInteger(Resource.Styleable.BaseDaldevelView_minCount, DEFAULT_MIN);

                // Assigned through the properties, so the version-dependent storage above is used.
                Max = maxCount;
                Min = minCount;

                // Registered only after the range is set, so setting up the range cannot reach
                // OnProgressChanged and write into the text box.
                seekBar.SetOnSeekBarChangeListener(this);
            }
            finally
            {
                // Recycled in finally, so the TypedArray is released even if reading an attribute
                // throws.
                if (a != null)
                    a.Recycle();
            }
        }
    }
}
