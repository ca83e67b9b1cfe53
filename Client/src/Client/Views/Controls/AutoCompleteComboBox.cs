/*
 * Restricts a combo box's editable entry to text that is a prefix of at least one item in its list
 * model, compared case-insensitively. Each entry change scans the model. An exact match selects
 * that row, and text that no item starts with is replaced by the last accepted value, held in
 * previousValue.
 */
using System;
using Gtk;


namespace Client.Views.Controls;
public class AutoCompleteComboBox : ComboBox
{
    private string previousValue = string.Empty;

    public AutoCompleteComboBox(IntPtr raw) : base(raw)
    {
        // Without an entry there is nothing to filter, so no handlers are attached.
        if (!HasEntry)
        {
            return;
        }

        this.previousValue = Entry.Text;
        Entry.Changed += this.OnChange;
        if (Entry.Completion != null)
        {
            Entry.Completion.MatchFunc = new EntryCompletionMatchFunc(this.CompletionMatchFunc);
        }
    }

    /// <summary>
    /// Falls back to column 0 when there is no entry or no completion.
    /// </summary>
    private int AutoCompletionColumn => Entry?.Completion?.TextColumn ?? 0;

    private bool CompletionMatchFunc(EntryCompletion completion, string key, TreeIter iter)
    {
        if (!(completion.Model.GetValue(iter, this.AutoCompletionColumn) is string value2))
        {
            return false;
        }
        return value2.StartsWith(key, StringComparison.CurrentCultureIgnoreCase);
    }

    private void OnChange(object sender, EventArgs args)
    {
        if (!(sender is Entry entry))
        {
            return;
        }

        if (!(this.Model is ListStore listStore))
        {
            return;
        }

        bool contained = false;
        listStore.Foreach((model, _, iter) =>
        {
            if (!(model.GetValue(iter, this.AutoCompletionColumn) is string value2))
            {
                return false;
            }

            if (!value2.StartsWith(entry.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            contained = true;

            // SetActiveIter rewrites the entry text, so the handler is detached around it to avoid
            // re-entering OnChange. Returning true ends the Foreach scan.
            if (value2.Equals(entry.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                Entry.Changed -= this.OnChange;
                this.SetActiveIter(iter);
                Entry.Changed += this.OnChange;
                return true;
            }
            return false;
        });
        if (contained)
        {
            this.previousValue = Entry.Text;
            return;
        }

        // Example: with items Alpha and Beta and previous value Al, typing Alx matches no prefix,
        // so the entry goes back to Al.
        Entry.Changed -= this.OnChange;
        Entry.Text = this.previousValue;
        Entry.Changed += this.OnChange;
    }
}
