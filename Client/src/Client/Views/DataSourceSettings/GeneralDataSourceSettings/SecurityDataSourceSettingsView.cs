/*
 * Edits a data source's security settings: two-factor, lock-down, credential and auto-fill check
 * boxes, limits on which days and hours connections may be used, a time zone and a forced save
 * location for account settings. The constructor binds the widgets, loads the stored values and
 * then sets visibility. The combo change handler repeats that visibility step, so the day list and
 * the custom hour box show only while Custom is chosen. Save reads the combos through properties
 * that fall back to a default when nothing is active. It folds the checked days into one flag
 * value and writes custom hours as time strings.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using RemoteDesktopManager.Business.Shared;
using Button = Gtk.Button;
using Notebook = Gtk.Notebook;

namespace Client.Views.DataSourceSettings.GeneralDataSourceSettings
{
    public class SecurityDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
#pragma warning disable CS0649

        [Builder.Object]
        private readonly Frame frameMyAccountSettings;
        [Builder.Object]
        private readonly Box boxTimeOfDayCustom;
        [Builder.Object]
        private readonly Label lblStart;
        [Builder.Object]
        private readonly Label lblEnd;
        [Builder.Object]
        private readonly SpinButton sbStartHour;
        [Builder.Object]
        private readonly SpinButton sbStartMinute;
        [Builder.Object]
        private readonly SpinButton sbEndHour;
        [Builder.Object]
        private readonly SpinButton sbEndMinute;
        [Builder.Object]
        private readonly CheckButton chkIsLockedDownByDefault;
        [Builder.Object]
        private readonly CheckButton chkForceDataSourceTwoFactor;
        [Builder.Object]
        private readonly CheckButton chkResolveCredentialsInOverview;
        [Builder.Object]
        private readonly CheckButton chkUseLegacySecurity;
        [Builder.Object]
        private readonly CheckButton chkDisableWebsiteCredentialAutoFillAfterDelay;
        [Builder.Object]
        private readonly ComboBox cbTimeOfWeek;
        [Builder.Object]
        private readonly ComboBox cbTimeOfDay;
        [Builder.Object]
        private readonly ComboBox cbTimezone;
        [Builder.Object]
        private readonly ComboBox cbMyAccountSettingsForcedSaveLocation;
        [Builder.Object]
        private readonly TreeView tvDays;

#pragma warning restore CS0169
        /// <summary>
        /// Combo models keep display text in column 0 and the value in column 1, as the time zone
        /// rows appended in LoadSettings show.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Day list rows are laid out as (checked, localized name, Days flag), so column 0 is the
        /// check state and column 2 is the flag.
        /// </summary>
        private const int MODEL_ACTIVE_COLUMN_ID = 0;
        private const int MODEL_ITEM_COLUMN_ID = 2;

        /// <summary>
        /// Kept so LoadSettings can ask the data source's Security object whether two-factor is
        /// supported on the server side.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;

        public SecurityDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        { }

        private SecurityDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Must be assigned before LoadSettings runs, because LoadSettings reads this field
            // rather than its parameter for the two-factor check.
            this.dataSource = dataSource;

            LoadSettings(dataSource);
            // Runs after loading so that visibility reflects the combo values just selected.
            SetControlStates();
        }

        private TimeBasedConnectionUsageDays CurrentTimeOfWeek
        {
            get
            {
                if (this.cbTimeOfWeek.GetActiveIter(out var iter))
                {
                    return (TimeBasedConnectionUsageDays)this.cbTimeOfWeek.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // When no item is active, Save stores AllWeek and the day list stays hidden.
                return TimeBasedConnectionUsageDays.AllWeek;
            }
        }

        private TimeBasedConnectionUsageHours CurrentTimeOfDay
        {
            get
            {
                if (this.cbTimeOfDay.GetActiveIter(out var iter))
                {
                    return (TimeBasedConnectionUsageHours)this.cbTimeOfDay.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // When no item is active, FullDay is used, so Save clears the custom start and end
                // times.
                return TimeBasedConnectionUsageHours.FullDay;
            }
        }

        private TimeZoneInfo CurrentTimezone
        {
            get
            {
                if (this.cbTimezone.GetActiveIter(out var iter))
                {
                    return (TimeZoneInfo)this.cbTimezone.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // Null when no time zone matched the stored one during loading and none was picked
                // since; Save stores that null as is.
                return null;
            }
        }

        private MyAccountSettingsSaveLocation CurrentMyAccountSettingsForcedSaveLocation
        {
            get
            {
                if (this.cbMyAccountSettingsForcedSaveLocation.GetActiveIter(out var iter))
                {
                    return (MyAccountSettingsSaveLocation)this.cbMyAccountSettingsForcedSaveLocation.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With nothing selected, the enum's default value is saved.
                return default(MyAccountSettingsSaveLocation);
            }
        }

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForceDataSourceTwoFactor = chkForceDataSourceTwoFactor.Active;
            dataSourceSettings.IsLockedDownByDefault = chkIsLockedDownByDefault.Active;
            dataSourceSettings.ResolveCredentialsInOverview = chkResolveCredentialsInOverview.Active;
            dataSourceSettings.TimeBasedUsageDays = CurrentTimeOfWeek;
            dataSourceSettings.SelectedTimeZone = CurrentTimezone;
            dataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay = chkDisableWebsiteCredentialAutoFillAfterDelay.Active;

            // Starts at zero, so any mode other than Custom stores 0 for SelectedDayOfWeek.
            var days = default(Days);

            if (CurrentTimeOfWeek == TimeBasedConnectionUsageDays.Custom)
            {
                // Walks every row and ORs the flag of each checked day into days; for example,
                // Monday and Friday checked yield Monday | Friday. Returning false from the
                // callback keeps GTK iterating to the last row.
                tvDays.Model.Foreach((model, path, iter) =>
                {
                    var active = (bool)model.GetValue(iter, MODEL_ACTIVE_COLUMN_ID);

                    if (active)
                    {
                        var day = (Days)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                        days |= day;
                    }

                    return false;
                });
            }

            dataSourceSettings.UseLegacySecurity = chkUseLegacySecurity.Active;
            dataSourceSettings.SelectedDayOfWeek = (int)days;
            dataSourceSettings.TimeBasedUsageHours = CurrentTimeOfDay;

            if (CurrentTimeOfDay == TimeBasedConnectionUsageHours.Custom)
            {
                // TimeSpan.ToString gives hh:mm:ss, so 9 and 30 in the start spins store
                // "09:30:00", a form LoadSettings can parse back.
                var datesTimeInputFormat = new TimeSpan(sbStartHour.ValueAsInt, sbStartMinute.ValueAsInt, 00).ToString();
                var datesTimeOutputFormat = new TimeSpan(sbEndHour.ValueAsInt, sbEndMinute.ValueAsInt, 00).ToString();

                dataSourceSettings.TimeBasedUsageStartTime = datesTimeInputFormat;
                dataSourceSettings.TimeBasedUsageEndTime = datesTimeOutputFormat;
            }
            else
            {
                // Outside Custom the times are cleared, so no hours remain from an earlier custom
                // choice.
                dataSourceSettings.TimeBasedUsageStartTime = string.Empty;
                dataSourceSettings.TimeBasedUsageEndTime = string.Empty;
            }

            dataSourceSettings.ForcedMyAccountSettingsSaveLocation = CurrentMyAccountSettingsForcedSaveLocation;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

#pragma warning disable CS0612 // Type or member is obsolete
            // The check box is shown only when the server does not support two-factor itself.
            this.chkForceDataSourceTwoFactor.Visible = !this.dataSource.Security.IsTwoFactorServerSideSupported;
#pragma warning restore CS0612 // Type or member is obsolete
            this.chkForceDataSourceTwoFactor.Active = settings.ForceDataSourceTwoFactor;
            this.chkIsLockedDownByDefault.Active = settings.IsLockedDownByDefault;
            this.chkResolveCredentialsInOverview.Active = settings.ResolveCredentialsInOverview;
            this.chkDisableWebsiteCredentialAutoFillAfterDelay.Active = settings.DisableWebsiteCredentialAutoFillAfterDelay;

            // The predicate selects the entry equal to the stored day mode, which then decides
            // whether SetControlStates shows the day list.
            global::Client.Utils.WidgetUtils.PopulateLocalized<TimeBasedConnectionUsageDays>(this.cbTimeOfWeek, value => value == settings.TimeBasedUsageDays, new[] { TimeBasedConnectionUsageDays.Default, TimeBasedConnectionUsageDays.Inherited, TimeBasedConnectionUsageDays.None }, null);

            var timezoneModel = this.cbTimezone.Model as ListStore;

            foreach (var timezoneObject in CustomTimeZoneManager.GetCustomTimeZones())
            {
                var timezone = (TimeZoneInfo)timezoneObject;
                // If the model is not a ListStore, nothing is appended and iter falls back to
                // TreeIter.Zero.
                var iter = timezoneModel?.AppendValues(timezone.ToString(), timezone) ?? TreeIter.Zero;

                // Only the zone whose Id equals the stored one becomes active; if none match, no
                // zone is active and Save stores null.
                if (timezone.Id.Equals(settings.SelectedTimeZone.Id))
                {
                    this.cbTimezone.SetActiveIter(iter);
                }
            }

            this.chkUseLegacySecurity.Active = settings.UseLegacySecurity;

            // The stored int is read back as Days flags, so each row's check state comes from
            // HasFlag on its own day.
            var days = (Days)settings.SelectedDayOfWeek;
            var daysModel = this.tvDays.Model as ListStore;

            // Rows follow the (checked, name, flag) order that the column constants index, with
            // Monday first and Sunday last.
            daysModel?.AppendValues(days.HasFlag(Days.Monday), LocalizationManager.GetEnumText(Days.Monday), Days.Monday);
            daysModel?.AppendValues(days.HasFlag(Days.Tuesday), LocalizationManager.GetEnumText(Days.Tuesday), Days.Tuesday);
            daysModel?.AppendValues(days.HasFlag(Days.Wednesday), LocalizationManager.GetEnumText(Days.Wednesday), Days.Wednesday);
            daysModel?.AppendValues(days.HasFlag(Days.Thursday), LocalizationManager.GetEnumText(Days.Thursday), Days.Thursday);
            daysModel?.AppendValues(days.HasFlag(Days.Friday), LocalizationManager.GetEnumText(Days.Friday), Days.Friday);
            daysModel?.AppendValues(days.HasFlag(Days.Saturday), LocalizationManager.GetEnumText(Days.Saturday), Days.Saturday);
            daysModel?.AppendValues(days.HasFlag(Days.Sunday), LocalizationManager.GetEnumText(Days.Sunday), Days.Sunday);

            global::Client.Utils.WidgetUtils.PopulateLocalized<TimeBasedConnectionUsageHours>(this.cbTimeOfDay, value => value == settings.TimeBasedUsageHours, new[] { TimeBasedConnectionUsageHours.Default, TimeBasedConnectionUsageHours.Inherited, TimeBasedConnectionUsageHours.None }, null);

            if (settings.TimeBasedUsageHours == TimeBasedConnectionUsageHours.Custom)
            {
                // Blank stored times fall back to 00:00:00 and 23:59:00, so a new custom range
                // covers nearly the whole day.
                var datesTimeInputFormat = string.IsNullOrWhiteSpace(settings.TimeBasedUsageStartTime) ? new TimeSpan(00, 00, 00).ToString() : settings.TimeBasedUsageStartTime;
                var datesTimeOutputFormat = string.IsNullOrWhiteSpace(settings.TimeBasedUsageEndTime) ? new TimeSpan(23, 59, 00).ToString() : settings.TimeBasedUsageEndTime;

                // DateTime.TryParse reads a value such as "09:30:00" as that time today, giving
                // hour 9 and minute 30. If parsing fails, the spin buttons keep their builder
                // values.
                if (DateTime.TryParse(datesTimeInputFormat, out var startDate))
                {
                    this.sbStartHour.Value = startDate.Hour;
                    this.sbStartMinute.Value = startDate.Minute;
                }

                if (DateTime.TryParse(datesTimeOutputFormat, out var endDate))
                {
                    this.sbEndHour.Value = endDate.Hour;
                    this.sbEndMinute.Value = endDate.Minute;
                }
            }

            // The Empty location is labelled with the localized None text, or with an empty string
            // if that resource is null.
            global::Client.Utils.WidgetUtils.PopulateLocalized<MyAccountSettingsSaveLocation>(this.cbMyAccountSettingsForcedSaveLocation, value => value == settings.ForcedMyAccountSettingsSaveLocation, null, new Dictionary<MyAccountSettingsSaveLocation, string> { { MyAccountSettingsSaveLocation.Empty, UIResources.lblNone ?? string.Empty } });

        }

        private void SetControlStates()
        {
            this.tvDays.Visible = CurrentTimeOfWeek == TimeBasedConnectionUsageDays.Custom;
            this.boxTimeOfDayCustom.Visible = CurrentTimeOfDay == TimeBasedConnectionUsageHours.Custom;

            // The account settings frame needs a current engine whose data source supports
            // database account settings; otherwise it is hidden.
            this.frameMyAccountSettings.Visible = EngineCurrencyManager.DataSourceEngine?.DataSource != null  && EngineCurrencyManager.DataSourceEngine.DataSource.SupportDatabaseAccountSettings;

        }

        private void OnComboBoxValueChanged(object sender, EventArgs args)
        {
            // Recomputes visibility, so switching to or from Custom shows or hides the day list
            // and the hour box at once.
            SetControlStates();
        }

        private void OnToggleActive(object sender, ToggledArgs args)
        {
            // Leaves the row unchanged when the model is not a ListStore, the path string finds no
            // row, or the check column holds no bool.
            if (!(this.tvDays.Model is ListStore model)
                || !model.GetIterFromString(out var iter, args.Path)
                || !(model.GetValue(iter, MODEL_ACTIVE_COLUMN_ID) is bool active))
            {
                return;
            }

            // A GTK toggle renderer does not change the model by itself, so the handler flips the
            // stored check here; Save later reads this column.
            model.SetValue(iter, MODEL_ACTIVE_COLUMN_ID, !active);
        }

        private void OnUseLegacySecurity(object sender, EventArgs args)
        {
            // Reports the new legacy-security state to OptionChangeManager under the setting's
            // property name as soon as the box is toggled, apart from Save.
            OptionChangeManager.SignalChanges(this, nameof(Daldevel.RemoteDesktopManager.Business.DataSourceSettings.UseLegacySecurity), this.chkUseLegacySecurity.Active);
        }
    }
}
