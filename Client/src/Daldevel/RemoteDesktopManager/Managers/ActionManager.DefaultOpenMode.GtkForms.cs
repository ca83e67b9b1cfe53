// ActionManager.GetDefaultOpenConnectionMode, moved whole from ActionManager.GatewaysAndDataSource.cs (via 7.2.Shared): another version's form (type managers
// this version lacks); the macOS form built is 024 src/Managers/ActionManager.6.cs.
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
        /// The type checks run in a fixed order and the first match decides the action, so an entry
        /// that fits several categories gets the action of the earliest one. An entry that fits
        /// none gets None.
        /// </summary>
        public static OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection)
        {
            if (ConnectionDefinitionManager.IsContactType(currentConnection))
            {
                return ContactTypeManager.GetDefaultAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsDocumentType(currentConnection))
            {
                return DocumentTypeManager.GetDefaultAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsGroupType(currentConnection))
            {
                return GroupConnectionTypeManager.GetDefaultAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsSessionScriptToolType(currentConnection))
            {
                return SessionToolTypeManager.GetDefaultAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsVPNType(currentConnection))
            {
                return ConnectionTypeManager.GetDefaultVPNAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsSyncType(currentConnection))
            {
                return SyncTypeManager.GetDefaultAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsDataEntryType(currentConnection))
            {
                return DataEntryConnectionTypeManager.GetDefaultAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsCredentialType(currentConnection))
            {
                return CredentialTypeManager.GetDefaultAction(currentConnection);
            }

            if (ConnectionDefinitionManager.IsSessionType(currentConnection))
            {
                return ConnectionTypeManager.GetDefaultAction(currentConnection);
            }
            return OpenConnectionMode.None;
        }
    }
}
