/*
 * Toggle button that shows a formatted date, time or both and opens a popover to edit the value.
 * Pressing the button opens the popover with the current value. Closing the popover reads the
 * calendar and the spin buttons back into Date, clears it when the clear sentinel comes back, and
 * raises OnDateSelected. The SelectDate, SelectTime and SelectSecond flags decide the label format
 * and which popover controls are shown.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls;

public class DateTimeSelector : ToggleButton
{
    private readonly DateTimeSelectorPopover selectorPopover;

    private DateTime? date;
    private bool selectTime;
    private bool selectSecond;
    private bool selectDate = true;

    public DateTimeSelector(IntPtr raw) : base(raw)
    {
        Visible = true;
        Sensitive = true;

        // Safe before the popover exists, because this setter only updates the label, which reads
        // the flag fields and not the popover.
        Date = DateTime.Now;

        Toggled += OnToggle;

        // The popover gets the current flags and value. Setting SelectTime, SelectSecond or
        // SelectDate before this line would throw, because those setters touch the popover.
        selectorPopover = new DateTimeSelectorPopover
        {
            ShowTimeSelection = selectTime,
            ShowDateSelection = SelectDate,
            RelativeTo = this,
            Date = Date ?? DateTime.MinValue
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
    /// Non-nullable view in which a cleared value reads as DateTime.MinValue.
    /// </summary>
    public DateTime DateValue => Date ?? DateTime.MinValue;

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
    /// Date and time together win over either one alone. With neither flag set, the format is
    /// empty, so ToString falls back to the general format.
    /// </summary>
    private string DateFormat
    {
        get
        {
            if (selectTime && selectDate)
            {
                return FormatManager.GetDateTimeFormat();
            }

            if (selectDate)
            {
                return FormatManager.GetDateFormat();
            }

            if (selectTime)
            {
                return FormatManager.GetTimeFormat(selectSecond);
            }

            return string.Empty;
        }
    }

    private void UpdateLabel()
    {
        // A cleared (null) date shows an empty label.
        Label = Date?.ToString(DateFormat) ?? string.Empty;
    }

    private void OnToggle(object sender, EventArgs args)
    {
        if (Active)
        {
            // The popover is refreshed from Date on each open, so edits left from a previous
            // session are discarded.
            selectorPopover.Date = Date ?? DateTime.MinValue;
            selectorPopover.Popup();
        }
        else
        {
            selectorPopover.Popdown();
        }
    }

    private void OnSelectorPopDown(object sender, EventArgs e)
    {
        // Unhooking stops Active = false from calling OnToggle and asking an already closed
        // popover to pop down again.
        Toggled -= OnToggle;
        Active = false;
        Toggled += OnToggle;
        
        var selectedDate = selectorPopover.Date;
        
        // MinValue is the popover's clear signal, and it only clears Date when clearing is
        // enabled.
        if(ClearSupported && selectorPopover.Date == DateTime.MinValue)
        {
            Date = null;
        }
        else
        {
            // The calendar gives only the day, so the time parts come from the spin buttons. A
            // part that is not selected is zeroed. For example, with SelectTime on and
            // SelectSecond off, 14:30:45 in the popover becomes 14:30:00.
            Date = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, selectTime ? selectorPopover.Hour : 0,
                selectTime ? selectorPopover.Minute : 0, selectSecond ? selectorPopover.Second : 0);
        }

        // Raised after both a pick and a clear, so a handler sees the updated Date.
        OnDateSelected?.Invoke(this, EventArgs.Empty);
    }
}
