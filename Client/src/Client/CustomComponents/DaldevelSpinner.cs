/*
 * Wraps an Android Spinner found by id and forwards its adapter, selection, enabled state and
 * item-selected event, so callers work with this control instead of the inner Spinner. The
 * selected position is the only state it keeps across recreation, stored in a Bundle next to the
 * base class state.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace Client.CustomComponents
{
    public class DaldevelSpinner : BaseDaldevelView
    {
        private const string BUNDLE_KEY_SELECTED_ITEM_POSITION = "SELECTED_ITEM_POSITION";

        private Spinner spinner;

        /// <summary>
        /// This constructor has no attributes, so InitView is given none.
        /// </summary>
        public DaldevelSpinner(Context context) : base(context, null)
        {
            InitView(context, null);
        }

        public DaldevelSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView(context, attrs);
        }

        public DaldevelSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            InitView(context, attrs);
        }

        public DaldevelSpinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            InitView(context, attrs);
        }

        protected DaldevelSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;

        public ISpinnerAdapter Adapter
        {
            get => spinner.Adapter;
            set => spinner.Adapter = value;
        }

        public int Count
        {
            get => spinner.Count;
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                spinner.Enabled = value;
            }
        }
        
        public Object SelectedItem => spinner.SelectedItem;

        /// <summary>
        /// AdapterView reports -1 when no item is selected.
        /// </summary>
        public int SelectedItemPosition => spinner.SelectedItemPosition;

        protected override int LayoutResourceId => Resource.Layout.DaldevelSpinner;

        public void SetSelection(int i) => spinner.SetSelection(i);

        protected override void DispatchRestoreInstanceState(SparseArray container)
        {
            // Only this view's own save and restore methods run, not the children's; the Spinner's
            // position travels inside this view's Bundle instead.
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
                // A missing key gives position 0.
                SetSelection(bundle.GetInt(BUNDLE_KEY_SELECTED_ITEM_POSITION));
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
            // Saved as is, including -1 when no item is selected.
            bundle.PutInt(BUNDLE_KEY_SELECTED_ITEM_POSITION, SelectedItemPosition);
            
            return bundle;
        }

        private void InitView(Context context, IAttributeSet attrs)
        {
            spinner = FindViewById<Spinner>(Resource.Id.spinSpinner);

            // If no spinSpinner view is found, no event is wired and ItemSelected never fires.
            if (spinner != null)
            {
                // Removing before adding keeps a single subscription if InitView runs more than
                // once.
                spinner.ItemSelected -= OnItemSelected;
                spinner.ItemSelected += OnItemSelected;
                // Re-raises the inner Spinner event with this control as sender.
                void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e) => ItemSelected?.Invoke(this, e);
            }
        }
    }
}
