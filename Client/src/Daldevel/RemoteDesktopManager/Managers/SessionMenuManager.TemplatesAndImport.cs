/*
 * Keeps the session menu in step with the current connection state, and carries out adding entries
 * from templates and importing lists of connections. RefreshCustomClipboard and RefreshTemplates
 * rebuild GTK menu items from a ConnectionControlStates snapshot. Each template item stores its
 * template ID as a tag, so AddFromTemplateClick can create a connection from it and pass it to
 * DoAddConnection, which checks add rights and may ask whether the entry should become a child.
 * Import runs through SelectImportSessionList: it filters the connections, adds folder entries
 * that are missing, lets the user pick items, resolves duplicates, then saves in a way that
 * depends on the data source type. Hub data sources are handed to DoImportToHub, which saves in
 * batches of 100.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Public;
using Daldevel.RemoteDesktopManager.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Protocols.HostSession.Serialization;
using Daldevel.RemoteDesktopManager.RPC;
using Daldevel.Send.Dotnet;
using Daldevel.Server.ApiWrapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Requests;
using Daldevel.Utils;
using Size = System.Drawing.Size;
using Daldevel.RemoteDesktopManager.CommandLine;
using Client.Windows.Import;
using Client.Startup;
using Daldevel.RemoteDesktopManager.Business.VirtualFolders;
using Daldevel.RemoteDesktopManager.Compress;
using Client.Remote.LauncherWrapper;
using Daldevel.RemoteDesktopManager.Remote.LauncherWrapper;
using Client.Utils.MenuStripForWindows.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.ArbitraryCommand;
using Avalonia;
using Avalonia.Controls;
using Daldevel.RemoteDesktopManager.Backup;
using Client.Managers;
using Client.Views.Controls;
using Daldevel.Rpc;
using Daldevel.Rpc.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Copies the three custom clipboard texts and icons from states into the menu model,
        /// turning a null text into an empty string. It then relabels the three custom field
        /// entries as the copy label followed by the field title. CurrentConnection and its
        /// MetaInformation are dereferenced, so both must be non-null when this runs.
        /// </summary>
        public void RefreshCustomClipboard(ConnectionControlStates states)
        {
            MnuClipboardCustom1.Text = states.CustomClipboard1Text ?? String.Empty;
            MnuClipboardCustom1.SvgName = states.CustomClipboard1SvgName;
            // The model is updated first and the native widget is read back from it. Only an
            // ImageMenuItem receives the new label and image; any other widget type keeps what it
            // showed, and only the model changes.
            if (MnuClipboardCustom1.Widget is Gtk.ImageMenuItem item)
            {
                item.Label = MnuClipboardCustom1.Text;
                item.Image = new Gtk.Image(MnuClipboardCustom1.RibbonSmallImage);
            }
            MnuClipboardCustom2.SvgName = states.CustomClipboard2SvgName;
            MnuClipboardCustom2.Text = states.CustomClipboard2Text ?? String.Empty;
            if (MnuClipboardCustom2.Widget is Gtk.ImageMenuItem item2)
            {
                item2.Label = MnuClipboardCustom2.Text;
                item2.Image = new Gtk.Image(MnuClipboardCustom2.RibbonSmallImage);
            }
            MnuClipboardCustom3.SvgName = states.CustomClipboard3SvgName;
            MnuClipboardCustom3.Text = states.CustomClipboard3Text ?? String.Empty;
            if (MnuClipboardCustom3.Widget is Gtk.ImageMenuItem item3)
            {
                item3.Label = MnuClipboardCustom3.Text;
                item3.Image = new Gtk.Image(MnuClipboardCustom3.RibbonSmallImage);
            }
            
            // Example: with CustomField1Title "Owner" the entry reads lblCopy + " Owner". With a
            // null or empty title it falls back to the generic gbCustomField1 caption.
            MnuClipboardCustomField1.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField1Title)
                ? UIResources.lblCopy + " " + UIResources.gbCustomField1
                : UIResources.lblCopy + " " + states.CurrentConnection.MetaInformation.CustomField1Title;
            if (MnuClipboardCustomField1.Widget is Gtk.MenuItem item4)
            {
                item4.Label = MnuClipboardCustomField1.Text;
                // Middle ellipsizing with MaxWidthChars 75 keeps a long user-defined title from
                // widening the whole menu. A longer title shows its start and end, with an
                // ellipsis in between.
                if (item4.GetFirstChildOfType<Gtk.Label>() is { } label)
                {
                    label.Ellipsize = Pango.EllipsizeMode.Middle;
                    label.MaxWidthChars = 75;
                }
            }

            MnuClipboardCustomField2.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField2Title)
                ? UIResources.lblCopy + " " + UIResources.gbCustomField2
                : UIResources.lblCopy + " " + states.CurrentConnection.MetaInformation.CustomField2Title;
            if (MnuClipboardCustomField2.Widget is Gtk.MenuItem item5)
            {
                item5.Label = MnuClipboardCustomField2.Text;
                if (item5.GetFirstChildOfType<Gtk.Label>() is { } label)
                {
                    label.Ellipsize = Pango.EllipsizeMode.Middle;
                    label.MaxWidthChars = 75;
                }
            }
            MnuClipboardCustomField3.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField3Title)
                ? UIResources.lblCopy + " " + UIResources.gbCustomField3
                : UIResources.lblCopy + " " + states.CurrentConnection.MetaInformation.CustomField3Title;
            if (MnuClipboardCustomField3.Widget is Gtk.MenuItem item6)
            {
                item6.Label = MnuClipboardCustomField3.Text;
                if (item6.GetFirstChildOfType<Gtk.Label>() is { } label)
                {
                    label.Ellipsize = Pango.EllipsizeMode.Middle;
                    label.MaxWidthChars = 75;
                }
            }
        }

        /// <summary>
        /// Rebuilds the add-from-template submenu. Both the GTK submenu and the model's first
        /// drop-down list are cleared first, so calling this again replaces the items instead of
        /// adding duplicates.
        /// </summary>
        public void RefreshTemplates(ConnectionControlStates states)
        {
            ((MnuAddFromTemplate.Widget as Gtk.MenuItem)?.Submenu as Gtk.Menu)?.ClearWidgets();
            
            // Indexes the first drop-down list, so MnuAddFromTemplate must already hold at least
            // one. Clearing it alongside the widget keeps the model and GTK in step before
            // AddSubMenuItems refills them.
            MnuAddFromTemplate.DropDownItems[0].Clear();
            
            // Only templates the user may add with are listed. A template is then skipped when it
            // is shared and shared templates are unsupported, when it is not flagged for Add, when
            // the usage profile rejects its type, or when the engine is global and the global
            // manager rejects its type.
            foreach (Connection con in TemplateManager.GetTemplatesWithPermission(SecurityRoleRight.Add))
            {
                if (con.SharedTemplate && !TemplateManager.IsSharedTemplateSupported)
                    continue;
                
                if (!con.Template.UseInAdd)
                    continue;
                
                if (!UsageProfileManager.SupportType(con, states.Engine))
                    continue;
                
                if (states.Engine.IsGlobal && !GlobalConnectionManager.IsConnectionTypeSupported(con))
                    continue;
                
                var descriptor = ConnectionTypeManager.GetDescriptor(states.Engine, con);
                // A template with no descriptor, or of type FavoriteMgr, is always listed. Any
                // other template is listed only when IsExcludedType returns false for its
                // descriptor.
                if (descriptor == null || con.ConnectionType == ConnectionType.FavoriteMgr || !ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    var item = new Gtk.ImageMenuItem
                    {
                        Label = TemplateManager.GetTemplateName(con),
                        Image = new Gtk.Image(ImageResources.GetSvgSmallImage(con.GetSvgName(states.Engine), con.GetImagePaletteType())),
                        Visible = true,
                        Sensitive = true
                    };
                    // The tag holds the template's ID string, which AddFromTemplateClick reads
                    // back to build the new connection.
                    item.SetTag(con.IDString);
                    item.Activated += AddFromTemplateClick;
                    MnuAddFromTemplate.AddSubMenuItems(item);
                }
            }
        }

        /// <summary>
        /// Returns without action when the sender is not a MenuItem or its tag is not a string.
        /// Otherwise it creates a connection from the template ID in the source's current group on
        /// the current UI engine, then sends it through the same add path as other new entries.
        /// </summary>
        private void AddFromTemplateClick(object sender, EventArgs args)
        {
            var item = sender as Gtk.MenuItem;
            if (item == null)
                return;
            
            var idstring = item.GetTag<object>() as string;
            if (idstring == null)
                return;

            var engine = EngineCurrencyManager.CurrentUIEngine;
            var connection = ConnectionManager.CreateNewConnection(this.Source.CurrentGroup, idstring, engine: engine);
            SessionMenuManager.DoAddConnection(engine, this.Source, connection);
        }

        /// <summary>
        /// A null stamp means no tools were recorded yet, so the result is true and the first build
        /// always happens. After that, the result is true only when the stamp of the given tools
        /// differs from the stored one.
        /// </summary>
        private bool HasSessionToolChanges(Connection[] sessionTools)
        {
            if (this.dynamicSessionToolStamp == null)
                return true;
            return this.dynamicSessionToolStamp != ConnectionManager.CreateStamp(sessionTools);
        }
        
        /// <summary>
        /// Returns without action when either the source or the tool is null. Otherwise it runs the
        /// tool against the source's current connection, in the mode that waits for the session to
        /// connect.
        /// </summary>
        void MacroScriptToolClick(ConnectionEngine engine, IConnectionSource source, Connection sessionTool)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (source == null || sessionTool == null)
                return;
            
            ActionManager.ExecuteMacroScriptTool(engine, source.CurrentConnection, sessionTool, ExecuteMacroScriptMode.ExecuteWaitingForSessionConnect);
        }             
        
        #region Import 

        /// <summary>
        /// Wraps a bare connection array in an RDMImport and forwards the counts.
        /// promptForSelection and changeIDs keep their defaults.
        /// </summary>
        static bool SelectImportSessionList(ConnectionEngine engine, Connection[] connections, int? skipCount, int? errorCount, int? parseCount)
        {
            return SelectImportSessionList(engine, new RDMImport() { Connections = connections }, skipCount, errorCount, parseCount);
        } 
        
        /// <summary>
        /// Returns false when there are no connections, when the window is not closed with OK, or
        /// when the user picks Cancel at a duplicate prompt. It returns true otherwise, including
        /// when nothing was selected.
        /// </summary>
        static bool SelectImportSessionList(ConnectionEngine engine, RDMImport rdmImport, int? skipCount, int? errorCount, int? parseCount, bool promptForSelection = true, bool changeIDs = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            
            if (ArrayUtils.IsNullOrEmpty(rdmImport.Connections))
                return false;
            
            var ds = engine.DataSource;
            var win = new ImportItemsWindow(engine);

            var connections = new List<Connection>();

            // In global mode, only connection types that the global manager supports reach the
            // window. In every other mode all connections are kept.
            if (GlobalConnectionManager.IsCurrent)
            {
                foreach (var connection in rdmImport.Connections)
                {
                    if (!GlobalConnectionManager.IsConnectionTypeSupported(connection))
                        continue;

                    connections.Add(connection);
                }
            }
            else
            {
                connections.AddRange(rdmImport.Connections);
            }

            //Create Groups connections
            foreach (var connection in connections.ToList())
            {
                if (connection.ConnectionType == ConnectionType.Template) continue;
                
                // Each group path is split on backslashes and rebuilt one level at a time. For
                // example, "A\B\C" checks "A", then "A\B", then "A\B\C". Each level the engine
                // lacks becomes a default folder entry named after its last segment.
                foreach (var group in connection.Groups)
                {
                    if (string.IsNullOrEmpty(group)) continue;
                    
                    var path = string.Empty;

                    foreach (var subGroup in group.Split('\\'))
                    {
                        if (string.IsNullOrEmpty(path))
                            path = subGroup;
                        else
                        {
                            path = path + "\\" + subGroup;
                        }
                        
                        //Check if it's already exist
                        if (engine.FindConnectionGroup(path) != null) continue;
                        
                        //Create new group default
                        var groupConnection = TemplateManager.CreateDefaultTypeTemplate(GroupConnectionType.Folder, null, false, path);
                        groupConnection.Name = subGroup;

                        // The match on Group, Name and the Group type stops two connections under
                        // the same path from each adding the same new folder.
                        if (!connections.Any(c => c.Group == groupConnection.Group && c.Name == groupConnection.Name && c.ConnectionType == ConnectionType.Group))
                        {   
                            connections.Add(groupConnection);
                        }
                    }
                }
            }

            // The window lists the imported connections together with the folder entries generated
            // above.
            win.LoadItems(ToImportItems(engine, connections.ToArray()));

            if (win.Run() != (int)Gtk.ResponseType.Ok)
            {
                win.Dispose();
                return false;
            }

            // The selection and the ChangeID choice are read before Dispose, because the window is
            // not used after that.
            var importItems = win.SelectedImportItems;
            var genNewID = win.ChangeID;
            win.Dispose();

            // Lets queued UI events run before the wait progress window opens.
            ApplicationManager.DoEvents();

            // With an empty selection nothing is saved, but the method still returns true.
            if (importItems.Length > 0)
            {
                UIManager.ShowWaitProgress(MsgResources.Importing);

                // Remote SELROVIA and data source/repository switching stay disabled until the finally
                // block restores them, including on Cancel or an exception.
                using (new UIBeginUpdate())
                {
                    SELROVIAConnectionManager.DisableRemote = true;

                    ds.BeginBatch(engine);

                    DataSourceManager.DisableDataSourceAndRepositoryChanging = true;

                    try
                    {
                        // These flags remember an "all" answer from the duplicate prompt, so later
                        // duplicates are settled without asking again. Once one of them is set the
                        // prompt is no longer reached, so at most one is ever true.
                        var alwaysSkipAll = false;
                        var replaceAll = false;
                        var newIdAll = false;
                        var duplicateDialogResult = default(DuplicateAction);
                        var toAdd = new List<Connection>();
                        var toImport = new List<Connection>();
                        foreach (var importItem in importItems)
                        {
                            // Selected items whose Tag is not a Connection are left out of the
                            // import.
                            if (!(importItem.Tag is Connection connection)) 
                                continue;
                            
                            toImport.Add(connection);
                        }

                        // The filtered and re-identified result replaces toImport, so templates
                        // are not imported when new IDs are requested.
                        if (genNewID)
                        {
                            toImport = ConnectionManager.ChangeConnectionsIDs(toImport.Where(c => c.ConnectionType != ConnectionType.Template).ToArray()).ToList();
                        }

                        foreach (var genericConnection in toImport)
                        {
                            // Every entry is given the engine's repository. An ID the engine does
                            // not yet hold goes straight to the save list, taking the engine's
                            // private flag.
                            genericConnection.RepositoryID = engine.RepositoryID;
                            if (!engine.Exists(genericConnection.ID))
                            {
                                genericConnection.IsPrivate = engine.IsPrivate;
                                if (engine.IsPrivate)
                                    genericConnection.RepositoryID = engine.RepositoryID;
                                
                                toAdd.Add(genericConnection);
                                continue;
                            }
                            
                            // Template are always overwrite
                            if (genericConnection.ConnectionType == ConnectionType.Template)
                            {
                                toAdd.Add(genericConnection);
                                continue;
                            }

                            // An existing ID reaches these checks only if it is not a template.
                            // The remembered IgnoreAll, OverwriteAll or AddAll answer decides it
                            // before any prompt is shown.
                            if (alwaysSkipAll)
                            {
                                continue;
                            }
                            
                            if (replaceAll)
                            {
                                toAdd.Add(genericConnection);
                                continue;
                            }

                            if (newIdAll)
                            {
                                genericConnection.ID = Guid.NewGuid();
                                toAdd.Add(genericConnection);
                                continue;
                            }

                            // The prompt names the duplicate entry. The answer applies to this
                            // entry only, or, for the "All" variants, to this entry and every
                            // later duplicate.
                            duplicateDialogResult = UIService.ShowDuplicateActionMessage(string.Format(MsgResources.TheSessionXAlreadyExistsPleaseSelectAnAction, genericConnection.Name), true);

                            // With no default case, Ignore and any other result leave the
                            // entry out.
                            switch (duplicateDialogResult)
                            {
                                case DuplicateAction.Cancel:
                                    // Cancel leaves the whole import. The finally block still
                                    // restores the disabled state and ends the batch, but nothing
                                    // gathered so far is saved.
                                    return false;
                                case DuplicateAction.IgnoreAll:
                                    alwaysSkipAll = true;
                                    break;
                                case DuplicateAction.Ignore:
                                    break;
                                case DuplicateAction.OverwriteAll:
                                    replaceAll = true;
                                    toAdd.Add(genericConnection);
                                    break;
                                case DuplicateAction.Overwrite:
                                    toAdd.Add(genericConnection);
                                    break;
                                case DuplicateAction.AddAll:
                                    newIdAll = true;
                                    // Add and AddAll assign a fresh Guid, so the entry is saved as
                                    // a copy next to the existing one instead of replacing it.
                                    genericConnection.ID = Guid.NewGuid();
                                    toAdd.Add(genericConnection);
                                    break;
                                case DuplicateAction.Add:
                                    genericConnection.ID = Guid.NewGuid();
                                    toAdd.Add(genericConnection);
                                    break;
                            }
                        }

                        // The favorite state is handed to FavoriteManager and then cleared on the
                        // entry, so saved entries no longer carry IsFavorite or FavoritePath.
                        foreach (var con in toAdd.Where(connection => connection.IsFavorite))
                        {
                            FavoriteManager.AddToFavorite(con, con.FavoritePath);
                            con.IsFavorite = false;
                            con.FavoritePath = string.Empty;
                        }

                        // For SQL Server, each entry is verified first and then the whole list is
                        // saved in one AddConnections call.
                        if (ds.DataSourceType == DataSourceType.SQLServer)
                        {
                            // Server DataSource
                            foreach (var connection in toAdd)
                            {
                                VerifyConnectionProperties(engine, connection);
                            }

                            ConnectionManager.AddConnections(engine.DataSource, toAdd);
                        }
                        else
                        {
                            // Other DataSource
                            toAdd = toAdd.OrderBy(t => (t.ConnectionType != ConnectionType.Group) ? 1 : 0).ThenBy(c => c.GroupMain).ToList();

                            switch (ds.DataSourceType)
                            {
                                //Save in batches for Google Drive and OneDrive 
                                case DataSourceType.GoogleDrive:
                                case DataSourceType.OneDrive:
                                {
                                    var localBatchAddCon = new List<Connection>();
                                    // The list is saved in chunks of 50. Example: 120 entries are
                                    // saved when idx reaches 50, 100 and 120, giving batches of
                                    // 50, 50 and 20. Each entry also passes through
                                    // EnsureNonVirtualGroup before it joins a batch.
                                    var count = 50;

                                    for (var idx = 1; idx <= toAdd.Count; idx++)
                                    {
                                        var c = toAdd[idx - 1];
                                        GroupConnectionTypeManager.EnsureNonVirtualGroup(engine, c);
                                        localBatchAddCon.Add(c);
                                        if ((idx % count == 0) || (idx == toAdd.Count))
                                        {
                                            ds.SaveConnections(localBatchAddCon.ToArray());
                                            localBatchAddCon.Clear();
                                        }
                                    }

                                    break;
                                }
                                default:
                                {
                                    // A hub data source saves through DoImportToHub. Other sources
                                    // verify each entry and add it one by one.
                                    if (DataSourceManager.IsHub)
                                    {
                                        DoImportToHub(toAdd, ds);
                                    }
                                    else
                                    {
                                        if (toAdd.Any())
                                        {
                                            //We do a second WaitProgress because the first one can be closed in the middle of the Import
                                            UIManager.ShowWaitProgress(MsgResources.Importing);
                                        }

                                        foreach (var conn in toAdd)
                                        {
                                            VerifyConnectionProperties(engine, conn);
                                            ConnectionManager.AddConnection(engine, conn);
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // These steps undo the setup in reverse order: data source changing is
                        // re-enabled, the batch is ended, remote is re-enabled, and the progress
                        // window is hidden.
                        DataSourceManager.DisableDataSourceAndRepositoryChanging = false;

                        ds.EndBatch(engine);

                        SELROVIAConnectionManager.DisableRemote = false;

                        UIManager.HideWaitProgress();
                    }

                }
            }

            return true;
        }            

        /// <summary>
        /// Saves entries to a hub data source. The lookup list holds the engine's existing
        /// connections plus the new ones, and is used both to resolve folders and as context for
        /// each batch save. Virtual folders along an entry's group paths are queued ahead of the
        /// entry, so they are saved first. Attachments and handbook pages from rdmImport follow,
        /// and then any save failures are shown in one window.
        /// </summary>
        static void DoImportToHub(List<Connection> toAdd, BaseConnectionDataSource dataSource, RDMImport rdmImport = null)
        {
            var engine = dataSource.Engine;
            var connections = engine.Connections.ToList().Concat(toAdd).ToList();
            var toSave = new List<Connection>();
            var errorList = new List<string>();
            var failIdList = new List<Guid>();

            foreach (var conn in toAdd)
            {
                VerifyConnectionProperties(engine, conn);
                
                // Group can hold several paths separated by ';', and each path gets its own
                // folders.
                var groups = conn.Group.Split(';').ToList();

                foreach (var group in groups)
                {
                    foreach (var groupConn in GroupConnectionManager.SplitInGroupConnections(connections, group, conn.ConnectionType == ConnectionType.Group).Where(c => c.GroupDetails.IsVirtual))
                    {
                        // A virtual folder is queued once per path, and it is marked non-virtual
                        // so it is saved as a real folder.
                        if (toSave.FirstOrDefault(c => c.Group == groupConn.Group && c.Name == groupConn.Name && c.ConnectionType == ConnectionType.Group) == null)
                        {
                            groupConn.GroupDetails.IsVirtual = false; //Groups imported from CSV were false by default
                            toSave.Add(groupConn);
                            // The folder is also added to the lookup list, so later entries under
                            // the same path resolve it as an existing folder.
                            connections.Add(groupConn);
                        }
                    }
                }
                toSave.Add(conn);
            }
            // Example: 250 queued items are saved when i reaches 100, 200 and 250. The wait
            // progress window is shown again before each batch.
            const int COUNTER = 100;

            var toSaveTmp = new List<Connection>();

            for (var i = 1; i <= toSave.Count; i++)
            {
                var con = toSave[i-1];
                toSaveTmp.Add(con);
                //We need to show wait progress window, saving takes a while when we have a lot of items
                if (i % COUNTER == 0 || i == toSave.Count)
                {
                    UIManager.ShowWaitProgress(MsgResources.Importing);

                    // SaveConnectionsBatch returns the IDs it could not save. These are gathered
                    // across all batches.
                    failIdList.AddRange(dataSource.SaveConnectionsBatch(toSaveTmp.ToArray(), connections.ToArray()));
                    toSaveTmp.Clear();
                }
            }

            if (failIdList.Any())
            {
                foreach (var failedConnectionId in failIdList)
                {
                    // Each failed ID is traced back to the queued entry's name for the report.
                    errorList.Add(toSave.First(c => c.ID == failedConnectionId).Name + ": " + MsgResources.UnableToSaveEntry);
                }
            }

            // With rdmImport null, as in the call from SelectImportSessionList, the
            // null-conditional chain makes the comparison false. In that case no attachments or
            // handbook pages are saved. Items belonging to failed entries are skipped.
            if (dataSource.Attachment.IsSupported && rdmImport?.AttachmentItems?.Length > 0)
            {
                foreach (var attachmentWithData in rdmImport.AttachmentItems)
                {
                    if (failIdList.Contains(attachmentWithData.ConnectionID))
                        continue;
    
                    attachmentWithData.CreatedBy = SecurityManager.CurrentWindowsUserName;
                    attachmentWithData.CreationDate = DateTime.UtcNow;
                    attachmentWithData.ModifiedDate = DateTime.UtcNow;
                    attachmentWithData.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
                    attachmentWithData.ModifiedLoggedUsername = dataSource.Engine.Context.User.CurrentLoggedUserName;
                    // The bytes are taken off the item, which then holds an empty array. The data
                    // is passed to SaveAttachment separately.
                    var data = attachmentWithData.AttachmentData;
                    attachmentWithData.AttachmentData = new byte[0];
                    
                    UIManager.ShowWaitProgress(MsgResources.Importing);
                    ConnectionManager.DataSource.Attachment.SaveAttachment(attachmentWithData, data);
                }
            }
            if (dataSource.Handbook.IsSupported && rdmImport?.ConnectionHandbookPages?.Length > 0)
            {
                foreach (var handBookPage in rdmImport.ConnectionHandbookPages)
                {
                    // The handbook page's connection ID is converted to a Guid so it can be
                    // matched against the failed IDs.
                    if (failIdList.Contains(handBookPage.ConnectionID.ToGuid()))
                        continue;
    
                    UIManager.ShowWaitProgress(MsgResources.Importing);
                    HandbookManager.CreateHandbookPage(engine, handBookPage);
                }
            }

            UIManager.HideWaitProgress(); 
            
            // All save failures are shown together, as error results in one window, after the
            // progress window has closed.
            if (errorList.Any())
            {
                var batchResults = new BatchActionResults();
                foreach (var error in errorList.ToArray())
                {
                    batchResults.Add(new BatchActionResult { Message = error, Status = BatchActionResultStatus.Error });
                }

                var win = new Client.Windows.Result.BatchActionResultWindow(batchResults);
                win.Run();
                win.Dispose();
            }
        }
        #endregion
        
        /// <summary>
        /// Returns without action on a null connection, and shows access denied when the user
        /// cannot add to the current group. Session, data entry, contact, document, script tool and
        /// shared template entries may be added as a child when the current entry accepts children.
        /// Every other case ends in a plain add.
        /// </summary>
        static void DoAddConnection(ConnectionEngine engine, IConnectionSource source, Connection connection)
        {
            if (connection == null)
                return;

            var result = engine.Security.CanAdd(source.CurrentGroupConnection);

            if (!result.Result)
            {
                UIManager.ShowAccessDenied(result);
                return;
            }

            if (connection.IsSessionType() || connection.IsDataEntryType() || connection.IsContactType() || connection.IsDocumentType()
                || connection.IsSessionScriptToolType() //always ask 
                || connection.SharedTemplate)
            {
                if (ActionManager.CanAddChild(source))
                {
                    // Ctrl+Shift means Yes (add as a child), Ctrl alone means No (plain add), and
                    // with neither key held the user is asked.
                    var res = KeyboardManager.ControlPressed ? (KeyboardManager.ShiftPressed ? DialogResult.Yes : DialogResult.No) :  DialogResult.None;
                    if (res == DialogResult.None)
                    {
                        res = UIManager.ShowItemTypeSelection(connection);
                    }

                    // Yes adds the entry as a child and returns. No falls through to the plain add
                    // below. Any other result abandons the add.
                    switch (res)
                    {
                        case DialogResult.Yes:
                            if (source.CurrentConnection.IsChildLegacy)
                            {
                                ActionManager.AddSubConnection(source.CurrentConnection, connection, true, engine);
                            }
                            else
                            {
                                var cparent = source.CurrentConnection;

                                //Fix for 11999 and 12003 -> when the default connection group is a template
                                connection.Group = cparent.Group;
                                // If the current entry has no parent, it becomes the parent.
                                // Otherwise its own parent is reused. Example: while a child of P
                                // is selected, the new entry is attached to P too.
                                connection.ParentID = String.IsNullOrEmpty(cparent.ParentID) ? cparent.ID.ToString() : cparent.ParentID;
                                connection.RepositoryID = engine.RepositoryID;
                                connection.IsPrivate = engine.IsPrivate;
                                ActionManager.PrepareAddConnection(source, connection); 
                                
                                if (ActionManager.AddConnection(connection, true, true).Result)
                                    source.NotifyCurrentConnectionListChanged();
                            }
                            return;
                        case DialogResult.No:
                            break;
                        default:
                            return;
                    }
                }
            }

            // The list-changed notice is raised only when the add succeeds.
            if (ActionManager.AddConnection(connection, true, true).Result)
                source.NotifyCurrentConnectionListChanged();
        }
    }
}
