/*
 * Edits the data source's password policy: history length, which kinds of stored passwords are
 * disabled, which password and data source variables are allowed, reveal and clipboard
 * permissions, and the strength calculator. The constructor copies the edit settings into the
 * widgets and then sets the dependent control states. Save maps each widget back onto a settings
 * object, inverting one flag and combining two others. The data source is kept for a button that
 * opens a separate window for external-system passwords, which does not feed into Save.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;
using Client.Helpers;
using Client.Windows;
using PasswordStrengthCalculator = Daldevel.RemoteDesktopManager.PasswordStrengthCalculator;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
    public class PasswordPolicySystemSettingsView : BaseSystemSettingsView
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;

        // View

        // Password Settings Frame

        // Password Settings Frame - Password Management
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

        // Password Settings Frame - Password Checker
        [Builder.Object]
        private readonly ComboBox cbPasswordStrengthCalculator;

        // Password Settings Frame - Password Management - Selected Datasource Passwords
        [Builder.Object]
        private readonly Button butAllowPasswordForExternalSystem;

        /// <summary>
        /// Kept after construction only for OnAllowPasswordForExternalSystem, which passes it to
        /// the window it opens.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;

        public PasswordPolicySystemSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// SetControlStates runs after LoadSettings so that the macro checkbox's sensitivity
        /// matches the loaded variable setting.
        /// </summary>
        private PasswordPolicySystemSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("PasswordPolicySystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.dataSource = dataSource;
            LoadSettings(dataSource);
            SetControlStates();
        }

        private PasswordStrengthCalculator CurrentPasswordStrengthCalculator
        {
            get
            {
                if (this.cbPasswordStrengthCalculator.GetActiveIter(out TreeIter treeIter))
                {
                    return (PasswordStrengthCalculator)this.cbPasswordStrengthCalculator.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
                }

                // Fallback when no row is active. None is passed as excluded when the combo is
                // filled, so the fallback is an actual calculator.
                return PasswordStrengthCalculator.ZXCVBN;
            }
        }

        // Interface

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            // Password Management
            dataSourceSettings.DisableSharedPassword = this.chkDisableSharedPassword.Active;
            // The checkbox reads as "allow" while the setting is stored as "disable", so the value
            // is inverted here and again on load.
            dataSourceSettings.DisablePasswordVariable = !this.chkAllowPasswordVariableForAllEntries.Active;
            dataSourceSettings.DisableToolPassword = this.chkDisableToolPassword.Active;
            dataSourceSettings.DisableUserSpecificSettingsPassword = this.chkDisableUserSpecificSettingsPassword.Active;
            dataSourceSettings.AllowDatasourceUsernameVariable = this.chkAllowDatasourceUsernameVariable.Active;
            dataSourceSettings.AllowDatasourceDomainVariable = this.chkAllowDatasourceDomainVariable.Active;
            dataSourceSettings.AllowDatasourcePasswordVariable = this.chkAllowDatasourcePasswordVariable.Active;
            dataSourceSettings.AllowRevealPassword = this.chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active;
            dataSourceSettings.AllowClipboardPassword = this.chkAllowClipboardPassword.Active;
            // Macro use needs both boxes. The macro box keeps its checked state while it is
            // insensitive, so macros checked with all-entries unchecked stores false.
            dataSourceSettings.AllowSendKeyPassword = this.chkAllowPasswordVariableInMacros.Active && this.chkAllowPasswordVariableForAllEntries.Active;
            dataSourceSettings.PasswordHistory = this.sbPasswordHistory.ValueAsInt;
            dataSourceSettings.PasswordStrengthMethod = this.CurrentPasswordStrengthCalculator;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var myDataSourceSettings = dataSource.GetEditDataSourceSettings();

            // Password Management
            this.chkDisableSharedPassword.Active = myDataSourceSettings.DisableSharedPassword;
            this.chkAllowPasswordVariableForAllEntries.Active = !myDataSourceSettings.DisablePasswordVariable;
            this.chkDisableToolPassword.Active = myDataSourceSettings.DisableToolPassword;
            this.chkDisableUserSpecificSettingsPassword.Active = myDataSourceSettings.DisableUserSpecificSettingsPassword;
            this.chkAllowDatasourceUsernameVariable.Active = myDataSourceSettings.AllowDatasourceUsernameVariable;
            this.chkAllowDatasourceDomainVariable.Active = myDataSourceSettings.AllowDatasourceDomainVariable;
            this.chkAllowDatasourcePasswordVariable.Active = myDataSourceSettings.AllowDatasourcePasswordVariable;
            this.chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active = myDataSourceSettings.AllowRevealPassword;
            this.chkAllowClipboardPassword.Active = myDataSourceSettings.AllowClipboardPassword;
            this.chkAllowPasswordVariableInMacros.Active = myDataSourceSettings.AllowSendKeyPassword;
            // The lambda marks the calculator equal to the stored method. Because None is
            // excluded, a stored None matches none of the offered rows.
            this.cbPasswordStrengthCalculator.PopulateLocalized(value => value == myDataSourceSettings.PasswordStrengthMethod, excludedValues: new[] { PasswordStrengthCalculator.None });
            this.sbPasswordHistory.Value = myDataSourceSettings.PasswordHistory;

            // The three data source variable checkboxes are shown only for EncryptionFile and File
            // data sources. Hidden ones are still loaded and saved with their values.
            this.chkAllowDatasourceUsernameVariable.Visible = this.chkAllowDatasourceDomainVariable.Visible = this.chkAllowDatasourcePasswordVariable.Visible = dataSource.DataSourceType == DataSourceType.EncryptionFile || dataSource.DataSourceType == DataSourceType.File;
        }

        /// <summary>
        /// Makes the macro checkbox insensitive while the password variable is not allowed for all
        /// entries. It is called from the constructor and from
        /// OnAllowPasswordVariableForAllEntries.
        /// </summary>
        private void SetControlStates()
        {
            this.chkAllowPasswordVariableInMacros.Sensitive = this.chkAllowPasswordVariableForAllEntries.Active;
        }

        // Events

        private void OnAllowPasswordVariableForAllEntries(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Opens the external-system password window for this data source and disposes it as soon
        /// as Run returns. Nothing done here reaches Save.
        /// </summary>
        private void OnAllowPasswordForExternalSystem(object sender, System.EventArgs args)
        {
            var myConnectionUnsafePaswordWindows = new ConnectionUnsafePasswordWindow(this.dataSource);
            myConnectionUnsafePaswordWindows.Run();
            myConnectionUnsafePaswordWindows.Dispose();
        }
    }
}
