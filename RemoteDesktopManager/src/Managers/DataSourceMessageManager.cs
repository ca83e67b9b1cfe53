/*
 * Keeps the current user's data-source messages in a static array and routes each message action
 * (refresh, send, update, delete, mark unread) to the message service of a ConnectionEngine's data
 * source. Each action silently does nothing when the source is missing, not logged in, or lacks
 * message support. Unread messages of onboarding priority are queued in a shared list and shown
 * one after another, and each shown message is passed to UpdateMessage before the next one is
 * shown. SaveEntriesAndAttachments splits a message's attachments by type. It imports connection
 * and credential attachments as entries in the engine, writes document attachments to disk, then
 * shows tray notifications and refreshes connections once. Static flags keep a refresh or an
 * onboarding chain from starting while one is already running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class DataSourceMessageManager
{
    /// <summary>
    /// Holds the last list fetched by RefreshMessages. Every refresh first replaces it with an
    /// empty array, so it stays empty when the engine cannot supply messages or the fetch throws.
    /// </summary>
    public static DataSourceMessage[] Messages { get; set; } = [];

    /// <summary>
    /// These capability flags read the current UI data source; a null source yields false through
    /// the null-conditional and the == true comparison.
    /// </summary>
    public static bool CanDeleteAllMessages => DataSourceManager.CurrentUIDataSource?.Message.CanDeleteAllMessages == true;
    public static bool CanDeleteMessage => DataSourceManager.CurrentUIDataSource?.Message.CanDeleteMessage == true;
    public static bool CanMarkAsUnread => DataSourceManager.CurrentUIDataSource?.Message.CanMarkAsUnread == true;
    public static bool CanSendMessage => DataSourceManager.CurrentUIDataSource?.Message.CanSendMessage == true;
    public static int Count => Messages.Length;
    public static bool IsSupported => DataSourceManager.CurrentUIDataSource?.Message.IsSupported == true;
    public static bool IsSupportedAttachments => DataSourceManager.CurrentUIDataSource?.Message.IsSupportedAttachments == true;

    /// <summary>
    /// True only when the given source can both send messages and send connections. Unlike the
    /// properties above, the argument must not be null.
    /// </summary>
    public static bool CanSendConnections(BaseConnectionDataSource current)
    {
        return current.Message.CanSendConnections && current.Message.CanSendMessage;
    }

    /// <summary>
    /// Queue of onboarding messages waiting to be shown, shared across calls.
    /// ShowNextOnboardingMessage walks it by index and clears it when the chain finishes.
    /// </summary>
    private static readonly List<DataSourceMessage> processingMessages = [];
    /// <summary>
    /// Set while an onboarding chain runs, so a later CheckForOnboardingMessages call only appends
    /// to the queue instead of starting a second chain.
    /// </summary>
    private static bool isProcessingMessages;

    public static void CheckForOnboardingMessages(ConnectionEngine engine, bool isCurrentUIEngine)
    {
        // Onboarding messages are shown only for the engine that owns the UI, never in launcher
        // mode, and only when the data source supports them.
        if (!isCurrentUIEngine || engine?.DataSource == null || ApplicationManager.IsLauncher || !engine.DataSource.IsOnboardingMessagesSupported)
        {
            return;
        }

        // Reads the cached Messages array, so RefreshMessages must have run for new onboarding
        // messages to be seen here.
        List<DataSourceMessage> onboardingMessages = Messages.Where(m => !m.IsRead && m.Priority == SecureMessagePriority.Onboarding).ToList();

        if (onboardingMessages.Count == 0 && processingMessages.Count == 0)
        {
            return;
        }

        // Messages are matched by ID against the queue, so a message already queued by an earlier
        // call is not added twice.
        foreach (DataSourceMessage message in onboardingMessages.Where(message => processingMessages.All(m => m?.ID != message.ID)))
        {
            processingMessages.Add(message);
        }

        // If a chain is already running, newly appended messages are still shown by it, because
        // ShowNextOnboardingMessage compares its index against the queue's current count at each
        // step.
        if (processingMessages.Count <= 0 || isProcessingMessages)
        {
            return;
        }

        // The flag is set before the first message is shown, so calls made during the chain only
        // enqueue.
        isProcessingMessages = true;
        ShowNextOnboardingMessage(0, engine);
    }

    public static void DeleteAllMessages(ConnectionEngine engine)
    {
        BaseConnectionDataSource dataSource = engine.DataSource;

        // Same guard as the other message actions: without a data source, a logged-in session and
        // message support, the call silently does nothing.
        if (dataSource == null || !dataSource.IsLogged || !dataSource.Message.IsSupported)
        {
            return;
        }

        dataSource.Message.DeleteAllMessages();
    }

    public static void DeleteMessage(DataSourceMessage message, ConnectionEngine engine)
    {
        BaseConnectionDataSource dataSource = engine.DataSource;

        if (dataSource == null || !dataSource.IsLogged || !dataSource.Message.IsSupported)
        {
            return;
        }

        dataSource.Message.DeleteMessage((Guid)message.ID);
    }

    public static void MarkUnreadMessage(DataSourceMessage message, ConnectionEngine engine)
    {
        BaseConnectionDataSource dataSource = engine.DataSource;

        if (dataSource == null || !dataSource.IsLogged || !dataSource.Message.IsSupported)
        {
            return;
        }

        dataSource.Message.MarkUnreadMessage(message);
    }

    /// <summary>
    /// Guards RefreshMessages against re-entry while a fetch is in progress.
    /// </summary>
    private static bool isRefreshing;

    public static void RefreshMessages(ConnectionEngine engine = null)
    {
        if (isRefreshing)
        {
            return;
        }
        
        // A null engine falls back to the current UI engine, so the parameterless call refreshes
        // the messages shown in the UI.
        engine ??= EngineCurrencyManager.CurrentUIEngine;
        
        BaseConnectionDataSource dataSource = engine.DataSource;
        
        // Cleared before the guard, so a logged-out or unsupported source leaves no stale messages
        // from a previous engine.
        Messages = [];
        
        if (dataSource == null || !dataSource.IsLogged || !dataSource.Message.IsSupported)
        {
            return;
        }

        isRefreshing = true;

        // The flag is reset in the finally block even when the fetch throws, so a failed fetch
        // does not block later refreshes.
        try
        {
            Messages = dataSource.Message.GetCurrentUserMessages();
        }
        finally
        {
            isRefreshing = false;
        }
    }

    /// <summary>
    /// Adds the attachment-support check that SaveEntriesAndAttachments itself does not make, then
    /// delegates with the same arguments.
    /// </summary>
    public static void SaveEntriesAndAttachmentsAs(DataSourceMessage message, ConnectionEngine engine, bool isPrivateVault = false, bool showDialog = true, string selectedGroup = null)
    {
        BaseConnectionDataSource dataSource = engine.DataSource;

        if (dataSource == null || !dataSource.IsLogged || !dataSource.Message.IsSupported || !dataSource.Message.IsSupportedAttachments)
        {
            return;
        }

        SaveEntriesAndAttachments(engine, message, isPrivateVault, showDialog, selectedGroup);
    }

    /// <summary>
    /// As in RefreshMessages, a null engine means the current UI engine; sending also requires
    /// CanSendMessage on the source.
    /// </summary>
    public static void SendMessage(DataSourceMessage message, bool includesPassword = false, Connection connection = null, ConnectionEngine engine = null)
    {
        engine ??= EngineCurrencyManager.CurrentUIEngine;

        BaseConnectionDataSource dataSource = engine.DataSource;

        if (dataSource == null || !dataSource.IsLogged || !dataSource.Message.IsSupported || !dataSource.Message.CanSendMessage)
        {
            return;
        }

        dataSource.Message.SendMessage(message, includesPassword, connection);
    }

    public static void UpdateMessage(DataSourceMessage message, ConnectionEngine engine)
    {
        BaseConnectionDataSource dataSource = engine.DataSource;

        if (dataSource == null || !dataSource.IsLogged || !dataSource.Message.IsSupported)
        {
            return;
        }

        dataSource.Message.UpdateMessage(message);
    }

    /// <summary>
    /// Shows the queued message at index and schedules the next index, so messages appear strictly
    /// in queue order, one at a time.
    /// </summary>
    private static void ShowNextOnboardingMessage(int index, ConnectionEngine engine)
    {
        // Past the end of the queue the chain is finished: the queue is emptied and the flag
        // cleared so a later check can start a new chain. With three queued messages, indexes 0, 1
        // and 2 are shown, and the call with index 3 ends here.
        if (index >= processingMessages.Count)
        {
            processingMessages.Clear();
            isProcessingMessages = false;
            return;
        }

        DataSourceMessage message = processingMessages[index];

        // Each step runs through ThreadManager.Invoke and moves to the next index only after
        // ShowSecureMessage and UpdateMessage return, which keeps the messages in sequence.
        ThreadManager.Invoke(() =>
        {
            ShowSecureMessage(message, engine);
            UpdateMessage(message, engine);
            ShowNextOnboardingMessage(index + 1, engine);
        }, false, false);
    }

    /// <summary>
    /// Only a null engine, a null source and null attachments are checked here; callers that need
    /// the login and support checks go through SaveEntriesAndAttachmentsAs. Connection attachments
    /// are handled first, then credential attachments, then documents, and the connection list is
    /// refreshed at most once at the end.
    /// </summary>
    public static void SaveEntriesAndAttachments(ConnectionEngine selectedEngine, DataSourceMessage message, bool isPrivateVault = false, bool showDialog = true, string selectedGroup = null)
    {
        if (selectedEngine?.DataSource == null || message?.Attachments == null)
        {
            return;
        }

        BaseConnectionDataSource currentDataSource = selectedEngine.DataSource;
        // Despite its name, this list receives only Document attachments; password and connection
        // attachments go to their own lists.
        List<DataSourceMessageAttachment> allAttachments = new();
        
        List<DataSourceMessageAttachment> attachmentsWithDS = new();
        List<DataSourceMessageAttachment> attachmentsWithPassword = new();
        List<DataSourceMessageAttachment> attachmentWithConnections = new();

        // Attachments of any type other than Password, Document or Connections are ignored.
        foreach (DataSourceMessageAttachment messageAttachment in message.Attachments)
        {
            switch (messageAttachment.Type)
            {
                case SecureAttachmentType.Password:
                {
                    attachmentsWithPassword.Add(messageAttachment);
                    break;
                }

                case SecureAttachmentType.Document:
                {
                    allAttachments.Add(messageAttachment);
                    break;
                }

                case SecureAttachmentType.Connections:
                {
                    attachmentWithConnections.Add(messageAttachment);
                    break;
                }

                default:
                    break;
            }
        }

        // Set by any branch that saved entries, so ActionManager.RefreshConnections runs once for
        // all imports.
        bool needRefresh = false;

        if (attachmentWithConnections.Count > 0)
        {
            if (showDialog)
            {
                // With the dialog, the user picks a target group from either the private-vault
                // connections or the engine's connections, depending on isPrivateVault. The picked
                // value overwrites the selectedGroup argument.
                selectedGroup = UIService.SelectGroup(UIResources.lblPrivateConnections, string.Empty, isPrivateVault ? PrivateConnectionManager.Connections : selectedEngine.Connections, true, false, true, isPrivateVault ? ConnectionViewMode.Private : ConnectionViewMode.All);

                // A null result skips the whole connection import, including its notification and
                // the refresh flag.
                if (selectedGroup != null)
                {
                    selectedGroup = StringUtils.NullToEmpty(selectedGroup);

                    // Starts at one per attachment; the line after each attachment's loop adjusts
                    // it for arrays with several elements.
                    int entryCount = attachmentWithConnections.Count;

                    List<Connection> connectionsList = new();

                    foreach (DataSourceMessageAttachment att in attachmentWithConnections)
                    {
                        // Each attachment's content is a JSON object whose ConnectionObjects
                        // property holds an array. Every element's Data property is deserialised
                        // into a Connection, and elements that load as null are skipped.
                        JArray connectionList = JArray.Parse(JObject.Parse(currentDataSource.Message.GetAttachmentContent(((Guid)message.ID).ToString(), ((Guid)att.Id).ToString()))["ConnectionObjects"]?.ToString() ?? string.Empty);
                        bool isFirst = true;
                        List<string> groupToTrim = [];
                        foreach (JToken conn in connectionList)
                        {
                            Connection connection = SerializationManager.LoadObjectFromString<Connection>(conn["Data"]?.ToString());
                            if (connection != null)
                            {
                                // The group fragments to strip are taken from the first connection
                                // that loads in this attachment, then applied to every later
                                // connection of the same attachment.
                                if (isFirst)
                                {
                                    groupToTrim = TrimUnwantedGroups(connection);
                                    isFirst = false;
                                }

                                // string.Replace removes every occurrence of each fragment
                                // anywhere in the group path. With fragments "A\" and "B\", a
                                // group "A\B\C" becomes "C".
                                if (groupToTrim.Count > 0)
                                {
                                    foreach (string group in groupToTrim)
                                    {
                                        if (connection.Group.Contains(group))
                                        {
                                            connection.Group = connection.Group.Replace(group, "");
                                        }
                                    }
                                }

                                // A non-empty target group becomes the new root: target "Imported"
                                // and group "C" give "Imported\C". An empty target leaves the
                                // trimmed path as it is.
                                if (!string.IsNullOrEmpty(selectedGroup))
                                {
                                    connection.Group = selectedGroup + "\\" + connection.Group;
                                }

                                // In this dialog branch, imported connections are always marked
                                // private, whatever isPrivateVault is.
                                connection.IsPrivate = true;
                                connectionsList.Add(connection);
                            }
                        }

                        // Adds one for each array element beyond the first, counting elements
                        // whether or not they loaded. Two attachments holding 3 and 1 elements
                        // give 2 + 2 + 0 = 4, and an attachment with an empty array still counts
                        // as 1.
                        entryCount = entryCount + (connectionList.Count > 1 ? connectionList.Count - 1 : 0);
                    }

                    // The loaded connections from all attachments pass through
                    // ConnectionManager.ChangeConnectionsIDs together, and only the returned array
                    // is saved.
                    Connection[] connections = ConnectionManager.ChangeConnectionsIDs(connectionsList.ToArray());

                    // The wait indicator is hidden in the finally block even if a save throws.
                    try
                    {
                        UIManager.ShowWaitProgress(MsgResources.Saving);

                        foreach (Connection connection in connections)
                        {
                            ConnectionManager.SaveConnection(selectedEngine, connection, null, true, true);
                        }
                    }
                    finally
                    {
                        UIManager.HideWaitProgress();
                    }

                    // The notification names the repository only when the target is not the
                    // private vault.
                    string message1 = isPrivateVault ? string.Format(MsgResources.ImportedXEntriesToUserVault, entryCount) : string.Format(MsgResources.ImportedXEntriesToVaultY, entryCount, selectedEngine.Repository.Name);
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, message1, ImageResources.GetRibbonLarge(SvgNames.Credentials), false);

                    needRefresh = true;
                }
            }
            else
            {
                // Without the dialog, the caller's selectedGroup is the target; a null value is
                // first passed through StringUtils.NullToEmpty.
                selectedGroup ??= StringUtils.NullToEmpty("");

                int entryCount = attachmentWithConnections.Count;

                List<Connection> connectionsList = new ();

                foreach (DataSourceMessageAttachment att in attachmentWithConnections)
                {
                    JArray connectionList = JArray.Parse(JObject.Parse(currentDataSource.Message.GetAttachmentContent(((Guid)message.ID).ToString(), ((Guid)att.Id).ToString()))["ConnectionObjects"]?.ToString() ?? string.Empty);
                    bool isFirst = true;
                    List<string> groupToTrim = [];
                    foreach (JToken conn in connectionList)
                    {
                        Connection connection = SerializationManager.LoadObjectFromString<Connection>(conn["Data"]?.ToString());
                        if (connection != null)
                        {
                            if (isFirst)
                            {
                                groupToTrim = TrimUnwantedGroups(connection);
                                isFirst = false;
                            }

                            if (groupToTrim.Count > 0)
                            {
                                foreach (string group in groupToTrim)
                                {
                                    if (connection.Group.Contains(group))
                                    {
                                        connection.Group = connection.Group.Replace(group, "");
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(selectedGroup))
                            {
                                connection.Group = selectedGroup + "\\" + connection.Group;
                            }

                            // In this branch, the private flag follows isPrivateVault instead of
                            // always being true.
                            connection.IsPrivate = isPrivateVault;
                            connectionsList.Add(connection);
                        }
                    }

                    entryCount = entryCount + (connectionList.Count > 1 ? connectionList.Count - 1 : 0);
                }
                
                Connection[] connections = ConnectionManager.ChangeConnectionsIDs(connectionsList.ToArray());

                try
                {
                    UIManager.ShowWaitProgress(MsgResources.Saving);

                    foreach (Connection connection in connections)
                    {
                        ConnectionManager.SaveConnection(selectedEngine, connection, null, true, true);
                    }
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }

                string message1 = isPrivateVault ? string.Format(MsgResources.ImportedXEntriesToUserVault, entryCount) : string.Format(MsgResources.ImportedXEntriesToVaultY, entryCount, selectedEngine.Repository.Name);
                TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, message1, ImageResources.GetRibbonLarge(SvgNames.Credentials), false);
                needRefresh = true;
            }
        }

        if (attachmentsWithPassword.Count > 0)
        {
            if (showDialog)
            {
                // The group picker's view follows the engine: a private engine takes precedence
                // over a global one, and any other engine shows all connections.
                ConnectionViewMode viewMode = ConnectionViewMode.All;

                if (selectedEngine.IsPrivate)
                {
                    viewMode = ConnectionViewMode.Private;
                }
                else if (selectedEngine.IsGlobal)
                {
                    viewMode = ConnectionViewMode.Global;
                }

                // This call overwrites selectedGroup, so credentials go to the group picked here,
                // not the one picked for connection attachments.
                selectedGroup = UIService.SelectGroup(UIResources.lblCredentials, string.Empty, selectedEngine.Connections, true, false, true, viewMode);

                if (selectedGroup != null)
                {
                    selectedGroup = StringUtils.NullToEmpty(selectedGroup);
                    try
                    {
                        UIManager.ShowWaitProgress(MsgResources.Saving);
                        // Saves are bracketed by BeginBatch and EndBatch. EndBatch sits in the
                        // finally block, so the batch is closed even when parsing or a save
                        // throws.
                        currentDataSource.BeginBatch();

                        foreach (DataSourceMessageAttachment att in attachmentsWithPassword)
                        {
                            // Each credential attachment's content is a JSON object. A new
                            // credential entry, named after the attachment, is built from it,
                            // placed in the selected group and always marked private.
                            JObject message2 = JObject.Parse(currentDataSource.Message.GetAttachmentContent(((Guid)message.ID).ToString(), ((Guid)att.Id).ToString()));

                            Connection connection = new()
                            {
                                ConnectionType = ConnectionType.CredentialEntry,
                                Name = att.Name,
                                Group = selectedGroup,
                                IsPrivate = true
                            };

                            // Username and Password are copied only when the JSON has those
                            // properties; a missing one leaves the entry's default value.
                            if (message2["Username"] != null)
                            {
                                connection.Credentials.UserName = message2["Username"].ToString();
                            }

                            if (message2["Password"] != null)
                            {
                                connection.Credentials.Password = message2["Password"].ToString();
                            }

                            ConnectionManager.SaveConnection(selectedEngine, connection, null, true, true);
                        }
                    }
                    finally
                    {
                        currentDataSource.EndBatch();
                        UIManager.HideWaitProgress();
                    }

                    // When the private vault is current, the user-vault message is shown
                    // regardless of isPrivateVault. The count is the number of credential
                    // attachments.
                    if (PrivateConnectionManager.IsCurrent)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, string.Format(MsgResources.ImportedXEntriesToUserVault, attachmentsWithPassword.Count), ImageResources.GetRibbonLarge(SvgNames.Credentials), false);
                    }
                    else
                    {
                        string message2 = isPrivateVault ? string.Format(MsgResources.ImportedXEntriesToUserVault, attachmentsWithPassword.Count) : string.Format(MsgResources.ImportedXEntriesToVaultY, attachmentsWithPassword.Count, selectedEngine.Repository.Name);
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, message2, ImageResources.GetRibbonLarge(SvgNames.Credentials), false);
                    }

                    needRefresh = true;
                }
            }
            else
            {
                // Like the dialog branch above, this branch sets needRefresh, so the connection
                // list is refreshed after credentials are imported.
                selectedGroup ??= StringUtils.NullToEmpty(selectedGroup);

                // Without the dialog, the group is the caller's argument, or the value the
                // connection branch above may already have normalised.
                try
                {
                    UIManager.ShowWaitProgress(MsgResources.Saving);
                    currentDataSource.BeginBatch();

                    foreach (DataSourceMessageAttachment att in attachmentsWithPassword)
                    {
                        JObject message2 = JObject.Parse(currentDataSource.Message.GetAttachmentContent(((Guid)message.ID).ToString(), ((Guid)att.Id).ToString()));

                        Connection connection = new()
                        {
                            ConnectionType = ConnectionType.CredentialEntry,
                            Name = att.Name,
                            Group = selectedGroup,
                            IsPrivate = true
                        };

                        if (message2["Username"] != null)
                        {
                            connection.Credentials.UserName = message2["Username"].ToString();
                        }

                        if (message2["Password"] != null)
                        {
                            connection.Credentials.Password = message2["Password"].ToString();
                        }

                        ConnectionManager.SaveConnection(selectedEngine, connection, null, true, true);
                    }
                }
                finally
                {
                    currentDataSource.EndBatch();
                    UIManager.HideWaitProgress();
                }

                if (PrivateConnectionManager.IsCurrent)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, string.Format(MsgResources.ImportedXEntriesToUserVault, attachmentsWithPassword.Count), ImageResources.GetRibbonLarge(SvgNames.Credentials), false);
                }
                else
                {
                    string message2 = isPrivateVault ? string.Format(MsgResources.ImportedXEntriesToUserVault, attachmentsWithPassword.Count) : string.Format(MsgResources.ImportedXEntriesToVaultY, attachmentsWithPassword.Count, selectedEngine.Repository.Name);
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, message2, ImageResources.GetRibbonLarge(SvgNames.Credentials), false);
                }

                needRefresh = true;
            }
        }

        // Several documents go into one chosen folder, one file each; a single document gets a
        // save panel with its own name suggested.
        if (allAttachments.Count > 1)
        {
            string folder = UIService.ShowSelectFolder();
            
            if (!string.IsNullOrEmpty(folder))
            {
                foreach (DataSourceMessageAttachment messageAttachment in allAttachments)
                {
                    // Path.GetFileName drops any directory part of the attachment name, so every
                    // file lands directly in the chosen folder.
                    string name = FileUtils.Combine(folder, Path.GetFileName(messageAttachment.Name));
                    AttachmentManager.SaveSecureMessageAttachmentToFile(currentDataSource.Message.GetAttachmentContent(((Guid)message.ID).ToString(), ((Guid)messageAttachment.Id).ToString()), name);
                }
            }
            else
            {
                // Clearing the list on cancel keeps the download notification below from
                // appearing.
                allAttachments.Clear();
            }
        }
        else if (allAttachments.Count == 1)
        {
            // The save panel reports the chosen name through the callback; an empty name clears
            // the list so the download notification does not count it.
            UIService.ShowSavePanel(FilterConsts.ALL_FILES_FILTER, allAttachments[0].Name, true, true, fileName =>
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    AttachmentManager.SaveSecureMessageAttachmentToFile(currentDataSource.Message.GetAttachmentContent(((Guid)message.ID).ToString(), ((Guid)allAttachments[0].Id).ToString()), fileName);
                }
                else
                {
                    allAttachments.Clear();
                }
            });
        }

        // The notification reports how many document attachments remain in the list.
        if (allAttachments.Count > 0)
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, string.Format(MsgResources.FileDownloadedSuccessfullyX, allAttachments.Count), ImageResources.GetRibbonLarge(SvgNames.Attachment), false);
        }

        // One refresh covers both the connection and the credential imports.
        if (needRefresh)
        {
            ActionManager.RefreshConnections();
        }
    }

    /// <summary>
    /// Returns the leading segments of the connection's group path that come before a segment equal
    /// to its Name, each with a trailing backslash when the path has more than one segment. Group
    /// "A\B\C" with Name "C" gives "A\" and "B\". Group "A\B" with Name "X" gives "A\" and "B\". A
    /// single-segment group "A" with Name "X" gives "A", which Replace later removes entirely.
    /// </summary>
    private static List<string> TrimUnwantedGroups(Connection firstConnection)
    {
        List<string> toReturn = [];

        // A null connection or an empty group yields an empty list, so no trimming is done.
        if (firstConnection == null || string.IsNullOrEmpty(firstConnection.Group))
        {
            return toReturn;
        }

        string[] splits = firstConnection.Group.Split('\\');

        List<string> arraySplit = [.. splits];

        // Stops at the first segment equal to the name; if none matches, every segment is
        // collected.
        foreach (string group in arraySplit)
        {
            if (group == firstConnection.Name)
            {
                break;
            }

            toReturn.Add(splits.Length > 1 ? group + "\\" : group);
        }

        return toReturn;
    }

    /// <summary>
    /// Shows the message through UIService together with its engine, passing true as the third
    /// argument.
    /// </summary>
    private static void ShowSecureMessage(DataSourceMessage message, ConnectionEngine engine)
    {
        UIService.ShowSecureMessage(message, engine, true);
    }
}
