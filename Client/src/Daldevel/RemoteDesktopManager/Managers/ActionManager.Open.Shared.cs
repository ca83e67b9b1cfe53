// Members of ActionManager moved whole from ActionManager.GatewaysAndDataSource.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scripts;
using Client.ScriptLang.Data;
using Client.ScriptLang.Web;
using Client.Trust.PAM;
using Client.Utils;
using Client.Views.Embedded;
using Client.Views.MainForm.Toaster;
using Client.VirtualConnectionSources;
using Client.Windows;
using Client.Windows.BatchEdit;
using Daldevel;
using Daldevel.NI.Native;
using Daldevel.ProtocolEngine;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Api;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Web;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.DotNet.Secrets;
using Daldevel.RemoteDesktopManager.Exceptions;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Internal;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Scripts;
using Daldevel.RemoteDesktopManager.ScriptWeb;
using Daldevel.RemoteDesktopManager.Trust.PAM;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.RemoteDesktopManager.Views.Embedded;
using Daldevel.Sdk;
using Daldevel.Utils;
using Daldevel.Web.Requests;
using IActionConnectionSource = Daldevel.RemoteDesktopManager.IConnectionSource;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Applies a refactoring to the source's selected entries, then persists the entries it
        /// added, edited or deleted. Returns false on a null action or source, or when the action
        /// itself declines to run; nothing is saved in those cases.
        /// </summary>
        public static bool ExecuteRefactoring(RefactoringAction refactoringAction, IActionConnectionSource source, Connection targetParent = null)
        {
            if (refactoringAction == null)
            {
                return false;
            }

            if (source == null)
            {
                return false;
            }

            var connectionSource = new ConnectionControlStates(source);

            // The drag-and-drop path is taken only when a drop target is given; a parent
            // refactoring without a target runs through the ordinary Execute.
            if (refactoringAction is ParentConnectionRefactoring parentConnectionRefactoring && targetParent != null)
            {
                if (!parentConnectionRefactoring.DoExecuteFromDragAndDrop(connectionSource.CurrentConnections, targetParent))
                {
                    return false;
                }
            }
            else
            {
                if (!refactoringAction.Execute(connectionSource.CurrentConnections))
                {
                    return false;
                }
            }

            // Each entry is paired with its own data source so that entries drawn from several
            // data sources are saved to the right one.
            var addConnections = refactoringAction.AddedConnection.Select(c => new
            {
                DataSource = DataSourceManager.FromConnection(c),
                Connection = c,
            }).ToArray();
            var deleteConnections = refactoringAction.DeletedConnection.Select(c => new
            {
                DataSource = DataSourceManager.FromConnection(c),
                Connection = c,
            }).ToArray();
            var editConnections = refactoringAction.EditedConnection.Select(c => new
            {
                DataSource = DataSourceManager.FromConnection(c),
                Connection = c,
            }).ToArray();

            // Distinct leaves one batch per data source even when several entries share it.
            var involvedDataSources = addConnections.Concat(deleteConnections).Concat(editConnections).Select(i => i.DataSource).Distinct().ToArray();

            involvedDataSources.ForEach(d =>
            {
                d.BeginBatch();
            });

            // Additions are saved first, then edits, then deletions.
            try
            {
                foreach (var info in addConnections)
                {
                    var conn = info.Connection;
                    if (conn != null)
                    {
                        // An entry that still has a legacy parent is moved into that parent's
                        // regular child list, and the parent is saved instead of the entry, since
                        // the child is stored inside it.
                        if (conn.ParentLegacy != null)
                        {
                            var parent = conn.ParentLegacy;
                            conn.ParentLegacy.RemoveChildLegacy(conn);
                            parent.AddChild(conn);
                            ConnectionManager.SaveConnection(info.DataSource, conn.ParentLegacy);
                        }
                        else
                        {
                            ConnectionManager.SaveConnection(info.DataSource, conn);
                        }
                    }
                }

                foreach (var info in editConnections)
                {
                    var conn = info.Connection;
                    if (conn != null)
                    {
                        if (conn.ParentLegacy != null)
                        {
                            var parent = conn.ParentLegacy;
                            conn.ParentLegacy.RemoveChildLegacy(conn);
                            parent.AddChild(conn);
                            ConnectionManager.SaveConnection(info.DataSource, conn.ParentLegacy);
                        }
                        else
                        {
                            ConnectionManager.SaveConnection(info.DataSource, conn);
                        }
                    }
                }

                // A deleted child with a legacy parent is only detached; saving the parent drops
                // it. Only top-level entries go through DeleteConnection.
                foreach (var info in deleteConnections)
                {
                    var conn = info.Connection;
                    if (conn != null)
                    {
                        if (conn.ParentLegacy != null)
                        {
                            var parent = conn.ParentLegacy;
                            conn.ParentLegacy.RemoveChildLegacy(conn);
                            ConnectionManager.SaveConnection(info.DataSource, parent);
                        }
                        else
                        {
                            ConnectionManager.DeleteConnection(info.DataSource, conn);
                        }
                    }
                }
            }
            finally
            {
                involvedDataSources.ForEach(d =>
                {
                    d.EndBatch();
                });

                UIManager.HideWaitProgress();
            }

            UIManager.FrmMain.RefreshView(false);
            // The selection moves only when the action names entries to select; otherwise the
            // current selection stays.
            if (refactoringAction.ToSelectConnection.Length != 0)
            {
                source.SelectConnections(refactoringAction.ToSelectConnection);
            }

            return true;
        }

        public static void EditMyPrivilegedAccount()
        {
            TemplateManager.EditMyPrivilegedAccount(EngineCurrencyManager.CurrentUIEngine);
        }

        public static void ForgotRDMOPassword()
        {
            TrackingManager.OpenUrl("https://login.daldevel.com");
        }

        /// <summary>
        /// Opens the selected entries. Returns null when nothing is selected, when nothing is left
        /// after refreshing, jump resolution or offline filtering, or when temporary access is
        /// cancelled.
        /// </summary>
        public static ConnectionResult OpenConnections(OpenConnectionMode openConnectionMode, IConnectionSource source, bool checkOpenedConnection = false, bool noJump = false)
        {
            // Control states stay disabled for the whole open sequence and are re-enabled when the
            // using block ends.
            using (new SetControlStatesDisabler())
            {
                if (source?.CurrentConnection is null)
                {
                    return null;
                }

                // The engine is taken from the current entry before any jump substitution, and
                // that engine's role governs the permission check below.
                var engine = EngineCurrencyManager.EngineOrDefault(source.CurrentConnection);

                // With noJump set, a jump entry is swapped for the hosts the jump resolves to, and
                // those hosts are wrapped in a virtual source.
                if (noJump && source.CurrentConnection.IsJump)
                {
                    var jumpConnections = source.CurrentConnections;
                    jumpConnections = jumpConnections.Select(ConnectionManager.FindJumpHost).Where(c => c != null).ToArray();

                    if (jumpConnections.IsNullOrEmpty())
                    {
                        return null;
                    }

                    source = new VirtualConnectionSource(jumpConnections);
                }

                // Entries that refresh to null are dropped.
                var currentConnections = source.CurrentConnections
                    .Select((Connection c) => DoRefreshConnection(source, c, openConnectionMode)).Where(c => c != null).ToArray();

                if (currentConnections.FirstOrDefault() is null)
                {
                    return null;
                }

                //OFFLINE MODE CHECK
                if (OfflineManager.IsOffline)
                {
                    var newList = currentConnections.ToList();
                    var found = false;
                    // The loop runs backwards so that removing an item does not shift the ones
                    // still to be visited.
                    for (var i = newList.Count - 1; i >= 0; i--)
                    {
                        var conn = newList[i];
                        // Offline availability is checked against the current UI engine, not the
                        // per-entry engine used elsewhere.
                        if (!OfflineManager.CanOpenDocumentInOfflineMode(conn, EngineCurrencyManager.CurrentUIEngine))
                        {
                            newList.Remove(conn);
                            found = true;
                        }
                    }

                    if (found)
                    {
                        UIManager.ShowErrorMessage(MsgResources.OneOrMoreSelectedDocumentsAreNotSynchronizedToOfflineAndWillNotBeOpened);
                    }

                    currentConnections = newList.ToArray();
                }

                if (currentConnections.IsNullOrEmpty())
                {
                    return null;
                }


                // A refresh-all request skips the permission and temporary-access checks.
                if (openConnectionMode != OpenConnectionMode.RefreshAllConnections && !engine.Role.CanExecute(currentConnections))
                {
                    // Only a single entry gets the interactive temporary-access prompt. For
                    // several entries the cache is refreshed once and each is checked silently; if
                    // any one fails, the whole open is refused.
                    if (currentConnections.Length == 1)
                    {
                        switch (TemporaryAccessManager.ValidateTemporaryAccess(currentConnections[0], SecurityRoleRight.CanOpen, true, true, DataSourceManager.IsHub))
                        {
                            // Results not listed here fall through and the open continues.
                            case TemporaryAccessResult.Validated: { break; }
                            case TemporaryAccessResult.PopupError: { return ShowUnableToExecute(currentConnections); }
                            case TemporaryAccessResult.PopupCancel: { return null; }
                        }
                    }
                    else
                    {
                        TemporaryAccessManager.RefreshCache(false);
                        if (!currentConnections.All(c => TemporaryAccessManager.ValidateTemporaryAccess(c, SecurityRoleRight.CanOpen, false, false, false) == TemporaryAccessResult.Validated))
                        {
                            return ShowUnableToExecute(currentConnections);
                        }
                    }
                }

                // The first selected entry is captured before filtering so that collapse and
                // minimize act on the original selection.
                var parentCollapsedCheck = source.CurrentConnection;

                currentConnections = CheckOpenedConnections(checkOpenedConnection, openConnectionMode, currentConnections);
                CheckCollapseOnOpen(parentCollapsedCheck);
                var result = DoOpenConnection(currentConnections, new OpenConnectionParameter(openConnectionMode), source);
                CheckMinimizeOnOpen(parentCollapsedCheck, openConnectionMode);
                return result;
            }
        }

        /// <summary>
        /// The engine is resolved from source.CurrentConnection, so a non-null source is required
        /// here even though the entries are passed in directly.
        /// </summary>
        public static ConnectionResult OpenConnections(Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source, bool checkOpenedConnection = false)
        {
            using (new SetControlStatesDisabler())
            {
                if (currentConnections.IsNullOrEmpty())
                {
                    return null;
                }

                var engine = EngineCurrencyManager.EngineOrDefault(source.CurrentConnection);

                if (!engine.Role.CanExecute(currentConnections))
                {
                    if (currentConnections.Length != 1)
                    {
                        TemporaryAccessManager.RefreshCache(false);
                        if (currentConnections.Any(c => TemporaryAccessManager.ValidateTemporaryAccess(c, SecurityRoleRight.CanOpen, false, false, false) != TemporaryAccessResult.Validated))
                        {
                            return ShowUnableToExecute(currentConnections);
                        }
                    }
                    else
                    {
                        switch (TemporaryAccessManager.ValidateTemporaryAccess(currentConnections[0], SecurityRoleRight.CanOpen, true, true, false))
                        {
                            case TemporaryAccessResult.Validated: { break; }
                            case TemporaryAccessResult.PopupError: { return ShowUnableToExecute(currentConnections); }
                            case TemporaryAccessResult.PopupCancel: { return null; }
                        }
                    }
                }

                var parentCollapsedCheck = currentConnections[0];

                currentConnections = CheckOpenedConnections(checkOpenedConnection, openConnectionMode, currentConnections);

                // A failure while opening is logged at debug level and reported as null instead of
                // being thrown.
                try
                {
                    CheckCollapseOnOpen(parentCollapsedCheck);
                    var result = DoOpenConnection(currentConnections, new OpenConnectionParameter(openConnectionMode), source);
                    CheckMinimizeOnOpen(parentCollapsedCheck, openConnectionMode);
                    return result;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return null;
                }
            }
        }

        public static ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionParameter openConnectionParameter = null)
        {
            openConnectionParameter ??= new OpenConnectionParameter();
            // The refresh runs before the control states are disabled; a null result means nothing
            // is opened.
            currentConnection = DoRefreshConnection(null, currentConnection, openConnectionParameter.Mode);

            using (new SetControlStatesDisabler())
            {
                if (currentConnection is null)
                {
                    return null;
                }

                var engine = EngineCurrencyManager.EngineOrDefault(currentConnection);
                if (!engine.Role.CanExecute(currentConnection))
                {
                    switch (TemporaryAccessManager.ValidateTemporaryAccess(currentConnection, SecurityRoleRight.CanOpen, true, true, false))
                    {
                        case TemporaryAccessResult.Validated: break;
                        case TemporaryAccessResult.PopupError: return ShowUnableToExecute(currentConnection);
                        case TemporaryAccessResult.PopupCancel: return null;
                    }
                }

                // A duplicate open works on a copy in client alternate-host mode. The mode is
                // reset to None so the copy opens normally and the duplicate branch is not taken
                // again.
                if (openConnectionParameter.Mode == OpenConnectionMode.OpenDuplicatedConnection)
                {
                    currentConnection = (Connection)currentConnection.Copy(null);
                    currentConnection.AlternateHostMode = AlternateHostMode.Client;

                    openConnectionParameter.Mode = OpenConnectionMode.None;
                    CheckCollapseOnOpen(currentConnection);
                    var copyResult = DoOpenConnection(new[] { currentConnection }, openConnectionParameter, UIManager.FrmMain);
                    CheckCollapseOnOpen(currentConnection);
                    return copyResult;
                }

                try
                {
                    CheckCollapseOnOpen(currentConnection);
                    var result = DoOpenConnection(new[] { currentConnection }, openConnectionParameter, UIManager.FrmMain);
                    CheckCollapseOnOpen(currentConnection);
                    return result;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Entries that have sub-entries are skipped entirely and keep their group, parent and
        /// settings. The others take on the parent's group and ID, and optionally inherited
        /// credentials and VPN.
        /// </summary>
        public static void ParentConnections(Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            foreach (var c in connections)
            {
                if (!engine.HasSubConnections(c))
                {
                    if (useParentCredentials)
                    {
                        c.CredentialConnectionID = "E2CC9029-CA3A-4308-BA54-16D5029BC8ED";
                    }

                    if (useInheritedVPN)
                    {
                        c.VPN = new VPNConnection();
                        c.VPN.Mode = VPNMode.Inherit;
                    }

                    c.Group = parent.Group;
                    c.ParentID = parent.ID.ToString();
                }
            }
        }

        /// <summary>
        /// When licensesOnly is set, licensing becomes the only mode the security window offers;
        /// otherwise it simply opens on licensing.
        /// </summary>
        public static void ManageLicenses(bool licensesOnly = false, string licenseID = null)
        {
            var param = new SecurityManagementOpenParameters(SecurityManagementOpenMode.Licensing)
            {
                LicenseID = licenseID,
            };

            if (licensesOnly)
            {
                param.AvailableModes = [SecurityManagementOpenMode.Licensing];
            }

            ShowSecurityManagement(param);
        }
    }
}
