using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Models;
using _Microsoft.Android.Resource.Designer;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using Orientation = Android.Content.Res.Orientation;
using View = Android.Views.View;

namespace Client.CustomComponents
{
    /// <summary>
    /// Dialog with hour, minute and second wheels. Limits and callbacks are passed in the
    /// constructor, so after the fragment is recreated by the system they are missing.
    /// </summary>
    public class DaldevelTimePickerFragment : DialogFragment, IOnTimeChangedListener
    {
        private readonly bool hideSeconds;
        private readonly int maxHours;
        private readonly int maxMinutes;
        private readonly int maxSeconds;
        private readonly int minHours;
        private readonly int minMinutes;
        private readonly int minSeconds;
        private readonly Action<int> onHoursChangedFromPicker;
        private readonly Action<int> onMinutesChangedFromPicker;
        private readonly Action<int> onSecondsChangedFromPicker;
        private readonly Action<TimeModel> timeSelectedAction;
        private NumberPicker hourPicker;
        private NumberPicker minutePicker;
        private NumberPicker secondPicker;
        private TimeModel time;

        public DaldevelTimePickerFragment(Action<TimeModel> onTimeSelected, Action<int> onHoursChangedFromPicker,
            Action<int> onMinutesChangedFromPicker, Action<int> onSecondsChangedFromPicker, TimeModel time, bool hideSeconds, int minHours,
            int maxHours, int minMinutes, int maxMinutes, int minSeconds, int maxSeconds)
        {
            timeSelectedAction = onTimeSelected;
            this.time = time;
            this.hideSeconds = hideSeconds;
            this.minHours = minHours;
            this.maxHours = maxHours;
            this.minMinutes = minMinutes;
            this.maxMinutes = maxMinutes;
            this.minSeconds = minSeconds;
            this.maxSeconds = maxSeconds;
            this.onHoursChangedFromPicker = onHoursChangedFromPicker;
            this.onMinutesChangedFromPicker = onMinutesChangedFromPicker;
            this.onSecondsChangedFromPicker = onSecondsChangedFromPicker;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockScreenOrientation();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.DaldevelTimePickerFragment, null);
            hourPicker = view.FindViewById<NumberPicker>(Resource.Id.pckHours);
            minutePicker = view.FindViewById<NumberPicker>(Resource.Id.pckMinutes);
            secondPicker = view.FindViewById<NumberPicker>(Resource.Id.pckSeconds);

            view.FindViewById<TextView>(Resource.Id.lblHours).Text = UIResources.lblHours;
            view.FindViewById<TextView>(Resource.Id.lblMinutes).Text = UIResources.lblMinutes;
            view.FindViewById<TextView>(Resource.Id.lblSeconds).Text = UIResources.lblSeconds;

            if (hideSeconds) view.FindViewById<ViewGroup>(Resource.Id.vgSeconds).Visibility = ViewStates.Gone;

            // A limit of -1 or below means "no limit", and the full range 0–23 or 0–59 is used.
            // The minimum is set after the maximum.
            hourPicker.MaxValue = maxHours <= -1 ? 23 : maxHours;
            hourPicker.MinValue = minHours <= -1 ? 0 : minHours;
            hourPicker.Value = time.Hours;

            minutePicker.MaxValue = maxMinutes <= -1 ? 59 : maxMinutes;
            minutePicker.MinValue = minMinutes <= -1 ? 0 : minMinutes;
            minutePicker.Value = time.Minutes;

            secondPicker.MaxValue = maxSeconds <= -1 ? 59 : maxSeconds;
            secondPicker.MinValue = minSeconds <= -1 ? 0 : minSeconds;
            secondPicker.Value = time.Seconds;

            hourPicker.ValueChanged -= HourPickerValueChanged;
            hourPicker.ValueChanged += HourPickerValueChanged;

            minutePicker.ValueChanged -= MinutePickerValueChanged;
            minutePicker.ValueChanged += MinutePickerValueChanged;

