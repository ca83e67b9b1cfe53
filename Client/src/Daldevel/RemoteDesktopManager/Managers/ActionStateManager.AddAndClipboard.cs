/*
 * Defines the lazily built action states for the add-entry, clipboard-copy, navigation and help
 * menu commands of the connection manager. Each property creates its ActionState on first access
 * and stores it in a backing field through ??=, so later reads reuse the same instance. Visible
 * and Enabled predicates receive the source and a states snapshot and decide how the command
 * appears. Command delegates receive the engine and source and hand the work to ActionManager,
 * PamVaultManager or the connection type. Copy commands for credentials resolved from a
 * password-manager URL run on a thread-pool task and log any exception.
 */
using System;
using Daldevel.Utils;
using Daldevel.ADAL;
using Daldevel.Cloud.ApiWrapper.Models.TeamsManagementApi;
using Daldevel.FileHostInfo;
using Daldevel.Cryptography.RsaWrapper;
using Daldevel.Forms.Core;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RDMacAphrodite.Shared.SDK.Vault;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controller;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Managers;
using Client.Managers.Jobs;
using Client.Rpc;
using Client.Security;
using Client.Stores;
using Client.Tasks;
using Client.ViewModels.Dialogs;
using Client.Views.MainForm;
using Client.Views.Connections.Settings;
using Client.Views.SupportRequest;
using Client.Views.Controls.Terminals;
using Client.Views;
using Install;
using Daldevel.Hub.Services;
using System.Threading.Tasks;
using Avalonia.Controls;
using Client.Views.Controls;
using Client.XPlatform;
using Daldevel.Hub.Services.Firefox;
using Daldevel.RemoteDesktopManager.Rpc;
using Daldevel.RpcEngine;
using Daldevel.RemoteDesktopManager.Helpers.KeePassXC;
using Avalonia.Threading;
using Avalonia;
using Avalonia.LogicalTree;
using Client.Security.EntraId;
using Client.ViewModels;
using Client.Xaml;
using DaldevelClipboard;
using Newtonsoft.Json.Linq;
using OtpNet;
using DynamicData;
using Avalonia.Controls.ApplicationLifetimes;
using Client.Views.Connections.SystemTray;
using Newtonsoft.Json;
using Client.Views.Controls.ConnectionsTree;
using ReactiveUI;

namespace Daldevel.RemoteDesktopManager.Managers;

internal static partial class ActionStateManager
{
    /// <summary>
    /// No Visible or Enabled predicate is set, so only the command is defined; the analytics event
    /// is recorded before the request dialog is shown.
    /// </summary>
    internal static ActionState RequestFeatureState => requestFeatureState ??= new ActionState
    {
        Command = (engine, source) =>
        {
            AnalyticsManager.AddFeatureEvent(FeatureType.Menu, "RequestFeature");
            ActionManager.ShowRequestFeature();
        }
    };

