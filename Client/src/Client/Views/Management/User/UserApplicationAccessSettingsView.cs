/*
 * Edits a user's application access (RDM and web login) and time-based access restrictions on a
 * GTK page built from a Gtk.Builder definition. The constructor binds the builder widgets, fills
 * them from the user's custom security object through LoadSettings, then shows, hides or greys
 * them out for the current user type through SetControlStates. OptionChanged and OnChanged rerun
 * SetControlStates when the user type or a control changes. Save reads the controls back, sets the
 * access flags on user.UserSecurity and stores the custom security object as XML in
 * UserSecurity.CustomSecurity. The user type in currentUserType is shared by all of these: an
 * administrator always gets both access flags set to true.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UserType = Daldevel.RemoteDesktopManager.UserType;

namespace Client.Views.Management.User
{
    public class UserApplicationAccessSettingsView : Grid, ISettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Model column holding the enum value behind each combo row. All four combo getters and
        /// SetPermissionRightValue read this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Gtk.Builder fields

#pragma warning disable CS0649, CS0169, IDE0044

        /// <summary>
        /// builder.Autoconnect in the private constructor fills these widget fields. They are null
        /// until that call, so no member may use them before it.
        /// </summary>
        [Builder.Object] private readonly Frame frameApplicationAccess;
        [Builder.Object] private readonly Frame frameTimeBasedAccess;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;
        [Builder.Object] private readonly Box boxAdmin;
        [Builder.Object] private readonly Grid gridDays;
        [Builder.Object] private readonly Grid gridTime;

        [Builder.Object] private readonly Label lblSelectedTimezone;

        [Builder.Object] private readonly ComboBox cbHasAccessRDM;
        [Builder.Object] private readonly ComboBox cbHasAccessWebLogin;

        [Builder.Object] private readonly ComboBox cbDayOfWeek;
        [Builder.Object] private readonly ComboBox cbTimeOfDay;

        [Builder.Object] private readonly CheckButton chkMonday;
        [Builder.Object] private readonly CheckButton chkTuesday;
        [Builder.Object] private readonly CheckButton chkWednesday;
        [Builder.Object] private readonly CheckButton chkThursday;
        [Builder.Object] private readonly CheckButton chkFriday;
        [Builder.Object] private readonly CheckButton chkSaturday;
        [Builder.Object] private readonly CheckButton chkSunday;

        [Builder.Object] private readonly SpinButton spinStartHour;
        [Builder.Object] private readonly SpinButton spinStartMinute;
        [Builder.Object] private readonly SpinButton spinEndHour;
        [Builder.Object] private readonly SpinButton spinEndMinute;

#pragma warning restore CS0649, CS0169, IDE0044

        #endregion
        
        private readonly BaseConnectionDataSource dataSource;
        private readonly UserEntity user;
        /// <summary>
        /// LoadSettings and Save each read this object again from user.UserSecurity. Neither one
        /// reuses the other's copy.
        /// </summary>
        private      CustomSecurity               customSecurity;
        /// <summary>
        /// Starts from IsAdministrator and later changes through OptionChanged. Save reads it too,
        /// so a user type change that is not yet saved still decides which access flags Save
        /// writes.
        /// </summary>
        private      UserType                     currentUserType;

        public UserApplicationAccessSettingsView(UserEntity user, BaseConnectionDataSource dataSource) : this(user,
            dataSource, BuilderHelper.CreateBuilder())
        {
        }
        
        /// <summary>
        /// Order matters. Autoconnect must run before any widget is used, and LoadSettings must
        /// fill the combos before SetControlStates. SetControlStates reads the combo selections to
        /// decide which grids are visible.
        /// </summary>
        private UserApplicationAccessSettingsView(UserEntity user, BaseConnectionDataSource dataSource, Builder builder) : base(
            builder.GetRawOwnedObject(nameof(UserApplicationAccessSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.user = user;
            this.dataSource = dataSource;
            // Only the administrator flag decides the starting type. Every other user starts as
            // UserType.User.
            this.currentUserType = user.UserSecurity.IsAdministrator ? UserType.Admin : UserType.User;
            
            boxAdmin.Add(new InfoTextView { Text = UIResources.lblApplicationAccessAreOnlyAvailableIfTheUserIsNotAnAdministrator });
            
            this.LoadSettings();
            this.SetControlStates();
        }

        /// <summary>
        /// Returns Disable when the combo has no active row. An empty selection therefore reads as
        /// no access.
        /// </summary>
        private PermissionRightValue CurrentHasAccessRDM
        {
            get
            {
                if (this.cbHasAccessRDM.GetActiveIter(out var it))
                {
                    return (PermissionRightValue) this.cbHasAccessRDM.Model.GetValue(it, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionRightValue.Disable;
            }
        }

        private PermissionRightValue CurrentHasAccessWebLogin
        {
            get
            {
                if (this.cbHasAccessWebLogin.GetActiveIter(out var it))
                {
                    return (PermissionRightValue)this.cbHasAccessWebLogin.Model.GetValue(it, COMBOBOX_COLUMN_VALUE);
                }
                return PermissionRightValue.Disable;
            }
        }

        /// <summary>
        /// Returns Always when no row is active. In that case Save stores no day flags, and
        /// SetControlStates hides the day grid.
        /// </summary>
        private TimeBasedConnectionUsageDays CurrentDayOfWeek
        {
            get
            {
                if (this.cbDayOfWeek.GetActiveIter(out var it))
                {
                    return (TimeBasedConnectionUsageDays) this.cbDayOfWeek.Model.GetValue(it, COMBOBOX_COLUMN_VALUE);
                }
                return TimeBasedConnectionUsageDays.Always;
            }
        }

        private TimeBasedConnectionUsageHours CurrentTimeOfDay
        {
            get
            {
                if (this.cbTimeOfDay.GetActiveIter(out var it))
                {
                    return (TimeBasedConnectionUsageHours) this.cbTimeOfDay.Model.GetValue(it, COMBOBOX_COLUMN_VALUE);
                }

                return TimeBasedConnectionUsageHours.Always;
            }
        }

        /// <summary>
        /// The setter selects the Enable row for true and the Disable row for false, using
        /// SetPermissionRightValue.
        /// </summary>
        private bool CanAccessRDM
        {
            get => this.CurrentHasAccessRDM == PermissionRightValue.Enable;
            set => SetPermissionRightValue(cbHasAccessRDM, value);
        }

        private bool CanAccessWebLogin
        {
            get => this.CurrentHasAccessWebLogin == PermissionRightValue.Enable;
            set => SetPermissionRightValue(cbHasAccessWebLogin, value);
        }

        /// <summary>
        /// TimeSpan.ToString gives hh:mm:ss. For example, hour 8 and minute 30 become "08:30:00",
        /// which DateTime.TryParse in LoadSettings reads back as 8 and 30.
        /// </summary>
        private string StartTime => new TimeSpan(this.spinStartHour.ValueAsInt, this.spinStartMinute.ValueAsInt, 0).ToString();
        private string EndTime => new TimeSpan(this.spinEndHour.ValueAsInt, this.spinEndMinute.ValueAsInt, 0).ToString();
        
        public bool Save()
        {
            // Starts from the object stored on the user, then overwrites the time-based fields
            // from the controls.
            this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
            var type = this.currentUserType;
            // For an administrator both flags are always true, whatever the combos show.
            this.user.UserSecurity.HasAccessRDM = type == UserType.Admin || this.CanAccessRDM;
            this.user.UserSecurity.HasAccessWebLogin = type == UserType.Admin || this.CanAccessWebLogin;

            // Stays zero unless "selected days" is chosen. In that case each checked box adds its
            // flag. For example, Monday and Friday checked give Days.Monday | Days.Friday.
            var selectedDays = (Days)0;

            if (this.CurrentDayOfWeek == TimeBasedConnectionUsageDays.SelectedDays)
            {
                if (this.chkMonday.Active)
                    selectedDays |= Days.Monday;
                if (this.chkTuesday.Active)
                    selectedDays |= Days.Tuesday;
                if (this.chkWednesday.Active)
                    selectedDays |= Days.Wednesday;
                if (this.chkThursday.Active)
                    selectedDays |= Days.Thursday;
                if (this.chkFriday.Active)
                    selectedDays |= Days.Friday;
                if (this.chkSaturday.Active)
                    selectedDays |= Days.Saturday;
                if (this.chkSunday.Active)
                    selectedDays |= Days.Sunday;
            }

            // The flags are stored as a plain int. LoadSettings casts that int back to Days.
            this.customSecurity.SelectedDayOfWeek = (int)selectedDays;
            this.customSecurity.TimeBasedUsageDays = this.CurrentDayOfWeek;
            this.customSecurity.TimeBasedUsageHours = this.CurrentTimeOfDay;

            // Times are kept only for "selected hours". Any other choice stores empty strings, and
            // LoadSettings turns those back into 00:00 and 23:59.
            if (this.CurrentTimeOfDay == TimeBasedConnectionUsageHours.SelectedHours)
            {
                this.customSecurity.TimeBasedUsageStartTime = this.StartTime;
                this.customSecurity.TimeBasedUsageEndTime = this.EndTime;
            }
            else
            {
                this.customSecurity.TimeBasedUsageStartTime = string.Empty;
                this.customSecurity.TimeBasedUsageEndTime = string.Empty;
            }

            // This XML string is the only place Save puts the time-based settings. The method
            // always returns true.
            this.user.UserSecurity.CustomSecurity = this.customSecurity.ToXml();

            return true;
        }
        
        /// <summary>
        /// Reacts only when the name is "UserType" and the value is a UserType. Any other option is
        /// ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName == "UserType" && option is UserType userType)
            {
                this.currentUserType = userType;
                this.SetControlStates();
            }
        }

        private void LoadSettings()
        {
            // currentUserType already comes from IsAdministrator here, so an administrator is
            // shown as having both kinds of access.
            var type = this.currentUserType;
            
            this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();

            var permissionValues = new[] { PermissionRightValue.Default, PermissionRightValue.AskToUse };
            
            // The first argument chooses which row becomes active. Both access combos start on
            // Disable, and the CanAccess setters below then move them to match the stored flags.
            this.cbHasAccessRDM.PopulateLocalized<PermissionRightValue>(value => value == PermissionRightValue.Disable, permissionValues);
            this.cbHasAccessWebLogin.PopulateLocalized<PermissionRightValue>(value => value == PermissionRightValue.Disable, permissionValues);
            
            // The active day and hour rows come from the values stored in the custom security
            // object.
            this.cbDayOfWeek.PopulateLocalized<TimeBasedConnectionUsageDays>(value => value == this.customSecurity.TimeBasedUsageDays, new[] { TimeBasedConnectionUsageDays.Always, TimeBasedConnectionUsageDays.Weekdays, TimeBasedConnectionUsageDays.Weekend });
            this.cbTimeOfDay.PopulateLocalized(value => value == this.customSecurity.TimeBasedUsageHours, new[] { TimeBasedConnectionUsageHours.Always, TimeBasedConnectionUsageHours.BusinessHours, TimeBasedConnectionUsageHours.OutsideBusinessHours });

            this.CanAccessRDM = type == UserType.Admin || this.user.UserSecurity.HasAccessRDM;
            this.CanAccessWebLogin = type == UserType.Admin || this.user.UserSecurity.HasAccessWebLogin;
            this.lblSelectedTimezone.Text = ConnectionManager.DataSourceSettings.SelectedTimeZone.DisplayName;
            // Reverses the packing done in Save. Each check box shows whether its flag bit is set
            // in the stored int.
            var selectedDays = (Days)this.customSecurity.SelectedDayOfWeek;
            this.chkMonday.Active = selectedDays.HasFlag(Days.Monday);
            this.chkTuesday.Active = selectedDays.HasFlag(Days.Tuesday);
            this.chkWednesday.Active = selectedDays.HasFlag(Days.Wednesday);
            this.chkThursday.Active = selectedDays.HasFlag(Days.Thursday);
            this.chkFriday.Active = selectedDays.HasFlag(Days.Friday);
            this.chkSaturday.Active = selectedDays.HasFlag(Days.Saturday);
            this.chkSunday.Active = selectedDays.HasFlag(Days.Sunday);

            // An empty or unparsable stored time fails TryParse and leaves the start at midnight
            // and the end at 23:59.
            if (DateTime.TryParse(this.customSecurity.TimeBasedUsageStartTime, out var startTime))
            {
                this.spinStartHour.Value = startTime.Hour;
                this.spinStartMinute.Value = startTime.Minute;
            }
            else
            {
                this.spinStartHour.Value = 0;
                this.spinStartMinute.Value = 0;
            }
            
            // A stored end time that is missing or cannot be parsed falls back to 23:59. With the
            // default start of 00:00, that covers the whole day.
            if (DateTime.TryParse(this.customSecurity.TimeBasedUsageEndTime, out var endTime))
            {
                this.spinEndHour.Value = endTime.Hour;
                this.spinEndMinute.Value = endTime.Minute;
            }
            else
            {
                this.spinEndHour.Value = 23;
                this.spinEndMinute.Value = 59;
            }

        }

        /// <summary>
        /// Uses the type held in currentUserType rather than the user entity, so a type changed
        /// through OptionChanged takes effect right away.
        /// </summary>
        private void SetControlStates()
        {
            var type = this.currentUserType;

            // The administrator notice added in the constructor is shown only for administrators.
            this.scrolledWindowAdmin.Visible = type == UserType.Admin;
            
            this.cbHasAccessRDM.Sensitive = type != UserType.Admin;
            this.cbHasAccessWebLogin.Sensitive = type != UserType.Admin;

            // Each frame needs a non-administrator user and support from the data source. The two
            // frames check different sources: this.dataSource and ConnectionManager.DataSource.
            this.frameApplicationAccess.Visible = type != UserType.Admin && this.dataSource.Security.IsHasAccessSupported;
            this.frameTimeBasedAccess.Visible = type != UserType.Admin && ConnectionManager.DataSource.SupportUserTimeBasedAccess;
            
            // The day and time grids are shown only while their combo selects the "selected"
            // option, matching the cases where Save reads them.
            this.gridDays.Visible = this.CurrentDayOfWeek == TimeBasedConnectionUsageDays.SelectedDays;
            this.gridTime.Visible = this.CurrentTimeOfDay == TimeBasedConnectionUsageHours.SelectedHours;
        }

        /// <summary>
        /// Returns without doing anything unless the model is a ListStore. If no row matches, the
        /// active row stays as it was.
        /// </summary>
        private void SetPermissionRightValue(ComboBox combo, bool value)
        {
            if (combo.Model is not ListStore list)
            {
                return;
            }

            var search = value ? PermissionRightValue.Enable : PermissionRightValue.Disable;

            // Foreach visits the rows in order, and returning false keeps the walk going. If
            // several rows hold the value, the last one matching becomes active.
            list.Foreach((model, path, iter) =>
            {
                if (search.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                {
                    combo.SetActiveIter(iter);
                }

                return false;
            });
        }

        /// <summary>
        /// Recomputes visibility and sensitivity, for example showing the day grid once "selected
        /// days" is picked.
        /// </summary>
        private void OnChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
