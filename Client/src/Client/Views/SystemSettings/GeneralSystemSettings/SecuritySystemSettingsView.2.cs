/*
 * Edits a data source's security settings: two-factor and lock-down flags, Duo keys, time-based
 * usage limits by weekday and hour, the timezone, and a forced save location for account settings.
 * The constructor binds the widgets and wraps three entries as PasswordEntry. LoadSettings then
 * fills the controls, and SetControlStates shows or hides the custom-days list, the custom-hours
 * box and the account-settings frame. Changing a combo re-runs SetControlStates, and OnButCheck
 * tests the Duo keys through DuoManager. Save reads the controls back through the Current*
 * properties, keeping custom days and hours only when the matching combo is on its custom option.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.SystemSettings.GeneralSystemSettings;

public class SecuritySystemSettingsView : BaseSystemSettingsView
{
    /// <summary>
    /// The combo column that holds the typed value. As the timezone rows appended in LoadSettings
    /// show, column 0 holds the display text and column 1 holds the object.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;
    /// <summary>
    /// The tvDays rows are appended as (checked bool, localized day name, Days flag), so column 0
    /// is the toggle and column 2 is the flag that Save ORs together.
    /// </summary>
    private const int MODEL_ACTIVE_COLUMN_ID = 0;
    private const int MODEL_ITEM_COLUMN_ID = 2;
    
    [Builder.Object] private readonly Frame frameMyAccountSettings;
    [Builder.Object] private readonly Box boxTimeOfDayCustom;
    [Builder.Object] private readonly Label lblStart;
    [Builder.Object] private readonly Label lblEnd;
    [Builder.Object] private readonly SpinButton sbStartHour;
    [Builder.Object] private readonly SpinButton sbStartMinute;
    [Builder.Object] private readonly SpinButton sbEndHour;
    [Builder.Object] private readonly SpinButton sbEndMinute;
    [Builder.Object] private readonly CheckButton chkIsLockedDownByDefault;
    [Builder.Object] private readonly CheckButton chkForceDataSourceTwoFactor;
    [Builder.Object] private readonly CheckButton chkResolveCredentialsInOverview;
    [Builder.Object] private readonly CheckButton chkDisableWebsiteCredentialAutoFillAfterDelay;
    [Builder.Object] private readonly ComboBox cbTimeOfWeek;
    [Builder.Object] private readonly ComboBox cbTimeOfDay;
    [Builder.Object] private readonly ComboBox cbTimezone;
    [Builder.Object] private readonly ComboBox cbMyAccountSettingsForcedSaveLocation;
    [Builder.Object] private readonly TreeView tvDays;
    /// <summary>
    /// These three entries are not builder fields. The constructor builds them from raw builder
    /// objects, so they are still unset until that runs.
    /// </summary>
    private readonly PasswordEntry txtIntegrationKey;
    private readonly PasswordEntry txtSecretKey;
    private readonly PasswordEntry txtAPIHostname;
    private readonly BaseConnectionDataSource dataSource;

    public SecuritySystemSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
    {
    }

    private SecuritySystemSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("SecuritySystemSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        this.dataSource = dataSource;
        // The entries must exist before LoadSettings runs, because it writes their Password
        // values.
        this.txtIntegrationKey = new PasswordEntry(builder.GetRawOwnedObject("txtIntegrationKey"));
        this.txtSecretKey = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey"));
        this.txtAPIHostname = new PasswordEntry(builder.GetRawOwnedObject("txtAPIHostname"));
        // LoadSettings must run before SetControlStates, since the visibility rules read the
        // active entries of the combos that LoadSettings fills. The dataSource field is set above
        // because LoadSettings reads this.dataSource.Security.
        LoadSettings(dataSource);
        SetControlStates();
    }

    /// <summary>
    /// With no active row this falls back to EveryDay, so Save then treats the custom day list as
    /// unused.
    /// </summary>
    private TimeBasedConnectionUsageDays CurrentTimeOfWeek
    {
        get
        {
            if (this.cbTimeOfWeek.GetActiveIter(out TreeIter iter))
                return (TimeBasedConnectionUsageDays)this.cbTimeOfWeek.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            return TimeBasedConnectionUsageDays.EveryDay;
        }
    }

    private TimeBasedConnectionUsageHours CurrentTimeOfDay
    {
        get
        {
            if (this.cbTimeOfDay.GetActiveIter(out TreeIter iter))
                return (TimeBasedConnectionUsageHours)this.cbTimeOfDay.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            return TimeBasedConnectionUsageHours.EveryHour;
        }
    }

    /// <summary>
    /// Returns null when no timezone row is active, for example when no listed timezone matched the
    /// stored Id. Save then stores null.
    /// </summary>
    private TimeZoneInfo CurrentTimezone
    {
        get
        {
            if (this.cbTimezone.GetActiveIter(out TreeIter iter))
                return (TimeZoneInfo)this.cbTimezone.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            return null;
        }
    }

    private MyAccountSettingsSaveLocation CurrentMyAccountSettingsForcedSaveLocation
    {
        get
        {
            if (this.cbMyAccountSettingsForcedSaveLocation.GetActiveIter(out TreeIter iter))
                return (MyAccountSettingsSaveLocation)this.cbMyAccountSettingsForcedSaveLocation.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            return MyAccountSettingsSaveLocation.None;
        }
    }

    /// <summary>
    /// Copies every control into the settings. The day mask and the start and end times are reset
    /// whenever their custom option is not chosen, so stale custom values are not kept.
    /// </summary>
    public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
    {
        dataSourceSettings.ForceDataSourceTwoFactor = this.chkForceDataSourceTwoFactor.Active;
        dataSourceSettings.IsLockedDownByDefault = this.chkIsLockedDownByDefault.Active;
        dataSourceSettings.ResolveCredentialsInOverview = this.chkResolveCredentialsInOverview.Active;
        dataSourceSettings.DuoIntegrationKey = this.txtIntegrationKey.Password;
        dataSourceSettings.DuoSecretKey = this.txtSecretKey.Password;
        dataSourceSettings.DuoAPIHostname = this.txtAPIHostname.Password;
        dataSourceSettings.TimeBasedUsageDays = CurrentTimeOfWeek;
        dataSourceSettings.SelectedTimeZone = this.CurrentTimezone;
        dataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay = chkDisableWebsiteCredentialAutoFillAfterDelay.Active;
        
        // The mask starts at None, so any day choice other than CustomDays stores 0. With Monday
        // and Friday checked, the result is Monday | Friday.
        Days days = Days.None;

        if (CurrentTimeOfWeek == TimeBasedConnectionUsageDays.CustomDays)
        {
            this.tvDays.Model.Foreach((model, path, iter) =>
            {
                if ((bool) model.GetValue(iter, MODEL_ACTIVE_COLUMN_ID))
                {
                    var day = (Days) model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    days |= day;
                }

                // Returning false tells the Foreach to keep going, so every row is visited.
                return false;
            });
        }

        dataSourceSettings.SelectedDayOfWeek = (int) days;
        dataSourceSettings.TimeBasedUsageHours = CurrentTimeOfDay;

        if (CurrentTimeOfDay == TimeBasedConnectionUsageHours.CustomHours)
        {
            // TimeSpan.ToString gives "hh:mm:ss". For example, 9 and 30 give "09:30:00", which
            // LoadSettings later parses back with DateTime.TryParse.
            dataSourceSettings.TimeBasedUsageStartTime = new TimeSpan(sbStartHour.ValueAsInt, sbStartMinute.ValueAsInt, 0).ToString();
            dataSourceSettings.TimeBasedUsageEndTime = new TimeSpan(sbEndHour.ValueAsInt, sbEndMinute.ValueAsInt, 0).ToString();
        }
        else
        {
            // When hours are not custom, the times are cleared so LoadSettings falls back to 00:00
            // and 23:59 the next time custom hours are chosen.
            dataSourceSettings.TimeBasedUsageStartTime = string.Empty;
            dataSourceSettings.TimeBasedUsageEndTime = string.Empty;
        }

        dataSourceSettings.ForcedMyAccountSettingsSaveLocation = this.CurrentMyAccountSettingsForcedSaveLocation;
        return true;
    }

    private void LoadSettings(BaseConnectionDataSource dataSource)
    {
        Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
        // The checkbox is hidden when the data source supports two-factor on the server side, but
        // its value is still loaded and saved.
        this.chkForceDataSourceTwoFactor.Visible = !this.dataSource.Security.IsTwoFactorServerSideSupported;
        this.chkForceDataSourceTwoFactor.Active = dataSourceSettings.ForceDataSourceTwoFactor;
        this.chkIsLockedDownByDefault.Active = dataSourceSettings.IsLockedDownByDefault;
        this.chkResolveCredentialsInOverview.Active = dataSourceSettings.ResolveCredentialsInOverview;
        this.chkDisableWebsiteCredentialAutoFillAfterDelay.Active = dataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay;
        // The lambda marks as active the entry equal to the stored TimeBasedUsageDays.
        this.cbTimeOfWeek.PopulateLocalized(value => value == dataSourceSettings.TimeBasedUsageDays, new[] { TimeBasedConnectionUsageDays.All, TimeBasedConnectionUsageDays.WorkingDays, default(TimeBasedConnectionUsageDays) }, null);
        this.txtIntegrationKey.Password = dataSourceSettings.DuoIntegrationKey;
        this.txtSecretKey.Password = dataSourceSettings.DuoSecretKey;
        this.txtAPIHostname.Password = dataSourceSettings.DuoAPIHostname;

        // If the model is not a ListStore, nothing is appended and the iterator stays
        // TreeIter.Zero.
        ListStore listStoreTimeZone = this.cbTimezone.Model as ListStore;
        foreach (TimeZoneInfo timeZoneInfo in RemoteDesktopManager.Business.Shared.CustomTimeZoneManager.GetCustomTimeZones())
        {
            TreeIter tndTreeIter = listStoreTimeZone?.AppendValues(timeZoneInfo.ToString(), timeZoneInfo) ?? TreeIter.Zero;
            // The row whose Id matches the stored timezone becomes active. If none matches, no row
            // is selected and CurrentTimezone returns null.
            if (timeZoneInfo.Id.Equals(dataSourceSettings.SelectedTimeZone.Id))
            {
                this.cbTimezone.SetActiveIter(tndTreeIter);
            }
        }

        // SelectedDayOfWeek is an int bitmask of Days. Each row is checked when its flag is set,
        // so a stored Monday | Friday checks exactly those two rows.
        Days value3 = (Days)dataSourceSettings.SelectedDayOfWeek;
        if (this.tvDays.Model is ListStore listStore)
        {
            listStore.AppendValues(value3.HasFlag(Days.Monday), LocalizationManager.GetEnumText(Days.Monday), Days.Monday);
            listStore.AppendValues(value3.HasFlag(Days.Tuesday), LocalizationManager.GetEnumText(Days.Tuesday), Days.Tuesday);
            listStore.AppendValues(value3.HasFlag(Days.Wednesday), LocalizationManager.GetEnumText(Days.Wednesday), Days.Wednesday);
            listStore.AppendValues(value3.HasFlag(Days.Thursday), LocalizationManager.GetEnumText(Days.Thursday), Days.Thursday);
            listStore.AppendValues(value3.HasFlag(Days.Friday), LocalizationManager.GetEnumText(Days.Friday), Days.Friday);
            listStore.AppendValues(value3.HasFlag(Days.Saturday), LocalizationManager.GetEnumText(Days.Saturday), Days.Saturday);
            listStore.AppendValues(value3.HasFlag(Days.Sunday), LocalizationManager.GetEnumText(Days.Sunday), Days.Sunday);
        }

        this.cbTimeOfDay.PopulateLocalized(value => value == dataSourceSettings.TimeBasedUsageHours, new[] { TimeBasedConnectionUsageHours.All, TimeBasedConnectionUsageHours.BusinessHours, default(TimeBasedConnectionUsageHours) }, null);

        // The spin buttons are only loaded when custom hours are stored. A blank start defaults to
        // 00:00 and a blank end to 23:59.
        if (dataSourceSettings.TimeBasedUsageHours == TimeBasedConnectionUsageHours.CustomHours)
        {
            string startTimeString = string.IsNullOrWhiteSpace(dataSourceSettings.TimeBasedUsageStartTime) ? new TimeSpan(0, 0, 0).ToString() : dataSourceSettings.TimeBasedUsageStartTime;
            string endTimeString = string.IsNullOrWhiteSpace(dataSourceSettings.TimeBasedUsageEndTime) ? new TimeSpan(23, 59, 0).ToString() : dataSourceSettings.TimeBasedUsageEndTime;
            // If parsing fails, the spin buttons keep the values they were given in the builder
            // file.
            if (DateTime.TryParse(startTimeString, out var st))
            {
                this.sbStartHour.Value = st.Hour;
                this.sbStartMinute.Value = st.Minute;
            }

            if (DateTime.TryParse(endTimeString, out var end))
            {
                this.sbEndHour.Value = end.Hour;
                this.sbEndMinute.Value = end.Minute;
            }    
        }
        
        // Adds a None entry labeled with lblNone, or an empty string if that resource is null. The
        // lambda selects the stored location.
        this.cbMyAccountSettingsForcedSaveLocation.PopulateLocalized(value => value == dataSourceSettings.ForcedMyAccountSettingsSaveLocation,
            null, 
            new Dictionary<MyAccountSettingsSaveLocation, string>() { { MyAccountSettingsSaveLocation.None, Daldevel.RemoteDesktopManager.Properties.UIResources.lblNone ?? "" }});
    }

    private void SetControlStates()
    {
        this.tvDays.Visible = CurrentTimeOfWeek == TimeBasedConnectionUsageDays.CustomDays;
        this.boxTimeOfDayCustom.Visible = CurrentTimeOfDay == TimeBasedConnectionUsageHours.CustomHours;
        // The frame appears only when the current engine has a data source that supports database
        // account settings.
        this.frameMyAccountSettings.Visible = EngineCurrencyManager.DataSourceEngine?.DataSource != null && EngineCurrencyManager.DataSourceEngine.DataSource.SupportDatabaseAccountSettings;
    }
    
    /// <summary>
    /// Checks the integration key, secret key and hostname in that order, and stops at the first
    /// empty one with a validation message on that entry. It then hands the keys to DuoManager and
    /// runs Check. Any status other than Success is shown to the user and also logged with that
    /// status.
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
    
        if (!DuoManager.SetSettings(this.txtIntegrationKey.Password, this.txtSecretKey.Password, this.txtAPIHostname.Password))
        {
            UIManager.ShowMessage(MsgResources.DuoSettingsInvalid);
            return;
        }
    
        var duoResponse = DuoManager.Check();
        
        if (duoResponse.Status != DuoStatus.Success)
        {
            UIManager.ShowMessage(MsgResources.DuoSettingsInvalid);
            LogManager.LogSilentError($"{MsgResources.DuoSettingsInvalid} : {duoResponse.Status}");
            return;
        }
    
        UIManager.ShowMessage(MsgResources.Success);
    }
    
    private void OnComboBoxValueChanged(object sender, EventArgs args)
    {
        this.SetControlStates();
    }
    
    /// <summary>
    /// Flips the checked column of the clicked row, using the path string carried by ToggledArgs.
    /// </summary>
    void OnToggleActive(object sender, ToggledArgs args)
    {
        if (!(this.tvDays.Model is ListStore listStore))
            return;

        if (!listStore.GetIterFromString(out TreeIter iter, args.Path))
            return;

        bool activeValue;
        // If the cell does not hold a bool, the row is left unchanged.
        if (listStore.GetValue(iter, 0) is bool value)
            activeValue = value;
        else
            return;

        listStore.SetValue(iter, 0, !activeValue);
    }
}
