/*
 * Shows diagnostics for a connection data source. Analyze fills the size list at once from the
 * given entries, then fetches the source's raw rows; if there are none, it indexes the in-memory
 * entries instead. The other checks run on a BackgroundWorker: rows that fail to decrypt or
 * deserialize, duplicate groups, rows stored as plain XML, and folder paths with no matching group
 * entry. These checks share the connection list and the group-name set, so deserialization must
 * finish before the virtual-folder scan. On completion the result lists are copied, sorted, into
 * the Gtk list stores, each row keeping its source object in the last column for the handlers.
 */
using System.Runtime.InteropServices;

namespace Client.Windows;

using System;
using Controls;
using Helpers;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager;
using Gtk;
using Enum = System.Enum;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.Utils;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Daldevel.RemoteDesktopManager.Kernel;

public partial class DataSourceDiagnosticsWindow : BaseWindow
{
    public DataSourceDiagnosticsWindow() : base()
    {
        // The icon is loaded from an embedded resource, so the resource name must match a resource
        // compiled into this assembly.
        Icon = Gdk.Pixbuf.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.icns"));
        Title = StaticResources.RemoteDesktopManager + @" - " + UIResources.gbDatabaseDiagnostics;
    }
    
    /// <summary>
    /// Runs DoAnalyse off the UI thread; its CancellationPending flag is checked between the four
    /// analysis steps.
    /// </summary>
    private BackgroundWorker backgroundWorkerDiagnostic = new BackgroundWorker();
    private BaseConnectionDataSource loadedDataSource = null;
    private ISecurityProvider loadedSecurityProvider = null;
    /// <summary>
    /// Filled either by LoadDiagnosticLite or by AnalyseDeserialization, and read by
    /// AnalyseVirtualFolders.
    /// </summary>
    private List<Connection> connectionList = new List<Connection>();
    private List<Connection> groupConnections = new List<Connection>();
    /// <summary>
    /// Used only as a set of group names: keys are each group entry's GroupMain and every value is
    /// an empty string.
    /// </summary>
    private Hashtable groupNameList = new Hashtable();
    private List<SessionStatus> deserializationErrorList = new List<SessionStatus>();
    private List<SessionGroupDetails> duplicateGroupList = new List<SessionGroupDetails>();
    private List<SessionStatus> encryptionErrorList = new List<SessionStatus>();
    private List<VirtualFolder> virtualFolderList = new List<VirtualFolder>();
    /// <summary>
    /// Raw rows from the data source, read here through the ID, Data, Name and ConnectionType
    /// columns; null means the source gave none, which turns off the deserialization and encryption
    /// checks.
    /// </summary>
    private DataTable diagnosticData = null;
    /// <summary>
    /// Set to false when there is no raw data, and read by ApplyDeserializationVisibility and
    /// ApplyEncryptionVisibility below.
    /// </summary>
    private bool showDeserialization = true;
    private bool showEncryption = true;
    
#pragma warning disable CS0649
    //dialog box controls
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Notebook notebook;

    //Summary
    //Duplicate folders
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblDuplicateFoldersCount;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgDuplicateFoldersStatus;
    //Virtual folders
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblVirtualFoldersCount;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgVirtualFoldersStatus;
    //Deserialization
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblDeserializationCount;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgDeserializationStatus;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.SizeGroup sgDeserialization;
    //Encryption
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblEncryptionCount;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgEncryptionStatus;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.SizeGroup sgEncryption;
    
    //Session sizes
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeView tvSize;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeSize;
    /// <summary>
    /// Column indexes of storeSize, in the same order as the values AnalyzeEntries appends; column
    /// 6 holds the EntryAnalysisConnection itself.
    /// </summary>
    private const int TV_SIZE_COLUMN_GROUP = 0;
    private const int TV_SIZE_COLUMN_NAME = 1;
    private const int TV_SIZE_COLUMN_SIZE = 2;
    private const int TV_SIZE_COLUMN_SUBCONNCOUNT = 3;
    private const int TV_SIZE_COLUMN_CUSTOMIMAGE = 4;
    private const int TV_SIZE_COLUMN_RTFNOTE = 5;
    private const int TV_SIZE_COLUMN_VALUE = 6;

    //Duplicate folders
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeView tvDuplicateGroups;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeDuplicateGroups;
    
