using System;
using System.Linq;
using Foundation;
using System.CodeDom.Compiler;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.General;

namespace Client.Scaffolds
{
	// @interface DataSourceSettingsModel : NSObject
	public partial class DataSourceSettingsModel : NSObject
	{
        // @interface TimeZoneInfoModel : NSObject
        public class TimeZoneInfoModel : NSObject
        {
            private TimeZoneInfo _info;
            public TimeZoneInfoModel(TimeZoneInfo info)
            {
                this.info = info;
            }

            public TimeZoneInfo info { get => _info; private set => _info = value; }

            [Export("text")]
            string text => info.BaseUtcOffset.ToString() + " " + info.DisplayName;
        }

        [Export("timeBasedUsageSunday")]
        public bool TimeBasedUsageSunday
        {
            get => ((Days)SelectedDayOfWeek).HasFlag(Days.Sunday);
            set
            {
                WillChangeValue("timeBasedUsageSunday");

                if (value)
                {
                    SelectedDayOfWeek |= (int)Days.Sunday;
                }
                else
                {
                    SelectedDayOfWeek &= ~(int)Days.Sunday;
                }

                DidChangeValue("timeBasedUsageSunday");
            }
        }

        [Export("timeBasedUsageThursday")]
        public bool TimeBasedUsageThursday
        {
            get => ((Days)SelectedDayOfWeek).HasFlag(Days.Thursday);
            set
            {
                WillChangeValue("timeBasedUsageThursday");

                if (value)
                {
                    SelectedDayOfWeek |= (int)Days.Thursday;
                }
                else
                {
                    SelectedDayOfWeek &= ~(int)Days.Thursday;
                }

                DidChangeValue("timeBasedUsageThursday");
            }
        }

        [Export("timeBasedUsageTuesday")]
        public bool TimeBasedUsageTuesday
        {
            get => ((Days)SelectedDayOfWeek).HasFlag(Days.Tuesday);
            set
            {
                WillChangeValue("timeBasedUsageTuesday");

                if (value)
                {
                    SelectedDayOfWeek |= (int)Days.Tuesday;
                }
                else
                {
                    SelectedDayOfWeek &= ~(int)Days.Tuesday;
                }

                DidChangeValue("timeBasedUsageTuesday");
            }
        }

        [Export("timeBasedUsageWednesday")]
        public bool TimeBasedUsageWednesday
        {
            get => ((Days)SelectedDayOfWeek).HasFlag(Days.Wednesday);
            set
            {
                WillChangeValue("timeBasedUsageWednesday");

                if (value)
                {
                    SelectedDayOfWeek |= (int)Days.Wednesday;
                }
                else
                {
                    SelectedDayOfWeek &= ~(int)Days.Wednesday;
                }

                DidChangeValue("timeBasedUsageWednesday");
            }
        }

        public UserInfoTemplate UserInfoTemplate
        {
            get
            {
                if(c763a08f7ac77ee0f31d71585c94490f5 == null)
                {
                    c763a08f7ac77ee0f31d71585c94490f5 = DataSourceSettings.UserTemplatesArray.FirstOrDefault();

                    if(c763a08f7ac77ee0f31d71585c94490f5 == null)
                    {
                        c763a08f7ac77ee0f31d71585c94490f5 = new UserInfoTemplate();
                    }
                }

                return c763a08f7ac77ee0f31d71585c94490f5;
            }

            set
            {
                DataSourceSettings.UserTemplatesArray = new UserInfoTemplate[] { value };
                c763a08f7ac77ee0f31d71585c94490f5 = value;
            }
        }

