/*
 * Edits a text criterion in one of two modes fixed at construction. In select-only mode the user
 * picks a value from cbGeneric and the expression and case options are hidden; otherwise a text
 * entry, an expression combo and a case checkbox are shown and cbGeneric is hidden.
 * LoadDataInControls pushes SearchItemData into whichever widgets the mode uses, and
 * SaveDataFromControls reads them back. The optional caseSensitive and expressionOption
 * constructor values override what the user chose. The constructor fills the combos before any
 * data is loaded, because the property setters only select rows that already exist.
 */
using System;

using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;
using Client.Utils;

namespace Client.Views.Controls.SearchItemTypes {
    public class SearchItemComboBoxTextView : BaseSearchItemView {

        /// <summary>
        /// Reads the enum from the value column of the active row, giving Contains when no row is
        /// active.
        /// </summary>
        private SearchItemText CurrentSearchItemText {
            get {

                if (this.cbSearchItemText.GetActiveIter(out TreeIter iter)) {
                    return (SearchItemText)(this.storeSearchItemText.GetValue(iter, SearchItemComboBoxTextView.COMBOBOX_COLUMN_VALUE));
                }

                return SearchItemText.Contains;
            }

            set {

                // Walks the rows and selects the first whose value column equals the requested
                // enum; returning true ends the walk, so a value with no row leaves the selection
                // as it was.
                this.cbSearchItemText.Model.Foreach(
                    delegate (ITreeModel model, TreePath path, TreeIter iter) {

                        SearchItemText nextValue;
                        if (model.GetValue(iter, SearchItemComboBoxTextView.COMBOBOX_COLUMN_VALUE) is SearchItemText sit) {
                            nextValue = sit;
                        }
                        else {
                            return false;
                        }

                        if (nextValue != value) {
                            return false;
                        }

                        this.cbSearchItemText.SetActiveIter(iter);
                        return true;
                    }
                );
            }
        }

        /// <summary>
        /// Text of the active cbGeneric row, or null when nothing is selected.
        /// </summary>
        private string CurrentGenericValue {
            get {

                if (this.cbGeneric.GetActiveIter(out TreeIter iter)) {
                    return (string)(this.cbGeneric.Model?.GetValue(iter, SearchItemComboBoxTextView.COMBOBOX_COLUMN_NAME));
                }

                return null;
            }

            set {

                // Selects the row whose name column equals the value; the walk also ends at the
                // first row whose name is not a string.
                this.cbGeneric.Model.Foreach(
                    delegate (ITreeModel model, TreePath path, TreeIter iter) {

                        string nextValue = model.GetValue(iter, SearchItemComboBoxTextView.COMBOBOX_COLUMN_NAME) as string;
                        if (nextValue == null) {
                            return true;
                        }
                        if (nextValue != value) {
                            return false;
                        }

                        this.cbGeneric.SetActiveIter(iter);
                        return true;
                    }
                );
            }
        }

        private string CurrentGenericEntryValue {
            get => this.txtGenericEntry.Text;
            set => this.txtGenericEntry.Text = value;
        }

        /// <summary>
        /// Focuses whichever widget the mode shows.
        /// </summary>
        public override void FocusSearch() {

            if (this.selectOnlyComboBox) {

                this.cbGeneric?.GrabFocus();
            }
            else {

                this.txtGenericEntry?.GrabFocus();
            }
        }

        [Builder.Object] private readonly Entry txtGenericEntry;
        [Builder.Object] private readonly CheckButton chkCaseSensitive;
        [Builder.Object] private readonly ComboBox cbGeneric;
        [Builder.Object] private readonly ComboBox cbGenericEntry;
        [Builder.Object] private readonly ComboBox cbSearchItemText;
        [Builder.Object] private readonly ListStore storeSearchItemText;
        /// <summary>
        /// Column indices in the combo models: display text at 0, stored value at 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Options for the value lists; null leaves the list cleared, apart from the blank row the
        /// entry mode adds.
        /// </summary>
        private readonly string[] arrayContent;

        /// <summary>
        /// When set, these replace the checkbox state and the chosen expression in every saved
        /// result.
        /// </summary>
        private readonly bool? caseSensitive;
        private readonly SearchItemText? expressionOption;
        private readonly bool selectOnlyComboBox;

        public SearchItemComboBoxTextView(string[] arrayContent, bool selectOnlyComboBox = false, bool? caseSensitive = null, SearchItemText? expressionOption = null) : this(arrayContent, BuilderHelper.CreateBuilder(), selectOnlyComboBox, caseSensitive, expressionOption) { }

