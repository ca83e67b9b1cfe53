/*
 * Edits one date search condition: a date filter plus start and end dates. Choosing a filter
 * recomputes both dates through OnDateFilterChanged, and KeyPathsForValuesAffectingValueForKey
 * makes bindings on the dates and on UseCustomDate re-read whenever the filter key changes. Date
 * setters notify key-value observers and call ItemChanged so the parent hears of edits.
 * SaveDataFromControls copies the fields into a data object chosen by the parent's type.
 */
using Core;
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SearchItemDateTimeViewController")]
	public class SearchItemDateTimeViewController : SearchItemViewController
	{
		NSArray _dateFilters;
		DateTime endDateTime;
		DateFilter dateFilterOption;
		DateTime startDateTime;

		#region Constructor

		public SearchItemDateTimeViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemDateTimeViewController (NSCoder coder) : base  (coder)
		{
		}

		/// <summary>
		/// Both dates start at the current time until a filter recalculates them.
		/// </summary>
		public SearchItemDateTimeViewController (SearchFieldViewController parentController) : base ("SearchItemDateTimeViewController", NSBundle.MainBundle, parentController)
		{
			startDateTime = DateTime.Now;
			endDateTime = DateTime.Now;
		}

		#endregion

		#region Actions

		/// <summary>
		/// Built once from the DateFilter enum values and cached.
		/// </summary>
		[Export ("dateFilters")]
		public NSArray DateFilters
		{
			get { 
				if (_dateFilters == null) {
					_dateFilters = UIHelper.GetEnumValues<DateFilter>(null);
				}
				return _dateFilters;
			}
		}

		[Export ("endDateTime")]
		public NSDate EndDateTime
		{
			get { return endDateTime.ToNSDate(); }
			set {
				SetEndDateTime (value.ToDateTime ());
				ItemChanged ();
			}
		}

		[Export ("selectedDateFilter")]
		public EnumValueModel SelectedDateFilter
		{
			get {return DateFilters.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)dateFilterOption); }
			set {
				WillChangeValue ("selectedDateFilter");

				// A null or undefined value falls back to default(DateFilter); the dates are then
				// recomputed for the new filter before the parent is told.
				if (value == null || Enum.IsDefined (typeof(DateFilter), value.Value) == false) {
					dateFilterOption = default(DateFilter);
				}
				else {
					dateFilterOption = (DateFilter)value.Value;
				}
				DidChangeValue ("selectedDateFilter");
				OnDateFilterChanged();
				ItemChanged ();
			}
		}

		[Export ("startDateTime")]
		public NSDate StartDateTime
		{
			get { return startDateTime.ToNSDate (); }
			set { 
				SetStartDateTime(value.ToDateTime ());
				ItemChanged ();
			}
		}

		[Export ("useCustomDate")]
		public bool UseCustomDate
		{
			// Read-only, so bindings learn of changes only through the dependency declared in
			// KeyPathsForValuesAffectingValueForKey.
			get { return dateFilterOption == DateFilter.CustomDate;}
		}

		public new SearchItemDateTimeView View
		{
			get { return (SearchItemDateTimeView)base.View; }
		}


		[Export ("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			var keyPaths = new NSMutableSet (NSObject.GetKeyPathsForValuesAffecting (key));

			// These three keys are reported as changed whenever selectedDateFilter changes; every
			// other key keeps the default dependencies.
			if (key == "endDateTime" || key == "startDateTime" || key == "useCustomDate")
			{
				keyPaths.AddObjects ((NSString)"selectedDateFilter");
			}

			return keyPaths;
		}
		#endregion

		#region Override methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Computes the initial dates for the current filter once the nib has loaded.
			OnDateFilterChanged ();
		}

		public override void LoadData(ISearchData item)
		{
			if (item == null) {
				return;
			}

			var dateFilterOptions = DateFilters.ToManagedArray<EnumValueModel> ();
			var dateFilter = dateFilterOptions.FirstOrDefault (x => x.Value == (int)item.DateFilter); //Expression is always a required value.
			// The filter is set before the dates because its setter recomputes them; in the other
			// order the stored dates would be overwritten.
			SelectedDateFilter = dateFilter;

			StartDateTime = item.BeginDate != null ? item.BeginDate.Value.ToNSDate () : null;
			EndDateTime = item.EndDate != null ? item.EndDate.Value.ToNSDate () : null;
		}

		public override ISearchData SaveDataFromControls()
		{
			var itemData = GetDataTypeByController ();

			// Dates pass through DateUtils.GetStartOfDay and GetEndOfDay rather than being saved
			// exactly as held in the fields.
			itemData.BeginDate = DateUtils.GetStartOfDay (startDateTime);
			itemData.EndDate = DateUtils.GetEndOfDay (endDateTime);
			itemData.DateFilter = dateFilterOption;

			return itemData;
		}

		#endregion

		#region private

		void OnDateFilterChanged()
		{
			// A custom range resets to seven days before now through now, written to the fields
			// without notifications; other filters take their dates from BusinessHelper given the
			// current values, falling back to now when it returns null.
			if (dateFilterOption == DateFilter.CustomDate) {
				startDateTime = DateTime.Now.AddDays (-7);
				endDateTime = DateTime.Now;
			}
			else {
				SetStartDateTime(BusinessHelper.GetStartDate (dateFilterOption, startDateTime) ?? DateTime.Now);
				SetEndDateTime (BusinessHelper.GetEndDate (dateFilterOption, endDateTime) ?? DateTime.Now);
			}
		}

		void SetEndDateTime(DateTime dateTime)
		{
			WillChangeValue ("endDateTime");
			endDateTime = dateTime;
			DidChangeValue ("endDateTime");
		}

		void SetStartDateTime(DateTime dateTime)
		{
			WillChangeValue ("startDateTime");
			startDateTime = dateTime;
			DidChangeValue ("startDateTime");
		}

		#endregion
	}
}
