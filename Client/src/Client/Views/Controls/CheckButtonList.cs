/*
 * A vertical list of check buttons, one for each key of the dictionary passed to LoadValues, with
 * an optional select-all button on top. Toggling the select-all button pushes its state to every
 * value button. Toggling a value button recomputes the select-all state as checked, unchecked or
 * inconsistent. Each side detaches the other's handler while it writes, so the two do not loop.
 * Callers read the checked keys or labels, or set states through RefreshAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;


namespace Client.Views.Controls;


public class CheckButtonList : Box
{
    private readonly CheckButton chkSelectAll;
    /// <summary>
    /// Maps each caller-supplied key to its button; the keys come from the dictionary passed to
    /// LoadValues.
    /// </summary>
    private readonly Dictionary<object, CheckButton> values = new Dictionary<object, CheckButton>();

    private readonly bool showSelectAll = true;

    public CheckButtonList(bool showSelectAll = true) : base(Orientation.Vertical, 5)
    {
        this.showSelectAll = showSelectAll;
        if (this.showSelectAll)
        {
            this.Add(this.chkSelectAll = new CheckButton($"({UIResources.lblSelectAll})") {Visible = true});
            this.chkSelectAll.Toggled += this.OnSelectAll;
        }

        this.Visible = true;
    }


    /// <summary>
    /// Called for each key in Refresh; its result becomes the checked state of that key's button.
    /// </summary>
    public Predicate<object> RefreshAction { get; set; }

    public IEnumerable<object> SelectedValues => this.values.Where((KeyValuePair<object, CheckButton> pair) => pair.Value.Active).Select((KeyValuePair<object, CheckButton> pair) => pair.Key);

    public IEnumerable<string> SelectedStringValues => this.values.Where((KeyValuePair<object, CheckButton> pair) => pair.Value.Active).Select((KeyValuePair<object, CheckButton> pair) => ((Button)pair.Value).Label);


    private IEnumerable<CheckButton> CheckButtons => this.values.Select((KeyValuePair<object, CheckButton> pair) => pair.Value).ToArray<CheckButton>();


    public void SelectAll()
    {
        // Without a select-all button, the value buttons are checked directly. Otherwise, checking
        // the select-all button lets OnSelectAll pass the state on to them.
        if (this.chkSelectAll == null)
        {
            foreach (CheckButton checkButton in this.values.Values)
            {
                checkButton.Active = true;
            }

            return;
        }

        this.chkSelectAll.Active = true;
    }

    public string GetSelectedValuesToString(string separator)
    {
        return string.Join(separator, this.SelectedStringValues);
    }

    public void Clear()
    {
        this.values.Clear();

        if (this.chkSelectAll != null)
        {
            // The handler is detached so that resetting the select-all state does not toggle the
            // value buttons.
            this.chkSelectAll.Toggled -= this.OnSelectAll;
            this.chkSelectAll.Visible = false;
            this.chkSelectAll.Active = false;
            this.chkSelectAll.Toggled += this.OnSelectAll;
        }

        this.ClearWidgets(this.chkSelectAll);
    }

    public void Refresh()
    {
        if (this.RefreshAction == null)
        {
            return;
        }

        foreach (var (item, checkButton) in this.values)
        {
            // Each change fires OnSelectValue, so the select-all state follows the refreshed
            // values.
            checkButton.Active = this.RefreshAction(item);
        }
    }

    public void LoadValues(Dictionary<object, string> pValues)
    {
        this.Clear();
        foreach (var (item, text) in pValues)
        {
            CheckButton checkButton = new CheckButton(text) {Visible = true};
            checkButton.Toggled += this.OnSelectValue;
            this.values.Add(item, checkButton);
            this.Add(checkButton);
        }

        if (this.chkSelectAll != null)
        {
            this.chkSelectAll.Visible = true;
        }
    }

    private void OnSelectAll(object sender, EventArgs args)
    {
        // An inconsistent select-all button is forced to checked, so the loop below checks every
        // value.
        if (this.chkSelectAll.Inconsistent)
        {
            this.chkSelectAll.Inconsistent = false;
            this.chkSelectAll.Active = true;
        }
        foreach (CheckButton checkButton in this.values.Values)
        {
            ToggleButton toggleButton = checkButton;
            // OnSelectValue is detached so the select-all state is not recomputed for every
            // button.
            toggleButton.Toggled -= this.OnSelectValue;
            toggleButton.Active = this.chkSelectAll.Active;
            toggleButton.Toggled += this.OnSelectValue;
        }
    }

    private void OnSelectValue(object sender, EventArgs args)
    {
        if (!(sender is CheckButton) || chkSelectAll == null) {
            return;
        }

        chkSelectAll.Toggled -= OnSelectAll;
        
        try {
            // Example with 5 values: 0 checked gives unchecked; 3 gives checked and inconsistent;
            // 5 gives checked and consistent.
            int activeCount = CheckButtons.Count(button => button.Active);

            this.chkSelectAll.Active = activeCount > 0;

            switch (activeCount) {
                case 0:
                    this.chkSelectAll.Inconsistent = false;
                    return;
                case var count when count < this.values.Count:
                    this.chkSelectAll.Inconsistent = true;
                    break;
                default: {
                    if (activeCount == this.values.Count) {
                        this.chkSelectAll.Inconsistent = false;
                    }

                    break;
                }
            }
        }
        finally {
            chkSelectAll.Toggled += OnSelectAll;
        }
    }
}
