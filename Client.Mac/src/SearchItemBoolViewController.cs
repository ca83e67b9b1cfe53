/*
 * Supplies the editor used for yes/no conditions such as In_Maintenance, loaded from the
 * SearchItemBoolViewController interface file and created by a SearchFieldViewController.
 */
using Core;
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchItemBoolViewController")]
	public class SearchItemBoolViewController : SearchItemViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public SearchItemBoolViewController(IntPtr handle)
			: base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemBoolViewController(NSCoder coder) : base(coder)
		{
		}

		public SearchItemBoolViewController(SearchFieldViewController parentController)
			: base("SearchItemBoolViewController", NSBundle.MainBundle, parentController)
		{
		}

		#endregion

		#region Custom Actions

		public new SearchItemBoolView View
		{
			get
			{
				return (SearchItemBoolView) base.View;
			}
		}

		/// <summary>
		/// No control is read: the base class supplies the data object and BoolValue is always set
		/// to true.
		/// </summary>
		public override ISearchData SaveDataFromControls()
		{
			var data = GetDataTypeByController();
			data.BoolValue = true;
			return data;
		}

		#endregion
	}
}
