/*
 * Linux main window contract that extends the shared main form and connection source interfaces.
 * It exposes two refresh flags, the native window handle and the Gdk window, and operations to
 * push and remove status messages, refresh PAM accounts and the feedback button, save layout,
 * columns and PAM states, and toggle navigation, menu and status bar.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using System;

namespace Daldevel.RemoteDesktopManager.Forms
{
    public interface ILinuxMainForm : IMainForm, IConnectionSourceEx
    {
        bool CancelRefreshFromAccountView { get; set; }
        bool ForceRefreshConnectionView { get; set; }
        nint WindowHandle { get; }

        Window GetMainWindow();

        (uint ContexID, uint MessageId) PushStatusMessage(string message);

        void RefreshPamAccount(IPamAccountViewModel account);

        void RefreshUserFeedbackButton();

        void ResetFirstLoadedConnections();

        /// <summary>
        /// Takes the context and message IDs that PushStatusMessage returns together as a pair.
        /// </summary>
        void RemoveStatusMessage(uint contextID, uint messageID);

        void ReinitializeWindow();

        void RefreshSectionVisibility();

        void SaveLayout();

        void SaveColumns();

        void SavePamStates();

        void ToggleNavigation();

        void ToggleMenu();

        void ToggleStatusBar();

        void Translate();

        void UpdateLayoutVisibility();

        void ShowLoadingStatusMessage(string message);

        void ClearLoadingStatusMessage();
    }
}
