using System;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// UIManager's call forms as other versions' callers write them. Static extensions, so that
    /// calls passing null for the text and the window keep the overload they bind to now.
    /// </summary>
    internal static class UIManagerCallForms
    {
        extension(UIManager)
        {
            /// <summary>Group details always show in the entry views, as both versions answer.</summary>
            internal static bool IsShowGroupDetails => true;

            /// <summary>
            /// The exception's message becomes the informative text; the WinForms owner has no
            /// window here, so the message shows in the current one (the AWS manager's form).
            /// </summary>
            internal static bool ShowErrorMessage(string message, Exception exception, bool openWithDetails, IWin32Window owner)
            {
                return UIManager.ShowErrorMessage(message, exception?.Message, openWithDetails);
            }

            /// <summary>
            /// The error with its details, in the front end's error window.
            /// </summary>
            internal static bool ShowErrorDetailMessage(Exception exception)
            {
                return Kernel.UIService.ShowErrorDetailMessage(exception);
            }

            /// <summary>
            /// The My Account settings page of the given kind, in the engine's context.
            /// </summary>
            internal static bool ShowMyAccountSettings(MyAccountSettingsType myAccountSettingsType, ConnectionEngine engine)
            {
                return Kernel.UIService.ShowMyAccountSettings(myAccountSettingsType, engine);
            }
        }
    }
}
