/*
 * These ActionManager members run user actions from the Gtk client: they list pending PAM
 * checkouts for a connection, show a single message list window, send connections in a secure
 * message, create an SSH key entry from given key text, start background vault sync, and duplicate
 * a folder entry. Most follow one pattern: build or clone a Connection, run a modal window, and
 * only on an accepted response save through the data source or ConnectionManager and then refresh
 * views. The message window lives in a static field, so repeated calls bring the same window
 * forward until it is deleted.
 */
using Daldevel.Images;
using Daldevel.Licensing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Transport.Models.Messages;
using Daldevel.Utils;
using Daldevel.Utils.BrowserUtils;
using Daldevel.Utils.UrlUtils;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Managers;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.DaldevelSend;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
    {
        /// <summary>
        /// The open message list window, or null when none is open; ShowMessages sets it and its
        /// DeleteEvent handler clears it.
        /// </summary>
        private static MessageListWindow secureMessageWindow;

        private static readonly List<Action> actions = new List<Action>();

        public static void ViewPamConnectionPendingCheckouts(ConnectionEngine engine, Connection connection)
        {
            // A null connection opens nothing.
            if (connection == null)
            {
                return;
            }
            
            using (PamConnectionPendingCheckoutsWindow frmPamConnectionPendingCheckouts = new PamConnectionPendingCheckoutsWindow(engine, connection))
            {
                frmPamConnectionPendingCheckouts.Run();
            }
        }

        public static void ShowMessages()
		{
			// A window that is already open is raised instead of a second one being created.
			if (secureMessageWindow != null)
			{
				secureMessageWindow.Present();
				return;
			}
			
			secureMessageWindow = new MessageListWindow();
			// Clearing the field on delete makes the next ShowMessages call build a fresh window.
			secureMessageWindow.DeleteEvent += (_ , _) => {
				secureMessageWindow = null;
			};
			secureMessageWindow.Show();
		}
		
		public static void SendViaMessage(ConnectionEngine engine, Connection[] connections)
        {
            using (SendSecureMessageWindow frm = new SendSecureMessageWindow(engine, null))
            {
                //Reverse the connections to have the connections added to the message in the same order they were for users' sanity.
                Array.Reverse(connections);
                // The reversal is done in place, so the caller's array also stays reversed after
                // this call.
                frm.LoadConnections(engine, connections);
                
                // Sending happens only for response code -5; any other response closes the window
                // without sending.
                if (frm.Run() == -5)
                {
                    UIManager.ShowWaitProgress(MsgResources.SendingMessage);
                    try
                    {
                        // On this data source one message carries every recipient and user group;
                        // any id that does not parse as a Guid becomes Guid.Empty.
                        if (engine.DataSource.IsBrarovan)
                        {
                            frm.Message.ToUserId = frm.Recipients.Select(id => Guid.TryParse(id, out Guid guid) ? guid : Guid.Empty ).ToArray();
                            frm.Message.ToUserGroupId = frm.UserGroups.Select(id => Guid.TryParse(id, out Guid guid) ? guid : Guid.Empty).ToArray();
                            DataSourceMessageManager.SendMessage(engine, frm.Message);
                        }
                        else
                        {
                            // Otherwise the same message is sent once per recipient, with ToUserId
                            // overwritten each time; user groups are not used on this path.
                            foreach (string destId in frm.Recipients)
                            {
                                frm.Message.ToUserId = new []{destId.ToGuid()};
                                DataSourceMessageManager.SendMessage(engine, frm.Message);
                            }
                        }
                    }
                    finally
                    {
                        // The finally block hides the progress even when a send throws, and in
                        // that case the success message below is not shown.
                        UIManager.HideWaitProgress();
                    }
                    UIManager.ShowValidationMessage(MsgResources.MessageSent);
                }
            }
        }
        
        public static Connection AddPrivateKey(ConnectionEngine engine, string privateKey, string publicKey)
        {
            // The new SSH key connection goes into the currently selected group and is prefilled
            // as an OpenSSH key with the given private and public key text.
            Connection kvClient = ConnectionManager.CreateNewConnection(engine, null, string.Empty, ConnectionType.SSHKey);
            kvClient.Group = UIManager.FrmMain.CurrentGroup;
            kvClient.Credentials.CredentialType = CredentialResolverConnectionType.SSHKey;
            kvClient.Credentials.PrivateKeyType = PrivateKeyType.OpenSSH;
            kvClient.Credentials.PrivateKeyData = privateKey;
            kvClient.Credentials.PublicKey = publicKey;

            ConnectionEditorParameters ep = new ConnectionEditorParameters
            {
                Connection = kvClient,
                ConnectionEditMode = ConnectionEditMode.Edit,
                ConnectionEditMethod = ConnectionEditMethod.OpenAuthorizedKeys
            };

            using (BaseConnectionSettingsWindow editor = ConnectionEditorManager.GetEditor(engine, ep))
            {
                // Any result other than OK returns null, and the connection is never added.
                if (editor.Run() != (int)ReturnValue.OK)
                    return null;

                ConnectionManager.AddConnection(engine, kvClient);
                AfterAddRefresh(engine, kvClient);
                return kvClient;
            }
        }

        public static void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode)
        {
            // Offline engines skip syncing; otherwise SyncAllVaults runs through
            // ThreadManager.Invoke.
            if (engine.IsOffline)
            {
                return;
            }
            ThreadManager.Invoke(() => { SyncAllVaults(engine, mode); }, false);
        }
        
        public static void SyncAllVaults(ConnectionEngine engine, VaultSyncMode mode = VaultSyncMode.Last30Days)
        {
            // Each check below returns silently when it fails, so a skipped sync gives no
            // feedback.
            EngineCurrencyManager.AssertNotNull(ref engine);
            BaseConnectionDataSource ds = engine.DataSource;
            
            if (!ds.IsReady)
            {
                return;
            }

            if (!ds.IsSyncVaultsSupported)
            {
                return;
            }

            if (ds.ResolvedVaultSyncMode == VaultSyncMode.Never)
            {
                return;
            }
            
            // Policy Allowed overrides the data source setting, Denied blocks sync, and any other
            // value falls back to AllowSyncAllVaults.
            switch (PolicyManager.Policy.AllowSyncAllVaultsBackground)
            {
                case PolicySettingEnum.Allowed:
                    break;
                case PolicySettingEnum.Denied:
                    return;
                default:
                {
                    if (!engine.Context.DataSourceSettings.AllowSyncAllVaults)
                    {
                        return;
                    }
                    break;
                }
            }

            Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity[] repositories = engine.Context.Repositories;
            // With no repositories there is nothing to sync.
            if (repositories.IsNullOrEmpty())
            {
                return;
            }

            OfflineManager.BackgroundSyncVaults(engine, repositories, mode);
        }

        internal static Connection DuplicateFolder(ConnectionEngine engine, Connection currentConnection, IConnectionSource connectionSource)
        {
            Connection conn = ConnectionManager.CloneConnection(currentConnection);

            if (!string.IsNullOrEmpty(conn.Group))
            {
				var tempGroups = GroupConnectionManager.SplitGroup(conn.Group, false).ToList();

				// Dropping the last segment places the copy in the parent group; if SplitGroup
				// yields A, B and C the group becomes "A\B", and a single segment leaves an empty
				// group.
				tempGroups.RemoveAt(tempGroups.Count - 1);
				conn.Group = tempGroups.Count == 0 ? string.Empty : tempGroups.Aggregate((current, next) => current + "\\" + next);

            }
            
            // The copy name is formatted against the updated parent group.
            conn.Name = ConnectionManager.FormatCopyName(engine, conn, conn.Group);
            
            // OriginalId ties the copy back to the source entry.
            conn.OriginalId = currentConnection.ID;
            
            using (BaseConnectionSettingsWindow editor = ConnectionEditorManager.GetEditor(engine, conn, showPowerShell: false,
                       editMode: ConnectionEditMode.Edit, editMethod: ConnectionEditMethod.DuplicateConnection,
                       noErrorSaving: true))
            {
                // The source is logged as viewed before the editor runs, whatever its result.
                LogManager.LogConnectionPropertiesViewed(engine, currentConnection);

                // Only Accept continues; any other response returns null and nothing is saved.
                if (editor.Run() != (int)Gtk.ResponseType.Accept)
                    return null;

                engine.DataSource.DuplicateFolder(engine, conn);
                // The view is refreshed before the selection so that the new entry is present when
                // SelectConnection looks for it.
                connectionSource.RefreshView(false);
                UIManager.FrmMain.LoadAllConnectionView();
                connectionSource.SelectConnection(conn);
            }
            return conn;
        }
    }
}
