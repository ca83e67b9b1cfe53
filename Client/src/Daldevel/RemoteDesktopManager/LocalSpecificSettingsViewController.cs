/*
 * Lists the connections that have a local override and lets the user edit, delete, import or
 * export those overrides. LoadConnectionList keeps each connection in
 * ConnectionManager.Connections that has such an override. It wraps each match in a ConnectionData
 * object whose group and name keys feed the table through the ACLocal array controller. Action-bar
 * buttons call the butX_click: actions by selector; the selection enables edit, delete and export,
 * and import is always enabled. Delete and import change the stored overrides, then reload the
 * list; export writes the overrides, encrypted with a password, to a file.
 */
using System;
using AppKit;
using System.IO;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System.Timers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LocalSpecificSettingsViewController")]
    public class LocalSpecificSettingsViewController : BaseViewController
    {
        public LocalSpecificSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public LocalSpecificSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        public LocalSpecificSettingsViewController(ConnectionEngine engine) : base(engine, "LocalSpecificSettingsView", NSBundle.MainBundle)
        {

        }
        
        public new LocalSpecificSettingsView View => (LocalSpecificSettingsView) base.View;
        /// <summary>
        /// Connections found to have a local override by the last LoadConnectionList; replaced with
        /// a new list on each call.
        /// </summary>
        private List<Connection> connections;

        /// <summary>
        /// KVO-exported flag, set true in AwakeFromNib; the setter notifies observers of
        /// "canImport" around each write.
        /// </summary>
        [Export("canImport")]
        private bool CanImport
        {
            get => this.canImport;
            set
            {
                this.WillChangeValue("canImport");
                this.canImport = value;
                this.DidChangeValue("canImport");
            }
        }
        private bool canImport;

        [Outlet]
        AppKit.NSArrayController ACLocal { get; set; }

        [Outlet] 
        private Client.Controls.ActionBar actionBar { get; set; }

        [Outlet]
        NSView customView { get; set; }

        [Outlet]
        NSTableView TableViewData { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.CanImport = true;

            // The header is built in code and embedded under the customView outlet rather than
            // coming from the nib.
            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.mnuLocalSpecificSettingsList;
            headerView.Image = ImageResources.DashboardLocalSpecificLarge;
            headerView.EmbedUnder(this.customView);

            // Edit is enabled only while exactly one row is selected, matching butEdit_Click,
            // which does nothing otherwise.
            var butEdit = this.actionBar.AddActionButton(this, new ObjCRuntime.Selector("butEdit_click:"), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
            butEdit.Bind(AppkitConstants.EnabledBindingName, ACLocal, "selectionIndexes", new BindingOptions{ ValueTransformer = new HasSingleSelectionTransformer()});

            // Delete and export are enabled for any non-empty selection, one row or many.
            var butDelete = this.actionBar.AddActionButton(this, new ObjCRuntime.Selector("butDelete_click:"), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
            butDelete.Bind(AppkitConstants.EnabledBindingName, ACLocal, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });

            // Import is not bound, so it stays enabled whatever the selection.
            this.actionBar.AddActionButton(this, new ObjCRuntime.Selector("butImport_click:"), Resources.ImportTemplate, UIResources.lblImport);

            var butExport = this.actionBar.AddActionButton(this, new ObjCRuntime.Selector("butExport_click:"), Resources.ExportTemplate, UIResources.lblExport);
            butExport.Bind(AppkitConstants.EnabledBindingName, ACLocal, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
            this.actionBar.TranslatesAutoresizingMaskIntoConstraints = false;
            // Fills the table once the header and buttons are in place.
            this.LoadConnectionList();
        }

        /// <summary>
        /// Two passes: first keep the connections whose local override lookup is non-null, then
        /// wrap each in a ConnectionData row. For example, with three connections of which one has
        /// a local override, the table shows one row. The array controller's content is replaced
        /// entirely on each call.
        /// </summary>
        public void LoadConnectionList()
        {
            this.connections = new List<Connection>();
            foreach (var terminal in ConnectionManager.Connections)
            {
                // A null result means the connection has no local override, so it is left out of
                // the list.
                var data = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(terminal, OverrideMode.Local);
                if (data != null)
                    this.connections.Add(terminal);
            }

            var m = new NSMutableArray();
            foreach (var c in this.connections)
            {
                var item = new ConnectionData(this.Engine, c);
                m.Add(item);
            }
            ACLocal.Content = m;
        }

        /// <summary>
        /// NSObject wrapper so table columns can bind to "group" and "name" through KVC; it keeps
        /// the engine because both formatted values need it, and they are computed on every read.
        /// </summary>
        class ConnectionData : NSObject
        {
            private readonly ConnectionEngine engine;

            public ConnectionData(ConnectionEngine engine, Connection connection)
            {
                this.engine = engine;
                Connection = connection;
            }

            public Connection Connection { get; private set; }

            [Export("group")]
            private string Group {
                get
                {
                    return Connection.GetGroupNameFormatted(this.engine);
                }
            }

            [Export("name")]
            private string Name
            {
                get {
                    return Connection.GetNameFormatted(this.engine);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation first; any answer other than Yes leaves the overrides untouched.
        /// The local override of each selected row is removed, then the list is rebuilt from the
        /// current overrides.
        /// </summary>
        [Action("butDelete_click:")]
        void butDelete_Click(NSObject sender)
        {
            var result = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedLocalSpecificSettings);

            if (result != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            if (this.ACLocal.SelectedObjects.Length > 0)
            {
                foreach (var selectedObject in ACLocal.SelectedObjects)
                {
                    var data = selectedObject as ConnectionData;
                    ConnectionOverrideManager.RemoveUserOverride(this.Engine, data.Connection, OverrideMode.Local);
                }
            }
            this.LoadConnectionList();
        }

        /// <summary>
        /// Acts only when exactly one row is selected; it is also reached from a table double-click
        /// with a null sender.
        /// </summary>
        [Action("butEdit_click:")]
        void butEdit_Click(NSObject sender)
        {
            if (this.ACLocal.SelectedObjects.Length == 1)
            {
                var data = this.ACLocal.SelectedObjects[0] as ConnectionData;
                ConnectionOverrideManager.EditConnectionOverride(this.Engine, data.Connection, OverrideMode.Local);
            }
        }

        /// <summary>
        /// The name is read right after ShowSavePanel returns, so it counts only if the callback
        /// has run by then; an empty name ends the method. An empty password writes nothing and
        /// shows no message. The file holds the whole ConnectionLocalOverridesSaverString encrypted
        /// with that password; the selection only decides whether the button is enabled.
        /// </summary>
        [Action("butExport_click:")]
        void butExport_Click(NSObject sender)
        {
            string fileName = null;
            DialogHelper.ShowSavePanel(FilterConsts.RDS_FILTER, string.Empty, false, true, (fileNames) =>
            {
                fileName = fileNames;
            });

            if (string.IsNullOrEmpty(fileName))
                return;

            try
            {
                var password = Kernel.UIService.ShowLoginPassword(null, null, null, null, true);

                if (!string.IsNullOrEmpty(password))
                {
                    string exportedContent = BusinessManager.EncryptionService.EncryptBasic(
                        ConnectionOverrideManager.ConnectionLocalOverridesSaverString, password);
                    File.WriteAllText(fileName, exportedContent, System.Text.Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                // A failure in the password prompt, the encryption or the file write is logged and
                // reported with a single error message.
                LogManager.LogDebug(ex, false, true);
                UIManager.ShowErrorMessage(MsgResources.UnableToExportTheSpecificSettings);
            }
        }

        /// <summary>
        /// Same open-panel rule as export: only the first chosen file is used, and only if the
        /// callback ran before the panel call returned. An empty decrypted result is reported as a
        /// wrong password and returns without reloading the list. Otherwise the content is merged
        /// and saved, and the list is rebuilt.
        /// </summary>
        [Action("butImport_click:")]
        void butImport_Click(NSObject sender)
        {
            string fileName = null;
            DialogHelper.ShowOpenPanel(FilterConsts.RDS_FILTER, false, (fileNames) =>
            {
                if (fileNames.IsNullOrEmpty())
                {
                    return;
                }

                fileName = fileNames[0];
            });
            
            if (string.IsNullOrEmpty(fileName))
                return;

            try
            {
                var password = Kernel.UIService.ShowLoginPassword(null, null, null, null, true);
                string importedContent = BusinessManager.EncryptionService.DecryptBasic(File.ReadAllText(fileName), password);
                if (string.IsNullOrEmpty(importedContent))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheSpecificSettingsCouldntBeImportedPleaseVerifyYourPassword);
                    return;
                }

                ConnectionOverrideManager.MergeConnectionLocalOverridesSaverString(importedContent);
                ConnectionOverrideManager.SaveConnectionLocalOverrides();
            }
            catch (Exception ex)
            {
                // Other failures, such as an unreadable file, are logged and reported to the user.
                LogManager.LogSilentError(ex, true);
                Kernel.UIService.ShowErrorMessage(MsgResources.TheSpecificSettingsCouldntBeImportedPleaseVerifyYourPassword);
            }

            this.LoadConnectionList();
        }

        /// <summary>
        /// Double-click goes through the edit handler, so it keeps that handler's one-row rule.
        /// </summary>
        [Action("butTableView_doubleClick:")]
        void butTableView_doubleClick(NSObject sender)
        {
            this.butEdit_Click(null);
        }

        /// <summary>
        /// Disposes each outlet and nulls it; the null checks let a repeated call skip outlets
        /// already released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.ACLocal != null)
            {
                this.ACLocal.Dispose();
                this.ACLocal = null;
            }

            if (this.actionBar != null)
            {
                this.actionBar.Dispose();
                this.actionBar = null;
            }

            if (this.customView != null)
            {
                this.customView.Dispose();
                this.customView = null;
            }

            if (this.TableViewData != null)
            {
                this.TableViewData.Dispose();
                this.TableViewData = null;
            }
        }
    }
}
