/*
 * Runs the first-launch onboarding dialog as a set of local HTML pages in a web view, driven by
 * messages posted from the page scripts. Each named script handler forwards a string to the
 * controller, which runs a native sheet or file panel, updates the chosen data source, imported
 * entries, usage profile or UI options, and then calls Navigate to render the next page. Navigate
 * builds the page HTML, writes it to disk and loads it, while keeping the step number and a
 * history stack for going back. Finish stores everything in ConnectionManager.OnboardingData and
 * closes the dialog with OK; skipping closes it with Cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.Onboarding;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.Utils;
using Daldevel.Views;
using Foundation;
using _Net = System.Net;
using CoreGraphics;
using System.Net.Http;
using WebKit;
using XnaFan.ImageComparison;
using AppKit;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client
{
	/// <summary>
	/// Hosts the onboarding web view and holds the state gathered across pages until Finish hands
	/// it over.
	/// </summary>
	public class OnBoardingViewController : BaseViewController
	{
		/// <summary>
		/// Total step count shown by the page progress; Navigate sets currentStep from 1 to this
		/// value.
		/// </summary>
		const int STEP_COUNT = 5;
		/// <summary>
		/// Data source built by one of the setup routines or read from an exported file; Finish
		/// reads its ID.
		/// </summary>
		public BaseConnectionDataSource ConnectionDataSource { get; private set; }
		OnboardingPage currentPage;
		int currentStep;
		WKWebView webView;
		string globalCss;
		/// <summary>
		/// History stack for the back action; Navigate pushes the page being left and NavigateBack
		/// pops it.
		/// </summary>
		List<OnboardingPage> previousPages = new List<OnboardingPage>();
		/// <summary>
		/// Entries picked on an import page; stays null when no import succeeds.
		/// </summary>
		Connection[] importedConnections;
		UsageProfile usageProfile = UsageProfile.Undefined;
		public override bool HideFooter => true;
		/// <summary>
		/// Picks the dark or light stylesheet from the view's appearance on first use and caches
		/// it, so a later appearance change keeps the first choice.
		/// </summary>
		string GlobalCss => globalCss ?? (globalCss = ManifestManager.GetText(View.EffectiveAppearance.IsDarkMode() ? "Daldevel.RemoteDesktopManager.Resources.CSS.black.OnboardingGlobal.min.css" : "Daldevel.RemoteDesktopManager.Resources.CSS.OnboardingGlobal.min.css"));
		public OnBoardingViewController()
		{
		}

		/// <summary>
		/// Used by the skip action; closes with Cancel, so Finish and its OnboardingData step are
		/// not run.
		/// </summary>
		public void CloseOnBoarding()
		{
			if (DialogHost != null)
				DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
		}

		/// <summary>
		/// Builds the view as a full-size web view and shows the first page.
		/// </summary>
		public override void LoadView()
		{
			View = new BaseView();

			// Each handler is registered under the name that page scripts post to; the handler
			// then calls back into this controller.
			var wkUCC = new WKUserContentController();
			wkUCC.AddScriptMessageHandler(new FinishMessageHandler(this), "finishListener");
			wkUCC.AddScriptMessageHandler(new ImportsMessageHandler(this), "importEntriesListener");
			wkUCC.AddScriptMessageHandler(new ActionsMessageHandler(this), "actionsListener");
			wkUCC.AddScriptMessageHandler(new NavigateMessageHandler(this), "navigateListener");
			wkUCC.AddScriptMessageHandler(new SetUpDataSourceMessageHandler(this), "setupListener");
			wkUCC.AddScriptMessageHandler(new SetupOtherDataSourceMessageHandler(this), "setupOtherDataSourceListener");
			wkUCC.AddScriptMessageHandler(new UsageProfileHandler(this), "usageProfileListener");
			wkUCC.AddScriptMessageHandler(new JoinUsMessageHandler(this), "joinUsMessageHandler");

            var preferences = new WKPreferences();
            preferences.JavaScriptCanOpenWindowsAutomatically = true;
            var configuration = new WKWebViewConfiguration();
            configuration.UserContentController = wkUCC;
			configuration.Preferences = preferences;
			// Created with an empty frame; the constraints below size it to fill the view.
			webView = new WKWebView(new CoreGraphics.CGRect(), configuration);
            webView.NavigationDelegate = new JoinUsUIDelegate(this);

			View.TranslatesAutoresizingMaskIntoConstraints = false;
			webView.TranslatesAutoresizingMaskIntoConstraints = false;
			// Layout is driven by constraints, so autoresizing masks are turned off and a
			// preferred size of 800 by 550 is given.
			View.PreferredSize = new CGSize(800, 550);
			View.AddSubview(webView);
			View.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
			});

			// Navigate must run after the web view exists, since it loads the generated file into
			// it.
			webView.LoadHtmlString(string.Empty, null);
			Navigate(OnboardingPage.DataSourceSelection);
		}

		/// <summary>
		/// Base for the script handlers; it keeps the controller to call back into and turns the
		/// message body into a string.
		/// </summary>
		abstract class MessageHandlerListener : NSObject
		{
			protected readonly OnBoardingViewController onBoardingViewController;

			protected MessageHandlerListener(OnBoardingViewController controller)
			{
				onBoardingViewController = controller;
			}

			/// <summary>
			/// Every message is read as text, so numeric page IDs arrive as strings and are parsed
			/// by the handlers.
			/// </summary>
			protected string DecodeMessage(WKScriptMessage message) => message.Body.ToString();
		}

		/// <summary>
		/// Acts only on the exact text "finish"; any other body is ignored.
		/// </summary>
		class FinishMessageHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public FinishMessageHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);

				if (decodedMessage == "finish")
					onBoardingViewController.Finish();
			}
		}

		class ImportsMessageHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public ImportsMessageHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);

				// Maps the import choice codes "0" to "3" onto the four importers; unknown codes
				// do nothing.
				switch (decodedMessage)
				{
					case "0":
						onBoardingViewController.ImportGenericCSV();
						break;
					case "1":
						onBoardingViewController.ImportRDM();
						break;
					case "2":
						onBoardingViewController.ImportRoyalTS();
						break;
					case "3":
						onBoardingViewController.ImportRdcm();
						break;
				}
			}
		}

		/// <summary>
		/// Applies the UI style and theme chosen on the UI options page, then moves on to the last
		/// page.
		/// </summary>
		class JoinUsMessageHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public JoinUsMessageHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);
				// Expects "Style//Theme", for example "Menu//Dark", which sets Style to Menu and
				// Theme to Dark; a value that matches no case leaves that option unchanged.
				var infos = decodedMessage.Split("//");

				switch (infos[0]) {
					case "Ribbon":
						OptionManager.Options.Style = WindowUIStyle.Ribbon;
						break;
					case "Menu":
						OptionManager.Options.Style = WindowUIStyle.Menu;
						break;
				}

				switch (infos[1]) {
					case "Light":
						OptionManager.Options.Theme = MacUITheme.Light;
						break;
					case "Dark":
						OptionManager.Options.Theme = MacUITheme.Dark;
						break;
				}

				// Runs whatever the two values were.
				onBoardingViewController.Navigate(OnboardingPage.JoinUs);
			}
		}

		/// <summary>
		/// Moves to a page given by its number; text that is not an integer is ignored.
		/// </summary>
		class NavigateMessageHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public NavigateMessageHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);

				if (int.TryParse(decodedMessage, out var onBoardingPage))
				{
					// The number is cast straight to OnboardingPage, so the scripts must send the
					// enum's integer values.
					var pageToNavigateToIfSucceed = (OnboardingPage)onBoardingPage;
					onBoardingViewController.Navigate(pageToNavigateToIfSucceed);
				}
			}
		}

		/// <summary>
		/// Handles the footer actions of the pages by keyword; unknown keywords do nothing.
		/// </summary>
		class ActionsMessageHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public ActionsMessageHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);

				switch (decodedMessage)
				{
					case "back":
						onBoardingViewController.NavigateBack();
						break;
					// Logs the skip before closing, since closing ends the dialog.
					case "skip":
						AnalyticsManager.AddFeatureEvent(FeatureType.Onboarding, "Skip");
						onBoardingViewController.CloseOnBoarding();
						break;
					case "scan":
						UIService.ShowMessage("Network scan is not available on this platform");
						break;
					case "importRDD":
						onBoardingViewController.ImportRDD();
						break;
				}
			}
		}

		/// <summary>
		/// Maps a data source page to the routine that sets up that kind of source; any other page
		/// is ignored.
		/// </summary>
		void SetupDataSource(OnboardingPage page)
		{
			switch (page)
			{
				case OnboardingPage.LocalDataSource:
					SetupLocalDatasource();
					break;
				case OnboardingPage.HubPersonalDataSource:
					SetupCloudDataSource();
					break;
				case OnboardingPage.HubBusinessDataSource:
					SetupHubBusinessDataSource();
					break;
				case OnboardingPage.WindowsServerDataSource:
					SetupDaldevelServer();
					break;
			}
		}

		/// <summary>
		/// Like NavigateMessageHandler, but the parsed page picks a setup routine instead of a page
		/// to show.
		/// </summary>
		class SetUpDataSourceMessageHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public SetUpDataSourceMessageHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);

				if (int.TryParse(decodedMessage, out var onBoardingPage))
				{
					var pageToNavigateToIfSucceed = (OnboardingPage)onBoardingPage;
					onBoardingViewController.SetupDataSource(pageToNavigateToIfSucceed);
				}
			}
		}

		/// <summary>
		/// Opens the generic data source choice only for the text "other".
		/// </summary>
		class SetupOtherDataSourceMessageHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public SetupOtherDataSourceMessageHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);

				if (decodedMessage == "other")
					onBoardingViewController.SetupOtherDatasource();
			}
		}

        /// <summary>
        /// Sends the two sign-up links to the external browser instead of loading them inside the
        /// onboarding view.
        /// </summary>
        class JoinUsUIDelegate : WKNavigationDelegate
        {
            private readonly OnBoardingViewController controller;

            public JoinUsUIDelegate(OnBoardingViewController controller) 
            {
                this.controller = controller;
            }

            /// <summary>
            /// The link checked depends on the UI language; a French UI compares against the French
            /// page.
            /// </summary>
            public override void DecidePolicy(WKWebView webView, WKNavigationAction navigationResponse, Action<WKNavigationActionPolicy> decisionHandler)  {
                var policy = WKNavigationActionPolicy.Allow;
                try
                {
                    var isFrench = LanguageManager.TwoLetterISOLanguageName.Equals("fr", StringComparison.OrdinalIgnoreCase);
                    var clickedUrl = navigationResponse.Request.Url.ToString();
					var daldevelWeb = isFrench ? "https://vendor.example/fr/landing/subscribe-onboarding/" : "https://vendor.example/landing/subscribe-onboarding/";
                    var joinUsUrl = "https://community.example/user-request";
                    // Matching uses Contains, so longer links that include the base address also
                    // go to the browser.
                    if (clickedUrl.Contains(daldevelWeb) || clickedUrl.Contains(joinUsUrl)) {
                        WebBrowserService.OpenBrowser(clickedUrl);
                        policy = WKNavigationActionPolicy.Cancel;
                    }
                }
                finally {
                    // Runs in finally so the web view always gets a decision; if opening the
                    // browser throws, the policy is still Allow.
                    decisionHandler(policy);
                }
            }
        }

		/// <summary>
		/// Stores the chosen profile and moves to the UI options page.
		/// </summary>
		class UsageProfileHandler : MessageHandlerListener, IWKScriptMessageHandler
		{
            public UsageProfileHandler(OnBoardingViewController controller) : base(controller)
			{
			}

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var decodedMessage = DecodeMessage(message);

				// "BusinessUser" maps to Standard; any other text resets the profile to Undefined.
				onBoardingViewController.usageProfile = decodedMessage switch
				{
					"ITProfessional" => UsageProfile.ITProfessional,
					"BusinessUser" => UsageProfile.Standard,
					_ => UsageProfile.Undefined
				};

				onBoardingViewController.Navigate(OnboardingPage.UIOptions);
			}
		}

		/// <summary>
		/// Copies one onboarding image resource into the "Images" asset folder, named by appending
		/// imageName to a fixed prefix.
		/// </summary>
		private static void DeployImage(string imageName)
		{
			HtmlAssetManager.DeployAsset($"Daldevel.RemoteDesktopManager.Resources.Onboarding.Images.{imageName}", "Images");
		}

		/// <summary>
		/// Reads an onboarding text resource whose name is a fixed prefix plus name.
		/// </summary>
		private static string GetAssetHtml(string name)
		{
			return ManifestManager.GetText($"Daldevel.RemoteDesktopManager.Resources.Onboarding.{name}");
		}

		/// <summary>
		/// Hands the collected choices to ConnectionManager and closes the dialog with OK.
		/// </summary>
		private void Finish()
		{
			// UIOptionsChanged is set to true whether or not the UI options page was changed.
			ConnectionManager.OnboardingData = new OnboardingData
			{
				DatasourceID = ConnectionDataSource.ID,
				ImportedConnections = importedConnections,
				UsageProfile = usageProfile,
				UIOptionsChanged = true
			};
            // Light and Dark force an appearance; any other theme sets null, so the app follows
            // the system appearance.
            NSApplication.SharedApplication.Appearance = OptionManager.Options.Theme switch
            {
                MacUITheme.Light => NSAppearance.GetAppearance(NSAppearance.NameAqua),
                MacUITheme.Dark => NSAppearance.GetAppearance(NSAppearance.NameDarkAqua),
                _ => null,
            };
            AnalyticsManager.AddFeatureEvent(FeatureType.Onboarding, "Completed");
			DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		}

		/// <summary>
		/// Runs the CSV import sheet and keeps the resulting entries.
		/// </summary>
		private void ImportGenericCSV()
		{
			var onBoardingImportGenericCsv = new ImportGenericCsvViewController(false);
			// Each early return inside the try still releases the sheet, but skips the navigation
			// below.
			try
			{
				if (DialogHelper.RunSheetForController(onBoardingImportGenericCsv) != System.Windows.Forms.DialogResult.OK)
					return;

				var csvImportResults = CsvImportManager.Import(onBoardingImportGenericCsv.GetCsvImportSettingResults);

				if (csvImportResults == null)
					return;

				if (!string.IsNullOrEmpty(csvImportResults.ErrorMessage)) {
					UIManager.ShowErrorMessage(csvImportResults.ErrorMessage);
					return;
				}

				if (ArrayUtils.IsNullOrEmpty(csvImportResults.Connections)) {
					UIManager.ShowMessage(MsgResources.NoEntryFound);
					return;
				}

				importedConnections = csvImportResults.Connections;
			}
			finally
			{
				onBoardingImportGenericCsv.Release();
			}
			// Reached only when the import produced at least one entry.
			Navigate(OnboardingPage.UsageProfile);
		}

		/// <summary>
		/// Imports entries from one file picked with the RDCM filter.
		/// </summary>
		private void ImportRdcm()
		{
			var selectedFile = string.Empty;
			DialogHelper.ShowOpenPanel(FilterConsts.RDCM_FILTER, multiselect: false, openPanelResult: (files) =>
			{
				if (files != null && files.Length > 0)
					selectedFile = files[0];
			});
			// The picked path is read right after the panel returns; an empty value means nothing
			// was chosen and nothing changes.
			if (string.IsNullOrEmpty(selectedFile))
				return;

			var connections = RDCMImporter.Import(selectedFile);

			if (ArrayUtils.IsNullOrEmpty(connections)) {
				// The message lists the file path so the user can see which file held no sessions.
				UIManager.ShowMessage(MsgResources.NoSessionFound + "\r\n\r\n" + selectedFile);
				return;
			}

			importedConnections = connections;
			Navigate(OnboardingPage.UsageProfile);
		}

		/// <summary>
		/// Restores a data source from an exported file, replacing ConnectionDataSource rather than
		/// importing entries.
		/// </summary>
		private void ImportRDD()
		{
			var selectedFile = string.Empty;
			DialogHelper.ShowOpenPanel(FilterConsts.RDD_FILTER, multiselect: false, openPanelResult: (files) =>
			{
				if (files != null && files.Length > 0)
					selectedFile = files[0];
			});
			if (string.IsNullOrEmpty(selectedFile))
				return;
			// The file is read as a DataSourceExporter and only its first data source is kept.
			var import = (DataSourceExporter)SerializationManager.LoadObjectFromFile(selectedFile, typeof(DataSourceExporter));
			// A fresh ID keeps the restored source apart from the one it was exported from.
			ConnectionDataSource = import.DataSourceList.First();
			ConnectionDataSource.ID = Guid.NewGuid();
			Navigate(OnboardingPage.UsageProfile);
		}

		/// <summary>
		/// Imports entries from one file picked with the RDM-only filter.
		/// </summary>
		private void ImportRDM()
		{
			var selectedFiles = new string[0];
			DialogHelper.ShowOpenPanel(FilterConsts.IMPORT_FILTER_RDM_ONLY, multiselect: false, openPanelResult: (files) =>
			{
				if (files != null && files.Length > 0)
					selectedFiles = files;
			});
			// Runs even when no file was picked, with the empty array set above; a null result or
			// zero entries then stops without a message.
			var connectionFiles = ImportExportManager.GetConnectionFiles(selectedFiles);
			if (connectionFiles?.Connections == null)
				return;

			if (connectionFiles.Connections.Length == 0)
				return;
			importedConnections = connectionFiles.Connections;
			Navigate(OnboardingPage.UsageProfile);
		}

		/// <summary>
		/// Imports entries from the picked file, choosing an importer by file extension.
		/// </summary>
		private void ImportRoyalTS()
		{
			var connectionsList = new List<Connection>();
			var selectedFiles = new string[0];
			DialogHelper.ShowOpenPanel(FilterConsts.RTS_FILTER, multiselect: false, openPanelResult: (files) =>
			{
				if (files != null && files.Length > 0)
					selectedFiles = files;
			});
			if (ArrayUtils.IsNullOrEmpty(selectedFiles))
				return;

			// Any file that throws stops the whole import: a message names the file and none of
			// the entries gathered so far are kept.
			foreach (var file in selectedFiles)
			{
				try
				{
					// Extension checks are case-insensitive substring tests: "rtsx" uses the V2
					// importer, "rtsz" the V3 importer, and anything else the base importer.
					var extension = FileUtils.GetExtension(file);
					if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsx"))
					{
						connectionsList.AddRange(RoyalTSV2Importer.Import(file));
					}
					else if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsz"))
					{
						connectionsList.AddRange(RoyalTSV3Importer.Import(file));
					}
					else
					{
						connectionsList.AddRange(RoyalTSImporter.Import(file));
					}
				}
				catch (Exception ex)
				{
					UIManager.ShowMessage($"{MsgResources.UnableToLoadTheSessionFromFile}{file}");
					LogManager.LogDebug(ex);
					return;
				}
			}

			importedConnections = connectionsList.ToArray();
			Navigate(OnboardingPage.UsageProfile);
		}

        /// <summary>
        /// Asks the hub whether a personal hub exists for the configured account and returns the
        /// opposite.
        /// </summary>
        private bool IsNewHubPersonal()
        {
			var hubConnectionDataSource = (HubConnectionDataSource)ConnectionDataSource;
			using var httpClient = new _Net.Http.HttpClient(new HubClientDelegate(hubConnectionDataSource.WebAuthentication));
            var hubClient = new HubClient(hubConnectionDataSource.HubHost, httpClient);
			var isHubPersonal = false;
			// A failed check is only logged; isHubPersonal stays false, so the source is then
			// treated as new.
			try {
				isHubPersonal = hubClient.HubPersonalExists();
			}
			catch (Exception e) {
				LogManager.LogDebugErrorWithoutErrorHandling(e);
			}

			// True means new, which SetupCloudDataSource uses to skip the import page.
			return !isHubPersonal;
        }

		/// <summary>
		/// Renders a page: builds its HTML, sets the progress step, records history and loads the
		/// file into the web view.
		/// </summary>
		private void Navigate(OnboardingPage onBoardingPage, bool navigateBack = false)
		{
			var stringBuilder = new StringBuilder();
			// A source of type RDMSConnectionDataSource skips the usage profile step and goes
			// straight to UI options at step 4.
			if (onBoardingPage == OnboardingPage.UsageProfile && ConnectionDataSource is RDMSConnectionDataSource)
				onBoardingPage = OnboardingPage.UIOptions;

			// Data source pages are step 1, import pages step 2, then usage profile, UI options
			// and join pages steps 3 to 5. A page with no case adds no body and keeps the previous
			// step.
			switch (onBoardingPage)
			{
				case OnboardingPage.DataSourceSelection:
					OnboardingViewManager.BuildDataSourceSelectionPage(stringBuilder);
					currentStep = 1;
					break;
				case OnboardingPage.LocalDataSource:
					OnboardingViewManager.BuildLocalDataSourcePage(stringBuilder);
					currentStep = 1;
					break;
				case OnboardingPage.HubPersonalDataSource:
					OnboardingViewManager.BuildCloudDataSourcePage(stringBuilder);
					currentStep = 1;
					break;
				case OnboardingPage.HubPersonal:
					OnboardingViewManager.BuildTeamDataSourcePage(stringBuilder);
					currentStep = 1;
					break;
				case OnboardingPage.HubBusinessDataSource:
					OnboardingViewManager.BuildHubBusinessDataSourcePage(stringBuilder);
					currentStep = 1;
					break;
				case OnboardingPage.WindowsServerDataSource:
					OnboardingViewManager.BuildBRAROVANPage(stringBuilder);
					currentStep = 1;
					break;
				case OnboardingPage.ImportEntries:
					OnboardingViewManager.BuildManageEntriesPage(stringBuilder);
					currentStep = 2;
					break;
				case OnboardingPage.ImportEntriesFromApp:
					OnboardingViewManager.BuildImportPage(stringBuilder);
					currentStep = 2;
					break;
				case OnboardingPage.UsageProfile:
					OnboardingViewManager.BuildUsageProfilePage(stringBuilder);
					currentStep = 3;
					break;
				case OnboardingPage.UIOptions:
					OnboardingViewManager.BuildUISettingsPage(stringBuilder);
					currentStep = 4;
					break;
				case OnboardingPage.JoinUs:
					OnboardingViewManager.BuildJoinUsPage(stringBuilder);
					currentStep = 5;
					break;
			}

			// Wraps the page body with the shared layout, progress and stylesheet before it is
			// written to a file.
			OnboardingViewManager.BuildGlobalHtml(stringBuilder, currentStep, STEP_COUNT, this.GlobalCss);
			var filePath = HtmlAssetManager.DeployHtmlContent(stringBuilder.ToString());
			var directoryPath = Path.GetDirectoryName(filePath);

			// Data source detail pages are never pushed, so back from ImportEntries after choosing
			// the local source returns to DataSourceSelection rather than to the local source
			// page. Back navigation pushes nothing, so the stack only shrinks.
			if (currentPage != OnboardingPage.LocalDataSource
				&& currentPage != OnboardingPage.HubPersonalDataSource
				&& currentPage != OnboardingPage.WindowsServerDataSource
				&& currentPage != OnboardingPage.HubBusinessDataSource
				&& !navigateBack)
			{
				previousPages.Add(currentPage);
			}

			// Set before loading so the next call knows which page is being left.
			currentPage = onBoardingPage;
			webView.LoadFileUrl(NSUrl.FromFilename(filePath), NSUrl.FromFilename(directoryPath));
		}

		/// <summary>
		/// Pops the last page off the history and shows it without pushing again.
		/// </summary>
		private void NavigateBack()
		{
			currentPage = previousPages.Last();
			previousPages.RemoveAt(previousPages.Count - 1);
			Navigate(currentPage, true);
		}

		/// <summary>
		/// Creates a personal hub source from the email in the sign-in sheet and waits until the
		/// hub reports it ready.
		/// </summary>
		private void SetupCloudDataSource()
		{
			OnboardingPage nextPage;
			var dialog = new OnBoardingCloudDataSourceViewController();
			try
			{
				if (DialogHelper.RunSheetForController(dialog) != System.Windows.Forms.DialogResult.OK)
					return;

				// The source is assigned before the hub checks, so cancelling below leaves it set
				// while the page stays the same.
				ConnectionDataSource = new HubConnectionDataSource(isHubPersonal: true)
				{
					Name = StaticResources.HubPersonal,
					UserName = dialog.Email,
					ID = Guid.NewGuid()
				};

				var hubConnectionDataSource = ConnectionDataSource as HubConnectionDataSource;
				var httpClient = new HttpClient(new HubClientDelegate(hubConnectionDataSource.WebAuthentication));
                var hubClient = new HubClient(hubConnectionDataSource.HubHost, httpClient);
				var hasToMigrate = false;
				var isMigrationCompleted = false;

				// Loops until the personal hub exists and its migration is complete; each failed
				// round shows a warning sheet built with hasToMigrate.
				do
				{
					hasToMigrate = hubClient.HubPersonalExists();
					if (hasToMigrate)
					{
						isMigrationCompleted = hubClient.HubPersonalIsMigrationCompleted();
					}

					// A missing hub or unfinished migration both show the warning; any result
					// other than Cancel checks the hub again.
					if (!hasToMigrate || !isMigrationCompleted)
					{
						// The using declaration disposes the warning sheet at the end of each
						// round.
						using var hubWarningDialog = new OnBoardingHubPersonalUpdateWarningViewController(hasToMigrate);
						if (DialogHelper.RunSheetForController(hubWarningDialog) == System.Windows.Forms.DialogResult.Cancel)
						{
							return; // Cancel
						}
						continue;
					}
					break;

				} while (!hasToMigrate || !isMigrationCompleted);
			}
			finally
			{
				dialog.Release();
			}

			// After the loop the existence check has just returned true, so this usually leads to
			// ImportEntries; UsageProfile follows only if the new check reports false or throws.
			nextPage = IsNewHubPersonal() ? OnboardingPage.UsageProfile : OnboardingPage.ImportEntries;
			Navigate(nextPage);
		}

		/// <summary>
		/// Creates an RDMS source from the host and user in the sheet, then goes to the import
		/// page.
		/// </summary>
		private void SetupDaldevelServer()
		{
			string selectedHost;
			string selectedUser;
			var dialog = new OnBoardingDaldevelServerViewController();
			try
			{
				if (DialogHelper.RunSheetForController(dialog) != System.Windows.Forms.DialogResult.OK)
					return;

				selectedHost = dialog.Host;
				selectedUser = dialog.Username;

				// An empty user name sets AlwaysAskUsername, so the user is asked for a name on
				// connect.
				ConnectionDataSource = new RDMSConnectionDataSource
				{
					Name = StaticResources.BRAROVAN,
					Server = selectedHost,
					UserName = selectedUser,
					AlwaysAskUsername = string.IsNullOrEmpty(selectedUser)
				};
			}
			finally
			{
				dialog.Release();
			}
			// The ID is set only once the sheet returned OK, since the cancel path returns above.
			ConnectionDataSource.ID = Guid.NewGuid();
			Navigate(OnboardingPage.ImportEntries);
		}

		/// <summary>
		/// Creates a business hub source from the hub and user chosen in the sheet.
		/// </summary>
		private void SetupHubBusinessDataSource()
		{
			var dialog = new OnBoardingHubBusinessViewController();
			try
			{
				if (DialogHelper.RunSheetForController(dialog) != System.Windows.Forms.DialogResult.OK)
					return;

				var selectedHost = dialog.SelectedHub;

				ConnectionDataSource = new HubConnectionDataSource
				{
					Name = StaticResources.HubBusiness,
					ID = Guid.NewGuid(),
					UserName = dialog.Username,
					HubHost = selectedHost.ToLowerInvariant().StartsWith("https://", StringComparison.Ordinal)
						? selectedHost
						: $"https://{selectedHost}"
				};
			}
			finally
			{
				dialog.Release();
			}

			Navigate(OnboardingPage.ImportEntries);
		}

		/// <summary>
		/// Sets up a local SQLite source with no dialog and goes to the import page.
		/// </summary>
		private void SetupLocalDatasource()
		{
			// The database file is named Connections.db in the local application directory.
			ConnectionDataSource = new SQLiteConnectionDataSource
			{
				Database = Path.Combine(FileManager.LocalApplicationDirectory, "Connections.db"),
				Name = UIResources.gbLocalDataSource,
			};
			ConnectionDataSource.ID = Guid.NewGuid();
			Navigate(OnboardingPage.ImportEntries);
		}

		/// <summary>
		/// Lets the user pick a HUB category data source type, then edit its settings, before going
		/// to the import page.
		/// </summary>
		private void SetupOtherDatasource()
		{
			// Only data source types in the HUB category are offered in the picker.
			var hubPlugins = DataSourceTypeService.DataSourceTypes.Where(d => d.DataSourceCategory == DataSourceCategory.HUB).ToArray();

			var addDataSourceViewController = new AddDataSourceViewController(hubPlugins);
			try
			{
				if (DialogHelper.RunSheetForController(addDataSourceViewController) != System.Windows.Forms.DialogResult.OK)
					return;

				// The chosen type is cloned and given a new ID, so the registered type itself is
				// not changed.
				ConnectionDataSource = addDataSourceViewController.CurrentDataSourceType.Clone();
				ConnectionDataSource.ID = Guid.NewGuid();
			}
			finally
			{
				addDataSourceViewController.Release();
			}

			// Defaults are applied before the settings sheet so it opens with them filled in.
			DataSourceTypeManager.SetDefaultSettings(ConnectionDataSource);
			var dataSourceViewController = new DataSourceViewController(ConnectionDataSource);
			try
			{
				// Cancelling here keeps the cloned source in ConnectionDataSource but stays on the
				// current page.
				if (DialogHelper.RunSheetForController(dataSourceViewController) != System.Windows.Forms.DialogResult.OK)
					return;
			}
			finally
			{
				dataSourceViewController.Release();
			}

			Navigate(OnboardingPage.ImportEntries);
		}
	}
}
