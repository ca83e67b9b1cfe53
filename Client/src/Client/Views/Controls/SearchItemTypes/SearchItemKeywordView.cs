/*
 * Edits a keyword criterion in one of two modes, chosen by the free-search checkbox. In
 * free-search mode the value is typed freely and matched with a chosen match mode and case flag.
 * In the other mode the entry is disabled, keywords are filled in through a browse dialog, and a
 * logical-operator combo is shown. SetControlStates applies the mode to the controls, and
 * OnUseFreeSearch clears the value on each mode switch unless clearValue is false, which
 * LoadDataInControls holds while it copies saved data in. SaveDataFromControls reads every control
 * back, whatever the mode.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemKeywordView : BaseSearchItemView
    {

        private const int COMBOBOX_COLUMN_VALUE = 1;
        [Builder.Object] private readonly Entry txtValue;
        [Builder.Object] private readonly CheckButton chkCaseSensitive;
        [Builder.Object] private readonly CheckButton chkUseFreeSearch;
        [Builder.Object] private readonly Button butBrowse;
        [Builder.Object] private readonly ComboBox cbSearchItemText;
        [Builder.Object] private readonly ComboBox cbExpressionLogicalOperator;
        [Builder.Object] private readonly ListStore storeSearchItemText;
        [Builder.Object] private readonly ListStore storeExpressionLogicalOperator;

        public SearchItemKeywordView(ConnectionEngine engine, bool isMultiVaultMode = false) : this(engine, isMultiVaultMode, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Lets OnUseFreeSearch clear the value; it is false only inside LoadDataInControls.
        /// </summary>
        private bool clearValue = true;

        private SearchItemKeywordView(ConnectionEngine engine, bool isMultiVaultMode, Builder builder) : base(engine, isMultiVaultMode, builder.GetRawOwnedObject(nameof(SearchItemKeywordView)))
        {
            // Autoconnect binds the controls used by the steps below.
            builder.Autoconnect(this);
            this.Translate();
            this.cbSearchItemText.PopulateLocalized<SearchItemText>(value => value == SearchItemText.Contains);
            this.cbExpressionLogicalOperator.PopulateLocalized<SearchItemLogicalOperator>(value => value == SearchItemLogicalOperator.None);
            // Applies the mode that matches the checkbox's initial state.
            this.SetControlStates();
        }

        private SearchItemText CurrentSearchItemText
        {
            get
            {
                if (this.cbSearchItemText.GetActiveIter(out var iter))
                {
                    return (SearchItemText) this.storeSearchItemText.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row, Contains is returned.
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
        
        private SearchItemLogicalOperator CurrentExpressionLogicalOperator
        {
            get
            {
                if (this.cbExpressionLogicalOperator.GetActiveIter(out var iter))
                {
                    return (SearchItemLogicalOperator) this.storeExpressionLogicalOperator.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                // With no active row, None is returned.
                return SearchItemLogicalOperator.None;
            }
            set => this.cbExpressionLogicalOperator.Model.Foreach((model, _, iter) =>
            {
                if (!(model.GetValue(iter,COMBOBOX_COLUMN_VALUE) is SearchItemLogicalOperator current) || current != value)
                {
                    return false;
                }
                this.cbExpressionLogicalOperator.SetActiveIter(iter);
                return true;
            });
        }

        public override void LoadDataInControls(ISearchData data)
        {
            base.LoadDataInControls(data);
            // The text is set before the free-search checkbox, so the flag must be false here, or
            // a run of the toggle handler would clear the value just loaded.
            this.clearValue = false;
            // Null data resets every control: empty text, unchecked boxes, Contains and None.
            this.txtValue.Text = data?.Value ?? string.Empty;
            this.chkCaseSensitive.Active = data?.CaseSensitive ?? false;
            this.chkUseFreeSearch.Active = data?.FreeSearch ?? false;
            this.CurrentSearchItemText = data?.ExpressionOption ?? SearchItemText.Contains;
            this.CurrentExpressionLogicalOperator = data?.ExpressionLogicalOperator ?? SearchItemLogicalOperator.None;
            // Called directly because the checkbox raises no toggle when Active is set to the
            // value it already has.
            this.SetControlStates();
            this.clearValue = true;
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
            data.Value = this.txtValue.Text;
            data.ExpressionOption = this.CurrentSearchItemText;
            data.CaseSensitive = this.chkCaseSensitive.Active;
            data.ExpressionLogicalOperator = this.CurrentExpressionLogicalOperator;
            // Both modes' fields are saved no matter which mode is active.
            data.FreeSearch = this.chkUseFreeSearch.Active;
            return data;
        }

        private void SetControlStates()
        {
            // Free search enables the entry and shows the case checkbox and match-mode combo;
            // keyword mode enables Browse and shows the logical operator instead.
            var value = this.chkUseFreeSearch.Active;
            this.chkCaseSensitive.Sensitive = value;
            this.chkCaseSensitive.Visible = value;
            this.txtValue.Sensitive = value;
            this.cbSearchItemText.Visible = value;
            value = !this.chkUseFreeSearch.Active;
            this.butBrowse.Sensitive = value;
            this.cbExpressionLogicalOperator.Visible = value;
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            // Keywords are gathered from the current entry text and from the current UI engine's
            // connections, subconnections included, and handed to the dialog.
            var keywords = KeywordsManager.GetKeywords(this.txtValue.Text, EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections);
            using (var dlg = new AddKeywordWindow(keywords))
            {
                // Any response other than OK leaves the value unchanged; the using block disposes
                // the dialog either way.
                if (dlg.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var values = string.Empty;
                // Example: selecting "web" and "prod" builds "web prod ", which TrimEnd turns into
                // "web prod".
                foreach (string keyword in dlg.SelectedKeywords)
                {
                    values += (keyword + " ");
                }

                this.txtValue.Text = values.TrimEnd();
            }
        }

        private void OnUseFreeSearch(object sender, EventArgs e)
        {
            this.SetControlStates();
            if (clearValue)
                txtValue.Text = string.Empty;
            this.ItemChanged();
        }

        private void OnControlChanged(object sender, EventArgs e)
        {
            this.ItemChanged();
        }

        private void OnValueEnterKey(object sender, EventArgs e)
        {
            // Reports an "EnterPressed" change with this view as its source.
            OptionChangeManager.SignalChanges(this, "EnterPressed", true);
        }
    }
}
