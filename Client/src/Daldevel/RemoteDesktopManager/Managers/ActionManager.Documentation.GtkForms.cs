// GTK form of ActionManager.OpenDocumentation, moved whole from ActionManager.GatewaysAndDataSource.cs (by way of ActionManager.Open.Shared.cs); the build holds its macOS form in 024 src/Managers/ActionManager.Mac.cs.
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
        public static void OpenDocumentation(Connection connection)
        {
            if (connection is null)
            {
                return;
            }

            var embeddedHandbook = new EmbeddedHandbookView(connection);

            EmbeddedViewManager.Open(connection.EngineOrDefault(), connection, embeddedHandbook, false, OpenConnectionMode.Default, false, null);
        }
    }
}
