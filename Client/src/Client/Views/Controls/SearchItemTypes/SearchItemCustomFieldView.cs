/*
 * Edits a search criterion that matches the value of a named custom field. The field title is
 * typed into txtCustomFields, beside a list that offers a blank entry and five fixed "Custom #n"
 * names, plus the saved title when one is loaded. The value, match mode and case flag each have
 * their own control. LoadDataInControls rebuilds that list before copying an ISearchData into the
 * controls, and SaveDataFromControls reads all four back into a new MultiVaultSearchItemData or
 * SearchItemData.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls.SearchItemTypes
{

    public class SearchItemCustomFieldView : BaseSearchItemView
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [Builder.Object] private readonly Entry txtCustomFields;
        [Builder.Object] private readonly Entry txtCustomValue;
        [Builder.Object] private readonly CheckButton chkCaseSensitive;
        [Builder.Object] private readonly ComboBox cbCustomFields;
        [Builder.Object] private readonly ComboBox cbSearchItemText;
        [Builder.Object] private readonly ListStore storeSearchItemText;

        public SearchItemCustomFieldView(ConnectionEngine engine, bool isMultiVaultMode = false) : this(isMultiVaultMode, BuilderHelper.CreateBuilder(), engine)
        {
        }

        private SearchItemCustomFieldView(bool isMultiVaultMode, Builder builder, ConnectionEngine engine) : base(engine, isMultiVaultMode, builder.GetRawOwnedObject(nameof(SearchItemCustomFieldView)))
        {
            // Autoconnect binds the controls that the constructor steps below rely on.
            builder.Autoconnect(this);
            this.Translate();

            this.cbSearchItemText.PopulateLocalized<SearchItemText>(value => value == SearchItemText.Contains);

            this.LoadComboBox();
        }

        private SearchItemText CurrentSearchItemText
        {
            get
            {
                // With no active row, Contains is returned.
                if (this.cbSearchItemText.GetActiveIter(out var iter))
                {
                    return (SearchItemText) this.storeSearchItemText.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                return SearchItemText.Contains;
            }
            // Selects the first row whose column 1 equals the value; if no row matches, the
            // current selection is kept.
            set => this.cbSearchItemText.Model.Foreach((model, _, iter) =>
            {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is SearchItemText current) || current != value)
                {
                    return false;
                }
                this.cbSearchItemText.SetActiveIter(iter);
                return true;
            });
        }

        public override void FocusSearch()
        {
            this.txtCustomFields?.GrabFocus();
        }

        public override void LoadDataInControls(ISearchData data)
        {
            base.LoadDataInControls(data);
            // This reset leaves the typed field title and the match mode as they were.
            if (data == null)
            {
                this.LoadComboBox();
                this.txtCustomValue.Text = string.Empty;
                this.chkCaseSensitive.Active = false;
                return;
            }
            // The list is rebuilt with the saved title as its first row, and the title is also
            // written straight into the entry below.
            this.LoadComboBox(data.CustomFieldTitle);
            this.txtCustomValue.Text = data.Value;
            this.chkCaseSensitive.Active = data.CaseSensitive;
            this.CurrentSearchItemText = data.ExpressionOption;
            this.txtCustomFields.Text = data.CustomFieldTitle;
        }

        public override ISearchData SaveDataFromControls()
        {
            ISearchData data;
            if (this.IsMultiVaultMode)
            {
                data = new MultiVaultSearchItemData();
            }
            else
            {
                data = new SearchItemData(this.Engine);
            }

            data.Value = this.txtCustomValue.Text;
            data.CustomFieldTitle = this.txtCustomFields.Text;
            data.ExpressionOption = this.CurrentSearchItemText;
            // The checkbox state is saved even while OnControlChanged has it hidden for regular
            // expressions.
            data.CaseSensitive = this.chkCaseSensitive.Active;
            return data;
        }

        /// <summary>
        /// Example: defaultValue "Port" gives "Port", "", "Custom #1" through "Custom #5", seven
        /// items; null or empty gives six.
        /// </summary>
        private string[] GetComboBoxContent(string defaultValue = null)
        {
            var content = new List<string>();
            if (!string.IsNullOrEmpty(defaultValue))
            {
                content.Add(defaultValue);
            }

            content.Add(string.Empty);
            content.Add("Custom #1");
            content.Add("Custom #2");
            content.Add("Custom #3");
            content.Add("Custom #4");
            content.Add("Custom #5");
            
            return content.ToArray();
        }
        
        private void LoadComboBox(string defaultValue = null)
        {
            // If no ListStore backs the combo, the list is left as it is.
            var store = this.cbCustomFields.Model as ListStore;
            var arrayContent = this.GetComboBoxContent(defaultValue);
            if (store == null || arrayContent == null || arrayContent.Length < 1)
            {
                return;
            }
            store.Clear();
            this.cbCustomFields.PopulateFromList(arrayContent, value => value == string.Empty);
        }
        private void OnControlChanged(object sender, EventArgs e)
        {
            this.ItemChanged();
            // Case sensitivity is hidden while regular-expression matching is chosen.
            this.chkCaseSensitive.Visible = this.CurrentSearchItemText != SearchItemText.RegularExpression;
        }
    }
}
