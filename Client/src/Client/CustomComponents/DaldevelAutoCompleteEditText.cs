using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Client.Fragments;
using Daldevel.Utils.Android;
using Application = Android.App.Application;

namespace Client.CustomComponents
{
    /// <summary>
    /// Labelled autocomplete field whose text survives rotation; the label comes from the base view
    /// and the input and optional spinner from the layout.
    /// </summary>
    public class DaldevelAutoCompleteEditText : BaseDaldevelView
    {
        private const string BUNDLE_KEY_TEXT = "TEXT";

        #region Fields

        DaldevelAutoCompleteTextView editText;
        Spinner spinner;

        #endregion

        #region Events

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        public event EventHandler<TextChangedEventArgs> TextChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor skips InitView, so editText stays null and every member that reads it
        /// throws until a layout-based constructor is used.
        /// </summary>
        public DaldevelAutoCompleteEditText(Context context) : base(context)
        {
        }

        public DaldevelAutoCompleteEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelAutoCompleteEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelAutoCompleteEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelAutoCompleteEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Properties

        public IListAdapter Adapter
        {
            get => editText.Adapter;
            set => editText.Adapter = value;
        }

        public EditText EditText => editText;

        public InputTypes InputType
        {
            get => editText.InputType;
            set => editText.InputType = value;
        }

        public Spinner Spinner => spinner;

        public string Text
        {
            get => editText.Text;
            set => editText.Text = value;
        }

        public TextView TextView => txtLabel;

        protected override int LayoutResourceId => Resource.Layout.DaldevelAutoCompleteEditText;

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

        public void SetText(string text, bool filter)
        {
            editText.SetText(text, filter);
        }

        public void ShowDropDown() => editText.ShowDropDown();

        public void ShowDropDown(string filter) => editText.ShowDropDown(filter);

        #endregion

        #region Protected methods

        /// <summary>
        /// Freezing only this view keeps the inner field from saving its own state under its id;
        /// the text travels in this view's bundle instead.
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
        /// The bundle written by OnSaveInstanceState wraps the base state, so unwrap it before
        /// passing it on; any other parcelable goes to the base unchanged.
        /// </summary>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle bundle)
            {
                // A missing key yields an empty string, so restoring never sets the text to null.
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
        /// Removing each handler before adding it keeps one subscription per event if InitView runs
        /// more than once on the same field.
        /// </summary>
        private void InitView(Context context, IAttributeSet attrs)
        {
            void OnTextChanged(object sender, TextChangedEventArgs e) => TextChanged?.Invoke(this, e);
            void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e) => AfterTextChanged?.Invoke(this, e);
            void OnItemClick(object sender, AdapterView.ItemClickEventArgs e) => ItemClick?.Invoke(this, e);

            editText = FindViewById<DaldevelAutoCompleteTextView>(Resource.Id.editText);
            spinner = FindViewById<Spinner>(Resource.Id.spinner);

            // A layout without an editText id leaves the events unhooked instead of throwing here.
            if (editText != null)
            {
                editText.TextChanged -= OnTextChanged;
                editText.TextChanged += OnTextChanged;
                editText.AfterTextChanged -= OnAfterTextChanged;
                editText.AfterTextChanged += OnAfterTextChanged;
                editText.ItemClick -= OnItemClick;
                editText.ItemClick += OnItemClick;
            }
        }

        #endregion
    }
}
