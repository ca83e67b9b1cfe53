using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Scaffolds
{
    /// <summary>
    /// The password validation page's three checks, as the Linux program's page has them: forbidden passwords, password
    /// complexity (templates) and breached (pwned) passwords. Each pop-up shows the check's text as its title and selects
    /// the check's value as its tag.
    /// </summary>
    public partial class DataSourceSettingsModel
    {
        [Export("PasswordValidationType")]
        public string PasswordValidationType => EnumText<ForbiddenPasswordUsage>(PasswordValidationTypeIndex);

        [Export("PasswordValidationTypeIndex")]
        public int PasswordValidationTypeIndex
        {
            get { return (int)(dataSourceSettings?.ForbiddenPasswordUsage ?? default); }
            set
            {
                this.WillChangeValue("PasswordValidationTypeIndex");
                this.WillChangeValue("PasswordValidationType");
                dataSourceSettings.ForbiddenPasswordUsage = (ForbiddenPasswordUsage)value;
                this.DidChangeValue("PasswordValidationType");
                this.DidChangeValue("PasswordValidationTypeIndex");
                this.OnPropertyChanged("PasswordValidationTypeIndex");
            }
        }

        [Export("PasswordValidationTemplateEntryType")]
        public string PasswordValidationTemplateEntryType => EnumText<PasswordComplexityUsage>(PasswordValidationTemplateEntryTypeIndex);

        [Export("PasswordValidationTemplateEntryTypeIndex")]
        public int PasswordValidationTemplateEntryTypeIndex
        {
            get { return (int)(dataSourceSettings?.PasswordComplexityUsage ?? default); }
            set
            {
                this.WillChangeValue("PasswordValidationTemplateEntryTypeIndex");
                this.WillChangeValue("PasswordValidationTemplateEntryType");
                dataSourceSettings.PasswordComplexityUsage = (PasswordComplexityUsage)value;
                this.DidChangeValue("PasswordValidationTemplateEntryType");
                this.DidChangeValue("PasswordValidationTemplateEntryTypeIndex");
                this.OnPropertyChanged("PasswordValidationTemplateEntryTypeIndex");
            }
        }

        [Export("IgnorePwned")]
        public string IgnorePwned => EnumText<PasswordPwnedUsage>(IgnorePwnedIndex);

        [Export("IgnorePwnedIndex")]
        public int IgnorePwnedIndex
        {
            get { return (int)(dataSourceSettings?.PasswordPwnedUsage ?? default); }
            set
            {
                this.WillChangeValue("IgnorePwnedIndex");
                this.WillChangeValue("IgnorePwned");
                dataSourceSettings.PasswordPwnedUsage = (PasswordPwnedUsage)value;
                this.DidChangeValue("IgnorePwned");
                this.DidChangeValue("IgnorePwnedIndex");
                this.OnPropertyChanged("IgnorePwnedIndex");
            }
        }

        /// <summary>The text the enum's value is shown with.</summary>
        private static string EnumText<T>(int value) where T : struct, IConvertible
        {
            return UIHelper.GetEnumValues<T>().ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == value)?.Text;
        }
    }
}
