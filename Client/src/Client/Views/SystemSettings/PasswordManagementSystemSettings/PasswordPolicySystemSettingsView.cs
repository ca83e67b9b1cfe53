/*
 * Edits a data source's password policy: a set of allow and disable flags, a password history
 * count and a strength calculator. The constructor loads the editable settings into the widgets
 * and then runs SetControlStates. That method ties the macro checkbox's sensitivity to the
 * "password variable for all entries" box, and the toggle handler runs it again on each change.
 * Save writes the widget state back, inverting the one flag that the settings store as "disable".
 * A separate button opens a modal window for passwords used by external systems.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using Client.Properties;
using Client.Windows;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
    public class PasswordPolicySystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// The combo box model keeps the enum value in column 1.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly SpinButton sbPasswordHistory;
        [Builder.Object]
        private readonly CheckButton chkDisableSharedPassword;
        [Builder.Object]
        private readonly CheckButton chkDisableToolPassword;
        [Builder.Object]
        private readonly CheckButton chkDisableUserSpecificSettingsPassword;
        [Builder.Object]
        private readonly CheckButton chkAllowPasswordVariableForAllEntries;
        [Builder.Object]
        private readonly CheckButton chkAllowPasswordVariableInMacros;
        [Builder.Object]
        private readonly CheckButton chkAllowRevealPasswordForAdminAndAuthorizedUsers;
        [Builder.Object]
        private readonly CheckButton chkAllowClipboardPassword;
        [Builder.Object]
        private readonly CheckButton chkAllowDatasourceUsernameVariable;
        [Builder.Object]
        private readonly CheckButton chkAllowDatasourceDomainVariable;
        [Builder.Object]
        private readonly CheckButton chkAllowDatasourcePasswordVariable;
        [Builder.Object]
        private readonly ComboBox cbPasswordStrengthCalculator;
        [Builder.Object]
        private readonly Button butAllowPasswordForExternalSystem;

        private readonly BaseConnectionDataSource dataSource;

        public PasswordPolicySystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private PasswordPolicySystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(PasswordPolicySystemSettingsView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            LoadSettings(Engine.DataSource);
            // This runs after LoadSettings so that sensitivity reflects the loaded value of the
            // all-entries checkbox.
            SetControlStates();
        }

        /// <summary>
        /// When no row is active this falls back to Entropy.
        /// </summary>
        private PasswordStrengthCalculator CurrentPasswordStrengthCalculator =>
            this.cbPasswordStrengthCalculator.GetActiveIter(out TreeIter selectedIter) ? (PasswordStrengthCalculator)this.cbPasswordStrengthCalculator.Model.GetValue(selectedIter, COMBOBOX_COLUMN_VALUE) : PasswordStrengthCalculator.Entropy;

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.DisableSharedPassword = this.chkDisableSharedPassword.Active;
            // The checkbox shows "allow" while the setting stores "disable", so the value is
            // inverted here and again on load.
            dataSourceSettings.DisablePasswordVariable = !this.chkAllowPasswordVariableForAllEntries.Active;
            dataSourceSettings.DisableToolPassword = this.chkDisableToolPassword.Active;
            dataSourceSettings.DisableUserSpecificSettingsPassword = this.chkDisableUserSpecificSettingsPassword.Active;
            dataSourceSettings.AllowDatasourceUsernameVariable = this.chkAllowDatasourceUsernameVariable.Active;
            dataSourceSettings.AllowDatasourceDomainVariable = this.chkAllowDatasourceDomainVariable.Active;
            dataSourceSettings.AllowDatasourcePasswordVariable = this.chkAllowDatasourcePasswordVariable.Active;
            dataSourceSettings.AllowRevealPassword = this.chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active;
            dataSourceSettings.AllowClipboardPassword = this.chkAllowClipboardPassword.Active;
            // This is true only when both boxes are checked. With macros checked and all-entries
            // unchecked it saves false, because the macro box is only desensitized and keeps its
            // check mark.
            dataSourceSettings.AllowSendKeyPassword = this.chkAllowPasswordVariableInMacros.Active && this.chkAllowPasswordVariableForAllEntries.Active;
            // The range of accepted values comes from the spin button's builder definition.
            dataSourceSettings.PasswordHistory = this.sbPasswordHistory.ValueAsInt;
            dataSourceSettings.PasswordStrengthMethod = this.CurrentPasswordStrengthCalculator;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            this.chkDisableSharedPassword.Active = dataSourceSettings.DisableSharedPassword;
            // This is the inverse of the mapping in Save.
            this.chkAllowPasswordVariableForAllEntries.Active = !dataSourceSettings.DisablePasswordVariable;
            this.chkDisableToolPassword.Active = dataSourceSettings.DisableToolPassword;
            this.chkDisableUserSpecificSettingsPassword.Active = dataSourceSettings.DisableUserSpecificSettingsPassword;
            this.chkAllowDatasourceUsernameVariable.Active = dataSourceSettings.AllowDatasourceUsernameVariable;
            this.chkAllowDatasourceDomainVariable.Active = dataSourceSettings.AllowDatasourceDomainVariable;
            this.chkAllowDatasourcePasswordVariable.Active = dataSourceSettings.AllowDatasourcePasswordVariable;
            this.chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active = dataSourceSettings.AllowRevealPassword;
            this.chkAllowClipboardPassword.Active = dataSourceSettings.AllowClipboardPassword;
            // The value is loaded as stored, so the box can appear checked while insensitive; Save
            // masks it with the all-entries box.
            this.chkAllowPasswordVariableInMacros.Active = dataSourceSettings.AllowSendKeyPassword;
            // The deprecated calculator is left out of the choices. If no row ends up active,
            // CurrentPasswordStrengthCalculator saves Entropy.
            WidgetUtils.PopulateLocalized<PasswordStrengthCalculator>(this.cbPasswordStrengthCalculator, value => value == dataSourceSettings.PasswordStrengthMethod, new[] { PasswordStrengthCalculator.deprecated });
            this.sbPasswordHistory.Value = dataSourceSettings.PasswordHistory;

            // The chained assignment shows the three data-source variable checkboxes only for RDMS
            // or LocalSettings data sources. Hidden boxes still load and save their values.
            this.chkAllowDatasourceDomainVariable.Visible =
            this.chkAllowDatasourcePasswordVariable.Visible =
            this.chkAllowDatasourceUsernameVariable.Visible = dataSource.DataSourceType == DataSourceType.RDMS || dataSource.DataSourceType == DataSourceType.LocalSettings;
        }

        /// <summary>
        /// The macro option can be changed only while password variables are allowed for all
        /// entries.
        /// </summary>
        private void SetControlStates()
        {
            this.chkAllowPasswordVariableInMacros.Sensitive = this.chkAllowPasswordVariableForAllEntries.Active;
        }

        private void OnAllowPasswordVariableForAllEntries(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnAllowPasswordForExternalSystem(object sender, EventArgs args)
        {
            // The window gets the engine directly and is disposed after it returns, and nothing it
            // edits passes through this view's Save.
            using (ConnectionUnsafePasswordWindow window = new ConnectionUnsafePasswordWindow(this.Engine))
                window.Run();
        }
    }
}
