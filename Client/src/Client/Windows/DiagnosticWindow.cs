using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Windows
{
	/// <summary>
	/// The diagnostic window (ActionManager.ShowDiagnostic): the system, permission and option values on its first
	/// page, the data source analysis on its second, and the report sent to support.
	/// </summary>
	public class DiagnosticWindow : BaseWindow
	{
		// The data source page; its analysis is rebuilt every time it is selected.
		private const int DATA_SOURCE_PAGE = 1;

#pragma warning disable CS0649
		[Builder.Object] private readonly Label lblIsSupportedOS;
		[Builder.Object] private readonly Label valIsSupportedOS;
		[Builder.Object] private readonly Label lblIsAdministrator;
		[Builder.Object] private readonly Label valIsAdministrator;
		[Builder.Object] private readonly Label lblIsSystemAdministrator;
		[Builder.Object] private readonly Label valIsSystemAdministrator;
		[Builder.Object] private readonly Label lblIsDatabaseAdministrator;
		[Builder.Object] private readonly Label valIsDatabaseAdministrator;
		[Builder.Object] private readonly Label lblWorkspaceSize;
		[Builder.Object] private readonly Label valWorkspaceSize;
		[Builder.Object] private readonly Label lblSupportsAutomaticGraphicsSwitching;
		[Builder.Object] private readonly Label valSupportsAutomaticGraphicsSwitching;
		[Builder.Object] private readonly Label lblIsInternetConnected;
		[Builder.Object] private readonly Label valIsInternetConnected;
		[Builder.Object] private readonly Label lblAllowMultiInstance;
		[Builder.Object] private readonly Label valAllowMultiInstance;
		[Builder.Object] private readonly Label lblDebugLevel;
		[Builder.Object] private readonly Label valDebugLevel;
		[Builder.Object] private readonly Label lblRunningSince;
		[Builder.Object] private readonly Label valRunningSince;
		[Builder.Object] private readonly Label lblSandboxingEnabled;
		[Builder.Object] private readonly Label valSandboxingEnabled;
		[Builder.Object] private readonly Label lblRDPRenderingEngine;
		[Builder.Object] private readonly Label valRDPRenderingEngine;
		[Builder.Object] private readonly Label lblARDRenderingEngine;
		[Builder.Object] private readonly Label valARDRenderingEngine;
		[Builder.Object] private readonly Label lblVNCRenderingEngine;
		[Builder.Object] private readonly Label valVNCRenderingEngine;
		[Builder.Object] private readonly Label lblTabSystem;
		[Builder.Object] private readonly Label lblTabDataSource;
		[Builder.Object] private readonly TextView tvDataSourceInfos;
		[Builder.Object] private readonly Button butSend;
		[Builder.Object] private readonly Button butLaunchProfiler;
		[Builder.Object] private readonly Button butClose;
#pragma warning restore CS0649

		// The data source is read once, when the window opens; the analysis page uses this one.
		private readonly BaseConnectionDataSource dataSource;

		public DiagnosticWindow() : base()
		{
			Title = UIResources.FrmDiagnostic_WizardTitle;

			lblTabSystem.Text = UIResources.lblSystem;
			lblTabDataSource.Text = UIResources.lblDataSource;
			lblIsAdministrator.Text = UIResources.lblIsAdministrator;
			lblIsSystemAdministrator.Text = UIResources.lblIsSystemAdministrator;
			lblIsDatabaseAdministrator.Text = UIResources.lblIsDatabaseAdministrator;
			lblWorkspaceSize.Text = UIResources.lblWorkspaceSize;
			lblSupportsAutomaticGraphicsSwitching.Text = UIResources.lblSupportsAutomaticGraphicsSwitching;
			lblIsInternetConnected.Text = UIResources.lblIsInternetConnected;
			lblAllowMultiInstance.Text = UIResources.lblAllowMultiInstance;
			lblDebugLevel.Text = UIResources.lblDebugLevel;
			lblRunningSince.Text = UIResources.lblRunningSince;
			lblSandboxingEnabled.Text = string.Format("{0}: {1}", UIResources.lblRDP, UIResources.lblSandboxingEnabled);
			lblRDPRenderingEngine.Text = string.Format("{0}: {1}", UIResources.lblRDP, UIResources.lblRenderingEngine);
			lblARDRenderingEngine.Text = string.Format("{0}: {1}", UIResources.gbARD, UIResources.lblRenderingEngine);
			lblVNCRenderingEngine.Text = string.Format("{0}: {1}", UIResources.lblVNC, UIResources.lblRenderingEngine);
			butSend.Label = UIResources.butSend;
			butLaunchProfiler.Label = UIResources.mnuProfiler;
			butClose.Label = UIResources.butClose;

			dataSource = EngineCurrencyManager.DataSourceEngine.DataSource;

			LoadData();
		}

		/// <summary>
		/// Shows the current system, permission and option values.
		/// </summary>
		private void LoadData()
		{
			// The OS description is itself the label of the line telling whether that OS is supported.
			lblIsSupportedOS.Text = Kernel.SystemService.OSInfo;
			valIsSupportedOS.Text = FormatYesNo(Kernel.SystemService.IsSupportedOS);

			valIsAdministrator.Text = FormatYesNo(SecurityManager.IsAdministrator);

			bool isSystemAdministrator = false;
			bool isDatabaseAdministrator = false;
			// When offline, the two administrator flags stay false.
			if (!OfflineManager.IsOffline)
			{
				// Reading Security can throw. The error is logged silently so the remaining fields still load.
				try
				{
					isSystemAdministrator = Kernel.ConnectionService.DataSource != null && Kernel.ConnectionService.DataSource.IsAdvancedDataSource && Kernel.ConnectionService.DataSource.Security.IsSystemAdministrator;
					isDatabaseAdministrator = Kernel.ConnectionService.DataSource != null && Kernel.ConnectionService.DataSource.IsAdvancedDataSource && Kernel.ConnectionService.DataSource.Security.IsDatabaseAdministrator;
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);
				}
			}
			valIsSystemAdministrator.Text = FormatYesNo(isSystemAdministrator);
			valIsDatabaseAdministrator.Text = FormatYesNo(isDatabaseAdministrator);

			// When the current embedded form is no widget, the size is left empty.
			var view = EmbeddedViewManager.CurrentEmbeddedForm as Widget;
			valWorkspaceSize.Text = view == null ? string.Empty : string.Format("{0} x {1}", view.Allocation.Width, view.Allocation.Height);

			valSupportsAutomaticGraphicsSwitching.Text = FormatYesNo(OptionManager.Options.SupportsAutomaticGraphicsSwitching);
			valIsInternetConnected.Text = FormatYesNo(Kernel.ApplicationService.IsInternetConnected);
			valAllowMultiInstance.Text = FormatYesNo(OptionManager.Options.AllowMultiInstance);
			valDebugLevel.Text = OptionManager.Options.DebugLevel.ToString();
			valRunningSince.Text = Kernel.ApplicationService.RunningSinceText;
			valSandboxingEnabled.Text = FormatYesNo(OptionManager.Options.RDPApplicationIntegrationMode == ApplicationIntegrationMode.Sandbox);
			valRDPRenderingEngine.Text = OptionManager.Options.RDPRenderingEngine.ToString();
			valARDRenderingEngine.Text = OptionManager.Options.ARDRenderingEngine.ToString();
			valVNCRenderingEngine.Text = OptionManager.Options.VNCRenderingEngine.ToString();
		}

		private void LoadDataSourceInfo()
		{
			tvDataSourceInfos.Buffer.Text = dataSource.CreateDataSourceAnalysis();
		}

		/// <summary>
		/// The report is the core's (the lines this window shows, then the data source analysis), with the
		/// workspace size, which only the window knows.
		/// </summary>
		private string GetDiagnosticReport()
		{
			return string.Format("{0}: {1}", UIResources.lblWorkspaceSize, valWorkspaceSize.Text) + Environment.NewLine
				+ DiagnosticManager.CreateDiagnosticReport(EngineCurrencyManager.DataSourceEngine);
		}

		private static string FormatYesNo(bool value)
		{
			return value ? UIResources.FormMessageYes : UIResources.FormMessageNo;
		}

		private void OnSwitchPage(object sender, SwitchPageArgs args)
		{
			if (args.PageNum == DATA_SOURCE_PAGE)
			{
				LoadDataSourceInfo();
			}
		}

		private void OnCloseClicked(object sender, EventArgs args)
		{
			Close();
		}

		private void OnLaunchProfilerClicked(object sender, EventArgs args)
		{
			// The profiler viewer is opened before this window closes.
			ActionManager.ShowProfiler();
			Close();
		}

		private void OnSendClicked(object sender, EventArgs args)
		{
			// The thank-you message appears only when the message was sent.
			if (RDMOManager.SendSupportMessage("Diagnostic: ", GetDiagnosticReport(), true, null))
			{
				Kernel.UIService.ShowMessage(MsgResources.YourDiagnosticReportWasSentToUsThankYou);
			}
		}
	}
}
