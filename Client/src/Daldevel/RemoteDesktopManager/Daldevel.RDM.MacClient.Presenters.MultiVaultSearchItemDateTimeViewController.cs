/*
 * Holds a date filter search item: a bound filter choice plus a custom minimum and maximum date,
 * both of which start at the current time. Choosing a filter recomputes the range through the
 * filter's start and end date helpers and resets it to the last seven days when the filter is
 * Custom. It then notifies the parent. UseCustomDate is derived from the filter.
 * SaveDataFromControls passes the range through GetStartOfDay and GetEndOfDay and stores it with
 * the filter in data of the type matching the parent controller.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Client.Scaffolds;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Forms;
	using Daldevel.RemoteDesktopManager.Presenters;
	using Daldevel.Utils;
	using Foundation;
	using System;
	using System.Collections.Generic;

	[Register("MultiVaultSearchItemDateTimeViewController")]
	public partial class MultiVaultSearchItemDateTimeViewController : MultiVaultSearchItemViewController
	{
		private NSArray dateFilters;
		private DateTime customDateMax;
		private DateFilter selectedDateFilter;
		private DateTime customDateMin;

		#region Constructors

		public MultiVaultSearchItemDateTimeViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MultiVaultSearchItemDateTimeViewController(NSCoder coder) : base(coder) { }

		public MultiVaultSearchItemDateTimeViewController(MultiVaultsearchFieldViewController parentController) : base("MultiVaultSearchItemDateTimeView", NSBundle.MainBundle, parentController)
		{
			this.customDateMin = DateTime.Now;
			this.customDateMax = DateTime.Now;
		}

		#endregion Constructors

		#region Outlets/Properties

		[Export("dateFilters")]
		public NSArray DateFilters
		{
			get
			{
				if (dateFilters == null)
				{
					dateFilters = UIHelper.GetEnumValues<DateFilter>();
				}

				return dateFilters;
			}
		}

		[Export("selectedDateFilter")]
		public EnumValueModel SelectedDateFilter
		{
			set
			{
				this.WillChangeValue("selectedDateFilter");
				// A null value or one outside DateFilter falls back to the zero DateFilter before
				// the range is recomputed.
				if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
				{
					selectedDateFilter = 0;
				}
				else
				{
					selectedDateFilter = (DateFilter)value.Value;
				}

				this.DidChangeValue("selectedDateFilter");

				this.UpdateCalendarControl();

				this.ItemChanged();
			}
		}

		[Export("useCustomDate")]
		public bool UseCustomDate
		{
			get { return this.selectedDateFilter == DateFilter.Custom; }
		}
		#endregion Outlets/Properties

		public new MultiVaultSearchItemDateTimeView View
		{
			get
			{
				return base.View as MultiVaultSearchItemDateTimeView;
			}
		}

		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			NSMutableSet keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

			// Builds on NSObject's default dependencies for the key. It makes useCustomDate, and
			// three further keys, depend on selectedDateFilter so that observers re-read them when
			// the filter changes.
			if (key == "selectedVaultType" || key == "searchItemGroupName" || key == "searchItemText" || key == "useCustomDate")
			{
				var newKeyPathsSet = new NSObject[] { (NSString)"selectedDateFilter" };
				keyPaths.AddObjects(newKeyPathsSet);
			}
			return keyPaths;
		}

		public override ISearchData SaveDataFromControls()
		{
			ISearchData data = this.GetDataTypeByController();

			data.BeginDate = this.customDateMin.GetStartOfDay();
			data.EndDate = this.customDateMax.GetEndOfDay();
			data.DateFilter = this.selectedDateFilter;

			return data;
		}

		void UpdateCalendarControl()
		{
			// Each helper receives the current bound. When a helper returns no date,
			// GetValueOrDefault sets that bound to the current time instead.
			this.customDateMin = this.selectedDateFilter.GetStartDate(this.customDateMin).GetValueOrDefault(DateTime.Now);
			this.customDateMax = this.selectedDateFilter.GetEndDate(this.customDateMax).GetValueOrDefault(DateTime.Now);

			if (this.selectedDateFilter == DateFilter.Custom)
			{
				// Custom discards whatever range the helpers produced. For example, if it is now
				// noon on the 10th, the minimum becomes noon on the 3rd and the maximum noon on
				// the 10th.
				this.InitCustomDate();
			}
		}

		private void InitCustomDate()
		{
			this.customDateMin = DateTime.Now.AddDays(-7);
			this.customDateMax = DateTime.Now;
		}
	}
}
