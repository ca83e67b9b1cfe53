using System;
using Daldevel.RemoteDesktopManager.Business;
using Gdk;

namespace Daldevel.RemoteDesktopManager.Forms
{
    /// <summary>
    /// Linux-specific main window operations built on the shared main form contract.
    /// </summary>
    public interface ILinuxMainForm : IMainForm
    {
        /// <summary>
        /// Force the ConnectionView to be refreshed
        /// </summary>
        bool ForceRefreshConnectionView { get; set; }

        /// <summary>
        /// Returns the GDK window that backs the main form.
        /// </summary>
        Window GetMainWindow();

        /// <summary>
        /// Refresh connection if in connection view
        /// </summary>
        /// <param name="account">OnConnectionModified account</param>
        void RefreshPamAccount(IPamAccountViewModel account);

        /// <summary>
        /// Refresh the user feedback button
        /// </summary>
        void RefreshUserFeedbackButton();

        void ResetFirstLoadedConnections();

        /// <summary>
        /// Takes the two ids returned by PushStatusMessage to remove that exact message from the
        /// status bar.
        /// </summary>
        void RemoveStatusMessage(uint contextID, uint messageID);


        /// <summary>
        /// Rebuilds the window's layout and widgets.
        /// </summary>
        void ReinitializeWindow();

        /// <summary>
        /// Show/Hide the Accessories and Task Ribbon section
        /// </summary>
        void RefreshSectionVisibility();

        /// <summary>
        /// Stores the current layout so it can be restored later.
        /// </summary>
        void SaveLayout();

        /// <summary>
        /// Save visible columns
        /// </summary>
        void SaveColumns();

        /// <summary>
        /// Tell MainForm to update list of PAM state
        /// </summary>
        void SavePamStates();

        /// <summary>
        /// Display/Hide the Navigation Panel.
        /// </summary>
        void ToggleNavigation();

        /// <summary>
        /// Display/Hide the Menu Toolbar.
        /// </summary>
        void ToggleMenu();

        /// <summary>
        /// Shows or hides the status bar.
        /// </summary>
        void ToggleStatusBar();

        /// <summary>
        /// Applies the current language to the window's texts.
        /// </summary>
        void Translate();
        /// <summary>
        /// Updates which layout sections are shown.
        /// </summary>
        void UpdateLayoutVisibility();

        /// <summary>
        /// Loading messages are shown and cleared as a pair.
        /// </summary>
        void ShowLoadingStatusMessage(string message);
        void ClearLoadingStatusMessage();
        (UInt32 contextID, UInt32 messageID) PushStatusMessage(string message);
    }
}
