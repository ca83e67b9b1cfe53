/*
 * Edits one search criterion whose value is text taken from a supplied list of strings, using one
 * of two layouts chosen once at construction. When selectOnlyComboBox is set, only the cbGeneric
 * list is shown and the saved match mode is Is. Otherwise the view shows a text entry with a
 * suggestion list, a match-mode combo and a case checkbox. LoadDataInControls copies an
 * ISearchData into whichever controls the layout uses, and SaveDataFromControls builds a new
 * MultiVaultSearchItemData or SearchItemData from them, depending on IsMultiVaultMode. When the
 * optional caseSensitive and expressionOption arguments are given, they replace the user's choices
 * at save time.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemComboBoxTextView : BaseSearchItemView
    {
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [Builder.Object] private readonly Entry txtGenericEntry;
        [Builder.Object] private readonly CheckButton chkCaseSensitive;
        [Builder.Object] private readonly ComboBox cbGeneric;
        [Builder.Object] private readonly ComboBox cbGenericEntry;
        [Builder.Object] private readonly ComboBox cbSearchItemText;
        [Builder.Object] private readonly ListStore storeSearchItemText;
        /// <summary>
        /// Strings offered by the list of the current layout; null leaves cbGeneric empty, or
        /// leaves cbGenericEntry with only its blank row.
        /// </summary>
        private readonly string[] arrayContent;

        /// <summary>
        /// When non-null, this value is saved instead of the checkbox state.
        /// </summary>
        private readonly bool? caseSensitive;

        /// <summary>
        /// When set, this is saved instead of any match mode, including the Is that the select-only
        /// layout forces.
        /// </summary>
        private readonly SearchItemText? expressionOption;

        private readonly bool selectOnlyComboBox;

        public SearchItemComboBoxTextView(
            ConnectionEngine engine,
            string[] arrayContent,
            bool selectOnlyComboBox = false,
            bool? caseSensitive = null,
            SearchItemText? expressionOption = null, bool isMultiVaultMode = false) : this(engine, isMultiVaultMode, arrayContent,BuilderHelper.CreateBuilder(),
            selectOnlyComboBox, caseSensitive, expressionOption)
        {
        }

        private SearchItemComboBoxTextView(
            ConnectionEngine engine,
            bool isMultiVaultMode,
            string[] arrayContent,
            Builder builder,
            bool selectOnlyComboBox = false,
            bool? caseSensitive = null,
            SearchItemText? expressionOption = null) : base(engine, isMultiVaultMode, builder.GetRawOwnedObject(nameof(SearchItemComboBoxTextView)))
        {
            // Autoconnect fills the [Builder.Object] fields, so it has to run before any of them
            // is touched below.
            builder.Autoconnect(this);
            this.Translate();
            this.arrayContent = arrayContent;
            this.selectOnlyComboBox = selectOnlyComboBox;

            // The controls are hidden only here; OnControlChanged keeps the checkbox hidden in the
            // select-only layout because it ties the checkbox's visibility to cbSearchItemText's.
            if (this.selectOnlyComboBox)
            {
                this.cbGenericEntry.Visible = false;
                this.cbSearchItemText.Visible = false;
                this.chkCaseSensitive.Visible = false;
            }
            else
            {
                this.cbGeneric.Visible = false;
            }

            this.caseSensitive = caseSensitive;
            this.expressionOption = expressionOption;

            this.cbSearchItemText.PopulateLocalized<SearchItemText>(value => value == SearchItemText.Is);

            // Runs after selectOnlyComboBox is stored, since that flag decides which combo gets
            // filled.
            this.LoadComboBox();
        }


        private SearchItemText CurrentSearchItemText
        {
            get
            {
                // Reads the enum from column 1 of the match-mode store; with no active row,
                // Contains is returned.
                if (this.cbSearchItemText.GetActiveIter(out var iter))
                {
                    return (SearchItemText) this.storeSearchItemText.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SearchItemText.Contains;
            }
            // Walks the model and selects the first row whose column 1 equals the value; returning
            // true stops the walk, and if no row matches the current selection is kept.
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

        private string CurrentGenericValue
        {
            get
            {
                if (this.cbGeneric.GetActiveIter(out var iter))
                {
                    // The list holds display strings in column 0, so the selected text is itself
                    // the saved value.
                    return this.cbGeneric.Model?.GetValue(iter, COMBOBOX_COLUMN_NAME) as string;
                }

                return null;
            }
            // Matches on the text in column 0; a null or absent value matches no row and leaves
            // the selection as it was.
            set => this.cbGeneric.Model.Foreach((model, _, iter) =>
            {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_NAME) is string current) || current != value)
                {
                    return false;
                }

                this.cbGeneric.SetActiveIter(iter);
                return true;
            });
        }
        
        private string CurrentGenericEntryValue
        {
            get => this.txtGenericEntry.Text;
            set => this.txtGenericEntry.Text = value;
        }
        public override void FocusSearch()
        {
            if (this.selectOnlyComboBox)
            {
                this.cbGeneric?.GrabFocus();
            }
            else
            {
                this.txtGenericEntry?.GrabFocus();
            }
        }

        public override void LoadDataInControls(ISearchData data)
        {
            base.LoadDataInControls(data);
            // With no data, the entry is reset and its suggestion list gets a blank row if it is
            // empty; the match-mode combo and cbGeneric are left unchanged.
            if (data == null)
            {
                var store = this.cbGenericEntry.Model as ListStore;
                if (store == null)
                {
                    return;
                }
                if (store.IterNChildren() == 0)
                {
                    store.AppendValues(string.Empty);
                }
                this.CurrentGenericEntryValue = string.Empty;
                this.chkCaseSensitive.Active = false;
                return;
            }

            // The select-only layout restores only the chosen string, since it shows no match mode
            // or case flag.
            if (this.selectOnlyComboBox)
            {
                this.CurrentGenericValue = data.Value;
                return;
            }

            this.CurrentGenericEntryValue = data.Value;
            this.chkCaseSensitive.Active = data.CaseSensitive;
            this.CurrentSearchItemText = data.ExpressionOption;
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
            
            if (this.selectOnlyComboBox)
            {
                data.Value = this.CurrentGenericValue;
                data.ExpressionOption = SearchItemText.Is;
            }
            else
            {
                data.Value = this.CurrentGenericEntryValue;
                data.ExpressionOption = this.CurrentSearchItemText;
            }

            // Applied after the layout branch so the constructor option wins in both layouts.
            if (this.expressionOption.HasValue)
            {
                data.ExpressionOption = this.expressionOption.Value;
            }

            // Example: caseSensitive false saves false even when the box is checked; null falls
            // back to the checkbox.
            data.CaseSensitive = this.caseSensitive ?? this.chkCaseSensitive.Active;
            return data;
        }

        private void LoadComboBox()
        {
            if (this.selectOnlyComboBox)
            {
                var store = this.cbGeneric.Model as ListStore;
                if (store == null)
                {
                    return;
                }
                // Emptying the store first means the list ends up holding only the rows added
                // here.
                store.Clear();
                if (this.arrayContent != null)
                {
                    this.cbGeneric.PopulateFromList(this.arrayContent, value => value == string.Empty);
                }
            }
            else
            {
                var store = this.cbGenericEntry.Model as ListStore;
                if (store == null)
                {
                    return;
                }
                store.Clear();
                // The leading blank row gives the entry's list an empty choice ahead of the
                // supplied strings.
                store.AppendValues(string.Empty);

                if (this.arrayContent != null)
                {
                    this.cbGenericEntry.PopulateFromList(this.arrayContent, value => value == string.Empty);
                }
            }
        }


        private void OnControlChanged(object sender, EventArgs e)
        {
            this.ItemChanged();
            // The checkbox is hidden for regular expressions, and also whenever the match-mode
            // combo is hidden.
            this.chkCaseSensitive.Visible = this.cbSearchItemText.Visible && this.CurrentSearchItemText != SearchItemText.RegularExpression;
        }
    }
}
