/*
 * Toggle button that shows a date, a time or both as its label and opens a DateTimeSelectorPopover
 * for editing. When the button is switched on, the popover is loaded from Date and opened. When
 * the popover closes, OnSelectorPopDown reads it back. It then clears the value, rejects a value
 * outside MinDate/MaxDate, or builds a new Date, and raises OnDateSelected. The Select* flags are
 * kept both here and on the popover, and they decide which parts are shown and which format the
 * label uses.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls
{
    public class DateTimeSelector : ToggleButton
    {
        private readonly DateTimeSelectorPopover selectorPopover;
        private DateTime? date;
        private bool selectDate = true;
        private bool selectTime;
        private bool selectSecond;
        private DateTime? minDate;
        private DateTime? maxDate;

        public DateTimeSelector(IntPtr raw) : base(raw)
        {
            Visible = true;
            Sensitive = true;

            // Date is set before the popover exists. This works because UpdateLabel uses only the
            // date and the format flags.
            Date = DateTime.Now;

            Toggled += OnToggle;

            // The Select* setters write to selectorPopover, so they cannot be used until this
            // object has been created.
            selectorPopover = new DateTimeSelectorPopover
            {
                ShowTimeSelection = selectTime,
                ShowDateSelection = SelectDate,
                RelativeTo = this,
                DateTime = date ?? DateTime.MinValue
            };
            selectorPopover.Hide();
            selectorPopover.Closed += OnSelectorPopDown;


            Visible = true;
            Sensitive = true;
        }

        public event EventHandler OnDateSelected;

        public DateTime? Date
        {
            get => date;
            set
            {
                date = value;
                UpdateLabel();
            }
        }

        /// <summary>
        /// A null Date reads as DateTime.MinValue, which is the same value the popover uses to mean
        /// "cleared".
        /// </summary>
        public DateTime DateValue => date ?? DateTime.MinValue;

        public bool SelectTime
        {
            get => selectTime;
            set
            {
                selectTime = value;
                selectorPopover.ShowTimeSelection = selectTime;
                UpdateLabel();
            }
        }

        public bool SelectSecond
        {
            get => selectSecond;
            set
            {
                selectSecond = value;
                selectorPopover.ShowSecondSelection = selectSecond;
                UpdateLabel();
            }
        }
        
        public bool SelectDate
        {
            get => selectDate;
            set
            {
                selectDate = value;
                selectorPopover.ShowDateSelection = selectDate;
                UpdateLabel();
            }
        }

        public bool ClearSupported
        {
            get => selectorPopover.ClearSupported;
            set => selectorPopover.ClearSupported = value;
        }

        /// <summary>
        /// The limits are checked only when the popover closes, not when Date is set in code.
        /// </summary>
        public DateTime? MinDate
        {
            get => minDate;
            set => minDate = value;
        }

        public DateTime? MaxDate
        {
            get => maxDate;
            set => maxDate = value;
        }

        /// <summary>
        /// Picks the format from the flags. Date and time together use the full date-time format,
        /// and seconds only affect the time-only format. With no flag set the format is empty, so
        /// ToString falls back to the general format.
        /// </summary>
        private string DateFormat
        {
            get
            {
                if (selectTime && selectDate)
                    return FormatManager.GetDateTimeFormat(false, false);
                if (selectDate)
                    return FormatManager.GetDateFormat();
                if (selectTime)
                    return FormatManager.GetTimeFormat(selectSecond);
                return string.Empty;
            }
        }

        private void UpdateLabel()
        {
            Label = date?.ToString(DateFormat) ?? string.Empty;
        }

        /// <summary>
        /// Active is true when the user presses the button in. The popover is loaded with the
        /// current value each time, so edits that were thrown away earlier do not carry over.
        /// </summary>
        private void OnToggle(object sender, EventArgs args)
        {
            if (Active)
            {
                selectorPopover.DateTime = Date ?? DateTime.MinValue;
                selectorPopover.Popup();
            }
            else
            {
                selectorPopover.Popdown();
            }
        }

        /// <summary>
        /// Runs on every close, including double-click and clear. OnToggle is unhooked while the
        /// button is switched off, so it does not call Popdown a second time.
        /// </summary>
        private void OnSelectorPopDown(object sender, EventArgs e)
        {
            Toggled -= OnToggle;
            Active = false;
            Toggled += OnToggle;

            var dateTime = selectorPopover.DateTime;
            // MinValue counts as "cleared" only when clearing is enabled. Otherwise it is checked
            // against the limits like any other value.
            if (ClearSupported && selectorPopover.DateTime == DateTime.MinValue)
            {
                Date = null;
            }
            else
            {
                // When the value is out of range, a notice is shown and the method returns. Date
                // stays as it was and OnDateSelected is not raised, but the button is already
                // switched off.
                if (MinDate != null && selectorPopover.DateTime < MinDate ||
                    MaxDate != null && selectorPopover.DateTime > MaxDate)
                {
                    UIManager.ShowNotificationMessage(MsgResources.InvalidDate, this);
                    return;
                }
                
                // Parts that are not shown become zero. For example, a time of 14:35:20 with
                // SelectSecond off is stored as 14:35:00.
                Date = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                    selectTime ? selectorPopover.Hour : 0, selectTime ? selectorPopover.Minute : 0, 
                    selectSecond ? selectorPopover.Second : 0);
            }

            OnDateSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
