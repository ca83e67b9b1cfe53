/*
 * Vertical box of check buttons, one for each dictionary key, with an optional leading "select
 * all" button whose state sums up the others. Callers fill it with LoadValues, read the selection
 * as keys or as labels, and can resync the checks through RefreshAction. Toggling select all sets
 * every value button. Toggling a value button recomputes select all as off, inconsistent when only
 * some are checked, or fully on. Each handler detaches the other while it writes, so the two never
 * trigger each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Gtk;

namespace Client.Views.Controls;

public class CheckButtonList : Box
{
    public CheckButtonList(bool showSelectAll = true) : base(Orientation.Vertical, 5)
    {
        this.showSelectAll = showSelectAll;

        if (this.showSelectAll)
        {
            CheckButton chkSelectAllOut;
            // The label is the localized select-all text wrapped in parentheses.
            this.Add(chkSelectAllOut = new CheckButton("(" + UIResources.lblSelectAll + ")") { Visible = true });
            chkSelectAll = chkSelectAllOut;
            chkSelectAll.Toggled += OnSelectAll;
        }
        
        this.Visible = true;
    }

    /// <summary>
    /// Refresh calls this once for each key, and the result becomes that button's checked state.
    /// </summary>
    public Predicate<object> RefreshAction { get; set; }

    public IEnumerable<object> SelectedValues => this.values.Where(pair => pair.Value.Active).Select(pair => pair.Key);

    public IEnumerable<string> SelectedStringValues => this.values.Where(pair => pair.Value.Active).Select(pair => pair.Value.Label);

    private IEnumerable<CheckButton> CheckButtons => this.values.Select(pair => pair.Value).ToArray();

    public void SelectAll()
    {
        // With no select-all button, each value button is checked directly. Otherwise, checking
        // select all cascades to the value buttons through OnSelectAll.
        if (this.chkSelectAll == null)
        {
            foreach (var button in this.values.Values)
            {
                button.Active = true;
            }

            return;
        }

        this.chkSelectAll.Active = true;
    }

    public string GetSelectedValuesToString(string separator) => string.Join(separator, this.SelectedStringValues);


    public void Clear()
    {
        this.values.Clear();

        
        if (this.chkSelectAll != null)
        {
            // Detached so that resetting select all does not run OnSelectAll.
            this.chkSelectAll.Toggled -= OnSelectAll;
            this.chkSelectAll.Visible = false;
            this.chkSelectAll.Active = false;
            this.chkSelectAll.Toggled += OnSelectAll;
        }

        this.ClearWidgets([this.chkSelectAll]);
    }

    public void Refresh()
    {
        if (this.RefreshAction == null)
        {
            return;
        }

        foreach (var (key, checkButton) in this.values)
        {
            checkButton.Active = this.RefreshAction(key);
        }
    }

    public void LoadValues(Dictionary<object, string> pValues)
    {
        // Loading starts from an empty set rather than appending to the previous buttons.
        this.Clear();

        foreach (var (key, value) in pValues)
        {
            var checkButton = new CheckButton(value) { Visible = true };

            checkButton.Toggled += this.OnSelectValue;

            // Duplicate keys cannot occur here, because the source is itself a dictionary.
            this.values.Add(key, checkButton);

            this.Add(checkButton);
        }

        if (this.chkSelectAll != null)
        {
            this.chkSelectAll.Visible = true;
        }
    }

    private void OnSelectAll(object sender, EventArgs args)
    {
        // If Toggled fires while select all is inconsistent, it is cleared and forced on, so the
        // click checks every value instead of clearing them.
        if (this.chkSelectAll.Inconsistent)
        {
            this.chkSelectAll.Inconsistent = false;
            this.chkSelectAll.Active = true;
        }

        foreach (var button in this.values.Values)
        {
            var toggleButton = (ToggleButton)button;
            toggleButton.Toggled -= this.OnSelectValue;
            toggleButton.Active = this.chkSelectAll.Active;
            toggleButton.Toggled += this.OnSelectValue;
        }
    }

    private void OnSelectValue(object sender, EventArgs args)
    {
        if (sender is not CheckButton || this.chkSelectAll == null)
        {
            return;
        }

        this.chkSelectAll.Toggled -= this.OnSelectAll;
        var checkedValueCount = this.CheckButtons.Count(button => button.Active);

        try
        {
            // Example: with 3 values, 2 checked gives Active and Inconsistent, 3 checked gives
            // Active only, and 0 checked gives neither.
            if (checkedValueCount > 0)
            {
                this.chkSelectAll.Active = true;
            }
            else
            {
                this.chkSelectAll.Active = false;
                this.chkSelectAll.Inconsistent = false;
                return;
            }

            if (checkedValueCount < this.values.Count)
            {
                this.chkSelectAll.Inconsistent = true;
                return;
            }

            if (checkedValueCount == this.values.Count)
            {
                this.chkSelectAll.Inconsistent = false;
                return;
            }
        }
        finally
        {
            // Reattached in finally, so the early returns cannot leave select all disconnected.
            this.chkSelectAll.Toggled += this.OnSelectAll;
        }
    }

    private readonly CheckButton chkSelectAll;
    private readonly Dictionary<object, CheckButton> values = new();
    private readonly bool showSelectAll = true;
}
