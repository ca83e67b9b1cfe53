using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Daldevel.Utils.Android;

namespace Client.CustomComponents
{
    /// <summary>
    /// Labelled text field whose text survives rotation through its own bundle instead of the inner
    /// EditText's state.
    /// </summary>
    public class DaldevelEditText : BaseDaldevelView
    {
        private const string BUNDLE_KEY_TEXT = "TEXT";

        #region Fields

        EditText editText;

        #endregion

        #region Events

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Inflates the layout without attributes, so a field built in code alone has its editText.
        /// </summary>
        public DaldevelEditText(Context context) : base(context, null)
        {
            InitView(context, null);
        }

        public DaldevelEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Properties

        public EditText EditText => editText;

        public InputTypes InputType
        {
            get => editText.InputType;
            set => editText.InputType = value;
        }

        public string Text
        {
            get => editText.Text;
            set => editText.Text = value;
        }

        public TextView TextView => txtLabel;

        protected override int LayoutResourceId => Resource.Layout.DaldevelEditText;

        #endregion

        #region Public methods

        public void AddInputFilterSafe(IInputFilter inputFilter, bool removeFiltersOfSameType = false)
        {
            UIUtils.AddInputFilterSafe(EditText, inputFilter, removeFiltersOfSameType);
        }

        public void SetSelection(int index)
        {
            EditText.SetSelection(index);
        }

        public void SetSingleLine(bool enable)
        {
            editText.SetSingleLine(enable);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Freezing only this view keeps the inner field from saving its own state; the text is
        /// kept in this view's bundle.
        /// </summary>
        protected override void DispatchRestoreInstanceState(SparseArray container)
        {
            DispatchThawSelfOnly(container);
        }

        protected override void DispatchSaveInstanceState(SparseArray container)
        {
            DispatchFreezeSelfOnly(container);
        }

        /// <summary>
        /// Unwraps the bundle written by OnSaveInstanceState; any other parcelable goes to the base
        /// unchanged.
        /// </summary>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle bundle)
            {
                // A missing key restores an empty string, never null.
                editText.Text = bundle.GetStringSafe(BUNDLE_KEY_TEXT, string.Empty);
                var superState = bundle.GetParcelable(BUNDLE_KEY_SUPER_STATE) as IParcelable;
                base.OnRestoreInstanceState(superState);
            }
            else
            {
                base.OnRestoreInstanceState(state);
            }
        }

        protected override IParcelable OnSaveInstanceState()
        {
            var superState = base.OnSaveInstanceState();

            var state = new Bundle();
            state.PutParcelable(BUNDLE_KEY_SUPER_STATE, superState);
            state.PutString(BUNDLE_KEY_TEXT, editText.Text);

            return state;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Events are re-raised with this widget as sender; removing before adding keeps one
        /// subscription per event.
        /// </summary>
        private void InitView(Context context, IAttributeSet attrs)
        {
            void OnTextChanged(object sender, TextChangedEventArgs e) => TextChanged?.Invoke(this, e);
            void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e) => AfterTextChanged?.Invoke(this, e);

            editText = FindViewById<EditText>(Resource.Id.editText);

            // A layout without an editText id leaves the events unhooked instead of throwing here.
            if (editText != null)
            {
                editText.TextChanged -= OnTextChanged;
                editText.TextChanged += OnTextChanged;
                editText.AfterTextChanged -= OnAfterTextChanged;
                editText.AfterTextChanged += OnAfterTextChanged;
            }
        }

        #endregion
    }
}
