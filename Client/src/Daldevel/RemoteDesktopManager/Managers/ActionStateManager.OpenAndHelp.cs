/*
 * Builds the open, edit, delete, navigation and help actions as cached ActionState objects, each
 * created on first read through ??= and then reused. An ActionState pairs an optional Visible
 * predicate and an optional Enabled predicate, both evaluated against the current selection
 * states, with a Command delegate that receives the engine and the selection source. Most
 * predicates combine shared helpers such as IsNotLimitedMode, AllowEnabledEvenOffline,
 * IsActionAllowedByCheckOut and CanOpen, so one helper change shifts many actions at once. Most
 * commands hand work to ActionManager, usually OpenConnections with a different
 * OpenConnectionMode, while some switch UIManager.ViewMode instead.
 */
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Windows;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients.Enums;
using Daldevel.RemoteDesktopManager.Engine;
using Avalonia.Layout;
using Client.Views.Controls;
using Client.Windows;
using Microsoft.Win32;
using Client.Business_Temp;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Dialogs;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Backup;
using Daldevel.RemoteDesktopManager.Automation;
using Daldevel.RemoteDesktopManager.Business.Automation;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Helper class to configure different action state used in the app.
    /// </summary>
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// Help-menu style action that only sets a Command, so no visibility or enabled rule is
        /// defined for it here.
        /// </summary>
        internal static ActionState BlogState
        {
            get
            {
                // The ??= assignment builds the ActionState on the first read and returns that
                // same instance afterwards, so its delegates are created once and shared by every
                // caller.
                return blogState ??= new ActionState
                {
                    Command = (_, _) => ActionManager.ShowBlog()
                };
            }
        }

        internal static ActionState AcademyState
        {
            get
            {
                return academyState ??= new ActionState
                {
                    Command = (_, _) => ActionManager.ShowAcademy()
                };
            }
        }

        /// <summary>
        /// Delete action whose enabled rule combines data-source rights, read-only state and
        /// checkout ownership.
        /// </summary>
        internal static ActionState DeleteConnectionState
        {
            get
            {
                // Visible needs three things: the source must be non-PAM or a PAM source that
                // supports deletion, the delete feature must be supported, and the favorites vault
                // must not be current. Enabled applies a chain of && checks, and its last operand
                // is a parenthesized OR. That OR passes when no checkout is held by another user
                // (All is true for an empty list), or a group or the root is selected, or the user
                // is an admin or vault owner. Example: a non-admin selects one entry checked out
                // by someone else, so the action is disabled.
                return deleteConnectionState ??= new ActionState
                {
                    Visible = (_, states) => { return (!states.IsPam || states.Engine.DataSource.Pam.IsDeleteSupported) && states.Feature.Delete.IsSupported && !IsFavoritesVault; },
                    Enabled = (source, states) => { return AllowEnabledEvenOffline(states) && !IsFavoritesVault && (states.CurrentConnections.Length > 0 || source.CurrentGroupConnection is not null) && states.Engine.Security.EnableDelete(states.ConnectionWithGroup) && !states.Engine.IsReadOnly && !states.HasCrossDepartmentGroup && (states.CheckoutInfos.All(c => !c.IsCheckedOutByOtherUser(states.Engine.Context.User.UserID))
                    || states.IsGroupSelected
                    || states.IsRootSelected
                    || states.Engine.IsAdminOrVaultOwner); },
                    Command = (engine, source) => ActionManager.DeleteConnections(engine, source)
                };
            }
        }

        internal static ActionState CloseSessionState
        {
            get
            {
                // Command is given as the ActionManager.CloseConnection method group rather than a
                // lambda. No Enabled predicate is defined, only the visibility rule.
                return closeSessionState ??= new ActionState()
                {
                    Visible = (_, states) => !states.IsDataEntry && states.CanCloseConnection && IsNotLimitedMode(states) && states.CurrentConnectionSupported,
                    Command = ActionManager.CloseConnection
                };
            }
        }

        internal static ActionState EditConnectionState
        {
            get
            {
                // Visibility and enabled rules are delegated to IsEditSupported and IsEditEnabled.
                // External repositories are additionally hidden here.
                return editConnectionState ??= new ActionState
                {
                    Visible = (_, states) => !states.IsExternalRepository && IsEditSupported(states),
                    Enabled = (source, states) => IsEditEnabled(states, source),
                    Command = (engine, source) => ActionManager.EditConnection(engine, source)
                };
            }
        }

        internal static ActionState EditRootState
        {
            get
            {
                // The DataSource null check comes before DataSource.Feature. Because &&
                // short-circuits, Feature is never read when no data source is loaded. The action
                // is also hidden in both credential repository views and while favorites are
                // current.
                return editRootState ??= new ActionState
                {
                    Visible = (_, states) => UIManager.ViewMode is not ViewMode.CredentialRepositoryDashboard
                                             && UIManager.ViewMode is not ViewMode.CredentialRepository
                                             && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.EditRootMetaData)
                                             && !FavoriteManager.IsCurrent
                                             && states.Engine.DataSource is not null
                                             && states.Engine.DataSource.Feature.Root.IsSupported,
                    Enabled = (_, states) => AllowEnabledEvenOffline(states) && states.Engine.Role.CanEditRoot,
                    Command = (engine, _) => ActionManager.EditRootSettings(engine)
                };
            }
        }

        internal static ActionState FavoriteConnectionState
        {
            get
            {
                // Rather than running an ActionManager call, the command switches the main view to
                // favorites. It is shown only outside launcher mode, when the favorites tab option
                // and local favorites are both on, and when not restricted to the shared vault.
                return favoriteConnectionState ??= new ActionState
                {
                    Visible = (_, states) => !LauncherManager.IsLauncher
                                             && OptionManager.Options.UILayoutOption.ShowTabFavorites
                                             && FavoriteManager.AllowLocalFavorites
                                             && !ShowOnlySharedVault(states),
                    Command = (_, _) => UIManager.ViewMode = ViewMode.Favorite
                };
            }
        }

        internal static ActionState ForumState
        {
            get
            {
                return forumState ??= new ActionState
                {
                    Command = (_, _) => ActionManager.ShowForum()
                };
            }
        }

        internal static ActionState HelpOnlineState
        {
            get
            {
                return helpOnlineState ??= new ActionState
                {
                    Command = (_, _) => ActionManager.ShowHelp()
                };
            }
        }

        internal static ActionState HomePageState
        {
            get
            {
                // Like the blog, academy, forum and help actions, this only opens an external page
                // through ActionManager and has no predicates.
                return homePageState ??= new ActionState
                {
                    Command = (_, _) => ActionManager.ShowHome()
                };
            }
        }

        internal static ActionState OpenedConnectionState
        {
            get
            {
                // Switches the view to the opened-connections list, gated by the launcher flag,
                // the layout option and the shared-vault restriction.
                return openedConnectionState ??= new ActionState
                {
                    Visible = (_, states) => !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabOpenedConnections && !ShowOnlySharedVault(states),
                    Command = (_, _) => UIManager.ViewMode = ViewMode.OpenedConnection
                };
            }
        }

        internal static ActionState SELROVIAConnectionState
        {
            get
            {
                // Follows the same pattern as the opened-connections tab, but under the
                // ShowTabSELROVIA option. Its command selects ViewMode.MostRecentlyUsed.
                return selroviaConnectionState ??= new ActionState
                {
                    Visible = (_, states) => !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabSELROVIA && !ShowOnlySharedVault(states),
                    Command = (_, _) => UIManager.ViewMode = ViewMode.MostRecentlyUsed
                };
            }
        }

        internal static ActionState OpenSessionState
        {
            get
            {
                // The standard open action, in Normal mode. It is visible only when the current
                // connection type is supported as well as openable.
                return openSessionState ??= new ActionState
                {
                    Visible = (_, states) => OpenConnectionVisible(states) && states.CurrentConnectionSupported,
                    Enabled = (_, states) => OpenConnectionEnabled(states),
                    Command = (engine, source) => ActionManager.OpenConnections(engine, OpenConnectionMode.Normal, source)
                };
            }
        }

        internal static ActionState OpenWithParametersState
        {
            get
            {
                // Only visibility and enabled rules are set here. The DisableOpenWithParameters
                // policy is checked in both, and Enabled further requires a session type outside
                // the global vault.
                return openWithParametersState ??= new ActionState
                {
                    Visible = (_, states) => states.SupportOpen && IsActionAllowedByCheckOut(states) && !PolicyManager.Policy.DisableOpenWithParameters && AllowEnabledEvenOffline(states) && !states.IsSealed,
                    Enabled = (_, states) => states.IsSessionType && !PolicyManager.Policy.DisableOpenWithParameters && !IsGlobalVault(states)
                };
            }
        }

        internal static ActionState OpenDirectSessionState
        {
            get
            {
                // Shown only when the jump option is both visible and enabled and a jump session
                // exists. It calls OpenConnections in Normal mode like OpenSessionState, differing
                // only in the two trailing arguments false and true.
                return openDirectSessionState ??= new ActionState
                {
                    Visible = (_, states) => states.JumpVisible && states.JumpEnabled && states.HasJumpSession && IsNotLimitedMode(states),
                    Command = (engine, source) => ActionManager.OpenConnections(engine, OpenConnectionMode.Normal, source, false, true)
                };
            }
        }

        internal static ActionState ViewDocumentState
        {
            get
            {
                // For a document, Visible requires a non-group selection whose document type
                // reports SupportView. Otherwise it falls back to CanViewPam. Enabled needs a
                // single selection plus one of two paths: online with AllowEnabled, or offline
                // when the action is allowed offline and OfflineManager can open this document
                // offline.
                return viewDocumentState ??= new ActionState()
                {
                    Visible = (_, states) => (states.IsDocument && !states.IsGroupSelected && DocumentTypeManager.Find(states.Engine, states.CurrentConnection.Document.DocumentType, states.CurrentConnection.Document.ConnectionSubType).SupportView) || states.CanViewPam,
                    Enabled = (_, states) => (states.IsDocument || states.IsGroupSelected || states.CanViewPam) && states.IsSingle &&
                        ((!states.Engine.IsOffline && AllowEnabled(states)) ||
                        (IsActionAllowedInOfflineMode(states) && OfflineManager.CanOpenDocumentInOfflineMode(states.Engine, states.CurrentConnection) && AllowEnabledEvenOffline(states))),
                    Command = (engine, source) =>
                    {
                        // PAM entries go through PamVaultManager. Every other entry is opened in
                        // ViewDocument mode, with IsGroupSelected passed on so a group selection
                        // is handled by OpenConnections.
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                        {
                            PamVaultManager.ViewDocument(engine, source.CurrentConnection);
                        }
                        else
                        {
                            ActionManager.OpenConnections(engine, OpenConnectionMode.ViewDocument, source, source.IsGroupSelected);
                        }
                    }
                };
            }
        }

        internal static ActionState OpenFullscreenState
        {
            get
            {
                // IsSingle and HasValidConnection are checked before states.Connection is read.
                // Short-circuiting therefore skips the fullscreen-support lookup when there is no
                // single valid connection.
                return openFullscreenState ??= new ActionState
                {
                    Visible = (_, states) => IsNotLimitedMode(states) && states.IsSingle && states.HasValidConnection
                                             && ConnectionTypeManager.SupportFullScreen(states.Engine, states.Connection.ConnectionType, states.Connection.ConnectionSubType)
                                             && IsActionAllowedByCheckOut(states),
                    Enabled = (_, states) => CanOpen(states),
                    Command = (engine, source) => ActionManager.OpenConnections(engine, OpenConnectionMode.FullScreen, source)
                };
            }
        }

        internal static ActionState OpenFromTemplateState
        {
            get
            {
                // Opens the selected entry's credentials and settings through a template the user
                // picks, in Normal mode.
                return openFromTemplateState ??= new ActionState
                {
                    Visible = (_, states) => IsNotLimitedMode(states)
                                             && states.IsSingle
                                             && states.HasValidConnection
                                             && states.IsSessionType
                                             && states.SupportOpen
                                             && IsActionAllowedByCheckOut(states),
                    Enabled = (_, states) => CanOpen(states),
                    Command = (engine, source) =>
                    {
                        // A null source or null selection ends the command without opening
                        // anything.
                        if (source?.CurrentConnections is null)
                        {
                            return;
                        }
                        var connection = source.CurrentConnection;

                        // To close busy processes that were opened from this templates.
                        if (!ConnectionStatusUIManager.ProcessStatus(engine, connection))
                        {
                            // A false result from ProcessStatus stops the command before any
                            // template is chosen.
                            return;
                        }

                        // Add a template
                        var template = TemplateService.SelectTemplate(false);
                        // A null template means nothing was selected, so nothing is opened.
                        if (template is null)
                        {
                            return;
                        }

                        // User name, domain, password and tags (and, by this version's defaults,
                        // the host, description, group, information and name) come from the
                        // selected entry; the rest stays as the template defines it.
                        TemplateService.ApplySpecificSettingsToTemplate(template, connection,
                                                                        applyUsername: true,
                                                                        applyDomain: true,
                                                                        applyPassword: true,
                                                                        applyTags: true);
                        
                        // Setting this to True lets the session built from the template open even
                        // when another one already exists.
                        template.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;

                        // Clearing both template flags means the object is opened as an ordinary
                        // connection instead of being marked as a shared or local template.
                        template.SharedTemplate = false;
                        template.LocalTemplate = false;

                        // Only the single CurrentConnection is used to fill the template, even
                        // when several connections are selected.
                        ActionManager.OpenConnection(engine, template, new OpenConnectionParameter(OpenConnectionMode.Normal));
                    }
                };
            }
        }

        internal static ActionState OpenEmbeddedState
        {
            get
            {
                // Opens in Embedded mode, and is visible only when the selection supports embedded
                // opening and checkout rules allow it.
                return openEmbeddedState ??= new ActionState
                {
                    Visible = (_, states) => IsNotLimitedMode(states)
                                             && states.SupportOpenEmbedded
                                             && IsActionAllowedByCheckOut(states),
                    Enabled = (_, states) => CanOpen(states),
                    Command = (engine, source) => ActionManager.OpenConnections(engine, OpenConnectionMode.Embedded, source)
                };
            }
        }

        internal static ActionState OpenExternalState
        {
            get
            {
                // Opens in External mode, mirroring the embedded action with SupportOpenExternal
                // in place of SupportOpenEmbedded.
                return openExternalState ??= new ActionState
                {
                    Visible = (_, states) => IsNotLimitedMode(states) && states.SupportOpenExternal && IsActionAllowedByCheckOut(states),
                    Enabled = (_, states) => CanOpen(states),
                    Command = (engine, source) => ActionManager.OpenConnections(engine, OpenConnectionMode.External, source)
                };
            }
        }

        internal static ActionState OpenFromCredentialEntry
        {
            get
            {
                // Opens each selected session with the credentials from a credential entry the
                // user picks.
                return openFromCredentialEntry ??= new ActionState
                {
                    Visible = (_, states) => IsNotLimitedMode(states) && states.CurrentConnections is not null
                                             && states.IsSessionType
                                             && states.SupportOpen
                                             && IsActionAllowedByCheckOut(states),
                    Enabled = (_, states) => CanOpen(states),
                    Command = (engine, source) =>
                    {
                        if (source?.CurrentConnections is null)
                        {
                            return;
                        }

                        // The positional boolean flags are passed to SelectCredential unchanged. A
                        // null result means no credential was chosen.
                        var selectedCredential = UIService.SelectCredential(null,
                                                                            null,
                                                                            null,
                                                                            false,
                                                                            false,
                                                                            false,
                                                                            true,
                                                                            true,
                                                                            false,
                                                                            false);

                        if (selectedCredential == null)
                        {
                            return;
                        }

                        // The connections to open are collected here, one per non-null selected
                        // entry.
                        var connections = new List<Connection>();
                        foreach (var connection in source.CurrentConnections)
                        {
                            if (connection is null)
                            {
                                continue;
                            }

                            // The credential is applied to the object returned by Copy, and that
                            // object is what gets opened, not the selected entry itself.
                            var clone = connection.Copy();
                            clone.DisableUserSpecificSettings = true;  // Ignore user specific settings for this dialog
                            CredentialTypeManager.ApplyCredentialEntry(selectedCredential, clone);
                            connections.Add(clone);
                        }

                        // If every selected entry was null, an empty array is still passed to
                        // OpenConnections.
                        ActionManager.OpenConnections(engine, connections.ToArray(), OpenConnectionMode.Normal, source);
                    }
                };
            }
        }

        internal static ActionState PasswordGeneratorState
        {
            get
            {
                return passwordGeneratorState ??= new ActionState
                {
                    Command = (engine, source) =>
                    {
                        // With a current connection, the generator receives the complexity found
                        // by that connection's PasswordComplexityId. Without one, it receives
                        // null.
                        UIManager.ShowPasswordGenerator(engine, false, source.CurrentConnection is not null ? PasswordComplexityManager.GetPasswordComplexity(engine, source.CurrentConnection?.Security.PasswordComplexityId) : null);
                    }
                };
            }
        }

        internal static ActionState SshKeyGeneratorSate
        {
            get
            {
                // Only a Command is set, which calls ActionManager.ShowSShKeyGenerator with no
                // engine or selection.
                return sshKeyGeneratorState ??= new ActionState
                {
                    Command = (_, _) =>
                    {
                        ActionManager.ShowSShKeyGenerator();
                    }
                };
            }
        }
    }
}
