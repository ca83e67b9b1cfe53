/*
 * Collects the options for a user-activity log report: a user name, a date filter, a date kind,
 * and start and end pickers for a custom range. The constructor preselects the filter and kind
 * stored in OptionManager.Options and, for a Custom filter, restores the stored dates.
 * FilterOptions turns the widget state into a LogFilter and can load one back into the widgets.
 * LoggedUserName and the date-filter handler both call SetControlStates to keep the pickers and OK
 * button in step, and OnOk writes the choices back to the options.
 */
using System;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows
{
    public class UserActivityReportOptionsWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the model column that holds the enum value in both combo boxes;
        /// CurrentDateFilter, CurrentDateKind and the FilterOptions setter all read this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #pragma warning disable CS0649, IDE0044

        [UI]
        private readonly Label lblTo = default;
        [UI]
        private readonly Entry txtLoggedUsername = default;
        [UI]
        private readonly ComboBox cbDateFilter = default;
        [UI]
        private readonly ComboBox cbDateKind = default;
        [UI]
        private readonly Button butOk = default;

        #pragma warning restore CS0649, IDE0044

        private readonly DateTimeSelector dtsStartDateTime = default;
        private readonly DateTimeSelector dtsEndDateTime = default;

        public UserActivityReportOptionsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private UserActivityReportOptionsWindow(Builder builder) : base(builder.GetRootWidget())
        {
            // Binds the [UI] fields to the builder's widgets, so it must run before any of them is
            // used below.
            builder.Autoconnect(this);

            this.Translate();

            // The defaults give a range that starts now and ends seven days later; they are
            // replaced below only when the stored filter is Custom.
            this.dtsStartDateTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartDateTime"))
            {
                Date = DateTime.Now,
            };

            this.dtsEndDateTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndDateTime"))
            {
                Date = DateTime.Now.AddDays(7),
            };

            this.cbDateFilter.PopulateLocalized<DateFilter>(value => value == OptionManager.Options.UserAccessDateFilter, 
                null, null);
            // Only Server and Local are offered, so a stored kind of Utc or CurrentUserTimeZone
            // matches no row through the predicate.
            this.cbDateKind.PopulateLocalized(value => value == OptionManager.Options.UserAccessDateKind, 
                new ConnectionLogGridDateKind[] {ConnectionLogGridDateKind.Server, ConnectionLogGridDateKind.Local}, null);

            if (this.CurrentDateFilter == DateFilter.Custom)
            {
                this.dtsStartDateTime.Date = OptionManager.Options.UserAccessStartDate;
                this.dtsEndDateTime.Date = OptionManager.Options.UserAccessEndDate;
            }
        }

        public LogFilter FilterOptions
        {
            get
            {
                // All four dates start null, so only the pair that matches the date kind is
                // filled, and the Server kind returns a filter with no dates at all.
                var filter = new LogFilter
                {
                    StartDate = null,
                    EndDate = null,
                    StartDateUTC = null,
                    EndDateUTC = null,
                    DateKind = this.CurrentDateKind,
                    LoggedUserName = this.LoggedUserName
                };

                switch (filter.DateKind)
                {
                    case ConnectionLogGridDateKind.Local:
                        filter.StartDate = this.StartDate;
                        filter.EndDate = this.EndDate;
                        break;
                    // The picker values are taken as local times and converted; e.g. a start
                    // picked as 09:00 local is stored as the matching UTC instant in StartDateUTC,
                    // while StartDate stays null.
                    case ConnectionLogGridDateKind.CurrentUserTimeZone:
                        filter.StartDateUTC = DateUtils.ConvertLocalTimeToUtc(this.StartDate);
                        filter.EndDateUTC = DateUtils.ConvertLocalTimeToUtc(this.EndDate);
                        break;
                    case ConnectionLogGridDateKind.Utc:
                        filter.StartDateUTC = this.StartDate;
                        filter.EndDateUTC = this.EndDate;
                        break;
                    case ConnectionLogGridDateKind.Server:
                        break;
                }

                return filter;
            }
            set
            {
                // Selects the combo row whose value column equals the filter's kind; returning
                // true stops the walk at the first match, and when no row matches, the current
                // selection stays as it is.
                this.cbDateKind.Model.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not ConnectionLogGridDateKind kind || value.DateKind != kind) 
                        return false;

                    this.cbDateKind.SetActiveIter(iter);
                    return true;
                });
                
                switch (value.DateKind)
                {
                    case ConnectionLogGridDateKind.Local:
                        this.StartDate = value.StartDate;
                        this.EndDate = value.EndDate;
                        break;
                    // Mirrors the getter by turning the UTC values back into local times for the
                    // pickers; the Server kind leaves the pickers unchanged.
                    case ConnectionLogGridDateKind.CurrentUserTimeZone:
                        this.StartDate = DateUtils.ConvertUtcToLocalTime(value.StartDateUTC);
                        this.EndDate = DateUtils.ConvertUtcToLocalTime(value.EndDateUTC);
                        break;
                    case ConnectionLogGridDateKind.Utc:
                        this.StartDate = value.StartDateUTC;
                        this.EndDate = value.EndDateUTC;
                        break;
                    case ConnectionLogGridDateKind.Server:
                        break;
                }

                this.LoggedUserName = value.LoggedUserName;
            }
        }

        public string LoggedUserName
        {
            get => this.txtLoggedUsername.Text;
            set
            {
                this.txtLoggedUsername.Text = value;
                // A supplied name is locked in place, while an empty or null name leaves the entry
                // editable so the user can type one.
                this.txtLoggedUsername.IsEditable = string.IsNullOrEmpty(value);
                this.SetControlStates();
            }
        }

        private DateTime? EndDate
        {
            set => this.dtsEndDateTime.Date = value;
            get => this.dtsEndDateTime.Date;
        }

        private DateTime? StartDate
        {
            set => this.dtsStartDateTime.Date = value;
            get => this.dtsStartDateTime.Date;
        }

        /// <summary>
        /// Falls back to Last30Days when no row is active.
        /// </summary>
        private DateFilter CurrentDateFilter => this.cbDateFilter.GetActiveIter(out var iter) ? (DateFilter)this.cbDateFilter.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : DateFilter.Last30Days;

        private ConnectionLogGridDateKind CurrentDateKind => this.cbDateKind.GetActiveIter(out var iter) ? (ConnectionLogGridDateKind)this.cbDateKind.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : ConnectionLogGridDateKind.Utc;

        /// <summary>
        /// The pickers and the 'to' label are usable only for the Custom filter, and OK stays
        /// disabled until a user name is present.
        /// </summary>
        private void SetControlStates()
        {
            this.lblTo.Sensitive = this.dtsStartDateTime.Sensitive = this.dtsEndDateTime.Sensitive = this.CurrentDateFilter == DateFilter.Custom;
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtLoggedUsername.Text);
        }

        /// <summary>
        /// Saves the filter, kind and dates to the shared options, which the constructor reads the
        /// next time the dialog opens.
        /// </summary>
        private void OnOk(object sender, System.EventArgs e)
        {
            OptionManager.Options.UserAccessDateFilter = this.CurrentDateFilter;
            OptionManager.Options.UserAccessDateKind = this.CurrentDateKind;
            OptionManager.Options.UserAccessStartDate = this.StartDate;
            OptionManager.Options.UserAccessEndDate = this.EndDate;
        }

        /// <summary>
        /// Recomputes the range for the newly chosen filter, passing the current picker values to
        /// the helper, then updates which controls are enabled.
        /// </summary>
        private void OnDateFilter(object sender, System.EventArgs e)
        {
            this.StartDate = ConnectionBusinessHelper.GetStartDate(this.CurrentDateFilter, this.StartDate);
            this.EndDate = ConnectionBusinessHelper.GetEndDate(this.CurrentDateFilter, this.EndDate);
            this.SetControlStates();
        }
    }
}
