/*
 * Builds and caches the ActionState objects that drive menu actions and buttons for data source
 * log-off, preferences, account information, credential editing and per-vault account settings.
 * Each static property creates its ActionState on first read and returns that same instance
 * afterwards, so the Visible, Enabled and Command delegates are evaluated against the states
 * passed in at each query rather than fixed at creation. Visibility and enablement read the engine
 * in states, helpers such as AllowEnabled, IsReady and IsNotLimitedMode, and flags on
 * PolicyManager.Policy. Every vault settings command runs one guard, enterprise validation plus a
 * policy check, before opening the settings view for its MyAccountSettingsType.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager;
using Client.Windows;
using Client.Views.Controls;
using Client.Views;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Get the control state to apply to the menu action or button
    /// </summary>
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Visible checks DataSource for null before reading SupportLogOff, so with no data source
        /// loaded the log-off action is hidden rather than reading a member of null; Enabled defers
        /// entirely to AllowEnabled.
        /// </summary>
        public static ActionState LogOffDataSourceState
        {
            get
            {
                // With ??= only the first get builds the ActionState, and later reads return the
                // cached object. The command ignores its source argument and calls
                // ConnectionManager.Logoff with fixed arguments.
                return logOffDataSourceState ??= new ActionState
                {
                    Visible = (source, states) => states.Engine.DataSource != null && states.Engine.DataSource.SupportLogOff,
                    Enabled = (source, states) => AllowEnabled(states),
                    Command = source => ConnectionManager.Logoff(true, false, null)
                };
            }
        }

        public static ActionState DataSourcesState
        {
            // Only Command is assigned, so visibility and enablement fall to whatever ActionState
            // does when those delegates are unset; the command ignores source and calls
            // ActionManager.EditDataSource.
            get { return dataSourcesState ??= new ActionState{Command = (source) => { ActionManager.EditDataSource(); }}; }
        }

        public static ActionState OptionsState
        {
            // Each run of the command constructs a new PreferencesWindow instance, and nothing
            // else is called on it here.
            get { return optionsState ??= new ActionState{Command = (source) => new PreferencesWindow() }; }
        }

        public static ActionState MyAccountInfoState
        {
            // Supplies only an Enabled rule, which needs both IsReady and IsNotLimitedMode; no
            // Command is attached in this property.
            get { return myAccountInfoState ??= new ActionState{Enabled = (source, states) => IsReady(states) && IsNotLimitedMode(states) }; }
        }

        /// <summary>
        /// Visible and Enabled share AllowEnabled, but Enabled also requires
        /// DisableMyPersonalCredentials to be false. For example, AllowEnabled true with the policy
        /// flag true gives a visible but disabled item, while AllowEnabled false hides it whatever
        /// the policy says.
        /// </summary>
        public static ActionState MyPersonalCredentialsState
        {
            get
            {
                // The command passes source.CurrentConnection to
                // EngineCurrencyManager.EngineOrDefault and hands the returned engine to
                // Kernel.ActionService to edit personal credentials.
                return myPersonalCredentialsState ??= new ActionState
                {
                    Visible = (source, states) => AllowEnabled(states),
                    Enabled = (source, states) => AllowEnabled(states) && !PolicyManager.Policy.DisableMyPersonalCredentials,
                    Command = source => Kernel.ActionService.EditMyPersonalCredentials(EngineCurrencyManager.EngineOrDefault(source.CurrentConnection))
                };
            }
        }

        /// <summary>
        /// Follows the same visible and enabled pattern as personal credentials, gated by
        /// DisableMyPrivilegedAccount instead, and the command calls
        /// ActionManager.EditMyPrivilegedAccount without an engine argument.
        /// </summary>
        public static ActionState MyPrivilegedAccountState
        {
            get
            {
                // The ?? (field = ...) form behaves like ??=: the assignment runs only while the
                // field is null.
                return myPrivilegedAccountState ?? (myPrivilegedAccountState = new ActionState
                {
                    Visible = (source, states) => AllowEnabled(states),
                    Enabled = (source, states) => AllowEnabled(states) && !PolicyManager.Policy.DisableMyPrivilegedAccount,
                    Command = source => ActionManager.EditMyPrivilegedAccount()
                });
            }
        }

        /// <summary>
        /// The vault settings states from here on share one shape: Enabled needs IsReadyOrOffline
        /// and IsNotLimitedMode, Visible follows IsEnterpriseDataSource, and the command returns
        /// early when ValidateEnterprise fails or DisableMyAccountSettings is set. The policy flag
        /// is read only inside the command, so it does not affect Enabled.
        /// </summary>
        public static ActionState AzureKeyVaultMyAccountSettingsState
        {
            // This state opens its settings through Kernel.UIService with the engine resolved from
            // source.CurrentConnection, unlike the states that pass
            // EngineCurrencyManager.CurrentUIEngine to UIManager.
            get { return azureKeyVaultMyAccountSettingsState ?? (azureKeyVaultMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.AzureKeyVault, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));} }); }
        }

        public static ActionState BeyondTrustPasswordSafeMyAccountSettingsState
        {
            // Opens settings of type TrustPasswordSafe on the current UI engine, so the source's
            // connection does not decide which engine is used.
            get { return beyondTrustPasswordSafeMyAccountSettingsState ?? (beyondTrustPasswordSafeMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return;  UIManager.ShowMyAccountSettings(MyAccountSettingsType.TrustPasswordSafe, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        public static ActionState BitwardenMyAccountSettingsState
        {
            get { return bitwardenMyAccountSettingsState ?? (bitwardenMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.Bitwarden, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        public static ActionState CyberArkMyAccountSettingsState
        {
            get { return cyberArkMyAccountSettingsState ?? (cyberArkMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.CyberArk, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        public static ActionState CyberArkAimMyAccountSettingsState
        {
            get { return cyberArkAimMyAccountSettingsState ?? (cyberArkAimMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.CyberArkAim, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        public static ActionState DashlaneMyAccountSettingsState
        {
            get { return dashlaneMyAccountSettingsState ?? (dashlaneMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return;  UIManager.ShowMyAccountSettings(MyAccountSettingsType.Dashlane, EngineCurrencyManager.CurrentUIEngine); } });}
        }

        public static ActionState DPSMyAccountSettingsState
        {
            // The command opens MyAccountSettingsType.DelineaPasswordSafe, a name that the
            // property and field do not carry, so trace this state by the enum value.
            get { return dpsMyAccountSettingsState ?? (dpsMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,  Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.DelineaPasswordSafe, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        /// <summary>
        /// Written across several lines, but it keeps the same Enabled, Visible and guard rules as
        /// the single-line vault states.
        /// </summary>
        public static ActionState BRAROVANPrivilegedAccountMyAccountSettings
        {
            get
            {
                return brarovanPrivilegedAccountMyAccountSettings ??= new ActionState
                {
                    Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,
                    Command = source =>
                    {
                        // ValidateEnterprise is evaluated first; when it returns false the policy
                        // flag is not read, and either failing check ends the command without
                        // opening anything.
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return;
                        // Uses EngineCurrencyManager.CurrentUIEngine rather than the engine of
                        // source.CurrentConnection.
                        UIManager.ShowMyAccountSettings(MyAccountSettingsType.BRAROVANPrivilegedAccount, EngineCurrencyManager.CurrentUIEngine);
                    }
                };
            }
        }

        public static ActionState GoogleDriveMyAccountSettingsState
        {
            get { return googleDriveMyAccountSettingsState ?? (googleDriveMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.GoogleDrive, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        public static ActionState HashiCorpVaultMyAccountSettingsState
        {
            // Like the Azure Key Vault state, this passes the engine from the source's connection
            // to Kernel.UIService; the enum member it uses is HashicorpVault.
            get { return hashiCorpVaultMyAccountSettingsState ?? (hashiCorpVaultMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.HashicorpVault, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection)); } }); }
        }

        public static ActionState KasperskyMyAccountSettingsState
        {
            // Visible always returns false, so this action stays hidden for any data source, while
            // Enabled and the guarded Command follow the shared vault pattern.
            get { return kasperskyMyAccountSettingsState ?? (kasperskyMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => false, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.Kaspersky, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection)); } }); }
        }

        public static ActionState KeePassMyAccountSettingsState
        {
            get { return keePassMyAccountSettingsState ?? (keePassMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.KeePass, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        public static ActionState KeeperMyAccountSettingsState
        {
            // Keeper settings open through UIManager on the current UI engine once the shared
            // enterprise and policy guard passes.
            get { return keeperMyAccountSettingsState ?? (keeperMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.Keeper, EngineCurrencyManager.CurrentUIEngine); } }); }
        }

        public static ActionState OnePasswordMyAccountSettingsState
        {
            // Another Kernel.UIService state that resolves its engine from
            // source.CurrentConnection rather than from the current UI engine.
            get { return onePasswordMyAccountSettingsState ?? (onePasswordMyAccountSettingsState= new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.OnePassword, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection)); } }); }
        }

        public static ActionState PasswordStateMyAccountSettingsState
        {
            // Last of the shared-pattern states; PasswordState settings open through UIManager
            // with the current UI engine.
            get { return passwordStateMyAccountSettingsState ?? (passwordStateMyAccountSettingsState = new ActionState { Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states), Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource, Command = source => { if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings) return; UIManager.ShowMyAccountSettings(MyAccountSettingsType.PasswordState, EngineCurrencyManager.CurrentUIEngine); } }); }
        }
    }
}
