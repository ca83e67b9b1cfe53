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
        /// Gives copies of the connections fresh IDs by serializing them, rewriting every ID in the
        /// text, and loading the result back.
        /// </summary>
        private static Connection[] ReGuidConnections(Connection[] connections)
        {
            //Clone can be based on other connection
            var listGuids = connections.Select(c => c.ID).Distinct().Select(id => (oldID: id, newID: Guid.NewGuid())).ToList();

            // Full serialization mode is set first so the text holds every property; otherwise
            // properties left out would be lost on the round trip.
            connections.ForEach(c => c.SerializationMode = SerializationMode.AllFull);

            string serializedConnections = SerializationManager.SaveObjectToString(connections);
            //Override all Guid for new Guid
            serializedConnections = listGuids.Aggregate(serializedConnections,
                                                        (current, keyValuePair) =>
                                                        Regex.Replace(current, keyValuePair.oldID + "", keyValuePair.newID + "", RegexOptions.IgnoreCase));
            
            // The returned array holds new objects; the passed-in connections keep their old IDs.
            return (Connection[]) SerializationManager.LoadObjectFromString(serializedConnections, typeof (Connection[]));
        }



        private static Connection[] UnParentConnectionLegacy(ConnectionEngine engine, Connection subConnection)
        {
            var list = new List<Connection>();

            var parentLegacy = subConnection.ParentLegacy;
            // The entry takes its parent's group before it is serialized, so the copy is created
            // in the parent's group.
            subConnection.Group = subConnection.ParentLegacy.Group;

            // Only when the credential ID equals this fixed value are the host user, domain and
            // password copied from the parent. The parent's credential link is taken if it has
            // one; otherwise the link is cleared.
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

            // Sub-data is captured before the text round trip and restored onto the new object
            // afterwards, because serialization does not carry it.
            var connectionSubData = new ConnectionSubData(subConnection);
            string serializeSubConnection = SerializationManager.SaveObjectToString(subConnection);

            // Parent variables are resolved in the serialized text so the detached entry no longer
            // depends on its parent.
            serializeSubConnection = VariableManager.ReplaceParentVariables(engine, serializeSubConnection, subConnection, false);

            var newConnection = (Connection)SerializationManager.LoadObjectFromString(serializeSubConnection, typeof(Connection), false);
            if (newConnection == null)
            {
                LogManager.LogSilentError("ActionManager UnParentConnection Parent=" + parentLegacy.GetNameExpanded() + " Sub=" + subConnection.GetNameExpanded());
                // A failed load is only logged, and null is returned with the parent left
                // unchanged.
                return null;
            }

            connectionSubData.Restore(newConnection);
            newConnection.ParentLegacy = null;

            // A VPN inherited from the parent is replaced by a clone of the parent's VPN, since
            // the entry no longer has a parent to inherit from.
            if (subConnection.VPN != null && subConnection.VPN.Mode == VPNMode.InheritFromParent)
            {
                newConnection.VPN = subConnection.ParentLegacy.VPN.Clone();
            }

            list.Add(newConnection);

            // The result holds the detached entry first, then the parent with the child removed.
            // Callers must save both.
            parentLegacy.RemoveChildLegacy(subConnection);
            list.Add(parentLegacy);
            return list.ToArray();
        }


        #endregion

        #region Public Method
        public static void ClearSELROVIA()
        {
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.ConfirmClearMostRecentlyUsedSessions))
            {
                return;
            }
            SELROVIAConnectionManager.Clear();

            // Only the most recently used view shows this list, so other views are left as they
            // are.
            if (UIManager.ViewMode == ViewMode.MostRecentlyUsed)
            {
                UIManager.RefreshView();
            }
        }
	    public static void EditTemplate()
		{
			EmbeddedViewManager.FocusTemplateOptions();
		}
        /// <summary>
        /// The palette is offered only for SSH or Telnet terminal views, when not turned off in the
        /// settings and not while locked.
        /// </summary>
        public static void ShowTerminalCommandPalette()
        {
            var currentEmbeddedView = EmbeddedViewManager.CurrentEmbeddedView;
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
            // One palette window is shared. It is created on first use and later brought to the
            // front instead of opened again.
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


        /// <summary>
        /// Saves the given connections as a local or shared template. Null or empty input does
        /// nothing, and cancelling any dialog saves nothing.
        /// </summary>
        public static void SaveAsTemplate(Connection[] connections, bool localTemplate, string currentGroup)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }

            // Working on clones leaves the caller's connections unchanged.
            connections = connections.Select(c => c.Clone(true)).ToArray();

            var engine = connections.EngineOrDefault();

            // Need to resolve sensitives before cloning it, or the ID will be the new one.
            connections.ForEach(c =>
                {
                    c.ClearPasswordHistory();
                    c.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType);
                    c.CreationDateTime = DateTime.UtcNow;

                    c.UpdatedBy = string.Empty;
                    c.UpdateDateTime = null;

                    if (engine.DataSource.MustResolveSensitiveProperties)
                    {
                        engine.DataSource.ResolvePasswords(c);
                    }
                });

            // A single entry that is not a group becomes a plain template. Several entries, or one
            // group, become a template group.
            if (connections.Length == 1 && connections[0].ConnectionType != ConnectionType.Group)
            {
                //Only one as template 
                var connection = connections[0];

                // The original ID is kept so the offline attachment of a document can still be
                // found after the clone gets a new ID.
                var currentID = connection.ID.ToString();
                connection.ID = Guid.NewGuid();

                connection.TemplateName = connection.GetNameExpanded() + " " + UIResources.lblConnectionTemplateNameSuffix;
                connection.LocalTemplate = localTemplate;
                connection.SharedTemplate = !localTemplate;
                connection.RepositoryID = GlobalConnectionManager.GlobalRepositoryID.ToString();
                
                using (var frmNewEntrySimple = ConnectionEditorManager.GetEditor(new ConnectionEditorParameters { Connection = connection, ConnectionEditMode = ConnectionEditMode.Edit, ConnectionEditMethod = ConnectionEditMethod.NewConnection }))
                {
                    var result = frmNewEntrySimple.Run();
                    if (result == (int) ResponseType.Accept)
                    {
                        if (connection.ConnectionType == ConnectionType.Document && connection.DocumentDataMode == DocumentDataMode.OfflineFileOfflineDatabase)
                        {
                            // The template must move the offline file as a od embedded file
                            var (data, attachmentItem) = AttachmentManager.ExportEmbeddedAttachment(EngineCurrencyManager.DataSourceEngine, currentID, PrivateAttachmentType.OfflineData);
                            if (attachmentItem != null)
                            {
                                connection.OfflineEmbeddedDataInfo.Data = data;
                                connection.OfflineEmbeddedDataInfo.Path = attachmentItem.Filename;
                                connection.OfflineEmbeddedDataInfo.SubType = attachmentItem.PrivateSubType;
                                connection.OfflineEmbeddedDataInfo.IsEmptyBytes = data.Length == 0;
                                connection.EmbeddedDataInfo = null;
                                connection.Document.Size = data.Length;
                            }
                        }

                        TemplateManager.SaveTemplate(connection);
                    }
                }
            }
            else
            {
                //Template Group
                var group = new Connection();
                group.ConnectionType = ConnectionType.TemplateGroup;
                group.LocalTemplate = localTemplate;
                group.SharedTemplate = !localTemplate;

                using (var frmNewEntrySimple = new TemplateGroupSettingsWindow(group, connections))
                {
                    if (frmNewEntrySimple.Run() != (int) ResponseType.Ok)
                    {
                        return;
                    }
                    // The window may have changed the set of connections, so its list is used from
                    // here on.
                    connections = frmNewEntrySimple.CurrentConnections.ToArray();
                    ResolveSensitivesAndPasswords(connections);
                    connections = ReGuidConnections(connections);

                    // Entries with several groups appear once per group as shortcuts sharing one
                    // ID. They are grouped by ID, and each yields the ID, the selected groups in
                    // GroupMain order, and all groups the entry belongs to.
                    var selectedShortcuts = connections.Where(c => c.Groups.Length != 0).GroupBy(c => c.ID).Select(t => t.OrderBy(r => r.GroupMain)).Select(t =>
                                      {
                                          var all = t.ToArray();
                                          return (all.FirstOrDefault().ID, GroupConnectionManager.ToGroup(all.Select(r => r.GroupMain)), GroupConnectionManager.ToGroup(all.FirstOrDefault().Groups));
                                      }).ToArray();

                    // Keeps one connection per distinct ID, in the order of the first shortcut
                    // found, so the template holds no duplicates.
                    connections = selectedShortcuts.Select(c => connections.First(g => g.ID == c.ID)).ToArray();

                    // The prompt appears only when some entry's selected groups differ from all
                    // its groups. Answering No keeps only the selected ones; Yes and Cancel both
                    // keep every shortcut.
                    if (selectedShortcuts.Any(t => t.Item2 != t.Item3) &&
                        UIManager.ShowYesNoCancelMessage(ImageResources.RibbonTemplateLarge, MsgResources.GroupTemplateMultiShortcutPrompt,
                                                                                MsgResources.KeepAllShortcuts,
                                                                                MsgResources.KeepOnlySelection,
                                                                                 UIResources.lblCancel) == System.Windows.Forms.DialogResult.No)
                    {
                        connections.ForEach(c => c.Group = selectedShortcuts.First(sc => sc.ID == c.ID).Item2);
                    }

                    // Groups are made relative to the parent of the current group. With parent
                    // "A/" and group "A/B/", the template stores "B/". Groups outside the parent
                    // are dropped, so an entry with none left gets an empty group.
                    string parentGroup = GroupConnectionTypeManager.GetParentGroup(currentGroup);
                    if (!string.IsNullOrEmpty(parentGroup))
                    {
                        // A trailing slash on both sides stops "A" from matching a sibling such as
                        // "AB/".
                        parentGroup = parentGroup.EnsureTraillingSlash();

                        foreach (var tplConnection in connections)
                        {
                            var newGroups = new List<string>();
                            foreach (var existingGroup in tplConnection.Groups)
                            {
                                string existingGrp = existingGroup.EnsureTraillingSlash();
                                if (existingGrp.StartsWith(parentGroup, StringComparison.Ordinal))
                                {
                                    newGroups.Add(existingGrp.Substring(parentGroup.Length));
                                }
                            }
                            tplConnection.Group = GroupConnectionManager.ToGroup(newGroups);
                        }
                    }

                    group.TemplateGroup = connections.ToArray();
                    TemplateManager.SaveTemplate(group);
                }
            }
        }
	    public static bool CheckExpiredDataSource()
	    {
		    // Returns true when the data source is not expired, or else the result of the
		    // expired-subscription prompt.
		    return !ConnectionManager.DataSource.IsExpired || UIManager.ShowExpiredSubscriptionMessage();
	    }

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

        public static void ShowMessages()
        {
            // Only one message list window exists. Closing it clears the field so the next call
            // makes a new one.
            if (secureMessageWindow != null)
            {
                secureMessageWindow.Present();
                return;
            }

            secureMessageWindow = new MessageListWindow();
            secureMessageWindow.DeleteEvent += (_, _) => secureMessageWindow = null;
            secureMessageWindow.Show();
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

                    // The same message object is sent once per recipient, with only the recipient
                    // ID changed each time.
                    foreach (var recipient in win.Recipients)
                    {
                        win.Message.ToUserId = recipient.ToGuid();
                        DataSourceMessageManager.SendMessage(win.Message);
                    }

                    UIManager.HideWaitProgress();

                    UIManager.ShowValidationMessage(MsgResources.MessageSent);
                }
            }
        }

        /// <summary>
        /// Creates a PEM private-key credential in the current group. Returns null when the editor
        /// is not confirmed, and nothing is added then.
        /// </summary>
        public static Connection AddPrivateKey(ConnectionEngine engine, string privateKey, string publicKey)
        {
            var connection = ConnectionManager.CreateNewConnection(null, string.Empty, ConnectionType.Credential, engine);
            connection.Group = UIManager.FrmMain.CurrentGroup;
            connection.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
            connection.Credentials.PrivateKeyType = PrivateKeyType.PEM;
            connection.Credentials.PrivateKeyData = privateKey;
            connection.Credentials.PublicKey = publicKey;

            using (var frmNewEntry = ConnectionEditorManager.GetEditor(new ConnectionEditorParameters { Connection = connection, ConnectionEditMode = ConnectionEditMode.Create, ConnectionEditMethod = ConnectionEditMethod.NewConnection }))
            {
                int result = frmNewEntry.Run();

                if (result != (int) ResponseType.Ok)
                {
                    return null;
                }
            }

            ConnectionManager.AddConnection(engine.DataSource, connection);
            ActionManager.AfterAddRefresh(connection);
            return connection;
        }
        #endregion
    }
    #endregion
}
