/*
 * Editor for a search criterion whose value comes from a fixed array of enum values. In
 * select-only mode only the plain combo box is shown, and the saved data carries the chosen
 * value's enum name with PadreList as the expression option. Otherwise an entry combo, an
 * expression-option combo and a case-sensitivity check box are shown instead. The stores are
 * filled in the constructor from arrayContent. Optional constructor arguments for case sensitivity
 * and expression option override the controls whenever data is saved.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemComboBoxEnumView<T> : BaseSearchItemView where T : Enum
    {
        /// <summary>
        /// Values are read from column 1 of each model; the CurrentSearchItemText setter uses the
        /// literal 1 for that same column.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [UI]
        private readonly CheckButton chkCaseSensitive;

        [UI]
        private readonly ComboBox cbGeneric;

        [UI]
        private readonly ComboBox cbGenericEntry;

        [UI]
        private readonly ComboBox cbSearchItemText;

        [UI]
        private readonly ListStore storeSearchItemText;

        private readonly T[] arrayContent;
        /// <summary>
        /// When these are set, they replace the check box state and the selected expression option
        /// in SaveDataFromControls.
        /// </summary>
        private readonly bool? caseSensitive;
        private readonly SearchItemText? expressionOption;
        private readonly bool selectOnlyComboBox;

        public SearchItemComboBoxEnumView(ConnectionEngine engine, T[] arrayContent, bool selectOnlyComboBox = false,
            bool? caseSensitive = null, SearchItemText? expressionOption = null, bool isMultiVaultMode = false)
            : this(engine, isMultiVaultMode, arrayContent, BuilderHelper.CreateBuilder(), selectOnlyComboBox,
                caseSensitive, expressionOption)
        {
        }

        private SearchItemComboBoxEnumView(ConnectionEngine engine, bool isMultiVaultMode, T[] arrayContent, Builder builder,
            bool selectOnlyComboBox = false, bool? caseSensitive = null, SearchItemText? expressionOption = null)
            : base(engine, isMultiVaultMode, builder.GetRawOwnedObject("SearchItemComboBoxEnumView"))
        {
            // Autoconnect fills the [UI] fields, so it has to run before any of them is touched
            // below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.arrayContent = arrayContent;
            this.selectOnlyComboBox = selectOnlyComboBox;

            // Select-only mode keeps just cbGeneric visible; the other mode hides cbGeneric and
            // leaves the remaining controls as built.
            if (this.selectOnlyComboBox)
            {
                cbGenericEntry.Visible = false;
                cbSearchItemText.Visible = false;
                chkCaseSensitive.Visible = false;
            }
            else
            {
                cbGeneric.Visible = false;
            }

            this.caseSensitive = caseSensitive;
            this.expressionOption = expressionOption;

            cbSearchItemText.PopulateLocalized<SearchItemText>(value => value == SearchItemText.PadreList);

            LoadComboBox();
        }

        private SearchItemText CurrentSearchItemText
        {
            get
            {
                // With no active row, the getter reports Contains.
                if (cbSearchItemText.GetActiveIter(out TreeIter iter))
                {
                    return (SearchItemText) storeSearchItemText.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SearchItemText.Contains;
            }

            set
            {
                // Foreach stops at the first row whose value equals the requested option. If no
                // row matches, the selection is left unchanged.
                cbSearchItemText.Model.Foreach(
                    (ITreeModel model, TreePath path, TreeIter iter) =>
                    {
                        if (model.GetValue(iter, 1) is SearchItemText option && option == value)
                        {
                            cbSearchItemText.SetActiveIter(iter);
                            return true;
                        }

                        return false;
                    });
            }
        }

        private T CurrentGenericValue
        {
            get
            {
                // An active row is read straight from column 1. Without one, the GetSelectedValue
                // helper is asked instead.
                if (cbGeneric.GetActiveIter(out TreeIter iter))
                {
                    return (T) cbGeneric.Model?.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return cbGeneric.GetSelectedValue<T>(COMBOBOX_COLUMN_VALUE);
            }

            set
            {
                cbGeneric.Model.Foreach(
                    (ITreeModel model, TreePath path, TreeIter iter) =>
                    {
                        // Rows whose value is not a T, or differs from the wanted one, return
                        // false so the walk goes on; the first match becomes active and ends the
                        // walk.
                        if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is T val) || !val.Equals(value))
                        {
                            return false;
                        }
                        
                        cbGeneric.SetActiveIter(iter);
                        return true;
                    });
            }
        }

        public override void FocusSearch()
        {
            if (this.selectOnlyComboBox)
            {
                cbGeneric?.GrabFocus();
            }
            else
            {
                cbGenericEntry?.GrabFocus();
            }
        }

        public override void LoadDataInControls(ISearchData data)
        {
            base.LoadDataInControls(data);

            // With no data, an empty row is added to the entry store when it has none and case
            // sensitivity is turned off.
            if (data == null)
            {
                // A model that is not a ListStore ends the method before the check box is reset.
                if (!(cbGenericEntry.Model is ListStore store))
                {
                    return;
                }

                // The blank row is added only to an empty store, so repeated loads with null do
                // not stack blank rows.
                if (store.IterNChildren() == 0)
                {
                    store.AppendValues(string.Empty);
                }

                chkCaseSensitive.Active = false;
            }
            else
            {
                if (this.selectOnlyComboBox)
                {
                    try
                    {
                        // Value holds the enum name that SaveDataFromControls writes. A null or
                        // unrecognised string throws, the exception is swallowed, and the current
                        // selection stays as it is.
                        var genericValue = (T) Enum.Parse(typeof(T), data.Value);
                        CurrentGenericValue = genericValue;
                    }
                    catch (Exception)
                    {
                        // Ignored
                    }
                }
                else
                {
                    // Outside select-only mode, only the case flag and the expression option are
                    // restored from the data.
                    chkCaseSensitive.Active = data.CaseSensitive;

                    CurrentSearchItemText = data.ExpressionOption;
                }
            }
        }

        public override ISearchData SaveDataFromControls()
        {
            ISearchData data;

            if (IsMultiVaultMode)
            {
                data = new MultiVaultSearchItemData();
            }
            else
            {
                data = new SearchItemData(Engine);
            }
            
            // Example: in select-only mode with expressionOption set to RegularExpression, the
            // chosen name is saved with PadreList, and the override below then replaces PadreList
            // with RegularExpression.
            if (selectOnlyComboBox)
            {
                data.Value = CurrentGenericValue.ToString();
                data.ExpressionOption = SearchItemText.PadreList;
            }
            else
            {
                data.ExpressionOption = CurrentSearchItemText;
            }

            if (expressionOption != null)
            {
                data.ExpressionOption = expressionOption.Value;
            }

            // A caseSensitive value fixed in the constructor wins even when the check box is
            // hidden or unchecked.
            data.CaseSensitive = caseSensitive ?? chkCaseSensitive.Active;

            return data;
        }

        private void LoadComboBox()
        {
            // Both branches clear their store first, so calling this again rebuilds the list
            // instead of appending to it.
            if (selectOnlyComboBox)
            {
                if (!(cbGeneric.Model is ListStore store))
                {
                    return;
                }

                store.Clear();

                if (arrayContent != null)
                {
                    cbGeneric.PopulateLocalizedFromList(arrayContent, columnValue => columnValue.Equals(arrayContent[0]));
                }
                
                return;
            }
            
            if (!(cbGenericEntry.Model is ListStore storeEntry))
            {
                return;
            }
            
            storeEntry.Clear();

            // Fix default entryText not selected by clearing ListStore then refilling and reselecting default
            storeEntry.AppendValues(string.Empty, null);
            
            if (arrayContent != null)
            {
                cbGenericEntry.PopulateLocalizedFromList(arrayContent, columnValue => columnValue.Equals(arrayContent[0]));
            }
        }

        /// <summary>
        /// Each change is reported through ItemChanged, and then the handler decides again whether
        /// case sensitivity applies.
        /// </summary>
        private void OnControlChanged(object sender, EventArgs e)
        {
            ItemChanged();
            // The check box is shown only while the expression combo is visible and its option is
            // not RegularExpression. In select-only mode that combo is hidden, so the check box
            // stays hidden.
            chkCaseSensitive.Visible =
                cbSearchItemText.Visible && CurrentSearchItemText != SearchItemText.RegularExpression;
        }
    }
}
