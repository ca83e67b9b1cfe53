/*
 * Search item editor that lets the user pick one ConnectionType from a combo box limited to the
 * values passed in. Bindings read ComboContent and ComboSelectedValue. LoadData fills the
 * selection from stored search data, and SaveDataFromControls writes it back as a string.
 */
using System;
using Core;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Generics;

using Foundation;
using AppKit;
using CoreGraphics;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultSearchItemComboEnumViewController")]
	public partial class MultiVaultSearchItemComboEnumViewController : MultiVaultSearchItemViewController
	{
		#region Fields

        private ConnectionType selectedItemData;
        readonly ConnectionType[] data;
        private NSArray comboContent;
        /// <summary>
        /// Set by LoadData so the first build of ComboContent keeps a loaded value instead of
        /// picking the first entry.
        /// </summary>
        private bool dataLoaded;

		#endregion

		#region Constructors
		
		public MultiVaultSearchItemComboEnumViewController (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultSearchItemComboEnumViewController (NSCoder coder) : base(coder)
		{
		}

        public MultiVaultSearchItemComboEnumViewController(ConnectionType[] data, ConnectionType defaultDataValue, MultiVaultsearchFieldViewController parentController) : base(W.MultiVaultSearchItemComboEnumView, NSBundle.MainBundle, parentController)
		{
			this.data = data;
		}

		#endregion

		#region Properties
		[Export("comboContent")]
        public NSArray ComboContent
        {
            get
            {
                if (comboContent == null)
                {
                    // Keeps only enum entries whose value appears in data; data needs at least one
                    // such value, since the first entry is read when nothing matches.
                    var contents = UIHelper.GetEnumValues<ConnectionType>(null).ToManagedArray<EnumValueModel>().Where(f => data.Contains((ConnectionType)f.Value)).ToArray<EnumValueModel>();
                    // The first entry is selected on the first read of this list unless a value
                    // loaded earlier by LoadData is among the entries.
                    if (!dataLoaded || !contents.Any(f => f.Value == (int)selectedItemData))
                    {
                        this.ComboSelectedValue = contents[0];
                    }
                    // Cached after the first build, so later changes to the selection do not
                    // rebuild the list.
                    comboContent = NSArray.FromObjects(contents);
                    return comboContent;
                }
                return comboContent;
            }
        }

        [Export("comboSelectedValue")]
        public EnumValueModel ComboSelectedValue
        {
            get
            {
                // Reading ComboContent here may build the list and set a default selection first.
                return this.ComboContent.ToManagedArray<EnumValueModel>().FirstOrDefault(f => f.Value == (int)selectedItemData);
            }
            set
            {
                WillChangeValue("comboSelectedValue");
                // A null value falls back to the enum's zero value, as the other selection setters do.
                selectedItemData = value == null ? default(ConnectionType) : (ConnectionType)value.Value;
                DidChangeValue("comboSelectedValue");
            }
        }

        public new MultiVaultSearchItemComboEnumView View
        {
            get { return (MultiVaultSearchItemComboEnumView)base.View; }
        }
		#endregion
		#region Methods public

        public override void LoadData(ISearchData item)
        {
            if (item == null)
            {
                return;
            }
            
            // Enum.Parse accepts either a member name or a numeric string, so the "3" written by
            // SaveDataFromControls maps back to the member with value 3.
            this.selectedItemData = (ConnectionType)Enum.Parse(typeof(ConnectionType), item.Value);
            this.dataLoaded = true;
		}
		
        /// <summary>
        /// Stores the selected enum's integer as text, for example value 3 becomes "3", and always
        /// creates MultiVaultSearchItemData rather than calling GetDataTypeByController.
        /// </summary>
        public override ISearchData SaveDataFromControls()
		{
			var searchItemData = new Daldevel.RemoteDesktopManager.Business.MultiVaultSearchItemData
			{
                Value = this.ComboSelectedValue.Value.ToString()
			};
			return searchItemData;
		}
		#endregion

	}
}
