using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// The entry's password complexity as the security editors show it: the usage as a list choice, and the
	/// complexity its ID names.
	/// </summary>
	public partial class SecurityConnectionModel
	{
		private NSArray _availablePasswordComplexityUsages;

		[Export("availablePasswordComplexityUsages")]
		public NSArray AvailablePasswordComplexityUsages => _availablePasswordComplexityUsages ??= UIHelper.GetEnumValues<PasswordComplexityUsage>();

		/// <summary>The choice of AvailablePasswordComplexityUsages that holds the usage override; an unknown or null choice stores Default.</summary>
		[Export("passwordComplexityUsageValue")]
		public EnumValueModel PasswordComplexityUsageValue
		{
			get => AvailablePasswordComplexityUsages.ToManagedArray<EnumValueModel>().FirstOrDefault(value => value.Value == (int)_securityConnection.PasswordComplexityUsageOverride);
			set
			{
				WillChangeValue("passwordComplexityUsageValue");
				_securityConnection.PasswordComplexityUsageOverride = value == null || !Enum.IsDefined(typeof(PasswordComplexityUsage), value.Value) ? PasswordComplexityUsage.Default : (PasswordComplexityUsage)value.Value;
				DidChangeValue("passwordComplexityUsageValue");
				OnPropertyChanged("PasswordComplexityUsageValue");
			}
		}

		/// <summary>The validation override as a choice of the PasswordComplexityValidation values.</summary>
		public EnumValueModel PasswordComplexityValidationValue => UIHelper.GetEnumValues<PasswordComplexityValidation>().ToManagedArray<EnumValueModel>().FirstOrDefault(value => value.Value == (int)_securityConnection.PasswordComplexityValidationOverride);

		/// <summary>
		/// The complexity the entry's ID names (null for none or an unknown template); a custom one carries the
		/// entry's own minimums.
		/// </summary>
		public PasswordComplexity GetPasswordComplexity()
		{
			var complexity = PasswordComplexityManager.GetPasswordComplexity(PasswordComplexityId);

			if (complexity != null && PasswordComplexityManager.IsPasswordComplexityCustom(PasswordComplexityId))
			{
				complexity.MinimumLengthCount = PasswordComplexityCustomMinimumLength;
				complexity.MinimumLowerCaseCount = PasswordComplexityCustomMinimumLowerCase;
				complexity.MinimumNumericCount = PasswordComplexityCustomMinimumNumeric;
				complexity.MinimumSymbolCount = PasswordComplexityCustomMinimumSymbol;
				complexity.MinimumUpperCaseCount = PasswordComplexityCustomMinimumUpperCase;
			}

			return complexity;
		}
	}
}
