/*
 * Edits a date criterion made of a filter combo plus start and end dates, both picked from one
 * shared calendar popover. The picked dates are kept in startDateTime and endDateTime. The
 * StartDate and EndDate properties pass those dates, together with the current filter, to
 * ConnectionBusinessHelper, and the results are what the buttons show and what gets saved. The
 * date buttons are enabled only when the Date filter is chosen. A new view starts with the
 * LastWeek filter and a range from seven days ago to now.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Utils;
using Core;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemDateTimeView : BaseSearchItemView
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [Builder.Object] private readonly Label lblTo;
        [Builder.Object] private readonly ComboBox cbDateFilter;
        [Builder.Object] private readonly Button butStartDateTime;
        [Builder.Object] private readonly Button butEndDateTime;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Calendar calDateSelection;
        [Builder.Object] private readonly Popover popOverDateSelection;
        [Builder.Object] private readonly ListStore storeDateFilter;
        /// <summary>
        /// Last picked end date; it is kept across filter changes and shown in the calendar when
        /// the end button opens it.
        /// </summary>
        private DateTime endDateTime;
        private DateTime startDateTime;
        public SearchItemDateTimeView(ConnectionEngine engine, bool isMultiVaultMode = false) : this(engine, isMultiVaultMode, BuilderHelper.CreateBuilder())
        {
        }

        private SearchItemDateTimeView(ConnectionEngine engine, bool isMultiVaultMode, Builder builder) : base(engine, isMultiVaultMode, builder.GetRawOwnedObject(nameof(SearchItemDateTimeView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            // The range is stored before the combo is filled; SetDateFilterValues then rewrites
            // the labels from the helper results.
            this.SetLastWeekFilter();

            this.cbDateFilter.PopulateLocalized<DateFilter>(value => value == DateFilter.LastWeek);
            this.SetDateFilterValues();
        }

        private DateFilter CurrentDateFilter
        {
            get
            {
                if (this.cbDateFilter.GetActiveIter(out var iter))
                {
                    return (DateFilter) this.storeDateFilter.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row, LastWeek is used.
                return DateFilter.LastWeek;
            }
            // Selects the first row whose column 1 equals the value; if no row matches, the
            // current selection is kept.
            set =>

                this.cbDateFilter.Model.Foreach((model, _, iter) =>
                {
                    if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is DateFilter current) || current != value)
                    {
                        return false;
                    }

                    this.cbDateFilter.SetActiveIter(iter);
                    return true;
                });
        }

        private DateTime? EndDate
        {
            // The value read back comes from the helper for the current filter, not necessarily
            // from the stored field.
            get => ConnectionBusinessHelper.GetEndDate(this.CurrentDateFilter, this.endDateTime);
            set
            {
                // A null date leaves both the field and the button label unchanged.
                if (!value.HasValue)
                {
                    return;
                }

                this.endDateTime = value.Value;
                this.butEndDateTime.Label = this.endDateTime.ToShortDateString();
            }
        }

        private DateTime? StartDate
        {
            get => ConnectionBusinessHelper.GetStartDate(this.CurrentDateFilter, this.startDateTime);
            set
            {
                if (!value.HasValue)
                {
                    return;
                }

                this.startDateTime = value.Value;
                this.butStartDateTime.Label = this.startDateTime.ToShortDateString();
            }
        }

        public override void LoadDataInControls(ISearchData data)
        {
            base.LoadDataInControls(data);
            // Null data leaves every control as it was.
            if (data == null) { return; }
            this.CurrentDateFilter = data.DateFilter;
            // A null BeginDate or EndDate in the data keeps the date already held.
            this.StartDate = data.BeginDate;
            this.EndDate = data.EndDate;
        }

        public override ISearchData SaveDataFromControls()
        {
            ISearchData data;
            if (this.IsMultiVaultMode)
            {
                data = new MultiVaultSearchItemData();
            }
            else
            {
                data = new SearchItemData(this.Engine);
            }

            // Both dates are read through the helper, so they depend on the filter saved alongside
            // them.
            data.BeginDate = this.StartDate;
            data.EndDate = this.EndDate;
            data.DateFilter = this.CurrentDateFilter;
            return data;
        }

        private void SetControlStates()
        {
            // Only the Date filter lets the user edit the range; every other filter greys out both
            // buttons and the "to" label.
            var value = this.CurrentDateFilter == DateFilter.Date;
            this.butStartDateTime.Sensitive = value;
            this.lblTo.Sensitive = value;
            this.butEndDateTime.Sensitive = value;
        }

        /// <summary>
        /// Only the labels change here; startDateTime and endDateTime keep their values across
        /// filter switches.
        /// </summary>
        private void SetDateFilterValues()
        {
            var start = this.StartDate;
            if (start.HasValue)
            {
                this.butStartDateTime.Label = start.Value.ToShortDateString();
            }

            var end = this.EndDate;
            if (end.HasValue)
            {
                this.butEndDateTime.Label = end.Value.ToShortDateString();
            }
        }
        
        private void SetLastWeekFilter()
        {
            // Example: the start is set exactly seven days before the end, and both carry the
            // current time of day.
            this.StartDate = DateTime.Now.AddDays(-7);
            this.EndDate = DateTime.Now;
        }

        private void OnDateFilter(object sender, EventArgs args)
        {
            this.SetDateFilterValues();
            this.SetControlStates();
            this.ItemChanged();
        }

        private void OnStartDate(object sender, EventArgs args)
        {
            // The calendar opens on the stored date, and RelativeTo records which button opened
            // the popover so OnDaySelected knows which date to update.
            this.calDateSelection.Date = this.startDateTime;
            this.popOverDateSelection.RelativeTo = this.butStartDateTime;
            this.popOverDateSelection.Popup();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            this.calDateSelection.Date = this.endDateTime;
            this.popOverDateSelection.RelativeTo = this.butEndDateTime;
            this.popOverDateSelection.Popup();

        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // The anchor set by OnStartDate or OnEndDate tells which date to update; any other
            // anchor updates the start.
            if (this.popOverDateSelection.RelativeTo == this.butEndDateTime)
            {
                this.endDateTime = this.calDateSelection.Date;
                this.butEndDateTime.Label = this.endDateTime.ToShortDateString();
            }
            else
            {
                this.startDateTime = this.calDateSelection.Date;
                this.butStartDateTime.Label = this.startDateTime.ToShortDateString();
            }
            // The popover is closed and the change reported only after the picked date is stored.
            this.popOverDateSelection.Popdown();
            this.ItemChanged();
        }
    }
}
