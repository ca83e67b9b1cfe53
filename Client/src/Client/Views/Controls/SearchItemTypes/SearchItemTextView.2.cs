/*
 * Search criterion editor for plain text matching. It has an entry for the value, a
 * case-sensitivity check box and a combo that picks the SearchItemText match mode, all mapped to
 * and from SearchItemData by LoadDataInControls and SaveDataFromControls. Any control change
 * reports through ItemChanged, and Enter in the entry is signalled as "EnterPressed" through
 * OptionChangeManager.
 */
#nullable enable

using Client.Helpers;
using Client.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemTextView : BaseSearchItemView
    {
        /// <summary>
        /// Index of the column in storeSearchItemText that holds the SearchItemText value of each
        /// row.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        public SearchItemTextView()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private SearchItemTextView(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SearchItemTextView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            cbSearchItemText.PopulateLocalized(
                value => value == SearchItemText.Contain);
        }

        [Builder.Object]
        private readonly Entry txtValue;

        [Builder.Object]
        private readonly CheckButton chkCaseSensitive;

        [Builder.Object]
        private readonly ComboBox cbSearchItemText;

        [Builder.Object]
        private readonly ListStore storeSearchItemText;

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
                // Activates the first row whose value equals the requested mode and stops there.
                // If no row matches, the current selection is kept.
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

        public override void FocusSearch()
        {
            txtValue?.GrabFocus();
        }

        public override void LoadDataInControls(SearchItemData? data)
        {
            base.LoadDataInControls(data);

            // With null data, the value becomes empty, case sensitivity turns off and the mode
            // becomes Contain.
            txtValue.Text = data?.Value ?? string.Empty;
            chkCaseSensitive.Active = data?.CaseSensitive ?? false;
            CurrentSearchItemText = data?.ExpressionOption ?? SearchItemText.Contain;
        }

        public override SearchItemData SaveDataFromControls()
        {
            // Only the value, the match mode and case sensitivity are saved; no other
            // SearchItemData members are filled here.
            return new SearchItemData
            {
                Value = txtValue.Text,
                ExpressionOption = CurrentSearchItemText,
                CaseSensitive = chkCaseSensitive.Active
            };
        }

        private void OnControlChanged(object sender, System.EventArgs e)
        {
            ItemChanged();

            // The case check box is hidden for the Regex mode. Its visibility is recomputed only
            // in this handler, after ItemChanged has already been raised.
            chkCaseSensitive.Visible = CurrentSearchItemText != SearchItemText.Regex;
        }

        private void OnValueEnterKey(object sender, System.EventArgs e)
        {
            OptionChangeManager.SignalChanges(this, "EnterPressed", true);
        }
    }
}
