/*
 * Keeps the connection type chosen in an enum combo search item and converts it to and from stored
 * search data as text. The combo binding writes the value. LoadData parses a saved item's text
 * back into the enum, and SaveDataFromControls writes the current value's name into new
 * multi-vault item data.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Client.Scaffolds;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Forms;
	using Daldevel.RemoteDesktopManager.Presenters;
	using Foundation;
	using System;


	[Register("MultiVaultSearchItemComboEnumViewController")]
	public partial class MultiVaultSearchItemComboEnumViewController : MultiVaultSearchItemViewController
	{
		ConnectionType currentValue;
		ConnectionType[] connectionTypes;
		NSArray connectionTypesValue;

		public MultiVaultSearchItemComboEnumViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MultiVaultSearchItemComboEnumViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// currentValue starts as defaultDataValue until
		/// the combo or LoadData sets it.
		/// </summary>
		public MultiVaultSearchItemComboEnumViewController(ConnectionType[] data, ConnectionType defaultDataValue, MultiVaultsearchFieldViewController parentController) : base("MultiVaultSearchItemComboEnumView", NSBundle.MainBundle, parentController)
		{
			this.connectionTypes = data;
			this.currentValue = defaultDataValue;
		}

		/// <summary>
		/// Write-only binding target for the combo. A null selection falls back to the enum's
		/// zero value.
		/// </summary>
		[Export("comboSelectedValue")]
		public EnumValueModel ComboSelectedValue
		{
			set
			{
				this.WillChangeValue("comboSelectedValue");
				currentValue = value == null ? default(ConnectionType) : (ConnectionType)value.Value;
				this.DidChangeValue("comboSelectedValue");
			}
		}

		#region Properties

		public new MultiVaultSearchItemComboEnumView View
		{
			get
			{
				return base.View as MultiVaultSearchItemComboEnumView;
			}
		}

		#endregion Properties

		public override void LoadData(ISearchData item)
		{
			if (item == null)
				return;

			// Enum.Parse throws when the stored text is neither a ConnectionType name nor a
			// number. A null item returns early and leaves the current value as it was.
			currentValue = (ConnectionType)Enum.Parse(typeof(ConnectionType), item.Value);
		}

		public override ISearchData SaveDataFromControls()
		{
			// Always builds MultiVaultSearchItemData rather than calling GetDataTypeByController.
			// The value is stored as the enum member name, which is the form LoadData parses back.
			return new MultiVaultSearchItemData() { Value = currentValue.ToString() };
		}
	}
}
