/*
 * Shows the input field for one multi-vault advanced search criterion and collects its value.
 * DisplaySearchFields replaces whatever sits in the searchItemView outlet with a field controller
 * chosen by selectedSearchItem, and pins that controller's view to the container. GetFieldData
 * reads the value back from that controller, and SelectSearchItem restores a saved criterion. The
 * controller field, selectedSearchItem and the stored constraints are shared state, so the field
 * controller must exist before data is loaded or read.
 */
using System;
using AppKit;
using Foundation;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MultiVaultsearchFieldViewController")]
    public class MultiVaultsearchFieldViewController : BaseSearchFieldViewController
    {
        /// <summary>
        /// Holds the field controller for the current criterion. It is null when None is selected,
        /// and GetFieldData then returns null.
        /// </summary>
        private MultiVaultSearchItemViewController searchItemFieldController;

        public MultiVaultsearchFieldViewController(nint handle) : base(handle) { }

        [Export("initWithCoder:")]
        public MultiVaultsearchFieldViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// The selected type only sets which field DisplaySearchFields builds. No field view is
        /// created in this constructor.
        /// </summary>
        public MultiVaultsearchFieldViewController(IAdvancedSearch parentController, SearchItemType defaultSelectedValue = SearchItemType.None) : 
            base(parentController, "MultiVaultsearchFieldView", NSBundle.MainBundle)
        {
            this.selectedSearchItem = defaultSelectedValue;
        }

        public new MultiVaultsearchFieldView View
        {
            get { return (MultiVaultsearchFieldView)base.View; }
        }

        [Outlet]
        private NSView searchItemView { get; set; }

        public MultiVaultSearchItemData GetFieldData()
        {
            if (searchItemFieldController != null)
            {
                // The cast requires each field controller to save a MultiVaultSearchItemData.
                var itemData = (MultiVaultSearchItemData)searchItemFieldController.SaveDataFromControls();
                // The criterion type comes from this controller's selection, not from anything the
                // field saved.
                itemData.SearchItemType = selectedSearchItem;
                return itemData;
            }

            return null;
        }

        public void SelectSearchItem(MultiVaultSearchItemData item)
        {
            this.SelectSearchItem(item.SearchItemType);
            // LoadData runs only after the type overload has run, so the data goes to the field
            // controller for that type.
            this.searchItemFieldController.LoadData(item);
        }

        protected override void DisplaySearchFields()
        {
            // The old field view and its constraints are removed first, so the container never
            // holds two fields at once.
            this.ClearSearchItemView();

            var descriptor = MultiVaultAdvancedSearchManager.GetDescriptor(this.selectedSearchItem);

            // Name and PrivateProperty both use a text field matched with StartWith, and the two
            // date types share a date-time field. A type with no case keeps the previous
            // controller, and its view is added back below.
            switch (this.selectedSearchItem)
            {

                case SearchItemType.None:
                    this.searchItemFieldController = null;
                    break;

                case SearchItemType.ConnectionType:
                    var connectionTypes = MultiVaultAdvancedSearchManager.GetConnectionTypes();
                    this.searchItemFieldController = new MultiVaultSearchItemComboEnumViewController(
                        connectionTypes, connectionTypes.FirstOrDefault(), this);
                    break;

                case SearchItemType.Name:
                    this.searchItemFieldController = new MultiVaultSearchItemTextViewController(this, SearchItemText.StartWith);
                    break;

                case SearchItemType.ExpirationDateTime:
                case SearchItemType.LastUpdatedDateTime:
                    this.searchItemFieldController = new MultiVaultSearchItemDateTimeViewController(this);
                    break;

                case SearchItemType.PrivateProperty:
                    this.searchItemFieldController = new MultiVaultSearchItemTextViewController(this, SearchItemText.StartWith);
                    break;
            }

            if (this.searchItemFieldController != null)
            {
                // Autoresizing is turned off so that only the four constraints below position the
                // view.
                this.searchItemFieldController.View.TranslatesAutoresizingMaskIntoConstraints = false;
                this.searchItemView.AddSubview(this.searchItemFieldController.View);

                // The field's width and horizontal centre match the container, and its top and
                // bottom are pinned, so it fills the container. The array is kept so
                // ClearSearchItemView can remove exactly these constraints.
                this.searchItemConstraints = new[]
                {
                    NSLayoutConstraint.Create(this.searchItemFieldController.View, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.Width, 1, 0),
                    NSLayoutConstraint.Create(this.searchItemFieldController.View, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.CenterX, 1, 0),
                    NSLayoutConstraint.Create(this.searchItemFieldController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(this.searchItemFieldController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.searchItemView, NSLayoutAttribute.Bottom, 1, 0)
                };
                this.searchItemView.AddConstraints(this.searchItemConstraints);
            }
        }

        void ClearSearchItemView()
        {
            // Constraints are removed before the subviews and then set to null, so a second call
            // skips this step.
            if (this.searchItemConstraints != null && this.searchItemConstraints.Length > 0)
            {
                this.searchItemView.RemoveConstraints(this.searchItemConstraints);
                this.searchItemConstraints = null;
            }

            foreach (var subView in this.searchItemView.Subviews)
            { 
                subView.RemoveFromSuperview();
            }
        }

        void ReleaseDesignerOutlets()
        {
            // The outlet is disposed and set to null, which makes a repeated call do nothing.
            if (this.searchItemView != null)
            {
                this.searchItemView.Dispose();
                this.searchItemView = null;
            }
        }
    }
}
