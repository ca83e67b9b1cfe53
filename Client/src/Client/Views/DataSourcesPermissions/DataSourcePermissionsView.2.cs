/*
 * Builds a vertical GTK settings page of permission editors, one per data-source right in the
 * category named at construction, and saves or searches them as a group. The constructor picks the
 * rights for the category string. It adds each editor to the box and records it in a list in the
 * same order. Save walks that list and stops at the first editor that fails. FindPermissionEditor
 * searches the same list, so both see every editor, hidden ones included. A category that matches
 * no case leaves the page empty, and Save then returns true.
 */
using Client.Interfaces;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.DataSourcesPermissions;

public class DataSourcePermissionsView : Box, ISettingPage
{
    /// <summary>
    /// Mirrors the editors added to the box, in the same order; Save and FindPermissionEditor work
    /// only through this list, so an editor added to the box but not here would be shown yet never
    /// saved or found.
    /// </summary>
    private readonly List<PermissionsDataSourceEditorView> dataSourcePermissionEditors = [];

    /// <summary>
    /// The category keys are matched by the switch below with exact, case-sensitive string
    /// comparison, so a value such as "Entries" selects no case and produces an empty page.
    /// </summary>
    private const string ENTRIES = "entries";
    private const string MISCELLANEOUS = "miscellaneous";
    private const string TOOLS = "tools";
    private const string TEMPLATES = "templates";
    private const string MANAGEMENT = "management";

    /// <summary>
    /// The children are stacked vertically with no spacing between them; the only padding is the
    /// border set below.
    /// </summary>
    public DataSourcePermissionsView(BaseConnectionDataSource dataSource, string permissionsCategory) : base(Orientation.Vertical, 0)
    {
        Visible = true;
        Sensitive = true;
        BorderWidth = 10;

        // Each case follows the same pattern: create an editor for one right, optionally set its
        // visibility, add it to the box for display, then record it for saving and lookup.
        switch (permissionsCategory)
        {
            case ENTRIES:
            {
                var dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.SaveConnection);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.SaveFolder);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.DeleteRecord);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ExportRecord);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.StartRecordedSession);
                // The recorded-session row is shown only for an RDMSConnectionDataSource whose
                // SupportRecordingServer is true; when hidden it is still added and tracked, so
                // Save still runs on it and FindPermissionEditor still returns it.
                dataSourcePermissionEditor.Visible = dataSource is RDMSConnectionDataSource && dataSource.SupportRecordingServer;
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);
            }
                break;
            case MISCELLANEOUS:
            {
                var dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageConnectionRequests);
                // Connection-request management is shown only when the data source's log reports
                // support; the other log-dependent rows below use their own, separate support
                // flags.
                dataSourcePermissionEditor.Visible = dataSource.Log.IsSupported;
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageConnectionHistory);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageOnlineUsers);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageOnlineUserSessions);
                dataSourcePermissionEditor.Visible = dataSource.Log.IsServerLogSupported;
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.DisplayAdministrationLog);
                dataSourcePermissionEditor.Visible = dataSource.Log.IsAdministrationLogSupported;
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageCheckOut);
                // Both conditions must hold: connection states must be allowed in the global data
                // source settings, and this data source's state must support check-in override;
                // otherwise the check-out row is hidden but still tracked.
                dataSourcePermissionEditor.Visible = ConnectionManager.DataSourceSettings.AllowConnectionStates && dataSource.State.IsSupportedCheckInOverride;
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageClosedFlag);
                dataSourcePermissionEditor.Visible = dataSource.Log.IsFlagAsClosedPermissionSupported;
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);
            }
                break;
            case TOOLS:
            {
                // All five tools rights are shown unconditionally, in this order.
                var dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.UseTools);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.EditTools);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ListTools);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageDefaultTools);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageGlobalTools);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);
            }
                break;
            case TEMPLATES:
            {
                // The templates category holds exactly two editors, both always visible.
                var dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.UseTemplates);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.CreateTemplates);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);
            }
                break;
            case MANAGEMENT:
            {
                // The management category adds six editors with no visibility conditions.
                var dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageUsers);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageVaults);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageRoles);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageCredentials);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageWeb);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);

                dataSourcePermissionEditor = new PermissionsDataSourceEditorView(dataSource, SecurityRoleDataSourceRight.ManageFilenameOption);
                Add(dataSourcePermissionEditor);
                dataSourcePermissionEditors.Add(dataSourcePermissionEditor);
            }
                break;
        }
    }

    /// <summary>
    /// Saves editors in the order they were added and stops at the first one whose Save returns
    /// false. Editors saved earlier stay saved and later ones are not attempted. For example, on an
    /// entries page where the ExportRecord editor fails, SaveConnection, SaveFolder and
    /// DeleteRecord have already been saved and StartRecordedSession is skipped. An empty list
    /// returns true.
    /// </summary>
    public bool Save()
    {
        foreach (var editor in dataSourcePermissionEditors)
        {
            if (!editor.Save())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the first tracked editor whose RoleRight equals the given right. Each case adds any
    /// right at most once, so there is at most one match. Rights from another category are not on
    /// this page: asking an entries page for ManageUsers finds nothing.
    /// </summary>
    public PermissionsDataSourceEditorView FindPermissionEditor(SecurityRoleDataSourceRight right)
    {
        foreach (var editor in dataSourcePermissionEditors)
        {
            if (editor.RoleRight == right)
            {
                return editor;
            }
        }

        // Null is the not-found result, so callers must check for it before using the editor.
        return null;
    }
}
