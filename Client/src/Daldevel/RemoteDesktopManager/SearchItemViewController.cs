/*
 * Base controller for a single search criterion: subclasses override SaveDataFromControls and
 * LoadData, which by default return null and do nothing. Edits are reported through ItemChanged to
 * the parent field controller given at construction, which also decides the data type
 * GetDataTypeByController creates.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class SearchItemViewController : BaseViewController
    {
        public SearchItemViewController(IntPtr handle) : base(handle){}

        [Export("initWithCoder:")]
        public SearchItemViewController(NSCoder coder) : base(coder){}

        /// <summary>
        /// Assigned only by the parent-taking constructor; the other two constructors leave it
        /// null, and ItemChanged and GetDataTypeByController both dereference it.
        /// </summary>
        private BaseSearchFieldViewController _parentController;

        public SearchItemViewController(string nibName, NSBundle bundle, BaseSearchFieldViewController parentController) : base(nibName, bundle)
        {
            _parentController = parentController;
        }

        public virtual ISearchData SaveDataFromControls()
        {
            return null;
        }

        public virtual void LoadData(ISearchData item)
        {

        }

        public void ItemChanged()
        {
            _parentController.FieldChanged();
        }

        /// <summary>
        ///     Get the correct type of ISearchData based on the parent controller's class type
        ///     (i.e. SearchFieldViewController returns SearchItemData), (SearchMvFieldsViewController returns SearchMultiVaultData)
        /// </summary>
        public ISearchData GetDataTypeByController()
        {
            // Exact type comparison: only SearchFieldViewController itself yields SearchItemData,
            // and any other parent type, subclasses included, yields MultiVaultSearchItemData.
            if (_parentController.GetType() == typeof(SearchFieldViewController))
                return new SearchItemData();
            return new MultiVaultSearchItemData();
        }
    }
}
