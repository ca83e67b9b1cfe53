/*
 * Base class for search-criterion editors. A subclass fills its controls from an ISearchData in
 * LoadDataInControls and builds a new one in SaveDataFromControls. This class keeps the last
 * object it was given, either single-vault or multi-vault, and lets edits be reported through
 * ItemChanged.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls.SearchItemTypes
{
    public abstract class BaseSearchItemView : BaseView
    {
        #region Constructor

        protected BaseSearchItemView(ConnectionEngine engine, bool isMultiVaultMode, IntPtr handle)
            : base(engine, handle)
        {
            IsMultiVaultMode = isMultiVaultMode;
        }

        #endregion

        public bool IsMultiVaultMode { get; set; }

        public SearchItemData SearchData { get; private set; }

        public MultiVaultSearchItemData MultiVaultData { get; private set; }

        /// <summary>
        /// Falls back to All when no single-vault data has been loaded, which includes every
        /// multi-vault load.
        /// </summary>
        public SearchItemType SearchItemType => SearchData?.SearchItemType ?? SearchItemType.All;

        public virtual void FocusSearch()
        {
        }

        public void ItemChanged()
        {
            OptionChangeManager.SignalChanges(this, nameof(ItemChanged), true);
        }

        public virtual void LoadDataInControls(ISearchData data)
        {
            // Matched by runtime type, with the multi-vault case tried first. Null or any other
            // type leaves both properties as they were.
            switch (data)
            {
                case MultiVaultSearchItemData multiVaultSearchItemData:
                    MultiVaultData = multiVaultSearchItemData;
                    break;

                case SearchItemData searchItemData:
                    SearchData = searchItemData;
                    break;
            }
        }

        public virtual ISearchData SaveDataFromControls()
        {
            // The base editor has no controls to read, so it produces no data and callers must
            // handle null.
            return null;
        }
    }
}
