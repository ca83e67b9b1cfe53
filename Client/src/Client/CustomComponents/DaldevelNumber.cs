/*
 * A numeric entry field made of an EditText with up and down image buttons, a label and an
 * optional sub-text line. The text box itself holds the current value: Value parses it on every
 * read and writes it back on every set. Max and Min are plain fields, used only when a button is
 * clicked or the text box loses focus. Typing is free until focus leaves; then OnFocusChange
 * clamps the number into Min..Max, or resets unreadable text to Min. Limits come from the
 * maxCount/minCount XML attributes, and the text and limits are kept across recreation in a
 * Bundle.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using RemoteDesktopManager.Helpers;
using System;

namespace Client.CustomComponents
{
    public class DaldevelNumber : BaseDaldevelView, View.IOnFocusChangeListener
    {
        private const string BUNDLE_KEY_MAX = "MAX";
        private const string BUNDLE_KEY_MIN = "MIN";
        private const string BUNDLE_KEY_TEXT = "TEXT";

        private const int DEFAULT_MAX = 65535;
        private const int DEFAULT_MIN = 0;

        protected ImageButton butAdd;
        protected ImageButton butRemove;
        protected EditText txtValue;
        private TextView lblSubText;
        private TextView lblText;
        /// <summary>
        /// Upper limit used by the add button and by focus-loss clamping; it defaults to 65535 and
        /// is never checked against minCount.
        /// </summary>
        private int maxCount;
        private int minCount;
        /// <summary>
        /// True only while the Value setter writes the text, so OnFocusChange returns early instead
        /// of reacting to that write.
        /// </summary>
        private bool textChanged;

        public DaldevelNumber(Context context)
            : base(context)
        {
        }

        public DaldevelNumber(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelNumber(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelNumber(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelNumber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Invoked when the add button is pressed while the value already equals or exceeds Max;
        /// callers can only set it, and only this class reads it.
        /// </summary>
        public Action AfterMaxValueReached { private get; set; }

        public Action AfterMinValueReached { private get; set; }

        public EditText EditText => txtValue;

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                // Passes the state to the text box and both buttons so the whole control greys out
                // together.
                txtValue.Enabled = value;
                butAdd.Enabled = value;
                butRemove.Enabled = value;
            }
        }

        public InputTypes InputType
        {
            get => txtValue.InputType;
            set => txtValue.InputType = value;
        }

        public override string Label
        {
            get => lblText.Text;
            set
            {
                lblText.Text = value;
            }
        }

        public int Max
        {
            get { return maxCount; }
            set { maxCount = value; }
        }

        public int Min
        {
            get { return minCount; }
            set { minCount = value; }
        }

        public string SubText
        {
            get
            {
                return lblSubText.Text;
            }
            set
            {
                // Any assignment makes the sub-text visible, including null or an empty string.
                lblSubText.Visibility = ViewStates.Visible;
                lblSubText.Text = value;
            }
        }

        public string Text
        {
            get
            {
                return txtValue.Text;
            }
            set
            {
                txtValue.Text = value;
            }
        }

        public int Value
        {
            get
            {
                // Unparsable or empty text reads as 0, not as Min; for example, text "abc" gives 0
                // even when Min is 5.
                if(!int.TryParse(txtValue.Text,out int result))
                    return 0;

                return result;
            }
            set
            {
                // The flag stays raised for the whole write so a focus change raised meanwhile is
                // ignored; the number is written as given, with no clamping.
                textChanged = true;
                txtValue.Text = value.ToString();
                textChanged = false;
            }
        }
        
        protected override int LayoutResourceId => Resource.Layout.DaldevelNumber;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Only losing focus does anything. With Min 0 and Max 65535, "70000" becomes 65535, "-3"
        /// becomes 0, "42" is written back as "42", and "" or "abc" becomes Min.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            if (hasFocus)
                return;

            if (textChanged)
                return;
            
            if (int.TryParse(txtValue.Text, out int result))
            {
                if (result > Max)
                    Value = Max;
                else if (result < Min)
                    Value = Min;
                else
                    Value = result;
            }
            else
            {
                Value = Min;
            }
        }

        public void SetSelection(int index) => EditText.SetSelection(index);

        public void SetSelection(int start, int stop) => EditText.SetSelection(start, stop);

        protected override void DispatchRestoreInstanceState(SparseArray container)
        {
            // Only this view's own save and restore methods run, not the children's; the text box
            // content travels inside this view's Bundle instead, so instances that share child ids
            // keep their saved state separate.
            DispatchThawSelfOnly(container);
        }

        protected override void DispatchSaveInstanceState(SparseArray container)
        {
            DispatchFreezeSelfOnly(container);
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle bundle)
            {
                // The saved text is put back without clamping; missing keys fall back to empty
                // text and to the limits 65535 and 0.
                txtValue.Text = bundle.GetString(BUNDLE_KEY_TEXT, string.Empty);
                Max = bundle.GetInt(BUNDLE_KEY_MAX, DEFAULT_MAX);
                Min = bundle.GetInt(BUNDLE_KEY_MIN, DEFAULT_MIN);

                // OnSaveInstanceState nested the base class state under BUNDLE_KEY_SUPER_STATE,
                // and it is handed back to the base class here.
                IParcelable superState = bundle.GetParcelable(BUNDLE_KEY_SUPER_STATE) as IParcelable;

                base.OnRestoreInstanceState(superState);
                return;
            }
            // State that is not a Bundle from this class goes straight to the base class.
            base.OnRestoreInstanceState(state);
        }

        protected override IParcelable OnSaveInstanceState()
        {
            IParcelable state = base.OnSaveInstanceState();
            Bundle bundle = new Bundle();
            bundle.PutParcelable(BUNDLE_KEY_SUPER_STATE, state);

            bundle.PutInt(BUNDLE_KEY_MAX, Max);
            bundle.PutInt(BUNDLE_KEY_MIN, Min);
            bundle.PutString(BUNDLE_KEY_TEXT, txtValue.Text);
            return bundle;
        }

        /// <summary>
        /// Unparsable text resets to Min. Otherwise, with Max 10, text "9" becomes 10; at "10", or
        /// at a typed "12", nothing changes and AfterMaxValueReached fires.
        /// </summary>
        private void ButAdd_OnClick(object sender, EventArgs e)
        {
            if (!int.TryParse(txtValue.Text, out int result))
            {
                Value = Min;
                return;
            }
            if (result < Max)
            {
                // Value++ parses the text again, adds one and writes the result through the
                // setter.
                Value++;
            }
            else
            {
                AfterMaxValueReached?.Invoke();
            }
        }

        /// <summary>
        /// The mirror of the add button: with Min 0, "1" becomes 0, while "0" or a typed negative
        /// number is left alone and AfterMinValueReached fires.
        /// </summary>
        private void ButRemove_OnClick(object sender, EventArgs e)
        {
            if (!int.TryParse(txtValue.Text, out int result))
            {
                Value = Min;
                return;
            }

            if (result > Min)
            {
                Value--;
            }
            else
            {
                AfterMinValueReached?.Invoke();
            }
        }

        private void InitView(Context context, IAttributeSet attrs)
        {
            txtValue = FindViewById<EditText>(Resource.Id.txtValue);
            if (txtValue != null)
            {
                // Removing before adding keeps a single subscription if InitView runs more than
                // once.
                txtValue.TextChanged -= OnTextChanged;
                txtValue.TextChanged += OnTextChanged;

                void OnTextChanged(object sender, TextChangedEventArgs e) => TextChanged?.Invoke(this, e);
                txtValue.AfterTextChanged -= OnAfterTextChanged;
                txtValue.AfterTextChanged += OnAfterTextChanged;

                void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e) => AfterTextChanged?.Invoke(this, e);
            }

            butAdd = FindViewById<ImageButton>(Resource.Id.butAdd);
            butAdd.SetImageDrawable(Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.ArrowUpMedium));

            butRemove = FindViewById<ImageButton>(Resource.Id.butRemove);
            butRemove.SetImageDrawable(Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.ArrowDownMedium));

            lblText = FindViewById<TextView>(Resource.Id.lblText);
            lblSubText = FindViewById<TextView>(Resource.Id.lblSubText);

            // This control handles focus changes of the text box, which is what triggers the
            // clamping in OnFocusChange.
            txtValue.OnFocusChangeListener = this;
            // The text starts at "0" whatever Min is; the attribute limits read below are not
            // applied to it.
            txtValue.Text = "0";
            butRemove.Click -= ButRemove_OnClick;
            butRemove.Click += ButRemove_OnClick;
            butAdd.Click -= ButAdd_OnClick;
            butAdd.Click += ButAdd_OnClick;

            // The TypedArray is recycled in finally, so it is released even if reading an
            // attribute throws.
            TypedArray a = null;
            try
            {
                a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.BaseDaldevelView);
                maxCount = a.GetInteger(Resource.Styleable.BaseDaldevelView_maxCount, DEFAULT_MAX);
                minCount = a.GetInteger(Resource.Styleable.BaseDaldevelView_minCount, DEFAULT_MIN);

                Max = maxCount;
                Min = minCount;
            }
            finally
            {
                if (a != null)
                    a.Recycle();
            }
            LabelVisibility = ViewStates.Gone;
        }
    }
}