    //Virtual folders
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeView tvVirtualFolders;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeVirtualFolders;
    
    //Deserialization errors
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeView tvDeserialization;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeDeserialization;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.Menu menuDeserialization;
    /// <summary>
    /// Column indexes of storeDeserialization, matching the AppendValues order in
    /// LoadDiagnosticResultInGrid; the last column holds the SessionStatus that the menu handlers
    /// read back.
    /// </summary>
    private const int TV_DESERIALIZATION_COLUMN_ID = 0;
    private const int TV_DESERIALIZATION_COLUMN_CONNECTIONTYPE = 1;
    private const int TV_DESERIALIZATION_COLUMN_NAME = 2;
    private const int TV_DESERIALIZATION_COLUMN_STATUS = 3;
    private const int TV_DESERIALIZATION_COLUMN_ERROR = 4;
    private const int TV_DESERIALIZATION_COLUMN_VALUE = 5;
    
    //Encryption status
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeView tvEncryption;
    [Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeEncryption;

#pragma warning restore CS0649

    /// <summary>
    /// The notebook's pages in their order: the summary, the entry sizes, then one page per
    /// summary line (its status opens it).
    /// </summary>
    private enum TabsDefinition
    {
        Summary,
        Sizes,
        SummaryDuplicateFolders,
        SummaryVirtualFolders,
        SummaryDeserialization,
        SummaryEncryption,
    }

    /// <summary>
    /// Row object for the size list; Size is an estimate in kilobytes computed in AnalyzeEntries.
    /// </summary>
    public class EntryAnalysisConnection
    {
        public Guid ID { get; set; }
        public string Group { get; set; }
        public string Name { get; set; }
        public bool CustomImage { get; set; }
        public bool RtfNote { get; set; }
        public int SubConnectionCount { get; set; }
        public double Size { get; set; }
    }

    public class SessionGroupDetails
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    /// <summary>
    /// Row object shared by two lists: deserialization failures set Error and Exception, while
    /// unencrypted rows set only Status.
    /// </summary>
    public class SessionStatus
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public string Status { get; set; }
        public string Error { get; set; }
        public Exception Exception { get; set; }
    }

