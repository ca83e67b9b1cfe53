/*
 * Builds the actions behind the view tabs, entry commands and status commands as lazily created,
 * cached ActionState objects. Each ActionState holds up to three delegates: Visible and Enabled
 * take the invoking source plus a states snapshot, and Command takes the source. Each property
 * assigns its backing field on first read and returns that same instance afterwards. The
 * predicates combine global settings such as OptionManager, LauncherManager and UIManager.ViewMode
 * with shared helper checks like IsNotLimitedMode, CanOpen, IsActionAllowedByCheckOut and
 * AllowEnabledEvenOffline. Commands switch UIManager.ViewMode, hand the selection to ActionManager
 * with an OpenConnectionMode, or apply a status descriptor.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Shell.Kernel;
using DaldevelLegacy.Forms.Styles;

using Client.States;
using Client.Views.Controls;
using Client.Common;
using Client.Windows;
using Client.Managers;

// For migration compatibility
using ViewMode = Daldevel.RemoteDesktopManager.ViewMode;
using AnalyticsManager = Daldevel.RemoteDesktopManager.Kernel.AnalyticsManager;
using UIManager = Daldevel.RemoteDesktopManager.Kernel.UIManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// The Favorites tab shows only outside the launcher, when its tab option is on and local
        /// favorites are allowed, and not when only the shared vault is shown; all four conditions
        /// must hold. Its command only switches the view mode.
        /// </summary>
        public static ActionState FavoriteConnectionState => 
            favoriteConnectionState ?? (favoriteConnectionState = new ActionState()
            {
                Visible = (_, states) =>
                    !LauncherManager.IsLauncher &&
                    OptionManager.Options.UILayoutOption.ShowTabFavorites &&
                    FavoriteManager.AllowLocalFavorites &&
                    !ShowOnlySharedVault(states),
                Command = _ => UIManager.ViewMode = ViewMode.Favorites
            });


        /// <summary>
        /// Same gating as the Favorites tab minus the local-favorites permission, so this tab
        /// depends only on its own layout option, launcher mode and the shared-vault check.
        /// </summary>
        public static ActionState SELROVIAConnectionState => 
            selroviaConnectionState ?? (selroviaConnectionState = new ActionState()
            {
                Visible = (source, states) =>
                    !LauncherManager.IsLauncher &&
                    OptionManager.Options.UILayoutOption.ShowTabSELROVIA &&
                    !ShowOnlySharedVault(states),
                Command = _ => UIManager.ViewMode =  ViewMode.SELROVIA
            });

        /// <summary>
        /// Visibility also requires that the current connection is supported, while enablement is
        /// decided separately by OpenConnectionEnabled; the command opens the selection in Normal
        /// mode.
        /// </summary>
        public static ActionState OpenSessionState => 
            openSessionState ?? (openSessionState = new ActionState()
            {
                Visible = (source, states) => OpenConnectionVisible(states) && states.CurrentConnectionSupported,
                Enabled = (source, states) => OpenConnectionEnabled(states),
                Command = source => ActionManager.OpenConnections(OpenConnectionMode.Normal, source)
            });

        /// <summary>
        /// Shown only when the jump action is both visible and enabled and a jump session exists,
        /// outside limited mode; no Enabled delegate is assigned here. The command reuses the
        /// normal open path with two extra flags.
        /// </summary>
        public static ActionState OpenDirectSessionState =>
            openDirectSessionState ?? (openDirectSessionState = new ActionState()
            {
                Visible =
                    (source, states) => states.JumpVisible && states.JumpEnabled && states.HasJumpSession &&
                                        IsNotLimitedMode(states),
                Command = source => ActionManager.OpenConnections(OpenConnectionMode.Normal, source, false, true)
            });

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, CanViewPam alone makes the action visible;
        /// otherwise the entry must be a non-group document whose document type and subtype report
        /// SupportView.
        /// </summary>
        public static ActionState ViewDocumentState => 
            viewDocumentState ?? (viewDocumentState = new ActionState()
            {
                Visible = (source, states) =>
                    (states.IsDocument && !states.IsGroupSelected && DocumentTypeManager.Find(states.CurrentConnection.Document.DocumentType, states.CurrentConnection.Document.ConnectionSubType).SupportView ||
                     states.CanViewPam),
                Enabled= (source, states) =>
                {
                    // Enablement needs exactly one selected item that is a document, a group or a
                    // PAM-viewable entry; anything else falls through to false.
                    if ((states.IsDocument || states.IsGroupSelected || states.CanViewPam) && states.IsSingle)
                    {
                        // Two alternatives: an online engine passing AllowEnabled, or an
                        // offline-permitted entry that OfflineManager can open offline and that
                        // passes AllowEnabledEvenOffline. For example, with the engine offline the
                        // first branch is false, so only the second can enable the action.
                        return 
                            // Document Case
                            !states.Engine.IsOffline && 
                            AllowEnabled(states) ||
                            // PAM Document Case
                            IsActionAllowedInOfflineMode(states) &&
                            OfflineManager.CanOpenDocumentInOfflineMode(states.CurrentConnection, states.Engine) &&
                            AllowEnabledEvenOffline(states);    
                    }
                    
                    return false;
                },
                Command = source => 
                {
                    // PAM entries are viewed through PamVaultManager, and the early return keeps
                    // them from also going through ActionManager.
                    if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                    {
                        PamVaultManager.ViewDocument(source.CurrentConnection);
                        
                        return;
                    }
                    
                    // Non-PAM entries open in the contextual-menu view-document mode, with the
                    // group-selection flag passed along.
                    ActionManager.OpenConnections(OpenConnectionMode.ViewDocumentFromContextualMenu, source, source.IsGroupSelected);
                }
            });

        /// <summary>
        /// Visibility needs the offline allowance, an embedded script that can be viewed, and edit
        /// rights; no Enabled delegate is set.
        /// </summary>
        public static ActionState ViewScriptState => 
            viewScriptState ?? (viewScriptState = new ActionState()
            {
                Visible = (source, states) => AllowEnabledEvenOffline(states) && states.CanViewEmbeddedScript && states.CanEdit,
                Command = source => 
                {
                    if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                    {
                        PamVaultManager.ViewDocument(source.CurrentConnection);
                        
                        return;
                    }
                    
                    // The using block disposes the editor window once Run returns. The script text
                    // and ReadOnly are set before Run so the window opens already read-only with
                    // the script loaded.
                    using (CodeEditorWindow window = new CodeEditorWindow(ImageResources.RibbonTextCodeLarge, Properties.UIResources.gbEditor))
                    {
                        window.Editor.Source = source.CurrentConnection.Script.EmbeddedScript;
                        window.ReadOnly = true;
                        window.Run();
                    }
                }
            });


        /// <summary>
        /// Hidden for data entries and in limited mode; the command is the
        /// ActionManager.CloseConnection method group itself.
        /// </summary>
        public static ActionState CloseSessionState => 
            closeSessionState ?? (closeSessionState = new ActionState()
            {
                Visible = (source, states) => !states.IsDataEntry && states.CanCloseConnection && IsNotLimitedMode(states) && states.CurrentConnectionSupported,
                Command = ActionManager.CloseConnection
            });

        /// <summary>
        /// Fullscreen is offered only for a single selected connection whose connection type and
        /// subtype support it, and only when checkout rules allow the action.
        /// </summary>
        public static ActionState OpenFullscreenState => 
            openFullscreenState ?? (openFullscreenState = new ActionState()
            {
                Visible = (source, states) => IsNotLimitedMode(states) && states.IsSingle && states.HasConnection && ConnectionTypeManager.SupportFullScreen(states.Connection.ConnectionType,states.Connection.ConnectionSubType) && IsActionAllowedByCheckOut(states),
                Enabled = (source, states) => CanOpen(states),
                Command = source => ActionManager.OpenConnections(OpenConnectionMode.Fullscreen, source)
            });

        /// <summary>
        /// Opens a new connection built from a chosen template merged with the selected session
        /// entry; the visibility checks match the fullscreen action but add IsSessionType and
        /// SupportOpen.
        /// </summary>
        public static ActionState OpenFromTemplateState => 
            openFromTemplateState ?? (openFromTemplateState = new ActionState()
            {
                Visible = (source, states) => IsNotLimitedMode(states) && states.IsSingle && states.HasConnection && states.IsSessionType && states.SupportOpen && IsActionAllowedByCheckOut(states),
                Enabled = (source, states) => CanOpen(states),
                Command = source =>
                {
                    // Returns quietly when the command has no source or no current selection.
                    if (source?.CurrentConnections == null) return;

                    var template = source.CurrentConnection;

                    // The selected entry's status is processed first, and a false result cancels
                    // the whole operation before any template is offered.
                    if (!ConnectionStatusUIManager.ProcessStatus(template))
                    {
                        return;
                    }

                    // A null result means no template was picked, so nothing is opened.
                    var c = TemplateService.SelectTemplate(false,null, false,true);
                    if (c == null)
                    {
                        return;
                    }

                    // The chosen template and the selected entry are combined with a fixed set of
                    // boolean options; the result is held in c, which is what gets opened.
                    TemplateService.ApplySpecificSettingsToTemplate(c, template,
                        true, true, true, true, false, true,
                        false, true, false,
                        true, true, true, false);

                    // After the merge the connection is forced to allow multiple connections and
                    // is marked as neither a local nor a shared template, then opened once in
                    // Normal mode.
                    c.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;
                    c.LocalTemplate = false;
                    c.SharedTemplate = false;

                    ActionManager.OpenConnection(c, new OpenConnectionParameter(OpenConnectionMode.Normal));
                }
            });

        /// <summary>
        /// Hidden for external repositories; enablement goes through IsEditEnabled, which, unlike
        /// most helpers here, also receives the source.
        /// </summary>
        public static ActionState EditConnectionState => 
            editConnectionState ?? (editConnectionState = new ActionState()
            {
                Visible = (source, states) => !states.IsExternalRepository && IsEditSupported(states),
                Enabled = (source, states) => IsEditEnabled(states, source),
                Command = ActionManager.EditConnection
            });

        /// <summary>
        /// Root editing is hidden in the PAM and global-connection views and while favorites are
        /// current, and requires the ManageRoot right. The null check on DataSource runs before
        /// Feature is read because &amp;&amp; short-circuits.
        /// </summary>
        public static ActionState EditRootState =>
            editRootState ?? (editRootState = new ActionState()
            {
                Visible = (source, states) => UIManager.ViewMode != ViewMode.Pam && UIManager.ViewMode != ViewMode.GlobalConnections
                                              && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageRoot) && !FavoriteManager.IsCurrent
                                              && states.Engine.DataSource != null && states.Engine.DataSource.Feature.Root.IsSupported,

                Enabled = (source, states) => AllowEnabledEvenOffline(states) && states.Engine.Role.CanEditRoot,
                Command = source => ActionManager.EditRootSettings()
            });

        /// <summary>
        /// The embedded and external open actions share CanOpen for enablement and differ only in
        /// the support flag checked and the open mode passed.
        /// </summary>
        public static ActionState OpenEmbeddedState => 
            openEmbeddedState ?? (openEmbeddedState = new ActionState()
            {
                Visible = (source, states) => IsNotLimitedMode(states) && states.SupportOpenEmbedded && IsActionAllowedByCheckOut(states),
                Enabled = (source, states) => CanOpen(states),
                Command = source => ActionManager.OpenConnections(OpenConnectionMode.OpenEmbedded, source)
            });

        public static ActionState OpenExternalState => 
            openExternalState ?? (openExternalState = new ActionState()
            {
                Visible = (source, states) => IsNotLimitedMode(states) && states.SupportOpenExternal && IsActionAllowedByCheckOut(states),
                Enabled = (source, states) => CanOpen(states),
                Command = source => ActionManager.OpenConnections(OpenConnectionMode.OpenExternal, source)
            });

        /// <summary>
        /// Opens every selected session entry with a credential entry the user picks, without
        /// changing the selected entries.
        /// </summary>
        public static ActionState OpenFromCredentialEntry => 
            openFromCredentialEntry ?? (openFromCredentialEntry = new ActionState()
            {
                Visible = (source, states) => IsNotLimitedMode(states) && states.CurrentConnections != null && states.IsSessionType && states.SupportOpen && IsActionAllowedByCheckOut(states),
                Enabled = (source, states) => CanOpen(states),
                Command = source =>
                {
                    // Returns quietly when there is no source or no selection.
                    if (source?.CurrentConnections == null) return;

                    // The user selects a credential entry; a null result ends the command without
                    // opening anything.
                    var p = UIService.SelectCredential(null, null, null, false, false, false, true, true, false, false);
                    if (p == null)
                    {
                        return;
                    }

                    // Each non-null entry is copied, user-specific settings are disabled on the
                    // copy, and the chosen credential is applied to the copy only. For example,
                    // with three selected entries where one is null, two copies are opened.
                    var connections = new System.Collections.Generic.List<Connection>();
                    foreach (var c in source.CurrentConnections)
                    {
                        if (c != null)
                        {
                            var c2 = c.Copy();
                            c2.DisableUserSpecificSettings = true;

                            CredentialTypeManager.ApplyCredentialEntry(p, c2);
                            connections.Add(c2);
                        }
                    }

                    // All prepared copies are opened together in Normal mode.
                    ActionManager.OpenConnections(connections.ToArray(), OpenConnectionMode.Normal, source, false);
                }
            });

        /// <summary>
        /// Defines only a command, so whether it is shown or enabled is left to ActionState itself.
        /// </summary>
        public static ActionState PasswordGeneratorState => 
            passwordGeneratorState ?? (passwordGeneratorState = new ActionState()
            {
                Command = c => UIManager.ShowPasswordGenerator(false, null)
            });



        /// <summary>
        /// Like the password generator, this state defines only a command that opens the SSH key
        /// generator.
        /// </summary>
        public static ActionState SshKeyGeneratorSate =>
            sshKeyGeneratorState ?? (sshKeyGeneratorState = new ActionState()
            {
                Command = c => UIManager.ShowSSHKeyGenerator()
            });

        /// <summary>
        /// Unlike the other tab states, there is no launcher check; the tab depends on its layout
        /// option, PrivateConnectionManager support and the shared-vault check.
        /// </summary>
        public static ActionState PersonalConnectionState =>
            personalConnectionState ?? (personalConnectionState = new ActionState()
            {
                Visible = (source, states) =>
                    OptionManager.Options.UILayoutOption.ShowTabPersonalConnections &&
                    PrivateConnectionManager.IsSupported() &&
                    !ShowOnlySharedVault(states),
                Command = _ => UIManager.ViewMode = ViewMode.PersonalConnections
            });

        /// <summary>
        /// The PAM tab needs its layout option, PAM support and no shared-vault-only mode, and it
        /// is hidden in the launcher.
        /// </summary>
        public static ActionState PamVaultState => 
            pamVaultState ?? (pamVaultState = new ActionState()
            {
                Visible = (source, states) => !LauncherManager.IsLauncher &&
                        OptionManager.Options.UILayoutOption.ShowTabPamVault &&
                        PamVaultManager.IsSupported &&
                        !ShowOnlySharedVault(states),

                Command = source =>
                {
                    // The PAM license is checked against the data source of the engine for the
                    // current connection, or the default engine. On failure the error is shown and
                    // the view mode stays as it was.
                    if (!LicenseManager.HasValidPAMLicense(EngineCurrencyManager.EngineOrDefault(source.CurrentConnection).DataSource, out var errorMessage))
                    {
                        UIManager.ShowErrorMessage(errorMessage);
                        
                        return;
                    }
                    
                    UIManager.ViewMode = ViewMode.Pam;
                }
            });

        /// <summary>
        /// Visible when the current data source supports editing global connections, outside the
        /// launcher and when not showing only the shared vault.
        /// </summary>
        public static ActionState GlobalVaultState =>
            globalVaultState ?? (globalVaultState = new ActionState()
            {
                Visible = (_, states) => !LauncherManager.IsLauncher &&
                                         OptionManager.Options.UILayoutOption.ShowTabGlobalConnections &&
                                         GlobalConnectionManager.IsEditSupported(states.Engine.DataSource) &&
                                         !ShowOnlySharedVault(states),

                Command = _ =>
                {
                    // The analytics feature event is recorded before the view switches.
                    AnalyticsManager.AddFeatureEvent(AnalyticsManager.FeatureType.GlobalVault);
                    UIManager.ViewMode = ViewMode.GlobalConnections;
                }
            });

        /// <summary>
        /// Hidden for PAM entries and while the favorites vault is current. Enabling needs a single
        /// connection or a group, edit rights, the checkout and offline allowances, a selection
        /// other than root, and a tree as the source.
        /// </summary>
        public static ActionState RenameConnectionState =>
            renameConnectionState ?? (renameConnectionState = new ActionState()
            {
                Visible = (source, states) => !states.IsPam && !IsFavoritesVault,
                Enabled = (source, states) =>
                    ((states.IsSingle && states.HasConnection) || states.IsGroupSelected) && states.CanEdit &&
                        IsActionAllowedByCheckOut(states) &&
                        IsActionAllowedInOfflineMode(states) &&
                        !states.IsRootSelected &&
                        IsTreeSource(source) && AllowEnabledEvenOffline(states),
                Command = ActionManager.BeginRename
            });


        /// <summary>
        /// For an RDMSConnectionDataSource with a connection selected, the action is hidden when
        /// that connection is a legacy child. For other data sources, or when only a group is
        /// selected, the last clause is always true. No command is assigned here.
        /// </summary>
        public static ActionState StatusConnectionState =>
            statusConnectionState ?? (statusConnectionState = new ActionState()
            {
                Visible = (source, states) => states.Engine.DataSource.Feature.Status.IsSupported &&
                            (states.HasConnection || states.IsGroupSelected) && 
                            !states.IsRootSelected && 
                            IsActionAllowedByCheckOut(states) && 
                            IsActionAllowedInOfflineMode(states) &&
                            states.CanEdit && (!(states.Engine.DataSource is RDMSConnectionDataSource) || !states.HasConnection || !states.Connection.IsChildLegacy),

                Enabled = (_, states) => IsNotLimitedMode(states),
            });

        /// <summary>
        /// Each status command below looks up a descriptor by a fixed identifier and passes it to
        /// StatusClick together with CurrentConnectionsWithGroups, so selected groups are included
        /// along with connections.
        /// </summary>
        public static ActionState RemoveStatusConnectionState =>
            removeStatusConnectionState ?? (removeStatusConnectionState = new ActionState()
            {
                Command = source => ConnectionStatusUIManager.StatusClick(
                    ConnectionStatusManager.FindConnectionStatusDescriptor("{B299F468-BC24-43cb-9417-4FEDFC813E7C}"),
                    source.CurrentConnectionsWithGroups)
            });

        public static ActionState LockedStatusConnectionState =>
            lockedStatusConnectionState ?? (lockedStatusConnectionState = new ActionState()
            {
                Command = source => ConnectionStatusUIManager.StatusClick(
                    ConnectionStatusManager.FindConnectionStatusDescriptor("{DE4018E0-38E4-416b-AB4E-DEA6B754C711}"),
                    source.CurrentConnectionsWithGroups)
            });

        public static ActionState DisabledStatusConnectionState =>
            disabledStatusConnectionState ?? (disabledStatusConnectionState = new ActionState()
            {
                Command = source => ConnectionStatusUIManager.StatusClick(
                    ConnectionStatusManager.FindConnectionStatusDescriptor("{380B6ED9-94F9-4e1e-B4F6-72714B9D44CD}"),
                    source.CurrentConnectionsWithGroups)
            });

        /// <summary>
        /// This command follows the same pattern as the three before it; only the descriptor
        /// identifier differs.
        /// </summary>
        public static ActionState WarningStatusConnectionState =>
            warningStatusConnectionState ?? (warningStatusConnectionState = new ActionState()
            {
                Command = source => ConnectionStatusUIManager.StatusClick(
                    ConnectionStatusManager.FindConnectionStatusDescriptor("{123A44CB-7EDC-4ecb-926B-031793668148}"),
                    source.CurrentConnectionsWithGroups)
            });
    }
}
