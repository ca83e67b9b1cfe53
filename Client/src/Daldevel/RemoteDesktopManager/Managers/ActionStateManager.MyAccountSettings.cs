/*
 * Builds, on first use, the action state for each account-settings dialog type; there is one
 * property per type. All states share the same Enabled test: the engine is ready or offline and
 * the program is not in limited mode. All but one are visible only for an enterprise data source,
 * and that one is never visible. Every Command runs the same enterprise and policy guard and then
 * opens the dialog, either through UIManager with the current UI engine or through UIService with
 * the engine passed to the command.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Runtime.CompilerServices;
using Client;
using Daldevel.Hub.Clients;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Utils;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers;

internal static partial class ActionStateManager
{
    /// <summary>
    /// The ??= sets the backing field only while it is null. The first read builds the ActionState,
    /// and every later read returns that same instance, so its delegates are created once per
    /// field.
    /// </summary>
    internal static ActionState BitwardenMyAccountSettingsState => bitwardenMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            // ValidateEnterprise runs first, and because || short-circuits, the
            // DisableMyAccountSettings policy is read only when validation passes. The policy is
            // checked only here, when the command runs, so Enabled and Visible can both be true
            // while the command does nothing.
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                // This lambda shows nothing and throws nothing when a check blocks it; it simply
                // returns before any dialog opens.
                return;
            }

            // This form ignores the command's engine argument. It opens the dialog for
            // EngineCurrencyManager.CurrentUIEngine, read at the moment the command runs.
            UIManager.ShowMyAccountSettings(MyAccountSettingsType.Bitwarden, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Uses its own backing field and the same Enabled, Visible and guard rules as the state above;
    /// only the settings type differs.
    /// </summary>
    internal static ActionState DashlaneMyAccountSettingsState => dashlaneMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

#pragma warning disable CA1416 // Validate platform compatibility
            UIManager.ShowMyAccountSettings(MyAccountSettingsType.Dashlane, EngineCurrencyManager.CurrentUIEngine);
#pragma warning restore CA1416 // Validate platform compatibility
        }
    };

    internal static ActionState DPSMyAccountSettingsState => dpsMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.DPS, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Follows the shared pattern and passes BrarovanPrivilegedAccount as the settings type to the
    /// UIManager form.
    /// </summary>
    internal static ActionState BRAROVANPrivilegedAccountMyAccountSettings => brarovanPrivilegedAccountMyAccountSettings ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.BrarovanPrivilegedAccount, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Same rules as the other enterprise-only states, using the UIManager form with the current UI
    /// engine.
    /// </summary>
    internal static ActionState GoogleDriveMyAccountSettingsState => googleDriveMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.GoogleDrive, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// The Command names its first parameter engine here because it forwards that value, unlike the
    /// UIManager-based states that discard it.
    /// </summary>
    internal static ActionState HashiCorpVaultMyAccountSettingsState => hashiCorpVaultMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (engine, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            // UIService receives the engine the command was invoked with, so the dialog targets
            // that engine rather than whichever engine is current in the UI.
            UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.HashiCorpVault);
        }
    };

    /// <summary>
    /// Visible is a constant false, so this state is hidden whatever the data source. Enabled and
    /// Command still follow the shared rules, so running the command directly still goes through
    /// the enterprise and policy guard before the dialog opens.
    /// </summary>
    internal static ActionState KasperskyMyAccountSettingsState => kasperskyMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, _) => false,
        Command = (engine, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            // Uses the UIService form with the invoked engine, like the other engine-argument
            // commands.
            UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.Kaspersky);
        },
    };


    /// <summary>
    /// From here the two opening forms alternate by settings type. Check which form a type uses
    /// before changing which engine its dialog opens with.
    /// </summary>
    internal static ActionState KeePassMyAccountSettingsState => keePassMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.KeePass, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    internal static ActionState KeeperMyAccountSettingsState => keeperMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.Keeper, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Another UIService-based state: the Command keeps and forwards the engine argument.
    /// </summary>
    internal static ActionState OnePasswordMyAccountSettingsState => onePasswordMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (engine, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.OnePassword);
        },
    };

    /// <summary>
    /// Back to the UIManager form. The engine argument is discarded, and the current UI engine is
    /// used instead.
    /// </summary>
    internal static ActionState PasswordStateMyAccountSettingsState => passwordStateMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.PasswordState, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Uses UIService with the invoked engine. It is the last state in this class to use that form;
    /// the remaining ones below use UIManager.
    /// </summary>
    internal static ActionState PleasantPasswordMyAccountSettingsState => pleasantPasswordMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (engine, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.PleasantPassword);
        },
    };

    /// <summary>
    /// Same enterprise-only visibility and shared guard, opening PMPro settings on the current UI
    /// engine.
    /// </summary>
    internal static ActionState PMProMyAccountSettingsState => pmProMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.PMPro, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Same enterprise-only visibility and shared guard, opening SecretServer settings on the
    /// current UI engine.
    /// </summary>
    internal static ActionState SecretServerMyAccountSettingsState => secretServerMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.SecretServer, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Same enterprise-only visibility and shared guard, opening TeamPass settings on the current
    /// UI engine.
    /// </summary>
    internal static ActionState TeamPassMyAccountSettingsState => teamPassMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.TeamPass, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// Same pattern, with its own backing field and the BeyondTrustPasswordSafe settings type.
    /// </summary>
    internal static ActionState BeyondTrustPasswordSafeMyAccountSettingsState => beyondTrustPasswordSafeMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.BeyondTrustPasswordSafe, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// This state and the next one share every condition and have separate backing fields. Only the
    /// enum value passed to ShowMyAccountSettings tells them apart, so a mismatched value would
    /// open the other dialog.
    /// </summary>
    internal static ActionState CyberArkAimMyAccountSettingsState => cyberArkAimMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            UIManager.ShowMyAccountSettings(MyAccountSettingsType.CyberArkAim, EngineCurrencyManager.CurrentUIEngine);
        }
    };

    /// <summary>
    /// The guard below is written out again in every Command rather than shared. A change to the
    /// validation or policy check must be repeated in each property of this class to keep them
    /// consistent.
    /// </summary>
    internal static ActionState CyberArkMyAccountSettingsState => cyberArkMyAccountSettingsState ??= new()
    {
        Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
        Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
        Command = (_, _) =>
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            // Uses the UIManager form, so the dialog opens on the current UI engine, not on the
            // command's engine argument.
            UIManager.ShowMyAccountSettings(MyAccountSettingsType.CyberArk, EngineCurrencyManager.CurrentUIEngine);
        }
    };
}
