/*
 * Two abstract bases for the advanced search editors. BaseSearchFieldViewController holds one
 * search field's item type, exposed to bindings through key-value observable properties, and
 * leaves DisplaySearchFields to subclasses for rebuilding the field's controls.
 * MultiVaultSearchItemViewController is the base for a single value editor inside such a field.
 * Its ItemChanged goes to the field's FieldChanged, which calls the host's
 * SaveSearchItemParametersModified, so every edit reaches the host through that chain.
 */
using Core;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Generics;
using Daldevel.Utils;

using AppKit;
using Foundation;
using WebKit;
using CoreGraphics;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BaseSearchFieldViewController : BaseViewController
    {
        #region Fields

        protected readonly IAdvancedSearch hostController;
        protected SearchItemType selectedSearchItem;
        protected NSLayoutConstraint[] searchItemConstraints;
        protected NSArray searchItemTypes;

        #endregion

        #region Properties
        [Export("selectedSearchItem")]
        public EnumValueModel SelectedSearchItem
        {
            get
            {
                // Returns null when no entry in SearchItemTypes has the stored enum value.
                return SearchItemTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(f => f.Value == (int)selectedSearchItem);
            }
            set {
                WillChangeValue("selectedSearchItem");
                // A null or undefined value, such as an integer with no SearchItemType member,
                // resets the type to the enum's zero value rather than storing it.
                if (value == null || !Enum.IsDefined(typeof(SearchItemType), value.Value))
                {
                    selectedSearchItem = (SearchItemType)0;
                }
                else
                {
                    selectedSearchItem = (SearchItemType)value.Value;
                }
                DidChangeValue("selectedSearchItem");
                // Controls are rebuilt for the new type and the host is told only after the KVO
                // change notification has been sent.
                DisplaySearchFields();

                FieldChanged();
            }
        }

        [Export("searchItemTypes")]
        public virtual NSArray SearchItemTypes
        {
            get
            {
                if (searchItemTypes == null)
                {
                    // Built once on first read and cached; subclasses may override to supply a
                    // different list.
                    searchItemTypes = UIHelper.GetEnumValues<SearchItemType>(null);
                }
                return searchItemTypes;
            }
        }
        #endregion

        #region Constructors

        public BaseSearchFieldViewController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public BaseSearchFieldViewController (NSCoder coder) : base(coder)
		{
		}

        public BaseSearchFieldViewController(IAdvancedSearch parentController, string nibName, NSBundle bundle) : base(nibName, bundle)
        {
            hostController = parentController;
        }

		#endregion

        #region Methods public

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Builds the field's controls once the nib has been loaded.
            DisplaySearchFields();
        }

        protected abstract void DisplaySearchFields();

        public void FieldChanged()
        {
            hostController.SaveSearchItemParametersModified();
        }

        public void RefreshSearchField()
        {
            DisplaySearchFields();
            FieldChanged();
        }

        #endregion
    }

    public abstract class MultiVaultSearchItemViewController : BaseViewController
    {
        #region Fields

        protected BaseSearchFieldViewController hostController;
        #endregion

        #region Constructors

        public MultiVaultSearchItemViewController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultSearchItemViewController (NSCoder coder) : base(coder)
		{
		}

        public MultiVaultSearchItemViewController(string nibName, NSBundle bundle, BaseSearchFieldViewController parentController) : base(nibName, bundle)
        {
            hostController = parentController;
        }

        #endregion

        #region Methods public

        /// <summary>
        /// Returns no data by default, and LoadData ignores its input; editors override both.
        /// </summary>
        public virtual ISearchData SaveDataFromControls()
        {
            return null;
        }

        public virtual void LoadData(ISearchData item)
        {
        }

        public void ItemChanged()
        {
            hostController.FieldChanged();
        }

		public ISearchData GetDataTypeByController()
		{
            // Compares the exact runtime type, so a subclass of SearchFieldViewController gets
            // MultiVaultSearchItemData.
            if (hostController.GetType() == typeof(SearchFieldViewController))
                return new SearchItemData();

            return new MultiVaultSearchItemData();
		}

        #endregion
    }
}
