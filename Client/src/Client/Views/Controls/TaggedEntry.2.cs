/*
 * A text entry paired with a popover of checkable, searchable items. Checking a row appends its
 * name to the entry as a token of the form "name; ", and unchecking removes that token. The list
 * store holds selected flag, image, name and value per row, and the tree view shows it through a
 * filter driven by the search box. OnCellToggled keeps the row flag, the token text and the
 * select-all checkbox in agreement. MaxTokenCount caps how many tokens can be checked in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Controls;

public class TaggedEntry<T> : BaseView
{
    /// <summary>
    /// Column indexes follow the AppendValues order: selected, image, name, value; column 1 holds
    /// the image.
    /// </summary>
    private const int COMBOBOX_COLUMN_SELECTED = 0;
    private const int COMBOBOX_COLUMN_NAME = 2;
    private const int COMBOBOX_COLUMN_VALUE = 3;

    [UI] private readonly Box boxTokens = null;
    [UI] private readonly CheckButton chkSelectAll = null;
    [UI] private readonly Entry txtToken = null;
    [UI] private readonly SearchEntry txtSearch = null;
    [UI] private readonly FlowBox fbTokens = null;
    [UI] private readonly Popover popVaults = null;
    [UI] private readonly TreeView tvRepositories = null;
    [UI] private readonly ListStore storeData = null;
    [UI] private readonly TreeModelFilter storeFilterData = null;

    /// <summary>
    /// Only the first separator is used, both to build tokens and to split them.
    /// </summary>
    public char[] Separators { get; set; } = [';', ','];

    /// <summary>
    /// -1 means no limit.
    /// </summary>
    public int MaxTokenCount { get; set; } = -1;

    /// <summary>
    /// When images is given it is indexed in step with values, so it needs at least as many
    /// entries.
    /// </summary>
    public TaggedEntry(Tuple<T, string>[] values, Image[] images = null)
        : base(
            "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Controls/TaggedEntry.cs")
    {
        this.popVaults.Translate();

        for (int i = 0; i < values.Length; i++)
        {
            Tuple<T, string> value = values[i];
            this.storeData.AppendValues(false, images is not null ? images[i].ToPixbuf() : null, value.Item2, value.Item1);
        }

        // Rows stay visible when their name contains the search text, ignoring case; rows without
        // a name string are hidden.
        this.storeFilterData.VisibleFunc = (model, iter) => (model.GetValue(iter, COMBOBOX_COLUMN_NAME) as string)?.Contains(this.txtSearch.Text, StringComparison.OrdinalIgnoreCase) ?? false;
        this.txtToken.SecondaryIconName = "pan-down-symbolic";
        this.chkSelectAll.Toggled += this.OnToggleAll;
    }

    /// <summary>
    /// Counts non-empty split pieces of the text, so trailing separators add nothing: "a; b; "
    /// counts as 2.
    /// </summary>
    public bool MaxTokenReached => this.MaxTokenCount != -1 && this.GetTokenList().Count(t => t.Length > 0) >= this.MaxTokenCount;

    /// <summary>
    /// Walks the unfiltered store, so rows hidden by the search are still included; returning false
    /// lets Foreach continue.
    /// </summary>
    public T[] CurrentlySelectedItems
    {
        get
        {
            List<T> selectedItems = new ();

            this.storeData.Foreach((ITreeModel model, TreePath _, TreeIter iter) =>
            {
                if (model.GetValue(iter, COMBOBOX_COLUMN_SELECTED) is bool isSelected && isSelected)
                {
                    selectedItems.Add((T)model.GetValue(iter, COMBOBOX_COLUMN_VALUE));
                }

                return false;
            });

            return [..selectedItems];
        }
        // Each matching row goes through OnCellToggled, which flips its flag, so a row that is
        // already checked becomes unchecked; other rows are left as they are.
        set
        {
            if (value is null)
            {
                return;
            }

            this.storeData.Foreach((model, path, iter) =>
            {
                if (!value.Contains((T)model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                {
                    return false;
                }

                // OnCellToggled resolves paths against the filtered model, so the store iterator
                // is converted to a filtered path first.
                TreeIter filteredIter = ((TreeModelFilter)this.tvRepositories.Model).ConvertChildIterToIter(iter);
                TreePath filteredPath = this.tvRepositories.Model.GetPath(filteredIter);

                ToggledArgs args = new () { Args = [filteredPath.ToString()] };

                this.OnCellToggled(this, args);

                return false;
            });
        }
    }

    public bool IsSelectAll => this.chkSelectAll.Active;

    /// <summary>
    /// All spaces are stripped before splitting, so "a; b; " becomes "a;b;" and yields "a", "b" and
    /// "".
    /// </summary>
    public List<string> GetTokenList()
    {
        return [.. this.txtToken.Buffer.Text.Replace(" ", "").Split(this.Separators[0])];
    }

    /// <summary>
    /// Tokens are appended at the end of the text, and nothing is added once the limit is reached.
    /// </summary>
    private void AddToken(string token)
    {
        if (this.MaxTokenReached is true)
        {
            return;
        }

        token = this.TokenifyName(token);

        // Whole-token match, so only a name that is already added as its own token is skipped.
        if (this.IndexOfToken(this.txtToken.Buffer.Text, token) >= 0)
        {
            return;
        }

        this.txtToken.Buffer.InsertText(this.txtToken.Buffer.Length, token, token.Length);
    }

    private void OnCellToggled(object sender, ToggledArgs args)
    {
        this.tvRepositories.Model.GetIter(out TreeIter iter, new TreePath(args.Path));

        // Path and iterator refer to the filtered model, which is also the model the value is
        // written back through.
        bool previousValue = (bool)this.tvRepositories.Model.GetValue(iter, COMBOBOX_COLUMN_SELECTED);

        bool value = !previousValue;

        // Only checking is blocked at the limit; unchecking always goes through.
        if (value && this.MaxTokenReached)
        {
            return;
        }

        this.tvRepositories.Model.SetValue(iter, COMBOBOX_COLUMN_SELECTED, value);

        string item = this.tvRepositories.Model.GetValue(iter, COMBOBOX_COLUMN_NAME) as string;

        if (value is true)
        {
            this.AddToken(item);
        }
        else
        {
            this.RemoveToken(item);
        }

        // The handler is detached while Active is set, otherwise OnToggleAll would run and add or
        // remove the tokens of every row.
        this.chkSelectAll.Toggled -= this.OnToggleAll;
        this.chkSelectAll.Active = this.tvRepositories.GetValues<bool>(0).All(b => b);
        this.chkSelectAll.Toggled += this.OnToggleAll;
    }

    private void OnIconPress(object sender, IconPressArgs args)
    {
        if (this.popVaults.Visible)
        {
            this.popVaults.Popdown();
        }
        else
        {
            this.popVaults.Popup();
        }
    }

    private void OnRowActivated(object sender, RowActivatedArgs args)
    {
        this.OnCellToggled(sender, new ToggledArgs { Args = [args.Path.ToString()] });
    }

    private void OnSearchChanged(object sender, EventArgs args)
    {
        this.storeFilterData.Refilter();
    }

    /// <summary>
    /// Marks every row in the unfiltered store, including rows hidden by the search, and adds or
    /// removes each row's token.
    /// </summary>
    private void OnToggleAll(object sender, EventArgs args)
    {
        bool newState = this.chkSelectAll.Active;

        this.storeData.Foreach((model, path, iter) =>
        {
            model.SetValue(iter, COMBOBOX_COLUMN_SELECTED, newState);
            string item = this.storeData.GetValue(iter, COMBOBOX_COLUMN_NAME) as string;

            if (newState == true)
            {
                this.AddToken(item);
            }
            else
            {
                this.RemoveToken(item);
            }

            return false;
        });
    }

    private void RemoveToken(string token)
    {
        string toRemove = this.TokenifyName(token);

        if (this.IndexOfToken(this.txtToken.Buffer.Text, toRemove) < 0)
        {
            return;
        }

        // Removes the first ordinal match that starts a whole token.
        int index = this.IndexOfToken(this.txtToken.Buffer.Text, toRemove);

        this.txtToken.Buffer.Text = this.txtToken.Buffer.Text.Remove(index, toRemove.Length);
    }

    /// <summary>
    /// A match at index 0 is accepted, and a later match must follow "; ". For text "ab; b; " and
    /// token "b; ", the hit at 1 is preceded by "a" and skipped, while the hit at 4 follows "ab; "
    /// and is returned. The result is -1 when nothing matches.
    /// </summary>
    private int IndexOfToken(string text, string token)
    {
        int index = text.IndexOf(token, StringComparison.Ordinal);

        while (index > 0 && !text.Substring(0, index).EndsWith($"{this.Separators[0]} ", StringComparison.Ordinal))
        {
            index = text.IndexOf(token, index + 1, StringComparison.Ordinal);
        }

        return index;
    }

    /// <summary>
    /// For example, "x" becomes "x; ".
    /// </summary>
    private string TokenifyName(string token)
    {
        return $"{token}{this.Separators[0]} ";
    }
}
