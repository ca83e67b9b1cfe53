/*
 * Contract for the application's main window, joining form, connection-source and filter roles. It
 * exposes the current all-connection view and tree, plus separate tree sources for global, PAM,
 * personal and favorite connections. It also offers refresh calls for views, data sources,
 * repositories and the dashboard, along with filter control, locking and unlocking, and connected
 * or disconnected state updates for a connection by id.
 */
namespace Daldevel.RemoteDesktopManager.Forms;

using System;
using Client;
using Controls;

public interface IMainForm : IForm, IConnectionSource, IFilter
{
    IAllConnectionView CurrentAllConnectionViewFrame { get; }

    ITreeConnectionSource CurrentAllConnectionTree { get; }

    bool ExecutingFirstLoad { get; set; }

    /// <summary>
    /// Declared new, so calls made through IMainForm reach this read-write Filter rather than any
    /// same-named inherited member.
    /// </summary>
    new string Filter { get; set; }

    bool ForceRefreshConnectionView { get; set; }

    bool IsMiniaturized { get; }

    ITreeConnectionSource GlobalConnectionSource { get; }

    ITreeConnectionSource PamConnectionSource { get; }

    ITreeConnectionSource PersonalConnectionSource { get; }

    ITreeConnectionSource FavoriteConnectionSource { get; }

    ITreeConnectionSource TreeSource { get; }

    void ApplyFilter();

    void CheckForUpdate();

    /// <summary>
    /// Whether the window can put the focus in its filter box itself; the macOS main window
    /// answers false and its filter takes the focus through the responder chain.
    /// </summary>
    bool CanFocusFilter() => false;

    /// <summary>
    /// Default body does nothing, so windows that keep the default ignore focus requests.
    /// </summary>
    void FocusFilter() { }

    void DisableSetControlStates();

    void EnableSetControlStates(bool shouldSetControlStates = true);

    void LoadAllConnectionView(bool saveState);

    void UpdateFavoritesAllowed();

    void Lock();

    void RefreshAllConnectionView(bool saveState, bool checkOnline, bool forced = true);

    void RefreshDataSources();

    void RefreshDashboard();

    void RefreshPamConnectionView(bool isFullLoad = true, bool saveStates = true);

    void RefreshRepositories();

    void RefreshSelectedDataSource();

    void RefreshViewForce();

    void SelectDataSource(Guid dataSourceId);

    void SetControlStates();

    void ShowSearch(bool forceShow);

    bool Unlock();

    void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName);

    void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName);
}