            secondPicker.ValueChanged -= SecondPickerValueChanged;
            secondPicker.ValueChanged += SecondPickerValueChanged;

            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(view);

            // Empty handlers make the buttons appear. Their real handlers are attached after Show,
            // because the buttons do not exist until then.
            builder.SetPositiveButton(UIResources.butOk, (sender, args) => { });
            builder.SetNegativeButton(UIResources.lblCancel, (sender, args) => { });

            var dialog = builder.Create();
            dialog.Show();

            dialog.GetButton((int) DialogButtonType.Positive).Click += (sender, args) =>
            {
                time = new TimeModel
                {
                    Hours = hourPicker.Value,
                    Minutes = minutePicker.Value,
                    Seconds = secondPicker.Value
                };

                timeSelectedAction.Invoke(time);
                dialog.Dismiss();
            };

            // Cancel reports null so the caller can tell it apart from a chosen time.
            dialog.GetButton((int) DialogButtonType.Negative).Click += (sender, args) =>
            {
                timeSelectedAction.Invoke(null);
                dialog.Dismiss();
            };

            return dialog;
        }

        /// <summary>
        /// Restores free rotation locked in OnCreate. This runs however the dialog closes.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            UnlockScreenOrientation();
        }

        /// <summary>
        /// Called by the owning time field when it changes limits or values while the dialog is
        /// open. The pickers are null until OnCreateDialog runs, so this assumes the dialog is
        /// already built.
        /// </summary>
        public void OnTimeChanged(TimeChangedModel timeChangedModel)
        {
            switch (timeChangedModel.ControlType)
            {
                case ControlType.Hour:
                    UpdateControl(hourPicker, timeChangedModel);
                    break;
                case ControlType.Minute:
                    UpdateControl(minutePicker, timeChangedModel);
                    break;
                case ControlType.Second:
                    UpdateControl(secondPicker, timeChangedModel);
                    break;
            }
        }

        private void HourPickerValueChanged(object sender, NumberPicker.ValueChangeEventArgs args)
        {
            onHoursChangedFromPicker?.Invoke(hourPicker.Value);
        }

        /// <summary>
        /// Holds the current orientation while the dialog is open, so a rotation does not recreate
        /// the fragment without its constructor arguments.
        /// </summary>
        private void LockScreenOrientation()
        {
            if (Activity is not { } activity) return;

            var orientation = activity.Resources.Configuration.Orientation;

            if (orientation == Orientation.Portrait)
                activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            else if (orientation == Orientation.Landscape)
                activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
        }

        private void MinutePickerValueChanged(object sender, NumberPicker.ValueChangeEventArgs args)
        {
            onMinutesChangedFromPicker?.Invoke(minutePicker.Value);
        }

        private void SecondPickerValueChanged(object sender, NumberPicker.ValueChangeEventArgs args)
        {
            onSecondsChangedFromPicker?.Invoke(secondPicker.Value);
        }

        private void UnlockScreenOrientation()
        {
            if (Activity is not { } activity) return;
            activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
        }

        private void UpdateControl(NumberPicker picker, TimeChangedModel model)
        {
            int GetCorrectPickerValue()
            {
                if (model.Value > picker.MaxValue) return picker.MaxValue;

                if (model.Value < picker.MinValue) return picker.MinValue;

                return model.Value;
            }

            // Below -1 means the field was not set, so the current limit is kept. -1 restores the
            // full range, as when the dialog is built: a maximum of 23 or 59 and a minimum of 0.
            picker.MaxValue = model.Max < -1 ? picker.MaxValue : model.Max == -1 ? (model.ControlType == ControlType.Hour ? 23 : 59) : model.Max;
            picker.MinValue = model.Min < -1 ? picker.MinValue : model.Min == -1 ? 0 : model.Min;
            // The incoming value is clamped to the updated range. -1 or below leaves the wheel
            // where it is.
            picker.Value = model.Value <= -1 ? picker.Value : GetCorrectPickerValue();
        }
    }
}
