using System;
using System.Collections.Generic;
using Client.Helpers;
using Daldevel.ComponentModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Enum=System.Enum;
using AddOn=RemoteDesktopManager.AddOn;

namespace Client.Windows;

/// <summary>
/// Model columns and tree columns are numbered apart; tree column 0 is the checkbox while model
/// column 6 holds the selected flag.
/// </summary>
public class ImportItemsWindow : BaseModalDialog
{
    #region Private Constants

    private const int MODEL_COLUMN_NAME = 0;
    private const int MODEL_COLUMN_ENTRYTYPE = 1;
    private const int MODEL_COLUMN_HOST = 2;
    private const int MODEL_COLUMN_FOLDER = 3;
    private const int MODEL_COLUMN_EXISTINGSESSIONS = 4;
    private const int MODEL_COLUMN_SOURCE = 5;
    private const int MODEL_COLUMN_SELECTED = 6;
    private const int MODEL_COLUMN_IMPORTITEM = 7;
    
    private const int TREE_COLUMN_SELECTED = 0;
    private const int TREE_COLUMN_NAME = 1;
    private const int TREE_COLUMN_ENTRYTYPE = 2;
    private const int TREE_COLUMN_HOST = 3;
    private const int TREE_COLUMN_FOLDER = 4;
    private const int TREE_COLUMN_EXISTINGSESSIONS = 5;
    private const int TREE_COLUMN_SOURCE = 6;

    #endregion
    
    #region Private Fields

    [Builder.Object] private readonly TreeView treeImports;
    [Builder.Object] private readonly ListStore storeImports;
    [Builder.Object] private readonly Button butSelectAll;
    [Builder.Object] private readonly CheckButton chkChangeID;

    #endregion

    #region Constructors
    
    public ImportItemsWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    private ImportItemsWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
    }
    
    #endregion

    #region Public Properties
    
    /// <summary>
    /// Rebuilt on each read by walking every row, keeping the store order set in LoadItems.
    /// </summary>
    public AddOn.ImportItem[] SelectedImportItems
    {
        get
        {
            var list = new List<AddOn.ImportItem>();
        
            storeImports.Foreach((model, path, iter) =>
            {
                if ((bool) model.GetValue(iter, MODEL_COLUMN_SELECTED))
                    list.Add((AddOn.ImportItem) model.GetValue(iter, MODEL_COLUMN_IMPORTITEM));
                
                // Returning false keeps the walk going over every row.
                return false;
            });

            return list.ToArray();
        }
    }

    public bool ChangeID => chkChangeID.Active;

    #endregion
    
    #region Public Methods

    /// <summary>
    /// Sorts the caller's array in place by group, then by name, both ordinal; rows are only added,
    /// never cleared first.
    /// </summary>
    public void LoadItems(AddOn.ImportItem[] items)
    {
        Array.Sort(items, (item1, item2) => item1.Group == item2.Group ? string.CompareOrdinal(item1.Name, item2.Name) : string.CompareOrdinal(item1.Group, item2.Group));

        foreach (var importItem in items)
        {
            // Items whose tag is not a Connection, or whose connection type the descriptor
            // rejects, get no row and can never be selected.
            if (importItem.Tag is not Connection)
                continue;
            
            var connection = (Connection) importItem.Tag;
            
            if (connection == null || !ApplicationManager.Descriptor.IsValidConnectionType(connection.ConnectionType))
                continue;
            
            // The host is passed for both arguments; the result fills the existing-sessions
            // column.
            importItem.ExistList = ImportExportService.ExistList(connection.Host, connection.Host);
            // Values follow the model column order, with every row starting selected.
            storeImports.AppendValues(importItem.Name, connection.ConnectionTypeName, importItem.Host, 
                connection.Group, importItem.ExistList, connection.ImportSource, true, importItem);
        }
    }
    
    #endregion

    #region Private Methods

    private void OnEdit(object sender, EventArgs args)
    {
        if (!treeImports.Selection.GetSelected(out var model, out var iter))
            return;

        var item = model.GetValue(iter, MODEL_COLUMN_IMPORTITEM) as AddOn.ImportItem;

        if (item == null)
            return;

        var connection = item.Tag as Connection;

        if (connection == null)
            return;

        var parameters = new ConnectionEditorParameters
        {
            Connection = connection
        };

        var res = Kernel.UIService.ShowConnectionEditor(parameters) as ConnectionEditorResult;

        if (res == null || !res.Edited)
            return;

        item.Group = connection.Group;
        item.Name = connection.Name;
        // Web entries show the entry URL in the host column instead of the connection host.
        item.Host = connection.ConnectionType == ConnectionType.Web ? connection.DataEntry.Url : connection.Host;
        item.ExistList = ImportExportService.ExistList(connection.Host, connection.Host);
        item.Tag = connection;

        // Rewrites the whole row but keeps the current selected flag.
        storeImports.SetValues(iter, item.Name, connection.ConnectionTypeName, item.Host, 
            connection.Group, item.ExistList, connection.ImportSource, (bool) model.GetValue(iter, MODEL_COLUMN_SELECTED), 
            item);
    }
    
    private void OnSelectAll(object sender, EventArgs args)
    {
        storeImports.Foreach((model, path, iter) =>
        {
            // The same handler serves both buttons: only the select-all button sets the flag, any
            // other sender clears it.
            model.SetValue(iter, MODEL_COLUMN_SELECTED, sender == butSelectAll);
            return false;
        });
    }
    
    private void OnSelectNew(object sender, EventArgs args)
    {
        storeImports.Foreach((model, path, iter) =>
        {
            // Rows with no existing sessions are selected; rows that match something already
            // present are cleared.
            model.SetValue(iter, MODEL_COLUMN_SELECTED, string.IsNullOrWhiteSpace((string) model.GetValue(iter, MODEL_COLUMN_EXISTINGSESSIONS)));
            return false;
        });
    }

    private void OnSelectItem(object sender, ToggledArgs args)
    {
        // The toggle path comes from the view, so an unknown path is ignored.
        if (!storeImports.GetIterFromString(out var iter, args.Path))
            return;
        
        storeImports.SetValue(iter, MODEL_COLUMN_SELECTED, !(bool) storeImports.GetValue(iter, MODEL_COLUMN_SELECTED));
    }
    
    #endregion
}
