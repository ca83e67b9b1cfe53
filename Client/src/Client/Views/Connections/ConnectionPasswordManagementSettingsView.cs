/*
 * Edits and checks the password policy of one connection in a GTK page: which complexity template
 * applies, whether complexity is enforced, and whether a pwned-password lookup runs. LoadSettings
 * fills the combo boxes from the connection's Security values and the data source settings,
 * attaches the change handlers and then runs them once so that labels and controls match the
 * stored choice. The Current* properties read the combos back and fall back to data source
 * settings for "default" rows. On save, the settings go into a clone first, and the resolved
 * password is checked for forbidden, complexity and pwned rules in that order. Only when every
 * check passes are the settings written into the real connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using RemoteDesktopManager.AddOn;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Connections
{
    /// <summary>
    /// The custom-count checkboxes and spin buttons form a small complexity editor, and the lower
    /// bound of the length adjustment follows the sum of the other enabled counts. The
    /// inherited-mode combos only matter for connections whose IsChildLegacy is set.
    /// </summary>
    public class ConnectionPasswordManagementSettingsView : BaseConnectionSettingsView
    {
        #region Columns enum

        /// <summary>
        /// The rows added in this class are appended as (name, value), so column 1 holds the
        /// PasswordComplexity, PasswordConfiguration or enum value that the code casts back.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Properties

        /// <summary>
        /// True while a complexity is being pushed into the controls. SetLengthAdjustment returns
        /// early while it is set, so toggles fired by half-updated counts do not move the length
        /// lower bound.
        /// </summary>
        private bool ignoreMinimumLength;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Adjustment for the length setting. SetLengthAdjustment raises its Lower to the sum of
        /// the enabled class minimums, and the load methods drop Lower to 0 first so that smaller
        /// stored values are not clamped upward.
        /// </summary>
        [Builder.Object]
        private readonly Adjustment adjustmentLength;
        
        /// <summary>
        /// Lists the data source configurations in Default or Custom generator mode. It is read and
        /// selected through CurrentTemplateList.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbTemplateList;
        [Builder.Object]
        private readonly ListStore storeTemplateList;

        /// <summary>
        /// Template choice rows are Default (empty ID), &lt;&lt;None&gt;&gt;,
        /// &lt;&lt;Inherited&gt;&gt; (not on the root), &lt;&lt;Custom&gt;&gt; and
        /// &lt;&lt;List&gt;&gt; when supported. The row's ID selects the branch taken in
        /// OnTemplateChange.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbTemplates;
        [Builder.Object]
        private readonly ListStore storeTemplates;

        /// <summary>
        /// Shown only for legacy child connections while &lt;&lt;Inherited&gt;&gt; is chosen, and
        /// read through CurrentComplexityInheritedMode.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbTemplatesInherited;
        [Builder.Object]
        private readonly ListStore storeTemplatesInherited;

        /// <summary>
        /// Shows the name of the template that the Default or Inherited choice resolves to, mapped
        /// by SetInheritedLabel.
        /// </summary>
        [Builder.Object]
        private readonly Label lblTemplates;

        /// <summary>
        /// Sensitive only for &lt;&lt;Custom&gt;&gt;. For the other choices it is left insensitive
        /// and only displays the counts of the resolved template.
        /// </summary>
        [Builder.Object]
        private readonly Grid gridTemplateCustom;

        /// <summary>
        /// Each checkbox enables its spin button, and an unchecked count is read back as 0 by
        /// CurrentPasswordComplexity.
        /// </summary>
        [Builder.Object]
        private readonly CheckButton chkMinimumLength;
        [Builder.Object]
        private readonly CheckButton chkMinimumLowercase;
        [Builder.Object]
        private readonly CheckButton chkMinimumUppercase;
        [Builder.Object]
        private readonly CheckButton chkMinimumNumeric;
        [Builder.Object]
        private readonly CheckButton chkMinimumSymbols;

        [Builder.Object]
        private readonly SpinButton spinMinimumLength;
        [Builder.Object]
        private readonly SpinButton spinMinimumLowercase;
        [Builder.Object]
        private readonly SpinButton spinMinimumUppercase;
        [Builder.Object]
        private readonly SpinButton spinMinimumNumeric;
        [Builder.Object]
        private readonly SpinButton spinMinimumSymbols;

        /// <summary>
        /// Enforcement level for complexity. OptionDefault defers to the data source setting, whose
        /// localized name OnComplexityChange writes into lblComplexity.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbComplexity;
        [Builder.Object]
        private readonly ListStore storeComplexity;

        /// <summary>
        /// Inherited-mode picker for the enforcement level, shown only for legacy child connections
        /// with InheritedMode selected.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbComplexityInherited;
        [Builder.Object]
        private readonly ListStore storeComplexityInherited;

        [Builder.Object]
        private readonly Label lblComplexity;

        /// <summary>
        /// Pwned-check level. The "always ignore" answer in the warning dialog switches this combo
        /// to Disabled.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbPwnedCheck;
        [Builder.Object]
        private readonly ListStore storePwnedCheck;

        [Builder.Object]
        private readonly Label lblPwnedCheck;

        /// <summary>
        /// Example: with the combo on OptionDefault, or with nothing selected, and the data source
        /// set to Warn, this returns Warn. InheritedMode is returned unchanged, and callers resolve
        /// it.
        /// </summary>
        private PasswordComplexityUsage CurrentUsage
        {
            get
            {
                return cbComplexity.GetActiveIter(out TreeIter iter) == false || (PasswordComplexityUsage)this.storeComplexity.GetValue(iter, COMBOBOX_COLUMN_VALUE) == PasswordComplexityUsage.OptionDefault
                    ? ConnectionManager.DataSourceSettings.PasswordComplexityUsage
                    : (PasswordComplexityUsage)this.storeComplexity.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Getter gives the selected configuration, or null when there is no selection. The setter
        /// walks the rows in order and selects the first one whose configuration equals the value
        /// under !=. It stops at the first row holding no configuration, and leaves the selection
        /// unchanged when nothing matches.
        /// </summary>
        private PasswordConfiguration CurrentTemplateList
        {
            get
            {
                if (cbTemplateList.GetActiveIter(out TreeIter iter))
                {
                    return cbTemplateList.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;
                }

                return null;
            }

            set
            {
                this.storeTemplateList.Foreach((model, path, iter) =>
                {
                    var template = model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;
                    if (template == null)
                    {
                        return true;
                    }

                    if (template != value)
                    {
                        return false;
                    }

                    cbTemplateList.SetActiveIter(iter);
                    return true;
                });
            }
        }

        /// <summary>
        /// The inherited-mode combo is consulted only for a legacy child connection whose effective
        /// usage is InheritedMode. In every other case the result is Inherit.
        /// </summary>
        private CredentialInheritedMode CurrentValidationInheritedMode
        {
            get
            {                
                return this.Connection != null && this.Connection.IsChildLegacy && CurrentUsage == PasswordComplexityUsage.InheritedMode && cbComplexityInherited.GetActiveIter(out TreeIter iter)
                        ? (CredentialInheritedMode)this.storeComplexityInherited.GetValue(iter, COMBOBOX_COLUMN_VALUE)
                        : CredentialInheritedMode.Inherit;
            }
        }

        /// <summary>
        /// Resolves in the same way as CurrentUsage: an empty selection or OptionDefault yields the
        /// data source's PasswordPwnedUsage. The setter selects the row holding the given value and
        /// keeps the current row if none does.
        /// </summary>
        private PasswordPwnedUsage CurrentPwnedUsage
        {
            get
            {
                return cbPwnedCheck.GetActiveIter(out TreeIter iter) == false ||  (PasswordPwnedUsage)this.storePwnedCheck.GetValue(iter, COMBOBOX_COLUMN_VALUE) == PasswordPwnedUsage.OptionDefault
                    ? ConnectionManager.DataSourceSettings.PasswordPwnedUsage
                    : (PasswordPwnedUsage)this.storePwnedCheck.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            set
            {
                this.storePwnedCheck.Foreach((model, path, iter) =>
                {
                    if ((PasswordPwnedUsage)model.GetValue(iter, COMBOBOX_COLUMN_VALUE) != value)
                    {
                        return false;
                    }

                    cbPwnedCheck.SetActiveIter(iter);
                    return true;
                });
            }
        }

        /// <summary>
        /// Each call builds a new copy of the selected row. For &lt;&lt;Custom&gt;&gt; the copy is
        /// filled from the controls. Example: length checked at 12 and symbols unchecked at 3 gives
        /// MinimumLengthCount 12 and MinimumSymbolCount 0.
        /// </summary>
        private PasswordComplexity CurrentPasswordComplexity
        {
            get
            {
                if (!cbTemplates.GetActiveIter(out TreeIter iter))
                {
                    return null;
                }

                var complexity = this.storeTemplates.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordComplexity;

                if (complexity == null)
                {
                    return null;
                }

                // clone the complexity before saving it in a plugin otherwise it would alter the configuration in RDM
                complexity = complexity.Clone();

                // The custom complexity also carries the enforcement level, derived from the
                // effective usage.
                if (PasswordComplexityManager.IsPasswordComplexityCustom(complexity.ID))
                {
                    complexity.MinimumLengthCount = chkMinimumLength.Active ? spinMinimumLength.ValueAsInt : 0;
                    complexity.MinimumLowerCaseCount = chkMinimumLowercase.Active ? spinMinimumLowercase.ValueAsInt : 0;
                    complexity.MinimumUpperCaseCount = chkMinimumUppercase.Active ? spinMinimumUppercase.ValueAsInt : 0;
                    complexity.MinimumNumericCount = chkMinimumNumeric.Active ? spinMinimumNumeric.ValueAsInt : 0;
                    complexity.MinimumSymbolCount = chkMinimumSymbols.Active ? spinMinimumSymbols.ValueAsInt : 0;

                    complexity.Validation = PasswordComplexityManager.ToComplexityValidation(CurrentUsage);
                }
                else
                {
                    // Default and List rows stand for a data source configuration, so their marker
                    // ID is swapped for the ID of the configuration selected in cbTemplateList, or
                    // for "" when none is selected.
                    var useDefaultTemplate = PasswordComplexityManager.IsPasswordComplexityList(complexity.ID) || PasswordComplexityManager.IsPasswordComplexityDefault(complexity.ID);

                    if (useDefaultTemplate)
                    {                        
                        complexity.ID = this.CurrentTemplateList?.ID ?? string.Empty;
                    }
                }

                return complexity;
            }
        }

        /// <summary>
        /// The inherited-mode combo is read only for a legacy child whose template is
        /// &lt;&lt;Inherited&gt;&gt;. The test evaluates CurrentPasswordComplexity, which builds a
        /// new copy each time.
        /// </summary>
        private CredentialInheritedMode CurrentComplexityInheritedMode
        {
            get
            {
                return this.Connection != null && this.Connection.IsChildLegacy &&
                       PasswordComplexityManager.IsPasswordComplexityInherited(this.CurrentPasswordComplexity.ID) && cbTemplatesInherited.GetActiveIter(out TreeIter iter)
                    ? (CredentialInheritedMode)this.storeTemplatesInherited.GetValue(iter, COMBOBOX_COLUMN_VALUE)
                    : CredentialInheritedMode.Inherit;
            }
        }

        #endregion

        /// <summary>
        /// LoadSettings runs at once and reads this.Connection.Security, so the connection must
        /// already carry its security settings.
        /// </summary>
        public ConnectionPasswordManagementSettingsView(Connection connection) : base(connection)
        {
            LoadSettings();
        }

        /// <summary>
        /// The page on the given engine, with the same setup as the connection form.
        /// </summary>
        public ConnectionPasswordManagementSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            LoadSettings();
        }

        #region Implementation

        /// <summary>
        /// Returns false to keep the page open when any check refuses the password.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Committing into a clone first lets validation see the edited settings while
            // connectionToSave stays untouched if a check fails.
            var clonedConnection = connectionToSave.Clone(true, true);
            this.CommitSettingsIntoConnection(clonedConnection);

            if (!ValidateSettings(clonedConnection))
            {
                return false;
            }

            // The second commit reads the combos again. Any change made by a validation dialog,
            // such as the pwned combo set to Disabled, is therefore saved as well.
            this.CommitSettingsIntoConnection(connectionToSave);
            return true;
        }

        /// <summary>
        /// Each override combo is written only when it has a selection, so an unselected combo
        /// keeps the previous value. ComplexityInheritedMode is updated only when a non-empty
        /// template ID is stored.
        /// </summary>
        private void CommitSettingsIntoConnection(Connection connectionToSave)
        {
            if (cbComplexity.GetActiveIter(out TreeIter i))
            {
                connectionToSave.Security.PasswordComplexityUsageOverride = (PasswordComplexityUsage)this.storeComplexity.GetValue(i, COMBOBOX_COLUMN_VALUE);
            }
            connectionToSave.Security.PasswordComplexityUsageInheritedMode = CurrentValidationInheritedMode;

            var complexity = CurrentPasswordComplexity;

            // Example: Default is chosen but cbTemplateList has no selection.
            // CurrentPasswordComplexity then turns the ID into "", and an empty
            // PasswordComplexityId is stored.
            if (complexity is null || complexity.IsEmpty || complexity.ID == "")
            {
                connectionToSave.Security.PasswordComplexityId = string.Empty;
            }
            else
            {
                connectionToSave.Security.PasswordComplexityId = complexity.ID;
                connectionToSave.Security.ComplexityInheritedMode = this.CurrentComplexityInheritedMode;
            }

            // The counts are written for every template. For non-custom choices they are the
            // counts carried by the selected row's copy, and 0 when no template is selected.
            connectionToSave.Security.PasswordComplexityCustomMinimumLength = complexity?.MinimumLengthCount ?? 0;
            connectionToSave.Security.PasswordComplexityCustomMinimumLowerCase = complexity?.MinimumLowerCaseCount ?? 0;
            connectionToSave.Security.PasswordComplexityCustomMinimumUpperCase = complexity?.MinimumUpperCaseCount ?? 0;
            connectionToSave.Security.PasswordComplexityCustomMinimumNumeric = complexity?.MinimumNumericCount ?? 0;
            connectionToSave.Security.PasswordComplexityCustomMinimumSymbol = complexity?.MinimumSymbolCount ?? 0;
            
            if (cbPwnedCheck.GetActiveIter(out i))
            {
                connectionToSave.Security.PasswordPwnedUsage = (PasswordPwnedUsage)this.storePwnedCheck.GetValue(i, COMBOBOX_COLUMN_VALUE);
            }
        }

        private bool ValidateSettings(Connection connectionToSave)
        {
            if (connectionToSave is null)
            {
                return false; // keep settings window opened
            }
            
            // A second copy keeps whatever ResolvePasswords does to the connection away from the
            // clone that the caller passed in.
            var clonedConnection = connectionToSave.Clone(true, true);
            ActionManager.ResolvePasswords(clonedConnection);

            CredentialInfo potentialCredentials = null;

            // For data entries the credential comes from the entry's own credential IDs. When an
            // entry has both a web or credential type and the send-key type, the send-key lookup
            // runs second and replaces the first result.
            if (clonedConnection.ConnectionType == ConnectionType.DataEntry)
            {
                if (clonedConnection.DataEntry.HasType(DataEntryConnectionType.WebBrowser) || clonedConnection.DataEntry.HasType(DataEntryConnectionType.Credential))
                {
                    potentialCredentials = CredentialTypeManager.GetCredentialResolved(
                        clonedConnection,
                        clonedConnection.DataEntry.CredentialConnectionID,
                        CredentialRepositoryDestination.Macros);
                }

                if (clonedConnection.DataEntry.HasType(DataEntryConnectionType.ApplicationSendKey))
                {
                    potentialCredentials = CredentialTypeManager.GetCredentialResolved(
                        clonedConnection,
                        clonedConnection.DataEntry.SendKeyCredentialConnectionID,
                        CredentialRepositoryDestination.Zone07F2L5AssignedToSendKeyText);
                }
            }

            // For this fixed credential connection ID every check is skipped and the save is
            // accepted.
            if (clonedConnection.CredentialConnectionID is "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return true;
            }

            // Falls back to the connection's own credential when the data entry lookup found
            // nothing or the connection is not a data entry. Without any credential, the host
            // password is used.
            potentialCredentials ??= CredentialTypeManager.GetCredentialResolved(
                clonedConnection,
                clonedConnection.CredentialConnectionID);
            string password = potentialCredentials is not null ? potentialCredentials.Password : BusinessManager.ConnectionService.GetHostPassword(clonedConnection, true);

            // The forbidden-password list is consulted only when the data source has settings, the
            // feature is not disabled and a password is present.
            if (ConnectionManager.DataSourceSettings != null
                && ConnectionManager.DataSourceSettings.ForbiddenPasswordUsage != ForbiddenPasswordUsage.Disabled
                && !string.IsNullOrEmpty(password)
                && PasswordQualityHelper.IsForbiddenPassword(password))
            {
                UIService.ShowWarningMessage(MsgResources.ThePasswordIsForbidden);
                return false;
            }

            // The complexity check runs before the pwned check. Either one may open a dialog, and
            // the first refusal ends validation.
            if (!ValidateComplexity(clonedConnection, password))
            {
                return false;
            }

            if (!ValidatePwned(clonedConnection, password))
            {
                return false;
            }

            return true;
        }

        private bool ValidateComplexity(Connection clonedConnection, string password)
        {
            // Password empty in sub-session of a DTP or Volatile Password
            if (clonedConnection.CredentialConnectionID == "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F"
                || clonedConnection.DataEntry.CredentialConnectionID == "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F"
                || clonedConnection.HostHasPromptForCredentials)
            {
                return true;
            }

            // Usages other than the three handled below leave this empty complexity in place for
            // the checks that follow.
            var passwordComplexity = new PasswordComplexity();
            var passwordUsage = CurrentUsage;

            // InheritedMode is resolved by the manager using the inherit mode chosen in
            // cbComplexityInherited, or Inherit.
            if (passwordUsage == PasswordComplexityUsage.InheritedMode)
            {
                passwordUsage = PasswordComplexityManager.ResolveInheritedUsage(clonedConnection, CurrentValidationInheritedMode);
            }

            var inheritedResolved = false;
            PasswordConfiguration passwordTemplate = null;
            switch (passwordUsage)
            {
                case PasswordComplexityUsage.Disabled:
                    return true;

                case PasswordComplexityUsage.Warn:
                case PasswordComplexityUsage.Required:

                    // A null value means no template row is selected, so there is nothing to check
                    // against.
                    passwordComplexity = CurrentPasswordComplexity;

                    if (passwordComplexity is null)
                    {
                        return true;
                    }

                    // Default and List both resolve to a stored configuration, but only when a
                    // default template is set in the data source. The lookup uses the ID that
                    // CurrentPasswordComplexity already replaced, or the data source's default
                    // template ID when no configuration is selected, and it may return null.
                    if (PasswordComplexityManager.IsPasswordComplexityDefault(passwordComplexity.ID) || PasswordComplexityManager.IsPasswordComplexityList(passwordComplexity.ID))
                    {
                        if (!string.IsNullOrEmpty(ConnectionManager.DataSourceSettings.DefaultPasswordTemplate))
                        {
                            passwordTemplate = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == (PasswordComplexityManager.IsPasswordComplexityDefault(passwordComplexity.ID) ? ConnectionManager.DataSourceSettings.DefaultPasswordTemplate : passwordComplexity.ID));
                            inheritedResolved = true;
                            break;
                        }
                    }

                    // <<Custom>> is passed with resolveDefault false. Other IDs, including Default
                    // or List when the data source has no default template, are resolved by the
                    // manager using the complexity inherited mode.
                    var resolveDefault = !PasswordComplexityManager.IsPasswordComplexityCustom(passwordComplexity.ID);
                    passwordComplexity = PasswordComplexityManager.ResolvePasswordComplexity(clonedConnection, passwordComplexity, this.CurrentComplexityInheritedMode, resolveDefault);
                    break;
            }

            // For this fixed credential connection ID, the private-vault search string is
            // variable-expanded and looked up among credential entries. The found ID is stored on
            // the clone as PersonalConnectionID.
            if (clonedConnection.CredentialConnectionID == "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC")
            {
                var searchString = VariableManager.ReplaceVariables(clonedConnection.CredentialPrivateVaultSearchString, clonedConnection);

                var result = PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter
                {
                    SearchString = searchString,
                    ConnectionTypes = new[]
                    {
                        ConnectionType.CredentialEntry
                    }
                });

                clonedConnection.PersonalConnectionID = result.GetConnectionID(false, false);
            }

            // Each data entry type present is checked with the same arguments, and the display
            // names of failing types are collected for the prompt.
            var connectionNamesList = new List<string>();
            if (clonedConnection.ConnectionType == ConnectionType.DataEntry)
            {
                if (clonedConnection.DataEntry.HasType(DataEntryConnectionType.WebBrowser) && !ComplexityValidation(clonedConnection, password, passwordComplexity, inheritedResolved, passwordTemplate))
                {
                    connectionNamesList.Add(UIResources.butDataEntryWeb);
                }

                if (clonedConnection.DataEntry.HasType(DataEntryConnectionType.Credential) && !ComplexityValidation(clonedConnection, password, passwordComplexity, inheritedResolved, passwordTemplate))
                {
                    connectionNamesList.Add(BusinessResources.DataEntryConnectionType_Credential);
                }

                if (clonedConnection.DataEntry.HasType(DataEntryConnectionType.ApplicationSendKey) && !ComplexityValidation(clonedConnection, password, passwordComplexity, inheritedResolved, passwordTemplate))
                {
                    connectionNamesList.Add(BusinessResources.DataEntryConnectionType_ApplicationSendKey);
                }

                if (!connectionNamesList.Any()) // if all dataEntry connection types are validated
                {
                    return true;
                }
            }

            // For a data entry with failing types, the check is repeated and Prompt lists those
            // names. For other connection types the list is empty, so Prompt uses the session-wide
            // message.
            return ComplexityValidation(clonedConnection, password, passwordComplexity, inheritedResolved, passwordTemplate) ||
                   Prompt(passwordComplexity, clonedConnection, password, connectionNamesList.ToArray(), inheritedResolved, passwordTemplate);
        }

        /// <summary>
        /// The local option can skip the pwned check only on a data source that is not advanced,
        /// and an empty password is never looked up.
        /// </summary>
        private bool ValidatePwned(Connection clonedConnection, string password)
        {
            if (OptionManager.Options.DisablePwnedCheck && ConnectionManager.DataSource.IsAdvancedDataSource == false)
            {
                return true;
            }

            if (string.IsNullOrEmpty(password))
            {
                return true;
            }

            return this.CheckPwnedValidation(clonedConnection, password);
        }

        private bool CheckPwnedValidation(Connection clonedConnection, string password)
        {
            // Inherited usage is resolved first and OptionDefault after that, so an inherited
            // OptionDefault still falls back to the data source setting.
            var passwordUsage = CurrentPwnedUsage;

            if (passwordUsage == PasswordPwnedUsage.InheritedMode)
            {
                passwordUsage = PasswordComplexityManager.ResolveInheritedPwnedUsage(clonedConnection);
            }

            if (passwordUsage == PasswordPwnedUsage.OptionDefault)
            {
                passwordUsage = ConnectionManager.DataSourceSettings.PasswordPwnedUsage;
            }

            switch (passwordUsage)
            {
                // OptionDefault can remain when the data source itself holds it, and it passes
                // like Disabled. This matches the Disabled label shown by OnPwnedCheckChange.
                case PasswordPwnedUsage.OptionDefault:
                case PasswordPwnedUsage.Disabled:
                    return true;

                case PasswordPwnedUsage.Warn:
                    // Only a Pwned result and lookup failures lead to a dialog, and Good passes
                    // silently.
                    switch (PwnedManager.IsPasswordPwned(password))
                    {
                        case PasswordPwnedResult.Good: break;

                        case PasswordPwnedResult.Pwned:
                            var pwnedMessage = UIResources.lblPasswordPwnedFound;
                            // Ignore accepts the save, Change refuses it, and Always Ignore
                            // accepts it and turns the check off for this connection.
                            switch (UIService.ShowYesNoCancelMessage(largeImage: null, message: pwnedMessage, yesText: UIResources.butIgnore, noText: UIResources.butChange, cancelText: UIResources.butAlwaysIgnore))
                            {
                                case DialogResult.Yes:
                                    return true;

                                case DialogResult.No:
                                    return false;

                                case DialogResult.Cancel:
                                    WidgetUtils.SetValue(this.cbPwnedCheck, PasswordPwnedUsage.Disabled);
                                    return true;
                            }
                            // Any other dialog result falls through to the final acceptance.
                            break;

                        // Lookup timeouts or errors get the same three choices with a different
                        // message.
                        default:
                            var warningMessage = UIResources.lblPasswordPwnedTimeoutOrError;
                            switch (UIService.ShowYesNoCancelMessage(largeImage: null, message: warningMessage, yesText: UIResources.butIgnore, noText: UIResources.butChange, cancelText: UIResources.butAlwaysIgnore))
                            {
                                case DialogResult.Yes:
                                    return true;

                                case DialogResult.No:
                                    return false;

                                case DialogResult.Cancel:
                                    WidgetUtils.SetValue(this.cbPwnedCheck, PasswordPwnedUsage.Disabled);
                                    return true;
                            }
                            break;
                    }

                    break;

                // In Required mode a pwned password blocks the save. A failed lookup is only
                // logged and does not block.
                case PasswordPwnedUsage.Required:
                    switch (PwnedManager.IsPasswordPwned(password))
                    {
                        case PasswordPwnedResult.Good: break;

                        case PasswordPwnedResult.Pwned:
                            UIService.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                            return false;

                        default:
                            LogManager.LogPwnedCheckFailed(clonedConnection);
                            break;
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the password satisfies the resolved complexity or when no check
        /// applies. Disabled returns false, which makes ValidateComplexity call Prompt, where the
        /// Disabled case shows the invalid-parent error and refuses the save.
        /// </summary>
        private bool ComplexityValidation(Connection clonedConnection, string password, PasswordComplexity passwordComplexity, bool inheritedResolved, PasswordConfiguration passwordTemplate)
        {
            switch (PasswordComplexityManager.ResolveInheritedValidation(clonedConnection, CurrentUsage))
            {
                case PasswordComplexityValidation.Warn:
                case PasswordComplexityValidation.Required:
                    // When a data source configuration was resolved, the check uses that template,
                    // and otherwise the resolved complexity.
                    return inheritedResolved ? PasswordComplexityManager.CheckPasswordComplexityFromTemplate(password, passwordTemplate) : PasswordComplexityManager.CheckPasswordComplexity(password, passwordComplexity);
                case PasswordComplexityValidation.Disabled:
                    return false;
                default:
                case PasswordComplexityValidation.SettingsDefault:
                    return true;
            }
        }

        private void LoadSettings()
        {
            cbComplexityInherited.PopulateLocalized<CredentialInheritedMode>(value => value == this.Connection.Security.PasswordComplexityUsageInheritedMode);
            cbTemplatesInherited.PopulateLocalized<CredentialInheritedMode>(value => value == this.Connection.Security.ComplexityInheritedMode);

            // Marker rows for the template combo. Their IDs are compared with the stored
            // PasswordComplexityId and switched on in OnTemplateChange.
            var templates = new List<PasswordComplexity>
            {
                new PasswordComplexity()
                {
                    ID = "",
                    Name = BusinessResources.PasswordComplexityTemplateUsage_Default
                },
                new PasswordComplexity()
                {
                    ID = "<<None>>",
                    Name = BusinessResources.PasswordComplexityTemplateUsage_None
                }
            };

            // The root connection has no parent, so it gets no Inherited row.
            if (this.Connection.ID != RootConnectionManager.RootConnection.ID)
            {
                templates.Add(new PasswordComplexity()
                {
                    ID = "<<Inherited>>",
                    Name = BusinessResources.PasswordComplexityTemplateUsage_Inherited
                });
            }

            templates.Add(new PasswordComplexity()
            {
                ID = "<<Custom>>",
                Name = BusinessResources.PasswordComplexityTemplateUsage_Custom
            });

            if (PasswordComplexityManager.IsListSupported)
            {
                templates.Add(new PasswordComplexity()
                {
                    ID = "<<List>>",
                    Name = BusinessResources.PasswordComplexityTemplateUsage_List
                });
            }

            // SetActiveIter runs for each matching row, so the last match wins. Example: a legacy
            // child with stored ID <<Custom>> first selects Inherited and then Custom, which is
            // appended later.
            templates.ForEach(value =>
            {
                var iter = this.storeTemplates.AppendValues(value.Name, value);
                if (
                    Connection.Security.PasswordComplexityId == value.ID || // standard use
                    (value.ID == "<<Inherited>>" && (Connection?.IsChildLegacy ?? false))
                )
                {
                    cbTemplates.SetActiveIter(iter);
                }
            });

            cbComplexity.PopulateLocalized<PasswordComplexityUsage>(value => value == this.Connection.Security.PasswordComplexityUsageOverride);
            // The pwned combo stays editable on advanced data sources even when the local option
            // disables the check.
            this.cbPwnedCheck.Sensitive = ConnectionManager.DataSource.IsAdvancedDataSource || OptionManager.Options.DisablePwnedCheck == false;
            // When the data source cannot require the pwned check, Required is left out of the
            // choices.
            this.cbPwnedCheck.PopulateLocalized(value => value == this.Connection.Security.PasswordPwnedUsage, ConnectionManager.DataSource!.Security.IsPasswordPwnedUsageRequiredSupported ? Array.Empty<PasswordPwnedUsage>() : new[] {PasswordPwnedUsage.Required});
                        
            // Custom
            this.storeTemplateList.Clear();
            // Uses the same Default-or-Custom filter as the default branch of OnTemplateChange, so
            // that branch selects the first row of this list.
            foreach (var passwordTemplate in ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.Where(pc => pc.Mode is PasswordGeneratorMode.Default or PasswordGeneratorMode.Custom))
            {
                this.storeTemplateList.AppendValues(passwordTemplate.Name, passwordTemplate);
            }
            
            // A stored count of 0 leaves its checkbox off. OnTemplateChange below may replace
            // these values unless the choice is <<Custom>>.
            this.chkMinimumLength.Active = Connection.Security.PasswordComplexityCustomMinimumLength > 0;
            this.chkMinimumLowercase.Active = Connection.Security.PasswordComplexityCustomMinimumLowerCase > 0;
            this.chkMinimumUppercase.Active = Connection.Security.PasswordComplexityCustomMinimumUpperCase > 0;
            this.chkMinimumNumeric.Active = Connection.Security.PasswordComplexityCustomMinimumNumeric > 0;
            this.chkMinimumSymbols.Active = Connection.Security.PasswordComplexityCustomMinimumSymbol > 0;

            this.spinMinimumLength.Value = Connection.Security.PasswordComplexityCustomMinimumLength;
            this.spinMinimumLowercase.Value = Connection.Security.PasswordComplexityCustomMinimumLowerCase;
            this.spinMinimumUppercase.Value = Connection.Security.PasswordComplexityCustomMinimumUpperCase;
            this.spinMinimumNumeric.Value = Connection.Security.PasswordComplexityCustomMinimumNumeric;
            this.spinMinimumSymbols.Value = Connection.Security.PasswordComplexityCustomMinimumSymbol;
            
            // The handlers are attached after the initial selections, so those selections do not
            // fire them. Each is then called once to bring labels and visibility in line.
            cbTemplates.Changed += OnTemplateChange;
            cbComplexity.Changed += OnComplexityChange;
            cbPwnedCheck.Changed += OnPwnedCheckChange;

            this.OnTemplateChange(null, EventArgs.Empty);
            this.OnComplexityChange(null, EventArgs.Empty);
            this.OnPwnedCheckChange(null, EventArgs.Empty);
            // Runs last, after every count and checkbox has its loaded value.
            this.SetLengthAdjustment();
        }

        /// <summary>
        /// A null configuration clears the editor rather than leaving the previous counts.
        /// </summary>
        private void LoadTemplateInControl(PasswordConfiguration template)
        {
            if (template == null)
            {
                SetEmptyComplexity();
                return;
            }

            LoadComplexityInControl(template.ToComplexity());
        }

        private void LoadComplexityInControl(PasswordComplexity complexity)
        {
            ignoreMinimumLength = true;
            // With Lower at 0, a loaded length below the old bound is kept as loaded and not
            // raised.
            adjustmentLength.Lower = 0;

            try
            {
                if (complexity == null)
                {
                    SetEmptyComplexity();
                    return;
                }

                // The length checkbox and spin button come from the complexity's Length. The class
                // counts come from their Minimum*Count members.
                chkMinimumLength.Active = complexity.Length > 0;
                spinMinimumLength.Value = complexity.Length;

                chkMinimumLowercase.Active = complexity.MinimumLowerCaseCount > 0;
                spinMinimumLowercase.Value = complexity.MinimumLowerCaseCount;

                chkMinimumUppercase.Active = complexity.MinimumUpperCaseCount > 0;
                spinMinimumUppercase.Value = complexity.MinimumUpperCaseCount;

                chkMinimumNumeric.Active = complexity.MinimumNumericCount > 0;
                spinMinimumNumeric.Value = complexity.MinimumNumericCount;

                chkMinimumSymbols.Active = complexity.MinimumSymbolCount > 0;
                spinMinimumSymbols.Value = complexity.MinimumSymbolCount;
            }
            finally
            {
                // The finally block clears the flag on the null path too, after SetEmptyComplexity
                // has already cleared it.
                ignoreMinimumLength = false;
            }
        }

        private bool Prompt(PasswordComplexity passwordComplexity, Connection clonedConnection, string password, string[] connectionNamesToValidate, bool inheritedResolved, PasswordConfiguration passwordTemplate)
        {
            var connectionNamesStringToValidate = string.Empty;
            // Joins the failing type names with ", ". Example: ["Web", "Credential"] becomes "Web,
            // Credential", and an empty array leaves an empty string.
            foreach (var item in connectionNamesToValidate)
            {
                if (!string.IsNullOrEmpty(connectionNamesStringToValidate))
                {
                    connectionNamesStringToValidate += ", ";
                }
                connectionNamesStringToValidate += item;
            }

            // Re-resolves the enforcement level in the same way ComplexityValidation did, so the
            // dialog shown matches the failed branch.
            var passwordUsage = PasswordComplexityManager.ResolveInheritedValidation(clonedConnection, CurrentUsage);

            // The details are built from the password that was checked.
            var warningMessage = inheritedResolved ? PasswordValidationManager.GetWarningDetails(password, passwordTemplate) : PasswordValidationManager.GetWarningDetails(password, passwordComplexity);

            switch (passwordUsage)
            {
                case PasswordComplexityValidation.Required:
                    // Required always refuses the save. The message lists the failing types when
                    // there are any, and otherwise refers to the session's password.
                    UIManager.ShowErrorMessage(connectionNamesStringToValidate.Any() ? string.Format(MsgResources.ThePasswordsForTheFollowingTypesDoNotComplyWithThePasswordSecuritySettingsX, connectionNamesStringToValidate) : MsgResources.TheSessionsPasswordDoesNotComplyWithThePasswordSecuritySettings, warningMessage);
                    return false;
                case PasswordComplexityValidation.Warn:
                    var message = connectionNamesStringToValidate.Any() ? string.Format(MsgResources.ThePasswordsForTheFollowingTypesDoNotComplyWithThePasswordSecuritySettingsX, connectionNamesStringToValidate) : MsgResources.TheSessionsPasswordDoesNotComplyWithThePasswordSecuritySettingsWhatWillYouDo;
                    // Only a result of 1 from the actions dialog lets the save go on, and any
                    // other answer sends the user back to edit.
                    var result = UIManager.ShowActionsMessage(ImageResources.ApplicationLarge, message + "\n\n" + warningMessage, UIResources.lblEdit, UIResources.butContinue);

                    return result == 1;
                case PasswordComplexityValidation.Disabled:
                    // Reached when the inherited enforcement resolves to Disabled. The save is
                    // refused with the invalid-parent message.
                    UIService.ShowErrorMessage(MsgResources.TheParentYoureTryingToInheritFromHasInvalidSecuritySettings);
                    return false;
                case PasswordComplexityValidation.SettingsDefault:
                default:
                    return true;
            }
        }

        /// <summary>
        /// Example: lowercase 2 on, uppercase 1 on, numeric 3 off and symbols 1 on give Lower = 2 +
        /// 1 + 0 + 1 = 4.
        /// </summary>
        private void SetLengthAdjustment()
        {
            if (this.ignoreMinimumLength)
            {
                return;
            }

            this.adjustmentLength.Lower =
                (chkMinimumLowercase.Active ? this.spinMinimumLowercase.ValueAsInt : 0) + 
                (chkMinimumUppercase.Active ? this.spinMinimumUppercase.ValueAsInt : 0) +
                (chkMinimumNumeric.Active ? this.spinMinimumNumeric.ValueAsInt : 0) +
                (chkMinimumSymbols.Active ? this.spinMinimumSymbols.ValueAsInt : 0);
            
            // Reassigning the value makes the adjustment restrict it to the new bounds. A length
            // of 3 would become 4 in the example above.
            this.adjustmentLength.Value = adjustmentLength.Value;
        }

        /// <summary>
        /// Sets the flag and Lower to 0 before zeroing, so the toggles fired by the checkboxes
        /// cannot recompute the bound midway.
        /// </summary>
        private void SetEmptyComplexity()
        {
            this.ignoreMinimumLength = true;
            this.adjustmentLength.Lower = 0;

            chkMinimumLength.Active = false;
            chkMinimumLowercase.Active = false;
            chkMinimumUppercase.Active = false;
            chkMinimumNumeric.Active = false;
            chkMinimumSymbols.Active = false;

            spinMinimumLength.Value = 0;
            spinMinimumLowercase.Value = 0;
            spinMinimumUppercase.Value = 0;
            spinMinimumNumeric.Value = 0;
            spinMinimumSymbols.Value = 0;

            this.ignoreMinimumLength = false;
        }

        /// <summary>
        /// Switches on the Name, and the marker names map to localized labels. A null value or
        /// blank name shows None.
        /// </summary>
        private void SetInheritedLabel(PasswordComplexity inheritedValue)
        {
            if(inheritedValue == null || string.IsNullOrWhiteSpace(inheritedValue.Name))
            {
                lblTemplates.Text = UIResources.lblNone;
                return;
            }

            var str = inheritedValue.Name;

            switch (str)
            {
                case "<<None>>":
                    lblTemplates.Text = UIResources.lblNone;
                    break;
                case "<<Custom>>":
                    lblTemplates.Text = UIResources.lblCustom;
                    break;
                case "<<Inherited>>":
                    lblTemplates.Text = UIResources.lblInherited;
                    break;
                default:
                    lblTemplates.Text = str;
                    break;
            }
        }

        #endregion

        #region Events

        private void OnTemplateChange(object sender, EventArgs args)
        {
            if (!cbTemplates.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            // A row without an object or name only sets the label, and widget visibility stays as
            // it was.
            if (!(this.storeTemplates.GetValue(iter, 1) is PasswordComplexity complexity) || string.IsNullOrWhiteSpace(complexity.Name))
            {
                lblTemplates.Text = UIResources.lblNone;
                return;
            }

            // Every dependent widget is hidden or disabled first, and the case below shows only
            // what its choice needs.
            this.cbTemplatesInherited.Visible = false;
            this.gridTemplateCustom.Sensitive = false;
            this.cbTemplateList.Visible = false;
            this.lblTemplates.Visible = false;

            switch (complexity.ID)
            {
                // <<None>> clears all counts, and the editor stays insensitive.
                case "<<None>>":
                    SetEmptyComplexity();
                    break;
                case "<<Custom>>":
                    this.gridTemplateCustom.Sensitive = true;
                    break;
                // Resolves the inherited complexity with the current inherit mode, then shows its
                // counts and name.
                case "<<Inherited>>":
                    this.cbTemplatesInherited.Visible = this.Connection?.IsChildLegacy ?? false;
                    this.lblTemplates.Visible = true;

                    var resolvedComplexity = PasswordComplexityManager.ResolvePasswordComplexity(this.Connection, PasswordComplexityManager.GetPasswordComplexity("<<Inherited>>"), this.CurrentComplexityInheritedMode);
                    LoadComplexityInControl(resolvedComplexity);
                    SetInheritedLabel(resolvedComplexity);
                    break;
                // The default row loads the data source's default template into the hidden list
                // combo and the editor, so CurrentPasswordComplexity can read its ID back.
                case "":					
                    this.lblTemplates.Visible = true;
                    var template = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == ConnectionManager.DataSourceSettings.DefaultPasswordTemplate);
                    this.CurrentTemplateList = template;
                    LoadTemplateInControl(template);
                    SetInheritedLabel(template?.ToComplexity());
                    break;
                // <<List>> and any other unhandled ID show the template list and start on its
                // first entry.
                default:
                    this.cbTemplateList.Visible = true;
                    var list = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(pc => pc.Mode is PasswordGeneratorMode.Default or PasswordGeneratorMode.Custom);
                    CurrentTemplateList = list;
                    LoadTemplateInControl(list);
                    break;
            }
            // The bound is recomputed after loading, since the load methods set Lower to 0.
            this.SetLengthAdjustment();
        }

        /// <summary>
        /// When nothing is selected, the editor keeps its current counts, and only the bound is
        /// recomputed.
        /// </summary>
        private void OnTemplateListChange(object sender, EventArgs args)
        {
            var configuration = CurrentTemplateList;

            if (configuration != null)
            {
                LoadTemplateInControl(configuration);
            }
            SetLengthAdjustment();
        }

        private void OnComplexityChange(object sender, EventArgs args)
        {
            if (!cbComplexity.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            var value = (PasswordComplexityUsage)this.storeComplexity.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            this.cbComplexityInherited.Visible = false;
            
            switch (value)
            {
                // Default
                case PasswordComplexityUsage.OptionDefault:
                    lblComplexity.Text = LocalizationManager.GetEnumText(ConnectionManager.DataSourceSettings.PasswordComplexityUsage);
                    break;
                case PasswordComplexityUsage.InheritedMode:
                    // Writes the unsaved page state into this.Connection before resolving, so the
                    // resolved value reflects the current combos. This updates the live connection
                    // before any save.
                    this.CommitSettingsIntoConnection(this.Connection);
                    lblComplexity.Text = LocalizationManager.GetEnumText(PasswordComplexityManager.ResolveInheritedUsage(this.Connection, this.CurrentValidationInheritedMode));
                    this.cbComplexityInherited.Visible = this.Connection?.IsChildLegacy ?? false;
                    break;

                default:
                    lblComplexity.Text = string.Empty;
                    break;
            }
        }

        private void OnPwnedCheckChange(object sender, EventArgs args)
        {
            if (!cbPwnedCheck.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            var value = (PasswordPwnedUsage)this.storePwnedCheck.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            switch (value)
            {
                // Default
                case PasswordPwnedUsage.OptionDefault:

                    // A data source value of OptionDefault is shown as Disabled, which matches how
                    // CheckPwnedValidation treats it.
                    var usage = ConnectionManager.DataSourceSettings.PasswordPwnedUsage;
                    if (usage == PasswordPwnedUsage.OptionDefault)
                    {
                        usage = PasswordPwnedUsage.Disabled;
                    }

                    lblPwnedCheck.Text = LocalizationManager.GetEnumText(usage);
                    break;

                case PasswordPwnedUsage.InheritedMode:
                    // As with complexity, the page state is committed into this.Connection so that
                    // the inherited value is resolved from it.
                    this.CommitSettingsIntoConnection(this.Connection);
                    lblPwnedCheck.Text = LocalizationManager.GetEnumText(PasswordComplexityManager.ResolveInheritedPwnedUsage(this.Connection));
                    break;

                default:
                    lblPwnedCheck.Text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Length is not part of the lower-bound sum, so toggling it does not recompute the
        /// adjustment.
        /// </summary>
        private void OnMinimumLengthToggle(object sender, EventArgs args)
        {
            this.spinMinimumLength.Sensitive = chkMinimumLength.Active;
        }

        /// <summary>
        /// Toggling a class count changes the sum that bounds the length, so the adjustment is
        /// recomputed.
        /// </summary>
        private void OnMinimumLowercaseToggle(object sender, EventArgs args)
        {
            this.spinMinimumLowercase.Sensitive = chkMinimumLowercase.Active;
            this.SetLengthAdjustment();
        }

        private void OnMinimumUppercaseToggle(object sender, EventArgs args)
        {
            this.spinMinimumUppercase.Sensitive = chkMinimumUppercase.Active;
            this.SetLengthAdjustment();
        }

        private void OnMinimumNumericToggle(object sender, EventArgs args)
        {
            this.spinMinimumNumeric.Sensitive = chkMinimumNumeric.Active;
            this.SetLengthAdjustment();
        }

        private void OnMinimumSymbolToggle(object sender, EventArgs args)
        {
            this.spinMinimumSymbols.Sensitive = chkMinimumSymbols.Active;
            this.SetLengthAdjustment();
        }

        /// <summary>
        /// Recomputes the bound for any count change it is connected to. It does nothing while
        /// ignoreMinimumLength is set.
        /// </summary>
        private void OnMinimumChanged(object sender, EventArgs args)
        {
            this.SetLengthAdjustment();
        }

        #endregion
    }
}