    /// <summary>
    /// One entry per folder path that an entry refers to but that no group entry defines; an entry
    /// with several such paths yields several rows.
    /// </summary>
    public class VirtualFolder
    {
        public string FolderName { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The size list is built before the raw data is fetched, so it fills even when
    /// GetDiagnosticDataRAW returns null. The lite load runs here on the calling thread only in
    /// that case; otherwise AnalyseDeserialization fills the same lists on the worker.
    /// </summary>
    public void Analyze(BaseConnectionDataSource dataSource, ISecurityProvider securityProvider, Connection[] connections)
    {
        loadedDataSource = dataSource;
        loadedSecurityProvider = securityProvider;
        AnalyzeEntries(connections);
        diagnosticData = dataSource.GetDiagnosticDataRAW();

        if (diagnosticData == null)
        {
            LoadDiagnosticLite(connections);
        }

        SetControlStates();
        
        LoadDiagnosticsAsync();
    }

    /// <summary>
    /// Accepts a Guid, or anything whose string form parses as one; null and DBNull give null. A
    /// value that does not parse makes the Guid constructor throw a FormatException.
    /// </summary>
    private static Guid? ReadGuid(object value)
    {
        if (value == null || value is DBNull)
        {
            return null;
        }

        if (value is Guid)
        {
            return (Guid)value;
        }

        return new Guid(value.ToString());
    }

    /// <summary>
    /// Each row's Data is decrypted with the loaded security provider for that row's ID, then
    /// deserialized. Group entries are also recorded in groupConnections and groupNameList, and
    /// every entry that loads goes into connectionList. Rows without an ID are skipped. Any
    /// exception, from ReadGuid, decryption or deserialization, turns the row into a failure record
    /// that keeps the exception for OnViewError.
    /// </summary>
    private void AnalyseDeserialization()
    {
        if (diagnosticData == null)
        {
            showDeserialization = false;
            return;
        }
        
        groupConnections.Clear();
        deserializationErrorList.Clear();
        
        foreach (DataRow row in diagnosticData.Rows)
        {
            try
            {
                Guid? id = ReadGuid(row["ID"]);
                if (id == null)
                {
                    continue;
                }

                var data = row["Data"].ToString();
                var connection = SerializationManager.LoadObjectFromString<Connection>(loadedSecurityProvider.Decrypt(loadedDataSource, id.Value, data), false);
                if (connection.ConnectionType == ConnectionType.Group)
                {
                    groupConnections.Add(connection);
                    if (!groupNameList.ContainsKey(connection.GroupMain))
                    {
                        groupNameList.Add(connection.GroupMain, string.Empty);
                    }
                }
                connectionList.Add(connection);
            }
            catch (Exception e)
            {
                var a = new SessionStatus()
                        {
                            ConnectionType = (ConnectionType)row["ConnectionType"],
                            ID = row["ID"].ToString(),
                            Name = row["Name"].ToString(),
                            Status = UIResources.lblFailure,
                            Error = e.Message,
                            Exception = e
                        };

                    deserializationErrorList.Add(a);
                }
        }
    }
    
    /// <summary>
    /// Only reshapes what DiagnosticManager reports: the ID becomes a string and the entry's Group
    /// becomes GroupName, so the grid can sort by folder and then by name.
    /// </summary>
    private void AnalyseDuplicateGroups()
    {
        duplicateGroupList.Clear();
        duplicateGroupList.AddRange(DiagnosticManager.AnalyseDuplicateGroups().Select(connection => new SessionGroupDetails()
                                                                                                    {
                                                                                                        ID = connection.ID.ToString(),
                                                                                                        Name = connection.Name,
                                                                                                        GroupName = connection.Group,
                                                                                                    }));
    }
    
    
    /// <summary>
    /// A row is flagged only when the provider supports encrypted data and the stored text still
    /// parses as XML, meaning it was saved in plain form; any non-XML text counts as encrypted.
    /// With a provider that does not support encryption, nothing is flagged.
    /// </summary>
    private void AnalyseEncryption(ISecurityProvider securityProvider)
    {
        if (diagnosticData == null)
        {
            showEncryption = false;
            return;
        }
        
        encryptionErrorList.Clear();
        foreach (DataRow row in diagnosticData.Rows)
        {
            var data = row["Data"].ToString();

            if (securityProvider.SupportEncryptedData && SerializationManager.IsXml(data))
            {
                var a = new SessionStatus()
                        {
                            ConnectionType = (ConnectionType)row["ConnectionType"],
                            ID = row["ID"].ToString(), 
                            Name = row["Name"].ToString(), 
                            Status = UIResources.lblUnencrypted
                        };
                encryptionErrorList.Add(a);
            }
        }
    }
    
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "SenselessStringComparer")]
    private void AnalyseVirtualFolders()
    {
        foreach (var connection in connectionList) 
        {
            foreach (var str in connection.Groups)
            { 
                if (!string.IsNullOrEmpty(str) && !groupNameList.ContainsKey(str) && !groupNameList.ContainsKey(str))
                {
                    virtualFolderList.Add(new VirtualFolder()
                                          {
                                              FolderName = str, Name = connection.Name, ID = connection.ID
                                          });
                }
            }
        }
    }

    /// <summary>
    /// Size is estimated as the serialized length times two bytes per character, divided by 1024.
    /// For example, 1536 characters give 3072 bytes, shown as 3.00 KB with the culture's default
    /// decimals. RtfNote is true for a non-empty RTF description, or for a credential entry that is
    /// an RTF secure note with content.
    /// </summary>
    private void AnalyzeEntries(Connection[] connections)
    {
        foreach (Connection connection in connections)
        {
            var a = new EntryAnalysisConnection()
                    {
                        ID = connection.ID,
                        Group = connection.Group,
                        Name = connection.Name,
                        Size = ((double)SerializationManager.SaveObjectToString(connection).Length * 2) / 1024,
                        CustomImage = connection.HasImage,
                        RtfNote = !string.IsNullOrEmpty(connection.DescriptionRtf) || (connection.ConnectionType == ConnectionType.Credential && connection.DataEntry.HasType(DataEntryConnectionType.SecureNote) && connection.DataEntry.SecureNoteType == SecureNoteType.RTF && string.IsNullOrEmpty(connection.DataEntry.SecureNoteRtf) == false),
                        SubConnectionCount = connection.ChildrenCount
                    };
                
            storeSize.AppendValues(a.Group, a.Name, $"{a.Size:F} " + UIResources.lblKB, a.SubConnectionCount.ToString(), a.CustomImage, a.RtfNote, a);
        }
        // The initial sort is by name; the size column holds formatted text, not a number.
        storeSize.SetSortColumnId(TV_SIZE_COLUMN_NAME, SortType.Ascending);
    }

