/*
 * Popover with a calendar, hour and minute spin buttons with an AM/PM combo, a seconds spin button
 * and a clear button. Each part is used only while its widget is visible. The Show* properties
 * simply read and write widget visibility. DateTime, Date and Time read and write only the visible
 * parts. Hidden parts read back as their minimum, so a popover that shows only the time returns
 * 0001-01-01 at that time. Closing the popover, by double-click or by clearing, fires Closed, and
 * the owner reads the result at that point.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;

namespace Client.Views.Controls
{
    internal class DateTimeSelectorPopover : Popover
    {
        public DateTimeSelectorPopover() : this(BuilderHelper.CreateBuilder()) {}

        private DateTimeSelectorPopover(Builder builder) : base(builder.GetRawOwnedObject("DateTimeSelectorPopover"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
        }
        
        public DateTime DateTime
        {
            // Joins the visible date and time parts. A hidden calendar gives DateOnly.MinValue
            // here.
            get => new(Date, Time);
            set
            {
                if (ShowDateSelection)
                {
                    // Only the calendar date is written when the calendar is shown. The time parts
                    // are written separately, and only when their widgets are visible.
                    calendar.Date = value.Date;
                }

                if (ShowTimeSelection)
                {
                    Hour = value.Hour;
                    Minute = value.Minute;
                }
                if (ShowSecondSelection)
                {
                    Second = value.Second;
                }
            }
        }

        public DateOnly Date
        {
            get
            {
                if (ShowDateSelection)
                {
                    var date = calendar.Date.Date;
                    return new DateOnly(date.Year, date.Month, date.Day);
                }
                
                return DateOnly.MinValue;
            }
            set
            {
                if (ShowDateSelection)
                {
                    calendar.Date = value.ToDateTime(TimeOnly.MinValue);
                }
            }
        }

        public TimeOnly Time
        {
            get
            {
                var hour = 0;
                var minute = 0;
                var second = 0;
                
                if (ShowTimeSelection)
                {
                    hour = Hour;
                    minute = Minute;
                }

                if (ShowSecondSelection)
                {
                    second = Second;
                }

                return new TimeOnly(hour, minute, second);
            }
            set
            {
                if (ShowTimeSelection)
                {
                    Hour = value.Hour;
                    Minute = value.Minute;
                }
                
                if (ShowSecondSelection)
                {
                    Second = value.Second;
                }
            }
        }

        public int Hour
        {
            // Turns the 12-hour spin value and the meridiem index into 0–23. Spin 12 with index 0
            // gives 0, and spin 3 with index 1 gives 15. This works only while the meridiem values
            // are 0 and 1.
            get => sbHour.ValueAsInt % 12 + 12 * cbMeridiem.GetSelectedValue<int>();
            set
            {
                // Turns a 24-hour value back into 12-hour form. 15 gives spin 3 and index 1, and
                // 12 gives spin 12 and index 1, which the getter reads back as 12.
                sbHour.Value = (value - 1) % 12 + 1;
                cbMeridiem.SelectValue(value / 12);
            }
        }

        public int Minute
        {
            get => sbMinute.ValueAsInt;
            // Values are stored modulo 60, so 75 shows as 15.
            set => sbMinute.Value = value % 60;
        }

        public int Second
        {
            get => sbSecond.ValueAsInt;
            set => sbSecond.Value = value % 60;
        }
        
        public bool ShowTimeSelection
        {
            get => boxTime.Visible;
            set => boxTime.Visible = value;
        }

        public bool ShowDateSelection
        {
            get => calendar.Visible;
            set => calendar.Visible = value;
        }
        
        public bool ShowSecondSelection
        {
            get => sbSecond.Visible;
            set => sbSecond.Visible = value;
        }

        /// <summary>
        /// The clear button's visibility follows this flag, and OnClear checks the flag again
        /// before acting.
        /// </summary>
        private bool clearSupported;
        public bool ClearSupported
        {
            get => clearSupported;
            set
            {
                clearSupported = value;
                butClear.Visible = value;
            }
        }
        

        #pragma warning disable 649
        [UI] private readonly Calendar calendar;
        [UI] private readonly Box boxTime;
        [UI] private readonly SpinButton sbHour;
        [UI] private readonly SpinButton sbMinute;
        [UI] private readonly SpinButton sbSecond;
        [UI] private readonly ComboBox cbMeridiem;
        [UI] private readonly Button butClear;

        #pragma warning restore 649

        /// <summary>
        /// Closing here fires Closed, and the owning selector treats that as committing the shown
        /// value.
        /// </summary>
        private void OnDateSelectedDoubleClick(object sender, EventArgs args)
        {
            Popdown();
        }

        private void OnClear(object sender, EventArgs args)
        {
            if (!clearSupported)
                return;
            
            // MinValue is the "cleared" value. Each visible part is set to zero before closing, so
            // the owner reads back exactly DateTime.MinValue.
            DateTime = DateTime.MinValue;
            Popdown();
        }
    }
}
