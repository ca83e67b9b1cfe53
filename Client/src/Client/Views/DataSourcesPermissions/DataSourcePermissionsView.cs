/*
 * Builds one page of data-source permission settings as a vertical GTK box whose content depends
 * on a category string passed to the constructor. The constructor stores the engine first, then
 * creates a permission editor for each right in the matching category. Each editor is added both
 * to the box, for display, and to an internal list. Save and FindPermissionEditor work only
 * through that list. Some editors are hidden depending on what the engine's data source reports it
 * supports.
 */
using System.Collections.Generic;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.DataSourcesPermissions
{
    public class DataSourcePermissionsView : Box, Interfaces.ISettingPage, IEngine
    {
        /// <summary>
        /// Holds every editor this page creates, in creation order, including hidden ones. Save and
        /// FindPermissionEditor iterate only this list, so an editor added to the box but not to
        /// this list would be shown but never saved or found.
        /// </summary>
        private readonly List<PermissionsDataSourceEditorView> dataSourcePermissionEditors = new List<PermissionsDataSourceEditorView>();
        
        /// <summary>
        /// The switch compares these keys by exact, case-sensitive string match. Any other
        /// category, including null, matches no case and leaves the page empty. Save then returns
        /// true and FindPermissionEditor returns null for every right.
        /// </summary>
        private const string ENTRIES = "entries";
        private const string MISCELLANEOUS = "miscellaneous";
        private const string TOOLS = "tools";
        private const string TEMPLATES = "templates";
        private const string MANAGEMENT = "management";

        public DataSourcePermissionsView(ConnectionEngine engine, string permissionsCategory) : base(Orientation.Vertical, 0)
        {
            this.Visible = true;
            this.Sensitive = true;
            this.BorderWidth = 10;
            
            // Must run before Engine is read on the next line and before any editor is built from
            // it. Until then the auto-property is null, so reading Engine.DataSource would throw.
            this.LoadEngine(engine);
            
            // Captured once and used only to decide which editors are visible. Every editor is
            // still created and listed whatever the data source supports.
            BaseConnectionDataSource dataSource = this.Engine.DataSource;
            
            switch (permissionsCategory)
            {
                case ENTRIES:
                    // Each right follows the same pattern: build an editor for the engine and
                    // right, add it to the box, then record it in the list. The order of these
                    // blocks sets both the on-screen order and the order in which Save runs.
                    PermissionsDataSourceEditorView scriptExecutePermissionEditorView = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.Executable);
                    this.Add(scriptExecutePermissionEditorView);
                    dataSourcePermissionEditors.Add(scriptExecutePermissionEditorView);
                    
                    PermissionsDataSourceEditorView oneConnectionPerUserView = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.OneConnectionPerUser);
                    this.Add(oneConnectionPerUserView);
                    dataSourcePermissionEditors.Add(oneConnectionPerUserView);
                    
                    PermissionsDataSourceEditorView enableDatasourceLog = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnableDataSourceLog);
                    this.Add(enableDatasourceLog);
                    dataSourcePermissionEditors.Add(enableDatasourceLog);
                    
                    PermissionsDataSourceEditorView enableTemplateApplying = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.ApplyTemplate);
                    this.Add(enableTemplateApplying);
                    dataSourcePermissionEditors.Add(enableTemplateApplying);

                    var recordingServer = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.AllowRecordingPlayback);
                    // Both conditions must hold. For example, an RDMSConnectionDataSource whose
                    // SupportRecordingServer is false leaves this editor hidden, but it stays in
                    // the list and its Save is still called.
                    recordingServer.Visible = dataSource is RDMSConnectionDataSource && dataSource.SupportRecordingServer;
                    this.Add(recordingServer);
                    dataSourcePermissionEditors.Add(recordingServer);
                    break;
                
                case MISCELLANEOUS:
                    PermissionsDataSourceEditorView enableEventLog = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnableEventLog);
                    // Visibility comes from the data source's log capabilities. Without log
                    // support the editor is hidden but still part of saving.
                    enableEventLog.Visible = dataSource.Log.IsSupported;
                    this.Add(enableEventLog);
                    dataSourcePermissionEditors.Add(enableEventLog);
                    
                    PermissionsDataSourceEditorView viewActivityLog = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.ViewActivityLog);
                    this.Add(viewActivityLog);
                    dataSourcePermissionEditors.Add(viewActivityLog);
                    
                    PermissionsDataSourceEditorView viewActivityDetailLog = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.ViewActivityDetailLog);
                    this.Add(viewActivityDetailLog);
                    dataSourcePermissionEditors.Add(viewActivityDetailLog);
                    
                    PermissionsDataSourceEditorView viewServerLogs = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.ViewServerLogs);
                    viewServerLogs.Visible = dataSource.Log.IsServerLogSupported;
                    this.Add(viewServerLogs);
                    dataSourcePermissionEditors.Add(viewServerLogs);
                    
                    PermissionsDataSourceEditorView viewAdministrationActivityDetailLog = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.ViewAdministrationActivityDetailLog);
                    viewAdministrationActivityDetailLog.Visible = dataSource.Log.IsAdministrationLogSupported;
                    this.Add(viewAdministrationActivityDetailLog);
                    dataSourcePermissionEditors.Add(viewAdministrationActivityDetailLog);
                    
                    PermissionsDataSourceEditorView canOverrideCheckIn = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EntryOverrideCheckInOut);
                    // Needs both the global setting that allows connection states and the data
                    // source's own support for overriding check-in; either one being false hides
                    // the editor.
                    canOverrideCheckIn.Visible = ConnectionManager.DataSourceSettings.AllowConnectionStates && dataSource.State.IsSupportedCheckInOverride;
                    this.Add(canOverrideCheckIn);
                    dataSourcePermissionEditors.Add(canOverrideCheckIn);
                    
                    var canFlagAsClosed = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.FlagAsClosed);
                    // Uses the log capability object rather than the state object to decide
                    // whether the flag-as-closed right is shown.
                    canFlagAsClosed.Visible = dataSource.Log.IsFlagAsClosedPermissionSupported;
                    this.Add(canFlagAsClosed);
                    dataSourcePermissionEditors.Add(canFlagAsClosed);
                    
                    PermissionsDataSourceEditorView moveDefaultStorage = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.MoveDefaultStorageProfile);
                    this.Add(moveDefaultStorage);
                    dataSourcePermissionEditors.Add(moveDefaultStorage);
                    break;

                case TOOLS:
                    PermissionsDataSourceEditorView enableReports = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnableReports);
                    this.Add(enableReports);
                    dataSourcePermissionEditors.Add(enableReports);
                    
                    PermissionsDataSourceEditorView enablePasswordList = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnablePasswordList);
                    this.Add(enablePasswordList);
                    dataSourcePermissionEditors.Add(enablePasswordList);
                    
                    PermissionsDataSourceEditorView enableMACAddress = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnableMACAddress);
                    this.Add(enableMACAddress);
                    dataSourcePermissionEditors.Add(enableMACAddress);
                    
                    PermissionsDataSourceEditorView enableMetaInformations = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnableMetaInformations);
                    this.Add(enableMetaInformations);
                    dataSourcePermissionEditors.Add(enableMetaInformations);
                    
                    PermissionsDataSourceEditorView enableTags = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnableMiscellaneousTools);
                    this.Add(enableTags);
                    dataSourcePermissionEditors.Add(enableTags);
                    break;
                
                case TEMPLATES:
                    // Only two rights belong to this category, so a templates page saves and
                    // searches just these two editors.
                    PermissionsDataSourceEditorView fullControlOnTemplate = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.CanEditTemplate);
                    this.Add(fullControlOnTemplate);
                    dataSourcePermissionEditors.Add(fullControlOnTemplate);
                    
                    PermissionsDataSourceEditorView canChangeSecurity = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.CanChangeSecurity);
                    this.Add(canChangeSecurity);
                    dataSourcePermissionEditors.Add(canChangeSecurity);
                    break;
                    
                case MANAGEMENT:
                    // The management category holds the largest set, six editors, none with
                    // conditional visibility, so all of them are always shown.
                    PermissionsDataSourceEditorView createRole = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.CreateRole);
                    this.Add(createRole);
                    dataSourcePermissionEditors.Add(createRole);
                    
                    PermissionsDataSourceEditorView modifyRole = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.CanModifyRole);
                    this.Add(modifyRole);
                    dataSourcePermissionEditors.Add(modifyRole);
                    
                    PermissionsDataSourceEditorView deleteRole = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.DeleteRole);
                    this.Add(deleteRole);
                    dataSourcePermissionEditors.Add(deleteRole);
                    
                    PermissionsDataSourceEditorView customizeEntriesColumns = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.CustomizeTableColumns);
                    this.Add(customizeEntriesColumns);
                    dataSourcePermissionEditors.Add(customizeEntriesColumns);
                    
                    PermissionsDataSourceEditorView enableServerAlerts = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.EnableServerAlerts);
                    this.Add(enableServerAlerts);
                    dataSourcePermissionEditors.Add(enableServerAlerts);
                    
                    var canViewAdministrationSettings = new PermissionsDataSourceEditorView(Engine, SecurityRoleDataSourceRight.ViewAdministrationSettings);
                    this.Add(canViewAdministrationSettings);
                    dataSourcePermissionEditors.Add(canViewAdministrationSettings);
                    break;
            }
        }

        /// <summary>
        /// Only LoadEngine and ClearEngine can change this after construction, since the setter is
        /// private.
        /// </summary>
        public ConnectionEngine Engine { get; private set; }
        
        /// <summary>
        /// Replaces the engine with ConnectionEngine.Dummy rather than null, so later reads of
        /// Engine get an object instead of null. Only this view's property changes; the editors
        /// received the engine at construction and are not touched here.
        /// </summary>
        public void ClearEngine(bool doOnEngineChanged = true)
        {
            this.Engine = ConnectionEngine.Dummy;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            this.Engine = engine;
        }

        /// <summary>
        /// Calls each editor's Save in list order and returns false as soon as one fails, without
        /// calling the rest. Editors that were already saved are not rolled back. For example, on
        /// an entries page, if the OneConnectionPerUser editor fails, the Executable editor has
        /// already saved and the remaining three are skipped. An empty list returns true.
        /// </summary>
        public bool Save()
        {
            foreach (PermissionsDataSourceEditorView permissionEditorView in this.dataSourcePermissionEditors)
            {
                if (!permissionEditorView.Save())
                {
                    return false;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// Linear search by RoleRight that returns the first match, hidden editors included. It
        /// returns null when this page's category did not create an editor for the right; for
        /// example, asking an entries page for CreateRole gives null, so callers must check the
        /// result.
        /// </summary>
        public PermissionsDataSourceEditorView FindPermissionEditor(SecurityRoleDataSourceRight right)
        {
            foreach (PermissionsDataSourceEditorView permission in this.dataSourcePermissionEditors)
            {
                if (permission.RoleRight == right)
                {
                    return permission;
                }
            }
            
            return null;
        }
    }
}
