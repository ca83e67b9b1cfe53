/*
 * Gives the GTK client one static entry point for its modal dialogs, message boxes and prompts.
 * Most methods build a window, call Run, read its fields and dispose it. They then turn the GTK
 * ResponseType integer into a WinForms-style DialogResult, a bool, a string or a small nested
 * result object. The class also holds shared state that some calls must pair: BeginUpdate with
 * EndUpdate to hold back view refreshes, RegisterModalWindow with UnregisterModalWindow for the
 * parent stack, MinimizeOtherWindows with RestoreOtherWindows, and ShowWaitProgress with
 * HideWaitProgress for the single wait window and its status-bar message. Several message methods
 * first check for the main thread and re-invoke themselves on it through
 * ThreadManager.InvokeAndReturn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Client.Windows.Reports;
using Client.Windows;
using Client.Windows.DaldevelSend;
using Client.Windows.Handbook;
using Client.Windows.Login;
using Client.Windows.Messages;
using Client.Windows.MyAccountSettings;
using Client.Windows.RDMO;
using Client.Windows.Select;
using Client.Windows.TwoFactorAuthentication;
using Client.Windows.UserControls;
using Client.Views.Dashboard;
using Client.Views.Login;
using Client.Windows.Manage;
using Client.Windows.Onboarding;
using Client.Windows.PasswordGenerator;
using Client.Windows.Search;
using Gtk;
using Client.Windows.KeyAgent;
using Client.Windows.Search.TriState;
using Core;
using Daldevel;
using Daldevel.Drawing;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Components;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Xml;
using Daldevel.Utils;
using NetworkManagement;
using RemoteDesktopManager.Business.Shared.UserFeedback;
using RemoteDesktopManager.Business.Shared.Win.Administration;
using TwoFactorInfo = Daldevel.RemoteDesktopManager.Business.TwoFactorInfo;

using Client.Views.Controls;
using Gdk;
using Pango;
using Window = Gtk.Window;
using Image = Daldevel.Drawing.Image;
using Action = System.Action;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static facade whose fields are shared by every caller. Only Ready takes lockObject. The
    /// update counter, the parent stack, the hidden-window list and the wait-window fields are read
    /// and written without it, so callers depend on the order in which they make their calls.
    /// </summary>
    public static class UIManager
    {
        /// <summary>
        /// Lock object used only by the Ready getter and setter.
        /// </summary>
        static readonly object lockObject = new object();
        /// <summary>
        /// Nesting depth of BeginUpdate calls; while it is above zero, RefreshView does nothing.
        /// Example: BeginUpdate twice gives 2; the first EndUpdate drops it to 1 with no refresh;
        /// the second drops it to 0 and refreshes once.
        /// </summary>
        static int beginUpdateCount;

        /// <summary>
        /// Backing field for Ready, always accessed inside the lock.
        /// </summary>
        static bool ready;
        /// <summary>
        /// Stack of windows registered as modal parents; its top is what GetCurrentModalWindow
        /// returns, and ShowSelectFolder uses it as the file chooser's parent.
        /// </summary>
        static Stack<Window> parents = new Stack<Window>();
        /// <summary>
        /// Windows hidden by MinimizeOtherWindows, kept so that RestoreOtherWindows shows exactly
        /// these again and then forgets them.
        /// </summary>
        static List<Window> minimizedWindows = new List<Window>();
        /// <summary>
        /// Null until ViewMode is first read or set; the getter then stores TreeNode as the
        /// default, so later reads and the setter's equality test see a value.
        /// </summary>
        static ViewMode? viewMode;

        /// <summary>
        /// Cache for VersionLabel, built on the first read that finds it null or empty.
        /// </summary>
        static string versionLabel;

        #region Properties

        static bool _allPhasesInitialized;
        /// <summary>
        /// Set once start-up phases finish; DisableSetControlStates and EnableSetControlStates do
        /// nothing while it is false.
        /// </summary>
        public static bool AllPhasesInitialized
        {
            get { return _allPhasesInitialized; }
            set { _allPhasesInitialized = value; }
        }

        /// <summary>
        /// Search window that the ViewMode setter notifies and ResetAdvancedSearchCombobox resets;
        /// both use ?. so a null value is skipped.
        /// </summary>
        public static AdvancedSearchWindow AdvancedSearchWindow { get; set; }
        public static QuickSearchWindow QuickSearchWindow { get; set; }

        /// <summary>
        /// Main window interface. Many methods here return early when it is null, but IsMinimized,
        /// PushStatusNotification and RemoveStatusNotification dereference it directly and need it
        /// assigned first.
        /// </summary>
        public static ILinuxMainForm FrmMain { get; set; }

        public static bool IsShowGroupDetails => true;
        
        /// <summary>
        /// Thread-visible flag; both accessors take lockObject, so a value written on one thread is
        /// read under the same lock on another.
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
        /// An explicit Light or Dark option wins; any other LinuxTheme value falls through to
        /// DetectsDarkTheme, so the system setting decides.
        /// </summary>
        public static Theme Theme
        {
            get
            {
                var appTheme = OptionManager.Options.LinuxTheme;
                return appTheme switch
                {
                    LinuxUITheme.Light => Theme.Light,
                    LinuxUITheme.Dark => Theme.Dark,
                    _ => DetectsDarkTheme ? Theme.Dark : Theme.Light
                };
            }
        }

        /// <summary>
        /// True when GTK's prefer-dark setting is on. Otherwise the theme name is checked for
        /// "dark" or "black" as a case-insensitive substring, so a name such as "Some-Dark-Theme"
        /// counts as dark and "Light-Blue" does not.
        /// </summary>
        public static bool DetectsDarkTheme
        {
            get
            {
                if (!Gtk.Settings.Default.ApplicationPreferDarkTheme)
                {
                    return new[] {"dark", "black"}.Any(w => Gtk.Settings.Default.ThemeName.Contains(w, StringComparison.CurrentCultureIgnoreCase));
                }

                return true;
            }
        }

        /// <summary>
        /// Joins version, architecture and beta marker once and caches the text. Example: version
        /// "5.2.1" with architecture "64-bit" gives "5.2.1 64-bit"; on a beta build the resource
        /// beta label is added in parentheses. If every part comes back empty, the cache stays
        /// empty and the label is built again on the next read.
        /// </summary>
        public static string VersionLabel
        {
            get
            {
                if (string.IsNullOrEmpty(versionLabel))
                {
                    versionLabel = ApplicationManager.Version;
                    var archString = SystemManager.RunningArchitectureBit;
                    if (!string.IsNullOrEmpty(archString))
                    {
                        versionLabel = $"{versionLabel} {archString}";
                    }

                    if (RegistrationManager.IsBeta)
                    {
                        versionLabel += $" ({Properties.UIResources.lblBeta})";
                    }
                }

                return versionLabel;
            }
        }

        /// <summary>
        /// The getter never returns null: it falls back to TreeNode and stores that. The setter
        /// ignores a value equal to the current one; otherwise it stores it and, if the main window
        /// exists, refreshes the views.
        /// </summary>
        public static ViewMode ViewMode
        {
            get
            {
                ViewMode result = viewMode ?? ViewMode.TreeNode;
                viewMode = result;
                return result;
            }
            set
            {
                if (viewMode.HasValue && viewMode.Value == value)
                {
                    return;
                }

                viewMode = value;

                if (FrmMain == null)
                {
                    return;
                }

                // The force flag stays set only around RefreshView. The finally clears it even if
                // the refresh throws, so later refreshes do not keep forcing a rebuild of the
                // connection view.
                FrmMain.ForceRefreshConnectionView = true;
                try
                {
                    FrmMain.RefreshView();
                }
                finally
                {
                    FrmMain.ForceRefreshConnectionView = false;
                }
                // The dashboard and the advanced search window are told after the main view is
                // rebuilt, so they see the new mode.
                FrmMain.RefreshDashboard();
                AdvancedSearchWindow?.ChangedViewMode();
            }
        }

        #endregion

        public static bool DisablePromptGoOffline { get; set; }

        public static HandbookSearchWindow FrmHandbookSearch { get; set; }

        /// <summary>
        /// Reads through FrmMain without a null check.
        /// </summary>
        public static bool IsMinimized => FrmMain.IsMiniaturized;

        /// <summary>
        /// Only increments; each call needs a matching EndUpdate, or RefreshView stays suppressed.
        /// </summary>
        public static void BeginUpdate()
        {
            beginUpdateCount++;
        }

        /// <summary>
        /// True only when the window returns Ok; any other response, including closing the window,
        /// is false.
        /// </summary>
        public static bool DaldevelSendEmail(string password, Connection connection)
        {
            using (var daldevelSendEmailWindow = new DaldevelSendEmailWindow(password, connection))
            {
                return daldevelSendEmailWindow.Run() == (int)ResponseType.Ok;
            }
        }

        /// <summary>
        /// Cancel is true for every response other than Ok. In that case Message and Recipients
        /// keep their defaults (null); they are copied from the window only on Ok.
        /// </summary>
        public static IDaldevelSendSecureMessageResult DaldevelSendSecureMessage(string password)
        {
            using (var sendSecureMessageWindow = new SendSecureMessageWindow(password))
            {
                var responseSend = sendSecureMessageWindow.Run();
                var secureMessageResult = new DaldevelSendSecureMessageResult
                {
                    Cancel = responseSend != (int)ResponseType.Ok
                };

                if (secureMessageResult.Cancel)
                {
                    return secureMessageResult;
                }

                secureMessageResult.Message = sendSecureMessageWindow.Message;
                secureMessageResult.Recipients = sendSecureMessageWindow.Recipients;
                return secureMessageResult;
            }
        }

        /// <summary>
        /// The window's response is not examined; the method returns after the window closes.
        /// </summary>
        public static void DaldevelSendShareableLink(string password, Connection connection)
        {
            using (var sendSharableLinkView = new DaldevelSendShareableLinkWindow(password, connection))
            {
                sendSharableLinkView.Run();
            }
        }

        /// <summary>
        /// Does nothing until start-up has finished and a main window exists; otherwise it forwards
        /// to the main window.
        /// </summary>
        public static void DisableSetControlStates()
        {
            if (FrmMain == null || !AllPhasesInitialized)
            {
                return;
            }

            FrmMain.DisableSetControlStates();
        }

        /// <summary>
        /// Same guard as DisableSetControlStates; the flag is passed through unchanged.
        /// </summary>
        public static void EnableSetControlStates(bool shouldSetControlStates = true)
        {
            if (FrmMain == null || !AllPhasesInitialized)
            {
                return;
            }

            FrmMain.EnableSetControlStates(shouldSetControlStates);
        }

        /// <summary>
        /// Never lets the counter go below zero. Because of this, an EndUpdate with no matching
        /// BeginUpdate still refreshes, since the count is already zero. checkOnline only matters
        /// when the refresh actually runs.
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
        /// Hides, rather than iconifies, every visible top-level GTK window except the main form.
        /// The main form arrives as an interface, so the cast to object makes this a reference
        /// comparison. Windows that are already hidden are skipped, so calling this twice does not
        /// record them twice.
        /// </summary>
        public static void MinimizeOtherWindows(IMainForm mainForm)
        {
            // Iterate over all the top-level Gtk.Window instances
            foreach (Window win in Window.ListToplevels())
            {
                // Minimize the window if it's shown
                if (win.Visible && (object)win != mainForm)
                {
                    // Recorded only after hiding, so RestoreOtherWindows shows only the windows
                    // hidden here.
                    win.Visible = false;
                    minimizedWindows.Add(win);
                }
            }
        }

        /// <summary>
        /// Shows every recorded window and then clears the list, so a second call without a new
        /// MinimizeOtherWindows does nothing.
        /// </summary>
        public static void RestoreOtherWindows()
        {
            foreach (Window win in minimizedWindows)
            {
                win.Visible = true;
            }

            minimizedWindows.Clear();
        }

        /// <summary>
        /// Pushes onto the parent stack; pair each call with UnregisterModalWindow, or the stack
        /// keeps pointing at a closed window.
        /// </summary>
        public static void RegisterModalWindow(Window window)
        {
            parents.Push(window);
        }

        /// <summary>
        /// Null when no modal window is registered, so callers such as the folder chooser then get
        /// no parent.
        /// </summary>
        public static Window GetCurrentModalWindow()
        {
            return parents.Count > 0 ? parents.Peek() : null;
        }

        /// <summary>
        /// Popping an empty stack is skipped rather than throwing.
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
        /// Returns -1 unless the window ends with Accept; only then is the port the window
        /// selected. The window is disposed in both cases, though not inside a finally.
        /// </summary>
        public static int GeneratePort(int[] excludedPorts = null)
        {
            int port = -1;
            var window = new PortGeneratorWindow(excludedPorts);
            if (window.Run() == (int)ResponseType.Accept)
            {
                port = window.SelectedPort;
            }

            window.Dispose();

            return port;
        }

        /// <summary>
        /// Builds the text for a failed save check. A null result gives the generic access-denied
        /// text, and a successful result gives null. Known validation errors get their own text.
        /// Anything else gets text chosen by save mode, and the None error also adds a line about
        /// user security rights. A denied group name, if present, is always appended. Example: Mode
        /// Delete, Error None, DeniedGroupName "Servers" gives the delete text, a blank line, the
        /// rights line, then a line naming "Servers".
        /// </summary>
        public static string GetAccessDeniedMessage(CanSaveResult result, bool includeMissingGroups = true)
        {
            if (result == null)
            {
                return Properties.MsgResources.ShowAccessDenied;
            }
            if (result.Result)
            {
                return null;
            }

            string message;
            switch (result.Error)
            {
                case CanSaveResult.ValidationError.EntryDepartment:
                    message = Properties.MsgResources.AddingEntryToADifferentDepartmentIsNotAllowed;
                    break;

                case CanSaveResult.ValidationError.EntryCollectionInRoot:
                    message = Properties.MsgResources.ShowAccessDeniedInRoot;
                    break;

                case CanSaveResult.ValidationError.EntryCollectionInEmptyGroup:
                    message = Properties.MsgResources.AddingEntryIsNotAllowedInThisGroup;
                    break;

                default:
                    // Add and Delete have their own text; every other mode, including edit, uses
                    // the edit text.
                    message = result.Mode switch
                    {
                        SaveMode.Add => Properties.MsgResources.ShowAccessDeniedAdd,
                        SaveMode.Delete => Properties.MsgResources.ShowAccessDeniedDelete,
                        _ => Properties.MsgResources.ShowAccessDeniedEdit
                    };

                    // Only the None error gets the security-rights hint; other unlisted errors
                    // keep just the mode text.
                    if (result.Error == CanSaveResult.ValidationError.None)
                    {
                        message +=
                            "\r\n\r\n" + Properties.MsgResources.YouDontHaveTheRightInUserSecurity + "\r\n";
                    }

                    break;
            }

            // Runs after every branch of the switch, so the group line can follow any of the
            // messages above.
            if (!string.IsNullOrEmpty(result.DeniedGroupName))
            {
                message += "\r\n" + string.Format(Properties.MsgResources.UnableToSaveInGroup, result.DeniedGroupName);
            }

            return message;
        }

        /// <summary>
        /// Does nothing when no wait window is open. Otherwise it removes the status-bar message
        /// pushed by ShowWaitProgress using the stored ids, hides and disposes the window, and
        /// nulls the field so the next ShowWaitProgress can create a new one.
        /// </summary>
        public static void HideWaitProgress()
        {
            if (waitProgressWindow == null)
            {
                return;
            }
            
            RemoveStatusNotification(waitProgressNotificationContextID, waitProgressNotificationID);

            waitProgressWindow.Hide();
            waitProgressWindow.Dispose();
            waitProgressWindow = null;
        }

        /// <summary>
        /// Uses the same teardown as the parameterless overload.
        /// </summary>
        public static void HideWaitProgress(WaitProgressMode progressMode)
        {
            HideWaitProgress();
        }

        public static void LoadRootDashboardOverView()
        {
            DashboardSecondaryView.LoadRootOverview(false);
        }

        /// <summary>
        /// Only acts when FrmMain is the concrete MainWindow. A withdrawn window is shown first and
        /// then presented. The last step toggles the state: a maximized window is unmaximized, any
        /// other window is maximized.
        /// </summary>
        public static void MaximizeApplication()
        {
            if (FrmMain is not MainWindow mainWindow)
            {
                return;
            }

            if (mainWindow.GetMainWindow().State.HasFlag(Gdk.WindowState.Withdrawn))
            {
                mainWindow.Show();
            }
            
            mainWindow.Present();
            
            if (mainWindow.Maximized)
            {
                mainWindow.Unmaximize();
            }
            else
            {
                mainWindow.Maximize();
            }
        }

        /// <summary>
        /// Changes no window state itself; it only locks the application, and only when the
        /// auto-lock-on-minimize option is on and nothing is locked yet.
        /// </summary>
        public static void MinimizeApplication()
        {
            if (OptionManager.Options.AutoLockOnMinimize && !LockService.IsLocked)
            {
                LockService.Lock(false);
            }
        }

        public static void RefreshView()
        {
            RefreshView(false);
        }

        /// <summary>
        /// No-op without a main window or while BeginUpdate batching is active; EndUpdate calls
        /// this again when the count reaches zero.
        /// </summary>
        public static void RefreshView(bool checkOnline)
        {
            if (FrmMain == null)
            {
                return;
            }

            if (beginUpdateCount == 0)
            {
                FrmMain.RefreshView(checkOnline);
            }
        }

        public static void ResetAdvancedSearchCombobox()
        {
            AdvancedSearchWindow?.ResetCombobox();
        }

        /// <summary>
        /// Any response other than Ok gives string.Empty rather than null.
        /// </summary>
        public static string SelectDaldevelHubBusinessUrl(string[]  urls)
        {
            var window = new SelectDaldevelHubBusinessUrlWindow(urls);

            try
            {
                return window.Run() != (int)ResponseType.Ok ? string.Empty : window.SelectedHub;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The window is loaded with the folders and preselected with current before it runs. Null
        /// means canceled; otherwise the result is the folder chosen in the window.
        /// </summary>
        public static PamTeamFolderViewModel SelectPamTeamFolder(PamTeamFolderViewModel current, PamTeamFolderViewModel[] teamFolders, bool showFavorites = false)
        {
            using (var window = new SelectPamTeamFolderWindow(showFavorites))
            {
                window.LoadData(teamFolders);
                window.TeamFolder = current;
                return window.Run() != (int)ResponseType.Ok ? null : window.TeamFolder;
            }
        }

        /// <summary>
        /// Null on any response other than Ok; the finally disposes the window on both paths.
        /// </summary>
        public static Connection SelectSessionGlobal()
        {
            var window = new SelectSessionGlobalWindow();
            try
            {
                if (window.Run() != (int)ResponseType.Ok)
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

        public static void ShowAbout()
        {
            var window = new AboutWindow();
            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// True only for Ok; the window is disposed before the response is compared.
        /// </summary>
        public static bool ShowBeforeConnectionPromptMessage(ConnectionEvents connectionEvents)
        {
            var window = new BeforeConnectionPromptMessageWindow(connectionEvents);
            var response = window.Run();
            window.Dispose();
            return response == (int)ResponseType.Ok;
        }

        /// <summary>
        /// Canceled for any response other than Ok; otherwise the text the user typed is returned
        /// in Variable.
        /// </summary>
        public static IBeforeConnectionPromptResult PromptBeforeConnectionMessageWithVariable(ConnectionEvents connectionEvents, EventMessagePromptMode prompt)
        {
            var window = new BeforeConnectionPromptMessageWindow(connectionEvents, prompt);
            try
            {
                var response = window.Run();
                if (response != (int) ResponseType.Ok)
                {
                    return new BeforeConnectionPromptResult {Canceled = true};
                }

                return new BeforeConnectionPromptResult {Canceled = false, Variable = window.PromptInput};
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// An empty string, not null, means the user did not confirm with Ok.
        /// </summary>
        public static string ShowBrowseImageFolderWindow()
        {
            using (var window = new SelectImageFolderWindow())
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return string.Empty;
                }

                return window.SelectedFolder;
            }
        }

        /// <summary>
        /// Shows GetAccessDeniedMessage's text in the standard error dialog; for a null result that
        /// is the generic access-denied text.
        /// </summary>
        public static void ShowAccessDenied(CanSaveResult result)
        {
            ShowErrorMessage(GetAccessDeniedMessage(result));
        }

        /// <summary>
        /// Maps Cancel to Cancel, Accept to Yes and Reject to No. Any other response, such as
        /// closing the window, gives DialogResult.None.
        /// </summary>
        public static DialogResult ShowAddEntryAsChild(Connection connection)
        {
            using var window = new AddEntryAsChildWindow(connection);
            switch (window.Run())
            {
                case (int)ResponseType.Cancel:
                    return DialogResult.Cancel;
                case (int)ResponseType.Accept:
                    return DialogResult.Yes;
                case (int)ResponseType.Reject:
                    return DialogResult.No;
                default:
                    return DialogResult.None;
            }
        }

        /// <summary>
        /// Off the main thread it calls itself again through ThreadManager.InvokeAndReturn, so the
        /// window is always built on the main thread. Only a Cancel response gives
        /// DialogResult.Cancel; every other response counts as OK.
        /// </summary>
        public static DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() => { return ShowCancellableWaitProgress(message, action, cancelAction); });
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
        /// If the connection has a name, it replaces the session argument, with the main group in
        /// parentheses when set. Example: Name "Web01", GroupMain "Prod" gives "Web01 (Prod)". If
        /// the name is empty, the caller's session text is kept. True only for Ok.
        /// </summary>
        public static bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session, ConnectionEngine engine)
        {
            if (!string.IsNullOrEmpty(connection.Name))
            {
                session = connection.Name;
                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    session += " (" + connection.GroupMain + ")";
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
                Engine = engine
            };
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
        /// Moves to the main thread the same way as ShowCancellableWaitProgress. Informative text
        /// is joined with a blank line. Any splash screen is hidden before the dialog opens. The
        /// return value is always false.
        /// </summary>
        public static bool ShowErrorMessage(string message, string informativeText = null, IWindow inWindow = null)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() => { return ShowErrorMessage(message, informativeText, inWindow); });
            }
            
            // Example: message "Save failed" with informative text "Disk full" gives "Save
            // failed\n\nDisk full"; a null or empty informative text leaves the message alone.
            var text = message;
            if (!string.IsNullOrEmpty(informativeText))
            {
                text = message + "\n\n" + informativeText;
            }
            SplashScreenManager.HideSplashScreen();
            ShowActionsMessage(ImageResources.ErrorLarge, text, Properties.UIResources.butOk);
            return false;
        }

        public static bool ShowExpiredSubscriptionMessage()
        {
            return ShowErrorMessage(Properties.MsgResources.TheCurrentSubscriptionIsExpired);
        }

        /// <summary>
        /// Only Ok carries the master key. Cancel gives Canceled with no key, and any other
        /// response, such as closing the window, gives Canceled with an empty key. The window is
        /// disposed after the switch.
        /// </summary>
        public static IXmlMasterKeyResult ShowXmlDataSourceMasterKey()
        {
            IXmlMasterKeyResult result;
            var window = new AskMasterKeyWindow();
            switch (window.Run())
            {
                case (int)ResponseType.Cancel:
                    result = new XmlMasterKeyResult
                        { Canceled = true };
                    break;
                case (int)ResponseType.Ok:
                    result = new XmlMasterKeyResult
                    { Canceled = false, MasterKey = window.MasterKey };
                    break;

                default:
                    result = new XmlMasterKeyResult
                        { Canceled = true, MasterKey = string.Empty };
                    break;
            }

            window.Dispose();
            return result;
        }

        /// <summary>
        /// Token is read after the view closes, whatever the response was, and before the view is
        /// disposed.
        /// </summary>
        public static string ShowDropboxAuthenticator(string appKey)
        {
            var authenticationPage = new DropboxValidationView(appKey);
            authenticationPage.Run();
            var token = authenticationPage.Token;
            authenticationPage.Dispose();
            return token;
        }

        /// <summary>
        /// Canceled for any response other than Ok; otherwise PrivateKeyBytes holds the bytes the
        /// view produced.
        /// </summary>
        public static IHubOfflinePasswordResult ShowHubOfflinePassword(EncryptionContext lucidEncryptionContext)
        {
            var authenticationPage = new HubOfflinePasswordView(lucidEncryptionContext);
            try
            {
                var result = authenticationPage.Run();
                if (result != (int) ResponseType.Ok)
                {
                    return new HubOfflinePasswordResult {Canceled = true};
                }

                return new HubOfflinePasswordResult {Canceled = false, PrivateKeyBytes = authenticationPage.PrivateKeyBytes };
            }
            finally
            {
                authenticationPage.Dispose();
            }
        }

        public static ILogOpenConnectionComment ShowLogOpenConnectionComment(string connectionName, bool isRequired,bool isRequiredTicket, bool isOpenCredentialComment = false)
        {
            return new LogOpenConnectionComment {Canceled = false, Message = string.Empty, TicketNumber = string.Empty};
        }


        /// <summary>
        /// Same thread handling and splash hiding as ShowErrorMessage, but with the information
        /// icon; it always returns false.
        /// </summary>
        public static bool ShowMessage(string message)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() => { return ShowMessage(message); });
            }

            SplashScreenManager.HideSplashScreen();
            ShowActionsMessage(ImageResources.RibbonInformationLarge, message, Properties.UIResources.butOk);
            return false;
        }

        /// <summary>
        /// Hides the splash screen before the modal window runs and disposes the window when Run
        /// returns.
        /// </summary>
        public static void ShowSecureMessage(DataSourceMessage message, ConnectionEngine engine, bool isOnBoarding=false)
        {
            SplashScreenManager.HideSplashScreen();
            using (var window = new SecureMessageWindow(message, engine, isOnBoarding))
            {
                window.Run();
            }
        }

        /// <summary>
        /// Always returns false once the user closes the detail window.
        /// </summary>
        public static bool ShowErrorDetailMessage(Exception exception)
        {
            using (var window = new ErrorDetailWindow(exception))
            {
                window.Run();

                return false;
            }
        }

        /// <summary>
        /// The window's Result is returned whatever the window's response was; exclude is passed
        /// through to the window.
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

        /// <summary>
        /// Title and image are applied only when given; the image is turned into a GTK pixbuf. Null
        /// means the user did not confirm with Ok.
        /// </summary>
        public static Connection ShowSelectEntry(Connection[] connections, string title = "", Image image = null, ConnectionContent connectionContent = ConnectionContent.None)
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

                if (window.Run() != (int)ResponseType.Ok)
                {
                    return null;
                }

                return window.SelectedConnection;
            }
        }

        /// <summary>
        /// An empty string, not null, means canceled.
        /// </summary>
        public static string ShowSelectFromAlternateHostList(string[] alternateHosts, bool alternateHostAllowCustomHost)
        {
            var window = new SelectAlternateHostWindow(alternateHosts, alternateHostAllowCustomHost);
            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return string.Empty;
                }

                return window.SelectedItem;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Null means canceled; otherwise it is the row the window had current when it closed.
        /// </summary>
        public static System.Data.DataRow ShowSelectFromList(System.Data.DataTable table, ColumnBinding[] bindings,
            string title = null, Image image = null)
        {
            using (var window = new SelectFromListWindow(table, bindings, title, image))
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return null;
                }

                return window.CurrentRow;
            }
        }

        /// <summary>
        /// A null password list becomes an empty array, so the window always gets an array.
        /// Canceled is set for any response other than Ok.
        /// </summary>
        public static ISelectPasswordListEntryResult ShowSelectPasswordListEntry(IEnumerable<PasswordListItem> passwords, Connection owner, Connection credential)
        {
            using (var window = new SelectPasswordListEntryWindow(passwords == null ? new PasswordListItem[0] : passwords.ToArray(), owner, credential))
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return new SelectPasswordListEntryResult {Canceled = true};
                }

                return new SelectPasswordListEntryResult {Canceled = false, Result = window.CurrentItem};
            }
        }

        /// <summary>
        /// A null engine is replaced by the current UI engine before the report list opens; null is
        /// returned on cancel.
        /// </summary>
        public static ReportDescriptor ShowSelectReport(ConnectionEngine engine)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }
            var window = new ReportListWindow(engine);
            try
            {
                if (window.Run() != (int)ResponseType.Ok)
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
        /// The selected row is read before the window is disposed. The result is -1 unless the
        /// response was Apply and a row was chosen. DisplayNo is one-based in the table, so it is
        /// shifted to a zero-based index. Example: DisplayNo "2" gives 1.
        /// </summary>
        public static int ShowSelectScreenDisplay(Core.DataTable table)
        {
            var window = new DisplaySelectionWindow(table);

            var response = window.Run();
            
            var row = window.SelectedDisplay;
            window.Dispose();
            
            if (response != (int)ResponseType.Apply || row == null)
            {
                return -1;
            }
            return Convert.ToInt32(row["DisplayNo"].ToString()) - 1;
        }

        /// <summary>
        /// Returns the thumbprint only for Ok, otherwise an empty string.
        /// </summary>
        public static string ShowSelectCertificate(StoreName storeName = StoreName.My, StoreLocation storeLocation = StoreLocation.CurrentUser)
        {
            var window = new SelectCertificateThumbprintWindow(storeName, storeLocation);
            try
            {
                return window.Run() == (int)ResponseType.Ok ? window.Thumbprint : string.Empty;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Opens the certificate window only for viewing; its response is not used.
        /// </summary>
        public static void ShowCertificateFiles(StoreName storeName = StoreName.My, StoreLocation storeLocation = StoreLocation.CurrentUser)
        {
            var window = new SelectCertificateThumbprintWindow(storeName, storeLocation, false);
            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// Returns the "don't show again" choice, whatever button closed the window.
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
        /// The first item is the "don't ask again" choice. The second is OK only for an Ok response
        /// and Cancel otherwise.
        /// </summary>
        public static (bool, DialogResult) ShowDontAskAgainYesNoQuestion(string message)
        {
            using (var window = new DontAskAgainYesNoQuestionWindow(message))
            {
                var response = window.Run();
                return (window.DontShowAgain, response == (int) ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel);
            }
        }

        /// <summary>
        /// Columns are applied only after Ok, and only when the view is not in List mode and a tree
        /// view was given.
        /// </summary>
        public static void ShowTreeViewColumnChooser(ListViewInfo listViewInfo, ConnectionTreeView treeView)
        {
            using (var window = new TreeViewColumnChooserWindow(listViewInfo))
            {
                if (window.Run() != (int) ResponseType.Ok)
                {
                    return;
                }

                if (UIManager.ViewMode == ViewMode.List || treeView == null)
                {
                    return;
                }

                treeView.UpdateTreeViewColumns(window.ChosenColumns);
            }
        }

        /// <summary>
        /// Maps the raw responses 0, 1 and 2 to OK, Yes and No. Any other value, including a
        /// negative GTK response, gives Cancel.
        /// </summary>
        public static DialogResult ShowCertificatePrompt(X509Certificate2 cert, X509Chain chain = null)
        {
            using (var window = new ValidateCertificateWindow(cert, chain))
            {
                switch (window.Run())
                {
                    case 0:
                        return DialogResult.OK;
                    case 1:
                        return DialogResult.Yes;
                    case 2:
                        return DialogResult.No;
                    default:
                        return DialogResult.Cancel;
                }
            }
        }
        
        

        /// <summary>
        /// Warning icon with a single OK button; the button index is not used.
        /// </summary>
        public static void ShowValidationMessage(string message)
        {
            ShowActionsMessage(ImageResources.WarningLarge, message, Properties.UIResources.butOk);
        }

        /// <summary>
        /// Focus moves to the control only after the error dialog has closed; a null control is
        /// skipped.
        /// </summary>
        public static void ShowValidationErrorMessage(string message, Widget control)
        {
            ShowErrorMessage(message);
            if(control != null)
                control.IsFocus = true;
        }
        
        /// <summary>
        /// The password is read before the view is disposed and returned only for Ok; every other
        /// response gives null.
        /// </summary>
        public static string ShowVaultLogin(string vaultName, Image vaultImage)
        {
            var view = new VaultLoginView(vaultName, vaultImage);
            var result = (ResponseType)view.Run();
            var pass = view.Password;
            view.Dispose();
            switch (result)
            {
                case ResponseType.Ok:
                    return pass;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds the cancel label to a copy of the buttons as the last entry and shows them laid out
        /// vertically. Example: ["A","B"] becomes ["A","B","Cancel"]. Choosing B gives (OK, 1).
        /// Choosing Cancel or closing the window, which ShowActionsMessageWithInformativeText maps
        /// to the last index, gives (Cancel, -1).
        /// </summary>
        public static (DialogResult, int) ShowGenericCommandLinkPrompt(Image icon, string message, params string[] buttons)
        {
            // Array.Resize assigns a new, longer array to the local parameter, so the caller's
            // array keeps its length.
            Array.Resize(ref buttons, buttons.Length + 1);
            buttons[^1] = UIResources.lblCancel;
            var response = ShowActionsMessageWithInformativeText(icon, message, string.Empty, true, buttons);
            
            if (response != buttons.Length - 1)
            {
                //Return Other
                return (DialogResult.OK, response);
            }
            
            //Return Cancel
            return (DialogResult.Cancel, -1);
        }
        
        /// <summary>
        /// Three buttons: Yes, No, and a learn-more button whose handler opens helpUrl in the
        /// external browser. Only response 0 counts as Yes; everything else is No.
        /// </summary>
        public static DialogResult ShowHelpYesNoMessage(string message, string helpUrl)
        {
            using (var window = new ActionsMessageDialog(ImageResources.RibbonInformationLarge, message, 
                (Properties.UIResources.lblYes, null),
                (Properties.UIResources.lblNo, null),
                (Properties.UIResources.lblLearnMore, (sender, args) => 
                    {
                    WebBrowserManager.OpenExternal(helpUrl);    
                    })))
            {
                return window.Run() == 0 ? DialogResult.Yes : DialogResult.No;
            }
        }
        
        /// <summary>
        /// Turns the image into a pixbuf, so a non-null image is expected. Response 0, the yes
        /// button, gives true; the no button and a closed window both give false.
        /// </summary>
        public static bool ShowYesNoQuestionMessage(Image image, string message, string yesText, string noText)
        {
            SplashScreenManager.HideSplashScreen();
            switch (ShowActionsMessage(image.ToPixbuf(), message, yesText, noText))
            {
                case 0:
                    return true;
                case 1:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same mapping as the overload with an image, using the help icon and the standard Yes and
        /// No labels.
        /// </summary>
        public static bool ShowYesNoQuestionMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();
            switch (ShowActionsMessage(ImageResources.RibbonHelpLarge, message, Properties.UIResources.lblYes,
                Properties.UIResources.lblNo))
            {
                case 0:
                    return true;
                case 1:
                default:
                    return false;
            }
        }

        public static DialogResult ShowYesNoCancelMessage(string message)
        {
            // Passes a null image, so the dialog gets no custom icon.
            return ShowYesNoCancelMessage(null, message, UIResources.lblYes, UIResources.lblNo, UIResources.lblCancel);
        }

        /// <summary>
        /// 0 is Yes and 1 is No. Everything else is Cancel, including closing the window, which the
        /// helper maps to the last index, 2.
        /// </summary>
        public static DialogResult ShowYesNoCancelMessage(Image image, string message, string yesButtonText, string noButtonText, string cancelButtonText, string informativeText = null)
        {
            switch (ShowActionsMessageWithInformativeText(image, message, informativeText, yesButtonText, noButtonText, cancelButtonText))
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
        /// Warning-icon version of the yes/no question, with the bool turned into Yes or No.
        /// </summary>
        public static DialogResult ShowYesNoWarningMessage(string message)
        {
            return ShowYesNoQuestionMessage(ImageResources.WarningLarge, message, Properties.UIResources.lblYes,
                Properties.UIResources.lblNo)
                ? DialogResult.Yes
                : DialogResult.No;
        }

        /// <summary>
        /// Only one wait window can exist at a time. The call is skipped while the splash screen is
        /// up or when a wait window already exists. Otherwise it pushes a status-bar message and
        /// stores both ids for HideWaitProgress, then shows the window without Run, so the caller
        /// continues at once. DoEvents then lets pending GTK events, such as drawing the new
        /// window, be handled.
        /// </summary>
        public static void ShowWaitProgress(string message)
        {
            if (SplashScreenManager.IsSplashScreenVisible)
            {
                return;
            }

            if (waitProgressWindow != null)
            {
                return;
            }

            var (contextId, notificationId) = PushStatusNotification(message);
            waitProgressNotificationID = notificationId;
            waitProgressNotificationContextID = contextId;
            
            waitProgressWindow = new WaitProgressWindow(message);
            waitProgressWindow.Show();
            waitProgressWindow.GrabFocus();
            ApplicationManager.DoEvents();
        }

        /// <summary>
        /// Returns the context and message ids that RemoveStatusNotification needs later; it
        /// requires FrmMain to be set.
        /// </summary>
        public static (uint contextId, uint notificationId) PushStatusNotification(string message)
        {
            return FrmMain.PushStatusMessage(message);
        }

        public static void RemoveStatusNotification(uint contextID, uint notificationID)
        {
            FrmMain.RemoveStatusMessage(contextID, notificationID);
        }

        /// <summary>
        /// A blank or whitespace-only custom message leaves the window's default text; the window
        /// runs modally and is then disposed.
        /// </summary>
        public static void ShowWaitingForVPN(int waitTime, string customMessage)
        {
            var window = new WaitingForVPNWindow(waitTime);
            if (!String.IsNullOrWhiteSpace(customMessage))
            {
                window.CustomMessage = customMessage;
            }
            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// Button 0 gives OK. The cancel button and a closed window, which maps to the last index,
        /// give Cancel.
        /// </summary>
        public static DialogResult ShowOkCancelWarningMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();
            return ShowActionsMessage(ImageResources.RibbonInformationLarge, message, Properties.UIResources.butOk,
                Properties.UIResources.lblCancel) == 0
                ? DialogResult.OK
                : DialogResult.Cancel;
        }

        public static bool ShowOkCancelConfirmationMessage(string message)
        {
            return ShowYesNoQuestionMessage(ImageResources.RibbonHelpLarge, message, 
                Properties.UIResources.butOk, Properties.UIResources.lblCancel);
        }

        /// <summary>
        /// Convenience overload with no informative text and horizontal buttons.
        /// </summary>
        public static int ShowActionsMessage(Image image, string message, params string[] buttons)
        {
            return ShowActionsMessageWithInformativeText(image, message, null, buttons);
        }

        public static int ShowActionsMessageWithInformativeText(Image image, string message, string informativeText, params string[] buttons)
        {
            return ShowActionsMessageWithInformativeText(image, message, informativeText, false, buttons);
        }

        /// <summary>
        /// Core of every ActionsMessageDialog prompt here. The result is the index of the button
        /// chosen. Closing the window, DeleteEvent, is turned into the last button's index, so the
        /// last button always stands for close or cancel. Example: three buttons and the window
        /// closed gives 2. With no buttons the same rule gives -1.
        /// </summary>
        public static int ShowActionsMessageWithInformativeText(Image image, string message, string informativeText, bool vertical, params string[] buttons)
        {
            using (var window = new ActionsMessageDialog(image, message, vertical, buttons) { InformativeText = informativeText})
            {
                var response = window.Run();

                return response == (int) ResponseType.DeleteEvent ? buttons.Length - 1 : response;
            }
        }

        /// <summary>
        /// Canceled for any response other than Ok; otherwise the passphrase the user entered is
        /// returned.
        /// </summary>
        public static ISharePasswordResult ShowPrivateKeyPassphrase(string parametersKeyData, string interactiveHost)
        {
            using (var window = new PrivateKeyPassphraseWindow(parametersKeyData, interactiveHost))
            {
                if (window.Run() != (int) ResponseType.Ok)
                {
                    return new SharePasswordResult {Canceled = true};
                }
                return new SharePasswordResult {Canceled = false, Passphrase = window.Passphrase, Key= window.Passphrase};
            }
        }

        /// <summary>
        /// ParameterValues is read whether the user pressed Ok or not; only the DialogResult tells
        /// the two cases apart.
        /// </summary>
        public static (DialogResult result, string[] values) ShowPromptCmdParameter(CustomParameters customParameters)
        {
            var window = new CustomParametersWindow(customParameters);

            try
            {
                return (window.Run() == (int)ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel, window.ParameterValues);
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Hides the splash screen, shows a warning with a single OK button and always returns
        /// false.
        /// </summary>
        public static bool ShowWarningMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();
            ShowActionsMessage(ImageResources.WarningLarge, message, Properties.UIResources.butOk);
            return false;
        }

        /// <summary>
        /// The wait action keeps pumping GTK events until the given token reports cancellation, so
        /// the UI stays responsive. The window's cancel action calls Cancel on the given source.
        /// The loop stops when the token is canceled, whether through that source or by code
        /// elsewhere.
        /// </summary>
        public static void ShowProxyPreAuthenticationWaitingPanel(CancellationTokenSource cancellationTokenSource, CancellationToken cancellationToken)
        {
            ShowCancellableWaitProgress(Properties.MsgResources.WaitingForProxyPreAuthentication, () =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    ApplicationManager.DoEvents();
                }
            }, cancellationTokenSource.Cancel);
        }

        /// <summary>
        /// Offers send-in-app, send-by-email (its label is null when email is disabled) and
        /// shareable-link, with cancel appended. SelectedResult is the chosen button's index, or -1
        /// for cancel or a closed window.
        /// </summary>
        public static IDaldevelSendResult ShowDaldevelSend(bool sendByEmailEnabled)
        {
            var response = ShowGenericCommandLinkPrompt(
                ImageResources.GetSectionImage(SvgNames.DaldevelSend),
                Properties.StaticResources.DaldevelSend, Properties.UIResources.lblSendInApp,
                sendByEmailEnabled ? Properties.UIResources.gbDaldevelSendEmail : null, 
                Properties.UIResources.gbDaldevelSendShareableLink);

            return new DaldevelSendResult {SelectedResult = response.Item2};
        }

        /// <summary>
        /// Runs the key agent window modally and destroys it when it closes.
        /// </summary>
        public static void ShowKeyAgentManager()
        {
            var window = new KeyAgentWindow();
            window.Run();
            window.Destroy();
        }
        
        /// <summary>
        /// Returns the generated private key text only when the user confirmed with Ok, otherwise
        /// null.
        /// </summary>
        public static string ShowSSHKeyGenerator(Connection connection = null)
        {
            var window = new SSHKeyGeneratorWindow(connection);
            string privateKey = null;
            if (window.Run() == (int)ResponseType.Ok)
            {
                privateKey = window.PrivateKeyText;
            }
            window.Destroy();
            
            return privateKey;
        }

        /// <summary>
        /// Values of zero or less return at once, and values under one second sleep once. Longer
        /// values sleep in whole-second steps and check ApplicationManager.IsClosing after each
        /// one, so shutdown is delayed by at most about a second. The remainder below a second is
        /// dropped. Example: 2500 gives two one-second sleeps, 2000 ms in total.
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
                return;
            }

            // Integer division: 1999 gives 1, so the sleep lasts only one second.
            var count = sleepTime/1000;

            for (var i = 0; i < count; i++)
            {
                Thread.Sleep(1000);
                if (ApplicationManager.IsClosing)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Seeds the window with the current account name and draws its QR code before running it.
        /// On Accept the info is reset, then either marked pre-configured with no key when the user
        /// chose to configure later, or given the raw key and marked configured. Either way its
        /// type is set to the authenticator. True means info changed; on any other response info is
        /// left as it was.
        /// </summary>
        public static bool ConfigureGoogleAuthenticator(TwoFactorInfo info, bool canConfigureLater)
        {
            var window = new GoogleAuthenticatorFactorWindow(canConfigureLater)
            {
                AccountName = info.AccountName
            };
            
            window.SetQRCodeImage();
            if(window.Run() == (int)ResponseType.Accept)
            {
                // Reset runs before the new values are assigned, so whatever it clears is then
                // filled from the window rather than kept from the old setup.
                info.Reset();
                info.AccountName = window.AccountName;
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
                info.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
                window.Dispose();
                return true;
            }
            window.Dispose();
            return false;
        }

        /// <summary>
        /// Always asks for a key (configure-later is off). Unlike ConfigureGoogleAuthenticator, it
        /// does not call Reset and leaves IsPreConfigured alone. On Accept it only sets account,
        /// key, type and IsConfigured.
        /// </summary>
        public static bool ConfigureGoogleAuthenticatorPreconfigured(TwoFactorInfo userTwoFactorInfo, string accountName=null)
        {
            var window = new GoogleAuthenticatorFactorWindow(false);
            // A null account name leaves the window's own default in place before the QR code is
            // drawn.
            if (accountName != null)
            {
                window.AccountName = accountName;
            }
            window.SetQRCodeImage();
            if(window.Run() != (int)ResponseType.Accept)
            {
                window.Dispose();
                return false;
            }

            userTwoFactorInfo.AccountName = window.AccountName;
            userTwoFactorInfo.Key = window.RawKey;
            userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
            userTwoFactorInfo.IsConfigured = true;
            window.Dispose();
            return true;
        }

        /// <summary>
        /// Same flow as ConfigureGoogleAuthenticator, but the window starts with the existing key
        /// and there is no account name; on Accept, info is reset and filled from the window.
        /// </summary>
        public static bool ConfigureYubikey(TwoFactorInfo info, bool canConfigureLater)
        {
            var window = new YubikeyFactorWindow(canConfigureLater)
            {
                Yubikey = info.Key
            };
            if(window.Run() == (int)ResponseType.Accept)
            {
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
            window.Dispose();
            return false;
        }

        /// <summary>
        /// Always asks for a key. On Accept it sets key, configured flag and type without calling
        /// Reset; false leaves the info untouched.
        /// </summary>
        public static bool ConfigureYubikeyPreconfigured(TwoFactorInfo userTwoFactorInfo)
        {
            var window = new YubikeyFactorWindow();
            if(window.Run() != (int)ResponseType.Accept)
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
        /// The account name is copied from DuoUsername into info and the window before Run. That
        /// change stays even when the user cancels. Only Ok, not Accept, counts as success; then
        /// info is reset and filled in the same way as the other configure methods.
        /// </summary>
        public static bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater, TwoFactorUsageMode twoFactorUsageMode)
        {
            var window = new DuoConfigurationWindow(canConfigureLater, info, twoFactorUsageMode);
            info.AccountName = info.DuoUsername;
            window.AccountName = info.AccountName;
            try
            {
                if(window.Run() == (int)ResponseType.Ok)
                //User clicked OK
                {
                    info.Reset();
                    info.AccountName = window.AccountName;
                    if (window.CanConfigureLater) //No duo key.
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
                    info.AuthenticationType = TwoFactorAuthenticationType.DuoSecurity;
                    return true;
                }
                return false;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Maps Ok to OK and Reject to Retry. Any other response, including closing the window,
        /// gives Cancel. The window starts with the account name from DuoUsername.
        /// </summary>
        public static DialogResult ConfigureDuo(TwoFactorInfo twoFactorInfo, TwoFactorUsageMode twoFactorUsageMode, bool enrollOnlyMode)
        {
            var window = new DuoConfigurationWindow(twoFactorInfo, twoFactorUsageMode, enrollOnlyMode);
            window.AccountName = twoFactorInfo.DuoUsername;
            try
            {
                switch (window.Run())
                {
                    case (int) ResponseType.Ok:
                        return DialogResult.OK;
                    case (int) ResponseType.Reject:
                        return DialogResult.Retry;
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
        /// The window is loaded with the group, connections and filter flags before its title is
        /// set and it runs. Null means canceled; otherwise CurrentGroup goes through
        /// StringUtils.NullToEmpty before it is returned.
        /// </summary>
        public static string SelectGroup(string title, string group, Connection[] connections, bool showSessionGroupOnly, bool showCredentialGroupOnly,
            bool showCurrentGroupButton, ConnectionViewMode viewMode)
        {
            using (var window = new SelectGroupWindow(dontIncludeRootButton: false, isExpandAll: false, isCommaSeparated: false))
            {
                window.LoadConnectionList(group, connections, showSessionGroupOnly, showCredentialGroupOnly,
                    showCurrentGroupButton, viewMode);
                window.Title = title;
                if (window.Run() != (int) ResponseType.Ok)
                {
                    return null;
                }

                return StringUtils.NullToEmpty(window.CurrentGroup);
            }
        }

        /// <summary>
        /// Maps the icon: Error and Warning use the large images, Question the help icon,
        /// Information the information icon, and any other value the application icon. The splash
        /// screen is hidden first. True only for the yes button.
        /// </summary>
        public static bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Information)
        {
            SplashScreenManager.HideSplashScreen();
            Image img;
            switch (messageBoxIcon)
            {
                case MessageBoxIcon.Error:
                    img = ImageResources.ErrorLarge;
                    break;
                case MessageBoxIcon.Warning:
                    img = ImageResources.WarningLarge;
                    break;
                case MessageBoxIcon.Question:
                    img = ImageResources.GetSectionImage(SvgNames.Help);
                    break;
                case MessageBoxIcon.Information:
                    img = ImageResources.GetSectionImage(SvgNames.Information);
                    break;
                default:
                    img = ImageManager.ApplicationLarge;
                    break;
            }
            return ShowYesNoQuestionMessage(img, message, Properties.UIResources.lblYes, Properties.UIResources.lblNo);
        }

        /// <summary>
        /// On Ok the code entered is copied into both Passphrase and Key, together with the
        /// trust-this-device choice; any other response gives Canceled.
        /// </summary>
        public static ISharePasswordResult ShowGoogleAuthenticatorLogin(string account)
        {
            var window = new GoogleAuthenticatorLoginWindow {Account = account};
            try
            {
                if (window.Run() != (int) ResponseType.Ok)
                {
                    return new SharePasswordResult {Canceled = true};
                }
                return new SharePasswordResult {Canceled = false, Passphrase = window.Key, Key = window.Key, TrustThisDevice = window.TrustThisDevice };
            }
            finally
            {
                window.Dispose();
            }

        }
        /// <summary>
        /// Same shape as ShowGoogleAuthenticatorLogin, with the key value copied into both
        /// Passphrase and Key.
        /// </summary>
        public static ISharePasswordResult ShowYubikeyLogin()
        {
            var window = new YubikeyLoginWindow();
            try
            {
                if (window.Run() != (int) ResponseType.Ok)
                {
                    return new SharePasswordResult {Canceled = true};
                }
                return new SharePasswordResult {Canceled = false, Passphrase = window.Yubikey, Key= window.Yubikey, TrustThisDevice = window.TrustThisDevice };

            }
            finally
            {
                window.Dispose();
            }
        }
        /// <summary>
        /// When canCancel is false, closing the window with DeleteEvent just runs the dialog again,
        /// so the user cannot leave that way. Any other response ends the loop. True only for Ok.
        /// </summary>
        public static bool ShowChangePassword(SecuritySubDataSource securitySubDataSource, UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
        {
            var window = new ChangePasswordWindow(securitySubDataSource, isCustomUser, user) {EnableCancelButton = canCancel};
            try
            {
                int result;
                do
                {
                    result = window.Run();
                } while (!canCancel && result == (int)ResponseType.DeleteEvent);
                return result == (int) ResponseType.Ok;
            }
            finally
            {
                window.Dispose();
            }
        }
        /// <summary>
        /// A null engine falls back to the current UI engine. The result is empty unless the user
        /// accepted, in which case it is the selected password.
        /// </summary>
        public static string ShowPasswordGenerator(bool withSelectButton, PasswordComplexity complexity = null, ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }
            var passwordWindow = new PasswordGeneratorWindow(withSelectButton, complexity, engine);

            var result = string.Empty;

            if (passwordWindow.Run() == (int)ResponseType.Accept)
            {
                result = passwordWindow.SelectedPassword;
            }

            passwordWindow.Dispose();

            return result;
        }

        /// <summary>
        /// The view is disposed on both paths; the password is read before disposal and returned
        /// only for Ok.
        /// </summary>
        public static ISharePasswordResult ShowOnePasswordLogin(string database)
        {
            var view = new OnePasswordPassphraseWindow{Database=database};
            if (view.Run() != (int) ResponseType.Ok)
            {
                view.Dispose();
                return new SharePasswordResult {Canceled = true};
            }

            var pass = view.Password;
            view.Dispose();
            return new SharePasswordResult {Canceled = false, Passphrase = pass};
        }

        /// <summary>
        /// True only when the settings window closes with Ok.
        /// </summary>
        public static bool ShowMyAccountSettings(MyAccountSettingsType myAccountSettingsType, ConnectionEngine engine)
        {
            var window = new MyAccountSettingWindow(myAccountSettingsType, engine);
            var response = (ResponseType)window.Run();
            window.Dispose();
            return response == ResponseType.Ok;
        }

        public static void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta)
        {
            EmbeddedViewManager.OpenUpdateAvailable(version, versionHistoryUrl, isBeta, true);
        }

        /// <summary>
        /// Like ShowUserLogin, but with a title and icon for this credential type. Cancel is true
        /// only for an exact Cancel response; any other response, such as closing the window,
        /// counts as not canceled. Domain, user name and password are read back in every case.
        /// </summary>
        public static IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password)
        {
            var view = new UserLoginView();
            try
            {
                var result = false;
                view.Title = Properties.UIResources.gbSecretServerCredentials;
                view.Image = ImageResources.CredentialSecretServerSmall.ToPixbuf();
                view.Password = password;
                view.Domain = domain;
                view.Username = userName;

                if (view.Run() == (int) ResponseType.Cancel)
                    result = true;

                return new UserLoginResult
                {
                    Cancel = result,
                    Domain = view.Domain,
                    UserName = view.Username,
                    Password = view.Password
                };
            }
            finally
            {
                view.Dispose();
            }
        }

        /// <summary>
        /// Prefills the view from the arguments. Cancel is set only for a Cancel response, and the
        /// fields are always read back from the view before it is disposed.
        /// </summary>
        public static IUserLoginResult ShowUserLogin(string userName, string domain, string password)
        {
            var view = new UserLoginView();
            
            try
            {
                var result = false;
                view.Password = password;
                view.Domain = domain;
                view.Username = userName;

                if (view.Run() == (int) ResponseType.Cancel)
                    result = true;

                return new UserLoginResult
                {
                    Cancel = result,
                    Domain = view.Domain,
                    UserName = view.Username,
                    Password = view.Password
                };
            }
            finally
            {
                view.Dispose();
            }
        }

        /// <summary>
        /// Sorts the keyboard layout table by Name, case-insensitive, before showing it. Ok sets
        /// the chosen LayoutCode and None sets an empty string; both return true. Any other
        /// response leaves the out value null and returns false.
        /// </summary>
        public static bool ShowKeyboardSelector(out string keyboardLayout)
        {
            keyboardLayout = null;

            var kbTable = RDPService.GetKeyboardLayoutDataTable();
            kbTable.Rows.Sort((x, y) => 
                string.Compare((string)x["Name"], (string)y["Name"], StringComparison.OrdinalIgnoreCase));
            var window = new KeyboardSelectionWindow(kbTable);

            var result = window.Run();
            if (result == (int)ResponseType.Ok)
            {
                keyboardLayout = (string)window.Keyboard["LayoutCode"];
            }
            else if (result == (int)ResponseType.None)
            {
                keyboardLayout = string.Empty;
            }

            window.Dispose();

            return keyboardLayout != null;
        }

        /// <summary>
        /// Shows the not-licensed window for the product type and engine, then disposes it.
        /// </summary>
        public static void ShowModuleNotLicensed(ProductLicense.ProductTypes productType, ConnectionEngine engine)
        {
            var window = new ModuleNotLicensedWindow(productType, engine);
            window.Run();
            window.Dispose();
        }

        public static bool ShowFeatureNotSupported()
        {
            // The message is built from the application name and the Enterprise edition name
            // placed into the resource format string.
            return ShowFeatureNotSupported(string.Format(Properties.MsgResources.ThisFeatureIsOnlyAvailableInXYEdition,
                ApplicationManager.ApplicationName, Properties.BusinessResources.ApplicationEdition_Enterprise));
        }

        /// <summary>
        /// Button 0 starts the purchase flow and 1 requests a trial. 2, the close button, and a
        /// closed window, mapped to 2, do nothing. The return value is always false.
        /// </summary>
        public static bool ShowFeatureNotSupported(string message)
        {
            switch (ShowActionsMessage(null, message, Properties.UIResources.butBuyEnterpriseEdition, Properties.UIResources.butRequestTrial,
                Properties.UIResources.lblClose))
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
        /// Null for cancel and also for an empty computer name, so callers never get an empty
        /// string.
        /// </summary>
        public static string SelectHost(IWindow window = null)
        {
            using (var selectHostnameWindow = new SelectComputerWindow())
            {
                if (selectHostnameWindow.Run() != (int)ResponseType.Ok || string.IsNullOrEmpty(selectHostnameWindow.Computer))
                {
                    return null;
                }

                return selectHostnameWindow.Computer;
            }
        }

        /// <summary>
        /// Null on any response other than Ok; otherwise the variable chosen in the window.
        /// </summary>
        public static string SelectVariable(SelectVariableParameter parameter)
        {
            var window = new SelectVariableWindow(parameter);
            try
            {
                if (window.Run() != (int)ResponseType.Ok)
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
        /// The window is prefilled with the connection name, the required flags and any existing
        /// comment and ticket number. Canceled for any response other than Ok; otherwise the edited
        /// comment and ticket are returned.
        /// </summary>
        public static ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment, string comment = null, string ticketNumber = null)
        {
            var window = new ConnectionLogOpenConnectionCommentWindow(isOpenCredentialComment, false)
            {
                Name = connectionName,
                IsRequired = commentIsRequired,
                IsTicketRequired = ticketNumberIsRequired,
                Comment = comment,
                TicketNumber = ticketNumber
            };

            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return new LogOpenConnectionComment {Canceled = true};
                }
                return new LogOpenConnectionComment {Canceled = false, Message = window.Comment, TicketNumber = window.TicketNumber};
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Shows the stored open-connection comment and ticket for a log entry; the response is not
        /// used.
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
        /// The end time is the current local time. When a ticket number already exists, it cannot
        /// be edited. On cancel the comment is null and the original ticket number is returned
        /// unchanged; on Ok both come from the window.
        /// </summary>
        public static (string comment, string ticketNumber) ShowConnectionLogCloseConnectionCommentView(string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired)
        {
            var window = new ConnectionLogCloseConnectionCommentWindow(startDate, DateTime.Now, false)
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
                if (window.Run() != (int)ResponseType.Ok)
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
        /// Shows the stored close comment for a log entry between its recorded start and end times;
        /// the response is not used.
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
        /// A null log entry gives Canceled at once without opening a window.
        /// </summary>
        public static IConnectionLogResult ShowEditConnectionLogCloseConnectionComment(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
            {
                return new ConnectionLogResult{Canceled = true};
            }

            var window = new ConnectionLogCloseConnectionCommentWindow(connectionLog.StartDateTime, connectionLog.EndDateTime, false)
            {
                Name = connectionLog.ConnectionName,
                Comment = connectionLog.ClosePrompt,
                TicketNumber = connectionLog.TicketNumber
            };

            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return new ConnectionLogResult {Canceled = true};
                }
                return new ConnectionLogResult {Canceled = false, Message = window.Comment, TicketNumber = window.TicketNumber};
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Same flow as the close-comment editor, using the open-connection window and the log's
        /// Prompt text.
        /// </summary>
        public static IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
            {
                return new ConnectionLogResult{Canceled = true};
            }

            var window = new ConnectionLogOpenConnectionCommentWindow(false, false)
            {
                Name = connectionLog.ConnectionName,
                Comment = connectionLog.Prompt,
                TicketNumber = connectionLog.TicketNumber
            };

            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return new ConnectionLogResult {Canceled = true};
                }
                return new ConnectionLogResult {Canceled = false, Message = window.Comment, TicketNumber = window.TicketNumber};
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// When no text is passed and the log file exists, the file is read in. Only the Notepad
        /// option shows it in the built-in viewer. The two other listed options go to
        /// ActionManager.ApplicationLogs, and any other option value shows nothing.
        /// </summary>
        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            if (string.IsNullOrEmpty(text) && File.Exists(FileManager.LogFileName))
            {
                text = FileUtils.ReadAllText(FileManager.LogFileName);
            }

            switch (OptionManager.Options.LocalLogRecord)
            {
                case LocalLogRecordType.Notepad:
                    var window = new ViewLogWindow(text, fileName, scrollToEnd, canClear);
                    window.Run();
                    window.Dispose();
                    break;
                case LocalLogRecordType.TextEditor:
                case LocalLogRecordType.Notepadpp:
                    ActionManager.ApplicationLogs();
                    break;
            }
        }

        /// <summary>
        /// Moves to the main thread the same way as the message methods. The password field is
        /// returned after the window closes, whatever button was used.
        /// </summary>
        public static string ShowLoginPassword(string title, Image icon, string passwordLabel = null, string host = null, bool isHideResponse = true)
        {
            if (!ThreadManager.IsMainThread)
            {
                return ThreadManager.InvokeAndReturn(() => { return ShowLoginPassword(title, icon, passwordLabel, host, isHideResponse); });
            }
            using (var form = new LoginPasswordWindow(title, icon, passwordLabel, host, isHideResponse))
            {
                form.Run();
                return form.Password;
            }
        }

        /// <summary>
        /// Synchronous wrapper over the callback overload; the result stays empty when the dialog
        /// is canceled, because the callback never runs.
        /// </summary>
        public static string ShowSelectFolder(string startingFolder = null)
        {
            string selectedFolder = string.Empty;
            ShowSelectFolder(folder =>
            {
                selectedFolder = folder;
            }, startingFolder);
            return selectedFolder;
        }

        public static void ShowSelectFolder(Action<string> action, string startingFolder = null)
        {
            using(var dialog = new FileChooserDialog(UIResources.lblSelectFolder, GetCurrentModalWindow(), FileChooserAction.SelectFolder, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSelect, ResponseType.Accept) { SelectMultiple = false })
            {
                if (string.IsNullOrEmpty(startingFolder))
                {
                    startingFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                }
                else
                {
                    if (File.Exists(startingFolder))
                    {
                        startingFolder = Path.GetDirectoryName(startingFolder);
                    }
                }

                if (Directory.Exists(startingFolder))
                {
                    dialog.SetCurrentFolderUri("file://" + startingFolder);
                }

                if (dialog.Run() != (int)ResponseType.Accept)
                {
                    return;
                }
                if(action != null)
                {
                    action(dialog.File?.Uri.LocalPath);
                }
            }
        }
        
        

        /// <summary>
        /// Cancel is set for any response other than Ok; user name and password are copied only on
        /// Ok.
        /// </summary>
        public static IUserLoginResult ShowLoginUsernamePassword(string username, string password, string title, Image icon, bool hideClearButton, bool validate)
        {
            var view = new LoginUsernamePasswordView(username, password, title, icon, hideClearButton, validate);
            try
            {
                var r = new UserLoginResult();
                if (view.Run() == (int)ResponseType.Ok)
                {
                    r.UserName = view.Username;
                    r.Password = view.Password;
                }
                else
                {
                    r.Cancel = true;
                }

                return r;
            }
            finally
            {
                view.Dispose();
            }
        }

        /// <summary>
        /// Returns the user name field after the view closes, whatever the response.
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
        /// Null as soon as the response is Cancel. Accept returns the window's EmailInfo. Any other
        /// response shows the window again, so the user must accept or cancel. The window is
        /// disposed on both exit paths.
        /// </summary>
        public static EmailInfo ShowRDMOSendDBSchemaMessageView(EmailInfo emailInfo, string body, IWindow window)
        {
            var sendSchemaMessageWindow = new RDMOSendSchemaMessageWindow(emailInfo, body, window);
            int response;
            do
            {
                response = sendSchemaMessageWindow.Run();
                if (response == (int)ResponseType.Cancel)
                {
                    sendSchemaMessageWindow.Dispose();
                    return null;
                }
            } while (response != (int)ResponseType.Accept);

            var emailInfoSent = sendSchemaMessageWindow.EmailInfo;
            sendSchemaMessageWindow.Dispose();
            return emailInfoSent;
        }


        /// <summary>
        /// Only works on the concrete MainWindow; false otherwise. Forced maximizing happens first,
        /// then a withdrawn window is shown and presented. KeepAbove is set and cleared at once, so
        /// the window is raised without keeping the keep-above flag.
        /// </summary>
        public static bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            if (mainForm is not MainWindow mainWindow)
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
        /// The window runs inside UIService.Invoke, and its outcome is passed back through the
        /// captured connection and canceled variables. Canceling throws
        /// UserCancelConnectionException after Invoke returns, so the exception is raised on the
        /// caller's thread.
        /// </summary>
        public static Connection ShowSelectCredentialsFromList(Connection[] credentials,
            string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            Connection connection = null;
            var canceled = false;
            
            UIService.Invoke(() =>
            {
                // The private-vault prefix is tested before it is stripped for the window.
                bool hideSharedCredentials = promptFromPrivateVault && PrivateConnectionManager.IsCurrent || !string.IsNullOrEmpty(groupName) && groupName.StartsWith("(PrivateVault)\\", StringComparison.Ordinal);
                // Replace removes every occurrence of the marker, not only the leading one.
                // Example: "(PrivateVault)\Servers" becomes "Servers" for the window.
                if (groupName.StartsWith("(PrivateVault)\\", StringComparison.Ordinal))
                {
                    groupName = groupName.Replace("(PrivateVault)\\", string.Empty);
                }

                var window = new SelectCredentialWindow(credentials, null, groupName, true, true, true, false)
                {
                    HideSharedCredentials = hideSharedCredentials
                };
                try
                {
                    if (window.Run() == (int)ResponseType.Accept)
                    {
                        connection = window.SelectedConnection;
                        return;
                    }

                    canceled = true;
                }
                finally
                {
                    window.Dispose();
                }
            });

            if (canceled)
            {
                throw new UserCancelConnectionException();
            }

            return connection;
        }

        /// <summary>
        /// The passphrase is read before disposal and returned only for Ok; any other response
        /// gives Canceled.
        /// </summary>
        public static ISharePasswordResult ShowSharePasswordPrompt(string sourceName=null)
        {
            var view = new PromptSharePasswordView {SourceName = sourceName};
            var response = (ResponseType)view.Run();
            var pass = view.Passphrase;
            view.Dispose();
            switch (response)
            {
                case ResponseType.Ok:
                    return new SharePasswordResult {Canceled = false, Passphrase = pass};
                default:
                    return new SharePasswordResult {Canceled = true};
            }
        }

        /// <summary>
        /// Any response other than Cancel, including closing the window, counts as success and
        /// returns the password field.
        /// </summary>
        public static ISQLiteLoginResult ShowSQLiteChangePassword(bool hideNoPassword)
        {
            var view = new ManagePasswordWindow();
            try
            {
                return view.Run() != (int)ResponseType.Cancel
                    ? new SQLiteLoginResult {Cancel = false, Password = view.Password }
                    : new SQLiteLoginResult{Cancel = true};
            }
            finally
            {
                view.Dispose();
            }
        }

        /// <summary>
        /// The view is created on the calling thread but run and disposed inside
        /// ThreadManager.Invoke, and the running thread's id is logged silently. The result starts
        /// as canceled and is replaced only on Ok; RememberCredentials is always false.
        /// </summary>
        public static ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt = false, bool isUnlockMode = false, bool rememberCredentialsVisible = true)
        {
            var view = new SQLServerLoginView(userName, userNameEditable, database, domain, integratedSecurity, isOfflinePrompt, isUnlockMode, rememberCredentialsVisible);
            var userLoginResult = new SQLServerLoginResult { Cancel = true };
            ThreadManager.Invoke(() =>
            {
                LogManager.LogSilentError($"SQLServerLoginView Run from {Thread.CurrentThread.ManagedThreadId}", true);
                if (view.Run() == (int)ResponseType.Ok)
                {
                    userLoginResult = new SQLServerLoginResult
                    {
                        Cancel = false,
                        Domain = view.Domain,
                        Password = view.Password,
                        RememberCredentials = false,
                        UserName = view.UserName
                    };
                }
                view.Dispose();
            }, false, false);
            return userLoginResult;
        }

        /// <summary>
        /// Canceled for any response other than Ok. On Ok the result carries the selected path,
        /// engine type, key and value, and Canceled keeps its default false.
        /// </summary>
        public static ISelectHashiCorpVaultEntryResult ShowSelectHashiCorpVaultEntry(HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, string token, string mountPoint)
        {
            var view = new SelectHashiCorpVaultEntryWindow(authenticationMethod, server, vaultNamespace, username, password, token, mountPoint);
            try
            {
                if (view.Run() != (int)ResponseType.Ok)
                {
                    return new SelectHashiCorpVaultEntryResult {Canceled = true};
                }

                return new SelectHashiCorpVaultEntryResult
                {
                    Path = view.SelectedVersionPath,
                    EngineType = view.SelectedEngineType,
                    Key = view.SelectedKey,
                    Value = view.SelectedValue,
                };
            }
            finally
            {
                view.Dispose();
            }

        }

        /// <summary>
        /// Skipped while a notification box is already in use; otherwise a popup anchored to parent
        /// is created through ThreadManager.Invoke.
        /// </summary>
        public static void ShowNotificationMessage(string message, Widget parent)
        {
            if (NotificationBox.InUse)
            {
                return;
            }
            ThreadManager.Invoke(() =>
            {
                var notificationBox = new NotificationBox(message) {RelativeTo = parent};
                notificationBox.Popup();
            }, false, false);
        }

        /// <summary>
        /// The logged user name is applied only when non-empty. Null means canceled; otherwise the
        /// filter options chosen in the window.
        /// </summary>
        public static LogFilter ShowUserActivityReportOptions(string loggedUserName)
        {
            using (var window = new UserActivityReportOptionsWindow())
            {
                if (!string.IsNullOrEmpty(loggedUserName))
                {
                    window.LoggedUserName = loggedUserName;
                }

                if (window.Run() != (int)ResponseType.Ok)
                {
                    return null;
                }

                return window.FilterOptions;
            }
        }

        public static void ShowAdministrationLogEntryView(ConnectionLogEntity log)
        {
            var window = new AdministrationLogEntryWindow(log);
            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// Object initializers assign in textual order, so Run finishes before the other window
        /// properties are read. The parent, credential and VPN choices are returned even when
        /// Canceled is true.
        /// </summary>
        public static IRefactoringSelectParentResult ShowSelectParentConnection(Connection[] availableParents)
        {
            var window = new SelectParentConnectionWindow(availableParents);
         
            var refactoringSelectParentResult = new RefractoringSelectParentResult()
            { 
                Canceled =  window.Run() != (int)ResponseType.Ok,
                UseParentCredentials = window.UseInheritedParentCredentials,
                UseInheritedVPN = window.UseInheritedVPN,
                NewParent = window.SelectedConnection
            };
            window.Dispose();

            return refactoringSelectParentResult;
        }

        public static void ShowViewPamCertificate(IPamAccountViewModel account, PamCertificateInfo certificateInfo)
        {
            var window = new ViewPamCertificateWindow(account, certificateInfo);
            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// Null unless the user confirmed with Ok.
        /// </summary>
        public static string PromptForHostName()
        {
            using (var window = new EnterHostNameWindow())
            {
                return window.Run() == (int)ResponseType.Ok ? window.Host : null;
            }
        }

        /// <summary>
        /// Shows the old value for editing and returns the new name only on Ok, otherwise null.
        /// </summary>
        public static string ShowEntryPrompt(string headerTitle, Image headerImage, string entryLabel, string oldValue = "")
        {
            using (var window = new NewNameWindow() { HeaderTitle = headerTitle, HeaderImage = headerImage, Label = entryLabel, OldName = oldValue })
            {
                return window.Run() == (int)ResponseType.Ok ? window.NewName : null;
            }
        }

        #region Nested type: LogOpenConnectionComment
        /// <summary>
        /// Holds the secure message outcome; Message and Recipients stay null when Cancel is true.
        /// </summary>
        class DaldevelSendSecureMessageResult : IDaldevelSendSecureMessageResult
        {
            public bool Cancel { get; set; }
            public DataSourceMessage Message { get; set; }
            public string[] Recipients { get; set; }
        }
        /// <summary>
        /// Holds the index chosen in ShowDaldevelSend, or -1 for cancel.
        /// </summary>
        class DaldevelSendResult : IDaldevelSendResult
        {
            public int SelectedResult { get; set; }
        }

        class BeforeConnectionPromptResult : IBeforeConnectionPromptResult
        {
            public bool Canceled { get; set; }
            public string Variable { get; set; }
        }

        class ConnectionLogResult : IConnectionLogResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
            public string TicketNumber { get; set; }
        }

        class LogOpenConnectionComment : ILogOpenConnectionComment
        {
            public bool Canceled { get; set; }
            public string TicketNumber { get; set; }
            public string Message { get; set; }
        }

        class HubOfflinePasswordResult : IHubOfflinePasswordResult
        {
            public bool Canceled { get; set; }
            public byte[] PrivateKeyBytes { get; set; }
        }
        #endregion

        #region Nested type: RDMSLoginResult

        class RDMSLoginResult : IRDMSLoginResult
        {
            public bool Canceled { get; set; }
            public bool GoOffline { get; set; }
            public string Password { get; set; }
            public bool RememberPassword { get; set; }
            public string UserName { get; set; }
        }

        #endregion

        #region Nested type: SharePasswordResult

        /// <summary>
        /// Shared result for passphrase and second-factor prompts. Depending on the prompt, Key and
        /// Passphrase may hold the same value, and TrustThisDevice is filled only by the
        /// second-factor logins.
        /// </summary>
        class SharePasswordResult : ISharePasswordResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
            public string Passphrase { get; set; }
            public bool TrustThisDevice { get; set; }
        }

        #endregion

        #region Nested type: XmlMasterKeyResult

        class XmlMasterKeyResult : IXmlMasterKeyResult
        {
            public bool Canceled { get; set; }
            public string MasterKey { get; set; }
        }

        #endregion

        #region Nested type: SelectPasswordListEntryResult

        class SelectPasswordListEntryResult : ISelectPasswordListEntryResult
        {
            public bool Canceled { get; set; }
            public PasswordListItem Result { get; set; }
        }

        #endregion

        #region Nested type: SQLiteLoginResult

        class SQLiteLoginResult : ISQLiteLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
        }

        #endregion

        #region Nested type: SQLServerLoginResult

        class SQLServerLoginResult : ISQLServerLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public bool RememberCredentials { get; set; }
            public string UserName { get; set; }
        }

        #endregion

        #region Nested type: UserLoginResult

        class UserLoginResult : IUserLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        #endregion

        #region Nested type: RefractoringSelectParentResult

        class RefractoringSelectParentResult: IRefactoringSelectParentResult
        {
            public bool Canceled { get; set; }
            public Connection NewParent { get; set; }
            public bool UseInheritedVPN { get; set; }
            public bool UseParentCredentials { get; set; }
        }

        #endregion

        #region Nested type: SelectHashiCorpVaultEntryResult

        /// <summary>
        /// Result of the vault entry picker; MountPoint is not filled by
        /// ShowSelectHashiCorpVaultEntry.
        /// </summary>
        class SelectHashiCorpVaultEntryResult : ISelectHashiCorpVaultEntryResult
        {
            public bool Canceled { get; set; }
            public HashiCorpVaultEngineType? EngineType { get; set; }
            public string Key { get; set; }
            public string MountPoint { get; set; }
            public string Path { get; set; }
            public string Value { get; set; }
        }

        #endregion

        /// <summary>
        /// The single open wait window, or null; ShowWaitProgress creates it only when null, and
        /// HideWaitProgress nulls it again.
        /// </summary>
        private static WaitProgressWindow waitProgressWindow = null;

        /// <summary>
        /// Ids returned by PushStatusNotification when the wait window opens, kept so
        /// HideWaitProgress can remove that exact status-bar message.
        /// </summary>
        private static uint waitProgressNotificationContextID = 0;
        private static uint waitProgressNotificationID = 0;
    }
}
