/*
 * Builds the session context menu and moves connections between groups. GetSessionMenu creates a
 * Gtk menu and fills it from the Menus layout. It then rebuilds the macro script tool submenu,
 * refreshes the clipboard and template items, and fixes separators last. MoveToAnotherGroup shows
 * a group picker and checks root and group permissions. It then moves the selected tree nodes, or
 * the source's current items, inside a data source batch, and finally refreshes the view and
 * reveals the target group. The import methods pass each importer's result to ImportConnections.
 */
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

public partial class SessionMenuManager : BaseMenuManager
{
    /// <summary>
    /// Each inner list is one group of buttons, and the outer order is the order FillMenu receives
    /// them in. The getter builds a new array on every call.
    /// </summary>
    public List<ControlActionButton>[] Menus
    {
        get
        {
            return
            [
                [MnuUnseal, MnuDataEntryOpenUrl, MnuDocumentView],
                [MnuDataEntryCopyPassword, MnuDataEntryCopySerial],
                [MnuOpenConnection, MnuSelectAndOpen, MnuSwitchConnectionRepository, MnuConnect, MnuCheckIn, MnuCheckOut,
                 MnuGrantCheckOut, MnuCancelRequest, MnuGrantTemporaryAccess, MnuRequestTemporaryAccess,
                 MnuRevokeTemporaryAccess, MnuOpen, MnuViewPassword, MnuViewOTP, MnuClipboardUserNameAndPassword,
                 MnuClipboardUserName, MnuClipboardPassword, MnuClipboardOTP
                ],
                [MnuClose, MnuReconnect, MnuLogOff],
                [],
                [MnuAddEntry, MnuCloneConnection, MnuAdd, MnuModify, MnuReportAnIssue],
                [MnuMoveToAnotherGroup],
                [MnuSendViaMessage, MnuDeleteConnection, MnuAddToLocalFavorites, MnuRemoveFromLocalFavorites],
                [MnuClipboard, MnuToolsGroup, MnuView],
                [MnuImportGroup, MnuExportGroup],
                [MnuExpandAll, MnuCollapseAll],
                [MnuProperties, MnuNavigateToConnection]
            ];
        }
    }

    public IConnectionSource Source
    {
        // With no source assigned, the main form serves as the connection source.
        get { return source ?? UIManager.FrmMain; }
        set { source = value; }
    }

    public SessionMenuMode Mode { get; private set; }


    #region Import

    /// <summary>
    /// Each import entry point passes the importer's result straight to ImportConnections.
    /// </summary>
    public static void ImportFromAsbru(ConnectionEngine engine)
    {
        ImportConnections(ActionManager.ImportFromAsbru());
    }

    public static void ImportFromRoyalTS(ConnectionEngine engine)
    {
        ImportConnections(ActionManager.ImportFromRoyalTS());
    }

    public static void ImportFromRDCM(ConnectionEngine engine)
    {
        ImportConnections(ActionManager.ImportFromRDCM());
    }
    
    public static void ImportFromCSV(ConnectionEngine engine)
    {
        ImportConnections(ActionManager.ImportFromCSV());
    }
    #endregion


    #region Move to

