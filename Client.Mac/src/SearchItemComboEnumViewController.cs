/*
 * Backs a combo box editor whose choices are a fixed list of strings, exposing the list and the
 * chosen value to bindings through key-value coding. The parent passes the list and a default
 * choice; user edits arrive through ComboSelectedValue, and SaveDataFromControls copies the chosen
 * string into the search data.
 */
using Core;
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchItemComboEnumViewController")]
	public class SearchItemComboEnumViewController : SearchItemViewController
	{
		#region Variables

		NSArray comboContentNSArray;

		string comboSelectedValueString;

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public SearchItemComboEnumViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemComboEnumViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The default is written to the field directly, so no change notification or ItemChanged
		/// call happens during construction.
		/// </summary>
		public SearchItemComboEnumViewController(SearchFieldViewController parentController, NSArray data, string defaultDataValue) : base("SearchItemComboEnumViewController", NSBundle.MainBundle, parentController)
		{
			ComboContent = data;
			comboSelectedValueString = defaultDataValue;
		}

		#endregion

		#region Custom Actions

		public new SearchItemComboEnumView View
		{
			get
			{
				return (SearchItemComboEnumView) base.View;
			}
		}

		#endregion

		#region KVC exposed values

		[Export("comboContent")]
		public NSArray ComboContent
		{
			get
			{
				return comboContentNSArray;
			}

			private set
			{
				this.comboContentNSArray = value;
			}
		}

		[Export("comboSelectedValue")]
		public string ComboSelectedValue
		{
			get
			{
				return comboSelectedValueString;
			}

			// The will/did change pair tells bound controls the value moved, and ItemChanged then
			// reports the edit to the base controller.
			set
			{
				this.WillChangeValue("comboSelectedValue");
				this.comboSelectedValueString = value;
				this.DidChangeValue("comboSelectedValue");
				ItemChanged();
			}
		}

		#endregion

		/// <summary>
		/// A null item leaves the current selection; otherwise its Value goes through the setter,
		/// so loading also triggers ItemChanged.
		/// </summary>
		public override void LoadData(ISearchData item)
		{
			if (item == null)
			{
				return;
			}

			ComboSelectedValue = item.Value;
		}

		public override ISearchData SaveDataFromControls()
		{
			var data = GetDataTypeByController();
			data.Value = comboSelectedValueString;
			return data;
		}
	}
}
