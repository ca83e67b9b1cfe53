using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using Application = Android.App.Application;

namespace Client.CustomComponents
{
    /// <summary>
    /// Two-step dialog: a date is chosen first, then Next opens a time picker, and the combined
    /// value is passed to the callback with seconds set to zero.
    /// </summary>
    public class DaldevelDateTimePickerFragment : AndroidX.Fragment.App.DialogFragment
    {
        private const string TIME_PICKER_TAG = "TIME_PICKER";

        #region Fields

        private readonly Action<DateTime> dateSelectedAction;
        private DateTime dateTime = DateTime.Now;

        #endregion

        #region Constructors

        /// <summary>
        /// The callback lives only in this instance; a fragment recreated by the system would not
        /// have it.
        /// </summary>
        public DaldevelDateTimePickerFragment(Action<DateTime> onDateSelected)
        {
            dateSelectedAction = onDateSelected;
        }

        #endregion

        #region Public methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Orientation stays fixed while the dialog is open so the activity is not recreated
            // and the callback is kept.
            LockScreenOrientation();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialogLayout = Activity.LayoutInflater.Inflate(Resource.Layout.DaldevelDateTimePickerFragment, null);
            
            var datePicker = dialogLayout.FindViewById<DatePicker>(Resource.Id.datePicker);
            // DatePicker months are zero-based, so March is passed as 2.
            datePicker.Init(dateTime.Year, dateTime.Month - 1, dateTime.Day, null);

            var dialogBuilder = new AlertDialog.Builder(Activity);
            dialogBuilder.SetView(dialogLayout);
            dialogBuilder.SetPositiveButton(Daldevel.RemoteDesktopManager.Properties.UIResources.lblNext, (sender, args) => { });
            dialogBuilder.SetNegativeButton(Daldevel.RemoteDesktopManager.Properties.UIResources.lblCancel, (sender, args) => Dismiss());

            var dialog = dialogBuilder.Create();
            // The dialog must be shown before GetButton returns the positive button; hooking it
            // here keeps Next from closing the date dialog.
            dialog.Show();

            dialog.GetButton((int) DialogButtonType.Positive).Click += (sender, args) =>
            {
                ShowDateTimePicker(timeModel =>
                {
                    if (timeModel != null)
                    {
                        // Adding one converts the zero-based picker month back; seconds are
                        // dropped.
                        dateTime = new DateTime(datePicker.Year, datePicker.Month + 1, datePicker.DayOfMonth, timeModel.Hours, timeModel.Minutes, 0);
                        dateSelectedAction(dateTime);
                        dialog.Dismiss();
                    }
                    else
                    {
                        // A null result means the time step was cancelled; orientation is locked
                        // again while the date dialog stays open.
                        LockScreenOrientation();
                    }
                });
            };

            return dialog;
        }

        /// <summary>
        /// Orientation is released on every dismissal, including cancel.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            UnlockScreenOrientation();
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Only portrait and landscape are locked; any other configuration value leaves orientation
        /// as it is.
        /// </summary>
        private void LockScreenOrientation()
        {
            FragmentActivity activity = Activity;

            if (activity == null)
            {
                return;
            }

            var currentOrientation = activity.Resources.Configuration.Orientation;

            if (currentOrientation == Android.Content.Res.Orientation.Portrait)
            {
                activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
            else if (currentOrientation == Android.Content.Res.Orientation.Landscape)
            {
                activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
            }
        }

        private void ShowDateTimePicker(Action<TimeModel> dateSelectedAction)
        {
            var timeModel = new TimeModel
            {
                Hours = dateTime.Hour,
                Minutes = dateTime.Minute,
                Seconds = dateTime.Second
            };

            // The time picker is a child fragment so it shares this dialog's lifetime; ranges
            // cover a full 24-hour day.
            var dialogFragment = new DaldevelTimePickerFragment(dateSelectedAction, timeModel: timeModel, hoursMin: 0, hoursMax: 23, minutesMin: 0, minutesMax: 59, secondsMin: 0, secondsMax: 59);
            dialogFragment.Show(ChildFragmentManager, TIME_PICKER_TAG);
        }

        private void UnlockScreenOrientation()
        {
            FragmentActivity activity = Activity;

            if (activity == null)
            {
                return;
            }

            // Unspecified returns orientation control to the system.
            activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
        }
        #endregion
    }
}
