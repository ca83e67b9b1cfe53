using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Client.CustomComponents
{
    /// <summary>
    /// Number field that is editable only while its checkbox is checked; the label is hidden
    /// because the checkbox takes its place.
    /// </summary>
    public class DaldevelCheckboxNumber : DaldevelNumber
    {
        private const string BUNDLE_KEY_CHECKED = "CHECKED";

        #region Fields
        
        CheckBox chkEnabled;

        #endregion

        #region Events

        public event EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChange;

        #endregion

        #region Constructors

        public DaldevelCheckboxNumber(Context context) : base(context)
        {
        }

        public DaldevelCheckboxNumber(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelCheckboxNumber(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelCheckboxNumber(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelCheckboxNumber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion
        #region Properties

        public bool Checked
        {
            get => chkEnabled.Checked;
            set => chkEnabled.Checked = value;
        }

        /// <summary>
        /// Enabling reapplies the checkbox rule, so an unchecked widget keeps its add, remove and
        /// value controls disabled; disabling is left to the base.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;

                if (value)
                {
                    SetControlStates();
                }
            }
        }

        protected override int LayoutResourceId => Resource.Layout.DaldevelCheckboxNumber;

        #endregion


        #region Protected methods

        /// <summary>
        /// Restoring Checked fires CheckedChange, which also reapplies the control states before
        /// the base state is restored.
        /// </summary>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle bundle)
            {
                Checked = bundle.GetBoolean(BUNDLE_KEY_CHECKED);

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
            var superState = base.OnSaveInstanceState() as Bundle;

            var state = new Bundle();
            state.PutParcelable(BUNDLE_KEY_SUPER_STATE, superState);
            state.PutBoolean(BUNDLE_KEY_CHECKED, Checked);

            return state;
        }

        #endregion

        #region Private methods

        private void InitView(Context context, IAttributeSet attrs)
        {
            // Listeners see the new checked value before the controls are updated to match it.
            void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
            {
                CheckedChange?.Invoke(this, e);
                
                SetControlStates();
            }

            chkEnabled = FindViewById<CheckBox>(Resource.Id.chkEnabled);

            if (chkEnabled != null)
            {
                chkEnabled.CheckedChange -= OnCheckedChange;
                chkEnabled.CheckedChange += OnCheckedChange;
            }

            // Both the label hiding and the initial state sync need chkEnabled and the base
            // controls bound first.
            LabelVisibility = ViewStates.Gone;

            SetControlStates();
        }

        private void SetControlStates()
        {
            butAdd.Enabled = chkEnabled.Checked;
            butRemove.Enabled = chkEnabled.Checked;
            txtValue.Enabled = chkEnabled.Checked;
        }

        #endregion
    }
}
