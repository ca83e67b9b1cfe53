// Moved unchanged from 021 SessionMenuManager.SessionMenu.cs (GetFavoriteCustomFolderMenu, DoImport, ImportFromSSHConfigFile, SaveAsTemplate) and SessionMenuManager.cs (favoriteCustomFolderMenu).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client;
using Client.Menus;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers;

public partial class SessionMenuManager
{
    /// <summary>
    /// Static, so every SessionMenuManager instance shares this one menu.
    /// </summary>
    static FavoriteCustomFolderMenu favoriteCustomFolderMenu;

    #region Favorite Custom Folder Menu

    public static FavoriteCustomFolderMenu GetFavoriteCustomFolderMenu(ConnectionEngine engine, IConnectionSource source)
    {
        EngineCurrencyManager.AssertNotNull(ref engine);

        // One shared menu instance is kept. Later calls rebind it to the given engine and source
        // and refresh it instead of building a new one.
        if (favoriteCustomFolderMenu is null)
        {
            return favoriteCustomFolderMenu = new FavoriteCustomFolderMenu(engine, source);
        }

        favoriteCustomFolderMenu.SetSource(engine, source);
        favoriteCustomFolderMenu.RefreshAll();

        return favoriteCustomFolderMenu;
    }

    #endregion

    #region Import

    public static void DoImport(ConnectionEngine engine, string[] importFilter = null, string importFileStartingDirectory = null)
    {
        EngineCurrencyManager.AssertNotNull(ref engine);

        // An expired data source blocks import before any dialog is shown.
        if (ConnectionManager.DataSource.IsExpired)
        {
            Kernel.UIService.ShowExpiredSubscriptionMessage();
            return;
        }

        // The current folder is preselected only when a folder other than the root is selected;
        // otherwise the dialog starts with none.
        SelectImportFileWindow form = new SelectImportFileWindow(UIManager.FrmMain.IsGroupSelected && !UIManager.FrmMain.IsConnectionRootSelected ? UIManager.FrmMain.CurrentGroup : null)
        {
            FileChooserStartingDirectory = importFileStartingDirectory,
        };

        if(!importFilter.IsNullOrEmpty())
            form.ImportFilter = importFilter;

        // A cancelled dialog and an accepted one with no files both end here without importing.
        if (form.Run() != (int)ResponseType.Accept || form.FilesList.Length == 0)
        {
            form.Dispose();
            return;
        }

        // The destination folder is read before the dialog is disposed.
        string importToFolder = form.SelectedFolder;

        form.Dispose();

        ImportExportService.ImportOrLinkFiles(form.FilesList, true, importToFolder);
        UIManager.FrmMain.RefreshView(true);
    }

    public static void ImportFromSSHConfigFile()
    {
        ImportConnections(SSHConfigImportManager.ImportFromSSHConfig());
    }
    #endregion

    #region Template

    public static void SaveAsTemplate(ConnectionEngine engine, IConnectionSource source)
    {
        EngineCurrencyManager.AssertNotNull(ref engine);

        if (source?.CurrentConnectionWithGroup is null)
        {
            return;
        }

        CanSaveResult state = engine.Security.CanEdit(source.CurrentConnection);

        if (!state.Result)
        {
            UIManager.ShowAccessDenied(state);
            return;
        }

        bool saveAsShared = TemplateManager.IsSharedTemplateSupported;

        if (TemplateManager.IsLocalTemplateSupported && TemplateManager.IsSharedTemplateSupported)
        {
            DialogResult response =
                UIManager.ShowYesNoCancelMessage(ImageResources.GetSvgLargeImage(SvgNames.Template),
                    MsgResources.PleaseChooseTheDesiredTemplateType,
                    UIResources.butLocalTemplate,
                    UIResources.butSharedTemplate, UIResources.lblCancel);

            // Cancel aborts the save; any other answer picks the template kind.
            if (response == DialogResult.Cancel)
            {
                return;
            }

            saveAsShared = response == DialogResult.Yes;
        }

        // A mutable copy, so parents of selected sub-entries can be appended.
        List<Connection> currentConnections = source.CurrentConnectionsWithGroups.ToList();

        // Manage double connection item selection, we only apply the parent connection
        for (int i = currentConnections.Count - 1; i >= 0; i--)
        {
            Connection connection = currentConnections[i];

            if (connection != null && connection.IsSubConnection)
            {
                Connection parentConnection =
                    engine.FindParent(connection);

                if (parentConnection != null && !currentConnections.Any(c => c != null && c.ID == parentConnection.ID))
                {
                    currentConnections.Add(parentConnection);
                }
            }
        }

        ActionManager.SaveAsTemplate(currentConnections.ToArray(), saveAsShared, source.CurrentGroup);
    }

    #endregion

}
