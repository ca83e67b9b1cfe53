using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Services;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;
using Client.Helpers;
using Client.Windows.ConnectionSettings;
using Daldevel.Cadeau.Models;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Forms.CredentialsHandling;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Microsoft.Win32;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        private static void DoEntryView(Connection currentConnection, OpenSessionComment prompt)
        {
            SELROVIAConnectionManager.Add(currentConnection);

            if (currentConnection.OpenEmbedded)
            {
                var editor = ConnectionEditorManager.GetEditor(currentConnection, ConnectionEditMode.Edit, ConnectionEditMethod.Manual, false);

                LogManager.LogConnectionViewed(currentConnection, BusinessResources.ConnectionLogMessage_ConnectionViewed, prompt, ConnectionLogMessage.ConnectionView);

                EmbeddedViewManager.OpenEmbeddedForm(currentConnection.EngineOrDefault(), currentConnection, editor);
            }
        }

        /// <summary>
        /// The entry's view, as ActionManager.ExecuteAndExport.Shared.cs opens it (024's OpenConnectionView on macOS).
        /// </summary>
        private static void OpenConnectionView(Connection connection, OpenSessionComment openSessionComment) => DoEntryView(connection, openSessionComment);
    }
}
