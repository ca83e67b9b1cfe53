/*
 * Renders the selected entry's overview as HTML in a WebView for dashboard subclasses, matching
 * the current light or dark appearance. After the nib loads, the controller observes its view's
 * frame. Each frame change rechecks the appearance and, if it flipped, rebuilds the overview on a
 * background task. LoadConnectionOverview exports the connection to HTML, optionally substitutes
 * variables, and hands the result to the WebView on the UI thread through ThreadManager.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Client.Scaffolds.Controllers;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using WebKit;
using WebView = WebKit.WebView;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	public abstract class BaseDashboardViewController : ConnectionModelViewController
	{
		/// <summary>
		/// Last appearance seen. It picks the Dark or Light HTML export and lets frame changes
		/// detect a theme switch.
		/// </summary>
		bool isDarkMode;

		protected readonly WebView overviewPanelView = new WebView();

		/// <summary>
		/// The application's main menu, whose commands the dashboards' action panels show.
		/// </summary>
		protected static MainMenuManager MainMenuManager => Kernel.MainMenuManager;

		/// <summary>
		/// The kind of entry the dashboard shows, so a dashboard refreshes only for its own kind.
		/// </summary>
		protected bool IsGroupSelected => ConnectionModel?.Connection != null && ConnectionDefinitionManager.IsGroupType(ConnectionModel.Connection);

		protected bool IsContactSelected => ConnectionModel?.Connection?.ConnectionType == ConnectionType.Contact;

		protected bool IsSmartFolderSelected => ConnectionModel?.Connection?.ConnectionType == ConnectionType.SmartFolder;

		public BaseDashboardViewController(IntPtr handle) : base(handle)
		{
			
		}

		public BaseDashboardViewController(string nibName) : base(nibName)
		{
			
		}

		[Export("initWithCoder:")]
		public BaseDashboardViewController(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			overviewPanelView.PolicyDelegate = new BaseWebPolicyDelegate(false);

			this.ObservingHandler.StartObserving(View, nameof(View.Frame), NSKeyValueObservingOptions.New, OnViewFrameChanged);
		}

		void OnViewFrameChanged(string keypath, NSObject ofObject, NSDictionary change)
		{
			// The appearance is read through ThreadManager, with false as the fallback. isDarkMode
			// is updated before the reload, so the background load can skip its own theme check.
			var currentValue = ThreadManager.InvokeAndReturn(() => View.IsDarkMode(), false);

			if (currentValue != isDarkMode)
			{
				isDarkMode = currentValue;
				Task.Run(() => LoadConnectionOverview(false));
			}
		}

		protected void LoadConnectionOverview(bool needsThemeCheck = true)
		{
			// Callers that did not just refresh isDarkMode pass true, so the appearance is read
			// from the view before the export.
			if (needsThemeCheck)
			{
				ThreadManager.Invoke(() => isDarkMode = View.IsDarkMode());
			}

			if (ConnectionModel?.Connection == null)
			{
				// With no entry selected, the panel is cleared instead of exported.
				ThreadManager.Invoke(() => overviewPanelView.NavigateToEmpty());
				return;
			}


			var schemeMode = HtmlExportMode.Normal;
			var isClassic = OptionManager.Options.UseClassicDashboardOverview;

			if (isClassic)
			{
				schemeMode = HtmlExportMode.Wiki;
			}

			try
			{
				string html;
				html = HtmlExportManager.Export(new[] { ConnectionModel.Connection }.ToList(), ConnectionModel.NameExpanded, new HtmlExportParameters
				{
					Mode = schemeMode,
					ShowState = true,
					Appearance = isDarkMode ? HtmlExportAppearance.Dark : HtmlExportAppearance.Light
				});

				var connection = ConnectionModel.Connection.Clone(true, true);
				connection.AllowPasswordVariable = false;

				// Variables are replaced only in classic mode. For a data entry, this happens only
				// when it has no secure note connection type and its note is not Markdown.
				// Replacement uses a clone with AllowPasswordVariable turned off, so the shown
				// connection is left unchanged.
				if (connection.ConnectionType != ConnectionType.DataEntry || (connection.DataEntry.ConnectionTypes.All(c => c.DataEntryConnectionType != DataEntryConnectionType.SecureNote) && connection.DataEntry.SecureNoteType != SecureNoteType.Markdown))
				{
					if (isClassic)
					{
						html = VariableManager.ReplaceVariables(html, connection);
					}
				}

				ThreadManager.Invoke(() => overviewPanelView.MainFrame.LoadHtmlString(html, null));
			}
			catch (Exception e)
			{
				// Export failures are logged without a prompt, and the panel is blanked.
				LogManager.LogSilentError(e);

				ThreadManager.Invoke(() => overviewPanelView.NavigateToEmpty());
			}
		}
	}
}
