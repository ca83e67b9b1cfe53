/*
 * Shows data source permissions as five titled pages in a stack, each a DataSourcePermissionsView
 * for one category key, and saves them when OK is pressed. OK calls Save on each page in turn and
 * leaves the dialog open at the first page that is not a setting page or whose Save returns false.
 * The batch grant button runs a sub-dialog whose chosen rights and roles are routed, right by
 * right, to the page editor that owns each right.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Connections;
using Client.Views.DataSourcesPermissions;
using Gtk;
using System;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Services.Extensions;

namespace Client.Windows
{
    public class DataSourcePermissionsWindow : BaseModalDialog
    {
        /// <summary>
        /// Each key names both a page's permission category and its stack child.
        /// </summary>
        private const string ENTRIES = "entries";
        private const string MISCELLANEOUS = "miscellaneous";
        private const string TOOLS = "tools";
        private const string TEMPLATES = "templates";
        private const string MANAGEMENT = "management";

        [Utils.UI] private readonly Stack stack = null;

        public DataSourcePermissionsWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private DataSourcePermissionsWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("DataSourcePermissionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.stack.AddTitled(new DataSourcePermissionsView(this.Engine, ENTRIES), ENTRIES, UIResources.lblEntries);
            this.stack.AddTitled(new DataSourcePermissionsView(this.Engine, MISCELLANEOUS), MISCELLANEOUS, UIResources.lblMiscellaneous);
            this.stack.AddTitled(new DataSourcePermissionsView(this.Engine, TOOLS), TOOLS, UIResources.lblTools);
            this.stack.AddTitled(new DataSourcePermissionsView(this.Engine, TEMPLATES), TEMPLATES, UIResources.lblTemplates);
            this.stack.AddTitled(new DataSourcePermissionsView(this.Engine, MANAGEMENT), MANAGEMENT, UIResources.lblManagement);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Pages are saved in stack order. A failure returns before Respond, so pages earlier
            // in the order have already had Save called.
            foreach (Widget child in this.stack.Children)
            {
                if ((child as ISettingPage)?.Save() != true)
                    return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        /// <summary>
        /// Rights and Roles stay null unless the batch dialog returns OK, and then
        /// ApplyBatchPermissionEdit does nothing.
        /// </summary>
        private class BatchPermissionEdit
        {
            public Daldevel.RemoteDesktopManager.SecurityRoleDataSourceRight[] Rights { get; set; }
            public string[] Roles { get; set; }
        }

        private void ApplyBatchPermissionEdit(BatchPermissionEdit batch)
        {
            if (batch == null || batch.Rights.IsNullOrEmpty() || batch.Roles.IsNullOrEmpty())
                return;

            foreach (var right in batch.Rights)
            {
                // A right with no matching editor on any page is skipped.
                FindPermissionEditor(right)?.BatchEdit(batch.Roles);
            }

        }

        /// <summary>
        /// Searches pages in stack order and returns the first editor found for the right, or null
        /// when no page has one.
        /// </summary>
        private PermissionsDataSourceEditorView FindPermissionEditor(Daldevel.RemoteDesktopManager.SecurityRoleDataSourceRight right)
        {
            foreach (Widget child in this.stack.Children)
            {
                if (child is DataSourcePermissionsView view)
                {
                    var permissionEditor = view.FindPermissionEditor(right);
                    if (permissionEditor != null)
                        return permissionEditor;
                } 

            }

            return null;
        }

        private void OnBatchGrantPermission(object sender, EventArgs args)
        {
            BatchPermissionEdit permissions = new BatchPermissionEdit();

            // The typed null selects the constructor overload that takes a list of Guid.
            using (var window = new BatchGrantDataSourcePermissionWindow(this.Engine, null as System.Collections.Generic.List<Guid>))
            {
                if (window.Run() == (int)ResponseType.Ok)
                {
                    permissions.Rights = window.Rights;
                    permissions.Roles = window.Roles;
                }
            }

            ApplyBatchPermissionEdit(permissions);
        }
    }
}
