/*
 * Search criterion editor for keyword matching, with two modes switched by chkUseFreeSearch. In
 * free-search mode the value entry, the case check box and the text-match combo can be used.
 * Otherwise the entry is disabled, keywords are picked through a browse dialog, and a
 * logical-operator combo is shown. LoadDataInControls and SaveDataFromControls map these widgets
 * to and from SearchItemData. The clearValue flag stops the mode switch from erasing a value while
 * data is being loaded.
 */
#nullable enable

using System;
using System.Linq;

using Client.Helpers;
using Client.Utils;
using Client.Windows;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;

using Gtk;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemKeywordView : BaseSearchItemView
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;

        public SearchItemKeywordView()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private SearchItemKeywordView(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SearchItemKeywordView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            cbSearchItemText.PopulateLocalized(
                value => value == SearchItemText.Contain);
            cbExpressionLogicalOperator.PopulateLocalized(
                value => value == SearchItemLogicalOperator.And);

            // Applies the mode of the check box's initial state so that the visible controls match
            // it from the start.
            SetControlStates();
        }

        [Builder.Object]
        private readonly Entry txtValue;

        [Builder.Object]
        private readonly CheckButton chkCaseSensitive;

        [Builder.Object]
        private readonly CheckButton chkUseFreeSearch;

        [Builder.Object]
        private readonly Button butBrowse;

        [Builder.Object]
        private readonly ComboBox cbSearchItemText;

        [Builder.Object]
        private readonly ComboBox cbExpressionLogicalOperator;

        [Builder.Object]
        private readonly ListStore storeSearchItemText, storeExpressionLogicalOperator;

        private SearchItemText CurrentSearchItemText
        {
            get
            {
                if (cbSearchItemText.GetActiveIter(out var iter))
                {
                    return (SearchItemText)storeSearchItemText.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row, the match mode reads as Contain.
                return SearchItemText.Contain;
            }
            set
            {
                // Activates the first row whose value equals the requested mode; if no row
                // matches, the selection stays as it was.
                cbSearchItemText.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not SearchItemText searchItemText)
                    {
                        return false;
                    }

                    if (searchItemText != value)
                    {
                        return false;
                    }

                    cbSearchItemText.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private SearchItemLogicalOperator CurrentExpressionLogicalOperator
        {
            get
            {
                if (cbExpressionLogicalOperator.GetActiveIter(out var iter))
                {
                    return (SearchItemLogicalOperator)storeExpressionLogicalOperator.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SearchItemLogicalOperator.And;
            }
            set
            {
                // Same first-match walk as above, applied to the logical-operator rows.
                cbExpressionLogicalOperator.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not SearchItemLogicalOperator searchItemLogicalOperator)
                    {
                        return false;
                    }

                    if (searchItemLogicalOperator != value)
                    {
                        return false;
                    }

                    cbExpressionLogicalOperator.SetActiveIter(iter);
                    return true;
                });
            }
        }

        /// <summary>
        /// True except during LoadDataInControls; OnUseFreeSearch empties the value only while it
        /// is true.
        /// </summary>
        private bool clearValue = true;

        public override void LoadDataInControls(SearchItemData? data)
        {
            base.LoadDataInControls(data);

            // txtValue is filled before chkUseFreeSearch, so a mode-switch handler that ran with
            // clearValue set to true would wipe out the value just loaded.
            clearValue = false;

            // With null data, every control falls back to its default: empty text, both check
            // boxes off, Contain and And.
            txtValue.Text = data?.Value ?? string.Empty;
            chkCaseSensitive.Active = data?.CaseSensitive ?? false;
            chkUseFreeSearch.Active = data?.FreeSearch ?? false;
            CurrentSearchItemText = data?.ExpressionOption ?? SearchItemText.Contain;
            CurrentExpressionLogicalOperator = data?.ExpressionLogicalOperator ?? SearchItemLogicalOperator.And;

            SetControlStates();

            clearValue = true;
        }

        public override SearchItemData SaveDataFromControls()
        {
            return new SearchItemData
            {
                Value = txtValue.Text,
                ExpressionOption = CurrentSearchItemText,
                CaseSensitive = chkCaseSensitive.Active,
                ExpressionLogicalOperator = CurrentExpressionLogicalOperator,
                FreeSearch = chkUseFreeSearch.Active
            };
        }

        private void SetControlStates()
        {
            var useFreeSearch = chkUseFreeSearch.Active;

            // The chained assignment gives the entry's sensitivity and the case check box's
            // sensitivity and visibility all the same free-search value.
            txtValue.Sensitive = chkCaseSensitive.Sensitive = chkCaseSensitive.Visible = useFreeSearch;

            cbSearchItemText.Visible = useFreeSearch;

            // The browse button and the logical-operator combo follow the opposite value, so they
            // are live only outside free search.
            butBrowse.Sensitive = cbExpressionLogicalOperator.Visible = !useFreeSearch;
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            // The current entry text goes to KeywordsManager together with the connections of the
            // current UI engine to build the list the dialog offers.
            var keywords = KeywordsManager.GetKeywords(txtValue.Text, EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections, false, false).ToList();

            using var window = new AddKeywordWindow(keywords);
            // Any response other than Ok leaves the value unchanged.
            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // Joins the selected keywords with single spaces. For example, a and b give "a b " and
            // then "a b" after TrimEnd; an empty selection gives an empty string.
            var keywordsValue = string.Empty;
            foreach (var keyword in window.SelectedKeywords)
            {
                keywordsValue += $"{keyword} ";
            }

            txtValue.Text = keywordsValue.TrimEnd();
        }

        private void OnUseFreeSearch(object sender, EventArgs e)
        {
            SetControlStates();
            // When the user switches modes, the current value is emptied. During loading,
            // clearValue is false and the value is kept.
            if (clearValue)
            {
                txtValue.Text = string.Empty;
            }
            ItemChanged();
        }

        private void OnControlChanged(object sender, EventArgs e)
        {
            ItemChanged();
        }

        private void OnValueEnterKey(object sender, EventArgs e)
        {
            // Enter in the value entry is sent out as an "EnterPressed" change through
            // OptionChangeManager, not through ItemChanged.
            OptionChangeManager.SignalChanges(this, "EnterPressed", true);
        }
    }
}
