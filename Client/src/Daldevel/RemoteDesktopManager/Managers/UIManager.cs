/*
 * Opens the application's GTK dialogs and turns each dialog's response code into a WinForms
 * DialogResult, a bool, a string or a small result object for the caller. Alongside the dialogs it
 * holds process-wide UI state in static fields: a stack of modal parent windows, a nesting counter
 * that holds back view refreshes, the single wait-progress window with its status-bar
 * notification, the ready flag and the current view mode. BeginUpdate must be paired with
 * EndUpdate, ShowWaitProgress with HideWaitProgress, and RegisterModalWindow with
 * UnregisterModalWindow, or the shared state drifts. Several methods re-enter themselves on the
 * main thread through ThreadManager before they touch GTK.
 */
using Daldevel.Cadeau;
using Daldevel.Drawing;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.Licensing.Enums;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Credentials;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Business.Options;
using RemoteDesktopManager.Business.Shared.UserFeedback;
using Daldevel.RemoteDesktopManager.Business.SsoDataSources;
using Client.Views.Controls;
using Client.Views.Dashboard;
using Client.Views.Login;
using Client.Windows;
using Client.Windows.DaldevelSend;
using Client.Windows.Handbook;
using Client.Windows.KeyAgent;
using Client.Windows.Login;
using Client.Windows.Messages;
using Client.Windows.MyAccountSettings;
using Client.Windows.Onboarding;
using Client.Windows.RDMO;
using Client.Windows.Reports;
using Client.Windows.Search;
using Client.Windows.Select;
using Client.Windows.TwoFactorAuthentication;
using Core;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;
using ActionsMessageDialog = Client.Windows.Messages.ActionsMessageDialog;
using SystemMessageWindow = Client.Windows.Messages.SystemMessageWindow;
using ResponseType = Gtk.ResponseType;
using Window = Gtk.Window;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Everything here is static, so every field and property is shared by the whole process. Any
    /// dialog helper can be called from anywhere that can reach this class, and state left behind
    /// by one caller is seen by the next.
    /// </summary>
    public static class UIManager
    {
        #region Variables

        /// <summary>
        /// Only the Ready property takes this lock. The other static fields are read and written
        /// without it. The wait-progress window and its notification ids are only changed inside
        /// ThreadManager.Invoke callbacks.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// RegisterModalWindow pushes onto this stack and UnregisterModalWindow pops from it.
        /// ShowSelectFolder uses the top entry as the parent of its file chooser. Popping an empty
        /// stack does nothing, so unbalanced calls are not reported, and the top entry only stays
        /// meaningful while callers pair their register and unregister calls.
        /// </summary>
        private static readonly Stack<Window> parents = new Stack<Window>();
        /// <summary>
        /// Nesting depth of BeginUpdate calls. RefreshView does nothing while it is above zero. For
        /// example: BeginUpdate, BeginUpdate, EndUpdate leaves 1 and no refresh happens; the second
        /// EndUpdate brings it to 0 and refreshes once.
        /// </summary>
        private static int beginUpdateCount;
        private static bool ready;
        /// <summary>
        /// Null means no mode has been chosen yet. The ViewMode getter stores List on first read.
        /// The setter uses null to know that even a first assignment of List must run the refresh.
        /// </summary>
        private static ViewMode? viewMode;
        /// <summary>
        /// Cache for VersionLabel. It is built on first read and rebuilt on any later read while it
        /// is still null or empty.
        /// </summary>
        private static string versionLabel;
        /// <summary>
        /// At most one wait-progress window exists at a time. It is non-null only between
        /// ShowWaitProgress and HideWaitProgress.
        /// </summary>
        private static WaitProgressWindow waitProgressWindow = null;
        /// <summary>
        /// The pair of ids returned by PushStatusNotification when the wait window opened.
        /// HideWaitProgress hands the same pair back to RemoveStatusNotification so the matching
        /// status-bar message is removed.
        /// </summary>
        private static uint waitProgressNotificationContextID = 0;
        private static uint waitProgressNotificationID = 0;

        #endregion

        #region Properties

        /// <summary>
        /// The menu managers are created once, when the type is initialized, and then exposed
        /// read-only. Callers share one instance of each.
        /// </summary>
        public static MainMenuManager MainMenuManager { get; } = new MainMenuManager();
        public static SessionMenuManager SessionMenuManager { get; } = new SessionMenuManager(SessionMenuMode.SessionList);
        /// <summary>
        /// ShowCertificatePrompt taking a single certificate sets this to true while its dialog is
        /// open and back to false afterwards. The collection overload does not touch it.
        /// </summary>
        public static bool IsPromptingForCertificateAction { get; set; } = false;
        public static bool WillPromptForCertificate { get; set; } = false;
        public static EmbeddedMenuManager EmbeddedMenuManager { get; } = new EmbeddedMenuManager();

        /// <summary>
        /// Gate for DisableSetControlStates and EnableSetControlStates. Until it is true, both
        /// calls are dropped rather than queued.
        /// </summary>
        public static bool AllPhasesInitialized { get; set; }

        public static AdvancedSearchWindow AdvancedSearchWindow { get; set; }

        public static MultiVaultSearchWindow MultiVaultSearchWindow { get; set; }
        
        public static QuickSearchWindow QuickSearchWindow { get; set; }

        /// <summary>
        /// The order of the checks decides the source: private vault first, then global, then the
        /// PAM vault, and the all-connections tree when none of them is current. If more than one
        /// manager reported IsCurrent, the earlier check would win. The property returns null until
        /// the main form is set.
        /// </summary>
        public static ITreeConnectionSource CurrentTreeConnectionSource
        {
            get
            {
                if (FrmMain == null)
                {
                    return null;
                }

                if (PrivateConnectionManager.IsCurrent)
                {
                    return FrmMain.PersonalConnectionSource;
                }

                if (GlobalConnectionManager.IsCurrent)
                {
                    return FrmMain.GlobalConnectionSource;
                }

                if (PamVaultManager.IsCurrent)
                {
                    return FrmMain.PamConnectionSource;
                }

                return FrmMain.CurrentAllConnectionTree;
            }
        }

        /// <summary>
        /// Set once the main form exists. IsMinimized, PushStatusNotification and
        /// RemoveStatusNotification dereference it without a null check, so they need it set. Most
        /// other members return early while it is null.
        /// </summary>
        public static ILinuxMainForm FrmMain { get; set; }

        /// <summary>
        /// The main form's GTK window (null before the main form is set).
        /// </summary>
        public static Window MainWindow => FrmMain as Window;

        /// <summary>
        /// Fixed at true; the getter reads no state.
        /// </summary>
        public static bool IsShowGroupDetails
        {
            get { return true; }
        }

        /// <summary>
        /// Thread-safe flag: both accessors take lockObject, so a write from one thread is seen by
        /// reads from others.
        /// </summary>
        public static bool Ready
        {
            get
            {
                lock (lockObject)
                {
                    return ready;
                }
            }
            set
            {
                lock (lockObject)
                {
                    ready = value;
                }
            }
        }

        /// <summary>
        /// An explicit Light or Dark option always wins. Any other option value falls through to
        /// the runtime detection in DetectsDarkTheme.
        /// </summary>
        public static Theme Theme
        {
            get
            {
                switch (OptionManager.Options.CommonUITheme)
                {
                    case CommonUITheme.Light:
                        return Theme.Light;
                    case CommonUITheme.Dark:
                        return Theme.Dark;
                    default:
                        return 
                            DetectsDarkTheme ? Theme.Dark : Theme.Light;
                }
            }
        }

        /// <summary>
        /// Checks the GTK prefer-dark setting first. Otherwise it looks for "dark" or "black"
        /// anywhere in the theme name, ignoring case under the current culture. A theme named
        /// "Adwaita-dark" or "HighContrastBlack" reads as dark; "Yaru" reads as light.
        /// </summary>
        public static bool DetectsDarkTheme
        {
            get
            {
                if (Gtk.Settings.Default.ApplicationPreferDarkTheme)
                {
                    return true;
                }

                return new[] { "dark", "black" }.Any(w => Gtk.Settings.Default.ThemeName.Contains(w, StringComparison.CurrentCultureIgnoreCase)); 
            }
        }

        /// <summary>
        /// Built once from three pieces: the version, then a space and the architecture text when
        /// it is not empty, then the localized beta label in parentheses for beta builds. A beta
        /// build with architecture text "A" and version "V" gives "V A (Beta label)".
        /// </summary>
        public static string VersionLabel
        {
            get
            {
                if (string.IsNullOrEmpty(versionLabel))
                {
                    versionLabel = ApplicationManager.Version;
                    string architecture = SystemManager.RunningArchitectureBit;
                    if (!string.IsNullOrEmpty(architecture))
                    {
                        versionLabel = $"{versionLabel} {architecture}";
                    }

                    if (RegistrationManager.IsBeta)
                    {
                        versionLabel = $"{versionLabel} ({UIResources.lblBeta})";
                    }
                }
                return versionLabel;
            }
        }

        public static ViewMode ViewMode
        {
            // The first read stores List, so later reads and the setter's equality check see a
            // concrete value.
            get
            {
                if (viewMode == null)
                {
                    viewMode = ViewMode.List;
                    return (ViewMode)viewMode;
                }

                return (ViewMode)viewMode;
            }
            set
            {
                // Assigning the current value returns at once, so it causes no refresh. The first
                // assignment always passes this check because the field is still null.
                if (viewMode != null && viewMode.Value == value)
                {
                    return;
                }
                
                viewMode = value;
                // Without a main form the new mode is only stored; it takes effect on the form's
                // next refresh.
                if (FrmMain == null)
                {
                    return;
                }

                // ForceRefreshConnectionView is raised only for this RefreshView call. The finally
                // block lowers it again even if the refresh throws, so later ordinary refreshes
                // are not forced.
                FrmMain.ForceRefreshConnectionView = true;
                try
                {
                    FrmMain.RefreshView(false);
                }
                finally
                {
                    FrmMain.ForceRefreshConnectionView = false;
                }

                // CancelRefreshFromAccountView works as a one-shot flag. When it is set, the
                // dashboard refresh is skipped and the flag is cleared, so only this one mode
                // change skips it.
                if (!FrmMain.CancelRefreshFromAccountView)
                {
                    FrmMain.RefreshDashboard();
                }
                else
                {
                    FrmMain.CancelRefreshFromAccountView = false;
                }

                // An open advanced search window reloads against the current UI engine so its
                // results follow the new mode. When none is open, nothing happens.
                AdvancedSearchWindow?.RefreshData(EngineCurrencyManager.CurrentUIEngine);
            }
        }

        public static bool DisablePromptGoOffline { get; set; }
        public static HandbookSearchWindow FrmHandbookSearch { get; set; }

        /// <summary>
        /// Reads the main form directly, so FrmMain must already be set.
        /// </summary>
        public static bool IsMinimized => FrmMain.IsMiniaturized;

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens one level of batching. Each call must be matched by EndUpdate, or RefreshView
        /// stays blocked.
        /// </summary>
        public static void BeginUpdate()
        {
            beginUpdateCount++;
        }

        /// <summary>
        /// Returns true only for response -5, GTK's Ok value. Closing the window or any other
        /// button gives false. The using block disposes the window on every path.
        /// </summary>
        public static bool DaldevelSendEmail(ConnectionEngine engine, string password, Connection connection)
        {
            using (var frmMail = new DaldevelSendEmailWindow(engine, password, connection))
            {
                var dialogResult = frmMail.Run();
                return dialogResult == -5;
            }
        }

        /// <summary>
        /// Cancel is set for every response except -5, GTK's Ok. Message, recipients and user
        /// groups are copied from the window only on Ok, so a canceled result leaves them null.
        /// </summary>
        public static IDaldevelSendSecureMessageResult DaldevelSendSecureMessage(ConnectionEngine engine, string password)
        {
            using (SendSecureMessageWindow frmMail = new SendSecureMessageWindow(engine, password))
            {
                DaldevelSendSecureMessageResult result = new DaldevelSendSecureMessageResult();
                var dialogResult = frmMail.Run();
                result.Cancel = !(dialogResult == -5);
                if (result.Cancel)
                {
                    return result;
                }

                result.Message = frmMail.Message;
                result.Recipients = frmMail.Recipients;
                result.UserGroups = frmMail.UserGroups;
                return result;
            }
        }

        /// <summary>
        /// Only shows the dialog; the response is discarded and the window is disposed by the using
        /// block.
        /// </summary>
        public static void DaldevelSendShareableLink(ConnectionEngine engine, string password, Connection connection)
        {
            using (var frmMail = new DaldevelSendShareableLinkWindow(engine, password, connection))
            {
                frmMail.Run();
            }
        }

        /// <summary>
        /// Does nothing before the main form exists or before AllPhasesInitialized is true, so
        /// calls made during startup are lost rather than deferred.
        /// </summary>
        public static void DisableSetControlStates()
        {
            if (FrmMain == null)
            {
                return;
            }
            
            if (!AllPhasesInitialized)
            {
                return;
            }
            
            FrmMain.DisableSetControlStates();
        }

        /// <summary>
        /// Uses the same guards as DisableSetControlStates. The flag is forwarded to the main form
        /// unchanged.
        /// </summary>
        public static void EnableSetControlStates(bool shouldSetControlStates = true)
        {
            if (FrmMain == null)
            {
                return;
            }
            
            if (!AllPhasesInitialized)
            {
                return;
            }
            
            FrmMain.EnableSetControlStates(shouldSetControlStates);
        }

        /// <summary>
        /// The counter never goes below zero, and the refresh runs whenever the count is zero after
        /// the step. An EndUpdate with no matching BeginUpdate still refreshes. checkOnline is
        /// forwarded to RefreshView.
        /// </summary>
        public static void EndUpdate(bool checkOnline = false)
        {
            if (beginUpdateCount > 0)
            {
                beginUpdateCount--;
            }

            if (beginUpdateCount == 0)
            {
                RefreshView(checkOnline);
            }
        }

        /// <summary>
        /// Makes the window the current modal parent returned by GetCurrentModalWindow until it is
        /// unregistered.
        /// </summary>
        public static void RegisterModalWindow(Window window)
        {
            parents.Push(window);
        }

        /// <summary>
        /// Returns the most recently registered modal window, or null when the stack is empty, so
        /// callers can pass it straight as an optional GTK parent.
        /// </summary>
        public static Window GetCurrentModalWindow()
        {
            if (parents.Count > 0)
            {
                return parents.Peek();
            }

            return null;
        }

        /// <summary>
        /// Pops the top entry whichever window the caller meant to remove. Unregistering is only
        /// correct in reverse order of registering.
        /// </summary>
        public static void UnregisterModalWindow()
        {
            if (parents.Count == 0)
            {
                return;
            }

            parents.Pop();
        }

        /// <summary>
        /// Returns -1 unless the window closes with Accept; otherwise it returns the port the
        /// window selected. The using declaration disposes the window when the method exits.
        /// </summary>
        public static int GeneratePort(ConnectionEngine engine = null, int[] excludedPorts = null)
        {
            int generatedPort = -1;
            engine ??= EngineCurrencyManager.CurrentUIEngine;
            using var window = new PortGeneratorWindow(excludedPorts);
            if (window.Run() == (int)ResponseType.Accept)
            { 
                generatedPort = window.SelectedPort;
            }
            
            return generatedPort;
        }

        /// <summary>
        /// Result null gives the generic denial text. A successful result gives null, meaning
        /// nothing to report. The three department and private-vault errors have fixed texts. Any
        /// other error picks a text by save mode: Add, Delete, and Edit for every other mode.
        /// </summary>
        public static string GetAccessDeniedMessage(CanSaveResult result, bool includeMissingGroups = true)
        {
            if (result == null)
            {
                return MsgResources.ShowAccessDenied;
            }

            if (result.Result)
            {
                return null;
            }

            string message;
            switch (result.Error)
            {
                case CanSaveResult.ValidationError.DifferentDepartment:
                    message = MsgResources.AddingEntryToADifferentDepartmentIsNotAllowed;
                    break;
                case CanSaveResult.ValidationError.DifferentDepartment_Strict:
                    message = MsgResources.ShowAccessDeniedInRoot;
                    break;
                case CanSaveResult.ValidationError.PrivateVault:
                    message = MsgResources.AddingEntryIsNotAllowedInThisGroup;
                    break;
                default:
                    switch (result.Mode)
                    {
                        case SaveMode.Add:
                            message = MsgResources.ShowAccessDeniedAdd;
                            break;
                        case SaveMode.Delete:
                            message = MsgResources.ShowAccessDeniedDelete;
                            break;
                        default:
                            message = MsgResources.ShowAccessDeniedEdit;
                            break;
                    }

                    // Only the Empty error adds the user-security hint, after a blank line and
                    // followed by CRLF. For example, Delete with Empty gives the delete text, a
                    // blank line, the hint and a trailing line break.
                    if (result.Error == CanSaveResult.ValidationError.Empty)
                    {
                        message = message + "\r\n\r\n" + MsgResources.YouDontHaveTheRightInUserSecurity + "\r\n";
                    }
                    break;
            }

            // A denied group name is appended on its own line for every error kind. With
            // DeniedGroupName "Servers" the last line is the formatted group message naming
            // Servers.
            if (!string.IsNullOrEmpty(result.DeniedGroupName))
            {
                message = message + "\r\n" + string.Format(MsgResources.UnableToSaveInGroup, result.DeniedGroupName);
            }

            return message;
        }

        /// <summary>
        /// All work runs through ThreadManager.Invoke so GTK is touched from the UI thread. The
        /// status notification is removed before the window is hidden and disposed. Clearing the
        /// field lets the next ShowWaitProgress open a new window. With no window open, the call
        /// does nothing.
        /// </summary>
        public static void HideWaitProgress()
        {
            ThreadManager.Invoke(() =>
            {
                if (waitProgressWindow == null)
                {
                    return;
                }

                RemoveStatusNotification(waitProgressNotificationContextID, waitProgressNotificationID);
                    
                waitProgressWindow.Hide();
                waitProgressWindow.Dispose();
                waitProgressWindow = null;
            });
        }

        /// <summary>
        /// The mode argument is not read; this overload behaves exactly like the parameterless one.
        /// </summary>
        public static void HideWaitProgress(WaitProgressMode progressMode)
        {
            HideWaitProgress();
        }

        public static void LoadRootDashboardOverView()
        {
            DashboardSecondaryView.LoadRootOverview(true);
        }

        /// <summary>
        /// Only acts when the main form is a MainWindow. A withdrawn window is shown first, then
        /// presented. The maximized state is then toggled, so calling this on a maximized window
        /// restores it to normal size.
        /// </summary>
        public static void MaximizeApplication()
        {
            if (!(FrmMain is MainWindow mainWindow))
            {
                return;
            }

            if (mainWindow.GetMainWindow().State.HasFlag(Gdk.WindowState.Withdrawn))
            {
                mainWindow.Show();
            }

            mainWindow.Present();
            if (mainWindow.Window.State.HasFlag(Gdk.WindowState.Maximized))
            {
                mainWindow.Unmaximize();
            }
            else
            {
                mainWindow.Maximize();
            }
        }

        /// <summary>
        /// Same as RefreshView(false): refresh without an online check.
        /// </summary>
        public static void RefreshView()
        {
            RefreshView(false);
        }

        /// <summary>
        /// Drops the refresh when there is no main form or an update batch is open. Nothing is
        /// queued; inside a batch the refresh comes from the EndUpdate that brings the counter back
        /// to zero.
        /// </summary>
        public static void RefreshView(bool checkOnline)
        {
            if (FrmMain == null)
            {
                return;
            }

            if (beginUpdateCount > 0)
            {
                return;
            }
            
            FrmMain.RefreshView(checkOnline);
        }

        /// <summary>
        /// Does nothing when no advanced search window is open.
        /// </summary>
        public static void ResetAdvancedSearchCombobox()
        {
           AdvancedSearchWindow?.ResetCombobox();
        }

        /// <summary>
        /// Any response other than Ok gives an empty string rather than null, so callers test for
        /// emptiness. The finally block disposes the window on both paths.
        /// </summary>
        public static string SelectDaldevelHubBusinessUrl(string[] urls)
        {
            var window = new SelectDaldevelHubBusinessUrlWindow(urls);
            try
            { 
                var  result = window.Run();
                if (result != (int)ResponseType.Ok)
                {
                    return string.Empty;
                }
                
                return window.SelectedHub;
            }
            finally
            {
                window.Dispose();
            }
        }
        

        /// <summary>
        /// Returns null for any response other than Ok. Otherwise it returns the session picked in
        /// the window, and the window is disposed in the finally block.
        /// </summary>
        public static Connection SelectSessionGlobal()
        {
            var window = new SelectSessionGlobalWindow();
            try
            { 
                var  result = window.Run();
                if (result != (int)ResponseType.Ok)
                {
                    return null;
                }
                
                return window.SelectedSession;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The response is ignored. Dispose runs after Run returns normally, but not in a finally
        /// block.
        /// </summary>
        public static void ShowAbout()
        {
            var window = new AboutWindow();
            window.Run();
            window.Dispose();
        }
        
        /// <summary>
        /// Returns true only for response -5, GTK's Ok. The window is disposed before the result is
        /// compared.
        /// </summary>
        public static bool ShowBeforeConnectionPromptMessage(ConnectionEvents connectionEvents)
        {
            var window = new BeforeConnectionPromptMessageWindow(connectionEvents);
            var dialogResult = window.Run();
            window.Dispose();
            return dialogResult == -5;
        }
        
        /// <summary>
        /// Any response except -5 (GTK's Ok) gives a canceled result with a null Variable. On Ok
        /// the text typed in the window is returned as Variable.
        /// </summary>
        public static IBeforeConnectionPromptResult PromptBeforeConnectionMessageWithVariable(ConnectionEvents connectionEvents, EventMessagePromptMode prompt)
        {
            var window = new BeforeConnectionPromptMessageWindow(connectionEvents, prompt);
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != -5)
                {
                    return new BeforeConnectionPromptResult() { Canceled = true };
                }

                return new BeforeConnectionPromptResult() { Canceled = false, Variable = window.PromptInput };
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Builds the denial text with GetAccessDeniedMessage and shows it as an error. A
        /// successful result therefore shows an error dialog with a null message.
        /// </summary>
        public static void ShowAccessDenied(CanSaveResult result)
        {
            ShowErrorMessage(GetAccessDeniedMessage(result));
        }

        /// <summary>
        /// Maps three GTK buttons onto WinForms results: Accept to Yes, Reject to No, Cancel to
        /// Cancel. Closing the window any other way gives DialogResult.None, which callers must
        /// handle apart from Cancel.
        /// </summary>
        public static DialogResult ShowAddEntryAsChild(Connection connection)
        {
            using var window = new AddEntryAsChildWindow(connection);
            switch (window.Run())
            {
                case (int) ResponseType.Cancel:
                    return DialogResult.Cancel;
                case (int) ResponseType.Accept:
                    return DialogResult.Yes;
                case (int) ResponseType.Reject:
                    return DialogResult.No;
                default:
                    return DialogResult.None;
            }
        }
        
        /// <summary>
        /// When called off the main thread, the method calls itself again on the main thread
        /// through InvokeAndReturn and returns that result. Only the Cancel response gives
        /// DialogResult.Cancel; every other response, including closing the window, counts as OK.
        /// </summary>
        public static DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() =>
                {
                    return ShowCancellableWaitProgress(message, action, cancelAction);
                });
            }
            
            var window = new CancellableWaitProgressWindow(message, action, cancelAction);
            try
            {
                return window.Run() == (int) ResponseType.Cancel ? DialogResult.Cancel : DialogResult.OK;
            }
            finally
            {
                window.Dispose();
            }
        }

        public static void ShowConnections()
        {
        }

        /// <summary>
        /// The session argument is replaced whenever the connection has a name. The group is added
        /// in parentheses when present: name "Web01" in group "Prod" gives "Web01 (Prod)". With an
        /// empty name, the caller's session text is kept. connection is dereferenced, so it must
        /// not be null.
        /// </summary>
        public static bool ShowConnectionAlreadyOpenedConfirmation(ConnectionEngine engine, Connection connection, string userName,
            string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session)
        {
            if (!string.IsNullOrEmpty(connection.Name))
            {
                session = connection.Name;
                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    session = session + " (" + connection.GroupMain + ")";
                }
            }
            
            var window = new AlreadyOpenedConfirmationWindow(connection)
            {
                UserName = userName,
                DatabaseUsername = databaseUsername,
                ConnectionUser = connectionUser,
                MachineName = computerName,
                OpenedSince = openedSince,
                Comment = comment,
                Session = session,
            };

            // Returns true only for Ok. The window is disposed in the finally block.
            try
            {
                return window.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Re-enters itself on the main thread when needed. Non-empty informative text is joined to
        /// the message after a blank line. The splash screen is hidden before the dialog opens. The
        /// return value is always false.
        /// </summary>
        public static bool ShowErrorMessage(string message, string informativeText = null, IWindow inWindow = null, bool showSendToSupport = false)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() =>
                {
                    return ShowErrorMessage(message, informativeText, inWindow);
                });
            }
            
            string fullMessage = message;
            if (!string.IsNullOrEmpty(informativeText))
            {
                fullMessage = message + "\n\n" + informativeText;
            }
            
            SplashScreenManager.HideSplashScreen();
            UIManager.ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Red, ImageEffect.None), fullMessage, UIResources.butOk);
            return false;
        }

        /// <summary>
        /// Shows the localized expired-subscription text as an error and returns false.
        /// </summary>
        public static bool ShowExpiredSubscriptionMessage()
        {
            return ShowErrorMessage(MsgResources.TheCurrentSubscriptionIsExpired);
        }

        /// <summary>
        /// Ok returns the typed master key. Cancel returns a canceled result with a null key. Any
        /// other response, such as closing the window, returns a canceled result with an empty key.
        /// The title argument is not passed to the window.
        /// </summary>
        public static IXmlMasterKeyResult ShowXmlDataSourceMasterKey(string title = null)
        {
            using (var window = new AskMasterKeyWindow())
            {
                var result = window.Run();
                switch (result) 
                {
                    case (int) ResponseType.Cancel:
                        return new XmlMasterKeyResult() { Canceled = true};
                    case (int) ResponseType.Ok: 
                        return new XmlMasterKeyResult() { Canceled = false, MasterKey = window.MasterKey };
                    default:
                        return new XmlMasterKeyResult() { Canceled = true, MasterKey = string.Empty };
                }
            }
        }

        /// <summary>
        /// The token is read after Run whatever the response, and before the window is disposed. A
        /// dismissed dialog returns whatever Token holds at that point.
        /// </summary>
        public static string ShowDropboxAuthenticator(string appKey)
        {
            var window = new DropboxValidationView(appKey);
            window.Run();

            var token = window.Token;
            window.Dispose();
            return token;
        }
        
        /// <summary>
        /// Only Ok yields the private key bytes; every other response gives a canceled result with
        /// null bytes. The view is disposed in the finally block.
        /// </summary>
        public static IHubOfflinePasswordResult ShowHubOfflinePassword(EncryptionContext lucidEncryptionContext)
        {
            var view = new HubOfflinePasswordView(lucidEncryptionContext);
            try
            {
                var dialogResult = view.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return new HubOfflinePasswordResult(){Canceled = true};
                }

                return new HubOfflinePasswordResult() { Canceled = false, PrivateKeyBytes = view.PrivateKeyBytes};
            }
            finally
            {
                view.Dispose();
            }
        }
        
        /// <summary>
        /// Yes means a sub-connection of the named entry, No means a new entry, Cancel means
        /// neither. The connection's name is expanded against the given engine for the prompt text.
        /// </summary>
        public static DialogResult ShowItemTypeSelection(ConnectionEngine engine, Connection connection)
        {
            return ShowYesNoCancelMessage(Kernel.ApplicationService.Descriptor.ApplicationLarge, string.Format(MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, connection.GetNameExpanded(engine)), UIResources.butNewSubConnection, UIResources.butNewEntry, UIResources.lblCancel);
        }

        public static ILogOpenConnectionComment ShowLogOpenConnectionComment(string connectionName, bool isRequired,
            bool isRequiredTicket, bool isOpenCredentialComment = false)
        {
            return new LogOpenConnectionComment { Canceled = false, Message = string.Empty, TicketNumber = string.Empty };
        }

        /// <summary>
        /// Re-enters itself on the main thread when needed, hides the splash screen and shows an
        /// information dialog with one OK button. The return value is always false.
        /// </summary>
        public static bool ShowMessage(string message)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() =>
                {
                    return ShowMessage(message);
                });
            }
            
            SplashScreenManager.HideSplashScreen();
            UIManager.ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.Information, ImagePaletteType.Blue, ImageEffect.None), message, UIResources.butOk);
            return false;
        }

        /// <summary>
        /// The splash screen is hidden first. The dialog's response is ignored and the window is
        /// disposed by the using block.
        /// </summary>
        public static void ShowSecureMessage(DataSourceMessage message, ConnectionEngine engine, bool isOnBoarding = false)
        {
            SplashScreenManager.HideSplashScreen();

            using (var window = new SecureMessageWindow(engine,message, isOnBoarding))
            {
                window.Run();
            }

        }

        /// <summary>
        /// Shows the exception in a detail window and always returns false. showSendToSupport is
        /// not read.
        /// </summary>
        public static bool ShowErrorDetailMessage(Exception exception, bool showSendToSupport = false)
        {
            using (var window = new ErrorDetailWindow(exception))
            {
                window.Run();
                return false;
            }
        }

        /// <summary>
        /// Returns the window's Result after Run whatever the response. The window is disposed in
        /// the finally block.
        /// </summary>
        public static FileExistsResult ShowFileExists(string filename, params FileExistsResult[] exclude)
        {
            var window = new FileExistsWindow(filename, exclude);
            try
            {
                window.Run();
                return window.Result;
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>Picks one of the entries in the current UI engine.</summary>
        public static Connection ShowSelectEntry(Connection[] connections, bool disableLoadSubConnectionInTreeView = false, string title = null)
        {
            // A null title becomes "", which the target overload treats as no title, so the window
            // keeps its default header. disableLoadSubConnectionInTreeView is not forwarded.
            return ShowSelectEntry(EngineCurrencyManager.CurrentUIEngine, connections, title ?? "");
        }

        /// <summary>
        /// The header title and image are replaced only when given. The connection list is loaded
        /// before Run so it is visible when the dialog opens. Any response other than Ok returns
        /// null.
        /// </summary>
        public static Connection ShowSelectEntry(ConnectionEngine engine, Connection[] connections, string title = "", Image image = null, ConnectionContent connectionContent = ConnectionContent.ExternalCredentialList)
        {
            using (var window = new SelectEntryWindow(connectionContent))
            {
                if (!string.IsNullOrEmpty(title))
                {
                    window.HeaderTitle = title;
                }

                if (image != null)
                {
                    window.HeaderImage = image.ToPixbuf();
                }
                
                window.LoadConnectionList(connections);

                var response = window.Run();
                if (response != (int) ResponseType.Ok)
                {
                    return null;
                }

                return window.SelectedConnection;
            }
        }

        /// <summary>
        /// A null engine falls back to the current UI engine. Any response other than Ok returns
        /// null; otherwise the chosen report descriptor is returned.
        /// </summary>
        public static ReportDescriptor ShowSelectReport(ConnectionEngine engine)
        {
            engine ??= EngineCurrencyManager.CurrentUIEngine;
            var window = new ReportListWindow(engine);
            try
            {
                var response = window.Run();
                if (response != (int) ResponseType.Ok)
                {
                    return null;
                }
                
                return window.ReportDescriptor;
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// The selection is read before Dispose because the window cannot be queried afterwards. It
        /// returns -1 unless Apply was pressed with a row selected. The DisplayNo column is
        /// one-based and the result zero-based: a row with DisplayNo "2" returns 1. Convert.ToInt32
        /// throws if the column text is not a number.
        /// </summary>
        public static int ShowSelectScreenDisplay(DataTable table)
        {
            var window = new DisplaySelectionWindow(table);
            var result = window.Run();
            var display = window.SelectedDisplay;
            window.Dispose();

            if (result != (int)ResponseType.Apply || display == null)
            {
                return -1;
            }
            return Convert.ToInt32(display["DisplayNo"].ToString()) - 1;
        }

        /// <summary>
        /// The same window as ShowCertificateFiles, opened with true as its third argument. An
        /// empty string means no thumbprint was chosen; otherwise the chosen certificate's
        /// thumbprint is returned.
        /// </summary>
        public static string ShowSelectCertificate(StoreName storeName = StoreName.My, StoreLocation storeLocation = StoreLocation.CurrentUser)
        {
            var window = new SelectCertificateThumbprintWindow(storeName, storeLocation, true);
            try
            {
                return window.Run() == (int) ResponseType.Ok ? window.Thumbprint : string.Empty;
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// Opens the certificate window with false as its third argument and ignores its response.
        /// </summary>
        public static void ShowCertificateFiles(StoreName storeName = StoreName.My, StoreLocation storeLocation = StoreLocation.CurrentUser)
        { 
            var window = new SelectCertificateThumbprintWindow(storeName, storeLocation, false);
            window.Run();
            window.Dispose();
        }
        
        /// <summary>
        /// Run is outside the try block, so the finally that disposes the window only covers
        /// reading DontShowAgain. The checkbox state is returned whichever button closed the
        /// dialog.
        /// </summary>
        public static bool ShowSystemMessage(string message)
        {
            var window = new SystemMessageWindow(message);
            window.Run();
            try
            {
                return window.DontShowAgain;
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// Button 0 (Yes) gives Yes and every other response gives No. The don't-ask-again checkbox
        /// state is returned in both cases, so callers can store it even for No.
        /// </summary>
        public static (bool, DialogResult) ShowDontAskAgainYesNoQuestion(string message)
        {
            using (var win = new DontAskAgainActionsMessageDialog(ImageResources.GetSvgLargeImage(SvgNames.Information, ImagePaletteType.Blue, ImageEffect.None), message, false, new string[] {UIResources.lblYes, UIResources.lblNo}))
            {
                var result = win.Run();
                return (win.DontAskAgainChecked, result == 0 ? DialogResult.Yes : DialogResult.No);
            }
        }
        

        /// <summary>
        /// The flag is raised for the whole time the dialog is open. Results 0, 1 and 2 map to OK,
        /// Yes and No; anything else, for example closing the window, maps to Cancel.
        /// </summary>
        public static DialogResult ShowCertificatePrompt(X509Certificate2 cert, X509Chain chain = null)
        {
            IsPromptingForCertificateAction = true;
            using (var win = new ValidateCertificateWindow(cert, chain))
            {
                var result = win.Run();

                DialogResult dialogResult = result switch
                {
                    0 => DialogResult.OK,
                    1 => DialogResult.Yes,
                    2 => DialogResult.No,
                    _ => DialogResult.Cancel
                };

                IsPromptingForCertificateAction = false;
                
                return dialogResult;
            }
        }

        /// <summary>
        /// Only the first certificate of the collection is shown, so the collection must hold at
        /// least one. Results map the same way as in the single-certificate overload.
        /// </summary>
        public static DialogResult ShowCertificatePrompt(X509Certificate2Collection certificate2Collection, X509Chain chain)
        {
            using (var win = new ValidateCertificateWindow(certificate2Collection[0], chain))
            {
                var result = win.Run();

                DialogResult dialogResult = result switch
                {
                    0 => DialogResult.OK,
                    1 => DialogResult.Yes,
                    2 => DialogResult.No,
                    _ => DialogResult.Cancel
                };

                return dialogResult;
            }
        }

        /// <summary>
        /// Shows a warning icon with a single OK button. Unlike ShowErrorMessage it neither hides
        /// the splash screen nor switches to the main thread.
        /// </summary>
        public static void ShowValidationMessage(string message)
        {
            UIManager.ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Yellow, ImageEffect.None), message, UIResources.butOk);
        }

        /// <summary>
        /// The focus moves to the control after the error dialog closes, so the user lands on the
        /// field to correct.
        /// </summary>
        public static void ShowValidationErrorMessage(string message, Gtk.Widget control)
        {
            ShowErrorMessage(message);
            if (control != null)
            {
                control.IsFocus = true;
            }
        }

        /// <summary>
        /// The password is read before Dispose. Any response other than Ok returns null.
        /// </summary>
        public static string ShowVaultLogin(string vaultName, Image vaultImage)
        {
            var window = new VaultLoginView(vaultName, vaultImage);
            var response = (ResponseType) window.Run();
            var password = window.Password;
            window.Dispose();

            return response != ResponseType.Ok ? null :  password;
        }

        /// <summary>
        /// Cancel is always added as the last button, and picking it returns (Cancel, -1). For
        /// example, buttons "A" and "B" become "A", "B", Cancel; index 1 returns (OK, 1) and index
        /// 2 returns (Cancel, -1).
        /// </summary>
        public static (DialogResult, int) ShowGenericCommandLinkPrompt(Daldevel.Drawing.Image icon, string message, params string[] buttons)
        {
            Array.Resize(ref buttons, buttons.Length + 1); ;
            buttons[^1] = UIResources.lblCancel;
            
            var selectedIndex = UIManager.ShowActionsMessageWithInformativeText(icon, message, string.Empty, true, buttons);

            return selectedIndex != buttons.Length-1 ? (DialogResult.OK, selectedIndex) : (DialogResult.Cancel, -1);
        }

        /// <summary>
        /// The Learn More button opens the help URL through its click callback. Only result 0 (Yes)
        /// gives Yes; every other result gives No.
        /// </summary>
        public static DialogResult ShowHelpYesNoMessage(string message, string helpUrl)
        {
            using var actionsMessageDialog = new ActionsMessageDialog(ImageResources.GetSvgLargeImage(SvgNames.Information, ImagePaletteType.Blue, ImageEffect.None),
                message, (UIResources.lblYes, null), (UIResources.lblNo, null), (UIResources.lblLearnMore, (_, _) => { WebBrowserManager.OpenExternal(helpUrl); }));
            return actionsMessageDialog.Run() == 0 ? DialogResult.Yes : DialogResult.No;
        }

        /// <summary>
        /// Result 0, the first button, gives true; every other result, including closing the
        /// dialog, gives false. The splash screen is hidden first.
        /// </summary>
        public static bool ShowYesNoQuestionMessage(Daldevel.Drawing.Image image, string message, string yesText, string noText)
        {
            SplashScreenManager.HideSplashScreen();
            switch (UIManager.ShowActionsMessage(image.ToPixbuf(), message, yesText, noText))
            {
                case 0:
                    return true;
                case 1:
                    return false;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Uses a help icon with the localized Yes and No labels. Result 0 gives true; every other
        /// result gives false.
        /// </summary>
        public static bool ShowYesNoQuestionMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();
            switch (UIManager.ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.Help, ImagePaletteType.Blue, ImageEffect.None), message, UIResources.lblYes, UIResources.lblNo))
            {
                case 0:
                    return true;
                case 1:
                    return false;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Passes a null image and the standard Yes, No and Cancel labels to the full overload.
        /// </summary>
        public static DialogResult ShowYesNoCancelMessage(string message)
        {
            return ShowYesNoCancelMessage(null, message, UIResources.lblYes, UIResources.lblNo, UIResources.lblCancel);
        }

        /// <summary>
        /// Button 0 gives Yes and button 1 gives No. Any other index, including closing the dialog,
        /// gives Cancel.
        /// </summary>
        public static DialogResult ShowYesNoCancelMessage(Image image, string message, string yesButtonText, string noButtonText, string cancelButtonText,
            string informativeText = null)
        {
            switch (UIManager.ShowActionsMessageWithInformativeText(image, message, informativeText, yesButtonText, noButtonText, cancelButtonText))
            {
                case 0:
                    return DialogResult.Yes;
                case 1:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Shows a yes/no question with a warning icon and turns the bool answer into Yes or No.
        /// </summary>
        public static DialogResult ShowYesNoWarningMessage(string message)
        {
            if (!ShowYesNoQuestionMessage(ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Yellow, ImageEffect.None), message, UIResources.lblYes, UIResources.lblNo))
            {
                return DialogResult.No;
            }

            return DialogResult.Yes;
        }

        /// <summary>
        /// Runs on the UI thread through ThreadManager.Invoke. Nothing happens while the splash
        /// screen is visible or while a wait window is already open, so a second call's message is
        /// never shown. The status-bar notification is pushed first so HideWaitProgress can remove
        /// it. DoEvents lets the new window paint before the callback returns.
        /// </summary>
        public static void ShowWaitProgress(string message, Window parent = null)
        {
            ThreadManager.Invoke(() =>
            {
                if (SplashScreenManager.IsSplashScreenVisible)
                {
                    return;
                }

                if (waitProgressWindow != null)
                {
                    return;
                }
                
                (waitProgressNotificationContextID, waitProgressNotificationID) = PushStatusNotification(message);
                
                waitProgressWindow = new WaitProgressWindow(message, parent);
                waitProgressWindow.Show();
                waitProgressWindow.GrabFocus();                
                ApplicationManager.DoEvents();
            });
        }

        /// <summary>
        /// Forwards to the main form, which must be set. The returned pair must be handed back to
        /// RemoveStatusNotification to clear the message.
        /// </summary>
        public static (uint contextID, uint notificationID) PushStatusNotification(string message)
        {
            return FrmMain.PushStatusMessage(message);
        }
        
        /// <summary>
        /// Removes the status message pushed under this context and notification pair; needs the
        /// main form to be set.
        /// </summary>
        public static void RemoveStatusNotification(uint contextID, uint notificationID)
        {
            FrmMain.RemoveStatusMessage(contextID, notificationID);
        }

        /// <summary>
        /// The custom message replaces the window's text only when it contains more than
        /// whitespace. The response is ignored.
        /// </summary>
        public static void ShowWaitingForVPN(int waitTime, string customMessage)
        {
            var window = new WaitingForVPNWindow(waitTime);
            if (!string.IsNullOrWhiteSpace(customMessage))
            {
                window.CustomMessage = customMessage;
            }

            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// Result 0, the OK button, gives OK; any other result gives Cancel. The splash screen is
        /// hidden first.
        /// </summary>
        public static DialogResult ShowOkCancelWarningMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();
            if (UIManager.ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.Information, ImagePaletteType.Blue, ImageEffect.None), message, UIResources.butOk, UIResources.lblCancel) != 0)
            {
                return DialogResult.Cancel;
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Shows a help icon with OK and Cancel labels; true means OK was chosen.
        /// </summary>
        public static bool ShowOkCancelConfirmationMessage(string message)
        {
            return ShowYesNoQuestionMessage(ImageResources.GetSvgLargeImage(SvgNames.Help, ImagePaletteType.Blue, ImageEffect.None), message, UIResources.butOk, UIResources.lblCancel); 
        }


        /// <summary>
        /// Only Ok gives a result with data; both Passphrase and Key hold the typed passphrase. The
        /// using block disposes the window.
        /// </summary>
        public static ISharePasswordResult ShowPrivateKeyPassphrase(string parametersKeyData, string interactiveHost)
        {
            using (var window = new PrivateKeyPassphraseWindow(parametersKeyData, interactiveHost))
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return new SharePasswordResult() { Canceled = true };
                }

                return new SharePasswordResult() { Canceled = false, Passphrase = window.Passphrase, Key = window.Passphrase};
            }
        }

        /// <summary>
        /// Response -5 (GTK's Ok) gives OK and every other response Cancel. The window's parameter
        /// values are returned with either result, so callers must check the DialogResult before
        /// using them.
        /// </summary>
        public static (DialogResult, string[]) ShowPromptCmdParameter(CustomParameters customParameters)
        {
            var window = new CustomParametersWindow(customParameters);
            try
            {
                var dialogResult = window.Run();
                var result = dialogResult switch
                             {
                                 -5 => DialogResult.OK,
                                 _ => DialogResult.Cancel,
                             };

                return (result, window.ParameterValues);
            }
            finally
            {
                window.Dispose();
            }
        }

        public static bool ShowWarningMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();
            UIManager.ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Yellow, ImageEffect.None), message, UIResources.butOk);
            return false;
        }

        /// <summary>
        /// The action passed to the wait dialog loops, pumping UI events, until the token is
        /// canceled. The dialog's cancel callback cancels the source. If the token does not belong
        /// to that source, only an outside cancel ends the loop.
        /// </summary>
        public static void ShowProxyPreAuthenticationWaitingPanel(CancellationTokenSource cancellationTokenSource,
            CancellationToken cancellationToken)
        {
            ShowCancellableWaitProgress(MsgResources.WaitingForProxyPreAuthentication, () =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    ApplicationManager.DoEvents();
                }
            }, cancellationTokenSource.Cancel);
        }

        /// <summary>
        /// The buttons are in-app (index 0), email (1, with a null label when email is disabled)
        /// and shareable link (2), with Cancel added as 3. SelectedResult carries the index, or -1
        /// when Cancel was chosen; the DialogResult is discarded.
        /// </summary>
        public static IDaldevelSendResult ShowDaldevelSend(bool sendByEmailEnabled)
        {
            var (r, i) = ShowGenericCommandLinkPrompt(
                ImageResources.GetSectionImage(SvgNames.DaldevelSend, ImageEffect.None),
                StaticResources.DaldevelSend,
                UIResources.lblSendInApp,
                sendByEmailEnabled ? UIResources.gbDaldevelSendEmail : null,
                UIResources.gbDaldevelSendShareableLink
            );

            return new DaldevelSendResult() { SelectedResult = i };
        }

        /// <summary>
        /// The response is ignored, and the window is destroyed rather than disposed.
        /// </summary>
        public static void ShowKeyAgentManager()
        {
            var window = new KeyAgentWindow();
            window.Run();
            window.Destroy();
        }

        /// <summary>
        /// Returns the generated private key text only for Ok and null otherwise. The window is
        /// destroyed afterwards.
        /// </summary>
        public static string ShowSSHKeyGenerator(Connection connection = null)
        {
            var window = new SSHKeyGeneratorWindow(connection);
            string result = null;
            if (window.Run() == (int)ResponseType.Ok)
            {
                result = window.PrivateKeyText;
            }

            window.Destroy();
            return result;

        }

        /// <summary>
        /// Zero or negative values return at once, and values under 1000 sleep once. Longer waits
        /// sleep whole seconds and stop early when the application starts closing, checked after
        /// each second. The part below a full second is not slept: 2500 gives two one-second steps.
        /// The calling thread is blocked and no events are pumped.
        /// </summary>
        public static void Sleep(int sleepTime)
        {
            if (sleepTime <= 0)
            {
                return;
            }

            if (sleepTime < 1000)
            {
                Thread.Sleep(sleepTime);
            }
            else
            {
                var cnt = sleepTime / 1000;

                for (var i = 0; i < cnt; i++)
                {
                    Thread.Sleep(1000);
                    if (ApplicationManager.IsClosing)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The window starts with the info's account name, and the QR code is rendered before Run.
        /// Only Accept changes info; on any other response info is left as it was. Reset runs
        /// before any field is written.
        /// </summary>
        public static bool ConfigureGoogleAuthenticator(TwoFactorInfo info, bool canConfigureLater)
        {
            var window = new GoogleAuthenticatorFactorWindow(canConfigureLater) { AccountName = info.AccountName};
            window.SetQRCodeImage();
            var response = window.Run();
            if (response != (int)ResponseType.Accept)
            {
                window.Dispose();
                return false;
            }

            info.Reset();
            info.AccountName = window.AccountName;
            // Configure-later marks the info as pre-configured without storing a key. Otherwise
            // the raw key is stored and the info is marked configured. Either way the
            // authentication type becomes Google.
            if (window.CanConfigureLater)
            {
                info.IsPreConfigured = true;
                info.IsConfigured = false;
            }
            else
            {
                info.Key = window.RawKey;
                info.IsConfigured = true;
                info.IsPreConfigured = false;
            }
            info.AuthenticationType = TwoFactorAuthenticationType.Google;
            window.Dispose();
            return true;
        }

        /// <summary>
        /// Unlike ConfigureGoogleAuthenticator, this does not call Reset, does not change
        /// IsPreConfigured, and only overwrites the account name, key, type and configured flag.
        /// The account name is prefilled only when one is passed.
        /// </summary>
        public static bool ConfigureGoogleAuthenticatorPreconfigured(TwoFactorInfo userTwoFactorInfo, string accountName = null)
        {

            var window = new GoogleAuthenticatorFactorWindow(false);
            if (accountName != null)
            {
                window.AccountName = accountName;
            }
            window.SetQRCodeImage();
            var response = window.Run();
            if (response != (int)ResponseType.Accept)
            {
                window.Dispose();
                return false;
            }
            userTwoFactorInfo.AccountName = window.AccountName;
            userTwoFactorInfo.Key = window.RawKey;
            userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.Google;
            userTwoFactorInfo.IsConfigured = true;
            window.Dispose();
            return true;
        }

        /// <summary>
        /// The window is prefilled with the current key. Only Accept changes info, and then Reset
        /// runs before the configure-later or configured branch sets the key and flags.
        /// </summary>
        public static bool ConfigureYubikey(TwoFactorInfo info, bool canConfigureLater)
        {
            var window = new YubikeyFactorWindow(canConfigureLater) { Yubikey = info.Key};
            var response = window.Run();
            if (response != (int)ResponseType.Accept)
            {
                window.Dispose();
                return false;
            }

            info.Reset();
            if (window.CanConfigureLater)
            {
                info.IsPreConfigured = true;
                info.IsConfigured = false;
            }
            else
            {
                info.Key = window.Yubikey;
                info.IsConfigured = true;
                info.IsPreConfigured = false;
            }

            info.AuthenticationType = TwoFactorAuthenticationType.Yubikey;
            window.Dispose();
            return true;
        }

        /// <summary>
        /// Writes the key, configured flag and type without calling Reset, and only when the window
        /// closes with Accept.
        /// </summary>
        public static bool ConfigureYubikeyPreconfigured(TwoFactorInfo userTwoFactorInfo)
        {
            var window = new YubikeyFactorWindow();
            var response = window.Run();
            if (response != (int)ResponseType.Accept)
            {
                window.Dispose();
                return false;
            }

            userTwoFactorInfo.Key = window.Yubikey;
            userTwoFactorInfo.IsConfigured = true;
            userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.Yubikey;
            window.Dispose();
            return true;
        }
        
        /// <summary>
        /// The account name is copied from the Duo username into info before the dialog opens, so
        /// info changes even when the user cancels. Success here is Ok rather than the Accept used
        /// by the Google and Yubikey methods. The window is disposed in the finally block.
        /// </summary>
        public static bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater,TwoFactorUsageMode twoFactorUsageMode)
        {
            var window = new DuoConfigurationWindow(canConfigureLater, info, twoFactorUsageMode);
            info.AccountName = info.DuoUsername;
            window.AccountName = info.AccountName;
            try
            {
                var response = window.Run();

                if (response != (int) ResponseType.Ok)
                {
                    return false;
                }

                info.Reset();
                info.AccountName = window.AccountName;
        
                if (window.CanConfigureLater)
                {
                    info.IsPreConfigured = true;
                    info.IsConfigured = false;
                }
                else
                {
                    info.Key = window.Key;
                    info.IsPreConfigured = false;
                    info.IsConfigured = true;
                }
        
                info.AuthenticationType = TwoFactorAuthenticationType.Duo;

                return true;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Only maps the response: Ok to OK, Reject to Retry, anything else to Cancel.
        /// twoFactorInfo is handed to the window but not changed here.
        /// </summary>
        public static DialogResult ConfigureDuo(TwoFactorInfo twoFactorInfo, TwoFactorUsageMode twoFactorUsageMode,
            bool enrollOnlyMode)
        {
            var window = new DuoConfigurationWindow(twoFactorInfo, twoFactorUsageMode, enrollOnlyMode);
            window.AccountName = twoFactorInfo.DuoUsername;

            try
            {
                var response = window.Run();

                switch (response)
                {
                    case (int)ResponseType.Ok:
                        return DialogResult.OK;
                    case (int)ResponseType.Reject:
                        return DialogResult.Retry; // Return to 2FA selection window
                    default:
                        return DialogResult.Cancel;
                }
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Null means the dialog was canceled. NullToEmpty turns a missing group into an empty
        /// string, so a successful pick is never null. The title is set after the list is loaded.
        /// </summary>
        public static string SelectGroup(ConnectionEngine engine, string title, string group, Connection[] connections, 
            bool showSessionGroupOnly, bool showCredentialGroupOnly, bool showCurrentGroupButton, ConnectionViewMode viewMode)
        {
            using (var window = new SelectGroupWindow(engine, false, false, false, true))
            {
                window.LoadConnectionList(group, connections, showSessionGroupOnly, showCredentialGroupOnly, showCurrentGroupButton, viewMode);
                window.Title = title;

                var response = window.Run();
                if (response != (int)ResponseType.Ok)
                {
                    return null;
                }

                return window.CurrentGroup.NullToEmpty();
            }
        }

        /// <summary>
        /// The icon follows the message box icon: error and warning use large red and yellow icons,
        /// information and question use section images, and any other value uses the application's
        /// large image. The splash screen is hidden first.
        /// </summary>
        public static bool ShowConfirmationMessage(string message, bool defaultYesButton = false ,MessageBoxIcon messageBoxIcon = MessageBoxIcon.Information)
        {
            SplashScreenManager.HideSplashScreen();
            
            Image icon = messageBoxIcon switch
                         {
                             MessageBoxIcon.Error => ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Red,
                                 ImageEffect.None),
                             MessageBoxIcon.Information => ImageResources.GetSectionImage(SvgNames.Information,
                                 ImageEffect.None),
                             MessageBoxIcon.Question => ImageResources.GetSectionImage(SvgNames.Help, ImageEffect.None),
                             MessageBoxIcon.Warning => ImageResources.GetSvgLargeImage(SvgNames.Warning,
                                 ImagePaletteType.Yellow, ImageEffect.None),
                             _ => ImageManager.ApplicationLarge,
                         };
            
            return ShowYesNoQuestionMessage(icon, message, UIResources.lblYes, UIResources.lblNo); 
        }
        
        /// <summary>
        /// Only Ok returns the code the user typed, placed in both Key and Passphrase, together
        /// with the trust-this-device choice. The window is disposed in the finally block.
        /// </summary>
        public static ISharePasswordResult ShowGoogleAuthenticatorLogin(string account)
        {
            var window = new  GoogleAuthenticatorLoginWindow()
            {
                Account = account
            };
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return new SharePasswordResult() { Canceled = true};
                }
                
                return new SharePasswordResult() { Canceled = false, Passphrase  = window.Key, Key = window.Key, TrustThisDevice = window.TrustThisDevice };
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// Same shape as the Google login: the Yubikey value fills both Key and Passphrase, and
        /// only Ok is a success.
        /// </summary>
        public static ISharePasswordResult ShowYubikeyLogin()
        {
            var window = new YubikeyLoginWindow();
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return new SharePasswordResult() { Canceled = true};
                }
                
                return new SharePasswordResult() { Canceled = false, Passphrase = window.Yubikey, Key = window.Yubikey, TrustThisDevice = window.TrustThisDevice };
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// When canCancel is false, closing the window (DeleteEvent) reopens it, so the dialog can
        /// only end through one of its buttons. Every other response ends the loop, and only Ok
        /// counts as success.
        /// </summary>
        public static bool ShowChangePassword(SecuritySubDataSource securitySubDataSource, UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
        {  
            var window = new ChangePasswordWindow(securitySubDataSource, isCustomUser, user);
            window.EnableCancelButton = canCancel;

            try
            {
                int result;
                do
                {
                    result = window.Run();

                } while (!canCancel && result == (int)ResponseType.DeleteEvent);

                return result == (int)ResponseType.Ok;
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// Only two flag combinations show anything. Ok alone shows the error and returns OK. Edit
        /// plus continue asks with Continue and Edit buttons, returning Continue for Continue and
        /// Cancel for Edit. Every other combination returns Cancel without any dialog; for example
        /// canEdit and canOK both true.
        /// </summary>
        public static DialogResult ShowPasswordComplexityValidation(Daldevel.Drawing.Image largeImage, string message, string details, bool canEdit, bool canContinue, bool canOK)
        {
            if (!canEdit && !canContinue && canOK)
            {
                Kernel.UIService.ShowErrorMessage(message, details, false);
                return DialogResult.OK;
            }

            if (canEdit && canContinue && !canOK)
            {
                if (Kernel.UIService.ShowYesNoQuestionMessage(largeImage, $"{message} - {details}", UIResources.lblContinue, UIResources.lblEdit) != DialogResult.Yes)
                {
                    return DialogResult.Cancel;
                }

                return DialogResult.Continue;
            }

            return DialogResult.Cancel;
        }

        /// <summary>The generator of the current UI engine, without the select button.</summary>
        public static string ShowPasswordGenerator()
        {
            return ShowPasswordGenerator(EngineCurrencyManager.CurrentUIEngine, false);
        }

        /// <summary>
        /// A null engine falls back to the current UI engine.
        /// </summary>
        public static string ShowPasswordGenerator(bool withSelectButton, PasswordComplexity complexity = null, ConnectionEngine engine = null)
        {
            return ShowPasswordGenerator(engine ?? EngineCurrencyManager.CurrentUIEngine, withSelectButton, complexity);
        }

        /// <summary>
        /// Returns an empty string unless the window closes with Accept. The using declaration
        /// disposes the window.
        /// </summary>
        public static string ShowPasswordGenerator(ConnectionEngine engine, bool withSelectButton, PasswordComplexity complexity = null)
        {
            using var window = new global::Client.Windows.PasswordGenerator.PasswordGeneratorWindow(withSelectButton, complexity, engine);

            if (window.Run() != (int)ResponseType.Accept)
            {
                return string.Empty;
            }

            return window.SelectedPassword;
        }

        /// <summary>
        /// Only Yes (the Edit button) gives Edit; every other answer gives Ignore. The flag
        /// argument is not read.
        /// </summary>
        public static PasswordPwnedValidationResult ShowPwndMessage(bool dontShowAlwaysIgnore)
        {
            switch (Kernel.UIService.ShowYesNoQuestionMessage((Image)null, UIResources.lblPasswordPwnedFound, UIResources.lblEdit, UIResources.butIgnore))
            {
                case DialogResult.Yes:
                    return PasswordPwnedValidationResult.Edit;
                case DialogResult.Cancel:
                default:
                    return PasswordPwnedValidationResult.Ignore;
            }
        }

        /// <summary>
        /// Only Ok returns the typed password, read before Dispose. Every other response gives a
        /// canceled result.
        /// </summary>
        public static ISharePasswordResult ShowOnePasswordLogin(string database)
        {
            var window = new OnePasswordPassphraseWindow()
                         {
                             Database = database
                         };

            if (window.Run() != (int) ResponseType.Ok)
            {
                window.Dispose();
                return new SharePasswordResult() { Canceled = true};
            }
            var password = window.Password;
            window.Dispose();        

            return new SharePasswordResult() { Canceled = false, Passphrase = password};
        }

        /// <summary>
        /// True only when the settings window closes with Ok. The window is disposed before
        /// returning.
        /// </summary>
        public static bool ShowMyAccountSettings(MyAccountSettingsType myAccountSettingsType, ConnectionEngine engine)
        {  
            var window = new MyAccountSettingWindow(myAccountSettingsType, engine);
            var result = (ResponseType) window.Run();
            window.Dispose();
            return result == ResponseType.Ok;
        }

        public static void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta)
        {
            EmbeddedViewManager.OpenUpdateAvailable(version, versionHistoryUrl, isBeta);
        }

        /// <summary>
        /// Only the Cancel response sets Cancel. Closing the window another way returns a
        /// non-canceled result filled from the window's fields. The fields are read before the
        /// finally block disposes the view.
        /// </summary>
        public static IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password)
        {
            var window = new UserLoginView();
            try
            {
                var cancel = false;
                window.Title = UIResources.gbSecretServerCredentials;
                window.Image = ImageResources.GetSvgSmallImage(SvgNames.SecretServer, ImagePaletteType.Purple, ImageEffect.None).ToPixbuf();
                window.Password = password;
                window.Domain = domain;
                window.Username = userName;
                if (window.Run() == (int)ResponseType.Cancel)
                {
                    cancel = true;
                }

                return new UserLoginResult()
                {
                    Cancel = cancel,
                    Domain = window.Domain,
                    UserName = window.Username,
                    Password = window.Password,
                };
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Same as ShowSecretServerLogin without the title and image: prefills the fields, treats
        /// only Cancel as cancel, and returns the fields as they stand.
        /// </summary>
        public static IUserLoginResult ShowUserLogin(string userName, string domain, string password)
        {
            var window = new UserLoginView();
            try
            {
                var cancel = false;
                window.Password = password;
                window.Domain = domain;
                window.Username = userName;
                if (window.Run() == (int)ResponseType.Cancel)
                {
                    cancel = true;
                }

                return new UserLoginResult()
                {
                    Cancel = cancel,
                    Domain = window.Domain,
                    UserName = window.Username,
                    Password = window.Password,
                };
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Rows are sorted by layout name, ignoring case, before the window shows them. Ok returns
        /// that row's layout code, None returns an empty string (an explicit no-layout choice), and
        /// anything else leaves null. The method returns true whenever the out value is not null.
        /// </summary>
        public static bool ShowKeyboardSelector(out string keyboardLayout)
        {
            keyboardLayout = null;

            var dt = RDPService.GetKeyboardLayoutDataTable();

            dt.Rows.Sort(new Comparison<DataRow>((x, y) => string.Compare((string)x["Name"], (string)y["Name"], StringComparison.OrdinalIgnoreCase)));
            var window = new KeyboardSelectionWindow(dt);
            var dialogResult = window.Run();

            if (dialogResult == (int) ResponseType.Ok)
            {
                keyboardLayout = (string)window.Keyboard["LayoutCode"];
            }
            else if (dialogResult == (int) ResponseType.None)
            {
                keyboardLayout = string.Empty;
            }

            window.Dispose();
            return keyboardLayout != null;
        }

        /// <summary>
        /// Shows the not-licensed window for the product type and ignores its response.
        /// </summary>
        public static void ShowModuleNotLicensed(Business.ProductLicense.ProductTypes productType, ConnectionEngine engine)
        {
            using (var window = new ModuleNotLicensedWindow(productType, engine))
            {
                window.Run();
            }
        }

        public static bool ShowFeatureNotSupported()
        {
            return ShowFeatureNotSupported(string.Format(MsgResources.ThisFeatureIsOnlyAvailableInXYEdition, ApplicationManager.ApplicationName,BusinessResources.ApplicationEdition_Enterprise));
        }

        /// <summary>
        /// Button 0 starts a purchase and button 1 requests a trial; anything else does nothing.
        /// The method always returns false.
        /// </summary>
        public static bool ShowFeatureNotSupported(string message)
        {
            switch (UIManager.ShowActionsMessage(null, message, UIResources.lblBuyEnterpriseEdition, UIResources.butRequestTrial, UIResources.lblClose))
            {
                case 0:
                    RegistrationManager.Buy();
                    break;
                case 1:
                    RegistrationManager.RequestTrial();
                    break;
            }
            return false;
        }
        
        /// <summary>
        /// Returns null both for any response other than Ok and for an Ok with an empty computer
        /// name. The window argument is not read.
        /// </summary>
        public static string SelectHost(IWindow window = null)
        {
            using (var selectWindow = new SelectComputerWindow())
            {
                var dialogResult = selectWindow.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return null;
                }

                return string.IsNullOrEmpty(selectWindow.Computer) ? null : selectWindow.Computer;
            }
        }

        /// <summary>
        /// Any response other than Ok returns null. Otherwise the variable picked in the window is
        /// returned, and the window is disposed in the finally block.
        /// </summary>
        public static string SelectVariable(SelectVariableParameter parameter)
        {
            var window = new SelectVariableWindow(parameter);
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return null;
                }

                return window.SelectedVariable;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The window is prefilled with any earlier comment and ticket. A canceled result has null
        /// Message and TicketNumber; Ok returns the edited values.
        /// </summary>
        public static ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment, string comment = null, string ticketNumber = null)
        {
            var window = new ConnectionLogOpenConnectionCommentWindow(isOpenCredentialComment)
                         {
                             Name = connectionName,
                             IsRequired = commentIsRequired,
                             IsTicketRequired = ticketNumberIsRequired,
                             Comment = comment,
                             TicketNumber = ticketNumber
                         };
            
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return new LogOpenConnectionComment { Canceled = true };
                }
            
                return new LogOpenConnectionComment() { Canceled = false, Message = window.Comment, TicketNumber = window.TicketNumber };
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// Shows the stored open prompt of an existing log entry; the response is ignored.
        /// </summary>
        public static void ShowConnectionLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            var window = new ConnectionLogOpenConnectionCommentWindow(false, true)
                         {
                             Name = connectionLog.ConnectionName, 
                             TicketNumber = connectionLog.TicketNumber, 
                             Comment = connectionLog.Prompt
                         };
            
            window.Run();
            window.Dispose();
        }
        
        /// <summary>
        /// The elapsed span runs from the given start to the current local time. An existing ticket
        /// number is shown but locked. Cancel returns a null comment with the original ticket, so
        /// callers can tell a cancel from an empty comment.
        /// </summary>
        public static (string message, string ticketNumber) ShowConnectionLogCloseConnectionCommentView(string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired)
        {
            var window = new ConnectionLogCloseConnectionCommentWindow(startDate, DateTime.Now)
                         {
                             Name = connectionName, 
                             IsRequired = commentIsRequired, 
                             IsTicketRequired = ticketNumberIsRequired, 
                             TicketNumber = logTicketNumber
                         };
            
            if (!string.IsNullOrEmpty(logTicketNumber))
            {
                window.DisableEditTicketNumber();
            }
            
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return (null, logTicketNumber);
                }
            
                return (window.Comment, window.TicketNumber);
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// Shows the stored close prompt of an existing log entry with its own start and end times;
        /// the response is ignored.
        /// </summary>
        public static void ShowConnectionLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            var window = new ConnectionLogCloseConnectionCommentWindow(connectionLog.StartDateTime, connectionLog.EndDateTime, true)
                         {
                             Name = connectionLog.ConnectionName, 
                             TicketNumber = connectionLog.TicketNumber, 
                             Comment = connectionLog.ClosePrompt
                         };
            
            window.Run();
            window.Dispose();
        }
        
        /// <summary>
        /// A null log returns canceled without opening a window. Otherwise the window is prefilled
        /// from the log, and Ok returns the edited comment and ticket.
        /// </summary>
        public static IConnectionLogResult ShowEditConnectionLogCloseConnectionComment(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
            {
                return new ConnectionLogResult() { Canceled = true};
            }

            var window = new ConnectionLogCloseConnectionCommentWindow(connectionLog.StartDateTime, connectionLog.EndDateTime)
            {
                Name = connectionLog.ConnectionName,
                Comment = connectionLog.ClosePrompt,
                TicketNumber = connectionLog.TicketNumber
            };
            
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return new ConnectionLogResult() { Canceled = true};
                }
                
                return new ConnectionLogResult() { Canceled = false, Message = window.Comment, TicketNumber = window.TicketNumber };
            }
            finally
            {
                window.Dispose();
            }
        }
        
        /// <summary>
        /// The open-comment twin of the method above: a null log is canceled at once, and Ok
        /// returns the edited prompt and ticket.
        /// </summary>
        public static IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
            {
                return new ConnectionLogResult() { Canceled = true};
            }

            var window = new ConnectionLogOpenConnectionCommentWindow(false, false)
            {
                Name = connectionLog.ConnectionName,
                Comment = connectionLog.Prompt,
                TicketNumber = connectionLog.TicketNumber
            };
            
            try
            {
                var dialogResult = window.Run();
                if (dialogResult != (int)ResponseType.Ok)
                {
                    return new ConnectionLogResult() { Canceled = true};
                }

                return new ConnectionLogResult() { Canceled = false, Message = window.Comment, TicketNumber = window.TicketNumber };
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Re-enters itself on the main thread when needed. The password field is returned whatever
        /// the response, so callers cannot tell a cancel from an empty entry.
        /// </summary>
        public static string ShowLoginPassword(string title, Image icon, string passwordLabel = null, string host = null, bool isHideResponse = true)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() =>
                {
                    return ShowLoginPassword(title, icon, passwordLabel, host, isHideResponse);
                });
            }

            using (var loginPasswordWindow = new LoginPasswordWindow(title, icon, passwordLabel, host, isHideResponse))
            {
                loginPasswordWindow.Run();
                return loginPasswordWindow.Password;
            }
        }

        /// <summary>
        /// The callback only runs when the dialog is accepted, so a cancel returns the initial
        /// empty string. An accepted dialog with no file returns null.
        /// </summary>
        public static string ShowSelectFolder(string startingFolder = null)
        {
            var selectedFolder = string.Empty;
            ShowSelectFolder(folder => selectedFolder = folder, startingFolder);
            return selectedFolder;
        }

        /// <summary>
        /// The chooser's parent is the top registered modal window, if any. A missing start folder
        /// defaults to the user's profile, and a file path is replaced by its directory with
        /// environment variables expanded. The folder is applied only if it exists. The callback
        /// receives the local path of the chosen URI.
        /// </summary>
        public static void ShowSelectFolder(Action<string> action, string startingFolder = null)
        {
            using var dialog = new Gtk.FileChooserDialog(UIResources.lblSelectFolder, GetCurrentModalWindow(), Gtk.FileChooserAction.SelectFolder, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSelect, ResponseType.Accept) { SelectMultiple = false};

            if (string.IsNullOrEmpty(startingFolder))
            {
                startingFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }

            if (System.IO.File.Exists(startingFolder))
            {
                startingFolder = VariableManager.ExpandEnvironmentVariables(System.IO.Path.GetDirectoryName(startingFolder));
            }

            if (System.IO.Directory.Exists(startingFolder))
            {
                dialog.SetCurrentFolderUri("file://" + startingFolder);
            }

            if (dialog.Run() != (int)ResponseType.Accept)
            {
                return;
            }
            
            action?.Invoke(dialog.File?.Uri.LocalPath);
        }

        /// <summary>
        /// Only Ok copies the username and password; every other response returns Cancel with null
        /// fields. The window is disposed in the finally block.
        /// </summary>
        public static IUserLoginResult ShowLoginUsernamePassword(string username, string password, string title, Image icon, bool hideClearButton, bool validate)
        {
            var window = new LoginUsernamePasswordView(username, password, title, icon, hideClearButton, validate);
            try
            {
                UserLoginResult result = new UserLoginResult();
                var response = window.Run();
                if (response == (int)ResponseType.Ok)
                {
                    result.UserName = window.Username;
                    result.Password = window.Password;
                }
                else
                {
                    result.Cancel = true;
                }
                return result;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Returns the username field whatever the response, and disposes the window in the finally
        /// block.
        /// </summary>
        public static string ShowLoginUsername(string title, Image icon)
        {
            var window = new LoginUsernameView(title, icon);
            try
            {
                window.Run();
                return window.Username;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The dialog reopens on every response that is neither Cancel nor Accept, for example
        /// closing it. Cancel returns null, and Accept returns the window's edited email info. The
        /// window is disposed on both exits, outside any finally block.
        /// </summary>
        public static EmailInfo ShowRDMOSendDBSchemaMessageView(EmailInfo emailInfo, string body, IWindow window)
        {
            var sendSchemaWindow = new RDMOSendSchemaMessageWindow(emailInfo, body, window);
            int response;
            do
            {
                response = sendSchemaWindow.Run();
                if (response == (int)ResponseType.Cancel)
                {
                    sendSchemaWindow.Dispose();
                    return null;
                }
            } while (response != (int)ResponseType.Accept);
            
            var result = sendSchemaWindow.EmailInfo;
            
            sendSchemaWindow.Dispose();
            return result;
        }

        /// <summary>
        /// Returns false for anything that is not a MainWindow. A forced maximize happens before
        /// the window is shown or presented. KeepAbove is switched on and then off at once, ending
        /// with the window not pinned above others.
        /// </summary>
        public static bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            if (!(mainForm is MainWindow mainWindow))
            {
                return false;
            }

            if (forceMaximize)
            {
                mainWindow.Maximize();
            }

            if (mainWindow.GetMainWindow().State.HasFlag(Gdk.WindowState.Withdrawn))
            {
                mainWindow.Show();
            }

            mainWindow.Present();

            mainWindow.KeepAbove = true;
            mainWindow.KeepAbove = false;

            return true;
        }

        /// <summary>
        /// Response -5 (GTK's Ok) logs in normally. Response -4 returns the same credentials with
        /// GoOffline set. Every other response is a cancel without credentials.
        /// </summary>
        public static IRDMSLoginResult RDMLogin(string userName, string password, bool forceOffline)
        {
            using (var message = new RDMLoginUsernamePasswordWindow(userName, password, forceOffline))
            {
                int result = message.Run();
                switch (result)
                {
                    case -5:
                        return new RDMSLoginResult() { UserName = message.UserName, Password = message.Password, RememberPassword = message.RememberPassword, GoOffline = false, Canceled = false };
                    case -4:
                        return new RDMSLoginResult() { UserName = message.UserName, Password = message.Password, RememberPassword = message.RememberPassword, GoOffline = true, Canceled = false };
                    default:
                        return new RDMSLoginResult() { Canceled = true};
                }

            }
        }

        /// <summary>
        /// The dialog runs inside Kernel.UIService.Invoke, and its outcome comes back through the
        /// captured locals. Shared credentials are hidden when a private-vault prompt runs while
        /// the private vault is current, or when the group starts with the private-vault prefix;
        /// &amp;&amp; binds before ||. For example "(PrivateVault)\Servers" hides shared
        /// credentials and becomes "Servers".
        /// </summary>
        public static Connection ShowSelectCredentialsFromList(ConnectionEngine engine, Connection[] credentials, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            Connection connection = null;
            bool canceled = false;
            Kernel.UIService.Invoke(() =>
            {
                bool hideSharedCredentials = promptFromPrivateVault && PrivateConnectionManager.IsCurrent || !string.IsNullOrEmpty(groupName) && groupName.StartsWith("(PrivateVault)\\", StringComparison.Ordinal);
                if (groupName.StartsWith("(PrivateVault)\\", StringComparison.Ordinal))
                {
                    groupName = groupName.Replace("(PrivateVault)\\", string.Empty);
                }

                using (var window = new SelectCredentialWindow(engine, credentials, null, groupName, true, true, true, false)
                                    {
                                        HideSharedCredentials = hideSharedCredentials
                                    })
                {
                    if (window.Run() != (int)ResponseType.Accept)
                    {
                        canceled = true;
                        return;
                    }

                    connection = window.SelectedConnection;
                }
            });

            // The cancel is raised as an exception after Invoke returns, outside the UI delegate.
            // Callers must catch UserCancelConnectionException rather than test for null.
            if (canceled)
            {
                throw new UserCancelConnectionException();
            }
            
            return connection;
        }

        /// <summary>
        /// Returns an empty string for any response other than Ok. Otherwise the chosen host, which
        /// may be a custom one when that is allowed, is returned.
        /// </summary>
        public static string ShowSelectFromAlternateHostList(ConnectionEngine engine, List<(string alternateHostName, string alternateHost)> alternateHosts, bool alternateHostAllowCustomHost)
        {
            using (var window = new SelectAlternateHostWindow(engine, alternateHosts, alternateHostAllowCustomHost, true))
            {
                var response = window.Run();
                if (response != (int)ResponseType.Ok)
                {
                    return string.Empty;
                }

                return window.SelectedItem;
            }
        }

        /// <summary>
        /// The passphrase is read before Dispose. A response other than Ok returns a canceled
        /// result with no passphrase.
        /// </summary>
        public static ISharePasswordResult ShowSharePasswordPrompt(string sourceName = null)
        {

            var window = new PromptSharePasswordView()
            {
                SourceName = sourceName
            };
            var response = (ResponseType) window.Run();
            var passPhrase = window.Passphrase;
            window.Dispose();
            if (response != ResponseType.Ok)
            {
                return new SharePasswordResult() { Canceled = true };
            }

            return new SharePasswordResult() { Canceled = false, Passphrase = passPhrase };
        }

        /// <summary>
        /// Only the Cancel response cancels. Every other response returns the window's password,
        /// and the window is disposed in the finally block.
        /// </summary>
        public static ISQLiteLoginResult ShowSQLiteChangePassword(bool hideNoPassword)
        {
            var window = new ManagePasswordWindow();
            try
            {
                if (window.Run() == (int)ResponseType.Cancel)
                {
                    return new SQLiteLoginResult() { Cancel = true };
                }

                return new SQLiteLoginResult() { Cancel = false, Password = window.Password };
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The view is built on the calling thread, but Run executes inside ThreadManager.Invoke,
        /// and the calling thread id is logged silently. The result starts out canceled and is
        /// replaced only on Ok, with RememberCredentials always false. The value is read after
        /// Invoke returns.
        /// </summary>
        public static ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt = false, bool isUnlockMode = false, bool rememberCredentialsVisible = true)
        {
            var view = new SQLServerLoginView(userName, userNameEditable, database, domain, integratedSecurity, isOfflinePrompt, isUnlockMode, rememberCredentialsVisible);
            ISQLServerLoginResult result = new SQLServerLoginResult { Cancel = true };
            ThreadManager.Invoke(() =>
            {
                LogManager.LogSilentError($"SQLServerLoginView Run from {Thread.CurrentThread.ManagedThreadId}", true);
                if (view.Run() == (int)ResponseType.Ok)
                {
                    result = new SQLServerLoginResult
                    {
                        Cancel = false,
                        Domain = view.Domain,
                        Password = view.Password,
                        RememberCredentials = false,
                        UserName = view.UserName
                    };
                }

                view.Dispose();
            });
            return result;
        }

        /// <summary>
        /// Any response other than Ok returns canceled. On Ok, the version path, engine type, key
        /// and value come from the window's selection.
        /// </summary>
        public static ISelectHashiCorpVaultEntryResult ShowSelectHashiCorpVaultEntry(HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, string token, string mountPoint)
        {
            var window = new SelectHashiCorpVaultEntryWindow(authenticationMethod, server, vaultNamespace, username, password, token, mountPoint);
            try
            {
                var response = window.Run();
                if (response != (int)ResponseType.Ok)
                {
                    return new SelectHashiCorpVaultEntryResult() { Canceled = true};
                }

                return new SelectHashiCorpVaultEntryResult() { Path = window.SelectedVersionPath, EngineType = window.SelectedEngineType, Key = window.SelectedKey, Value = window.SelectedValue};
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The in-use check runs on the caller's thread before the popup is queued, and a
        /// notification already showing makes the call do nothing. The popup is created and
        /// anchored to the parent widget on the UI thread.
        /// </summary>
        public static void ShowNotificationMessage(string message, Gtk.Widget parent)
        {
            if (NotificationBox.InUse)
            {
                return;
            }

            ThreadManager.Invoke(() =>
            {
                NotificationBox notification = new NotificationBox(message);
                notification.RelativeTo = parent;
                notification.Popup();
            });
        }

        /// <summary>
        /// The logged user name is set only when one is given. Any response other than Ok returns
        /// null.
        /// </summary>
        public static LogFilter ShowUserActivityReportOptions(string loggedUserName)
        {
            using (var window = new UserActivityReportOptionsWindow())
            {
                if (!string.IsNullOrEmpty(loggedUserName))
                {
                    window.LoggedUserName = loggedUserName;
                }   
                var response = window.Run();
                if (response != (int)ResponseType.Ok)
                {
                    return null;
                }

                return window.FilterOptions;
            }
        }
        
        /// <summary>
        /// Object initializers run in textual order, so Run finishes before the other window
        /// properties are read. The returned selections are therefore the ones made in the dialog,
        /// and they are filled even when it was canceled.
        /// </summary>
        public static IRefactoringSelectParentResult ShowSelectParentConnection(Connection[] availableParents)
        {
            var window = new SelectParentConnectionWindow(availableParents);
            
            var result = 
                new RefractoringSelectParentResult
                {
                    Canceled = window.Run() != (int)ResponseType.Ok,
                    UseParentCredentials = window.UseInheritedParentCredentials,
                    UseInheritedVPN = window.UseInheritedVPN,
                    NewParent = window.SelectedConnection,
                };
            window.Dispose();

            return result;
        }
        
        /// <summary>
        /// Shows the PAM certificate for the account and ignores the response.
        /// </summary>
        public static void ShowViewPamCertificate(IPamAccountViewModel account, PamCertificateInfo certificateInfo)
        {
            var window = new ViewPamCertificateWindow(account, certificateInfo);
            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// Returns null for any response other than Ok, otherwise the typed host name. The using
        /// declaration disposes the window.
        /// </summary>
        public static string PromptForHostName()
        {
            using var window = new EnterHostNameWindow();
            var result = window.Run();
            return result != (int)ResponseType.Ok ? null : window.Host;
        }

        /// <summary>
        /// The window is prefilled with the old value. Any response other than Ok returns null, so
        /// an empty string means the user cleared the field and accepted.
        /// </summary>
        public static string ShowEntryPrompt(string headerTitle, Image headerImage, string entryLabel, string oldValue = "")
        {
            using var window = new NewNameWindow
            {
                HeaderTitle = headerTitle,
                HeaderImage = headerImage,
                Label = entryLabel,
                OldName = oldValue
            };

            var result = window.Run();
            return result != (int)ResponseType.Ok ? null : window.NewName;
        }

        #endregion
        
        #region Private Methods


        #endregion
        /// <summary>
        /// The nested result classes are plain property bags. The methods above fill them and
        /// return them through their public interfaces.
        /// </summary>
        private class DaldevelSendSecureMessageResult : IDaldevelSendSecureMessageResult
        {
            public bool Cancel { get; set; }
            public DataSourceMessage Message { get; set; }
            public string[] Recipients { get; set; }
            public string[] UserGroups { get; set; }
        }

        private class DaldevelSendResult : IDaldevelSendResult
        {
            public int SelectedResult { get; set; }
        }
        
        private class BeforeConnectionPromptResult : IBeforeConnectionPromptResult
        {
            public bool Canceled { get; set; }
            public string Variable { get; set; }
            
        }
        
        private class ConnectionLogResult : IConnectionLogResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
            public string TicketNumber { get; set; }
        }
        
        private class LogOpenConnectionComment : ILogOpenConnectionComment
        {
            public bool Canceled { get; set; }
            public string TicketNumber { get; set; }
            public string Message { get; set; }
        }
        
        private class HubOfflinePasswordResult : IHubOfflinePasswordResult
        {
            public bool Canceled { get; set; }
            public byte[] PrivateKeyBytes { get; set; }
        }
        
        private class RDMSLoginResult :  IRDMSLoginResult
        {
            public bool Canceled { get; set; }
            public bool GoOffline { get; set; }
            public string Password { get; set; }
            public bool RememberPassword { get; set; }
            public string UserName { get; set; }
        }

        private class SharePasswordResult : ISharePasswordResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
            public string Passphrase { get; set; }
            public bool TrustThisDevice { get; set; }
        }

        private class XmlMasterKeyResult : IXmlMasterKeyResult
        {
            public bool Canceled { get; set; }
            public string MasterKey { get; set; }
        }
        
        private class SQLiteLoginResult : ISQLiteLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
        }
        
        private class SQLServerLoginResult : ISQLServerLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public bool RememberCredentials { get; set; }
            public string UserName { get; set; }
        }

        private class UserLoginResult : IUserLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        private class RefractoringSelectParentResult : IRefactoringSelectParentResult
        {
            public bool Canceled { get; set; }
            public Connection NewParent { get; set; }
            public bool UseInheritedVPN { get; set; }
            public bool UseParentCredentials { get; set; }
        }
        
        private class SelectHashiCorpVaultEntryResult : ISelectHashiCorpVaultEntryResult
        {
            public bool Canceled { get; set; }
            public HashiCorpVaultEngineType? EngineType { get; set; }
            public string Key { get; set; }
            public string MountPoint { get; set; }
            public string Path { get; set; }
            public string Value { get; set; }
        }
    }
}
