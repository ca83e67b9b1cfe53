using System;
using System.Globalization;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.CustomComponents
{
    /// <summary>
    /// Start/end date-time picker that shows each value as button text in DateFormat and rejects
    /// picks outside its per-field bounds.
    /// </summary>
    public class DaldevelDateTimePicker : BaseDaldevelView
    {
        private const string BUNDLE_KEY_END_DATE = "END_DATE_VALUE";
        private const string BUNDLE_KEY_START_DATE = "START_DATE_VALUE";

        /// <summary>
        /// 12-hour text with an AM/PM marker, e.g. 2024-03-05 3:07 PM; it is written and parsed
        /// back with the invariant culture, so the marker is kept whatever the device culture.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd h:mm tt";
        private const string END_DATE_FRAGMENT_TAG = "END_DATE";
        private const string START_DATE_FRAGMENT_TAG = "START_DATE";

        #region Fields

        /// <summary>
        /// Kept so the picker can reach the activity's fragment manager; outside an
        /// AppCompatActivity no dialog opens.
        /// </summary>
        private readonly Context context;
        private Button butEndDate;
        private Button butStartDate;
        private TextView lblEndDate;
        private TextView lblStartDate;
        private DateTime maxEndDate = DateTime.MaxValue;
        private DateTime maxStartDate = DateTime.MaxValue;
        private DateTime minEndDate = DateTime.MinValue;
        private DateTime minStartDate = DateTime.MinValue;
        private Action onEndDateChanged;
        private Action onStartDateChanged;

        #endregion

        #region Constructors

        public DaldevelDateTimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            InitView(context, attrs);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Parses the button text, so the value has minute precision; the invariant culture reads
        /// the AM/PM marker back.
        /// </summary>
        public DateTime? EndDate => Convert.ToDateTime(butEndDate.Text, CultureInfo.InvariantCulture);

        public string EndDateAsText => butEndDate.Text;

        public DateTime? StartDate => Convert.ToDateTime(butStartDate.Text, CultureInfo.InvariantCulture);

        public string StartDateAsText => butStartDate.Text;

        protected override int LayoutResourceId => Resource.Layout.DaldevelDateTimePicker;

        #endregion

        #region Public methods

        public DaldevelDateTimePicker HideEndDate()
        {
            butEndDate.Visibility = ViewStates.Gone;
            lblEndDate.Visibility = ViewStates.Gone;

            return this;
        }

        /// <summary>
        /// Takes the time at the call; later picks are compared with that fixed moment, not the
        /// current clock.
        /// </summary>
        public DaldevelDateTimePicker SetCurrentTimeAsMinimumDate()
        {
            minStartDate = DateTime.Now;
            minEndDate = DateTime.Now;

            return this;
        }

        /// <summary>
        /// Setting the text directly bypasses the min/max checks and does not call
        /// onEndDateChanged.
        /// </summary>
        public DaldevelDateTimePicker SetEndDate(DateTime dateTime)
        {
            butEndDate.Text = dateTime.ToString(DateFormat, CultureInfo.InvariantCulture);
            return this;
        }

        public DaldevelDateTimePicker SetEndDateLabel(string endDateLabel)
        {
            lblEndDate.Text = endDateLabel;

            return this;
        }

        public DaldevelDateTimePicker SetMaximumEndDate(DateTime dateTime)
        {
            maxEndDate = dateTime;
            return this;
        }

        public DaldevelDateTimePicker SetMaximumStartDate(DateTime dateTime)
        {
            maxStartDate = dateTime;
            return this;
        }

        public DaldevelDateTimePicker SetMinimumEndDate(DateTime dateTime)
        {
            minEndDate = dateTime;
            return this;
        }

        public DaldevelDateTimePicker SetMinimumStartDate(DateTime dateTime)
        {
            minStartDate = dateTime;
            return this;
        }

        public DaldevelDateTimePicker SetOnEndDateChangedListener(Action onEndDateChanged)
        {
            this.onEndDateChanged = onEndDateChanged;
            return this;
        }

        public DaldevelDateTimePicker SetOnStartDateChangedListener(Action onStartDateChanged)
        {
            this.onStartDateChanged = onStartDateChanged;
            return this;
        }

        public DaldevelDateTimePicker SetStartDate(DateTime dateTime)
        {
            butStartDate.Text = dateTime.ToString(DateFormat, CultureInfo.InvariantCulture);
            return this;
        }

        public DaldevelDateTimePicker SetStartDateLabel(string startDateLabel)
        {
            lblStartDate.Text = startDateLabel;

            return this;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The buttons' text is saved in this view's bundle, so child state is not frozen
        /// separately.
        /// </summary>
        protected override void DispatchRestoreInstanceState(SparseArray container)
        {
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
                // Text is round-tripped through DateTime and back to DateFormat, both under the
                // invariant culture.
                SetStartDate(Convert.ToDateTime(bundle.GetString(BUNDLE_KEY_START_DATE), CultureInfo.InvariantCulture));
                SetEndDate(Convert.ToDateTime(bundle.GetString(BUNDLE_KEY_END_DATE), CultureInfo.InvariantCulture));
 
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
            state.PutString(BUNDLE_KEY_START_DATE, StartDateAsText);
            state.PutString(BUNDLE_KEY_END_DATE, EndDateAsText);

            return state;
        }

        #endregion
        #region Private methods

        private void InitView(Context context, IAttributeSet attrs)
        {
            txtLabel.Visibility = ViewStates.Gone;

            butStartDate = FindViewById<Button>(Resource.Id.butStartDate);
            // Start defaults to now and end to seven days later, e.g. 2024-03-05 3:07 PM and
            // 2024-03-12 3:07 PM.
            butStartDate.Text = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);

            void OnButStartDateClick(object sender, EventArgs e)
            {
                ShowDateTimePicker(newStartDate =>
                {
                    // Bounds are inclusive; an out-of-range pick leaves the old text and raises no
                    // change callback.
                    if (newStartDate >= minStartDate && newStartDate <= maxStartDate)
                    {
                        butStartDate.Text = newStartDate.ToString(DateFormat, CultureInfo.InvariantCulture);
                        
                        onStartDateChanged?.Invoke();
                    }
                    else
                    {
                        UIService.ShowErrorMessage(MsgResources.InvalidDate, false);
                    }
                }, START_DATE_FRAGMENT_TAG);
            }

            // Removing before adding keeps a single click handler per button.
            butStartDate.Click -= OnButStartDateClick;
            butStartDate.Click += OnButStartDateClick;

            butEndDate = FindViewById<Button>(Resource.Id.butEndDate);
            butEndDate.Text = DateTime.Now.AddDays(7).ToString(DateFormat, CultureInfo.InvariantCulture);

            void OnButEndDateClick(object sender, EventArgs e)
            {
                ShowDateTimePicker(newEndTime =>
                {
                    if (newEndTime >= minEndDate && newEndTime <= maxEndDate)
                    {
                        butEndDate.Text = newEndTime.ToString(DateFormat, CultureInfo.InvariantCulture);
                        
                        onEndDateChanged?.Invoke();
                    }
                    else
                    {
                        UIService.ShowErrorMessage(MsgResources.InvalidDate, false);
                    }
                }, END_DATE_FRAGMENT_TAG);
            }

            butEndDate.Click -= OnButEndDateClick;
            butEndDate.Click += OnButEndDateClick;

            lblStartDate = FindViewById<TextView>(Resource.Id.lblStartDate);
            lblEndDate = FindViewById<TextView>(Resource.Id.lblEndDate);
        }

        private void ShowDateTimePicker(Action<DateTime> dateSelectedAction, string tag)
        {
            var dialogFragment = new DaldevelDateTimePickerFragment(dateSelectedAction);

            if (context is AppCompatActivity activity)
            {
                dialogFragment.Show(activity.SupportFragmentManager, tag);
            }
        }

        #endregion
    }
}
