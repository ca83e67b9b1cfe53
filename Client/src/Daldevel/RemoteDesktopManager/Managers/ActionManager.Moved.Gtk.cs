// Members of ActionManager moved whole from ActionManager.3.cs, .4.cs, .9.cs, .10.cs and .14.cs (another version's pieces,
// the engine first, that stay out of the Linux program as copies): no piece of the version it builds holds them.
// At the end, the engine-first hand-ons the action states call.
// The Linux program's only (listed in Client.Gtk.props); the macOS program builds its own forms in 024.
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Windows.Search;
using Client.Windows.ConnectionSettings;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static bool CanEdit(ConnectionEngine engine, Connection connection)
        {
            if (connection is null || connection.IsExternalRepository)
            {
                return false;
            }

            // Editing also needs the data source to be online or writable offline.
            return engine.Security.EnableEdit(connection) && OfflineManager.IsOnlineOrWritableOffline;
        }

        public static void CopyCredentialsOTP(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            connection = DoRefreshBeforeCopyFromEntry(null, connection);
            connection = connection.Copy();
            if (!engine.Security.CanCopyOTP(connection))
            {
                return;
            }

            OpenSessionComment promptMessage;
            try
            {
                promptMessage = ConnectionManager.GetMessagePasswordViewed(connection, engine);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true, engine))
            {
                return;
            }

           
            string sharedSecret = null;
            OtpHelper.SetOTPInfo(connection, ref sharedSecret, engine);

            var otpResult = OtpHelper.Generate(engine, connection, true, false);
            if (otpResult == null)
            {
                UIManager.ShowMessage(MsgResources.NoOTPToCopyToTheClipboard);
            }
            else if (otpResult.Status != OTPResultStatus.Success || string.IsNullOrEmpty(otpResult.Code) || otpResult.Code == "0")
            {
                if (otpResult.Status != OTPResultStatus.HasExpired)
                {
                    UIManager.ShowErrorMessage(OtpHelper.GetErrorMessage(otpResult.Status), null);
                }
            }
            else if (ClipboardManager.Copy(engine, otpResult.Code, false, false))
            {
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.ErDarkLarge2));
                DataEntryConnectionTypeManager.TouchCopyOneTimePassword(engine, connection, promptMessage);
            }

            // This check-in runs whatever the outcome of the copy above. It happens only when the
            // entry is checked out "in use" by the current user.
            var info = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            var userId = engine.Context.User.UserID;
            if (info.CheckoutMode == CheckOutMode.InUse && info.IsCheckedOutByMe(userId)) 
            {
                CheckIn(connection, true, engine);
            }
        }

        public static void ShowMultiVaultSearch(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            // The multi-vault search window follows the same reuse rule: one window, reloaded with
            // the given engine each time.
            if (UIManager.MultiVaultSearchWindow == null)
                UIManager.MultiVaultSearchWindow = new MultiVaultSearchWindow();

            UIManager.MultiVaultSearchWindow.LoadEngine(engine);
            UIManager.MultiVaultSearchWindow.Present();
            UIManager.MultiVaultSearchWindow.GrabFocus();
        }

        /// <summary>
        /// Shows the entry security analyzer.
        /// </summary>
        /// <param name="engine">Engine</param>
        public static void ShowEntrySecurityAnalyzer(ConnectionEngine engine)
        {
            AnalyticsManager.AddOpenedReportEvent(ReportType.EntrySecurityAnalyzer);
            var viewModel = new CynoNor.EntrySecurityAnalyzerViewModel(engine);
            // Not disposed once opened: GtkSharp 3.1.2's Dispose drops the wrappers of the tab's live widgets.
            var view = new EmbeddedAvaloniaView<CynoNor.EntrySecurityAnalyzerViewModel>(engine, null, viewModel);
            {
                // The interpolation leaves a "{0}" placeholder that string.Format then fills. For
                // example, a menu text "Analyzer" with vault "Ops" gives "Analyzer - Ops". An
                // empty vault name gives the menu text alone.
                var title = string.IsNullOrEmpty(engine.Repository.Name)
                    ? UIResources.mnuEntrySecurityAnalyzer
                    : string.Format($"{UIResources.mnuEntrySecurityAnalyzer} - {{0}}", engine.Repository.Name);
                view.SetTitle(title);
                // The title is set on both the view and its view model so they show the same text.
                viewModel.Title = title;
                var icon = ImageResources.GetSvgSmallImage(SvgNames.EntrySecurityAnalyzer,
                    ImagePaletteType.TreeIcon, ImageEffect.None);
                EmbeddedViewManager.Open(engine, null, view, false, OpenConnectionMode.Default, false, icon);
            }
        }

		public static void ShowPasswordAnalyzer(ConnectionEngine engine)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			AnalyticsManager.AddOpenedReportEvent(ReportType.PasswordAnalyzer);

			var viewModel = new CynoNor.PasswordAnalyzerViewModel(engine);
			var resultControl =
				new EmbeddedAvaloniaView<CynoNor.PasswordAnalyzerViewModel>(engine, null, viewModel);

			// The repository name is added to the title only when it is non-empty.
			if (string.IsNullOrEmpty(engine.Repository.Name))
			{
				resultControl.SetTitle(UIResources.mnuPasswordAnalyzer);
			}
			else
			{
				resultControl.SetTitle(string.Format(UIResources.mnuPasswordAnalyzer + " - {0}", engine.Repository.Name));
			}

			// The view model takes the title after SetTitle so both show the same text.
			viewModel.Title = resultControl.Title;
			EmbeddedViewManager.Open(engine, null, resultControl, false, OpenConnectionMode.Switch,
			                         false, ImageResources.GetSvgSmallImage(SvgNames.PasswordAnalyser, ImagePaletteType.Default), true);
		}

		public static void ShowPrivilegedSessionMonitoring(ConnectionEngine engine)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);
			AnalyticsManager.AddFeatureEvent(FeatureType.PrivilegedSessionMonitoring, FeatureTypeMetadataAction.Open, "");
			
			try
			{
				UIManager.ShowWaitProgress(MsgResources.Processing);

				EmbeddedPrivilegedSessionMonitoring view = new EmbeddedPrivilegedSessionMonitoring(engine, null);
				EmbeddedViewManager.Open(engine, null, view, false, OpenConnectionMode.ReplaceCurrentSession, false, ImageResources.GetRibbonSmall(SvgNames.PrivilegedAccount), true);
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Group holds ';'-separated folder paths using '\' between levels. A path equal to an old
		/// group becomes the new group. A path that only contains the first old group gets its
		/// leading levels overwritten by the new group's levels, e.g. "A\B\C" moved from "A\B" to
		/// "X\Y" becomes "X\Y\C". Any other path is dropped. When no old groups are found, only the
		/// final clean-up runs.
		/// </summary>
		internal static Connection UpdateConnectionGroup(Connection newConnection, string group, string oldGroup)
        {
			var oldGroupArray = oldGroup == null ? GetSelectedOldGroups(newConnection, group) : oldGroup.ToSingleArray();

			var currentGroupTab = newConnection.Group.Split(';');

			for (int i = 0; i < currentGroupTab.Length; i++)
			{
				if (oldGroupArray != null)
				{
					if (oldGroupArray.Contains(currentGroupTab[i]))
					{
						if (newConnection.GroupMain == currentGroupTab[i])
						{
							// Keeps the main group pointing at the path being renamed.
							newConnection.ResetGroupMain(group);
						}
						currentGroupTab[i] = group;
					}
					else
					{
						var names = currentGroupTab[i].Split('\\');
						
						if (!currentGroupTab[i].Contains(oldGroupArray[0]))
						{
							currentGroupTab[i] = string.Empty;
						}
						else
						{
                            var groupNames = group.Split('\\');
                            for (int j = 0; j < groupNames.Length; j++)
                            {
                                names[j] = groupNames[j];
                            }
							// Distinct also merges repeated level names, so "X\Y\X" collapses to
							// "X\Y".
							currentGroupTab[i] = string.Join("\\", names.Distinct());
						}
					}
				}
			}

			// Removes blank and duplicate paths left by the loop.
			newConnection.Group = string.Join(";", currentGroupTab.Where(g => !string.IsNullOrWhiteSpace(g)).Distinct());
			return newConnection;
        }

		internal static string[] GetSelectedOldGroups(Connection connection, string groupName)
        {
            var selectedNodes = UIManager.CurrentTreeConnectionSource?.CurrentSelectedNodes;

			// A sub-connection's folder is its grandparent node; for other entries it is the
			// parent node. Only nodes whose folder tag equals groupName are returned, and the
			// result is null when there is no tree source.
			if (connection.IsSubConnection)
            {
                return selectedNodes?
                    .Where(x => x.ParentNode?.Tag != null && !string.IsNullOrWhiteSpace(x.ParentNode.ParentNode?.Tag as string) && (x.ParentNode?.ParentNode?.Tag as string)!.Equals(groupName))
                    .Select(x =>  x.ParentNode?.ParentNode?.Tag ?? string.Empty)
                    .OfType<string>()
                    .ToArray();
            }

            return selectedNodes?
				.Where(x => x.ParentNode?.Tag is not null && !string.IsNullOrWhiteSpace(x.ParentNode.Tag as string) && (x.ParentNode?.Tag as string)!.Equals(groupName))
				.Select(x => x.ParentNode?.Tag ?? string.Empty)
				.OfType<string>()
				.ToArray();
        }

        // The forms the action states (the engine first) and the other version's pieces write, handing on to this
        // edition's members (the engine after the entry); the macOS program builds its own (ActionStateCallForms.Mac.cs).
        public static void ExportDataEntry(ConnectionEngine engine, ConnectionExportType connectionExportType, Connection[] connections) => ExportDataEntry(connectionExportType, connections, engine);

        public static bool CopyDomain(ConnectionEngine engine, Connection connection) => CopyDomain(connection, engine);

        public static void ViewPassword(ConnectionEngine engine, Connection connection) => ViewPassword(connection, engine);

        public static void ViewOTPPassword(ConnectionEngine engine, Connection connection) => ViewOTPPassword(connection, engine);

        public static void CheckOut(ConnectionEngine engine, IConnectionSource source) => CheckOut(source, engine);

        public static bool CanViewPassword(ConnectionEngine engine, Connection connection) => CanViewPassword(connection, engine);

        public static void ShowDiagnostic(ConnectionEngine engine) => ShowDiagnostic();

        public static bool CopyUserNameAndPassword(Connection connection) => CopyUserNameAndPassword(connection, null);

        public static void ViewConnectionHistory(ConnectionEngine engine, Connection currentConnection, bool isRevertAllowed) => ViewConnectionHistory(currentConnection, isRevertAllowed);

        public static void ViewPamDashboard(ConnectionEngine engine) => ViewPamDashboard();

        public static void ViewAdministrationLogs(ConnectionEngine engine) => ViewAdministrationLogs();

        /// <summary>
        /// The backup history of the current data source.
        /// </summary>
        public static void ShowBackupHistory() => ShowBackupHistory(ConnectionManager.DataSource);

        /// <summary>
        /// The action states name the engine's own data source; the options window opens on the current one.
        /// </summary>
        public static void EditDataSource(ConnectionEngine engine, string dataSourceID) => EditDataSource();

        public static void ShowAbout()
        {
            var window = new Client.Windows.AboutWindow();
            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// The multi-vault search window on the current engine.
        /// </summary>
        public static void ShowMultiVaultAdvancedSearch() => ShowMultiVaultSearch(null);

        /// <summary>
        /// The shared action states' names for this edition's data-source settings, permissions, security
        /// management and log windows; the settings and permissions need the enterprise edition, as on macOS.
        /// </summary>
        public static void EditDataSourceSettings()
        {
            if (!RegistrationManager.ValidateEnterprise())
                return;

            DataSourceSystemSettings(ConnectionManager.DataSource.Engine);
        }

        public static void EditDataSourcePermissions()
        {
            if (!RegistrationManager.ValidateEnterprise())
                return;

            DataSourceSystemPermissions();
        }

        public static void EditUsers() => UsersManagement();

        public static void EditSecurityGroups() => UserGroupsManagement();

        public static void EditRepositories() => RepositoriesManagement();

        public static void ViewApplicationLog() => ApplicationLogs();

        public static void ViewLogGlobal() => ViewSharedConnectionLogs();

        public static void Clone(IConnectionSource connectionSource) => DuplicateConnection(connectionSource);

        /// <summary>
        /// The key generator on its own, for no entry.
        /// </summary>
        public static void ShowSShKeyGenerator()
        {
            var window = new Client.Windows.SSHKeyGeneratorWindow(null);
            window.Run();
            window.Destroy();
        }

        /// <summary>
        /// Opens the recorded terminal session player on the given file; null lets the player ask for one.
        /// </summary>
        public static void ShowTrpPlayer(string fileName = null)
        {
            using var window = new Client.Windows.TerminalPlaybackTRPWindow();
            if (!string.IsNullOrEmpty(fileName))
                window.LoadFile(fileName);
            window.Run();
        }
    }
}
