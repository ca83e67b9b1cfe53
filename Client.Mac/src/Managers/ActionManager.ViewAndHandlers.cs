using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Client.AuthenticationServices;
using Daldevel.RemoteDesktopManager.Compatibility;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Client.ViewController;
using Client.Interface;
using Core.Shell;
using Core.Environments;
using Core.Data;
using RemoteDesktopManager.AddOn;
using Core.IO;

using Core.Graphics;
using Core.ExtensionMethods;
using Core.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Forms.Embedded;
using Daldevel.AutomationServerExtended;
using Daldevel.RemoteDesktopManager.Data;




using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
#if __MAC__
using Foundation;
using AppKit;
using CoreGraphics;
using WebKit;
using Client.Mac;
using MonoMac.UIAdapter;

#endif

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
       
        public static Connection[] UnParentConnection(Connection subConnection)
        {
            var result = new List<Connection>();

            var oldParent = subConnection.Parent;
            subConnection.Group = subConnection.Parent.Group;

            if (!string.IsNullOrEmpty(subConnection.CredentialConnectionID))
            {
                if (subConnection.CredentialConnectionID == "-1")
                {
                    subConnection.HostUserName = subConnection.Parent.HostUserName;
                    subConnection.HostDomain = subConnection.Parent.HostDomain;
                    subConnection.HostPassword = subConnection.Parent.HostPassword;

                    if (!string.IsNullOrEmpty(subConnection.Parent.CredentialConnectionID))
                    {
                        subConnection.CredentialConnectionID = subConnection.Parent.CredentialConnectionID;
                    }
                    else
                    {
                        subConnection.CredentialConnectionID = string.Empty;
                    }
                }
            }
            var dataConnection = new ConnectionSubData(subConnection);
            var subConnectionClone = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceParentVariables(SerializationManager.SaveObjectToString(subConnection), subConnection, false), false);
            if (subConnectionClone == null)
            {
                LogManager.LogSilentError("Error while cloning connection. Parent Error: " + subConnection.Parent.NameExpanded + " ; SubConnection Error: " + subConnection.NameExpanded, true);
                return null;
            }

            dataConnection.Restore(subConnectionClone);

            subConnectionClone.Parent = null;
            if (subConnection.VPN != null)
            {
                if (subConnection.VPN.Mode == Daldevel.RemoteDesktopManager.VPNMode.Custom)
                {
                    subConnectionClone.VPN = subConnection.Parent.VPN.Clone();
                }
            }
            result.Add(subConnectionClone);

            //remove from old parent connection
            oldParent.RemoveChild(subConnection);
            result.Add(oldParent);

            return result.ToArray();
        }
        
        public static Connection[] UnParentSubConnections(Connection[] connections)
        {
            var result = new List<Connection>();

            foreach (var connection in connections)
            {
                if (connection.Parent != null)
                {
                    var elements = ActionManager.UnParentConnection(connection);

                    if (elements == null)
                    {
                        return null;
                    }

                    result.AddRange(elements);
                }
            }

            return result.ToArray();
        }

        public static void ViewApplicationLog()
        {
            string content = string.Empty;
            if (File.Exists(FileManager.LogFileName))
            {
                content = FileUtils.ReadAllText(FileManager.LogFileName);
            }

            ShowLogFile(content, FileManager.LogFileName, true, true);
        }

        public static bool ViewBackupSubscription()
        {
            var vc = new RDMOBackupSubscriptionViewController();

            if (DialogHelper.RunSheetForController(vc) == System.Windows.Forms.DialogResult.OK)
            {
                GlobalManager.MainForm.SetControlStates();
            }

            return BackupManager.IsConnected;
        }

        public static void ViewConnectionHistory(Connection currentConnection)
        {
            var form = new ConnectionHistoryViewController(currentConnection);
            DialogHelper.RunSheetForController(form);

            if (form.NeedRefresh)
            {
                RefreshConnections(true, false, true);
            }
        }

        public static void ViewContact(Connection currentConnection)
        {
            if (currentConnection.ConnectionType == ConnectionType.Contact)
            {
                ExecuteEntry(currentConnection, OpenConnectionMode.View);
                return;
            }

            var result = DialogHelper.RunSheetForController(new ConnectionContactViewController(currentConnection));
        }

        public static void ViewCredentialPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (!connection.AllowClipboard)
            {
                if (!SecurityManager.CanViewPassword(connection))
                {
                    GlobalManager.MainForm.ShowInformationBar(string.Format(MsgResources.EnableViewThePassword, UIResources.lblAllowClipboardPassword));
                    return;
                }               
            }

            OpenSessionComment msg = ConnectionManager.GetMessagePasswordViewed(connection);

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            bool log = SecurityRoleManager.CanViewPassword(connection) || connection.AllowViewPasswordAction || connection.Credentials.CredentialType == CredentialResolverConnectionType.ReadingPwdManager2;

            var credInfo = ConnectionManager.ExtractCredentials(connection, true, log);

            if (credInfo != null)
            {
                AppKit.NSApplication.SharedApplication.InvokeOnMainThread(() =>
                {
                    var vc = new ViewPasswordViewController(connection, credInfo.UserName, credInfo.Domain, credInfo.Password, msg);
                    DialogHelper.RunSheetForController(vc);
                });
            }
        }

        public static void ViewDeletedSessions()
        {
            var form = new ConnectionHistoryViewController()
            {
                ViewDeletedMode = true
            };
            DialogHelper.RunSheetForController(form);

            if (form.NeedRefresh)
            {
                RefreshConnections(true, false, true);
            }

        }

        public static void ViewLogGlobal()
        {
            if (EmbeddedViewManager.FocusEmbeddedView(eb => eb is EmbeddedGlobalLogListController))
            {
                return;
            }

            EmbeddedViewManager.Open(null, new EmbeddedGlobalLogListController() , false, OpenConnectionMode.Normal, false, ImageResources.RibbonSharedLogSmall);
        }

        public static void ViewLogLocal()
        {
            string content = string.Empty;
            if (File.Exists(FileManager.ConnectionLogFileName))
            {
                content = FileUtils.ReadAllText(FileManager.ConnectionLogFileName);             
            }

            DialogHelper.RunSheetForController(new ViewLogFileViewController(content, FileManager.ConnectionLogFileName,true, true));
        }

        public static void ViewOTPPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            if (!connection.AllowClipboard)
            {
                if (!SecurityManager.CanViewPassword(connection))
                {
                    GlobalManager.MainForm.ShowInformationBar(string.Format(MsgResources.EnableViewThePassword, UIResources.lblAllowClipboardPassword));
                    return;
                }               
            }

            OpenSessionComment msg = ConnectionManager.GetMessagePasswordViewed(connection);

            ResolveSensitivesAndPasswords(connection);
    

            ViewOTPViewController vc = new ViewOTPViewController(connection, msg);

            DataEntryConnectionTypeManager.TouchViewPassword(connection, null);

            var result = DialogHelper.RunSheetForController(vc);
        }

        public static void ViewPassword(Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return;
            }

            //Execute Entry will do what to do
            if (currentConnection.ConnectionType == ConnectionType.Entry)
            {
                ActionManager.ExecuteEntry(currentConnection, OpenConnectionMode.ViewScript);
                return;
            }

            if (currentConnection.ConnectionType == ConnectionType.CredentialEntry)
            {
                if (currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.TOTP)
                {
                    ViewOTPPassword(currentConnection);
                    return;
                }
            }

            ViewCredentialPassword(currentConnection);
        }

        public static void ViewTodoGlobal()
        {
            if (EmbeddedViewManager.FocusEmbeddedView(eb => eb is EmbeddedGlobalTodoListViewController))
            {
                return;
            }

            var form = EmbeddedViewManager.Open(null, new EmbeddedGlobalTodoListViewController(), false, OpenConnectionMode.Normal, false, ImageResources.RibbonTodoSmall);        
        }


        private static void AskToCreateYourOwnDataSource(IConnectionSource cs)
        {
            Connection conn = TemplateManager.CreateDefaultTypeTemplate(DataEntryConnectionType.DaldevelDataSource, null, false, string.Empty);

            PrepareAddConnection(cs, conn);
            AddConnection(conn, true, true);
        }

        private static void OnCheckIn(Connection connection)
        {
            GlobalManager.MainForm.RefreshView(false);

            if (OfflineManager.IsOffline)
            {
                GlobalManager.MainForm.LoadAllConnectionView(true);
            }

            if(connection.ConnectionType == ConnectionType.Group)
            {
                GlobalManager.MainForm.SelectGroup(connection.Group, ConnectionRootType.My);
            }
            else
            {
               GlobalManager.MainForm.SelectConnection(connection);             
            }
         
        }

        private static void OnCheckOut(Connection connection)
        {
        }

        private static void OnConnect(Connection connection, OpenConnectionMode modeFromAction)
        {
        }

        private static Connection[] CloneConnectionsForOpen(Connection[] connections, bool cloneRecording)
        {
            if (connections == null)
            {
                return null;
            }

            Connection[] cloned = new Connection[connections.Length];

            for (int i = 0; i < connections.Length; i++)
            {
                cloned[i] = connections[i].Clone(cloneRecording, true);
            }

            return cloned;
        }

        private static void ResaveConnection(Connection connection)
        {
            BaseConnectionDataSource ds = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.PrivateDataSource : ConnectionManager.DataSource;
            ConnectionManager.SaveConnection(ds, connection, null, ConnectionDataSourceDestination.Identical, true);

            foreach (var keyPair in EngineCurrencyManager.CurrentUIEngine.VirtualGroupsDictionary)
            {
                if (keyPair.Key.StartsWith(connection.GroupMain + "\\"))
                {
                    var conn = keyPair.Value.Target as Connection;
                    if (conn != null)
                    {
                        ConnectionManager.SaveConnection(ds, conn, null, ConnectionDataSourceDestination.Identical, true);
                    }
                }
            }

        }

        private static void OnCopyDomain(Connection connectionIn)
        {
            if(!CanCopyDomain(connectionIn))
            {
                return;
            }

            if (connectionIn == null || connectionIn.ConnectionType == ConnectionType.Entry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connectionIn))
            {
                return;
            }

            OpenSessionComment msg = ConnectionManager.GetMessagePasswordViewed(connectionIn);

            if (!ConnectionStatusUIManager.ProcessStatus(connectionIn, false))
            {
                return;
            }

            var result = ConnectionManager.ExtractDomain(connectionIn, true);

            if (OptionManager.Options.IsDebugLevel(DebugLevel.Info))
            {
                string cred = "[" + UIResources.lblNone + "]";
                if (!string.IsNullOrEmpty(connectionIn.CredentialConnectionID))
                {
                    var credConn = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionIn.CredentialConnectionID);
                    if (credConn == null)
                    {
                        cred = "[" + UIResources.lblNotFound + "]";
                    }
                    else
                    {
                        cred = credConn.Credentials.CredentialType.ToString();
                    }
                }
                GlobalManager.MainForm.LogDebugMessage(string.Format(MsgResources.DomainZForTheSessionTypeXWithCredentialIdY, connectionIn.ConnectionType, cred, result));
            }

            if (ClipboardManager.CopySecure(result, true))
            {
                DataEntryConnectionTypeService.TouchCopyDomain(connectionIn, msg, string.Empty);
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
            }
        }

        private static void OnCopyPassword(Connection connection)
        {
            if (!CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            OpenSessionComment msg = ConnectionManager.GetMessagePasswordViewed(connection);

            if (!ConnectionStatusUIManager.ProcessStatus(connection, false))
            {
                return;
            }

            if (ClipboardManager.CopySecure(ConnectionManager.ExtractPassword(connection, true), true))
            {
                DataEntryConnectionTypeService.TouchCopyPassword(connection, msg, string.Empty);
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }

        }

        private static void OnCopyUserName(Connection connIn, OpenSessionComment msg)
        {
            if (!CanCopyUserName(connIn))
            {
                return;
            }

            if (connIn == null || connIn.ConnectionType == ConnectionType.Entry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connIn))
            {
                return;
            }

            if (msg == null)
            {
                msg = ConnectionManager.GetMessagePasswordViewed(connIn);
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connIn, true))
            {
                return;
            }

            string desc = string.Empty;

            string result = string.Empty;

            bool needDomain = connIn.UserNameFormat == ConnectionUserNameFormat.DomainUsername || connIn.UserNameFormat == ConnectionUserNameFormat.UsernameAtDomain;

            string resolvedUsername;
            string resolvedDomain = string.Empty;
            string email;
            string upn;

            if (connIn.ConnectionType == ConnectionType.CredentialEntry)
            {
                var credInfo = CredentialTypeManager.GetCredentialResolved(connIn.Clone(true), connIn.ID.ToString(), CredentialRepositoryDestination.Local, CredentialResolveMode.Normal);

                if (credInfo == null)
                {
                    return;
                }

                desc = credInfo.Description;

                resolvedUsername = credInfo.UserName;
                if (needDomain)
                {
                    resolvedDomain = credInfo.Domain;
                }
                email = credInfo.AssociatedEmail;
                upn = credInfo.UPN;
            }
            else
            {
                resolvedUsername = ConnectionManager.ExtractUserName(connIn, true);
                if (needDomain)
                {
                    resolvedDomain = ConnectionManager.ExtractDomain(connIn, true);
                }
                email = connIn.MetaInformation.AssociatedEmail;
                upn = connIn.MetaInformation.UPN;
            }

            result = DomainManager.ReplaceDomain(resolvedUsername, resolvedDomain, email, upn, connIn.UserNameFormat);

            if (ClipboardManager.CopySecure(result, true))
            {
                DataEntryConnectionTypeManager.TouchCopyUserName(connIn, msg, desc);
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connIn))
            {
                if (ConnectionStateManager.IsCheckedOut(connIn, true))
                {
                    CheckIn(connIn, true);
                }
            }
        }

        private static void OnCopyUserNameAndPassword(Connection connectionIn)
        {
            if (connectionIn == null)
            {
                return;
            }

            if (connectionIn.ConnectionType == ConnectionType.Entry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connectionIn))
            {
                return;
            }

            if (!CanCopyUserName(connectionIn) && !CanCopyPassword(connectionIn))
            {
                return;
            }

            OpenSessionComment msg = ConnectionManager.GetMessagePasswordViewed(connectionIn);

            if (!ConnectionStatusUIManager.ProcessStatus(connectionIn, true))
            {
                return;
            }

            var credInfo = ConnectionManager.ExtractCredentials(connectionIn, true, true);

            if (credInfo == null)
            {
                return;
            }

            var desc = credInfo.Description;

            var username = credInfo.UserName;

            // A password the user may not copy is left out, and only the user name is copied.
            var password = CanCopyPassword(connectionIn) ? credInfo.Password : null;

            bool textCopied;

            bool hasUserName = !string.IsNullOrEmpty(username);
            bool hasPassword = !string.IsNullOrEmpty(password);

            if (hasUserName && hasPassword)
            {
                textCopied = ClipboardManager.CopySecure(new string[] { username, password}, true);
            }
            else if (hasUserName)
            {
                textCopied = ClipboardManager.CopySecure(username, true);
            }
            else
            {
                textCopied = ClipboardManager.CopySecure(password, true);
            }

            if (textCopied)
            {
                if (hasUserName)
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(connectionIn, msg, desc);
                }

                if (hasPassword)
                {
                    DataEntryConnectionTypeManager.TouchCopyPassword(connectionIn, msg, desc);
                }

                if (hasUserName && hasPassword)
                {
                    UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
                }
                else if (hasUserName)
                {
                    UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
                }
                else
                {
                    UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                }
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connectionIn))
            {
                if (ConnectionStateManager.IsCheckedOut(connectionIn, true))
                {
                    CheckIn(connectionIn, true);
                }
            }

        }
    }
}
