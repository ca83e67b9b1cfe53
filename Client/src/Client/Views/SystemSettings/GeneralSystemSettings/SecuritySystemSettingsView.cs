/*
 * Edits the data source's security settings: two-factor and lockdown options, Duo keys, time-based
 * usage limits by weekday, hour range and time zone, and the forced save location for My Account
 * settings. Combo box rows keep their typed value in column 1, and the `Current*` properties read
 * it back with a default when no row is active. The constructor loads every control and then sets
 * which custom panels are visible, and each combo box change repeats that visibility step. `Save`
 * reads the properties and widgets into the settings. The check button handler validates the three
 * Duo fields and tests them through `DuoManager`.
 */
using System;
using System.Collections.Generic;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Views.Controls;
using Client.Utils;
using Client.Views.SystemSettings.Base;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Shared;
using RemoteDesktopManager.Business.Shared;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class SecuritySystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Column of each combo box model that holds the typed value; the time zone store shows the
        /// layout, with display text in column 0 and the object in column 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// The days list store holds the check state in column 0, the localized day name in column
        /// 1 and the `Days` value in column 2.
        /// </summary>
        private const int MODEL_ACTIVE_COLUMN_ID = 0;
        private const int MODEL_ITEM_COLUMN_ID = 2;

        [Builder.Object] private readonly Frame frameMyAccountSettings = null;
        [Builder.Object] private readonly Box boxTimeOfDayCustom = null;
        [Builder.Object] private readonly Label lblStart = null;
        [Builder.Object] private readonly Label lblEnd = null;
        [Builder.Object] private readonly SpinButton sbStartHour = null;
        [Builder.Object] private readonly SpinButton sbStartMinute = null;
        [Builder.Object] private readonly SpinButton sbEndHour = null;
        [Builder.Object] private readonly SpinButton sbEndMinute = null;
        [Builder.Object] private readonly CheckButton chkIsLockedDownByDefault = null;
        [Builder.Object] private readonly CheckButton chkForceDataSourceTwoFactor = null;
        [Builder.Object] private readonly CheckButton chkResolveCredentialsInOverview = null;
        [Builder.Object] private readonly CheckButton chkDisableWebsiteCredentialAutoFillAfterDelay = null;

        [Builder.Object] private readonly ComboBox cbTimeOfWeek = null;
        [Builder.Object] private readonly ComboBox cbTimeOfDay = null;
        [Builder.Object] private readonly ComboBox cbTimezone = null;
        [Builder.Object] private readonly ComboBox cbMyAccountSettingsForcedSaveLocation = null;

        [Builder.Object] private readonly TreeView tvDays = null;

        /// <summary>
        /// The Duo entries wrap raw builder objects by hand rather than through `[Builder.Object]`,
        /// so they exist only after the constructor creates them.
        /// </summary>
        private readonly PasswordEntry txtIntegrationKey;
        private readonly PasswordEntry txtSecretKey;
        private readonly PasswordEntry txtAPIHostname;

        /// <summary>
        /// Kept so that `LoadSettings` can query the data source's security capabilities after the
        /// constructor has stored it.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;

        /// <summary>
        /// Falls back to `Never` when no row is active, so `Save` and `SetControlStates` still get
        /// a value if no stored choice matched a row.
        /// </summary>
        private TimeBasedConnectionUsageDays CurrentTimeOfWeek
        {
            get
            {
                if (this.cbTimeOfWeek.GetActiveIter(out TreeIter iter))
                {
                    return (TimeBasedConnectionUsageDays)this.cbTimeOfWeek.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                return TimeBasedConnectionUsageDays.Never;
            }
        }

        private TimeBasedConnectionUsageHours CurrentTimeOfDay
        {
            get
            {
                if (this.cbTimeOfDay.GetActiveIter(out TreeIter iter))
                {
                    return (TimeBasedConnectionUsageHours)this.cbTimeOfDay.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                return TimeBasedConnectionUsageHours.Never;
            }
        }

        /// <summary>
        /// Returns null when no zone is selected, and `Save` passes that null on to
        /// `SelectedTimeZone`.
        /// </summary>
        private TimeZoneInfo CurrentTimezone
        {
            get
            {
                if (this.cbTimezone.GetActiveIter(out TreeIter iter))
                {
                    return (TimeZoneInfo)this.cbTimezone.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                return null;
            }
        }

        private MyAccountSettingsSaveLocation CurrentMyAccountSettingsForcedSaveLocation
        {
            get
            {
                if (this.cbMyAccountSettingsForcedSaveLocation.GetActiveIter(out TreeIter iter))
                {
                    return (MyAccountSettingsSaveLocation)this.cbMyAccountSettingsForcedSaveLocation.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                return MyAccountSettingsSaveLocation.None;
            }
        }

        public SecuritySystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine) { }

        /// <summary>
        /// The order is required: bind the fields, wrap the Duo entries, load values into them, and
        /// only then compute visibility from the loaded combo selections.
        /// </summary>
        private SecuritySystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("SecuritySystemSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.dataSource = engine.DataSource;

            this.txtIntegrationKey = new PasswordEntry(builder.GetRawOwnedObject("txtIntegrationKey"));
            this.txtSecretKey = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey"));
            this.txtAPIHostname = new PasswordEntry(builder.GetRawOwnedObject("txtAPIHostname"));

            this.LoadSettings(this.dataSource);
            this.SetControlStates();
        }

        /// <summary>
        /// Writes every control back into the given settings and always returns true.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForceDataSourceTwoFactor = this.chkForceDataSourceTwoFactor.Active;
            dataSourceSettings.IsLockedDownByDefault = this.chkIsLockedDownByDefault.Active;
            dataSourceSettings.ResolveCredentialsInOverview = this.chkResolveCredentialsInOverview.Active;

            dataSourceSettings.DuoIntegrationKey = this.txtIntegrationKey.Password;
            dataSourceSettings.DuoSecretKey = this.txtSecretKey.Password;
            dataSourceSettings.DuoAPIHostname = this.txtAPIHostname.Password;

            dataSourceSettings.TimeBasedUsageDays = this.CurrentTimeOfWeek;
            dataSourceSettings.SelectedTimeZone = this.CurrentTimezone;
            dataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay = this.chkDisableWebsiteCredentialAutoFillAfterDelay.Active;

            // Starts empty, so the saved day mask is cleared whenever the weekly mode is not
            // `CustomDays`.
            Days days = Days.Never;
            if (this.CurrentTimeOfWeek == TimeBasedConnectionUsageDays.CustomDays)
            {
                // ORs the `Days` flag of every checked row into the mask; with Monday and Friday
                // checked it ends as `Monday | Friday`, stored as its int value.
                this.tvDays.Model.Foreach((model, path, iter) =>
                {
                    if ((bool)model.GetValue(iter, MODEL_ACTIVE_COLUMN_ID))
                    {
                        Days day = (Days)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                        days = (Days)((int)days | (int)day);
                    }

                    // Returning false tells the GTK foreach to go on to the next row, so all seven
                    // days are visited.
                    return false;
                });
            }

            dataSourceSettings.SelectedDayOfWeek = (int)days;
            dataSourceSettings.TimeBasedUsageHours = this.CurrentTimeOfDay;

            // Custom hours are stored as `TimeSpan` strings; spin values 8 and 5 become
            // "08:05:00". Any other mode clears both times to empty strings.
            if (this.CurrentTimeOfDay == TimeBasedConnectionUsageHours.CustomHours)
            {
                dataSourceSettings.TimeBasedUsageStartTime = new TimeSpan(this.sbStartHour.ValueAsInt, this.sbStartMinute.ValueAsInt, 0).ToString();
                dataSourceSettings.TimeBasedUsageEndTime = new TimeSpan(this.sbEndHour.ValueAsInt, this.sbEndMinute.ValueAsInt, 0).ToString();
            }
            else
            {
                dataSourceSettings.TimeBasedUsageStartTime = string.Empty;
                dataSourceSettings.TimeBasedUsageEndTime = string.Empty;
            }

            dataSourceSettings.ForcedMyAccountSettingsSaveLocation = this.CurrentMyAccountSettingsForcedSaveLocation;

            return true;
        }

        /// <summary>
        /// Fills every control from the edit settings. It also appends the time zone rows and the
        /// seven day rows, so it is meant to run once per view.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            // The data source's own two-factor box is hidden when server-side two-factor is
            // supported, but its stored value is still loaded and saved.
            this.chkForceDataSourceTwoFactor.Visible = !this.dataSource.Security.IsTwoFactorServerSideSupported;
            this.chkForceDataSourceTwoFactor.Active = settings.ForceDataSourceTwoFactor;
            this.chkIsLockedDownByDefault.Active = settings.IsLockedDownByDefault;
            this.chkResolveCredentialsInOverview.Active = settings.ResolveCredentialsInOverview;
            this.chkDisableWebsiteCredentialAutoFillAfterDelay.Active = settings.DisableWebsiteCredentialAutoFillAfterDelay;

            // The predicate selects the combo row whose value equals the stored usage days.
            this.cbTimeOfWeek.PopulateLocalized<TimeBasedConnectionUsageDays>(x => x == settings.TimeBasedUsageDays,
                new TimeBasedConnectionUsageDays[] { TimeBasedConnectionUsageDays.Weekdays, TimeBasedConnectionUsageDays.Weekends, TimeBasedConnectionUsageDays.Always });

            this.txtIntegrationKey.Password = settings.DuoIntegrationKey;
            this.txtSecretKey.Password = settings.DuoSecretKey;
            this.txtAPIHostname.Password = settings.DuoAPIHostname;

            // Time zone rows are added here rather than in the builder file. The row whose `Id`
            // matches the stored zone becomes active, which is what `CurrentTimezone` later reads.
            var listStore = this.cbTimezone.Model as ListStore;
            foreach (TimeZoneInfo timeZoneInfo in CustomTimeZoneManager.GetCustomTimeZones())
            {
                var iter = listStore?.AppendValues(timeZoneInfo.ToString(), timeZoneInfo) ?? TreeIter.Zero;

                if (timeZoneInfo.Id.Equals(settings.SelectedTimeZone.Id))
                {
                    this.cbTimezone.SetActiveIter(iter);
                }
            }

            // Each day row starts checked when its flag is set in the stored mask; a stored
            // `Monday | Friday` checks only those two rows.
            var selectedDayOfWeek = (Days)settings.SelectedDayOfWeek;

            if (this.tvDays.Model is ListStore model)
            {
                model?.AppendValues(selectedDayOfWeek.HasFlag(Days.Sunday), LocalizationManager.GetEnumText(Days.Sunday), Days.Sunday);
                model?.AppendValues(selectedDayOfWeek.HasFlag(Days.Monday), LocalizationManager.GetEnumText(Days.Monday), Days.Monday);
                model?.AppendValues(selectedDayOfWeek.HasFlag(Days.Tuesday), LocalizationManager.GetEnumText(Days.Tuesday), Days.Tuesday);
                model?.AppendValues(selectedDayOfWeek.HasFlag(Days.Wednesday), LocalizationManager.GetEnumText(Days.Wednesday), Days.Wednesday);
                model?.AppendValues(selectedDayOfWeek.HasFlag(Days.Thursday), LocalizationManager.GetEnumText(Days.Thursday), Days.Thursday);
                model?.AppendValues(selectedDayOfWeek.HasFlag(Days.Friday), LocalizationManager.GetEnumText(Days.Friday), Days.Friday);
                model?.AppendValues(selectedDayOfWeek.HasFlag(Days.Saturday), LocalizationManager.GetEnumText(Days.Saturday), Days.Saturday);
            }

            this.cbTimeOfDay.PopulateLocalized<TimeBasedConnectionUsageHours>(x => x == settings.TimeBasedUsageHours,
                new TimeBasedConnectionUsageHours[] { TimeBasedConnectionUsageHours.OfficeHours, TimeBasedConnectionUsageHours.NonOfficeHours, TimeBasedConnectionUsageHours.Always });

            // Only a custom-hours mode loads the spin buttons. A blank start defaults to
            // "00:00:00" and a blank end to "23:59:00", which `DateTime.TryParse` reads as times
            // of day.
            if (settings.TimeBasedUsageHours == TimeBasedConnectionUsageHours.CustomHours)
            {
                var start = string.IsNullOrWhiteSpace(settings.TimeBasedUsageStartTime) ? new TimeSpan(0, 0, 0).ToString() : settings.TimeBasedUsageStartTime;
                var end = string.IsNullOrWhiteSpace(settings.TimeBasedUsageEndTime) ? new TimeSpan(23, 59, 0).ToString() : settings.TimeBasedUsageEndTime;

                // If a stored time string fails to parse, its spin buttons keep their builder
                // defaults.
                if(DateTime.TryParse(start, out DateTime valueStart))
                {
                    this.sbStartHour.Value = valueStart.Hour;
                    this.sbStartMinute.Value = valueStart.Minute;
                }

                if(DateTime.TryParse(end, out DateTime valueEnd))
                {
                    this.sbEndHour.Value = valueEnd.Hour;
                    this.sbEndMinute.Value = valueEnd.Minute;
                }
            }

            // The dictionary gives `None` the localized "None" label in place of its enum text.
            this.cbMyAccountSettingsForcedSaveLocation.PopulateLocalized(x => x == settings.ForcedMyAccountSettingsSaveLocation, null, new Dictionary<MyAccountSettingsSaveLocation, string>() { { MyAccountSettingsSaveLocation.None , $"{UIResources.lblNone}" } });
        }

        /// <summary>
        /// Shows the days list only for `CustomDays` and the hour and minute box only for
        /// `CustomHours`. The My Account frame is shown only when the current engine has a data
        /// source that supports database account settings.
        /// </summary>
        private void SetControlStates()
        {
            this.tvDays.Visible = this.CurrentTimeOfWeek == TimeBasedConnectionUsageDays.CustomDays;
            this.boxTimeOfDayCustom.Visible = this.CurrentTimeOfDay == TimeBasedConnectionUsageHours.CustomHours;
            this.frameMyAccountSettings.Visible = EngineCurrencyManager.DataSourceEngine?.DataSource is not null && EngineCurrencyManager.DataSourceEngine.DataSource.SupportDatabaseAccountSettings;
        }

        /// <summary>
        /// Checks the three Duo fields in order, stopping at the first empty one with a message
        /// tied to that entry. It then applies the keys and runs a live check, and reports success
        /// only when both steps succeed.
        /// </summary>
        private void OnButCheck(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtIntegrationKey.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.IntegrationKeyIsRequired, this.txtIntegrationKey);
                return;
            }

            if (string.IsNullOrEmpty(this.txtSecretKey.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheSecretKeyIsRequired, this.txtSecretKey);
                return;
            }

            if (string.IsNullOrEmpty(this.txtAPIHostname.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtAPIHostname);
                return;
            }

            // The check runs only after `SetSettings` accepts the keys; on any other init result
            // it stops with the invalid-settings message.
            var resulSetting = DuoManager.SetSettings(this.txtIntegrationKey.Password, this.txtSecretKey.Password, this.txtAPIHostname.Password);

            if (resulSetting != DuoManager.InitResult.Success)
            {
                UIManager.ShowMessage(MsgResources.DuoSettingsInvalid);
                return;
            }

            var result = DuoManager.Check();

            // A failed check also writes its status to the log, so the reason survives beyond the
            // generic message.
            if (result.Status != DuoStatus.Success)
            {
                UIManager.ShowMessage(MsgResources.DuoSettingsInvalid);
                LogManager.LogSilentError($"{MsgResources.DuoSettingsInvalid} : {result.Status}", true);
                return;
            }

            UIManager.ShowMessage(MsgResources.Success);
        }

        /// <summary>
        /// Keeps the custom days list and custom hours box in step with the combo selections.
        /// </summary>
        private void OnComboBoxValueChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Flips the check state of the clicked day row in the store; `Save` reads that column
        /// later.
        /// </summary>
        private void OnToggleActive(object sender, ToggledArgs args)
        {
            if (this.tvDays.Model is not ListStore listStore)
            {
                return;
            }

            // `args.Path` is a tree path string such as "3", meaning the fourth row. An unknown
            // path is ignored.
            if (!listStore.GetIterFromString(out TreeIter iter, args.Path))
            {
                return;
            }

            // The value is flipped only when the cell holds a bool.
            if (listStore.GetValue(iter, SecuritySystemSettingsView.MODEL_ACTIVE_COLUMN_ID) is bool active)
            {
                listStore.SetValue(iter, SecuritySystemSettingsView.MODEL_ACTIVE_COLUMN_ID, !active);
            }
        }
    }
}
