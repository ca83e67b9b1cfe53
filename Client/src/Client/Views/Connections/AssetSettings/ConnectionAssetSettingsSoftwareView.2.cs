/*
 * Shows and edits a connection's software list, Hyper-V version and server roles. Roles live in
 * two forms: four boolean flags on MetaInformation, and the ServerFeatureRoles and
 * CustomServerFeatureRoles string lists. LoadServerRoles turns the set flags into names held in
 * `types` and builds a tree with Types, Roles and Custom groups. OnEdit merges those names back
 * into the role list for a selection window, then splits the result into flags and remaining roles
 * again, writing straight onto Connection. SaveInConnection itself only writes the software text
 * and the Hyper-V version.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.AssetSettings;

public class ConnectionAssetSettingsSoftwareView : BaseConnectionSettingsView
{
    
    #region UI Controls
    
    [Builder.Object]
    private readonly Button butEdit;

    [Builder.Object]
    private readonly TextView txtSoftwares;
    
    [Builder.Object]
    private readonly ComboBox cbHyperVVersion;

    [Builder.Object]
    private readonly Label lblHyperVVersion;

    [Builder.Object]
    private readonly TreeView tvServerRoles;
    #endregion
    
    #region Fields

    /// <summary>
    /// Role names derived from the flags by the last LoadServerRoles call; OnEdit reuses them.
    /// </summary>
    private readonly List<string> types = [];
    #endregion

    public ConnectionAssetSettingsSoftwareView(Connection connection) 
        : base(connection, ConnectionEditMode.Edit)
    {
        LoadSettings();
        SetControlStates();
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        if (connectionToSave == null || !Engine.Context.CanViewInformations)
            return false;
        
        connectionToSave.MetaInformation.Softwares = txtSoftwares.Buffer.Text;
        
        // The version is written only for Hyper-V servers with the combo shown and a row active;
        // column 1 of the model holds the HyperVVersion value.
        if (connectionToSave.MetaInformation.IsHyperVServer && cbHyperVVersion.Visible && cbHyperVVersion.GetActiveIter(out var hypervIter))
        {
            connectionToSave.MetaInformation.HyperVVersion = (HyperVVersion)cbHyperVVersion.Model.GetValue(hypervIter, 1);
        }

        return true;
    }

    private void LoadSettings()
    {
        if (Connection == null || !Engine.Context.CanViewInformations)
            return;

        txtSoftwares.Buffer.Text = Connection.MetaInformation.Softwares;
        FillHyperVVersion();
        LoadServerRoles();
    }
    
    private void FillHyperVVersion()
    {
        // The predicate compares each value with the stored HyperVVersion.
        WidgetUtils.PopulateLocalized(cbHyperVVersion, value => value == Connection.MetaInformation.HyperVVersion);
    }
    
    private void LoadServerRoles()
    {
        (tvServerRoles.Model as TreeStore)?.Clear();
        // Clearing the tree and `types` first lets OnEdit call this again without duplicating
        // rows. Each group header is added only when it has children.
        types.Clear();
        
        if (Connection.MetaInformation.IsTerminalServer)
            types.Add(ServerFeatureRole.RemoteDesktopServices.ToString());
        
        if (Connection.MetaInformation.IsVMwareServer)
            types.Add(ServerFeatureRole.VMwareESXi.ToString());
        
        if (Connection.MetaInformation.IsXenServer)
            types.Add(ServerFeatureRole.XenServer.ToString());
        
        if (Connection.MetaInformation.IsHyperVServer)
            types.Add(ServerFeatureRole.HyperV.ToString());

        if (types.Count > 0)
        {
            // If the model is not a TreeStore, nothing is appended and TreeIter.Zero stands in as
            // the parent.
            var type = (tvServerRoles.Model as TreeStore)?.AppendValues(UIResources.lblTypes) ?? TreeIter.Zero;
            foreach (string str in types)
            {
                (tvServerRoles.Model as TreeStore)?.AppendValues(type, str);
            }
        }

        if (!Connection.MetaInformation.ServerFeatureRoles.IsEmpty())
        {
            var roles = (tvServerRoles.Model as TreeStore)?.AppendValues(UIResources.lblRoles) ?? TreeIter.Zero;
            foreach (string str in Connection.MetaInformation.ServerFeatureRoles)
            {
                (tvServerRoles.Model as TreeStore)?.AppendValues(roles, str);
            }
        }
        
        if (!Connection.MetaInformation.CustomServerFeatureRoles.IsEmpty())
        {
            var custom = (tvServerRoles.Model as TreeStore)?.AppendValues(UIResources.lblCustom) ?? TreeIter.Zero;
            foreach (string str in Connection.MetaInformation.CustomServerFeatureRoles)
            {
                (tvServerRoles.Model as TreeStore)?.AppendValues(custom, str);
            }
        }

        tvServerRoles.ExpandAll();
    }

    private void OnEdit(object sender, System.EventArgs args)
    {
        var filters = new ServerFeatureRole[0];
        // The filter array holds HyperV only for Hyper-V connections and is empty otherwise.
        if (Connection.ConnectionType == ConnectionType.HyperV)
        {
            filters = [ServerFeatureRole.HyperV];
        }

        var list = Connection.MetaInformation.ServerFeatureRoles?.ToList();
        // When there is no stored list, the window receives the `types` list itself rather than a
        // copy.
        if (list == null)
            list = types;
        else
            list.AddRange(types);

        var customList = Connection.MetaInformation.CustomServerFeatureRoles?.ToList();
        
        SelectServerRolesWindow window = new SelectServerRolesWindow();
        window.LoadServerRoles(list, customList, ConnectionManager.Connections, filters);

        try
        {
            if (window.Run() != (int) ResponseType.Ok)
                return;

            // Each flag is set from whether the window's result contains its role name.
            Connection.MetaInformation.IsTerminalServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.RemoteDesktopServices.ToString());
            Connection.MetaInformation.IsVMwareServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.VMwareESXi.ToString());
            Connection.MetaInformation.IsXenServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.XenServer.ToString());
            Connection.MetaInformation.IsHyperVServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.HyperV.ToString());
            // The four flag roles are removed from the list so they are stored only as flags;
            // LoadServerRoles adds them back for display.
            Connection.MetaInformation.ServerFeatureRoles = window.ServerFeatureRoles.Except([ServerFeatureRole.RemoteDesktopServices.ToString(), ServerFeatureRole.VMwareESXi.ToString(), ServerFeatureRole.XenServer.ToString(), ServerFeatureRole.HyperV.ToString()]).ToArray();
            Connection.MetaInformation.CustomServerFeatureRoles = window.CustomServerFeatureRoles;
            
            // Rebuilds the tree and shows or hides the Hyper-V version controls to match the new
            // flags.
            LoadServerRoles();
            SetControlStates();
        }
        finally
        {
            // Runs on the cancel path as well, because that return is inside the try.
            window.Dispose();
        }
    }
    
    private void SetControlStates()
    {
        // SaveInConnection checks this visibility before saving the Hyper-V version.
        cbHyperVVersion.Visible = lblHyperVVersion.Visible = Connection.MetaInformation.IsHyperVServer;
    }
}
