// GTK forms of ActionManager members moved whole from ActionManager.TemplatesAndMessages.cs; the build holds their macOS forms in 024 src/Managers/ActionManager.Mac.Embed.cs.
using System;
using Client;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.IdentityModel;
using Daldevel.Licensing;
using Daldevel.NetworkManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Device;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.ConnectionShare;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.ConnectionShare;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Text;
using Daldevel.Utils;
using Gtk;
using RemoteDesktopManager.AddOn;
using Client.Windows;
using Client.Windows.DaldevelSend;
using Client.Windows.Management;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    using TerminalCommandPaletteWindow = Client.Windows.TerminalCommandPaletteWindow;

    #region UI Rule
    public static partial class ActionManager
    {
        public static void ViewPamConnectionPendingCheckouts(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            using (var window = new PamConnectionPendingCheckoutsWindow(connection))
            {
                window.Run();
            }
        }

        public static void SendViaMessage(Connection[] connections)
        {
            using (var win = new SendSecureMessageWindow(null))
            {
                // The caller's array is reversed in place before loading.
                Array.Reverse(connections);
                win.LoadConnections(null, connections);

                if (win.Run() == (int)ResponseType.Ok)
                {
                    UIManager.ShowWaitProgress(MsgResources.SendingMessage);

                    try
                    {
                        // The same message object is sent once per recipient, with only the recipient
                        // ID changed each time.
                        foreach (var recipient in win.Recipients)
                        {
                            win.Message.ToUserId = recipient.ToGuid();
                            DataSourceMessageManager.SendMessage(win.Message);
                        }
                    }
                    finally
                    {
                        UIManager.HideWaitProgress();
                    }

                    UIManager.ShowValidationMessage(MsgResources.MessageSent);
                }
            }
        }

        public static void RefreshTemplates()
        {
            var tplView = EmbeddedViewManager.TemplateOptionsView;
            if (tplView == null)
            {
                return;
            }
            // The view's data source is set before refreshing so it lists that source's templates.
            tplView.CurrentDataSourceID = ConnectionManager.DataSourceID;
            tplView.RefreshData();
        }
    }
    #endregion
}
