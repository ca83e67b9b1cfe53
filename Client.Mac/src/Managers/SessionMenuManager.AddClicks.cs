/*
 * Handlers for the Mac session menu: each Cocoa action is registered under an Objective-C selector
 * with [Export] and forwards to an (object, EventArgs) overload that does the work. The work is
 * delegated to ActionManager, ConnectionManager, SessionToolManager, EmbeddedViewManager and modal
 * sheets run through DialogHelper. Most handlers act on the shared Source selection, read through
 * CurrentConnection, CurrentConnections or CurrentGroup. The add handlers either set up a
 * ConnectionItemListViewModel filter and call AddConnection, or build a connection first and hand
 * it to DoAddConnection. The batch-edit handlers follow a fixed order: PrepareBatchEdit, then
 * ValidateBatchEdit, then a sheet seeded from the focused connection, and finally the changes are
 * applied only when the sheet returns OK.
 */
using System;
using System.Data.SqlTypes;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Email;
using Daldevel.RemoteConnect;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.DataImport;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.ImportType;
using Daldevel.RemoteDesktopManager.Library;
using Daldevel.RemoteDesktopManager.Logging;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Source;
using Daldevel.RemoteDesktopManager.Threading;
using Daldevel.RemoteDesktopManager.UserCommunication;
using Daldevel.RemoteDesktopManager.UserInterface;
using Daldevel.RemoteDesktopManager.Wizard;
using Daldevel.RemoteDesktopManager.WizardType;
using Daldevel.RemoteDesktopManager.WizardType.Dynamics;
using Daldevel.Utils.Mac;
using EpicorManagement;
using Exception = System.Exception;
using Bitmap = AppKit.NSImage;
using Image = AppKit.NSImage;
using Daldevel.Posix;
using System.Runtime.CompilerServices;
using Daldevel.NativeHelper;
using Foundation;
using Path = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;
using String = System.String;
using Daldevel.RemoteDesktopManager.Mac.Properties;
using Daldevel.Resources;
using Daldevel.RemoteDesktopManager.Skins;
using RemoteDesktopManager.Mac.Tools;
using Core;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Sets up the add picker so that CanLoadDocumentTypes is the only type flag turned on,
        /// with AddOnly set and ImportOnly, IsChild and CanShowGeneral cleared. The group and
        /// script-tool handlers use the same setup apart from which CanLoad flag is on. Of the
        /// three, only the group handler passes true as AddConnection's second argument.
        /// </summary>
        void MnuAddDocument_Click(object sender, EventArgs e)
        {
            ConnectionItemListViewModel controller = new ConnectionItemListViewModel();
            controller.CanLoadDocumentTypes = true;
            controller.CanLoadContactTypes = false;
            controller.CanLoadCredentialTypes = false;
            controller.CanLoadDataEntryTypes = false;
            controller.CanLoadDataEntryTemplates = false;
            controller.CanLoadGroupTypes = false;
            controller.CanLoadImportTypes = false;
            controller.CanLoadSessionScriptToolTypes = false;
            controller.CanLoadSessionTypes = false;
            controller.CanLoadTemplates = false;
            controller.CanLoadSyncTypes = false;
            controller.CanLoadVPNTypes = false;
            controller.CanShowGeneral = false;
            controller.ImportOnly = false;
            controller.IsChild = false;
            controller.AddOnly = true;
            AddConnection(controller, false);
        }

        /// <summary>
        /// The trailing colon in the selector means Cocoa calls this with one argument, the sender.
        /// That sender is dropped, and the shared overload gets null and EventArgs.Empty.
        /// </summary>
        [Export("MnuAddEntry_Click:")]
        private void MnuAddEntry_Click(NSObject sender)
        {
            MnuAddEntry_Click(null, EventArgs.Empty);
        }

        private void MnuAddEntry_Click(object sender, EventArgs e)
        {
            // Source is passed whole, so ActionManager works from the current selection rather
            // than from a connection chosen here.
            ActionManager.AddEntry(Source, AddConnectionType.Connection);
            // After the add, offline mode merges the pending offline changes and then fully
            // reloads the main window's connection view. The template add below ends with the same
            // two steps in the same order.
            if (OfflineManager.IsOffline)
            {
                OfflineManager.MergeOfflineChanges();
                Kernel.UIService.FrmMain.LoadAllConnectionView(true);
            }
        }

        [Export("MnuAddFromImport_Click:")]
        private void MnuAddFromImport_Click(NSObject sender)
        {
            MnuAddFromImport_Click(null, EventArgs.Empty);
        }

        private void MnuAddFromImport_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the template submenu each time it opens. If the sender is not an NSMenu,
        /// nothing is done.
        /// </summary>
        private void MnuAddFromTemplateOnDropDownOpening(object sender, EventArgs args)
        {
            NSMenu menuItem = sender as NSMenu;
            if (menuItem == null)
            {
                return;
            }

            // The menu is cleared first, so opening it again does not append a second copy of
            // every template.
            menuItem.RemoveAllItems();

            SortableBindingList<Connection> templates = TemplateManager.Templates;

            // With no templates, the submenu holds one disabled placeholder and returns at once,
            // so it is never shown empty.
            if (templates.Count == 0)
            {
                ToolStripMenuItem sub = new ToolStripMenuItem();
                sub.Text = UIResources.mnuTemplateNone;
                sub.Enabled = false;
                menuItem.AddItem(sub);
                return;
            }

            // Each template becomes one item in the order of TemplateManager.Templates. For
            // example, three templates give three items, each wired to the same click handler.
            foreach (Connection template in templates)
            {
                IToolStripMenuItem sub = new ToolStripMenuItem();
                sub.Text = TemplateManager.GetTemplateName(template);
                // The item keeps only the template's ID, converted to text, in Tag; it holds no
                // other reference to its template.
                sub.Tag = template.ID.ToString();

                // The Command points at this manager, so AddFromTemplateToolStripMenuItemOnClick
                // runs on this instance when the item is picked.
                sub.Command = new Command()
                {
                    Target = this,
                    Handler = AddFromTemplateToolStripMenuItemOnClick
                };

                // The item was built through its interface type and is cast back to the concrete
                // ToolStripMenuItem for AddItem.
                menuItem.AddItem(sub as ToolStripMenuItem);
            }
        }

        [Export("MnuAddFromTemplate_Click:")]
        private void MnuAddFromTemplate_Click(NSObject sender)
        {
            MnuAddFromTemplate_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Lists every template from Kernel.TemplateService in the selection dialog; the three
        /// false arguments are passed as given. Any result other than OK, including a cancel,
        /// leaves without creating anything.
        /// </summary>
        private void MnuAddFromTemplate_Click(object sender, EventArgs e)
        {
            var result = Kernel.UIService.ShowSelectTemplate(Kernel.TemplateService.Templates.ToArray(), false, false, false);

            if (result.Result != DialogResult.OK)
            {
                return;
            }

            // The new connection is created from the chosen TemplateId and placed under
            // Source.CurrentGroup, the group selected at the time of the click.
            Connection connection = ConnectionManager.CreateNewConnection(Source.CurrentGroup, result.TemplateId); 
            DoAddConnection(connection);

            if (OfflineManager.IsOffline)
            {
                OfflineManager.MergeOfflineChanges();
                Kernel.UIService.FrmMain.LoadAllConnectionView(true);
            }
        }

        [Export("MnuAddGroup_Click:")]
        private void MnuAddGroup_Click(NSObject sender)
        {
            MnuAddGroup_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// The same picker setup as the document add, except that only group types are listed and
        /// AddConnection receives true as its second argument.
        /// </summary>
        private void MnuAddGroup_Click(object sender, EventArgs e)
        {
            ConnectionItemListViewModel controller = new ConnectionItemListViewModel();
            controller.CanLoadDocumentTypes = false;
            controller.CanLoadContactTypes = false;
            controller.CanLoadCredentialTypes = false;
            controller.CanLoadDataEntryTypes = false;
            controller.CanLoadDataEntryTemplates = false;
            controller.CanLoadGroupTypes = true;
            controller.CanLoadImportTypes = false;
            controller.CanLoadSessionScriptToolTypes = false;
            controller.CanLoadSessionTypes = false;
            controller.CanLoadSyncTypes = false;
            controller.CanLoadTemplates = false;
            controller.CanLoadVPNTypes = false;
            controller.CanShowGeneral = false;
            controller.ImportOnly = false;
            controller.IsChild = false;
            controller.AddOnly = true;
            AddConnection(controller, true);
        }

        [Export("MnuAddServerLog_Click:")]
        private void MnuAddServerLog_Click(NSObject sender)
        {
            MnuAddServerLog_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a log comment through ActionManager; no selection is read here.
        /// </summary>
        private void MnuAddServerLog_Click(object sender, EventArgs e)
        {
            ActionManager.AddLogComment();
        }

        [Export("MnuAddSessionScriptTool_Click:")]
        private void MnuAddSessionScriptTool_Click(NSObject sender)
        {
            MnuAddSessionScriptTool_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// The same picker setup as the document add, except that only session script/tool types
        /// are listed.
        /// </summary>
        private void MnuAddSessionScriptTool_Click(object sender, EventArgs e)
        {
            ConnectionItemListViewModel controller = new ConnectionItemListViewModel();
            controller.CanLoadDocumentTypes = false;
            controller.CanLoadContactTypes = false;
            controller.CanLoadCredentialTypes = false;
            controller.CanLoadDataEntryTypes = false;
            controller.CanLoadDataEntryTemplates = false;
            controller.CanLoadGroupTypes = false;
            controller.CanLoadImportTypes = false;
            controller.CanLoadSessionScriptToolTypes = true;
            controller.CanLoadSessionTypes = false;
            controller.CanLoadSyncTypes = false;
            controller.CanLoadTemplates = false;
            controller.CanLoadVPNTypes = false;
            controller.CanShowGeneral = false;
            controller.ImportOnly = false;
            controller.IsChild = false;
            controller.AddOnly = true;
            AddConnection(controller, false);
        }

        [Export("MnuAddToLocalFavorites_Click:")]
        private void MnuAddToLocalFavorites_Click(NSObject sender)
        {
            MnuAddToLocalFavorites_Click(null, EventArgs.Empty);
        }

        private void MnuAddToLocalFavorites_Click(object sender, EventArgs e)
        {
            // The whole Source is passed instead of one connection, so the selection is read
            // inside ActionManager.
            ActionManager.AddToLocalFavorite(Source);
        }

        void mnuAgentStatus_Click(object sender, EventArgs eventArgs)
        {

        }

        [Export("MnuAddToPlayList_Click:")]
        private void MnuAddToPlayList_Click(NSObject sender)
        {
            MnuAddToPlayList_Click(null, EventArgs.Empty);
        }

        private void MnuAddToPlayList_Click(object sender, EventArgs e)
        {
            // With nothing selected, AddToPlayList is not called. With one or more selected
            // connections, it runs once for the selection.
            if (Source.CurrentConnections.Length == 0) return;
            AddToPlayList();
        }

        [Export("MnuAddTodo_Click:")]
        private void MnuAddTodo_Click(NSObject sender)
        {
            MnuAddTodo_Click(null, EventArgs.Empty);
        }

        private void MnuAddTodo_Click(object sender, EventArgs e)
        {
            var connection = Source.CurrentConnection;
            if (connection == null)
            {
                return;
            }

            TodoEntity todo = new TodoEntity();
            todo.ConnectionID = connection.ID;
            TodoEditorViewController controller = new TodoEditorViewController();
            controller.Initialize(todo);
            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                var todoFilter = new TodoFilter();
                todoFilter.ConnectionID = todo.ConnectionID;

                // When an embedded view for this connection already exists and can be focused, its
                // table is refreshed instead of opening a new view.
                if (EmbeddedViewManager.FocusEmbeddedView(x => x.ConnectionID == connection.ID))
                {
                    var views = EmbeddedViewManager.Children.Where(x => x.ConnectionID == connection.ID).Select(x => x.EmbeddedView).Cast<EmbeddedTodoViewController>().ToArray();
                    if (views.Length > 0)
                    {
                        if (views[0].TodoTableView != null)
                        {
                            views[0].TodoTableView.RefreshData(todoFilter, false);
                        }
                    }
                    return;
                }

                var todoView = new EmbeddedTodoViewController(EngineCurrencyManager.DataSourceEngine.FindConnection(todo.ConnectionID.ToString()));
                EmbeddedViewManager.Open(connection, todoView, false, OpenConnectionMode.Normal, false, null, false, null);
                if (todoView.TodoTableView != null)
                {
                    todoView.TodoTableView.RefreshData(todoFilter, false);
                }
            }
        }

        [Export("MnuBatchEditBatchActions_Click:")]
        private void MnuBatchEditBatchActions_Click(NSObject sender)
        {
            MnuBatchEditBatchActions_Click(null, EventArgs.Empty);
        }

        private void MnuBatchEditBatchActions_Click(object sender, EventArgs e)
        {
            // Batch actions are chosen and run by ActionManager over the whole Source selection.
            var result = ActionManager.ExecuteBatchAction(Source);
        }

        [Export("MnuBatchEditChangeCredential_Click:")]
        private void MnuBatchEditChangeCredential_Click(NSObject sender)
        {
            MnuBatchEditChangeCredential_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Sets one credential setting on every selected connection. The sheet is pre-filled from
        /// the focused connection only, not from the whole batch.
        /// </summary>
        private void MnuBatchEditChangeCredential_Click(object sender, EventArgs e)
        {
            var connections = this.PrepareBatchEdit(false, this.Source, false, false);
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            var controller = new BatchEditChangeCredentialViewController();
            controller.UserName = this.Source.CurrentConnection.HostUserName;
            controller.Domain = this.Source.CurrentConnection.HostDomain;
            // Credential entries keep their linked-credential settings under DataEntry, while
            // other entries keep them on the connection itself. This is why the seeding and the
            // apply step both branch on ConnectionType.
            if (this.Source.CurrentConnection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
            {
                controller.CredentialConnectionID = this.Source.CurrentConnection.DataEntry.CredentialConnectionID;
                controller.CredentialConnectionGroup = this.Source.CurrentConnection.DataEntry.CredentialConnectionGroup;
                controller.CredentialDynamicValue = this.Source.CurrentConnection.DataEntry.CredentialDynamicValue;
                controller.CredentialDynamicDescription = this.Source.CurrentConnection.DataEntry.CredentialDynamicDescription;
                controller.CredentialDynamicConnectionID = this.Source.CurrentConnection.DataEntry.CredentialConnectionID;
                controller.CredentialPrivateVaultSearchString = this.Source.CurrentConnection.DataEntry.PrivateVaultSearchString;
            }
            else
            {
                controller.CredentialConnectionID = this.Source.CurrentConnection.CredentialConnectionID;
                controller.CredentialConnectionGroup = this.Source.CurrentConnection.CredentialConnectionGroup;
                controller.CredentialDynamicValue = this.Source.CurrentConnection.CredentialDynamicValue;
                controller.CredentialDynamicDescription = this.Source.CurrentConnection.CredentialDynamicDescription;
                controller.CredentialDynamicConnectionID = this.Source.CurrentConnection.CredentialConnectionID;
                controller.CredentialPrivateVaultSearchString = this.Source.CurrentConnection.CredentialPrivateVaultSearchString;
            }

            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                // ResetCredentials overrides every other value in the sheet: each connection is
                // simply cleared with ClearCredential.
                if (controller.ResetCredentials)
                {
                    this.BatchEdit(connections, (aConnection) => aConnection.ClearCredential());
                }
                else
                {
                    this.BatchEdit(connections, aConnection =>
                    {
                        // The type is checked again for each connection, because a batch can mix
                        // credential entries with other entries and each kind stores the fields in
                        // a different place.
                        if (aConnection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
                        {
                            aConnection.DataEntry.CredentialConnectionID = controller.CredentialConnectionID;
                            aConnection.DataEntry.CredentialConnectionGroup = controller.CredentialConnectionGroup;
                            aConnection.DataEntry.CredentialDynamicValue = controller.CredentialDynamicValue;
                            aConnection.DataEntry.CredentialDynamicDescription = controller.CredentialDynamicDescription;
                            aConnection.DataEntry.PrivateVaultSearchString = controller.CredentialPrivateVaultSearchString;
                        }
                        else
                        {
                            aConnection.CredentialConnectionID = controller.CredentialConnectionID;
                            aConnection.CredentialConnectionGroup = controller.CredentialConnectionGroup;
                            aConnection.CredentialDynamicValue = controller.CredentialDynamicValue;
                            aConnection.CredentialDynamicDescription = controller.CredentialDynamicDescription;
                            aConnection.CredentialPrivateVaultSearchString = controller.CredentialPrivateVaultSearchString;
                        }
                    });
                }
            }

        }

        [Export("MnuBatchEditChangeHostName_Click:")]
        private void MnuBatchEditChangeHostName_Click(NSObject sender)
        {
           MnuBatchEditChangeHostName_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Gives every selected connection the same host. The sheet starts with the focused
        /// connection's Host, and on OK the value is written to all of them through BatchEdit.
        /// </summary>
        private void MnuBatchEditChangeHostName_Click(object sender, EventArgs e)
        {
            var connections = this.PrepareBatchEdit(false, this.Source, false, false);
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            var controller = new BatchEditChangeHostNameViewController();
            controller.HostName = Source.CurrentConnection.Host;

            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                this.BatchEdit(connections, (aConnection) => aConnection.Host = controller.HostName);
            }
        }

        /// <summary>
        /// Uses OverrideMode.Local. The handler below differs only in passing
        /// OverrideMode.CentralDb to the same BatchEditConnectionOverride.
        /// </summary>
        void MnuBatchEditConnectionLocalOverride_Click(object sender, EventArgs e)
        {
            this.BatchEditConnectionOverride(OverrideMode.Local);
        }
        
        [Export("MnuBatchEditConnectionOverride_Click:")]
        private void MnuBatchEditConnectionOverride_Click(NSObject sender)
        {
            MnuBatchEditConnectionOverride_Click(null, EventArgs.Empty);
        }

        private void MnuBatchEditConnectionOverride_Click(object sender, EventArgs e)
        {
            this.BatchEditConnectionOverride(OverrideMode.CentralDb);
        }

        [Export("MnuBatchEditGeneral_Click:")]
        private void MnuBatchEditGeneral_Click(NSObject sender)
        {
            MnuBatchEditGeneral_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// BatchEditGeneralViewController receives the prepared connections and changes them
        /// itself. On OK, this method only saves each one.
        /// </summary>
        private void MnuBatchEditGeneral_Click(object sender, EventArgs e)
        {
            var connections = this.PrepareBatchEdit(false, this.Source, false, false);
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            if (DialogHelper.RunSheetForController(new BatchEditGeneralViewController(connections)) == DialogResult.OK)
            {
                //don't call BatchEdit here, this one need to keep the credential connections
                ConnectionManager.DataSource.BeginBatch();
                // try/finally makes sure EndBatch runs even when a save throws, so the data source
                // does not stay in batch mode.
                try
                {
                    foreach (Connection connection in connections)
                    {
                        ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.Self, true);
                    }
                }
                finally
                {
                    ConnectionManager.DataSource.EndBatch();
                }
            }
            // The view is refreshed after OK and also after a cancel.
            this.Source.RefreshView();
        }

        [Export("MnuBatchEditResetCredential_Click:")]
        private void MnuBatchEditResetCredential_Click(NSObject sender)
        {
            
            // Forwards with a null sender and empty event args, like the other exported actions.
            MnuBatchEditResetCredential_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the credential on every selected connection after a confirmation.
        /// </summary>
        private void MnuBatchEditResetCredential_Click(object sender, EventArgs e)
        {
            var connections = this.PrepareBatchEdit(false, this.Source, false, false);
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            // Only Yes goes on; No and Cancel both leave the connections unchanged.
            if (Kernel.UIService.ShowYesNoCancelMessage(MsgResources.ConfirmResetAllCredential) == DialogResult.Yes)
            {
                this.BatchEdit(connections, (aConnection) => aConnection.ClearCredential());
            }
        }

        [Export("MnuBatchEditResetPassword_Click:")]
        private void MnuBatchEditResetPassword_Click(NSObject sender)
        {
            MnuBatchEditResetPassword_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Same confirm-then-apply flow as the credential reset, but each connection is passed to
        /// ClearPassword instead.
        /// </summary>
        private void MnuBatchEditResetPassword_Click(object sender, EventArgs e)
        {
            var connections = this.PrepareBatchEdit(false, this.Source, false, false);
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            if (Kernel.UIService.ShowYesNoCancelMessage(MsgResources.ConfirmResetPassword) == DialogResult.Yes)
            {
                this.BatchEdit(connections, (aConnection) => aConnection.ClearPassword());
            }
        }

        [Export("MnuBatchEditSecurityGroup_Click:")]
        private void MnuBatchEditSecurityGroup_Click(NSObject sender)
        {
            MnuBatchEditSecurityGroup_Click(null, EventArgs.Empty);
        }

        private void MnuBatchEditSecurityGroup_Click(object sender, EventArgs e)
        {
            // This is the only handler in this file that passes true as PrepareBatchEdit's third
            // argument.
            var connections = this.PrepareBatchEdit(false, this.Source, true, false);
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            // The sheet starts with the focused connection's security group, and on OK the chosen
            // group is written to every connection in the batch.
            var controller = new BatchEditSecurityGroupViewController(this.Source.CurrentConnection.SecurityGroup);

            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                this.BatchEdit(connections, (aConnection) => aConnection.SecurityGroup = controller.SecurityGroup);
            }
        }

        [Export("MnuBatchEditSession_Click:")]
        private void MnuBatchEditSession_Click(NSObject sender)
        {
            MnuBatchEditSession_Click(null, EventArgs.Empty);
        }

        private void MnuBatchEditSession_Click(object sender, EventArgs e)
        {
            // This is the only handler here that passes true as PrepareBatchEdit's first argument.
            // After OK it uses the same per-connection save loop as the general batch edit.
            var connections = this.PrepareBatchEdit(true, this.Source, false, false);
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            if (DialogHelper.RunSheetForController(new BatchEditViewController(connections)) == DialogResult.OK)
            {
                //don't call BatchEdit here, this one need to keep the credential connections
                Kernel.ConnectionService.DataSource.BeginBatch();
                // As above, EndBatch runs in finally whether or not a save throws.
                try
                {
                    foreach (Connection connection in connections)
                    {
                        Kernel.ConnectionService.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.Self, true);
                    }
                }
                finally
                {
                    Kernel.ConnectionService.DataSource.EndBatch();
                }
            }
            // As with the general batch edit, the view is refreshed whether the sheet was
            // confirmed or cancelled.
            this.Source.RefreshView();
        }

        [Export("MnuClipboardConnectionString_Click:")]
        private void MnuClipboardConnectionString_Click(NSObject sender)
        {
            MnuClipboardConnectionString_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardConnectionString_Click(object sender, EventArgs e)
        {
            // Each clipboard handler below passes Source.CurrentConnection to one ActionManager
            // copy method. The exceptions are the host copy, which takes every selected
            // connection, and the user name and password copy, which takes
            // CurrentConnectionWithGroup.
            ActionManager.CopyConnectionString(Source.CurrentConnection);
        }

        [Export("MnuClipboardCopy_Click:")]
        private void MnuClipboardCopy_Click(NSObject sender)
        {
            MnuClipboardCopy_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardCopy_Click(object sender, EventArgs e)
        {
            ClipboardCopy();
        }

        [Export("MnuClipboardCustom_Click:")]
        private void MnuClipboardCustom_Click(NSObject sender)
        {
            // Unlike most exported actions, the real sender is passed on, because the handler
            // reads the clicked item's Tag. A null sender would stop the handler at its type
            // check.
            MnuClipboardCustom_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Runs a type-specific clipboard action chosen by the clicked item. It returns early when
        /// the focused connection has no registered type descriptor or when the sender is not a
        /// ToolStripMenuItem.
        /// </summary>
        private void MnuClipboardCustom_Click(object sender, EventArgs e)
        {                     
            var descriptor = Kernel.ConnectionTypeService.Find(Source.CurrentConnection);
            if (descriptor == null)
            {
                return;
            }

            var tool = sender as ToolStripMenuItem;

            if(tool == null)
            {
                return;
            }

            // NSMenuItem.Tag is an nint, and the value below is cast to int to choose the action.
            // For example, an item with Tag 2 results in ExecuteCustomClipboard(connection, 2).
            var custom = ((NSMenuItem)tool).Tag;   

            descriptor.ExecuteCustomClipboard(Source.CurrentConnection, (int)custom);
        }

        [Export("MnuClipboardDomain_Click:")]
        private void MnuClipboardDomain_Click(NSObject sender)
        {
            MnuClipboardDomain_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardDomain_Click(object sender, EventArgs e)
        {
            ActionManager.CopyDomain(Source.CurrentConnection);
        }

        [Export("MnuClipboardHost_Click:")]
        private void MnuClipboardHost_Click(NSObject sender)
        {
            MnuClipboardHost_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardHost_Click(object sender, EventArgs e)
        {
            // CopyHostName gets every selected connection, not only the focused one.
            bool result = ActionManager.CopyHostName(Source.CurrentConnections);
        }

        [Export("MnuClipboardPassword_Click:")]
        private void MnuClipboardPassword_Click(NSObject sender)
        {
            MnuClipboardPassword_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardPassword_Click(object sender, EventArgs e)
        {
            ActionManager.CopyPassword(Source.CurrentConnection);
        }
        
        [Export("MnuClipboardPaste_Click:")]
        private void MnuClipboardPaste_Click(NSObject sender)
        {
            MnuClipboardPaste_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardPaste_Click(object sender, EventArgs e)
        {
            ClipboardPaste();
        }

        [Export("MnuClipboardUrl_Click:")]
        private void MnuClipboardUrl_Click(NSObject sender)
        {
            MnuClipboardUrl_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardUrl_Click(object sender, EventArgs e)
        {
            ActionManager.CopyUrl(Source.CurrentConnection);
        }
        
        [Export("MnuClipboardUserName_Click:")]
        private void MnuClipboardUserName_Click(NSObject sender)
        {
            MnuClipboardUserName_Click(null, EventArgs.Empty);
        }

        private void MnuClipboardUserName_Click(object sender, EventArgs e)
        {
            ActionManager.CopyUserName(Source.CurrentConnection);
        }

        void MnuClipboardUserNameAndPassword_Click(object sender, EventArgs e)
        {
            // CurrentConnectionWithGroup is passed here, unlike the other clipboard copies, which
            // use CurrentConnection.
            ActionManager.CopyUserNameAndPassword(Source.CurrentConnectionWithGroup);
        }

        [Export("MnuCloneConnection_Click:")]
        private void MnuCloneConnection_Click(NSObject sender)
        {
            MnuCloneConnection_Click(null, EventArgs.Empty);
        }

        private void MnuCloneConnection_Click(object sender, EventArgs e)
        {
            // Cloning reads the selection from Source inside ActionManager.
            ActionManager.Clone(Source);
        }

        [Export("MnuCloseAll_Click:")]
        private void MnuCloseAll_Click(NSObject sender)
        {
            MnuCloseAll_Click(null, EventArgs.Empty);
        }

        private void MnuCloseAll_Click(object sender, EventArgs e)
        {
            // Closes all open sessions through CloseAll, passing false.
            CloseAll(false);
        }

        [Export("MnuClose_Click:")]
        private void MnuClose_Click(NSObject sender)
        {
            MnuClose_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// With more than one selected connection, each is closed in turn; otherwise only the
        /// focused connection is closed. For example, three selected entries lead to three
        /// CloseConnection calls, and one selected entry leads to a single call on
        /// CurrentConnection.
        /// </summary>
        private void MnuClose_Click(object sender, EventArgs e)
        {
            Connection[] connections = Source.CurrentConnections;
            if (connections.Length > 1)
            {
                foreach (Connection connection in connections)
                {
                    ConnectionManager.CloseConnection(connection);
                }
            }
            else
            {
                ConnectionManager.CloseConnection(Source.CurrentConnection);
            }
        }

        [Export("MnuCollapseAll_Click:")]
        private void MnuCollapseAll_Click(NSObject sender)
        {
            MnuCollapseAll_Click(null, EventArgs.Empty);
        }

        private void MnuCollapseAll_Click(object sender, EventArgs e)
        {
            // Collapses the tree returned by GetTreeViewOwner.
            ActionManager.CollapseAll(GetTreeViewOwner());
        }

        [Export("MnuContinuousPingConnection_Click:")]
        private void MnuContinuousPingConnection_Click(NSObject sender)
        {
            // The sender is passed on here, but the handler below does not read it.
            MnuContinuousPingConnection_Click(sender, EventArgs.Empty);
        }

        private void MnuContinuousPingConnection_Click(object sender, EventArgs e)
        {
            // Starts the ping through SessionToolManager on the Source selection, with both flags
            // set to true.
            SessionToolManager.Ping(Source, true, true);
        }

        [Export("MnuCreateGroupShortcutClick:")]
        private void MnuCreateGroupShortcutClick(NSObject sender)
        {
            // The two-argument call goes to the (object, EventArgs) overload, because this
            // exported method takes only one argument.
            MnuCreateGroupShortcutClick(null, EventArgs.Empty);
        }
    }
}
