using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Daldevel.RemoteDesktopManager.Models;
using _Microsoft.Android.Resource.Designer;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace Client.CustomComponents
{
    /// <summary>
    /// Time field that shows the value as "HH:MM:SS" text on a button and opens a wheel dialog on
    /// tap. The button text is the source of truth for Time; the timeModel field is only used to
    /// build the next value in SetHour, SetMinute and SetSecond.
    /// </summary>
    public class DaldevelTimePicker : BaseDaldevelView
    {
        private const string BUNDLE_KEY_MAX_HOURS = "MAX_HOURS";
        private const string BUNDLE_KEY_MAX_MINUTES = "MAX_MINUTES";
        private const string BUNDLE_KEY_MAX_SECONDS = "MAX_SECONDS";
        private const string BUNDLE_KEY_MIN_HOURS = "MIN_HOURS";
        private const string BUNDLE_KEY_MIN_MINUTES = "MIN_MINUTES";
        private const string BUNDLE_KEY_MIN_SECONDS = "MIN_SECONDS";
        private const string BUNDLE_KEY_TIME_MODEL = "TIME_MODEL";
        private const int DEFAULT_MAX_HOURS = 23;
        private const int DEFAULT_MAX_MINUTES = 59;
        private const int DEFAULT_MAX_SECONDS = 59;
        private const int DEFAULT_MIN_HOURS = 0;
        private const int DEFAULT_MIN_MINUTES = 0;
        private const int DEFAULT_MIN_SECONDS = 0;
        private readonly Context context;
        private Button butTime;
        private bool hideHours;
        private bool hideMinutes;
        private bool hideSeconds;
        private TextView lblTime;
        private int maxHours = DEFAULT_MAX_HOURS;
        private int maxMinutes = DEFAULT_MAX_MINUTES;
        private int maxSeconds = DEFAULT_MAX_SECONDS;
        private int minHours;
        private int minMinutes;
        private int minSeconds;
        private Action<int> onHoursChangedFromPicker;
        private Action<int> onMinutesChangedFromPicker;
        private Action<int> onSecondsChangedFromPicker;
        private IOnTimeChangedListener onTimeChangedListener;
        private TimeModel timeModel = new TimeModel();

        public DaldevelTimePicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.context = context;

            InitView(context, attrs);
        }

        public int MaxHours => maxHours;
        public int MaxMinutes => maxMinutes;
        public int MaxSeconds => maxSeconds;
        public int MinHours => minHours;
        public int MinMinutes => minMinutes;
        public int MinSeconds => minSeconds;

        public TextView TextView => txtLabel;

        public TimeModel Time
        {
            // Parsed from the button text each time, so hiding a unit after text is set changes
            // which part is read as which unit.
            get => ConvertStringToTime();
            set
            {
                // The field is replaced before formatting. A null value throws at the formatting
                // call, and OnRestoreInstanceState can pass null when the bundle has no time
                // entry.
                timeModel = value;
                butTime.Text = ConvertTimeToString(value);
            }
        }

        protected override int LayoutResourceId => Resource.Layout.DaldevelTimePicker;

        public DaldevelTimePicker HideHours()
        {
            hideHours = true;

            return this;
        }

        public DaldevelTimePicker HideMinutes()
        {
            hideMinutes = true;

            return this;
        }

        public DaldevelTimePicker HideSeconds()
        {
            hideSeconds = true;

            return this;
        }

        /// <summary>
        /// Updates the hour part and pushes the raw value to any open dialog. The dialog always
        /// gets the value; shouldNotify only gates the hours callback. Passing -1 keeps the old
        /// hour, because CreateNewDateTime treats -1 as "unchanged".
        /// </summary>
        public DaldevelTimePicker SetHour(int hours, bool updateTimeLabel = true, bool shouldNotify = true)
        {
            timeModel = CreateNewDateTime(timeModel, hours);

            if (updateTimeLabel)
                butTime.Text = ConvertTimeToString(timeModel);

            var timeChangedModel = new TimeChangedModel {ControlType = ControlType.Hour, Value = hours};
            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (shouldNotify) InternalNotify(timeChangedModel, onHoursChangedFromPicker);

            return this;
        }

        /// <summary>
        /// The new limit always goes to an open dialog. The hours callback fires only when the
        /// range becomes inverted (max below min), and then it receives the max followed by the
        /// current hour.
        /// </summary>
        public DaldevelTimePicker SetMaximumHours(int maxHours)
        {
            this.maxHours = maxHours;

            var timeChangedModel = new TimeChangedModel
                {ControlType = ControlType.Hour, Max = maxHours, Value = timeModel.Hours};

            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            // InternalNotify skips only int.MinValue, so this also invokes the callback with
            // whatever Min holds by default in TimeChangedModel.
            if (this.maxHours < minHours) InternalNotify(timeChangedModel, onHoursChangedFromPicker);

            return this;
        }

        public DaldevelTimePicker SetMaximumMinutes(int maxMinutes)
        {
            this.maxMinutes = maxMinutes;

            var timeChangedModel = new TimeChangedModel
                {ControlType = ControlType.Minute, Max = maxMinutes, Value = timeModel.Minutes};

            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (this.maxMinutes < minMinutes) InternalNotify(timeChangedModel, onMinutesChangedFromPicker);

            return this;
        }

        public DaldevelTimePicker SetMaximumSeconds(int maxSeconds)
        {
            this.maxSeconds = maxSeconds;

            var timeChangedModel = new TimeChangedModel
                {ControlType = ControlType.Second, Max = maxSeconds, Value = timeModel.Seconds};

            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (this.maxSeconds < minSeconds) InternalNotify(timeChangedModel, onSecondsChangedFromPicker);

            return this;
        }

        /// <summary>
        /// Same rule as the maximum setters: the dialog always gets the new minimum, and the
        /// callback runs only when min exceeds max.
        /// </summary>
        public DaldevelTimePicker SetMinimumHours(int minHours)
        {
            this.minHours = minHours;

            var timeChangedModel = new TimeChangedModel
                {ControlType = ControlType.Hour, Min = minHours, Value = timeModel.Hours};

            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (maxHours < this.minHours) InternalNotify(timeChangedModel, onHoursChangedFromPicker);

            return this;
        }

        public DaldevelTimePicker SetMinimumMinutes(int minMinutes)
        {
            this.minMinutes = minMinutes;

            var timeChangedModel = new TimeChangedModel
                {ControlType = ControlType.Minute, Min = minMinutes, Value = timeModel.Minutes};

            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (maxMinutes < this.minMinutes) InternalNotify(timeChangedModel, onMinutesChangedFromPicker);

            return this;
        }

        public DaldevelTimePicker SetMinimumSeconds(int minSeconds)
        {
            this.minSeconds = minSeconds;

            var timeChangedModel = new TimeChangedModel
                {ControlType = ControlType.Second, Min = minSeconds, Value = timeModel.Seconds};

            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (maxSeconds < this.minSeconds) InternalNotify(timeChangedModel, onSecondsChangedFromPicker);

            return this;
        }

        /// <summary>
        /// Fills only the minute slot. -1 for hours and seconds means those parts are copied from
        /// the current model.
        /// </summary>
        public DaldevelTimePicker SetMinute(int minutes, bool updateTimeLabel = true, bool shouldNotify = true)
        {
            timeModel = CreateNewDateTime(timeModel, -1, minutes);

            if (updateTimeLabel)
                butTime.Text = ConvertTimeToString(timeModel);

            var timeChangedModel = new TimeChangedModel {ControlType = ControlType.Minute, Value = minutes};
            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (shouldNotify) InternalNotify(timeChangedModel, onMinutesChangedFromPicker);

            return this;
        }

        public DaldevelTimePicker SetOnNotifyHoursFromPickerChanged(Action<int> onHoursChangedFromPicker)
        {
            this.onHoursChangedFromPicker = onHoursChangedFromPicker;

            return this;
        }

        public DaldevelTimePicker SetOnNotifyMinutesFromPickerChanged(Action<int> onMinutesChangedFromPicker)
        {
            this.onMinutesChangedFromPicker = onMinutesChangedFromPicker;

            return this;
        }

        public DaldevelTimePicker SetOnNotifySecondsFromPickerChanged(Action<int> onSecondsChangedFromPicker)
        {
            this.onSecondsChangedFromPicker = onSecondsChangedFromPicker;

            return this;
        }

        public DaldevelTimePicker SetSecond(int seconds, bool updateTimeLabel = true, bool shouldNotify = true)
        {
            timeModel = CreateNewDateTime(timeModel, -1, -1, seconds);

            if (updateTimeLabel)
                butTime.Text = ConvertTimeToString(timeModel);

            var timeChangedModel = new TimeChangedModel {ControlType = ControlType.Second, Value = seconds};
            onTimeChangedListener?.OnTimeChanged(timeChangedModel);

            if (shouldNotify) InternalNotify(timeChangedModel, onSecondsChangedFromPicker);

            return this;
        }

        public DaldevelTimePicker SetTimeLabel(string timeLabel)
        {
            lblTime.Text = timeLabel;

            return this;
        }

        /// <summary>
        /// Freezing and thawing only this view stops child views with shared ids from saving their
        /// own state. Everything this control needs goes through its own Bundle instead.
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
            // Only a Bundle written by OnSaveInstanceState is unpacked. Any other state goes
            // straight to the base class.
            if (state is Bundle bundle)
            {
                maxHours = bundle.GetInt(BUNDLE_KEY_MAX_HOURS, DEFAULT_MAX_HOURS);
                maxMinutes = bundle.GetInt(BUNDLE_KEY_MAX_MINUTES, DEFAULT_MAX_MINUTES);
                maxSeconds = bundle.GetInt(BUNDLE_KEY_MAX_SECONDS, DEFAULT_MAX_SECONDS);
                minHours = bundle.GetInt(BUNDLE_KEY_MIN_HOURS, DEFAULT_MIN_HOURS);
                minMinutes = bundle.GetInt(BUNDLE_KEY_MIN_MINUTES, DEFAULT_MIN_MINUTES);
                minSeconds = bundle.GetInt(BUNDLE_KEY_MIN_SECONDS, DEFAULT_MIN_SECONDS);
                // Applied after the limits are restored. Setting Time also rewrites the button
                // text using the current hide flags.
                Time = bundle.GetParcelable(BUNDLE_KEY_TIME_MODEL) as TimeModel;

                var superState = (IParcelable) bundle.GetParcelable(BUNDLE_KEY_SUPER_STATE);
                base.OnRestoreInstanceState(superState);

                return;
            }

            base.OnRestoreInstanceState(state);
        }

        protected override IParcelable OnSaveInstanceState()
        {
            var superState = base.OnSaveInstanceState();
            var bundle = new Bundle();

            bundle.PutParcelable(BUNDLE_KEY_SUPER_STATE, superState);
            bundle.PutInt(BUNDLE_KEY_MAX_HOURS, maxHours);
            bundle.PutInt(BUNDLE_KEY_MAX_MINUTES, maxMinutes);
            bundle.PutInt(BUNDLE_KEY_MAX_SECONDS, maxSeconds);
            bundle.PutInt(BUNDLE_KEY_MIN_HOURS, minHours);
            bundle.PutInt(BUNDLE_KEY_MIN_MINUTES, minMinutes);
            bundle.PutInt(BUNDLE_KEY_MIN_SECONDS, minSeconds);
            // Stores the time parsed back from the button text, not the timeModel field.
            bundle.PutParcelable(BUNDLE_KEY_TIME_MODEL, Time);

            return bundle;
        }

        /// <summary>
        /// Splits on ':' and assigns the parts, in order, to the units that are not hidden. With
        /// hours hidden, "05:30" becomes minutes 5, seconds 30. Units with no matching part stay at
        /// TimeModel's defaults. A part that is not a number makes int.Parse throw.
        /// </summary>
        private TimeModel ConvertStringToTime()
        {
            var timeString = butTime.Text.Split(":");
            var index = 0;
            var time = new TimeModel();

            if (!hideHours && timeString.Length > index)
            {
                var hoursString = timeString[index++];

                // A two-digit part starting with '0' is trimmed, so "07" becomes "7". "00" becomes
                // an empty string, which int.Parse rejects.
                if (hoursString.Length == 2 && hoursString[0] == '0') hoursString = ReplaceZeros(hoursString);

                time.Hours = int.Parse(hoursString);
            }

            if (!hideMinutes && timeString.Length > index)
            {
                var minutesString = timeString[index++];

                if (minutesString.Length == 2 && minutesString[0] == '0') minutesString = ReplaceZeros(minutesString);

                time.Minutes = int.Parse(minutesString);
            }

            if (!hideSeconds && timeString.Length > index)
            {
                var secondsString = timeString[index];

                if (secondsString.Length == 2 && secondsString[0] == '0') secondsString = ReplaceZeros(secondsString);

                time.Seconds = int.Parse(secondsString);
            }

            return time;
        }

        /// <summary>
        /// Joins the visible units with ':' and pads values below 10 to two digits. -1 means unset
        /// and is shown as 0, so hours 5, minutes -1, seconds 9 gives "05:00:09".
        /// </summary>
        private string ConvertTimeToString(TimeModel timeModel)
        {
            var stringDateTime = string.Empty;
            var dateTimeUnits = new List<int>();

            if (!hideHours) dateTimeUnits.Add(timeModel.Hours == -1 ? 0 : timeModel.Hours);

            if (!hideMinutes) dateTimeUnits.Add(timeModel.Minutes == -1 ? 0 : timeModel.Minutes);

            if (!hideSeconds) dateTimeUnits.Add(timeModel.Seconds == -1 ? 0 : timeModel.Seconds);

            for (var i = 0; i < dateTimeUnits.Count; i++)
            {
                var appendedZero = dateTimeUnits[i] < 10 ? "0" : string.Empty;

                if (i == dateTimeUnits.Count - 1)
                    stringDateTime += $"{appendedZero}{dateTimeUnits[i]}";
                else
                    stringDateTime += $"{appendedZero}{dateTimeUnits[i]}:";
            }

            return stringDateTime;
        }

        /// <summary>
        /// -1 means "keep the old value" for each unit, so it can never be stored as a real value
        /// through this helper.
        /// </summary>
        private TimeModel CreateNewDateTime(TimeModel oldTime, int hours = -1, int minutes = -1, int seconds = -1)
        {
            return new TimeModel
            {
                Hours = hours == -1 ? oldTime.Hours : hours,
                Minutes = minutes == -1 ? oldTime.Minutes : minutes,
                Seconds = seconds == -1 ? oldTime.Seconds : seconds
            };
        }

        private void InitView(Context context, IAttributeSet attrs)
        {
            txtLabel.Visibility = ViewStates.Gone;

            butTime = FindViewById<Button>(Resource.Id.butTime);
            // Initial text before any Time is set. It parses as 0 h 0 min 0 s when nothing is
            // hidden.
            butTime.Text = "0:00:00";

            lblTime = FindViewById<TextView>(Resource.Id.lblTime);

            void OnButTimeClick(object sender, EventArgs args)
            {
                ShowDateTimePicker(newTime =>
                {
                    // A null result means the dialog was cancelled, and the text is left as it
                    // was.
                    if (newTime != null) Time = newTime;
                }, "TIME");
            }

            // Removing before adding keeps the handler attached only once if this runs again.
            butTime.Click -= OnButTimeClick;
            butTime.Click += OnButTimeClick;
        }

        /// <summary>
        /// Sends Max, then Min, then Value to a single callback. int.MinValue marks a field that is
        /// not set and is skipped.
        /// </summary>
        private void InternalNotify(TimeChangedModel model, Action<int> notify)
        {
            if (model.Max != int.MinValue) notify?.Invoke(model.Max);
            if (model.Min != int.MinValue) notify?.Invoke(model.Min);
            if (model.Value != int.MinValue) notify?.Invoke(model.Value);
        }

        /// <summary>
        /// Drops leading '0' characters. The index goes up while the string shrinks, so a string of
        /// zeros does not always trim completely.
        /// </summary>
        private string ReplaceZeros(string str)
        {
            for (var i = 0; i < str.Length; i++)
            {
                if (str[i] != '0') break;

                str = str[(i + 1) ..];
            }

            return str;
        }

        private void ShowDateTimePicker(Action<TimeModel> dateSelectedAction, string tag)
        {
            var dateTimePicker = new DaldevelTimePickerFragment(dateSelectedAction, onHoursChangedFromPicker,
                onMinutesChangedFromPicker, onSecondsChangedFromPicker, ConvertStringToTime(), hideSeconds, minHours,
                maxHours, minMinutes, maxMinutes, minSeconds, maxSeconds);
            // The newest dialog becomes the target for later setter pushes. An older dialog stops
            // getting updates once a new one opens.
            onTimeChangedListener = dateTimePicker;

            // The dialog is shown only when the context is an AppCompatActivity. Otherwise nothing
            // opens, but the listener is still replaced.
            if (context is AppCompatActivity appCompatActivity)
                dateTimePicker.Show(appCompatActivity.SupportFragmentManager, tag);
        }
    }
}
