/*
 * Edits a data source's security permissions on five stacked pages, each a
 * DataSourcePermissionsView for one category built from the data source's engine. OK saves every
 * page in turn and closes only when all succeed. A batch grant dialog collects rights and roles.
 * Each right is routed to the first page that has an editor for it, which receives the roles.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.DataSourcesPermissions;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Daldevel.Utils;
using System;
using Daldevel.RemoteDesktopManager;
using System.Collections.Generic;

namespace Client.Windows
{
  public class DataSourcePermissionsWindow : BaseModalDialog
  {
    #region Constants

    private const string ENTRIES = "entries";
    private const string MISCELLANEOUS = "miscellaneous";
    private const string TOOLS = "tools";
    private const string TEMPLATES = "templates";
    private const string MANAGEMENT = "management";

    #endregion

    #region Private Fields

    [Builder.Object] private readonly Stack stack;
    private readonly BaseConnectionDataSource dataSource;

    #endregion

    #region Constructors

    public DataSourcePermissionsWindow(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
    {
    }

    private DataSourcePermissionsWindow(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("DataSourcePermissionsWindow"))
    {
      builder.Autoconnect(this);
      BuilderHelper.Translate(this);

      this.dataSource = dataSource;

      // The category keys serve both as the view's section and as the stack child name.
      this.stack.AddTitled(new DataSourcePermissionsView(this.dataSource.Engine, ENTRIES), ENTRIES, UIResources.lblEntries);
      this.stack.AddTitled(new DataSourcePermissionsView(this.dataSource.Engine, MISCELLANEOUS), MISCELLANEOUS, UIResources.lblMiscellaneous);
      this.stack.AddTitled(new DataSourcePermissionsView(this.dataSource.Engine, TOOLS), TOOLS, UIResources.lblTools);
      this.stack.AddTitled(new DataSourcePermissionsView(this.dataSource.Engine, TEMPLATES), TEMPLATES, UIResources.lblTemplates);
      this.stack.AddTitled(new DataSourcePermissionsView(this.dataSource.Engine, MANAGEMENT), MANAGEMENT, UIResources.lblManagement);

    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Stops at the first page whose Save does not return true, including a child that is not an
    /// ISettingPage, and leaves the dialog open.
    /// </summary>
    private void OnOk(object sender, EventArgs args)
    {
      foreach (var item in this.stack.Children)
      {
        if ((item as ISettingPage)?.Save() != true)
        {
          return;
        }
      }

      this.Respond(ResponseType.Ok);
      this.Hide();
    }

    private void ApplyBatchPermissionEdit(BatchPermissionEdit batch)
    {
        // A cancelled batch dialog leaves both arrays null, so nothing is applied.
        if (batch == null || ArrayUtils.IsNullOrEmpty(batch.Rights) || ArrayUtils.IsNullOrEmpty(batch.Roles))
        {
            return;
        }

        foreach (var right in batch.Rights)
        {
            // Rights with no matching editor on any page are skipped.
            var editor = FindPermissionEditor(right);
            if (editor != null)
                editor.BatchEdit(batch.Roles);
        }
    }

    /// <summary>
    /// Pages are searched in stack order, and the first page that returns an editor wins.
    /// </summary>
    private PermissionsDataSourceEditorView FindPermissionEditor(SecurityRoleDataSourceRight right)
    {
        foreach (var item in this.stack.Children)
        {
            if (item is DataSourcePermissionsView pane)
            {
                var view = pane.FindPermissionEditor(right);
                if (view != null)
                    return view;
            }
        }

        return null;
    }

    private void OnBatchGrantPermission(object sender, EventArgs args)
    {
        var batch = new BatchPermissionEdit();

        // Rights and Roles are copied only on Ok, and before the batch window is disposed.
        using (var wnd = new BatchGrantDataSourcePermissionWindow(dataSource.Engine, null))
        {
            if (wnd.Run() == (int)ResponseType.Ok)
            {
                batch.Rights = wnd.Rights;
                batch.Roles = wnd.Roles;
            }

        }

        ApplyBatchPermissionEdit(batch);

    }
    #endregion

    #region Nested type: BatchPermissionEdit

    private class BatchPermissionEdit
    {
        public SecurityRoleDataSourceRight[] Rights { get; set; }
        public string[] Roles { get; set; }
    }

    #endregion
  }
}
