/*
 * Search criterion editor for a date range. A combo box picks a DateFilter, and two buttons open a
 * shared calendar popover that sets the start and end days, enabled only for the Custom filter.
 * The chosen days sit in startDateTime and endDateTime. The StartDate and EndDate getters pass the
 * current filter and those days to ConnectionBusinessHelper, so the dates that are saved depend on
 * the filter. LoadDataInControls and SaveDataFromControls move values between SearchItemData and
 * the widgets, and user changes report through ItemChanged.
 */
#nullable enable

using System;

using Client.Helpers;
using Client.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Gdk;

using Gtk;

using Key = Gdk.Key;
using Window = Gtk.Window;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemDateTimeView : BaseSearchItemView
    {
        /// <summary>
        /// Index of the column in storeDateFilter that holds the DateFilter value of each row.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        public SearchItemDateTimeView()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private SearchItemDateTimeView(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SearchItemDateTimeView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Gives the date fields and button labels a default range, from seven days before now
            // to now, before any data is loaded.
            SetLastWeekFilter();

            cbDateFilter.PopulateLocalized(value => value == DateFilter.None);

            // The labels are refreshed through the getters, so they show what
            // ConnectionBusinessHelper returns for the current filter, which may differ from the
            // raw fields.
            SetDateFilterValues();
        }

        [Builder.Object]
        private readonly Label lblTo;

        [Builder.Object]
        private readonly ComboBox cbDateFilter;

        [Builder.Object]
        private readonly Button butStartDateTime;

        [Builder.Object]
        private readonly Button butEndDateTime;

        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Calendar calDateSelection;

        [Builder.Object]
        private readonly Popover popOverDateSelection;

        [Builder.Object]
        private readonly ListStore storeDateFilter;

        private DateFilter CurrentDateFilter
        {
            get
            {
                if (cbDateFilter.GetActiveIter(out var iter))
                {
                    return (DateFilter)storeDateFilter.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // When no row is active, the filter reads as None.
                return DateFilter.None;
            }
            set
            {
                // Walks the rows and activates the first one whose value equals the requested
                // filter; returning true stops the walk. Rows without a DateFilter value are
                // skipped, and if no row matches, the active row stays as it was.
                cbDateFilter.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not DateFilter dateFilter)
                    {
                        return false;
                    }

                    if (dateFilter != value)
                    {
                        return false;
                    }

                    cbDateFilter.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private DateTime? EndDate
        {
            get => ConnectionBusinessHelper.GetEndDate(CurrentDateFilter, endDateTime);
            // A null value is ignored, so loading data without an end date keeps the previous
            // endDateTime and its label.
            set
            {
                if (value.HasValue)
                {
                    endDateTime = value.Value;
                    butEndDateTime.Label = endDateTime.ToShortDateString();
                }
            }
        }

        private DateTime endDateTime;

        private DateTime? StartDate
        {
            get => ConnectionBusinessHelper.GetStartDate(CurrentDateFilter, startDateTime);
            // A null value is ignored, just as it is for EndDate.
            set
            {
                if (value.HasValue)
                {
                    startDateTime = value.Value;
                    butStartDateTime.Label = startDateTime.ToShortDateString();
                }
            }
        }

        private DateTime startDateTime;

        public override void LoadDataInControls(SearchItemData? data)
        {
            base.LoadDataInControls(data);

            // With null data only the base class loads, and the controls keep their current
            // values.
            if (data is null) return;

            // The filter is set before the dates, and the dates keep their raw values only through
            // the setters; what is saved later is recomputed from the filter by the getters.
            CurrentDateFilter = data.DateFilter;
            StartDate = data.BeginDate;
            EndDate = data.EndDate;
        }

        public override SearchItemData SaveDataFromControls()
        {
            return new SearchItemData
            {
                BeginDate = StartDate,
                EndDate = EndDate,
                DateFilter = CurrentDateFilter
            };
        }

        private void SetControlStates()
        {
            // The date buttons and the "to" label can be used only when the filter is Custom.
            var active = CurrentDateFilter == DateFilter.Custom;

            butStartDateTime.Sensitive = active;
            lblTo.Sensitive = active;
            butEndDateTime.Sensitive = active;
        }

        private void SetDateFilterValues()
        {
            // A null result from a getter leaves the button's previous label in place.
            if (StartDate is { } startDate)
            {
                butStartDateTime.Label = startDate.ToShortDateString();
            }

            if (EndDate is { } endDate)
            {
                butEndDateTime.Label = endDate.ToShortDateString();
            }
        }

        private void SetLastWeekFilter()
        {
            StartDate = DateTime.Now.AddDays(-7);
            EndDate = DateTime.Now;
        }

        private void OnDateFilter(object sender, EventArgs args)
        {
            SetDateFilterValues();
            SetControlStates();

            ItemChanged();
        }

        private void OnStartDate(object sender, EventArgs args)
        {
            // Starts the calendar at the current start day, then attaches the popover to the start
            // button so that OnDaySelected knows which date is being edited.
            calDateSelection.Date = startDateTime;
            popOverDateSelection.RelativeTo = butStartDateTime;
            popOverDateSelection.Popup();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            calDateSelection.Date = endDateTime;
            popOverDateSelection.RelativeTo = butEndDateTime;
            popOverDateSelection.Popup();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // The button the popover is attached to decides the target: the end button updates the
            // end date, and any other anchor updates the start date.
            if (ReferenceEquals(popOverDateSelection.RelativeTo, butEndDateTime))
            {
                endDateTime = calDateSelection.Date;
                butEndDateTime.Label = endDateTime.ToShortDateString();
            }
            else
            {
                startDateTime = calDateSelection.Date;
                butStartDateTime.Label = startDateTime.ToShortDateString();
            }

            popOverDateSelection.Popdown();

            ItemChanged();
        }
    }
}
