/*
 * Runs one filter search across every vault in the current engine's context and shows the hits in
 * a read-only, single-select grid. The constructor builds the grid view model and resolves its
 * view. It wraps both in a DashboardConnectionSource that is handed LoadData and is later passed
 * to menu and open operations. LoadData takes a snapshot of the engine, vault IDs and term, then
 * searches on the thread pool. It applies the results on the UI thread only if no newer request
 * has started since, which the shared loadGeneration counter tracks. Row activation and the
 * context menu both first resolve the selection to a single vault, which rebinds the selected rows
 * to that vault's engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Threading;
using Daldevel.CynoNor;
using Daldevel.CynoNor.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Navigation;

/// <summary>
/// Owns the reusable result grid for multi-vault filter search results.
/// </summary>
internal sealed class MultiVaultSearchResultController : IDisposable
{
    /// <summary>
    /// Private connections are keyed by this constant instead of their RepositoryID, so any mix of
    /// private rows counts as one vault when a selection is checked.
    /// </summary>
    private const string PrivateVaultID = "B9107443-6A28-4410-A13F-A8845E12431A";

    /// <summary>
    /// Null when no view is registered for the view model; View then returns null, and
    /// ContainsFocus and FocusGrid do nothing.
    /// </summary>
    private readonly BaseAvaloniaView<ConnectionGridViewModel> gridView;
    /// <summary>
    /// Null when the grid view does not implement the focus interface, so FocusGrid becomes a
    /// no-op.
    /// </summary>
    private readonly IConnectionTreeSelectionFocusView selectionView;
    private readonly DashboardConnectionSource source;
    private readonly ConnectionGridViewModel viewModel;
    /// <summary>
    /// Replaced by LoadEngine; LoadData copies it into a local before starting a search, so a swap
    /// mid-search does not change the running request.
    /// </summary>
    private ConnectionEngine engine;
    /// <summary>
    /// Incremented by every LoadData call, including the early-clear path. For example, if requests
    /// 1 and 2 are queued and 1 finishes last, its generation 1 no longer equals 2 and its rows are
    /// dropped.
    /// </summary>
    private int loadGeneration;

    /// <summary>Last requested filter-search term.</summary>
    public string SearchTerm { get; set; } = string.Empty;

    public MultiVaultSearchResultController(ConnectionEngine engine)
    {
        this.engine = engine;
        viewModel = new ConnectionGridViewModel(engine)
        {
            ConnectionSourceContext = ConnectionSourceContext.MultiVaultSearch,
            MultiSelect = false,
            ReadOnly = true,
            ShowGridGroupHeader = true,
            ShowSubConnectionParentName = true,
            UseOptionFilter = false
        };

        viewModel.SetDefaultGridColumns(new[] { "Vault" });
        viewModel.NodeInvoked = OnNodeInvoked;
        viewModel.ContextMenuItemsProvider = CreateContextMenuItems;

        gridView = ViewLocator.GetViewForViewModel(viewModel);
        if (gridView != null)
        {
            gridView.Margin = new Avalonia.Thickness(2, 0, 2, 2);
            selectionView = gridView as IConnectionTreeSelectionFocusView;
        }

        // LoadData is handed to the source, and the source is passed as the connection source to
        // context-menu items and to opened connections.
        source = new DashboardConnectionSource(viewModel, LoadData);
    }

    public bool ContainsFocus => gridView?.IsKeyboardFocusWithin == true;

    public Control View => gridView;

    /// <summary>Grid view model shown by the result window.</summary>
    public ConnectionGridViewModel ViewModel => viewModel;

    public void Dispose()
    {
        // Disposes the source before the grid rows; the view itself is left to its owning window.
        source.Dispose();
        viewModel.DisposeGridRows();
    }

    public void FocusGrid(int direction)
    {
        selectionView?.FocusTree(direction);
    }

    /// <summary>
    /// Queues an all-vault search on a background thread, then applies only the newest completed
    /// result set so slow vaults cannot overwrite a newer filter-debounce request.
    /// </summary>
    public void LoadData()
    {
        // If the data source lacks multi-vault search or the context has null or zero
        // repositories, the grid is cleared right away. The generation is still bumped so a search
        // already in flight cannot refill it.
        if (!engine.DataSource.SupportMultiVaultSearch || engine.Context?.Repositories is not { Length: > 0 })
        {
            ++loadGeneration;
            viewModel.LoadGridRows(null, keepSelection: true);
            return;
        }

        var searchEngine = engine;
        var vaultIDs = engine.Context.Repositories.Select(x => x.ID).ToArray();
        // A null term is searched as the empty string.
        var parameters = IServiceExtensions.Instance.CreateFilterSearchParameters(SearchTerm ?? string.Empty);
        var generation = ++loadGeneration;
        // Not awaited; LoadDataAsync catches its own exceptions, so the caller returns
        // immediately.
        _ = LoadDataAsync(searchEngine, vaultIDs, parameters, generation);
    }

    public void LoadEngine(ConnectionEngine newEngine)
    {
        engine = newEngine;
        viewModel.LoadEngine(newEngine);
    }

    private IReadOnlyList<ConnectionTreeContextMenuItemViewModel> CreateContextMenuItems()
    {
        if (!TryResolveSelectionFromSingleVault(out var targetEngine))
        {
            // A selection that is empty or spans vaults gets an empty menu.
            return [];
        }

        return SessionMenuService.GetContextMenuItems(targetEngine, source);
    }

    /// <summary>
    /// Runs the search on the thread pool, then applies the results on the UI thread only when
    /// <paramref name="generation"/> is still the newest request.
    /// </summary>
    private async Task LoadDataAsync(ConnectionEngine searchEngine, Guid[] vaultIDs,
        MultiVaultSearchItemParameters parameters, int generation)
    {
        try
        {
            // Begun before the search and disposed in the finally block after the UI update, so
            // the indicator also clears on failure, before the catch runs.
            IDisposable waitProgress = viewModel.WaitProgressState.Begin(MsgResources.SearchingForEntries);
            ConnectionCollection connections;

            try
            {
                connections = await Task.Run(() =>
                    IServiceExtensions.Instance.MultiVaultSearch(searchEngine, vaultIDs, parameters));

                // The generation comparison and the grid update both run on the UI dispatcher.
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    if (generation == loadGeneration)
                    {
                        viewModel.LoadGridRows(connections, keepSelection: true);
                    }
                });
            }
            finally
            {
                waitProgress?.Dispose();
            }
        }
        catch (Exception ex)
        {
            // Logged only in debug mode; the grid is then cleared if this is still the newest request.
            IServiceExtensions.Instance.LogSilentError($"All-vault filter search failed: {ex}", logOnlyInDebugMode: true);
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (generation == loadGeneration)
                {
                    viewModel.LoadGridRows(null, keepSelection: true);
                }
            });
        }
    }

    /// <summary>
    /// Handles a row activation from the grid. Resolves the owning vault of the selected rows and
    /// applies the configured activation action there; opening actions also select the entries
    /// in the navigation pane.
    /// </summary>
    private void OnNodeInvoked(ConnectionTreeViewNodeViewModel node)
    {
        if (!TryResolveSelectionFromSingleVault(out var targetEngine))
        {
            return;
        }

        // Uses the view model's current connection sets, not the rows passed in node.
        var connections = viewModel.CurrentConnectionsEx;

        if (connections.Length == 0)
        {
            return;
        }

        // Takes the entries grouped under the engine chosen by the single-vault check.
        var connection = connections[targetEngine];
        var resolvedActivationAction = EntryListActivationResolver.Resolve(
            EntryListSurface.GlobalSearch,
            EntryListGesture.Primary);

        if (resolvedActivationAction == EntryListActivationAction.None)
        {
            return;
        }

        // Properties, Edit and Duplicate act only on the first resolved entry, and only if there
        // is one.
        if (resolvedActivationAction == EntryListActivationAction.Properties
            || resolvedActivationAction is EntryListActivationAction.Edit or EntryListActivationAction.Duplicate)
        {
            if (connection.Length != 0)
            {
                EntryListActivationResolver.Invoke(
                    targetEngine,
                    EntryListSurface.GlobalSearch,
                    EntryListGesture.Primary,
                    connection[0]);
            }

            return;
        }

        // Run, OpenInNewTab and OpenInNewWindow first select the entries in the navigation pane;
        // OpenInNewTab then stops there without calling OpenConnections.
        if (viewModel.ConnectionSourceContext == ConnectionSourceContext.MultiVaultSearch
            && resolvedActivationAction is EntryListActivationAction.Run or EntryListActivationAction.OpenInNewTab or EntryListActivationAction.OpenInNewWindow)
        {
            IServiceExtensions.Instance.SelectConnectionsInNavigationPane(targetEngine, connection);

            if (resolvedActivationAction == EntryListActivationAction.OpenInNewTab)
            {
                return;
            }
        }
        else
        {
            // Any other action switches the active repository to the target vault before the
            // entries are opened.
            IServiceExtensions.Instance.ChangeRepository(targetEngine, targetEngine.RepositoryID.ToGuid());
        }

        ActionManager.OpenConnections(targetEngine, connection, OptionManager.Options.NavBarDefaultOpenConnectionMode, source);
    }

    /// <summary>
    /// Resolves the selected rows to one target vault. Returns false when a selection spans
    /// multiple vaults (context-menu operations need a single target) or has no resolvable engine;
    /// the caller treats both as "do not act".
    /// </summary>
    private bool TryResolveSelectionFromSingleVault(out ConnectionEngine targetEngine)
    {
        targetEngine = null;
        // Rows with no connection, such as group headers, are ignored.
        var selectedRows = viewModel.TreeViewSelection
            .Where(row => row.Connection is not null)
            .ToArray();

        if (selectedRows.Length == 0)
        {
            return false;
        }

        var connection = selectedRows[0].Connection;
        var vaultID = connection.IsPrivate ? PrivateVaultID : connection.RepositoryID;

        // Fails if any row maps to a different vault key. Two private rows from different
        // repositories both map to PrivateVaultID and pass; a private row plus a shared one fails.
        if (selectedRows.Any(row =>
        {
            var rowConnection = row.Connection;
            var rowVaultID = rowConnection.IsPrivate ? PrivateVaultID : rowConnection.RepositoryID;
            return !string.Equals(rowVaultID, vaultID, StringComparison.Ordinal);
        }))
        {
            return false;
        }

        // Prefers the engine stored on the first row and falls back to the controller's engine.
        targetEngine = selectedRows[0].Engine ?? engine;

        if (targetEngine == null)
        {
            return false;
        }

        // Every selected row is rebound to the target engine and to that engine's copy of the
        // connection, found by ID. If the lookup returns null, the search-result object is kept,
        // and later reads of the selection see the rebound rows.
        foreach (var row in selectedRows)
        {
            var rowConnection = row.Connection;
            row.Connection = targetEngine.FindConnectionEx(rowConnection.ID).Item2 ?? rowConnection;
            row.Engine = targetEngine;
        }

        return true;
    }
}
