/*
 * Provides the base for single search item controllers. Each one keeps its parent field controller
 * and reports edits to it through ItemChanged. It offers virtual load and save hooks whose
 * defaults do nothing and return null.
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

	public abstract partial class MultiVaultSearchItemViewController : BaseViewController
	{
		protected BaseSearchFieldViewController hostController;

		public MultiVaultSearchItemViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MultiVaultSearchItemViewController(NSCoder coder) : base(coder) { }

		public MultiVaultSearchItemViewController(string nibName, NSBundle bundle, BaseSearchFieldViewController parentController) : base(nibName, bundle)
		{
			this.hostController = parentController;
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
			this.hostController.FieldChanged();
		}

		public ISearchData GetDataTypeByController()
		{
			// Compares exact types. SearchItemData is used only for SearchFieldViewController
			// itself; any other parent, including a subclass of it, gets MultiVaultSearchItemData.
			if (this.hostController.GetType() == typeof(SearchFieldViewController))
			{
				return new SearchItemData();
			}
			else
			{
				return new MultiVaultSearchItemData();
			}
		}
	}
}
