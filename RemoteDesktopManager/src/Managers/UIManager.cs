/*
 * Gathers the program's user-interface calls behind one static class: message and confirmation
 * boxes, error displays, wait progress, pickers for hosts, variables, entries and passwords, view
 * refreshes and the main window. Nearly every member forwards to UIService. The state kept here is
 * small: the cached VersionLabel, the AllPhasesInitialized flag, and a main-form field that, once
 * set, takes the place of the service's main form. Several overloads only rearrange arguments for
 * other front ends and end in the same service call. Some convert the service's DialogResult or
 * null into a plain bool or string.
 */
using System;
using Client;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class UIManager
    {
        /// <summary>
        /// Gives null when the main form has no tree source. The ?. operator is applied only after
        /// TreeSource, so UIService.FrmMain itself must be set.
        /// </summary>
        internal static ITreeList CurrentTreeView { get { return UIService.FrmMain.TreeSource?.TreeView; } }
        internal static string DefaultFormTitle { get { return ApplicationManager.ApplicationName; } }
        /// <summary>
        /// Cache for VersionLabel. It stays null until the first read.
        /// </summary>
        private static string versionLabel;

        /// <summary>
        /// Built once: the version, then the running architecture when known, then the beta label
        /// in parentheses.
        /// </summary>
        internal static string VersionLabel
        {
            get
            {
                // An empty cached value also counts as unbuilt. If Version comes back empty, the
                // label is rebuilt on the next read.
                if (string.IsNullOrEmpty(versionLabel))
                {
                    versionLabel = ApplicationManager.Version;
                    var architecture = SystemManager.RunningArchitectureBit;
                    if (!string.IsNullOrEmpty(architecture))
                    {
                        // With Version "A" and architecture "B", the label becomes "A B". When the
                        // program is a beta, the lblBeta text is appended in parentheses after
                        // that.
                        versionLabel = $"{versionLabel} {architecture}";
                    }

                    // IsBeta is checked only when the label is first built. A later change in
                    // registration does not alter the cached label.
                    if (RegistrationManager.IsBeta)
                    {
                        versionLabel = $"{versionLabel} ({Properties.UIResources.lblBeta})";
                    }
                }

                return versionLabel;
            }
        }
        /// <summary>
        /// True once the application's start ran all its phases (the Linux start sets it; its UI service reads it).
        /// </summary>
        internal static bool AllPhasesInitialized { get; set; }
        /// <summary>
        /// Backing field for FrmMain. While it is null the getter falls back to UIService.FrmMain,
        /// and setting it back to null restores that fallback.
        /// </summary>
        private static IMainForm frmMain;

        /// <summary>
        /// The main window the front end sets when it has made it (the Linux start's MainWindow, whose UI
        /// service reads it here); else the UI service's.
        /// </summary>
        internal static IMainForm FrmMain { get { return frmMain ?? UIService.FrmMain; } set { frmMain = value; } }
        /// <summary>
        /// This property and the two below store nothing here. Reads and writes go straight to
        /// UIService, so a value set through either class is seen by both.
        /// </summary>
        internal static bool MainFormCreated { get => UIService.MainFormCreated; set => UIService.MainFormCreated = value; }
        internal static bool MessageShown { get => UIService.MessageShown; set => UIService.MessageShown = value; }
        internal static ViewMode ViewMode { get => UIService.ViewMode; set => UIService.ViewMode = value; }

        internal static void HideBackgroundWaitProgress()
        {
            UIService.HideBackgroundWaitProgress();
        }

        internal static void HideWaitProgress()
        {
            UIService.HideWaitProgress();
        }

        internal static void HideWaitProgress(WaitProgressMode mode)
        {
            UIService.HideWaitProgress(mode);
        }

        internal static void LoadRootDashboardOverView()
        {
            UIService.LoadRootDashboardOverView();
        }

        internal static void RefreshView()
        {
            UIService.RefreshView();
        }

        internal static void RefreshView(bool checkOnline)
        {
            UIService.RefreshView(checkOnline);
        }
        
        internal static bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            return UIService.RestoreApplication(mainForm, forceMaximize);
        }
        
        internal static void ShowAccessDenied(CanSaveResult result) => UIService.ShowAccessDenied(result);

        internal static string SelectHost(Core.IWindow window = null) => UIService.SelectHost(window);

        internal static string SelectVariable(SelectVariableParameter parameter) => UIService.SelectVariable(parameter);

        internal static void ShowAsteriskMessage(string message, Core.IWindow inWindow = null)
        {
            UIService.ShowAsteriskMessage(message, inWindow);
        }

        internal static DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            return UIService.ShowCancellableWaitProgress(message, action, cancelAction);
        }

        /// <summary>
        /// Behaves like the longer overload with its defaults: No as the default button and a
        /// warning icon. A call with only a message binds to this overload, because C# prefers the
        /// candidate that omits no optional parameters.
        /// </summary>
        internal static bool ShowConfirmationMessage(string message)
        {
            return UIService.ShowConfirmationMessage(message, false, MessageBoxIcon.Warning);
        }

        internal static bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Warning)
        {
            return UIService.ShowConfirmationMessage(message, defaultYesButton, messageBoxIcon);
        }

        internal static bool ShowErrorDetailMessage(string message, string informativeText = null, bool openWithDetails = false, Core.IWindow inWindow = null)
        {
            return ShowErrorMessage(message, informativeText, openWithDetails, inWindow);
        }

        /// <summary>
        /// Each detail becomes one line of the informative text; with no details that text is empty
        /// rather than null.
        /// </summary>
        /// <summary>
        /// The generated password, or an empty string when none was chosen. With no arguments the
        /// generator offers its select button, since the caller takes the password back.
        /// </summary>
        internal static string ShowPasswordGenerator()
        {
            // Passes true for the select button and leaves complexity and engine at their
            // defaults.
            return ShowPasswordGenerator(true);
        }

        /// <summary>
        /// The service has no engine argument: the generator works on the current one.
        /// </summary>
        internal static string ShowPasswordGenerator(bool withSelectButton, PasswordComplexity complexity = null, ConnectionEngine engine = null)
        {
            // A null from the service becomes an empty string, so callers never receive null.
            return UIService.ShowPasswordGenerator(withSelectButton, complexity) ?? string.Empty;
        }

        internal static string ShowPasswordGenerator(ConnectionEngine engine, bool withSelectButton, PasswordComplexity complexity = null)
        {
            // Only moves engine to the front of the argument list and calls the overload above.
            return ShowPasswordGenerator(withSelectButton, complexity, engine);
        }

        internal static bool ShowErrorDetailMessage(string message, params string[] detailsPerLine)
        {
            // The details are joined with line breaks, so details "a" and "b" become "a", a
            // newline, then "b". A call with one or two strings binds to the other
            // ShowErrorDetailMessage, which applies in normal form. This overload is reached with
            // three or more strings or with an explicit array.
            return ShowErrorMessage(message, string.Join(Environment.NewLine, detailsPerLine));
        }

        internal static Connection ShowSelectEntry(Connection[] connections, bool disableLoadSubConnectionInTreeView = false, string title = null)
        {
            return UIService.ShowSelectEntry(connections, disableLoadSubConnectionInTreeView, title);
        }

        /// <summary>
        /// The entries come from the engine's own lists, so the selection needs nothing more of it.
        /// </summary>
        internal static Connection ShowSelectEntry(ConnectionEngine engine, Connection[] connections, string title = null)
        {
            return ShowSelectEntry(connections, false, title);
        }

        internal static bool ShowErrorMessage(string message, bool direct)
        {
            return UIService.ShowErrorMessage(message, direct);
        }

        /// <summary>
        /// The front end's call form: the owner window comes third.
        /// </summary>
        internal static bool ShowErrorMessage(string message, string informativeText, Core.IWindow inWindow)
        {
            return ShowErrorMessage(message, informativeText, false, inWindow);
        }

        /// <summary>
        /// The GTK front end's call form: the owner window, then whether to offer sending the error to
        /// support, which the service has no way to offer.
        /// </summary>
        internal static bool ShowErrorMessage(string message, string informativeText, Core.IWindow inWindow, bool showSendToSupport)
        {
            return ShowErrorMessage(message, informativeText, false, inWindow);
        }

        internal static bool ShowErrorMessage(string message, string informativeText = null, bool openWithDetails = false, Core.IWindow inWindow = null)
        {
            // With no owner window, the service's window-less overload is used. Otherwise the
            // message is shown for inWindow.
            if (inWindow == null)
            {
                return UIService.ShowErrorMessage(message, informativeText, false);
            }
            else
            {
                return UIService.ShowErrorMessage(message, informativeText, inWindow, false);
            }
        }
        
        internal static void ShowExternalErrorMessage(string externalMessage, string message)
        {
            // The program's own message comes first, then a blank line, then the external text.
            // For example, message "M" and external text "E" show as M, an empty line, then E.
            UIService.ShowErrorMessage(message + Environment.NewLine + Environment.NewLine + externalMessage, false);
        }

        internal static void ShowProxyPreAuthenticationWaitingPanel(CancellationTokenSource cancellationTokenSource, CancellationToken cancellationToken)
        {
            UIService.ShowProxyPreAuthenticationWaitingPanel(cancellationTokenSource, cancellationToken);
        }

        internal static bool ShowExpiredSubscriptionMessage()
        {
            return UIService.ShowExpiredSubscriptionMessage();
        }

        internal static bool ShowGoOfflinePrompt(BaseConnectionDataSource connectionDataSource, Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false)
        {
            // Only Yes counts as choosing to go offline. No, Cancel or any other result gives
            // false.
            return UIService.ShowUnableToConnectToDataSource(connectionDataSource, ex, message, offlineModeAvailable, largeMode) == DialogResult.Yes;
        }

        internal static DialogResult ShowHelpYesNoMessage(string message, string helpUrl)
        {
            return UIService.ShowHelpYesNoMessage(message, helpUrl);
        }

        internal static void ShowMessage(string message)
        {
            UIService.ShowMessage(message);
        }

        internal static string ShowTextFieldDialog(string title, string defaultValue = null, string label = null, Core.IWindow window = null, bool hideCancelButton = false, string[] existingNames = null)
        {
            return UIService.ShowTextFieldDialog(title, defaultValue, label, window, hideCancelButton, existingNames);
        }

        /// <summary>
        /// Asks for a verification code sent to the user (the message says where); empty when cancelled.
        /// </summary>
        internal static string ShowVerificationCodeDialog(string svgName, string label, string message)
        {
            return UIService.ShowTextFieldDialog(message, null, label);
        }

        internal static bool ShowOKCancelConfirmationMessage(string message)
        {
            return UIService.ShowOKCancelConfirmationMessage(message);
        }

        internal static DialogResult ShowOKCancelWarningMessage(string message)
        {
            return UIService.ShowOKCancelWarningMessage(message);
        }

        internal static void ShowValidationMessage(string message)
        {
            UIService.ShowValidationMessage(message);
        }

        internal static void ShowWaitProgress(string message)
        {
            UIService.ShowWaitProgress(message);
        }

        internal static void ShowWaitProgress(string message, int delay)
        {
            UIService.ShowWaitProgress(message, delay);
        }

        internal static void ShowWaitProgress(string message, WaitProgressMode progressMode)
        {
            UIService.ShowWaitProgress(message, progressMode);
        }

        internal static void ShowWarningMessage(string message)
        {
            UIService.ShowWarningMessage(message, false);
        }

        internal static DialogResult ShowYesNoCancelMessage(Drawing.Image largeImage, string message, string yesText, string noText)
        {
            return UIService.ShowYesNoCancelMessage(largeImage, message, yesText, noText);
        }
        
        internal static DialogResult ShowYesNoCancelMessage(string message)
        {
            return UIService.ShowYesNoCancelMessage(message);
        }

        internal static DialogResult ShowYesNoCancelMessage(Drawing.Image largeImage, string message, string yesText, string noText, string cancelText)
        {
            return UIService.ShowYesNoCancelMessage(largeImage, message, yesText, noText, cancelText);
        }

        internal static DialogResult ShowYesNoQuestionMessage(string message)
        {
            return UIService.ShowYesNoQuestionMessage(message);
        }

        internal static DialogResult ShowYesNoQuestionMessage(Drawing.Image image, string message, string yesCaption, string noCaption)
        {
            return UIService.ShowYesNoQuestionMessage(image, message, yesCaption, noCaption);
        }

        internal static DialogResult ShowYesNoWarningMessage(string message)
        {
            return UIService.ShowYesNoWarningMessage(message);
        }

        internal static void Sleep(int sleepTime)
        {
            UIService.Sleep(sleepTime);
        }

        internal static Core.ISharePasswordResult ShowPrivateKeyPassphrase(string parametersKeyData, string interactiveHost)
        {
            return UIService.ShowPrivateKeyPassphrase(parametersKeyData, interactiveHost);
        }

        internal static void SetCurrentConnectionTreeLabel(string label, bool clearTree = false)
        {
            UIService.SetCurrentConnectionTreeLabel(label, clearTree);
        }
    }
}
