/*
 * Base for search-row controllers: it holds the parent field controller, forwards edits to it, and
 * picks the data type that subclasses fill.
 */
using Core;
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class SearchItemViewController : BaseViewController
	{
		BaseSearchFieldViewController parentController;

		public SearchItemViewController (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public SearchItemViewController (NSCoder coder) : base (coder)
		{
		}

		public SearchItemViewController (string nibName, NSBundle bundle, BaseSearchFieldViewController parentController) : base(nibName, bundle)
		{
			this.parentController = parentController;
		}

		public virtual ISearchData SaveDataFromControls()
		{
			return null;
		}

		public virtual void LoadData(ISearchData item)
		{
		}

		/// <summary>
		/// Needs the parent set by the three-argument constructor.
		/// </summary>
		public void ItemChanged()
		{
			parentController.FieldChanged ();
		}

		/// <summary>
		/// Compares the exact runtime type, so only a plain SearchFieldViewController gets
		/// SearchItemData; any other parent, subclasses included, gets MultiVaultSearchItemData.
		/// </summary>
		public ISearchData GetDataTypeByController()
		{
			if (parentController.GetType () == typeof(SearchFieldViewController)) {
				return new SearchItemData ();
			}

			return new MultiVaultSearchItemData ();
		}
	}
}