    public static void MoveToAnotherGroup(ConnectionEngine engine, IConnectionSource source)
    {
        // Engine is passed by ref, so this call may assign it before use.
        EngineCurrencyManager.AssertNotNull(ref engine);

        // Without a source there is nothing to move from, so this returns before any dialog is
        // created.
        if (source is null)
        {
            return;
        }

        BaseConnectionDataSource dataSource = engine.DataSource;

        SelectGroupWindow form = new SelectGroupWindow(engine, false, false, false, true);

        // The first connection decides the view mode when one exists; otherwise the engine's own
        // flags decide. Private is checked before global. For example, an empty private engine
        // gives PrivateVault, and a first connection that is global but not private gives
        // GlobalVault.
        ConnectionViewMode mode = engine.Connections.Length == 0
            ? engine.IsPrivate
                ? ConnectionViewMode.PrivateVault
                : engine.IsGlobal
                    ? ConnectionViewMode.GlobalVault
                    : ConnectionViewMode.DataSource
            : engine.Connections[0].IsPrivate
                ? ConnectionViewMode.PrivateVault
                : engine.Connections[0].IsGlobal
                    ? ConnectionViewMode.GlobalVault
                    : ConnectionViewMode.DataSource;

        //Select moveable connections
        form.LoadConnectionList(source.CurrentConnection != null ? source.CurrentConnection.Group : string.Empty,
            engine.Connections.Where(c => engine.Security.CanAdd(c).Result).ToArray(), true, false, true, mode);

        // The finally block disposes the dialog on every return path below, including the early
        // permission exits.
        try
        {
            // Any response other than Accept cancels with no changes.
            if (form.Run() != (int)ResponseType.Accept)
            {
                return;
            }

            // NullToEmpty makes a null selection equal to the empty root path, so one check covers
            // both. Roles lacking CanAddInRoot are refused moves to the root.
            string groupPath = StringUtils.NullToEmpty(form.CurrentGroup);
            if (string.IsNullOrEmpty(groupPath) && !engine.Role.CanAddInRoot)
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                return;
            }

            // Group-level permission comes after the root check; the failing state is passed on so
            // the denial message can explain it.
            CanSaveResult state = engine.Security.CanAddInGroup(groupPath);

            if (!state.Result)
            {
                UIManager.ShowAccessDenied(state);
                return;
            }

            // When the source is not a tree but the main form has a tree source, that tree's
            // selected nodes are used instead.
            bool hasSelectedNodes = source is ITreeConnectionSource || UIManager.FrmMain?.TreeSource != null;
            ITreeConnectionSource sourceTreeConnectionSource = source as ITreeConnectionSource ?? UIManager.FrmMain?.TreeSource;

            using (new UIBeginUpdate())
            {
                // BeginBatch is paired with EndBatch in the finally block. This ensures the batch
                // closes, the changing flag is reset and the progress display is hidden even when
                // a move throws.
                dataSource.BeginBatch(engine);
                DataSourceManager.DisableDataSourceAndRepositoryChanging = true;
                UIManager.ShowWaitProgress(MsgResources.Moving);

                try
                {
                    if (hasSelectedNodes && sourceTreeConnectionSource != null)
                    {
                        // Sorting by Level puts shallower nodes first. Connection tags then become
                        // the connections to move, and string tags become group paths.
                        ITreeListNode[] nodes = sourceTreeConnectionSource.CurrentSelectedNodes
                            .OrderBy(x => x.Level).ToArray();

                        GroupConnectionManager.MoveConnections(dataSource, source,
                            groupPath,
                            nodes.Select(x => x.Tag).OfType<Connection>().ToArray(),
                            nodes.Select(x => x.Tag).OfType<string>().ToArray(),
                            false,
                            null);
                    }
                    else
                    {
                        // Entries of group type contribute their Group path; all other entries are
                        // moved as connections.
                        Connection[] items = source.CurrentConnectionsWithGroups;

                        GroupConnectionManager.MoveConnections(dataSource, source,
                            groupPath,
                            items.Where(x => x.ConnectionType != ConnectionType.Group).ToArray(),
                            items.Where(x => x.ConnectionType == ConnectionType.Group).Select(x => x.Group).ToArray(),
                            false,
                            null);
                    }
                }
                finally
                {
                    dataSource.EndBatch(engine);
                    DataSourceManager.DisableDataSourceAndRepositoryChanging = false;
                    UIManager.HideWaitProgress();
                }
            }


            // The refresh happens after the batch has ended and outside the update scope, so the
            // view reads the final state.
            source.RefreshView(false);

            // Selecting and expanding the target group leaves the moved items visible in the tree.
            if ((sourceTreeConnectionSource ?? UIManager.FrmMain?.TreeSource) is { } treeView)
            {
                treeView.SelectGroup(groupPath);
                treeView.ExpandGroup(groupPath);
            }
        }
        finally
        {
            form.Dispose();
        }
    }

    #endregion

    /// <summary>
    /// Forwards the importer's skip count, error count and separator as nullable values; with no
    /// importer, all three are null.
    /// </summary>
    public static bool SelectImportSessionList(ConnectionEngine engine, Connection[] connections,
        CsvPasswordImporter importer = null)
    {
        return SelectImportSessionList(engine, connections, importer?.SkipCount, importer?.ErrorCount,
            (int?)importer?.Separator);
    }

    /// <summary>
    /// Same forwarding as the other overload, with selection prompting on and ID changing off by
    /// default.
    /// </summary>
    public static bool SelectImportSessionList(ConnectionEngine engine, RDMImport rdmImport,
        CsvPasswordImporter importer = null,
        bool promptForSelection = true,
        bool changeID = false)
    {
        return SelectImportSessionList(engine, rdmImport, importer?.SkipCount, importer?.ErrorCount,
            (int?)importer?.Separator,
            promptForSelection,
            changeID);
    }

    public Gtk.Menu GetSessionMenu(ConnectionEngine engine, IConnectionSource source = null)
    {
        EngineCurrencyManager.AssertNotNull(ref engine);

        // An explicit source wins; otherwise Source is used, which itself falls back to the main
        // form.
        source ??= Source;
        Gtk.Menu menu = new()
        {
            Visible = true,
            Sensitive = true
        };

        ConnectionControlStates states = new(engine, source ?? Source);

        // The layout comes from the shared UIManager instance, not from this instance's Menus.
        FillMenu(states, menu, UIManager.SessionMenuManager.Menus, source);

        // Global macro tools are included when building a full menu. Separators are set after all
        // refreshes so they reflect the final item set.
        RefreshSessionTools(states, true);
        RefreshCustomClipboard(states);
        RefreshTemplates(states);

        WidgetUtils.SetSeparatorStates(menu);
        return menu;
    }


    /// <summary>
    /// Returns true only when the tools submenu was rebuilt. It returns false before all UI phases
    /// are initialized, or when the tool set matches the stored stamp.
    /// </summary>
    public bool RefreshSessionTools(ConnectionControlStates states, bool loadGlobalMacro = false)
    {
        ConnectionEngine engine = states.Engine;

        EngineCurrencyManager.AssertNotNull(ref engine);

        if (!UIManager.AllPhasesInitialized)
        {
            return false;
        }

        var list = new List<Connection>();

        var dataEngineMacroTools = EngineCurrencyManager.DataSourceEngine.MacroScriptTools;
        var privateEngineMacroTools = EngineCurrencyManager.PrivateVaultEngine.MacroScriptTools;
        var globalEngineMacroTools = EngineCurrencyManager.GlobalEngine.MacroScriptTools;

        // Data source tools are left out when the current context is an external repository.
        if (dataEngineMacroTools.Length > 0 && !states.IsExternalRepository)
        {
            list.AddRange(dataEngineMacroTools);
        }

        // Private vault tools are added when private vaults are supported and either the engine is
        // private or the data source settings allow using them from elsewhere.
        if (PrivateConnectionManager.IsSupported(engine)
            && (engine.IsPrivate || (!engine.IsPrivate && engine.Context.DataSourceSettings.AllowMacroScriptToolUsageFromPrivateVault)))
        {
            list.AddRange(privateEngineMacroTools);
        }

        if (loadGlobalMacro)
        {
            list.AddRange(globalEngineMacroTools);
        }

        // Only tools shown in the dashboard qualify, and reports are excluded.
        Connection[] macroTools = list.Where(c => c.Tools.AvailableInDashboard && !SessionToolManager.IsReport(c)).ToArray();

        if (!HasSessionToolChanges(macroTools))
        {
            return false;
        }

        // Storing the stamp makes the next call with the same tool set return early without
        // rebuilding.
        dynamicSessionToolStamp = ConnectionManager.CreateStamp(macroTools);

        // Iterating backwards keeps the remaining indices valid while items are removed. Each item
        // is also removed from the Gtk submenu when one exists.
        for (int i = MnuToolsGroup.DropDownItems[^1].Count - 1; i >= 0; i--)
        {
            if ((MnuToolsGroup.Widget as Gtk.MenuItem)?.Submenu is Gtk.Menu menu)
            {
                menu.Remove(MnuToolsGroup.DropDownItems[^1][i]);
            }

            MnuToolsGroup.DropDownItems[^1].RemoveAt(i);
        }

        foreach (Connection connection in macroTools)
        {
            // Tools whose connection type is unsupported get no button.
            if (!ConnectionTypeService.IsSupported(connection))
            {
                continue;
            }

            // A foreach variable is fresh on each iteration, so each button's command runs its own
            // tool.
            ControlActionButton control = new ControlActionButton(ControlType.Button)
            {
                Name = connection.Name,
                Text = connection.Name,
                SvgName = connection.GetSvgName(engine),
                ImagePaletteType = connection.GetImagePaletteType(),
                Widget = new MainMenuItem()
                {
                    Label = connection.Name,
                    Image = new Gtk.Image(ImageResources.GetSvgSmallImage(connection.GetSvgName(engine), connection.GetImagePaletteType())),
                    Visible = true,
                    Sensitive = true,
                },
                ActionState = new ActionState()
                {
                    Command = (e, s) => { MacroScriptToolClick(e, s, connection); }
                }
            };

            // The button is added both to the Gtk submenu and to the last dropdown list; the
            // removal loop above relies on that list on the next rebuild.
            MnuToolsGroup.AddSubMenuItems(control);
            MnuToolsGroup.DropDownItems[^1].Add(control);
        }

        return true;
    }
}
