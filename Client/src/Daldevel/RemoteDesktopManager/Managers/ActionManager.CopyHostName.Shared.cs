// Members of ActionManager moved whole from ActionManager.CloseAndCopyOtp.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;
using Dropbox.Api.Files;
using System.Linq.Expressions;
using System.Threading;
using Client.Entities;
using static Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Microsoft.Win32;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Managers.ConnectionManager;
using Daldevel.RemoteDesktopManager.RPC;
using static Daldevel.RemoteDesktopManager.Managers.EmbeddedViewManager;
using static Daldevel.RemoteDesktopManager.ConnectionType;
using Client.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static bool CopyHostName(Connection[] connections)
        {
            if (!CanCopyHostName(connections))
                return false;

            var resultCopy = string.Empty;
            var separator = string.Empty;
            foreach (var connection in connections)
            {
                var connectionTmp = DoRefreshBeforeCopyFromEntry(null, connection);

                var connectionEncoded = connectionTmp.Copy();
                
                // Entry and macro group types have no host name and are skipped.
                if (connectionEncoded.ConnectionType != ConnectionType.Entry && connectionEncoded.ConnectionType != ConnectionType.MacroGroup)
                {
                    // An entry is included only when its status handling allows it.
                    if (ConnectionStatusUIManager.ProcessStatus(connectionEncoded))
                    {
                        var url = ConnectionManager.ExtractHostName(connectionEncoded);
                        if (!string.IsNullOrEmpty(url))
                        {
                            // Host names are joined by new lines and empty ones are skipped. For
                            // example hosts a and b give "a" and "b" on two lines with no trailing
                            // new line.
                            resultCopy = $"{resultCopy}{separator}{url}";
                            separator = Environment.NewLine;
                        }
                    }
                }
            }

            if (ClipboardManager.Copy(resultCopy, false, true))
            {
                // The message uses the plural form when the copied text holds a new line.
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, resultCopy.Contains(Environment.NewLine) ? MsgResources.HostNamesWereCopiedInTheClipboard : MsgResources.HostNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUrlLarge);
            }
            else
            {
                return false;
            }

            // A clipboard copy that succeeds with an empty text still returns false.
            return !string.IsNullOrEmpty(resultCopy);
        }

        public static bool CanViewPassword(Connection currentConnection, ConnectionEngine engine, bool checkSupportCopyCredentials = true)
        {
            if (currentConnection == null || currentConnection.IsExternalRepository)
                return false;

            // Callers that check the credential resolver themselves can pass false to skip it
            // here.
            if (checkSupportCopyCredentials)
            {
                CredentialResolverConnectionTypeDescriptor credentialResolverDescriptor = CredentialTypeManager.Find(currentConnection);
                if (credentialResolverDescriptor != null && !credentialResolverDescriptor.SupportCopyCredentials)
                    return false;
            }

            return engine.Security.CanViewPassword(currentConnection, false, false);
        }
    }
}
