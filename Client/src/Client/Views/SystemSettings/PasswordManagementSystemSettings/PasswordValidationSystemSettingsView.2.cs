/*
 * Edits three password validation policies of a data source: forbidden passwords, complexity and
 * pwned-password checking. Each policy is set through one combo whose rows carry an enum value in
 * column 1. The constructor wires the widgets, and LoadSettings fills the combos with the stored
 * values preselected. Save copies the three selections back into the given settings.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Gtk;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
    public class PasswordValidationSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Index of the model column that holds each row's enum value.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Objects

        [Builder.Object]
        private readonly ComboBox cbForbiddenPasswordUsage;
        [Builder.Object]
        private readonly ComboBox cbPasswordComplexityUsage;
        [Builder.Object]
        private readonly ComboBox cbPasswordPwnedUsage;

        #endregion
        
        /// <summary>
        /// Autoconnect must run first, because the combo fields stay null until it fills them from
        /// the builder.
        /// </summary>
        private PasswordValidationSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("PasswordValidationSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadSettings(dataSource);
        }
        
        public PasswordValidationSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/SystemSettings/PasswordManagementSystemSettings/PasswordValidationSystemSettingsView.cs"))
        { }
        
        /// <summary>
        /// Each getter returns the active row's value, or a fixed fallback when no row is active:
        /// UserDefined here, then Default and UserDefined in the next two getters.
        /// </summary>
        private ForbiddenPasswordUsage CurrentForbiddenPasswordUsage
        {
            get
            {
                if (cbForbiddenPasswordUsage.GetActiveIter(out var iter))
                {
                    return (ForbiddenPasswordUsage)cbForbiddenPasswordUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                
                return ForbiddenPasswordUsage.UserDefined;
            }
        }
        
        private PasswordComplexityUsage CurrentPasswordComplexityUsage
        {
            get
            {
                if (cbPasswordComplexityUsage.GetActiveIter(out var iter))
                {
                    return (PasswordComplexityUsage)cbPasswordComplexityUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                
                return PasswordComplexityUsage.Default;
            }
        }
        
        private PasswordPwnedUsage CurrentPasswordPwnedUsage
        {
            get
            {
                if (cbPasswordPwnedUsage.GetActiveIter(out var iter))
                {
                    return (PasswordPwnedUsage)cbPasswordPwnedUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                
                return PasswordPwnedUsage.UserDefined;
            }
        }
        
        /// <summary>
        /// Copies the three selections into the settings and always returns true; an unselected
        /// combo writes its getter's fallback.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForbiddenPasswordUsage = CurrentForbiddenPasswordUsage;
            dataSourceSettings.PasswordComplexityUsage = CurrentPasswordComplexityUsage;
            dataSourceSettings.PasswordPwnedUsage = CurrentPasswordPwnedUsage;

            return true;
        }

        /// <summary>
        /// Reads the edit copy of the data source settings and populates each combo, preselecting
        /// the row whose value equals the stored one.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            WidgetUtils.PopulateLocalized(cbForbiddenPasswordUsage, (value) => value == dataSourceSettings.ForbiddenPasswordUsage, new[] { ForbiddenPasswordUsage.Custom }, null);
            WidgetUtils.PopulateLocalized(cbPasswordComplexityUsage,  (value) => value == dataSourceSettings.PasswordComplexityUsage, new[] { PasswordComplexityUsage.Default, PasswordComplexityUsage.RDM }, null);

            // The array passed for pwned usage depends on the data source's security support flag:
            // Inherit is added to it only when that flag is not set.
            if (dataSource != null && dataSource.Security.IsPasswordPwnedUsageRequiredSupported)
            {
                WidgetUtils.PopulateLocalized(cbPasswordPwnedUsage, (value) => value == dataSourceSettings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.Custom }, null);
            }
            else
            {
                WidgetUtils.PopulateLocalized(cbPasswordPwnedUsage, (value) => value == dataSourceSettings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.Custom, PasswordPwnedUsage.Inherit }, null);
            }
        }
    }
}
