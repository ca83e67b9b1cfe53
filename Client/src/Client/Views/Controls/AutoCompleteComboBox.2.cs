/*
 * Restricts an editable combo box to text that is a prefix of one of its list rows. Each edit is
 * checked case-insensitively against the list store: an exact match selects that row, a prefix
 * match is kept, and any other text is reverted to the last kept value. Completion uses the same
 * prefix rule.
 */
using System;
using Gtk;

namespace Client.Views.Controls;

public class AutoCompleteComboBox : ComboBox
{
    private string previousValue = string.Empty;

    public AutoCompleteComboBox(IntPtr raw) : base(raw)
    {
        // Without an entry there is no text to watch, so nothing is hooked up.
        if (!HasEntry)
        {
            return;
        }

        previousValue = Entry.Text;
        Entry.Changed += OnChange;

        if (Entry.Completion is not null)
        {
            Entry.Completion.MatchFunc = CompletionMatchFunc;
        }

    }

    /// <summary>
    /// Falls back to column 0 when there is no entry or no completion.
    /// </summary>
    private int AutoCompletionColumn => this.Entry?.Completion?.TextColumn ?? 0;

    private bool CompletionMatchFunc(EntryCompletion completion, string key, TreeIter iter) {
        
        if (completion.Model.GetValue(iter, this.AutoCompletionColumn) is not string label)
        {
            return false;
        }

        return label.StartsWith(key, StringComparison.CurrentCultureIgnoreCase);
    }

    private void OnChange(object sender, EventArgs args)
    {
        if (sender is not Entry entry)
        {
            return;
        }

        if (this.Model is not ListStore listStore)
        {
            return;
        }

        bool contained = false;

        // Foreach stops at the first row returning true, so it goes on past prefix matches until
        // the exactly matching row is made active.
        listStore.Foreach(delegate (ITreeModel model, TreePath _, TreeIter iter) {

            if (model.GetValue(iter, this.AutoCompletionColumn) is not string label)
            {
                return false;
            }

            if (!label.StartsWith(entry.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            contained = true;

            if (label.Equals(entry.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                // The handler is detached while selecting, because selecting rewrites the entry
                // text and would re-enter this handler.
                Entry.Changed -= OnChange;
                this.SetActiveIter(iter);
                Entry.Changed += OnChange;
                return true;
            }

            return false;
        });

        if (contained)
        {

            this.previousValue = Entry.Text;
            return;
        }


        // Example: with rows "Alpha" and "Beta", typing "Alx" after "Al" matches no prefix, so
        // "Al" is restored without the check running again.
        Entry.Changed -= OnChange;
        Entry.Text = this.previousValue;
        Entry.Changed += OnChange;
    }
}