        private SearchItemComboBoxTextView(string[] arrayContent, Builder builder, bool selectOnlyComboBox = false, bool? caseSensitive = null, SearchItemText? expressionOption = null) : base(builder.GetRawOwnedObject(nameof(SearchItemComboBoxTextView))) {

            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.arrayContent = arrayContent;
            this.selectOnlyComboBox = selectOnlyComboBox;
            if (this.selectOnlyComboBox) {

                this.cbGenericEntry.Visible = false;
                this.cbSearchItemText.Visible = false;
                this.chkCaseSensitive.Visible = false;
            }
            else {
                this.cbGeneric.Visible = false;
            }

            this.caseSensitive = caseSensitive;
            this.expressionOption = expressionOption;
            this.cbSearchItemText.PopulateLocalized<SearchItemText>((value) => value == SearchItemText.HasNoValue);
            this.LoadComboBox();
        }

        /// <summary>
        /// Rebuilds the list of the mode in use; if its model is not a ListStore the list is left
        /// untouched.
        /// </summary>
        private void LoadComboBox() {

            if (this.selectOnlyComboBox) {

                if (!(this.cbGeneric.Model is ListStore storeGeneric)) {
                    return;
                }

                storeGeneric.Clear();
                if (this.arrayContent != null) {
                    this.cbGeneric.PopulateFromList(this.arrayContent, (value) => value == string.Empty);
                }
            }
            else {

                if (!(this.cbGenericEntry.Model is ListStore storeEntry)) {
                    return;
                }

                storeEntry.Clear();
                // The entry mode list gets a blank first row before the options.
                _ = storeEntry.AppendValues(new string[] { string.Empty });

                if (this.arrayContent != null) {
                    this.cbGenericEntry.PopulateFromList(this.arrayContent, (value) => value == string.Empty);
                }
            }
        }

        /// <summary>
        /// Reports the edit, then shows the case checkbox only while the expression combo is
        /// visible and the chosen expression is not MacroDefined; in select-only mode it stays
        /// hidden.
        /// </summary>
        private void OnControlChanged(object sender, EventArgs e) {

            this.ItemChanged();
            this.chkCaseSensitive.Visible = this.cbSearchItemText.Visible && this.CurrentSearchItemText != SearchItemText.MacroDefined;
        }

        public override void LoadDataInControls(SearchItemData data) {

            base.LoadDataInControls(data);

            // With null data the entry is reset to blank; the empty row is added only when the list
            // has none.
            if (data == null) {

                // If the entry model is not a ListStore the method returns before the text and
                // checkbox are reset.
                if (!(this.cbGenericEntry.Model is ListStore store)) {
                    return;
                }

                if (store.IterNChildren() == 0) {
                    _ = store.AppendValues(new string[] { string.Empty });
                }
                this.CurrentGenericEntryValue = string.Empty;
                this.chkCaseSensitive.Active = false;
                return;
            }

            // In select-only mode only the combo choice is restored; the checkbox and expression
            // keep their current state.
            if (this.selectOnlyComboBox) {

                this.CurrentGenericValue = data.Value;
            }
            else {

                this.CurrentGenericEntryValue = data.Value;
                this.chkCaseSensitive.Active = data.CaseSensitive;
                this.CurrentSearchItemText = data.ExpressionOption;
            }
        }

        /// <summary>
        /// Builds a fresh result each call. Example: built with caseSensitive false in entry mode,
        /// with the box checked and Contains chosen, it gives ExpressionOption Contains and
        /// CaseSensitive false.
        /// </summary>
        public override SearchItemData SaveDataFromControls() {

            SearchItemData result = new SearchItemData();

            if (this.selectOnlyComboBox) {

                result.Value = this.CurrentGenericValue;
                // Select-only results carry HasNoValue unless expressionOption overrides it below.
                result.ExpressionOption = SearchItemText.HasNoValue;
            }
            else {

                result.Value = this.CurrentGenericEntryValue;
                result.ExpressionOption = this.CurrentSearchItemText;
            }

            if (this.expressionOption != null) {
                result.ExpressionOption = this.expressionOption.Value;
            }

            if (this.caseSensitive == null) {
                result.CaseSensitive = this.chkCaseSensitive.Active;
            }
            else {
                result.CaseSensitive = this.caseSensitive.Value;
            }
            return result;
        }
    }
}