    /// <summary>
    /// Returns false when cancellation is pending after any step. Background_LoadDiagnostics turns
    /// that into a cancelled result, so the grids are not refreshed.
    /// </summary>
    private bool DoAnalyse()
    {
        AnalyseDeserialization();
        
        if (backgroundWorkerDiagnostic.CancellationPending)
            return false;

        AnalyseDuplicateGroups();
        
        if (backgroundWorkerDiagnostic.CancellationPending)
            return false;

        AnalyseEncryption(loadedSecurityProvider);

        if (backgroundWorkerDiagnostic.CancellationPending)
            return false;
        
        AnalyseVirtualFolders();
        return true;
    }
    
    /// <summary>
    /// Mirrors the grouping done in AnalyseDeserialization, but uses the entries already in memory;
    /// no decryption is involved, so it yields no deserialization or encryption results.
    /// </summary>
    private void LoadDiagnosticLite(Connection[] connections)
    {
        foreach (Connection connection in connections)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                groupConnections.Add(connection);
                
                if (!groupNameList.ContainsKey(connection.GroupMain))
                {
                    groupNameList.Add(connection.GroupMain, string.Empty);
                }
            }
            connectionList.Add(connection);
        }
    }

    /// <summary>
    /// Each store is cleared before refilling, so calling this again after a delete does not
    /// duplicate rows. Every row ends with its source object for the handlers.
    /// </summary>
    private void LoadDiagnosticResultInGrid()
    {
        storeDeserialization.Clear();
        
        deserializationErrorList.OrderBy(x => x.Name).ForEach(a => storeDeserialization.AppendValues(a.ID, a.ConnectionType.ToString(), a.Name, a.Status, a.Error, a));
        
        storeDuplicateGroups.Clear();
        
        duplicateGroupList.OrderBy(s=> s.GroupName).ThenBy(s => s.Name).ForEach(a => storeDuplicateGroups.AppendValues(a.ID, a.Name, a.GroupName, a));

        storeEncryption.Clear();
        
        encryptionErrorList.OrderBy(x => x.Name).ForEach(a => storeEncryption.AppendValues(a.ID, a.ConnectionType.ToString(), a.Name, a.Status, a));

        storeVirtualFolders.Clear();
        
        virtualFolderList.OrderBy(x => x.Name).ForEach(a => storeVirtualFolders.AppendValues(a.FolderName, a.Name, a.ID.ToString(), a));
    }

    /// <summary>
    /// Progress is shown before the worker starts and is hidden in
    /// Background_LoadDiagnosticsComplete, whether or not the work was cancelled.
    /// </summary>
    private void LoadDiagnosticsAsync()
    {
        backgroundWorkerDiagnostic.DoWork += new DoWorkEventHandler(Background_LoadDiagnostics);
        backgroundWorkerDiagnostic.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Background_LoadDiagnosticsComplete);

        UIManager.ShowWaitProgress(UIResources.gbWaitProgressDiagnostics);        
        backgroundWorkerDiagnostic.RunWorkerAsync();
    }
    
    /// <summary>
    /// Runs on the worker thread, so it touches only the result lists, never the Gtk stores.
    /// </summary>
    private void Background_LoadDiagnostics(object sender, DoWorkEventArgs e)
    {
        if (DoAnalyse() == false)
        {
            e.Cancel = true;
        }
    }

    private void Background_LoadDiagnosticsComplete(object sender, RunWorkerCompletedEventArgs e)
    {
        UIManager.HideWaitProgress();

        if (!e.Cancelled)
        {
            // The store refresh and control states are passed to ThreadManager.Invoke instead of
            // touching the widgets directly from the completion callback.
            ThreadManager.Invoke(() =>
            {
                LoadDiagnosticResultInGrid();
                SetControlStates();
            }, false, false);
        }
    }

    private void OnDelete(System.Object sender, System.EventArgs args)
    {
        // The row is found again in the raw table by comparing the ID as a string, because
        // SessionStatus keeps the ID as text.
        if (tvDeserialization.Selection.GetSelected(out Gtk.TreeIter selection) && storeDeserialization.GetValue(selection, TV_DESERIALIZATION_COLUMN_VALUE) is SessionStatus session)
        {
            var toDelete = diagnosticData.Rows.Cast<DataRow>().Where(r => r["ID"].ToString() == session.ID);

            if (UIService.ShowOKCancelConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, toDelete.ElementAt(0)["Name"])))
            {
                // The delete goes through ConnectionManager on its current data source, using a
                // Connection that carries only the ID. The failure record is removed only when the
                // user confirms, but the grids are refreshed either way.
                ConnectionManager.DeleteConnection(ConnectionManager.DataSource, new Connection() { ID = ReadGuid(toDelete.ElementAt(0)["ID"]).Value });
                deserializationErrorList.Remove(session);
            }

            LoadDiagnosticResultInGrid();
            SetControlStates();
        }
    }

    private void OnViewXML(System.Object sender, System.EventArgs args)
    {
        if (tvDeserialization.Selection.GetSelected(out Gtk.TreeIter selection) && storeDeserialization.GetValue(selection, TV_DESERIALIZATION_COLUMN_VALUE) is SessionStatus session)
        {
            var dr = diagnosticData.Rows.Cast<DataRow>().Where(r => r["ID"].ToString() == session.ID);
            // Shows the stored text as it was read, before decryption; the DataTable lookup of
            // "DATA" finds the Data column because column-name lookup ignores case.
            new TextViewerWindow() { DocumentText = dr.ElementAt(0)["DATA"].ToString() }.Show();
        }
    }

    private void OnViewError(System.Object sender, System.EventArgs args)
    {
        if (tvDeserialization.Selection.GetSelected(out Gtk.TreeIter selection) && (storeDeserialization.GetValue(selection, TV_DESERIALIZATION_COLUMN_VALUE) is SessionStatus session))
        {
            UIManager.ShowErrorDetailMessage(session.Exception);
        }
    }

    private void OnDuplicateFolderStatusClick(System.Object sender, Gtk.ButtonPressEventArgs args)
    {
        // Page numbers come from TabsDefinition, so the enum order must stay in step with the
        // notebook's page order.
        notebook.Page = (int)TabsDefinition.SummaryDuplicateFolders;
    }

    private void OnVirtualFolderStatusClick(System.Object sender, Gtk.ButtonPressEventArgs args)
    {
        notebook.Page = (int)TabsDefinition.SummaryVirtualFolders;
    }
    
    private void OnDeserializationStatusClick(System.Object sender, Gtk.ButtonPressEventArgs args)
    {
        notebook.Page = (int)TabsDefinition.SummaryDeserialization;
    }

    private void OnEncryptionStatusClick(System.Object sender, Gtk.ButtonPressEventArgs args)
    {
        notebook.Page = (int)TabsDefinition.SummaryEncryption;
    }

    private void OnRowActivated(System.Object sender, RowActivatedArgs args)
    {
        // Index 6 is the column that holds the EntryAnalysisConnection (TV_SIZE_COLUMN_VALUE);
        // activating a row selects that entry by its ID.
        if (storeSize.GetIter(out var iter, args.Path) && (storeSize.GetValue(iter, 6) is EntryAnalysisConnection session))
        {
            ActionManager.SelectConnection(session.ID.ToString());
        }
    }

    private void OnRightClickDeserialization(System.Object sender, ButtonReleaseEventArgs args)
    {
        // Button 3 is the secondary mouse button; the menu opens only when a row is selected,
        // since every menu action reads the selected row.
        if (args.Event.Button != 3 || tvDeserialization.Selection.CountSelectedRows() <= 0)
            return;

        menuDeserialization.Popup();
    }

    private void OnClose(System.Object sender, EventArgs args)
    {
        Close();
    }
    
    /// <summary>
    /// Hides the encryption widgets when there was no raw data to check.
    /// </summary>
    private void ApplyEncryptionVisibility(Gtk.Widget widget) 
    {
        widget.Visible = showEncryption;
    }
    /// <summary>
    /// Hides the deserialization widgets when there was no raw data to check.
    /// </summary>
    private void ApplyDeserializationVisibility(Gtk.Widget widget) 
    { 
        widget.Visible = showDeserialization;
    }
}
