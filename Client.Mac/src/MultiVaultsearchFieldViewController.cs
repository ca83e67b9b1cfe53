/*
 * Hosts one search criterion row and embeds an editor matched to the selected SearchItemType
 * inside searchItemView. DisplaySearchFields first clears the container, then creates a text,
 * date-time or connection-type combo editor (or none) and pins its view to all four edges.
 * GetFieldData asks that editor for its data and stamps the selected type on it. SelectSearchItem
 * with stored data rebuilds the editor first and then loads the data into it.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MultiVaultsearchFieldViewController")]
	public class MultiVaultsearchFieldViewController : BaseSearchFieldViewController
    {
        #region Fields 

        [Outlet]
		NSView searchItemView { get; set; }

		private MultiVaultSearchItemViewController itemController;

        #endregion


		#region Constructors

		// Called when created from unmanaged code
		public MultiVaultsearchFieldViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MultiVaultsearchFieldViewController(NSCoder coder) : base(coder)
        {
		}

		// Call to load from the XIB/NIB file
		public MultiVaultsearchFieldViewController(IAdvancedSearch parentController, SearchItemType defaultSelectedValue = SearchItemType.FieldName) : base (parentController,"MultiVaultsearchFieldViewController", NSBundle.MainBundle)
		{
			// This writes the field directly, so no editor is created here.
			this.selectedSearchItem = defaultSelectedValue;
		}

        void Dispose()
        {
            if (searchItemView != null)
            {
				searchItemView.Dispose();
				searchItemView = null;
			}
		}
        #endregion

        public new MultiVaultsearchFieldView View
        {
            get
            {
                return (MultiVaultsearchFieldView)base.View;
            }
        }

        public MultiVaultSearchItemData GetFieldData()
        {
			if (this.itemController != null) {
				// The cast requires the editor to return a MultiVaultSearchItemData; any other
				// type throws InvalidCastException.
				var data = (MultiVaultSearchItemData)this.itemController.SaveDataFromControls ();
				data.SearchItemType = this.selectedSearchItem;
				return data;
			}
			return null;
		}

        public void SelectSearchItem(SearchItemType item)
        {
			//refresh scaffold selection
			var scaffold = SearchItemTypes.ToManagedArray<EnumValueModel>();
			// If no model matches the type, FirstOrDefault yields null and that null is assigned.
			this.SelectedSearchItem = scaffold.FirstOrDefault(x => x.Value == (int)item);

			this.DisplaySearchFields();
        }

		public void SelectSearchItem(MultiVaultSearchItemData item)
		{
			this.SelectSearchItem(item.SearchItemType);
			// The order matters: the editor for the type must exist before the data is loaded into
			// it.
			this.itemController.LoadData(item);
		}

		protected override void DisplaySearchFields()
        {
			UnloadView();

			var currentSelection = MultiVaultAdvancedSearchManager.GetDescriptor(this.selectedSearchItem);

            // FieldName gets no editor and leaves the container empty. GroupName and Description
            // both use the text editor starting at StartWith, and LastAccess and LastModified both
            // use the date-time editor.
            switch (this.selectedSearchItem)
            {
				case SearchItemType.FieldName:
					this.itemController = null;
					break;
                case SearchItemType.Connection:
                    var descriptor = (SearchMultiVaultConnectionTypeDescriptor)currentSelection;

					var sessionTypesValue = MultiVaultAdvancedSearchManager.GetConnectionTypes();

					// The combo receives every connection type and preselects the first one, or
					// the default value when the list is empty.
					this.itemController = new MultiVaultSearchItemComboEnumViewController(sessionTypesValue, sessionTypesValue.FirstOrDefault(), this);

					break;
				case SearchItemType.LastAccess:
					this.itemController = new MultiVaultSearchItemDateTimeViewController(this);
					break;
				case SearchItemType.GroupName:
					this.itemController = new MultiVaultSearchItemTextViewController(this, SearchItemText.StartWith);
					break;
				case SearchItemType.LastModified:
					this.itemController = new MultiVaultSearchItemDateTimeViewController(this);
					break;
				case SearchItemType.Description:
					this.itemController = new MultiVaultSearchItemTextViewController(this, SearchItemText.StartWith);
					break;
            }

			if(itemController != null)
			{
                // Turned off so that only the four constraints below position the view;
                // autoresizing-mask constraints would otherwise conflict with them.
                this.itemController.View.TranslatesAutoresizingMaskIntoConstraints = false;
				this.searchItemView.AddSubview(this.itemController.View);

				// With a multiplier of 1 and a constant of 0, the editor exactly fills the
				// container. The constraints are kept so UnloadView can remove them later.
				this.searchItemConstraints = new NSLayoutConstraint[]
				{
					NSLayoutConstraint.Create(this.itemController.View, NSLayoutAttribute.Left , NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.Left, 1f, 0f),
                    NSLayoutConstraint.Create(this.itemController.View, NSLayoutAttribute.Right , NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.Right, 1f, 0f),
                    NSLayoutConstraint.Create(this.itemController.View, NSLayoutAttribute.Top , NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.Top, 1f, 0f),
                    NSLayoutConstraint.Create(this.itemController.View, NSLayoutAttribute.Bottom , NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.Bottom, 1f, 0f),
                };

				this.searchItemView.AddConstraints(this.searchItemConstraints);
            }
        }

		private void UnloadView()
		{
            // Constraints are removed and the reference cleared only when the array holds at least
            // one element.
            if (this.searchItemConstraints != null)
            {
                if (this.searchItemConstraints.Count() > 0)
                {
                    this.searchItemView.RemoveConstraints(this.searchItemConstraints);
                    this.searchItemConstraints = null;
                }
            }

			var allSubViews = this.searchItemView.Subviews;

            foreach (NSView view in allSubViews)
            {
                view.RemoveFromSuperview();
            }
		}
    }
}
