/*
 * Edits a criterion that matches one custom field: an entry holds the field title, a combo offers
 * preset titles, another entry takes the value, and an expression combo plus a case checkbox
 * refine the match. LoadDataInControls rebuilds the title list with the loaded title first and
 * copies the data into the widgets, and SaveDataFromControls reads them back into a new
 * SearchItemData. The title is saved from the text entry, not from the combo selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;
using Client.Utils;

namespace Client.Views.Controls.SearchItemTypes {
    public class SearchItemCustomFieldView : BaseSearchItemView {

        /// <summary>
        /// Gives the enum in the value column of the active row, or Contains when none is active.
        /// </summary>
        private SearchItemText CurrentSearchItemText {
            get {

                if (this.cbSearchItemText.GetActiveIter(out TreeIter iter)) {
                    return (SearchItemText)(this.storeSearchItemText.GetValue(iter, SearchItemCustomFieldView.COMBOBOX_COLUMN_VALUE));
                }

                return SearchItemText.Contains;
            }

            set {

                // Selects the first row holding the requested value and stops; without a match the
                // selection is unchanged.
                this.cbSearchItemText.Model.Foreach(
                    delegate (ITreeModel model, TreePath path, TreeIter iter) {

                        SearchItemText nextValue;
                        if (model.GetValue(iter, SearchItemCustomFieldView.COMBOBOX_COLUMN_VALUE) is SearchItemText sit) {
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

        public override void FocusSearch() {

            this.txtCustomFields?.GrabFocus();
        }

        [Builder.Object] private readonly Entry txtCustomFields;
        [Builder.Object] private readonly Entry txtCustomValue;
        [Builder.Object] private readonly CheckButton chkCaseSensitive;
        [Builder.Object] private readonly ComboBox cbCustomFields;
        [Builder.Object] private readonly ComboBox cbSearchItemText;
        [Builder.Object] private readonly ListStore storeSearchItemText;
        /// <summary>
        /// Index of the enum value column in storeSearchItemText.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        public SearchItemCustomFieldView() : this(BuilderHelper.CreateBuilder()) { }

        private SearchItemCustomFieldView(Builder builder) : base(builder.GetRawOwnedObject(nameof(SearchItemCustomFieldView))) {

            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.cbSearchItemText.PopulateLocalized<SearchItemText>((value) => value == SearchItemText.Contains);
            this.LoadComboBox();
        }

        public override void LoadDataInControls(SearchItemData data) {

            base.LoadDataInControls(data);

            // With no data the title list returns to the presets and the value and checkbox are
            // cleared; the title entry keeps its text.
            if (data == null) {

                this.LoadComboBox();
                this.txtCustomValue.Text = string.Empty;
                this.chkCaseSensitive.Active = false;
                return;
            }
            // The list is rebuilt before the entry is set, and the loaded title appears as the
            // first option.
            this.LoadComboBox(data.CustomFieldTitle);
            this.txtCustomValue.Text = data.Value;
            this.chkCaseSensitive.Active = data.CaseSensitive;
            this.CurrentSearchItemText = data.ExpressionOption;
            this.txtCustomFields.Text = data.CustomFieldTitle;
        }

        public override SearchItemData SaveDataFromControls() {

            SearchItemData result = new SearchItemData();
            result.Value = this.txtCustomValue.Text;
            result.CustomFieldTitle = this.txtCustomFields.Text;
            result.ExpressionOption = this.CurrentSearchItemText;
            result.CaseSensitive = this.chkCaseSensitive.Active;
            return result;
        }

        /// <summary>
        /// Example: defaultValue "Custom #2" gives "Custom #2", "", then "Custom #1" through
        /// "Custom #5", seven items with that title listed twice; null or empty gives the six items
        /// from the blank one on.
        /// </summary>
        private string[] GetComboBoxContent(string defaultValue = null) {
            List<string> arrayContent = new List<string>();
            if (!string.IsNullOrEmpty(defaultValue)) {
                arrayContent.Add(defaultValue);
            }
            arrayContent.Add(string.Empty);
            arrayContent.Add("Custom #1");
            arrayContent.Add("Custom #2");
            arrayContent.Add("Custom #3");
            arrayContent.Add("Custom #4");
            arrayContent.Add("Custom #5");

            return arrayContent.ToArray();
        }

        /// <summary>
        /// Does nothing when the combo model is not a ListStore; otherwise clears it and fills it
        /// with the list from GetComboBoxContent.
        /// </summary>
        private void LoadComboBox(string defaultValue = null) {

            if (!(this.cbCustomFields.Model is ListStore store)) {
                return;
            }

            var content = this.GetComboBoxContent(defaultValue);
            if (content == null || content.Length < 1) {
                return;
            }

            store.Clear();
            this.cbCustomFields.PopulateFromList(content, (value) => value == string.Empty);
        }

        /// <summary>
        /// Reports the edit and hides the case checkbox when MacroDefined is chosen.
        /// </summary>
        private void OnControlChanged(object sender, EventArgs e) {

            this.ItemChanged();
            this.chkCaseSensitive.Visible = this.CurrentSearchItemText != SearchItemText.MacroDefined;
        }
    }
}