    /// <summary>
    /// Shown when credentials are available, and enabled only if the engine is online or writable
    /// offline and the selection allows adding.
    /// </summary>
    internal static ActionState AddCredentialState => addCredentialState ??= new ActionState
    {
        Visible = (source, states) => AreCredentialsAvailable(states),
        Enabled = (source, states) => AllowEnabledEvenOffline(states) && states.Engine.IsOnlineOrWritableOffline && states.CanAdd,
        Command = (engine, source) =>
        {
            ActionManager.AddEntry(engine, source, AddConnectionType.Credential);
        }
    };
    /// <summary>
    /// Compared with adding a credential, enabling also requires the private vault credential
    /// policy to allow it.
    /// </summary>
    internal static ActionState AddDataEntryState => addDataEntryState ??= new ActionState
    {
        Visible = (source, states) => !AreDataEntriesAvailable(states),
        Enabled = (source,states) => AllowEnabledEvenOffline(states) && states.Engine.IsOnlineOrWritableOffline && states.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine),
        Command = (engine, source) =>
        {
            ActionManager.AddEntry(engine, source, AddConnectionType.DataEntry);
        }
    };
    /// <summary>
    /// Uses AllowEnabled rather than AllowEnabledEvenOffline, and also requires the check-out rules
    /// to permit the action, unlike the credential and data-entry add states.
    /// </summary>
    internal static ActionState AddDocumentEntryState => addDocumentEntryState ??= new ActionState
    {
        Visible = (source, states) => !AreDocumentsAvailable(states),
        Enabled = (source,states) => AllowEnabled(states) && states.Engine.IsOnlineOrWritableOffline && IsActionAllowedByCheckOut(states) && states.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine),
        Command = (engine, source) =>
        {
            ActionManager.AddEntry(engine,source, AddConnectionType.Document);
        }
    };
    /// <summary>
    /// Only leaves the FilterByIdentity view; if the view is in any other mode, the command changes
    /// nothing.
    /// </summary>
    internal static ActionState AllConnectionState => allConnectionState ??= new ActionState
    {
        Command = (engine, source) =>
        {
            if (UIManager.ViewMode == ViewMode.FilterByIdentity) UIManager.ViewMode = ViewMode.Standard;
        }
    };

    /// <summary>
    /// Visibility follows CanCancelPam alone, and the command assumes a current connection exists
    /// because it is not null-checked.
    /// </summary>
    internal static ActionState CancelRequestState => cancelRequestState ??= new ActionState
    {
        Visible = (source, states) => states.CanCancelPam,
        Command = (engine, source) =>
        {
            PamVaultManager.CancelRequest(engine, source.CurrentConnection!);
        }
    };

    /// <summary>
    /// Holds the visibility and enabled rules for the clipboard group and defines no command; it is
    /// hidden whenever the selection is a PAM entry.
    /// </summary>
    internal static ActionState ClipboardState => clipboardState ??= new ActionState
    {
        Visible = (source, states) => !states.IsPam,
        Enabled = (source, states) => AllowEnabledEvenOffline(states)
    };

    /// <summary>
    /// Visible only when custom text 1 is set and, if that text is marked as a password, password
    /// copying is allowed; the command passes zero-based index 0 to the connection type.
    /// </summary>
    internal static ActionState ClipboardCustom1State => clipboardCustom1State ??= new ActionState
    {
        Visible = (source,states) => states.HasValidConnection && !string.IsNullOrEmpty(states.CustomClipboard1Text) &&
                                     (!states.CustomClipboard1IsPassword || ClipboardCustomCanCopyPassword(states)) &&
                                     IsNotLimitedMode(states),
        Command = (engine, source) =>
        {
            var connectionType = ConnectionTypeManager.Find(engine, source.CurrentConnection!);
            connectionType?.ExecuteCustomClipboard(source.CurrentConnection!, 0);
        }
    };

    /// <summary>
    /// Same rules as custom clipboard 1 but reads the second text and flag, so the command passes
    /// index 1.
    /// </summary>
    internal static ActionState ClipboardCustom2State => clipboardCustom2State ??= new ActionState
    {
        Visible = (source,states) => states.HasValidConnection && !string.IsNullOrEmpty(states.CustomClipboard2Text) &&
                            (!states.CustomClipboard2IsPassword || ClipboardCustomCanCopyPassword(states)) && IsNotLimitedMode(states),
        Command = (engine, source) =>
        {
            var connectionType = ConnectionTypeManager.Find(engine, source.CurrentConnection!);
            connectionType?.ExecuteCustomClipboard(source.CurrentConnection!, 1);
        }
    };

    /// <summary>
    /// Third custom clipboard entry, dispatched with index 2; if no connection type is found, the
    /// ?. makes the command do nothing.
    /// </summary>
    internal static ActionState ClipboardCustom3State => clipboardCustom3State ??= new ActionState
    {
        Visible = (source,states) => states.HasValidConnection && !string.IsNullOrEmpty(states.CustomClipboard3Text) &&
                            (!states.CustomClipboard3IsPassword || ClipboardCustomCanCopyPassword(states)) && IsNotLimitedMode(states),
        Command = (engine, source) =>
        {
            var connectionType = ConnectionTypeManager.Find(engine, source.CurrentConnection!);
            connectionType?.ExecuteCustomClipboard(source.CurrentConnection!, 2);
        }
    };

    /// <summary>
    /// The property pattern also rejects a null states object. A hidden custom field is offered
    /// only when ClipboardCustomFieldCanCopy allows it, and the command copies field index 0.
    /// </summary>
    internal static ActionState ClipboardCustomField1State => clipboardCustomField1State ??= new ActionState
    {
        Visible = (source,states) => states is { HasValidConnection: true, } &&
                                     !string.IsNullOrEmpty(states.CurrentConnection!.MetaInformation.GetCustomField1ValueOrSensitive()) && 
                                     (!states.CurrentConnection!.MetaInformation.CustomField1Hidden || ClipboardCustomFieldCanCopy(states)) &&
                                     IsNotLimitedMode(states),
        Command = (engine, source) => ActionManager.CopyCustomField(engine, source.CurrentConnection!, 0)
    };
    /// <summary>
    /// Same rules as custom field 1 applied to the second field, copied with index 1.
    /// </summary>
    internal static ActionState ClipboardCustomField2State => clipboardCustomField2State ??= new ActionState
    {
        Visible = (source, states) => states is { HasValidConnection: true, } &&
                                     !string.IsNullOrEmpty(states.CurrentConnection!.MetaInformation.GetCustomField2ValueOrSensitive()) && 
                                     (!states.CurrentConnection!.MetaInformation.CustomField2Hidden || ClipboardCustomFieldCanCopy(states)) &&
                                     IsNotLimitedMode(states),
        Command = (engine, source) => ActionManager.CopyCustomField(engine, source.CurrentConnection!, 1)
    };
    /// <summary>
    /// Same rules applied to the third field, copied with index 2.
    /// </summary>
    internal static ActionState ClipboardCustomField3State => clipboardCustomField3State ??= new ActionState
    {
        Visible = (source,states) => states is { HasValidConnection: true, } &&
                                     !string.IsNullOrEmpty(states.CurrentConnection!.MetaInformation.GetCustomField3ValueOrSensitive()) && 
                                     (!states.CurrentConnection!.MetaInformation.CustomField3Hidden || ClipboardCustomFieldCanCopy(states)) &&
                                     IsNotLimitedMode(states),
        Command = (engine, source) => ActionManager.CopyCustomField(engine, source.CurrentConnection!, 2)
    };
    /// <summary>
    /// Enabling also requires the entry not to be sealed, which the host and URL copy states do not
    /// check.
    /// </summary>
    internal static ActionState ClipboardDomainState => clipboardDomainState ??= new ActionState
    {
        Visible = (source, states) => StatesCanCopyDomain(states),
        Enabled = (source,states) => states.CurrentConnectionSupported && !states.IsSealed,
        Command = (engine, source) => ActionManager.CopyDomain(engine, source.CurrentConnection!)
    };
    /// <summary>
    /// Every condition must hold to show the item: not a data entry, root, document, contact,
    /// session or script tool, or playlist; a non-empty host; a non-empty selection; check-out and
    /// offline rules met; and ActionManager agreeing that the host names can be copied.
    /// </summary>
    internal static ActionState ClipboardHostState => clipboardHostState ??= new ActionState
    {
        Visible = (source, states) =>
        {
            if (states is
                {
                    IsDataEntry: false, IsRootSelected: false, IsDocument: false, IsContact: false,
                    IsSessionScriptTools: false,
                    HasValidConnection: true
                } && !string.IsNullOrEmpty(states.Connection.Host) && !states.IsPlayList &&
                !states.CurrentConnections.IsNullOrEmpty() && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states) && ActionManager.CanCopyHostName(states.CurrentConnections)) return true;
            return false;
        },
        Enabled = (source,states) => states.CurrentConnectionSupported,
        Command = (engine, source) => ActionManager.CopyHostName(engine,source.CurrentConnections)
    };
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, a PAM copy is visible even when DualCopyAction is
    /// off, while a normal password copy needs both DualCopyAction and StatesCanCopyPassword.
    /// </summary>
    internal static ActionState ClipboardPasswordState => clipboardPasswordState ??= new ActionState
    {
        Visible = (source, states) => DualCopyAction && StatesCanCopyPassword(states) || states.CanCopyPasswordPam,
        Enabled = (source,states) => AllowEnabledEvenOffline(states),
        Command = (engine, source) =>
        {
            var connection = source.CurrentConnection;
            
            // The PAM check comes first and sends the connection with its group to the PAM vault
            // manager, so PAM entries never reach the ordinary copy path.
            if (ConnectionDefinitionManager.IsPamType(connection, false))
            {
                PamVaultManager.CopyPassword(engine, source.CurrentConnectionWithGroup!);
            }
            else if (connection?.Credentials.CredentialType == CredentialResolverConnectionType.GetCredentialFromPasswordManagerURL)
            {
                // A password-manager URL lookup runs on a thread-pool task so the calling thread
                // does not wait for it. Nothing awaits the task, so exceptions are caught here and
                // logged instead of being lost.
                Task.Run(() =>
                {
                    try
                    {
                        ActionManager.CopyPassword(engine, connection);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                    }
                });
            }
            else
            {
                ActionManager.CopyPassword(engine, connection);
            }
        }
    };
    internal static ActionState ClipboardUrlState => clipboardUrlState ??= new ActionState
    {
        Visible = (source,states) => states is
            {
                IsSingle: true,
                HasValidConnection: true
            } && (states.CanOpenUrl || !string.IsNullOrEmpty(states.Connection.WebBrowserUrl)) && IsActionAllowedByCheckOut(states) && ActionManager.CanCopyUrl(states.Engine,states.SingleConnection),
        Enabled = (source,states) => states.CurrentConnectionSupported,
        Command = (engine, source) => ActionManager.CopyUrl(engine, source.CurrentConnection!)
    };
    /// <summary>
    /// Shown only in dual-copy mode. Enabling requires the engine to be ready or offline, not in
    /// limited mode, and the vault unlocked.
    /// </summary>
    internal static ActionState ClipboardUserNameState => clipboardUserNameState ??= new ActionState
    {
        Visible = (source, states) => DualCopyAction && StatesCanCopyUsername(states),
        Enabled = (source,states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked,
        Command = (engine, source) =>
        {
            Connection? connection = source.CurrentConnection;
            // Same split as the password copy: a URL-resolved credential is copied on a background
            // task with logged failures, and any other credential is copied synchronously.
            if (connection?.Credentials.CredentialType == CredentialResolverConnectionType.GetCredentialFromPasswordManagerURL)
            {
                Task.Run(() =>
                {
                    try
                    {
                        ActionManager.CopyUserName(engine, connection);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                    }
                });
            }
            else
            {
                ActionManager.CopyUserName(engine, connection!);

            }
        }
    };
    /// <summary>
    /// Visible always returns false, so this state never appears in the menu through its own
    /// predicate; its Enabled and Command rules still apply.
    /// </summary>
    internal static ActionState ClipboardUserNameAndPasswordState => clipboardUserNameAndPasswordState ??= new ActionState
    {
        Visible = (source,states) => false,
        Enabled = (source,states) => states.CurrentConnectionSupported && states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked,
        Command = (engine, source) =>
        {
            // Uses the connection with its group, like the PAM password path, and for URL-resolved
            // credentials runs the copy in the background with failures logged.
            var connection = source.CurrentConnectionWithGroup;
            if (connection?.Credentials.CredentialType == CredentialResolverConnectionType.GetCredentialFromPasswordManagerURL)
            {
                Task.Run(() =>
                {
                    try
                    {
                        ActionManager.CopyUserNameAndPassword(connection);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                    }
                });
            }
            else
            {
                ActionManager.CopyUserNameAndPassword(connection!);
            }
        }
    };

    /// <summary>
    /// Shown only for shortcut entries; the command selects the connection that the shortcut's
    /// SourceID points to.
    /// </summary>
    internal static ActionState NavigateToConnection => navigateToConnection ??= new ActionState
    {
        Visible = (source, states) => IsShortcutType(states),
        Command = (engine, source) => ActionManager.SelectConnection(engine, source.CurrentConnection!.Shortcut.SourceID)
    };

    /// <summary>
    /// Logs a menu analytics event and then starts the update check with false as its argument.
    /// </summary>
    internal static ActionState CheckVersionState => checkVersionState ??= new ActionState
    {
        Command = (engine, source) =>
        {
            AnalyticsManager.AddFeatureEvent(FeatureType.Menu, "CheckForUpdates");
            ActionManager.CheckForUpdate(false);
        }
    };

    /// <summary>
    /// Shown only when both the account username and the stored application password are present in
    /// the options; values that are empty or whitespace-only count as missing.
    /// </summary>
    internal static ActionState ClearApplicationPasswordState => clearApplicationPasswordState ??= new()
    {
        Visible = (_, _) => !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername) &&
                            !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountApplicationPassword),
        Command = (engine, source) =>
        {
            ActionManager.ClearApplicationPasswordState();
        }
    };

}
