/*
 * Shows and edits the password policy settings of one data source. LoadSettings copies the
 * editable settings into the checkboxes, the spin button and the strength combo box, and Save
 * writes each control back into the DataSourceSettings object it is given. The "allow password
 * variable for all entries" checkbox drives the macros checkbox: SetControlStates greys the macros
 * box out while it is unchecked, and Save records send-key permission only when both are checked.
 * A separate handler opens a modal window for the connection manager's current data source and
 * saves nothing itself.
 */
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Utils;
using Builder = Gtk.Builder;
using PasswordStrengthCalculator = Daldevel.RemoteDesktopManager.PasswordStrengthCalculator;

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    /// <summary>
    /// Settings page for password policy: password history, clipboard and reveal permissions,
    /// password variables and the strength calculator.
    /// </summary>
    public class PasswordPolicyDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        /// <summary>
        /// Model column read by CurrentPasswordStrengthCalculator; the object found there is
        /// unboxed straight to PasswordStrengthCalculator.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Fields marked Builder.Object are filled by builder.Autoconnect in the constructor, so
        /// they stay null until that call returns.
        /// </summary>
        [Builder.Object] private readonly Gtk.SpinButton sbPasswordHistory;
        [Builder.Object] private readonly Gtk.CheckButton chkDisableSharedPassword;
        [Builder.Object] private readonly Gtk.CheckButton chkDisableToolPassword;
        [Builder.Object] private readonly Gtk.CheckButton chkDisableUserSpecificSettingsPassword;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowPasswordVariableForAllEntries;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowPasswordVariableInMacros;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowRevealPasswordForAdminAndAuthorizedUsers;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowClipboardPassword;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowDatasourceUsernameVariable;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowDatasourceDomainVariable;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowDatasourcePasswordVariable;
        [Builder.Object] private readonly Gtk.ComboBox cbPasswordStrengthCalculator;
        [Builder.Object] private readonly Gtk.Button butAllowPasswordForExternalSystem;

        /// <summary>
        /// Creating the builder here and passing it down lets the private constructor use one
        /// builder both for the base widget and for Autoconnect.
        /// </summary>
        public PasswordPolicyDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/DataSourceSettings/PasswordManagementDataSourceSettings/PasswordPolicyDataSourceSettingsView.cs"))
        {

        }

        /// <summary>
        /// The base class receives the builder's MainWidget, so the builder description must
        /// contain an object with that ID.
        /// </summary>
        private PasswordPolicyDataSourceSettingsView(BaseConnectionDataSource dataSource, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Must run before LoadSettings, which reads and writes the bound controls.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Settings are loaded before SetControlStates, because the macros checkbox's
            // sensitivity depends on the loaded "allow for all entries" state.
            LoadSettings(dataSource);
            SetControlStates();
        }

        private PasswordStrengthCalculator CurrentPasswordStrengthCalculator
        {
            get
            {
                // GetActiveIter returns false when no row is active. If column 1 held a value of
                // another type, the cast would throw InvalidCastException.
                if (cbPasswordStrengthCalculator.GetActiveIter(out var iter))
                    return (PasswordStrengthCalculator)cbPasswordStrengthCalculator.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                // Falls back to None when nothing is selected.
                return PasswordStrengthCalculator.None;
            }
        }

        /// <summary>
        /// Every value comes from the controls' current state, nothing is checked, and true is
        /// always returned.
        /// </summary>
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.DisableSharedPassword = chkDisableSharedPassword.Active;
            // The checkbox shows the inverse of the stored flag. LoadSettings applies the same
            // negation.
            dataSourceSettings.DisablePasswordVariable = !chkAllowPasswordVariableForAllEntries.Active;
            dataSourceSettings.DisableToolPassword = chkDisableToolPassword.Active;
            dataSourceSettings.DisableUserSpecificSettingsPassword = chkDisableUserSpecificSettingsPassword.Active;
            dataSourceSettings.AllowDatasourceUsernameVariable = chkAllowDatasourceUsernameVariable.Active;
            dataSourceSettings.AllowDatasourceDomainVariable = chkAllowDatasourceDomainVariable.Active;
            dataSourceSettings.AllowDatasourcePasswordVariable = chkAllowDatasourcePasswordVariable.Active;
            dataSourceSettings.AllowRevealPassword = chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active;
            dataSourceSettings.AllowClipboardPassword = chkAllowClipboardPassword.Active;
            // Send-key is saved as allowed only when both boxes are checked. If "all entries" is
            // unchecked, this stays false even though the macros box may still show as checked.
            dataSourceSettings.AllowSendKeyPassword = chkAllowPasswordVariableInMacros.Active && chkAllowPasswordVariableForAllEntries.Active;
            // ValueAsInt rounds the spin button's value to the nearest whole number.
            dataSourceSettings.PasswordHistory = sbPasswordHistory.ValueAsInt;
            dataSourceSettings.PasswordStrengthMethod = CurrentPasswordStrengthCalculator;
            return true;
        }

        /// <summary>
        /// Sets each setting that Save writes, so a later Save starts from the stored values rather
        /// than from control defaults.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var dataSourceSettings = dataSource.GetEditDataSourceSettings();

            chkDisableSharedPassword.Active = dataSourceSettings.DisableSharedPassword;
            chkAllowPasswordVariableForAllEntries.Active = !dataSourceSettings.DisablePasswordVariable;
            chkDisableToolPassword.Active = dataSourceSettings.DisableToolPassword;
            chkDisableUserSpecificSettingsPassword.Active = dataSourceSettings.DisableUserSpecificSettingsPassword;
            chkAllowDatasourceUsernameVariable.Active = dataSourceSettings.AllowDatasourceUsernameVariable;
            chkAllowDatasourceDomainVariable.Active = dataSourceSettings.AllowDatasourceDomainVariable;
            chkAllowDatasourcePasswordVariable.Active = dataSourceSettings.AllowDatasourcePasswordVariable;
            chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active = dataSourceSettings.AllowRevealPassword;
            chkAllowClipboardPassword.Active = dataSourceSettings.AllowClipboardPassword;
            // Loaded as stored even when password variables are disabled, so the box can show as
            // checked while SetControlStates greys it out.
            chkAllowPasswordVariableInMacros.Active = dataSourceSettings.AllowSendKeyPassword;

            // HaveIBeenPwned is passed in the values argument of PopulateLocalized.
            cbPasswordStrengthCalculator.PopulateLocalized(value => value == dataSourceSettings.PasswordStrengthMethod, excludedValues: new[] { PasswordStrengthCalculator.HaveIBeenPwned });
            // The stored integer becomes the spin button's value, which the adjustment from the
            // builder description may clamp to its range.
            sbPasswordHistory.Value = dataSourceSettings.PasswordHistory;

            // The three data source variable options are shown only for Database and
            // DaldevelServer data sources. Their values are saved whether or not they are shown.
            bool isAdvancedMode = dataSource.DataSourceType == DataSourceType.Database || dataSource.DataSourceType == DataSourceType.DaldevelServer;
            // The chained assignment gives all three checkboxes the same visibility.
            chkAllowDatasourceUsernameVariable.Visible = chkAllowDatasourceDomainVariable.Visible = chkAllowDatasourcePasswordVariable.Visible = isAdvancedMode;
        }

        /// <summary>
        /// Macros can only be enabled while password variables are allowed for all entries.
        /// </summary>
        private void SetControlStates()
        {
            // Sensitive only stops editing. The box keeps its Active value, which is why Save also
            // checks the all-entries box.
            chkAllowPasswordVariableInMacros.Sensitive = chkAllowPasswordVariableForAllEntries.Active;
        }

        /// <summary>
        /// Re-applies SetControlStates when raised, so the macros box follows the all-entries box.
        /// </summary>
        private void OnAllowPasswordVariableForAllEntries(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        private void OnAllowPasswordForExternalSystem(object sender, System.EventArgs args)
        {
            // Uses ConnectionManager.DataSource, the manager's current data source, not the one
            // passed to the constructor.
            var form = new ConnectionUnsafePasswordWindow(Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource);
            // Run blocks until the window closes. Its response is ignored, and Destroy then frees
            // the window.
            form.Run();
            form.Destroy();
        }
    }
}
