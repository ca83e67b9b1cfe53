/*
 * Search item editor for a date condition: a DateFilter choice plus a start and end date, all
 * bound through key-value observable properties. Choosing a filter recomputes both dates from
 * BusinessHelper, and the Custom filter then resets them to the last seven days. Editing either
 * date directly keeps the filter. Every setter reports the change through ItemChanged, and
 * SaveDataFromControls builds the search data object for the hosting field's type.
 */
using System;
using Core;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

using Foundation;
using AppKit;
using CoreGraphics;

using Client;
using Client.Scaffolds;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultSearchItemDateTimeViewController")]
	public partial class MultiVaultSearchItemDateTimeViewController : MultiVaultSearchItemViewController
	{
        private Foundation.NSArray _dateFilters;

        private DateTime startDate;

        private DateTime endDate;

        private DateFilter selectedDateFilter;

		public MultiVaultSearchItemDateTimeViewController (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultSearchItemDateTimeViewController (NSCoder coder) : base(coder)
		{
		}

        public MultiVaultSearchItemDateTimeViewController(MultiVaultsearchFieldViewController parentController) 
            : base(W.MultiVaultSearchItemDateTimeView, NSBundle.MainBundle, parentController)
        {
            // Both dates start at the current time until a filter or loaded data changes them.
            startDate = DateTime.Now;
            endDate = DateTime.Now;
        }

		#region Properties
        [Export("keyPathsForValuesAffectingValueForKey:")]
        public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
        {
            // Starts from the keys the base lookup already returns and adds selectedDateFilter for
            // the date and custom-flag keys. A filter change then makes bindings reread those
            // values even though their setters are not called.
            var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

            if (key == "startDate" || key == "startDateTime" || key == "endDateTime" || key == "useCustomDate")
            {
                keyPaths.AddObjects(new NSString("selectedDateFilter"));
            }

            return keyPaths;
        }

        [Export("dateFilters")]
        public NSArray DateFilters
        {
            get
            {
                if (this._dateFilters == null)
                {
                    this._dateFilters = UIHelper.GetEnumValues<DateFilter>(null);
                }
                return this._dateFilters;
            }
        }

        [Export("endDateTime")]
        public NSDate EndDateTime
        {
            get
            {
                return this.endDate.ToNSDate();
            }
            set
            {
                WillChangeValue("endDateTime");
                this.endDate = value.ToDateTime();

                DidChangeValue("endDateTime");
                this.ItemChanged();
            }
        }

        [Export("selectedDateFilter")]
        public EnumValueModel SelectedDateFilter
        {
            get
            {
                // Returns null when the stored filter has no matching entry in DateFilters.
                return this.DateFilters.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this.selectedDateFilter);
            }
            set
            {
                WillChangeValue("selectedDateFilter");
                // Null or undefined values fall back to the enum's zero value.
                if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
                {
                    this.selectedDateFilter = (DateFilter)0;
                }
                else
                {
                    this.selectedDateFilter = (DateFilter)value.Value;
                }
                DidChangeValue("selectedDateFilter");
				// Dates are recomputed after the KVO notification; if BusinessHelper returns null
				// for either date, that date is set to the current time.
				SetStartEndDate();

				if (selectedDateFilter == DateFilter.Custom)
                {
					// Custom overrides the computed dates with the seven-day default.
					SetDefaultDateTime();
				}

				this.ItemChanged();
            }
        }

        [Export("startDateTime")]
        public NSDate StartDateTime
        {
            get
            {
                return this.startDate.ToNSDate();
            }
            set
            {
                this.WillChangeValue("startDateTime");
                this.startDate = value.ToDateTime();

                this.DidChangeValue("startDateTime");
                this.ItemChanged();
            }
        }

        [Export("useCustomDate")]
        public bool UseCustomDate
        {
            get
            {
                // True only for the Custom filter; its observers refresh through the
                // selectedDateFilter dependency.
                return this.selectedDateFilter == DateFilter.Custom;
            }
        }

        public new MultiVaultSearchItemDateTimeView View
        {
            get { return (MultiVaultSearchItemDateTimeView)base.View; }
        }

		#endregion

		#region Methods public

        private void SetStartEndDate()
        {
            startDate = BusinessHelper.GetStartDate(selectedDateFilter, startDate) ?? DateTime.Now;
            endDate = BusinessHelper.GetEndDate(selectedDateFilter, endDate) ?? DateTime.Now;
        }

		/// <summary>
		/// With the current time at 10:00 on day D, start becomes 10:00 on day D-7 and end 10:00 on
		/// day D.
		/// </summary>
		private void SetDefaultDateTime()
		{
            // default is to a week more
            startDate = DateTime.Now.AddDays(-7);
            endDate = DateTime.Now;
		}
        public override void LoadData(ISearchData item)
        {
            if (item == null)
            {
                return;
            }

            var dateFilterValues = this.DateFilters.ToManagedArray<EnumValueModel>();
            // The filter is set before the dates because its setter recomputes them, and the
            // stored begin and end dates then overwrite those values. Each of these three setters
            // calls ItemChanged, so loading reports three changes to the host.
            this.SelectedDateFilter = dateFilterValues.FirstOrDefault(c => c.Value == (int)item.DateFilter);

            StartDateTime = item.BeginDate.HasValue ? item.BeginDate.Value.ToNSDate() : null;
            EndDateTime = item.EndDate.HasValue ? item.EndDate.Value.ToNSDate() : null;
        }
        public override ISearchData SaveDataFromControls()
        {
            var searchItemData = GetDataTypeByController();
            searchItemData.BeginDate = DateUtils.GetStartOfDay(startDate);
            searchItemData.EndDate = DateUtils.GetEndOfDay(endDate);
            searchItemData.DateFilter = selectedDateFilter;

            return searchItemData;
        }
		#endregion
	}
}
