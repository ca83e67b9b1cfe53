/*
 * Lets the user pick values from a popover list with checkboxes and shows the picks as text tokens
 * in an entry. Each token is written as the name followed by the first separator and a space. For
 * each row, storeData holds the checked flag, an optional icon, the display name and the value,
 * and storeFilterData hides rows whose name does not contain the search text. Checking a row,
 * toggling the select-all box and setting CurrentlySelectedItems all go through AddToken and
 * RemoveToken, which edit the entry text directly. MaxTokenCount caps how many tokens can be
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Controls
{
    public class TaggedEntry<T> : BaseView
    {
        /// <summary>
        /// Only the first separator is used in this class, both to write tokens and to split them
        /// back.
        /// </summary>
        public char[] Separators { get; set; } = new[] { ';', ',' };
        /// <summary>
        /// -1 means no limit; any other value caps the number of non-empty tokens counted in
        /// MaxTokenReached.
        /// </summary>
        public int MaxTokenCount { get; set; } = -1;

        /// <summary>
        /// Column 1 holds the optional icon.
        /// </summary>
        private const int COMBOBOX_COLUMN_SELECTED = 0;
        private const int COMBOBOX_COLUMN_NAME = 2;
        private const int COMBOBOX_COLUMN_VALUE = 3;

        [UI] private readonly Gtk.Box boxTokens = null;
        [UI] private readonly Gtk.CheckButton chkSelectAll = null;
        [UI] private readonly Gtk.Entry txtToken = null;
        [UI] private readonly Gtk.SearchEntry txtSearch = null;
        [UI] private readonly Gtk.FlowBox fbTokens = null;
        [UI] private readonly Gtk.Popover popVaults = null;
        [UI] private readonly Gtk.TreeView tvRepositories = null;
        [UI] private readonly Gtk.ListStore storeData = null;
        [UI] private readonly Gtk.TreeModelFilter storeFilterData = null;

        /// <summary>
        /// When images is given it needs an entry for each value, because it is indexed by the same
        /// position. Every row starts unchecked.
        /// </summary>
        public TaggedEntry(Tuple<T, string>[] values, Image[] images = null) : base()
        {
            popVaults.Translate();

            // Populate list of values
            for (int i = 0; i < values.Length; ++i)
            {
                var tuple = values[i];
                storeData.AppendValues(false, images != null ? images[i].ToPixbuf() : null, tuple.Item2, tuple.Item1);
            }

            // A case-insensitive substring match on the name. An empty search shows every row that
            // has a string name.
            storeFilterData.VisibleFunc = (model, iter) => (model.GetValue(iter, COMBOBOX_COLUMN_NAME) as string)?.Contains(txtSearch.Text, System.StringComparison.OrdinalIgnoreCase) ?? false;

            ((Gtk.Entry)txtToken).SecondaryIconName = "pan-down-symbolic";
            chkSelectAll.Toggled += OnToggleAll;
        }

        /// <summary>
        /// True if the current entry has reached its max amount of tokens
        /// </summary>
        public bool MaxTokenReached => MaxTokenCount != -1 && !(GetTokenList().Count(t => t.Length > 0) < MaxTokenCount);

        /// <summary>
        /// Get or set actually selected values based on a predefined list
        /// </summary>
        public T[] CurrentlySelectedItems
        {
            get
            {
                List<T> selectedItems = new List<T>();
                // Walks the unfiltered store, so checked rows hidden by the search are still
                // returned.
                storeData.Foreach((model, _, iter) =>
                {
                    var value = model.GetValue(iter, COMBOBOX_COLUMN_SELECTED);
                    if (value is bool selected && selected)
                    {
                        selectedItems.Add((T)model.GetValue(iter, COMBOBOX_COLUMN_VALUE));
                    }

                    return false;
                });
                return selectedItems.ToArray();
            }
            set
            {
                // A null array leaves the selection as it is.
                if (value == null)
                {
                    return;
                }

                // Each row whose value is in the array goes through OnCellToggled, which inverts
                // its check. So only rows that were unchecked become checked and gain a token.
                storeData.Foreach((model, _, iter) =>
                {
                    if (!value.Contains((T)model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                    {
                        return false;
                    }

                    // The selectedtreemodel have a child model with filter
                    // It make more sense to change the value of that one, but the value it return does not represent if a row is filtered yet.
                    // For example if it return a filtered GTK row at index 0 it represents that row index in the unfiltered model which is row 1 here.
                    // To deal with both those problem, it simply make a simulation of double click on a row to change the value
                    Gtk.TreeIter childIter = ((Gtk.TreeModelFilter)tvRepositories.Model).ConvertChildIterToIter(iter);
                    Gtk.TreePath path = tvRepositories.Model.GetPath(childIter);

                    Gtk.ToggledArgs number1 = new Gtk.ToggledArgs();
                    number1.Args = new object[] { path.ToString() };

                    OnCellToggled(this, number1);

                    return false;
                });
            }
        }

        /// <summary>
        /// True if the entry's toggle all button is active
        /// </summary>
        public bool IsSelectAll => chkSelectAll.Active;

        /// <summary>
        /// Convert the current text into list of values separated by <c>Separators</c>
        /// </summary>
        /// <returns>A list of values represented by the current entry</returns>
        public List<string> GetTokenList()
        {
            // Spaces are removed before splitting, so "a; b; " gives "a", "b" and a trailing empty
            // string, which MaxTokenReached ignores.
            return txtToken.Buffer.Text.Replace(" ", "").Split(Separators[0]).ToList();
        }

        private void AddToken(string token)
        {
            // MaxTokenReached counts only non-empty tokens. With MaxTokenCount 2 and the text "a;
            // b; ", the count is 2, so nothing more is added.
            if (MaxTokenReached)
            {
                return;
            }

            token = TokenifyName(token);

            // Prefixing the separator and a space anchors the match at the start of a token. With
            // the text "ab; ", the search for "; b; " in "; ab; " fails, so "b" is still added.
            if ((Separators[0] + " " + txtToken.Buffer.Text).Contains(Separators[0] + " " + token))
            {
                return;
            }

            txtToken.Buffer.InsertText(txtToken.Buffer.Length, token, token.Length);
        }

        private void OnCellToggled(object sender, Gtk.ToggledArgs args)
        {
            tvRepositories.Model.GetIter(out Gtk.TreeIter iter, new Gtk.TreePath(args.Path));

            // The row's new state, which is the inverse of its stored flag.
            bool isChecked = !(bool)tvRepositories.Model.GetValue(iter, COMBOBOX_COLUMN_SELECTED);

            // Checking past the limit is refused, but unchecking is always allowed.
            if (isChecked && MaxTokenReached)
            {
                return;
            }

            tvRepositories.Model.SetValue(iter, COMBOBOX_COLUMN_SELECTED, isChecked);

            string token = tvRepositories.Model.GetValue(iter, COMBOBOX_COLUMN_NAME) as string;

            if (isChecked)
            {
                AddToken(token);
            }
            else
            {
                RemoveToken(token);
            }

            // Detaching the handler keeps the Active assignment from running OnToggleAll, which
            // would rewrite every row. The box turns on only when every row is checked.
            chkSelectAll.Toggled -= OnToggleAll;
            chkSelectAll.Active = tvRepositories.GetValues<bool>(COMBOBOX_COLUMN_SELECTED).All(b => b);
            chkSelectAll.Toggled += OnToggleAll;
        }

        private void OnIconPress(object sender, Gtk.IconPressArgs args)
        {
            if (((Gtk.Widget)popVaults).Visible)
            {
                popVaults.Popdown();
                return;
            }

            popVaults.Popup();
        }

        private void OnRowActivated(object sender, Gtk.RowActivatedArgs args)
        {
            // Activating a row acts like clicking its checkbox, using the same path.
            Gtk.ToggledArgs number1 = new Gtk.ToggledArgs();
            number1.Args = new object[] { args.Path.ToString() };

            OnCellToggled(sender, number1);
        }

        private void OnSearchChanged(object sender, System.EventArgs args)
        {
            storeFilterData.Refilter();
        }

        private void OnToggleAll(object sender, EventArgs args)
        {
            bool newState = chkSelectAll.Active;
            // Every row is set, including rows hidden by the search, and its token is added or
            // removed to match.
            storeData.Foreach((model, _, iter) =>
            {
                model.SetValue(iter, COMBOBOX_COLUMN_SELECTED, newState);

                string token = storeData.GetValue(iter, COMBOBOX_COLUMN_NAME) as string;
                if (newState)
                {
                    AddToken(token);
                }
                else
                {
                    RemoveToken(token);
                }

                return false;
            });
        }

        private void RemoveToken(string token)
        {
            string targetName = TokenifyName(token);

            if (!(Separators[0] + " " + txtToken.Buffer.Text).Contains(Separators[0] + " " + targetName)) {
                return;
            }

            // The prefix is as long as the separator and space that come before a token, so the
            // index also fits the unprefixed text. Removing "b" from "a; b; " finds "; b; " at
            // index 3 in "; a; b; ", and Remove(3, 3) leaves "a; ".
            int index = (Separators[0] + " " + txtToken.Buffer.Text).IndexOf(Separators[0] + " " + targetName, StringComparison.Ordinal);
            txtToken.Buffer.Text = txtToken.Buffer.Text.Remove(index, targetName.Length);
        }

        private string TokenifyName(string token)
        {
            return token + Separators[0] + " ";
        }
    }
}