        [Export ("availableDataEntryMode")]
		NSArray availableDataEntryMode {
			get {
				if(c0d83aca7f1b0342b2dc260e345ca7e31 == null)
					c0d83aca7f1b0342b2dc260e345ca7e31 = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.AddEntryMode> ();

				return c0d83aca7f1b0342b2dc260e345ca7e31;
			}
		}
		[Export ("availableDefaultVaultRootLabels")]
		NSArray availableDefaultVaultRootLabels {
			get {
				if(c92a0c9932b1f4be2be382f573388d092 == null)
					c92a0c9932b1f4be2be382f573388d092 = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.VaultRootLabel> (new VaultRootLabel[] { default(VaultRootLabel) });

				return c92a0c9932b1f4be2be382f573388d092;
			}
		}
		[Export ("availableForbiddenPasswordsUsages")]
		NSArray availableForbiddenPasswordsUsages {
			get {
				if(c4f80ecc443d07bbc4108cc826b20b0a5 == null)
					c4f80ecc443d07bbc4108cc826b20b0a5 = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ForbiddenPasswordUsage> (new ForbiddenPasswordUsage[] { ForbiddenPasswordUsage.UserSpecified });

				return c4f80ecc443d07bbc4108cc826b20b0a5;
			}
		}
		[Export ("availablePasswordStrengthMethods")]
		NSArray availablePasswordStrengthMethods {
			get {
				if(cc7c337884d11e95ef91650f65dd4a614 == null)
					cc7c337884d11e95ef91650f65dd4a614 = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.PasswordStrengthCalculator> (new Daldevel.RemoteDesktopManager.PasswordStrengthCalculator[] { Daldevel.RemoteDesktopManager.PasswordStrengthCalculator.None});

				return cc7c337884d11e95ef91650f65dd4a614;
			}
		}
		[Export ("availableUserLicenseType")]
		NSArray availableUserLicenceType {
			get {
				if(cd9bb21b96d3a95f00cb4242858820fc7 == null)
					cd9bb21b96d3a95f00cb4242858820fc7 = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.UserLicenceTypeMode> ();

				return cd9bb21b96d3a95f00cb4242858820fc7;
			}
		}
		[Export ("availableUserType")]
		NSArray availableUserType {
			get {
				if(c0fea4b8502a0845a10a2d364b786cb96 == null)
					c0fea4b8502a0845a10a2d364b786cb96 = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.UserType> ();

				return c0fea4b8502a0845a10a2d364b786cb96;
			}
		}
		[Export ("availableVerificationMode")]
		NSArray availableVerificationMode {
			get {
				if(ce66e8475ad2120ce91bcef4cc031c809 == null)
					ce66e8475ad2120ce91bcef4cc031c809 = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ForbiddenPasswordVerificationMode> ();

				return ce66e8475ad2120ce91bcef4cc031c809;
			}
		}
		[Export ("selectedDataEntryMode")]
		EnumValueModel selectedDataEntryMode {
			get => availableDataEntryMode.ToManagedArray<EnumValueModel> ().FirstOrDefault (v => v.Value == (int)DataSourceSettings.AddEntryMode);
			set {
				WillChangeValue ("selectedDataEntryMode");

				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.AddEntryMode), value.Value))
					DataSourceSettings.AddEntryMode = (Daldevel.RemoteDesktopManager.AddEntryMode)0;
				else
					DataSourceSettings.AddEntryMode = (Daldevel.RemoteDesktopManager.AddEntryMode)value.Value;

