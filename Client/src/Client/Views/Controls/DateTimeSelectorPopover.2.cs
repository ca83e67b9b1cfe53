/*
 * Popover holding a calendar, hour, minute and second spin buttons with an AM/PM combo, and a
 * clear button. The owner shows or hides each part and reads the value back as a calendar day plus
 * separate Hour, Minute and Second. Double-clicking a day or pressing clear closes the popover,
 * and the owner handles the close.
 */
using System;
using System.Globalization;
using Client.Utils;
using Gtk;
using Button = Gtk.Button;
using Label = Gtk.Label;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.Controls;

internal class DateTimeSelectorPopover : Popover
{
    /// <summary>
    /// These [UI] fields stay null until Autoconnect fills them from the builder objects of the
    /// same names.
    /// </summary>
    [UI]
    private readonly Calendar calendar;

    [UI]
    private readonly Box boxTime;

    [UI]
    private readonly SpinButton sbHour;

    [UI]
    private readonly SpinButton sbMinute;

    [UI]
    private readonly SpinButton sbSecond;
    
    [UI]
    private readonly ComboBox cbMeridiem;

    [UI]
    private readonly Button butClear;
    
    private bool clearSupported;

    public DateTimeSelectorPopover() : this(Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private DateTimeSelectorPopover(Builder builder) : base(builder.GetRawOwnedObject("DateTimeSelectorPopover"))
    {
        builder.Autoconnect(this);
        Helpers.BuilderHelper.Translate(this);
    }

    public DateTime Date
    {
        // Returns the day only, and the time has to be read through Hour, Minute and Second.
        get => calendar.Date.Date;

        set
        {
            // Only visible parts are written, so a hidden control keeps its old value.
            if (ShowDateSelection)
            {
                calendar.Date = value;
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

    public int Hour
    {
        // Converts the 12-hour spin value plus the meridiem index to 24-hour time. For example, 3
        // with index 1 gives 15, and 12 with index 1 gives 0 + 12 = 12.
        get => sbHour.ValueAsInt % 12 + 12 * cbMeridiem.GetSelectedValue(-1);

        set
        {
            // For example, 15 stores 3 with index 1, and 12 stores 12 with index 1, so reading
            // back returns the same hour.
            sbHour.Value = (value - 1) % 12 + 1;
            cbMeridiem.SetValue(value / 12, -1);
        }
    }

    public int Minute
    {
        get => sbMinute.ValueAsInt;

        // Values of 60 or more wrap around, so 75 is stored as 15.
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

    public bool ClearSupported
    {
        get => clearSupported;

        set
        {
            clearSupported = value;
            butClear.Visible = value;
        }
    }

    private void OnDateSelectedDoubleClick(object sender, EventArgs args)
    {
        // Popping down raises Closed, and the owner reads the chosen date there.
        Popdown();
    }
    
    private void OnClear(object sender, EventArgs args)
    {
        if (!clearSupported)
        {
            return;
        }
        
        // Writes the MinValue sentinel that the owner reads as "clear".
        Date = DateTime.MinValue;
        Popdown();
    }
}
