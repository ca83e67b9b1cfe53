// Members of ActionManager moved whole from ActionManager.ChangeAndCopy.cs (a GTK piece in the copies group): the only copy of them.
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
using Gtk;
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
        public static void CloseConnection(IConnectionSource source)
        {
            var connections = source.CurrentConnections;

            // With several selections each is closed directly, with no embedded tab handling.
            if (connections.Length > 1)
            {
                foreach (var connection in connections)
                {
                    ConnectionManager.CloseConnection(connection);
                }
            }
            else
            {
                // this connection might have been opened with an embedded tab, so verify that connection's tab is still selected
                if (CurrentConnection != null && (source.CurrentConnection != null && CurrentConnection.ID == source.CurrentConnection.ID))
                {
                    // trigger an event notification on the current embedded tab to use its unique close logic
                    EmbeddedViewManager.Close(EmbeddedViewManager.CurrentEmbeddedForm);
                }
                else
                {
                    ConnectionManager.CloseConnection(source.CurrentConnection);
                }
            }
        }

        public static void CloseConnection(Connection connection)
        {
            ConnectionManager.CloseConnection(connection);

            // The short pause gives the close time to finish before the dashboard is refreshed.
            Thread.Sleep(120);

            UIService.FrmMain.RefreshDashboard(); 
        }

        public static void CopyCustomField(Connection connection, int index, ConnectionEngine engine)
        {
            // The entry is refreshed first so the copy uses current data, and every later check
            // runs on that refreshed entry.
            connection = DoRefreshBeforeCopyFromEntry(null, connection);

            if (!CanCopyCustom(connection))
                return;

            // Custom fields are sensitive, so password copy rights are also required.
            if (!CanCopyPassword(connection, engine))
                return;

            if (!ConnectionTypeService.IsSupported(connection))
                return;

            CopyConnectionCustom(connection, index);
        }


        public static void CopyOTP(Connection connection, ConnectionEngine engine)
        {
            connection = DoRefreshBeforeCopyFromEntry(null, connection);

            // Checks and generation run on a copy of the entry, while touch tracking and check-in
            // use the refreshed entry.
            var connectionEncoded = connection.Copy();
            if (!CanCopyOTP(connectionEncoded, engine))
                return;

            // The viewed password message is read before status processing, which can return
            // early.
            var passwordViewedComment = ConnectionManager.GetMessagePasswordViewed(connectionEncoded);
            if (!ConnectionStatusUIManager.ProcessStatus(connectionEncoded, true))
                return;

            string details = null;
            OtpHelper.SetOTPInfo(connectionEncoded, ref details, engine);

            var result = OtpHelper.Generate(connectionEncoded);

            if (result == null)
            {
                UIManager.ShowMessage(MsgResources.NoOTPToCopyToTheClipboard);
            }
            else if (result.Status != OTPResultStatus.Success || string.IsNullOrEmpty(result.Code) || result.Code == "0")
            {
                if(result.Status != OTPResultStatus.NoOTP)
                    UIManager.ShowErrorMessage(OtpHelper.GetErrorMessage(result.Status));
            }
            else if (ClipboardManager.Copy(result.Code))
            {
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                DataEntryConnectionTypeManager.TouchCopyOneTimePassword(connection, passwordViewedComment);
            }

            // After copying, an automatic check-out is released at once, since a one-time code
            // needs no open session.
            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true, false))
            {
                CheckIn(connection, true);
            }
        }

    }
}
