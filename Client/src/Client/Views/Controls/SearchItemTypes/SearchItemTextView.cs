/*
 * Edits one text criterion of a search: a value, a match option chosen from a combo box, and a
 * case-sensitivity check box. LoadDataInControls fills the controls from saved data, and
 * SaveDataFromControls builds a new data object from them on each call, either multi-vault or
 * bound to the engine depending on the mode. Control changes are reported through ItemChanged, and
 * Enter in the value field is signalled as EnterPressed.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Widget = Gtk.Widget;
using Object = System.Object;

namespace Client.Views.Controls.SearchItemTypes
{
	public class SearchItemTextView : BaseSearchItemView
	{
		/// <summary>
		/// The store column that holds each combo row's SearchItemText value.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		#region CTor and Builder

		public SearchItemTextView(ConnectionEngine engine, bool isMultiVaultMode = false) : this(engine, isMultiVaultMode, BuilderHelper.CreateBuilder())
		{
		}

		private SearchItemTextView(ConnectionEngine engine, bool isMultiVaultMode, Builder builder) : base(engine, isMultiVaultMode, builder.GetRawOwnedObject(nameof(SearchItemTextView)))
		{
			builder.Autoconnect(this);

			this.Translate();

			this.cbSearchItemText.PopulateLocalized<SearchItemText>(value => value == SearchItemText.All);
		}

		#endregion

		[Builder.Object] private readonly Entry txtValue;

		[Builder.Object] private readonly CheckButton chkCaseSensitive;

		[Builder.Object] private readonly ComboBox cbSearchItemText;

		[Builder.Object] private readonly ListStore storeSearchItemText;


		private SearchItemText CurrentSearchItemText
		{
			get
			{
				// With no active row, the option reads as All.
				if (this.cbSearchItemText.GetActiveIter(out var iter))
				{
					return (SearchItemText)this.storeSearchItemText.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return SearchItemText.All;
			}
			set
			{
				// Selects the first row whose value matches, and returning true stops the walk. If
				// nothing matches, the active row stays as it was.
				this.cbSearchItemText.Model.Foreach((model, path, iter) =>
				{
					SearchItemText type;
					if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is SearchItemText enumValue)
					{
						type = enumValue;
					}
					else
					{
						return false;
					}

					if (type != value)
					{
						return false;
					}

					this.cbSearchItemText.SetActiveIter(iter);
					return true;
				});
			}
		}

		#region Overriding Base Class

		public override void FocusSearch()
		{
			this.txtValue?.GrabFocus();
		}

		public override void LoadDataInControls(ISearchData data)
		{
			base.LoadDataInControls(data);

			// A null data object gives an empty value, case-insensitive matching and All.
			this.txtValue.Text = data?.Value ?? string.Empty;
			this.chkCaseSensitive.Active = data?.CaseSensitive ?? false;
			this.CurrentSearchItemText = data?.ExpressionOption ?? SearchItemText.All;
		}

		public override ISearchData SaveDataFromControls()
		{
			ISearchData optionToReturn;

			if (this.IsMultiVaultMode)
			{
				optionToReturn = new MultiVaultSearchItemData();
			}
			else
			{
				optionToReturn = new SearchItemData(this.Engine);
			}

			optionToReturn.Value = this.txtValue.Text;
			optionToReturn.ExpressionOption = this.CurrentSearchItemText;
			optionToReturn.CaseSensitive = this.chkCaseSensitive.Active;

			return optionToReturn;
		}

		#endregion

		private void OnControlChanged(object sender, EventArgs e)
		{
			ItemChanged();
			// The case option is hidden while the Empty match option is selected.
			this.chkCaseSensitive.Visible = this.CurrentSearchItemText != SearchItemText.Empty;
		}

		private void OnValueEnterKey(object sender, EventArgs e)
		{
			OptionChangeManager.SignalChanges(this, "EnterPressed", true);
		}
	}
}