				DidChangeValue ("selectedDataEntryMode");
			}
		}
		[Export ("selectedForbiddenPasswordUsage")]
		EnumValueModel selectedForbiddenPasswordUsage {
			set {
				WillChangeValue ("selectedForbiddenPasswordUsage");

				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.ForbiddenPasswordUsage), value.Value))
					DataSourceSettings.ForbiddenPasswordUsage = (Daldevel.RemoteDesktopManager.ForbiddenPasswordUsage)0;
				else
					DataSourceSettings.ForbiddenPasswordUsage = (Daldevel.RemoteDesktopManager.ForbiddenPasswordUsage)value.Value;

				DidChangeValue ("selectedForbiddenPasswordUsage");
			}
		}
		[Export ("selectedOfflineMode")]
		EnumValueModel selectedOfflineMode {
			set {
				WillChangeValue ("selectedOfflineMode");

				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.OfflineMode), value.Value))
					UserInfoTemplate.CustomSecurity.OfflineMode = (Daldevel.RemoteDesktopManager.OfflineMode)3;
				else
					UserInfoTemplate.CustomSecurity.OfflineMode = (Daldevel.RemoteDesktopManager.OfflineMode)value.Value;

				DidChangeValue ("selectedOfflineMode");
			}
		}
		[Export ("selectedPasswordStrengthMethod")]
		EnumValueModel selectedPasswordStrengthMethod {
			get => availablePasswordStrengthMethods.ToManagedArray<EnumValueModel> ().FirstOrDefault (v => v.Value == (int)DataSourceSettings.PasswordStrengthMethod);
			set {
				WillChangeValue ("selectedPasswordStrengthMethod");

				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.PasswordStrengthCalculator), value.Value))
					DataSourceSettings.PasswordStrengthMethod = (Daldevel.RemoteDesktopManager.PasswordStrengthCalculator)0;
				else
					DataSourceSettings.PasswordStrengthMethod = (Daldevel.RemoteDesktopManager.PasswordStrengthCalculator)value.Value;

				DidChangeValue ("selectedPasswordStrengthMethod");
			}
		}
		[Export ("selectedSubConnectionOption")]
		EnumValueModel selectedSubConnectionOption {
			get => AvailableSubConnectionOptions.ToManagedArray<EnumValueModel> ().FirstOrDefault (v => v.Value == (int)DataSourceSettings.AllowSubConnection);
			set {
				WillChangeValue ("selectedSubConnectionOption");

				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.DefaultBoolean), value.Value))
					DataSourceSettings.AllowSubConnection = (Daldevel.RemoteDesktopManager.DefaultBoolean)0;
				else
					DataSourceSettings.AllowSubConnection = (Daldevel.RemoteDesktopManager.DefaultBoolean)value.Value;

				DidChangeValue ("selectedSubConnectionOption");
			}
		}
		[Export ("selectedUserLicenseType")]
		EnumValueModel selectedUserLicenseType {
			set {
				WillChangeValue ("selectedUserLicenseType");

				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.UserLicenceTypeMode), value.Value))
					UserInfoTemplate.UserLicenceType = (Daldevel.RemoteDesktopManager.UserLicenceTypeMode)0;
				else
					UserInfoTemplate.UserLicenceType = (Daldevel.RemoteDesktopManager.UserLicenceTypeMode)value.Value;

				DidChangeValue ("selectedUserLicenseType");
			}
		}
		[Export ("selectedVerificationMode")]
		EnumValueModel selectedVerificationMode {
			set {
				WillChangeValue ("selectedVerificationMode");

				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.ForbiddenPasswordVerificationMode), value.Value))
					DataSourceSettings.ForbiddenPasswordsVerificationMode = (Daldevel.RemoteDesktopManager.ForbiddenPasswordVerificationMode)1;
				else
					DataSourceSettings.ForbiddenPasswordsVerificationMode = (Daldevel.RemoteDesktopManager.ForbiddenPasswordVerificationMode)value.Value;

				DidChangeValue ("selectedVerificationMode");
			}
		}

        Boolean hasDefaultPwTemplate(EnumValueModel val)
        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.DefaultVaultRootLabel;
        }

        Boolean hasAppOfflineMode(EnumValueModel val)
        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.OfflineMode;
        }

        Boolean hasComplexityUsages(EnumValueModel val)
        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.PasswordComplexityUsage;
        }

        Boolean hasCustomUserPwused(EnumValueModel val)
        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordPwnedUsage;
        }

        Boolean hasCustomUserPwTempUsed(EnumValueModel val)
        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordTemplateUsage;
        }

        Boolean hasDefaultPwTemplate(PasswordConfigurationModel val)
        {
            return val.ID == DefaultPasswordTemplate;
        }

        Boolean hasPwUsed(EnumValueModel val)
        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.PasswordPwnedUsage;
        }

        Boolean hasDateTimeUsages(EnumValueModel val)
        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageDays;
        }

        Boolean hasTimeUsages(EnumValueModel val)

        {
            return val.Value == (Int32)c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageHours;
        }

		Boolean hasTimeZoneInfo (TimeZoneInfoModel val)
		{
			return val.info.Id == DataSourceSettings.SelectedTimeZone.Id;
		}

        Boolean hasSelectedUserType (EnumValueModel val)
        {
            return val.Value == (Int32)UserInfoTemplate.UserType;
        }

		Boolean hasSelectedDataEntryMode (EnumValueModel val)
		{
			return val.Value == (Int32)DataSourceSettings.AddEntryMode;
		}

		Boolean hasSelectedForbiddenPasswordUsage (EnumValueModel val)
		{
			return val.Value == (Int32)DataSourceSettings.ForbiddenPasswordUsage;
		}

		Boolean hasSelectedOfflineMode (EnumValueModel val)
		{
			return val.Value == (Int32)UserInfoTemplate.CustomSecurity.OfflineMode;
		}

		Boolean hasSelectedPasswordStrengthMethod (EnumValueModel val)
		{
			return val.Value == (Int32)DataSourceSettings.PasswordStrengthMethod;
		}

		Boolean hasSelectedSubConnectionOption (EnumValueModel val)
		{
			return val.Value == (Int32)DataSourceSettings.AllowSubConnection;
		}

		Boolean hasSelectedUserLicenceType (EnumValueModel val)
		{
			return val.Value == (Int32)UserInfoTemplate.UserLicenceType;
		}

		Boolean hasSelectedVerificationMode (EnumValueModel val)
		{
			return val.Value == (Int32)DataSourceSettings.ForbiddenPasswordsVerificationMode;
		}
	}
}
