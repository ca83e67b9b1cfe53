/*
 * Exposes one data source settings object to Cocoa bindings as key-value-coded properties:
 * checkbox toggles, cached choice lists for pop-up menus, and selected values that map between
 * those choices and enum fields on the settings. Each exported setter wraps its write in
 * WillChangeValue and DidChangeValue calls that use the key from its Export attribute, so bound
 * controls refresh. Choice arrays are built on first read and kept in fields. Several selection
 * getters search these arrays for the entry whose Value equals the stored enum and return null
 * when none matches. Most enum setters store a fixed fallback member when given null or a number
 * that is not a member of the enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.Business.Shared;
using Foundation;

namespace Client.Scaffolds
{
    public partial class DataSourceSettingsModel : NSObject
    {
        /// <summary>
        /// Same object as the c638285fe64dc17bf089f4eceb826d2cb field; the accessors below read and
        /// write through either one, so both paths act on a single settings instance.
        /// </summary>
        public DataSourceSettings DataSourceSettings => c638285fe64dc17bf089f4eceb826d2cb;

        /// <summary>
        /// The key passed to WillChangeValue and DidChangeValue must match this Export name
        /// exactly, or observers bound to the key are never told about the change.
        /// </summary>
        [Export("autoLockOnGoOfflineBool")]
        public bool AutoLockOnGoOfflineBool
        {
            get
            {
                // Only DefaultBoolean.True reads as checked; any other stored value reads as
                // unchecked, including one this checkbox never wrote.
                return DataSourceSettings.AutoLockOnGoOffline == DefaultBoolean.True;
            }
            set
            {
                // Toggling always writes an explicit True or False, so once the box is changed
                // here the stored value is no longer any other DefaultBoolean member.
                WillChangeValue("autoLockOnGoOfflineBool");
                DataSourceSettings.AutoLockOnGoOffline = value ? DefaultBoolean.True : DefaultBoolean.False;
                DidChangeValue("autoLockOnGoOfflineBool");
            }
        }

        [Export("autoLockOnIdle")]
        public bool AutoLockOnIdle
        {
            get
            {
                // Same pattern as the go-offline toggle, but this one reads the backing field
                // directly instead of going through the DataSourceSettings property.
                return c638285fe64dc17bf089f4eceb826d2cb.AutoLockOnIdle == DefaultBoolean.True;
            }
            set
            {
                WillChangeValue("autoLockOnIdle");
                c638285fe64dc17bf089f4eceb826d2cb.AutoLockOnIdle = value ? DefaultBoolean.True : DefaultBoolean.False;
                DidChangeValue("autoLockOnIdle");
            }
        }

        [Export("autoLockOnMinimize")]
        public bool AutoLockOnMinimize
        {
            get
            {
                return c638285fe64dc17bf089f4eceb826d2cb.AutoLockOnMinimize == DefaultBoolean.True;
            }
            set
            {
                WillChangeValue("autoLockOnMinimize");
                c638285fe64dc17bf089f4eceb826d2cb.AutoLockOnMinimize = value ? DefaultBoolean.True : DefaultBoolean.False;
                DidChangeValue("autoLockOnMinimize");
            }
        }

        [Export("autoLockOnStandbyBool")]
        public bool AutoLockOnStandbyBool
        {
            get
            {
                return DataSourceSettings.AutoLockOnStandby == DefaultBoolean.True;
            }
            set
            {
                WillChangeValue("autoLockOnStandbyBool");
                DataSourceSettings.AutoLockOnStandby = value ? DefaultBoolean.True : DefaultBoolean.False;
                DidChangeValue("autoLockOnStandbyBool");
            }
        }

        [Export("autoLockOnWindowsLockBool")]
        public bool AutoLockOnWindowsLockBool
        {
            get
            {
                return DataSourceSettings.AutoLockOnWindowsLock == DefaultBoolean.True;
            }
            set
            {
                WillChangeValue("autoLockOnWindowsLockBool");
                DataSourceSettings.AutoLockOnWindowsLock = value ? DefaultBoolean.True : DefaultBoolean.False;
                DidChangeValue("autoLockOnWindowsLockBool");
            }
        }

        [Export("availableCustomUserPasswordPwnedCheck")]
        public NSArray AvailableCustomUserPasswordPwnedCheck
        {
            get
            {
                // Built on the first read and kept in the field, so every later read returns the
                // same NSArray instance.
                if (ce3c4258e9d92f4aa20e803b0fc33834b == null)
                {
                    // Offers these three PasswordPwnedUsage members, while
                    // AvailablePasswordPwnedUsages offers only UseCustomSettings.
                    ce3c4258e9d92f4aa20e803b0fc33834b = UIHelper.GetEnumValues<PasswordPwnedUsage>(new[] { PasswordPwnedUsage.Default, PasswordPwnedUsage.UseCustomSettings, PasswordPwnedUsage.UseDatabaseSettings });
                }
                return ce3c4258e9d92f4aa20e803b0fc33834b;
            }
        }

        [Export("availableCustomUserPasswordTemplates")]
        public NSArray AvailableCustomUserPasswordTemplates
        {
            get
            {
                if (ce31a0488f74302e4aed02ab6a42ec5aa == null)
                {
                    ce31a0488f74302e4aed02ab6a42ec5aa = UIHelper.GetEnumValues<PasswordComplexityTemplateUsage>(new[] { PasswordComplexityTemplateUsage.Default, PasswordComplexityTemplateUsage.UseCustomSettings, PasswordComplexityTemplateUsage.UseDatabaseSettings });
                }
                return ce31a0488f74302e4aed02ab6a42ec5aa;
            }
        }

        [Export("availableOfflineModes")]
        public NSArray AvailableOfflineModes
        {
            get
            {
                if (cbceb731d69c70fe7ba1338b763b1d415 == null)
                {
                    // Only ReadOnly and ReadWrite are listed; OfflineMode.Disabled, which
                    // OfflineModeValue's setter stores for null, is not in this list.
                    cbceb731d69c70fe7ba1338b763b1d415 = UIHelper.GetEnumValues<OfflineMode>(new[] { OfflineMode.ReadOnly, OfflineMode.ReadWrite });
                }
                return cbceb731d69c70fe7ba1338b763b1d415;
            }
        }


        [Export("availablePasswordComplexityUsages")]
        public NSArray AvailablePasswordComplexityUsages
        {
            get
            {
                if (ce1bf30c3543cdcfbe741c8cb151ae298 == null)
                {
                    // Offers Default and UseCustomSettings. PasswordComplexityUsageValue has only
                    // a setter, so the chosen usage is written but never read back through this
                    // model.
                    ce1bf30c3543cdcfbe741c8cb151ae298 = UIHelper.GetEnumValues<PasswordComplexityUsage>(new[] {PasswordComplexityUsage.Default, PasswordComplexityUsage.UseCustomSettings});
                }
                return ce1bf30c3543cdcfbe741c8cb151ae298;
            }
        }

        [Export("availablePasswordPwnedUsages")]
        public NSArray AvailablePasswordPwnedUsages
        {
            get
            {
                if (c9c6c27a308e2e863b99527f99832ab68 == null)
                {
                    // This list has a single entry. SelectedPwnedUsage's setter still accepts
                    // other members, because it checks only Enum.IsDefined and not membership in
                    // this list.
                    c9c6c27a308e2e863b99527f99832ab68 = UIHelper.GetEnumValues<PasswordPwnedUsage>(new[] { PasswordPwnedUsage.UseCustomSettings });
                }
                return c9c6c27a308e2e863b99527f99832ab68;
            }
        }

        [Export("availablePasswordTemplates")]
        public PasswordConfigurationModel[] AvailablePasswordTemplates
        {
            get
            {
                // Because the array is cached, templates added to PasswordConfigurationTemplates
                // after the first read do not appear in it.
                if (caa4e65197ccf917fefe7d09b390743bc == null)
                {
                    var list = new List<PasswordConfigurationModel>();
                    // The first entry wraps a newly constructed PasswordConfiguration and comes
                    // before the stored templates; with two stored templates the array holds three
                    // models.
                    list.Add(new PasswordConfigurationModel(new PasswordConfiguration()));
                    list.AddRange(c638285fe64dc17bf089f4eceb826d2cb.PasswordConfigurationTemplates.Select(p => new PasswordConfigurationModel(p)));
                    caa4e65197ccf917fefe7d09b390743bc = list.ToArray();
                }
                return caa4e65197ccf917fefe7d09b390743bc;
            }
        }

        [Export("availableSubConnectionOptions")]
        public NSArray AvailableSubConnectionOptions
        {
            get
            {
                if (c1069aa15aa0f905be1bf9e2190b0b34c == null)
                {
                    // Called without a member list, unlike the other choice lists in this file.
                    c1069aa15aa0f905be1bf9e2190b0b34c = UIHelper.GetEnumValues<DefaultBoolean>();
                }
                return c1069aa15aa0f905be1bf9e2190b0b34c;
            }
        }

        [Export("availableTimeBasedConnectionUsageDays")]
        public NSArray AvailableTimeBasedConnectionUsageDays
        {
            get
            {
                if (c89c13f289dce2297e7c767c4d3377bf8 == null)
                {
                    c89c13f289dce2297e7c767c4d3377bf8 = UIHelper.GetEnumValues<TimeBasedConnectionUsageDays>(new[] { TimeBasedConnectionUsageDays.True, TimeBasedConnectionUsageDays.False });
                }
                return c89c13f289dce2297e7c767c4d3377bf8;
            }
        }

        [Export("availableTimeBasedConnectionUsageHours")]
        public NSArray AvailableTimeBasedConnectionUsageHours
        {
            get
            {
                if (cde9a262901fbd8eff3b528157fdb77a3 == null)
                {
                    cde9a262901fbd8eff3b528157fdb77a3 = UIHelper.GetEnumValues<TimeBasedConnectionUsageHours>(new[] { TimeBasedConnectionUsageHours.True, TimeBasedConnectionUsageHours.False });
                }
                return cde9a262901fbd8eff3b528157fdb77a3;
            }
        }

        [Export("availableTimeZones")]
        public TimeZoneInfoModel[] AvailableTimeZones
        {
            get
            {
                // Cached after the first read. The time-zone getter and setter both index [0] of
                // this array, so an empty result from GetCustomTimeZones would make them throw
                // IndexOutOfRangeException.
                if (c3e1472f6139ac9f12173eebd4a6a43dd == null)
                {
                    var list = new List<TimeZoneInfoModel>();
                    foreach (var info in CustomTimeZoneManager.GetCustomTimeZones())
                    {
                        list.Add(new TimeZoneInfoModel(info));
                    }
                    c3e1472f6139ac9f12173eebd4a6a43dd = list.ToArray();
                }
                return c3e1472f6139ac9f12173eebd4a6a43dd;
            }
        }

        [Export("defaultVaultRootLabel")]
        public EnumValueModel DefaultVaultRootLabelValue
        {
            // Returns null when no entry satisfies the predicate, as FirstOrDefault does.
            get => availableDefaultVaultRootLabels.ToManagedArray<EnumValueModel>().FirstOrDefault(hasDefaultPwTemplate);
            set
            {
                WillChangeValue("defaultVaultRootLabel");
                // Stores VaultRootLabel.None instead of throwing when the selection is null or its
                // number is not a VaultRootLabel member.
                if (value == null || !Enum.IsDefined(typeof(VaultRootLabel), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.DefaultVaultRootLabel = VaultRootLabel.None;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.DefaultVaultRootLabel = (VaultRootLabel)value.Value;
                DidChangeValue("defaultVaultRootLabel");
            }
        }

        [Export("offlineMode")]
        public EnumValueModel OfflineModeValue
        {
            // The choice of AvailableOfflineModes that holds the stored value; null when it is not offered.
            get => AvailableOfflineModes.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)c638285fe64dc17bf089f4eceb826d2cb.OfflineMode);
            set
            {
                WillChangeValue("offlineMode");
                // Stores OfflineMode.Disabled for null or a non-member number. OfflineModeIndex
                // depends on this, because it passes null for a negative index.
                if (value == null || !Enum.IsDefined(typeof(OfflineMode), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.OfflineMode = OfflineMode.Disabled;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.OfflineMode = (OfflineMode)value.Value;
                DidChangeValue("offlineMode");
            }
        }

        /// <summary>
        /// The position of the stored offline mode in AvailableOfflineModes (the offline page's selected index); -1 when
        /// it is not offered.
        /// </summary>
        [Export("offlineModeIndex")]
        public int OfflineModeIndex
        {
            // Example: a stored mode that matches the second entry of AvailableOfflineModes gives
            // 1; a stored Disabled, which is not in the list, makes FindIndex return -1.
            get => Array.FindIndex(AvailableOfflineModes.ToManagedArray<EnumValueModel>(), c => c.Value == (int)c638285fe64dc17bf089f4eceb826d2cb.OfflineMode);
            set
            {
                // The offlineModeIndex notices wrap the nested OfflineModeValue setter, which
                // raises its own offlineMode notices, so observers of both keys refresh. Setting
                // OfflineModeValue directly raises only offlineMode.
                WillChangeValue("offlineModeIndex");
                // Any negative index maps to null and therefore to Disabled; for example, -1
                // stores Disabled. An index at or past the array length throws
                // IndexOutOfRangeException, so callers must stay within the offered entries.
                OfflineModeValue = value < 0 ? null : AvailableOfflineModes.ToManagedArray<EnumValueModel>()[value];
                DidChangeValue("offlineModeIndex");
            }
        }

        [Export("passwordComplexityUsage")]
        public EnumValueModel PasswordComplexityUsageValue
        {
            set
            {
                WillChangeValue("passwordComplexityUsage");
                // Stores PasswordComplexityUsage.None for null or a number that is not a member.
                if (value == null || !Enum.IsDefined(typeof(PasswordComplexityUsage), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.PasswordComplexityUsage = PasswordComplexityUsage.None;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.PasswordComplexityUsage = (PasswordComplexityUsage)value.Value;
                DidChangeValue("passwordComplexityUsage");
            }
        }

        [Export("promptForCredentialsBeforeGoingOffline")]
        public bool PromptForCredentialsBeforeGoingOffline
        {
            get
            {
                // Uses the PromptForOfflinePassword enum instead of DefaultBoolean but follows the
                // same rule as the auto-lock toggles: only True reads as checked, and writes store
                // True or False.
                return c638285fe64dc17bf089f4eceb826d2cb.PromptForOfflinePassword == PromptForOfflinePassword.True;
            }
            set
            {
                WillChangeValue("promptForCredentialsBeforeGoingOffline");
                DataSourceSettings.PromptForOfflinePassword = value ? PromptForOfflinePassword.True : PromptForOfflinePassword.False;
                DidChangeValue("promptForCredentialsBeforeGoingOffline");
            }
        }

        [Export("selectedCustomUserPasswordPwnedPasswordCheck")]
        public EnumValueModel SelectedCustomUserPasswordPwnedPasswordCheck
        {
            set
            {
                WillChangeValue("selectedCustomUserPasswordPwnedPasswordCheck");
                // Stores PasswordPwnedUsage.None in the custom-user field for null or non-member
                // input, whereas SelectedPwnedUsage falls back to PasswordPwnedUsage.Default for
                // its own field.
                if (value == null || !Enum.IsDefined(typeof(PasswordPwnedUsage), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordPwnedUsage = PasswordPwnedUsage.None;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordPwnedUsage = (PasswordPwnedUsage)value.Value;
                DidChangeValue("selectedCustomUserPasswordPwnedPasswordCheck");
            }
        }

        [Export("selectedCustomUserPasswordTemplate")]
        public EnumValueModel SelectedCustomUserPasswordTemplate
        {
            // The choice of AvailableCustomUserPasswordTemplates that holds the stored usage; null when it is not offered.
            get => AvailableCustomUserPasswordTemplates.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordTemplateUsage);
            set
            {
                WillChangeValue("selectedCustomUserPasswordTemplate");
                // Stores PasswordComplexityTemplateUsage.None for null or non-member input. None
                // is not in AvailableCustomUserPasswordTemplates, so the getter above then returns
                // null.
                if (value == null || !Enum.IsDefined(typeof(PasswordComplexityTemplateUsage), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordTemplateUsage = PasswordComplexityTemplateUsage.None;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordTemplateUsage = (PasswordComplexityTemplateUsage)value.Value;
                DidChangeValue("selectedCustomUserPasswordTemplate");
            }
        }

        [Export("selectedPasswordTemplateConfiguration")]
        public PasswordConfigurationModel SelectedPasswordTemplateConfiguration
        {
            get
            {
                // Matches with IsEqual against the stored DefaultPasswordTemplate rather than by
                // reference, and returns null when no cached model matches.
                return AvailablePasswordTemplates.FirstOrDefault(c => c.IsEqual(DefaultPasswordTemplate));
            }
            set
            {
                WillChangeValue("selectedPasswordTemplateConfiguration");
                // Contains searches the cached AvailablePasswordTemplates array, so only a model
                // from that array is kept; null or any other model clears the stored template to
                // an empty string. A kept model is stored as its ID, not as the model itself.
                if (value == null || !AvailablePasswordTemplates.Contains(value))
                    DefaultPasswordTemplate = string.Empty;
                else
                    DefaultPasswordTemplate = value.ID;
                DidChangeValue("selectedPasswordTemplateConfiguration");
            }
        }

        [Export("selectedPwnedUsage")]
        public EnumValueModel SelectedPwnedUsage
        {
            set
            {
                WillChangeValue("selectedPwnedUsage");
                // Falls back to PasswordPwnedUsage.Default, not to None as the custom-user pwned
                // setter does.
                if (value == null || !Enum.IsDefined(typeof(PasswordPwnedUsage), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.PasswordPwnedUsage = PasswordPwnedUsage.Default;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.PasswordPwnedUsage = (PasswordPwnedUsage)value.Value;
                DidChangeValue("selectedPwnedUsage");
            }
        }

        [Export("selectedTimeBasedUsageDays")]
        public EnumValueModel SelectedTimeBasedUsageDays
        {
            // The choice of AvailableTimeBasedConnectionUsageDays that holds the stored value; null when it is not offered.
            get => AvailableTimeBasedConnectionUsageDays.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageDays);
            set
            {
                WillChangeValue("selectedTimeBasedUsageDays");
                // Stores TimeBasedConnectionUsageDays.None for null or non-member input. Only True
                // and False are offered, so after a None write the getter returns null.
                if (value == null || !Enum.IsDefined(typeof(TimeBasedConnectionUsageDays), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageDays = TimeBasedConnectionUsageDays.None;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageDays = (TimeBasedConnectionUsageDays)value.Value;
                DidChangeValue("selectedTimeBasedUsageDays");
            }
        }

        [Export("selectedTimeBasedUsageHours")]
        public EnumValueModel SelectedTimeBasedUsageHours
        {
            // The choice of AvailableTimeBasedConnectionUsageHours that holds the stored value; null when it is not offered.
            get => AvailableTimeBasedConnectionUsageHours.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageHours);
            set
            {
                WillChangeValue("selectedTimeBasedUsageHours");
                // Same fallback as the days setter: null or non-member input stores
                // TimeBasedConnectionUsageHours.None.
                if (value == null || !Enum.IsDefined(typeof(TimeBasedConnectionUsageHours), value.Value))
                    c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageHours = TimeBasedConnectionUsageHours.None;
                else
                    c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageHours = (TimeBasedConnectionUsageHours)value.Value;
                DidChangeValue("selectedTimeBasedUsageHours");
            }
        }

        [Export("selectedTimeZone")]
        public TimeZoneInfoModel SelectedTimeZone
        {
            get
            {
                // An unset zone is shown as the first custom zone, but reading does not write that
                // zone back to the settings.
                if (DataSourceSettings.SelectedTimeZone == null) {
                    return AvailableTimeZones[0];
                }
                // Compares with the == operator of the info type and returns null when no cached
                // entry matches the stored zone.
                return AvailableTimeZones.FirstOrDefault(t => t.info == DataSourceSettings.SelectedTimeZone);
            }
            set
            {
                WillChangeValue("selectedTimeZone");
                if (value == null || value == null)
                {
                    // A null selection stores the first custom zone's info instead of clearing the
                    // setting, which matches what the getter shows for an unset zone.
                    DataSourceSettings.SelectedTimeZone = AvailableTimeZones[0].info;
                }
                else
                {
                    DataSourceSettings.SelectedTimeZone = value.info;
                }
                DidChangeValue("selectedTimeZone");
            }
        }

        [Export("selectedUserType")]
        public EnumValueModel SelectedUserType
        {
            set
            {
                WillChangeValue("selectedUserType");
                // Writes to UserInfoTemplate, not to the settings field. Null or a non-member
                // number stores UserType.IntegratedSecurity.
                if (value == null || !Enum.IsDefined(typeof(UserType), value.Value))
                    UserInfoTemplate.UserType = UserType.IntegratedSecurity;
                else
                    UserInfoTemplate.UserType = (UserType)value.Value;
                DidChangeValue("selectedUserType");
            }
        }

        [Export("timeBasedUsageFriday")]
        public bool TimeBasedUsageFriday
        {
            get
            {
                // SelectedDayOfWeek is an int bit mask. Casting it to Days lets HasFlag test the
                // Friday bit alone, whatever the other days hold.
                return ((Days)SelectedDayOfWeek).HasFlag(Days.Friday);
            }
            set
            {
                WillChangeValue("timeBasedUsageFriday");
                if (value)
                {
                    // OR sets only the Friday bit. For example, a mask holding Monday becomes
                    // Monday plus Friday, and setting Friday again changes nothing.
                    SelectedDayOfWeek = SelectedDayOfWeek | (int)Days.Friday;
                }
                else
                {
                    // AND with the complement clears only the Friday bit and leaves the other days
                    // as they were; clearing a bit that is already unset changes nothing.
                    SelectedDayOfWeek = SelectedDayOfWeek & ~(int)Days.Friday;
                }
                DidChangeValue("timeBasedUsageFriday");
            }
        }

        [Export("timeBasedUsageMonday")]
        public bool TimeBasedUsageMonday
        {
            get
            {
                return ((Days)SelectedDayOfWeek).HasFlag(Days.Monday);
            }
            set
            {
                WillChangeValue("timeBasedUsageMonday");
                if (value)
                {
                    // The same mask update as Friday, applied to the Monday bit.
                    SelectedDayOfWeek = SelectedDayOfWeek | (int)Days.Monday;                    
                }
                else
                {
                    SelectedDayOfWeek = SelectedDayOfWeek & ~(int)Days.Monday;
                }
                DidChangeValue("timeBasedUsageMonday");
            }
        }

        [Export("timeBasedUsageSaturday")]
        public bool TimeBasedUsageSaturday
        {
            get
            {
                return ((Days)SelectedDayOfWeek).HasFlag(Days.Saturday);
            }
            set
            {
                WillChangeValue("timeBasedUsageSaturday");
                if (value)
                {
                    // The same mask update as Friday, applied to the Saturday bit.
                    SelectedDayOfWeek = SelectedDayOfWeek | (int)Days.Saturday;
                }
                else
                {
                    SelectedDayOfWeek = SelectedDayOfWeek & ~(int)Days.Saturday;
                }
                DidChangeValue("timeBasedUsageSaturday");
            }
        }

        /// <summary>
        /// Not exported and raises no change notices, so bound controls are not told when the
        /// variables are replaced through this property.
        /// </summary>
        public DataSourceVariableModel[] DataSourceVariableModels
        {
            get
            {
                // A null variable list reads as null, not as an empty array.
                if (c638285fe64dc17bf089f4eceb826d2cb.DataSourceVariables == null)
                    return null;
                // Builds a fresh array of new wrappers on every read, so two reads return
                // different array instances.
                var list = new List<DataSourceVariableModel>();
                foreach (var item in c638285fe64dc17bf089f4eceb826d2cb.DataSourceVariables)
                {
                    list.Add(new DataSourceVariableModel(item));
                }

                return list.ToArray();
            }
            set
            {
                // A null array clears the stored variables. Otherwise each wrapper's
                // DataSourceVariable is copied into a new array, and a null element throws
                // NullReferenceException.
                if (value == null)
                {
                    c638285fe64dc17bf089f4eceb826d2cb.DataSourceVariables = null;
                    return;
                }

                c638285fe64dc17bf089f4eceb826d2cb.DataSourceVariables = value.Select(v => v.DataSourceVariable).ToArray();
            }
        }
    }
}
