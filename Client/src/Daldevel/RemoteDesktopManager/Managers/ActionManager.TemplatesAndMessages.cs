/*
 * Groups UI actions that work on connections and windows: detaching a legacy sub-connection from
 * its parent, clearing a recent-sessions list, opening the terminal command palette and the
 * message list, checking data source expiry, and creating a private-key credential. The palette
 * and message windows are kept as single shared instances that are reused while they exist.
 * Detaching builds a standalone copy of the child by serializing it, substituting parent variables
 * in the text and loading it back, then removes the original from its parent. Methods that show
 * dialogs return early or return null when the user declines or cancels.
 */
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
        #region Private Method




        /// <summary>
        /// Returns a two-element array of the detached copy followed by the parent, or null if the
        /// rewritten text cannot be loaded back as a Connection.
        /// </summary>
        private static Connection[] UnParentConnectionLegacy(ConnectionEngine engine, Connection subConnection)
        {
            var list = new List<Connection>();

            // The parent is kept in a local so it can still be logged and have the child removed
            // after the copy is built.
            var parentLegacy = subConnection.ParentLegacy;
            subConnection.Group = subConnection.ParentLegacy.Group;

            // When the credential ID equals this fixed value, the child takes the parent's host
            // user name, domain and password, and the parent's credential ID, or an empty ID if
            // the parent has none.
            if (!string.IsNullOrEmpty(subConnection.CredentialConnectionID) && subConnection.CredentialConnectionID == "E2CC9029-CA3A-4308-BA54-16D5029BC8ED")
            {
                subConnection.HostUserName = subConnection.ParentLegacy.HostUserName;
                subConnection.HostDomain = subConnection.ParentLegacy.HostDomain;
                subConnection.HostPassword = subConnection.ParentLegacy.HostPassword;
                if (!string.IsNullOrEmpty(subConnection.ParentLegacy.CredentialConnectionID))
                {
                    subConnection.CredentialConnectionID = subConnection.ParentLegacy.CredentialConnectionID;
                }
                else
                {
                    subConnection.CredentialConnectionID = string.Empty;
                }
            }

            // Captured from the original before serialization and reapplied to the loaded copy, so
            // this data is carried over apart from the text round trip.
            var connectionSubData = new ConnectionSubData(subConnection);
            string serializeSubConnection = SerializationManager.SaveObjectToString(subConnection);

            // Parent variables are replaced in the serialized text while the child still has its
            // parent, before the text is loaded back as a new object.
            serializeSubConnection = VariableManager.ReplaceParentVariables(engine, serializeSubConnection, subConnection, false);

            var newConnection = (Connection)SerializationManager.LoadObjectFromString(serializeSubConnection, typeof(Connection), false);
            if (newConnection == null)
            {
                LogManager.LogSilentError("ActionManager UnParentConnection Parent=" + parentLegacy.GetNameExpanded() + " Sub=" + subConnection.GetNameExpanded());
                return null;
            }

            connectionSubData.Restore(newConnection);
            // The copy must not point back to the parent, or it would still be treated as a
            // sub-connection.
            newConnection.ParentLegacy = null;

            if (subConnection.VPN != null && subConnection.VPN.Mode == VPNMode.InheritFromParent)
            {
                // The VPN settings are read from the original child, whose ParentLegacy is still
                // set, and the parent's VPN is cloned so the copy does not share that object.
                newConnection.VPN = subConnection.ParentLegacy.VPN.Clone();
            }

            list.Add(newConnection);

            // The original child is removed from the parent, and the parent is returned too so the
            // caller can handle both changed connections.
            parentLegacy.RemoveChildLegacy(subConnection);
            list.Add(parentLegacy);
            return list.ToArray();
        }


        #endregion

        #region Public Method
        public static void ClearSELROVIA()
        {
            // Nothing is cleared unless the user confirms.
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.ConfirmClearMostRecentlyUsedSessions))
            {
                return;
            }
            SELROVIAConnectionManager.Clear();

            // The view is refreshed only when it is showing the most recently used list, since
            // other views do not display the cleared data.
            if (UIManager.ViewMode == ViewMode.MostRecentlyUsed)
            {
                UIManager.RefreshView();
            }
        }
	    public static void EditTemplate()
		{
			EmbeddedViewManager.FocusTemplateOptions();
		}
        public static void ShowTerminalCommandPalette()
        {
            var currentEmbeddedView = EmbeddedViewManager.CurrentEmbeddedView;
            // The palette is offered only for SSH and Telnet terminal views, only when the data
            // source setting allows it, and only while the application is unlocked.
            if (!(currentEmbeddedView is EmbeddedSshTerminalView) && !(currentEmbeddedView is EmbeddedTelnetTerminalView))
            {
                return;
            }
            if (ConnectionManager.DataSourceSettings.DisableTerminalCommandPalette)
            {
                return;
            }
            if (Daldevel.RemoteDesktopManager.Kernel.LockService.IsLocked)
            {
                return;
            }
            // One palette window is created lazily and reused; a hidden window is centered and
            // shown again, and a visible one is brought to the front.
            if (TerminalCommandPaletteWindow.Instance == null)
            {
                TerminalCommandPaletteWindow.Instance = new TerminalCommandPaletteWindow();
            }
            if (!TerminalCommandPaletteWindow.Instance.Visible)
            {
                TerminalCommandPaletteWindow.Instance.WindowPosition = WindowPosition.Center;
                TerminalCommandPaletteWindow.Instance.Show();
            }
            else
            {
                TerminalCommandPaletteWindow.Instance.Present();
            }
        }


	    public static bool CheckExpiredDataSource()
	    {
		    // Returns true at once for a data source that is not expired; otherwise the result of
		    // the expired-subscription message decides.
		    return !ConnectionManager.DataSource.IsExpired || UIManager.ShowExpiredSubscriptionMessage();
	    }

        public static void ShowMessages()
        {
            // Only one message window exists at a time; the handler below resets the field when
            // the window is closed, so the next call creates a new one.
            if (secureMessageWindow != null)
            {
                secureMessageWindow.Present();
                return;
            }

            secureMessageWindow = new MessageListWindow();
            secureMessageWindow.DeleteEvent += (_, _) => secureMessageWindow = null;
            secureMessageWindow.Show();
        }

        public static Connection AddPrivateKey(ConnectionEngine engine, string privateKey, string publicKey)
        {
            // Builds a credential entry in the main form's current group that holds the given PEM
            // private key and public key.
            var connection = ConnectionManager.CreateNewConnection(null, string.Empty, ConnectionType.Credential, engine);
            connection.Group = UIManager.FrmMain.CurrentGroup;
            connection.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
            connection.Credentials.PrivateKeyType = PrivateKeyType.PEM;
            connection.Credentials.PrivateKeyData = privateKey;
            connection.Credentials.PublicKey = publicKey;

            using (var frmNewEntry = ConnectionEditorManager.GetEditor(new ConnectionEditorParameters { Connection = connection, ConnectionEditMode = ConnectionEditMode.Create, ConnectionEditMethod = ConnectionEditMethod.NewConnection }))
            {
                int result = frmNewEntry.Run();

                // Any response other than OK cancels, and nothing is added.
                if (result != (int) ResponseType.Ok)
                {
                    return null;
                }
            }

            // The connection is added to the engine's data source only after the editor was
            // confirmed, then the UI is refreshed for the new entry.
            ConnectionManager.AddConnection(engine.DataSource, connection);
            ActionManager.AfterAddRefresh(connection);
            return connection;
        }
        #endregion
    }
    #endregion
}
