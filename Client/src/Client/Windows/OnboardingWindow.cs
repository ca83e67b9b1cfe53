/*
 * Onboarding wizard that shows generated HTML pages in a WebKit view and reacts to messages posted
 * by page scripts. Each registered script handler forwards its message to HandleAction, which
 * either navigates or runs native steps: choosing or creating a data source, importing entries,
 * finishing or skipping. ConnectionDataSource and importedConnections collect the user's choices,
 * and Finish hands them to ConnectionManager before responding OK. Skip responds Cancel.
 * preventNavigation is raised while native dialogs or imports run, so that page messages arriving
 * meanwhile do not change the page. pageHistory backs the Back action.
 */
using Client.Controls;
using Client.Helpers;
using Client.Utils;
using Client.Windows.Messages;
using Client.Windows.Onboarding;
using Daldevel.Hub.Clients;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Onboarding;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Vnc.Linux.Native.glib;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Daldevel.Cloud.ApiWrapper.Exceptions;
using Daldevel.HubPersonal.Clients;
using File = System.IO.File;
using Manager = Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
    public class OnboardingWindow : BaseModalDialog
    {
        /// <summary>
        /// First Box child of the window taken from the UI definition; it hosts the web view.
        /// </summary>
        private readonly Gtk.Box content;
        private readonly WebView webView;
        /// <summary>
        /// Checked by Navigate and ImportEntries. While it is true, page requests are ignored.
        /// </summary>
        private bool preventNavigation;
        /// <summary>
        /// Pages to return to on Back. Navigate pushes onto it and Back pops from it.
        /// </summary>
        private readonly Stack<OnboardingPage> pageHistory = new Stack<OnboardingPage>();
        /// <summary>
        /// Connections from the last import, passed on by Finish. They are cleared whenever a step
        /// 1 page is generated.
        /// </summary>
        private Connection[] importedConnections;
        
        public OnboardingWindow() : this(BuilderHelper.CreateBuilder())
        {
        }
        
        private OnboardingWindow(Builder builder) : base(builder.GetRawOwnedObject("OnboardingWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            content = this.GetFirstChildOfType<Gtk.Box>();

            webView = new WebView();
            content.Add(webView);
            // Script handlers are registered before the first page is opened, so every page shown
            // can post to them.
            SetupWebView();
            
            // currentPage still holds the enum's default value here, so that value is pushed as
            // the first history entry.
            Navigate(OnboardingPage.DataSourceSelection);
        }
        
        /// <summary>
        /// The data source chosen or built during onboarding. Finish reads its ID, and it stays
        /// readable after the dialog closes.
        /// </summary>
        public BaseConnectionDataSource ConnectionDataSource { get; private set; }

        /// <summary>
        /// Passed to BuildGlobalHtml together with currentStep. GenerateHtml maps each page to step
        /// 1, 2 or 3.
        /// </summary>
        private const int STEP_COUNT = 3;

        private OnboardingPage currentPage;
        private string globalCss;
        private bool isFreeUser;
        private int currentStep;

        /// <summary>
        /// Loaded once through ??=. The black stylesheet is used when the theme is Black at first
        /// use, and later theme changes do not reload it.
        /// </summary>
        private string GlobalCss => globalCss ??=
            ManifestManager.PrepareCssText(
                ManifestManager.GetText(UIManager.Theme == Theme.Black
                    ? "Daldevel.RemoteDesktopManager.Resources.CSS.black.OnboardingGlobal.min.css"
                    : "Daldevel.RemoteDesktopManager.Resources.CSS.OnboardingGlobal.min.css"));

        private void ClearEntries()
        {
            // A null array stays null; only a non-empty array is replaced by an empty one.
            if (!importedConnections.IsNullOrEmpty())
            {
                importedConnections = Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Receives the two values from the final page. It stores UI options, hands the onboarding
        /// data to ConnectionManager, unregisters the script handlers so no more page messages
        /// reach this window, and then responds OK.
        /// </summary>
        private void Finish(string menuDisplay, string theme)
        {
            // Only the value "Menu" selects the menu. Any other value, including an unknown
            // one, selects the ribbon.
            OptionManager.Options.Style = menuDisplay == "Menu" ? WindowUIStyle.Menu : WindowUIStyle.Ribbon;

            // The match is case-sensitive: "Light" and "Dark" map directly, and any other text
            // gives System.
            OptionManager.Options.LinuxTheme = theme switch
            {
                "Light" => LinuxUITheme.Light,
                "Dark" => LinuxUITheme.Dark,
                _ => LinuxUITheme.System
            };
            
            // Reads ConnectionDataSource.ID, so a data source must already be set when Finish
            // runs.
            ConnectionManager.OnboardingData = new OnboardingData
            {
                DatasourceID = ConnectionDataSource.ID,
                ImportedConnections = importedConnections,
                UIOptionsChanged = true
            };

            webView.UnregisterAllScriptMessageHandlers();
            AnalyticsManager.AddFeatureEvent(FeatureType.Onboarding, "Completed");
            
            Respond(ResponseType.Ok);
            Hide();
        }
        
        /// <summary>
        /// Builds the page body for the requested page, then wraps it with the shared HTML, step
        /// indicator and CSS. As a side effect it updates currentStep, for example ImportEntries
        /// gives step 2 of 3.
        /// </summary>
        private string GenerateHtml(OnboardingPage onboardingPage)
        {
            var result = new StringBuilder();

            switch (onboardingPage)
            {
                case OnboardingPage.DataSourceSelection:
                    OnboardingViewManager.BuildDataSourceSelectionPage(result);
                    currentStep = 1;
                    break;
                case OnboardingPage.LocalDataSource:
                    OnboardingViewManager.BuildLocalDataSourcePage(result);
                    currentStep = 1;
                    break;
                case OnboardingPage.CloudDataSource:
                    OnboardingViewManager.BuildCloudDataSourcePage(result);
                    currentStep = 1;
                    break;
                case OnboardingPage.TeamDataSource:
                    OnboardingViewManager.BuildTeamDataSourcePage(result);
                    currentStep = 1;
                    break;
                case OnboardingPage.HubBusinessDataSource:
                    OnboardingViewManager.BuildHubBusinessDataSourcePage(result);
                    currentStep = 1;
                    break;
                case OnboardingPage.BRAROVAN:
                    OnboardingViewManager.BuildBRAROVANPage(result);
                    currentStep = 1;
                    break;
                case OnboardingPage.ManageEntries:
                    OnboardingViewManager.BuildManageEntriesPage(result);
                    currentStep = 2;
                    break;
                case OnboardingPage.ImportEntries:
                    OnboardingViewManager.BuildImportPage(result);
                    currentStep = 2;
                    break;
                case OnboardingPage.UISettings:
                case OnboardingPage.UISettingsFreeUser:
                    OnboardingViewManager.BuildUISettingsPage(result);
                    currentStep = 3;
                    break;
            }
            
            OnboardingViewManager.BuildGlobalHtml(result, currentStep, STEP_COUNT, GlobalCss);
            // References to the WebView2 host object are replaced with null, because this WebKit
            // view exposes no such object to the page scripts.
            result.Replace("chrome.webview.hostObjects.viewManager", "null");

            // Clear entries
            if (currentStep < 2)
            {
                ClearEntries();
            }
            
            return result.ToString();
        }
        
        /// <summary>
        /// Parameters arrive as strings from page scripts. A parameter that does not parse as the
        /// expected enum falls through to break and nothing happens.
        /// </summary>
        private void HandleAction(OnboardingAction action, params string[] param)
        {
            switch (action)
            {
                case OnboardingAction.Navigate:
                    if (Enum.TryParse(param[0], true, out OnboardingPage page))
                    {
                        Navigate(page);
                        return;
                    }
                    break;
                case OnboardingAction.Back:
                    // Back navigates without pushing, so the history shrinks by one entry.
                    Navigate(pageHistory.Pop(), false);
                    return;
                case OnboardingAction.SetUpDatasource:
                    if (Enum.TryParse(param[0], true, out OnboardingPage setupPage))
                    {
                        SetUpDatasource(setupPage);
                        return;
                    }
                    break;
                case OnboardingAction.SetUpOtherDatasource:
                    SetupOtherDatasource();
                    return;
                case OnboardingAction.ImportEntries:
                    if (Enum.TryParse(param[0], true, out OnboardingImportType type))
                    {
                        ImportEntries(type);
                        return;
                    }
                    break;
                case OnboardingAction.Skip:
                    AnalyticsManager.AddFeatureEvent(FeatureType.Onboarding, "Skip");
                    // Unlike Finish, Skip writes no options or onboarding data. It disposes the
                    // web view instead of only unregistering its handlers.
                    webView.Dispose();
                    Respond(ResponseType.Cancel);
                    Hide();
                    return;
                case OnboardingAction.Finish:
                    // The final page must send exactly two values, menu display and theme. Any
                    // other count is ignored.
                    if (param.Length == 2)
                    {
                        Finish(param[0], param[1]);
                        return;
                    }
                    break;
                case OnboardingAction.ImportRDD:
                    ImportRDD();
                    return;
            }
        }

        private void ImportEntries(OnboardingImportType type)
        {
            // An import request is ignored while another native dialog or import is already in
            // progress.
            if (preventNavigation) return;
            
            switch (type)
            {
                case OnboardingImportType.CSV:
                    ImportGenericCsv();
                    break;
                case OnboardingImportType.RDM:
                    ImportRdm();
                    break;
                case OnboardingImportType.RoyalTS:
                    ImportRoyalTS();
                    break;
                case OnboardingImportType.RDCMan:
                    ImportRdcm();
                    break;
            }
        }

        private void ImportGenericCsv()
        {
            // The flag blocks page navigation while the CSV import runs. Afterwards the page moves
            // to UI settings even if nothing was imported, unlike the RDCMan and RoyalTS imports,
            // which stay put on an empty result.
            preventNavigation = true;
            importedConnections = ActionManager.ImportFromCSV();
            preventNavigation = false;
            
            Navigate(OnboardingPage.UISettings);
        }

        private void ImportRdcm()
        {
            importedConnections = ActionManager.ImportFromRDCM();
            // An empty or null result leaves the user on the import page.
            if (importedConnections.IsNullOrEmpty())
            {
                return;
            }
            
            Navigate(OnboardingPage.UISettings);
        }

        private void ImportRDD()
        {
            // Only the first selected file is used; cancelling or selecting nothing does nothing.
            UIManager.ShowOpenPanel(FilterConsts.RDD_FILTER, false, (files) =>
            {
                if (files.IsEmpty())
                {
                    return;
                }
            
                ImportRDDFromFile(files[0]);
            });
        }
        
        private void ImportRDDFromFile(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            // The file is deserialized as a DataSourceExporter. A failed load or an empty list
            // leaves the current data source unchanged.
            file = FileManager.GetFullPath(file);
            var dataSourceExporter = (DataSourceExporter)SerializationManager.LoadObjectFromFile(file, typeof(DataSourceExporter));
            
            // only one datasource is supported for the moment
            var firstDataSource = dataSourceExporter?.DataSourceList?.FirstOrDefault();
            if (firstDataSource == null)
            {
                return;
            }

            ConnectionDataSource = firstDataSource;
            // The imported data source gets a fresh ID instead of keeping the one stored in the
            // file.
            ConnectionDataSource.ID = Guid.NewGuid();
            
            Navigate(OnboardingPage.UISettings);
        }

        private void ImportRdm()
        {
            UIService.ShowOpenPanel(FilterConsts.IMPORT_FILTER_RDM_ONLY, true, (files) =>
            {
                if (files.IsNullOrEmpty())
                {
                    return;
                }

                // All selected files go to GetConnectionFiles. A null result, null connections or
                // zero connections leave the page unchanged.
                var rdmImport = ImportExportManager.GetConnectionFiles(files, null, null);
                
                if (rdmImport?.Connections == null)
                {
                    return;
                }

                if (rdmImport.Connections.Length == 0)
                {
                    return;
                }
                
                importedConnections = rdmImport.Connections;
                Navigate(OnboardingPage.UISettings);
            });
        }

        private void ImportRoyalTS()
        {
            importedConnections = ActionManager.ImportFromRoyalTS();
            if (importedConnections.IsNullOrEmpty())
            {
                return;
            }
            
            Navigate(OnboardingPage.UISettings);
        }

        /// <summary>
        /// Returns true when the signed-in account has no Hub Personal data yet. With migration
        /// support it asks HubPersonalExists. Otherwise it reads the legacy user and checks for a
        /// private key. Errors are logged and counted as new: exists stays false, or the user stays
        /// null. Each branch casts ConnectionDataSource to its own data source type.
        /// </summary>
        private bool IsNewHubPersonal()
        {
            if (DaldevelHubPersonalLegacyManager.SupportMigrationToNewHubPersonal)
            {
                var hubPersonalDataSource = (HubConnectionDataSource)ConnectionDataSource;
                using var httpClient = new HttpClient(new HubClientDelegate(hubPersonalDataSource.WebAuthentication));
                var client = new HubClient(hubPersonalDataSource.HubHost, httpClient);

                bool exists = false;

                try
                {
                    exists = client.HubPersonalExists();
                }
                catch (Exception e)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                }

                return !exists;
            }
            else
            {
                var hubPersonalDataSource = (HubPersonalConnectionDataSource)ConnectionDataSource;
                using var httpClient = new HttpClient(new HubPersonalLegacyClientDelegate(hubPersonalDataSource.WebAuthentication));

                var client = new HubPersonalClient(httpClient) { BaseUrl = hubPersonalDataSource.Server };

                Daldevel.HubPersonal.Clients.User user = null;

                try
                {
                    user = client.GetUser();
                }
                catch (Exception e)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                }

                return string.IsNullOrEmpty(user?.DkPrivateKey);
            }
        }

        /// <summary>
        /// The current page is pushed unless it is a data source form, so Back skips those forms.
        /// For example, DataSourceSelection to LocalDataSource pushes DataSourceSelection;
        /// LocalDataSource to ManageEntries pushes nothing; Back from ManageEntries then returns to
        /// DataSourceSelection.
        /// </summary>
        private void Navigate(OnboardingPage nextPage, bool insertInHistory = true)
        {
            if (preventNavigation)
            {
                return;
            }

            var path = string.Empty;

            bool isDataSourcePage = currentPage is OnboardingPage.LocalDataSource or OnboardingPage.CloudDataSource
                or OnboardingPage.HubBusinessDataSource or OnboardingPage.BRAROVAN;

            if (!isDataSourcePage && insertInHistory)
            {
                pageHistory.Push(currentPage);
            }

            if (nextPage == OnboardingPage.UISettings)
            {
                // The UI settings page needs its inputs filled in once loading ends; the handler
                // removes itself after that.
                webView.OnLoadChanged += OnUISettingsLoadChanged;
            }

            // The generated HTML is written to a file and opened through a file URL.
            path = HtmlAssetManager.DeployHtmlContent(GenerateHtml(nextPage));
            
            webView.Open("file://" + path);

            // Updated after the page is opened, so the next Navigate pushes this page onto the
            // history.
            currentPage = nextPage;
        }

        private void OnAction(nint contentmanager, nint result)
        {
            var message = WebView.GetJavascriptResultMessage(result);
            // The message text is parsed case-insensitively as an action name. Text matching no
            // action makes Enum.Parse throw.
            HandleAction((OnboardingAction)Enum.Parse(typeof(OnboardingAction), message, true));
        }

        private void OnFinish(nint contentmanager, nint result)
        {
            // The message is split on "//", so "Menu//Dark" gives the two values Finish expects.
            HandleAction(OnboardingAction.Finish, WebView.GetJavascriptResultMessage(result).Split("//"));
        }

        private void OnImport(nint contentmanager, nint result)
        {
            HandleAction(OnboardingAction.ImportEntries, WebView.GetJavascriptResultMessage(result));
        }

        private void OnNavigate(nint contentmanager, nint result)
        {
            HandleAction(OnboardingAction.Navigate, WebView.GetJavascriptResultMessage(result));
        }

        private void OnSetupDataSource(nint contentmanager, nint result)
        {
            HandleAction(OnboardingAction.SetUpDatasource, WebView.GetJavascriptResultMessage(result));
        }

        private void OnSetupOtherDataSource(nint contentmanager, nint result)
        {
            HandleAction(OnboardingAction.SetUpOtherDatasource);
        }

        /// <summary>
        /// Intermediate load events return false. On LOAD_FINISHED it unsubscribes, removes the
        /// System theme choice from the page, and checks the inputs that match the current style
        /// and theme.
        /// </summary>
        private bool OnUISettingsLoadChanged(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
        {
            if (loadEvent != WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                return false;
            }
            
            webView.OnLoadChanged -= OnUISettingsLoadChanged;
            webView.ExecuteJavaScript($"document.querySelector('input[name=\"theme\"][value=\"System\"]').parentElement.parentElement.remove();");
            // "Docking" is stripped from the style name, so a docking variant selects the input
            // for its base style.
            SetUICheckboxValue("menu_display", OptionManager.Options.Style.ToString().Replace("Docking", string.Empty), true);
            SetUICheckboxValue("theme", OptionManager.Options.LinuxTheme.ToString(), true);
            
            return true;
        }

        private void SetUICheckboxValue(string option, string value, bool active)
        {
            // The bool is lowercased to form the JavaScript literal true or false.
            webView.ExecuteJavaScript($"document.querySelector('input[name=\"{option}\"][value=\"{value}\"]').checked = {active.ToString().ToLower()};");
        }

        /// <summary>
        /// Runs the cloud sign-in dialog through ThreadManager.InvokeAndReturn with navigation
        /// blocked. It then loops until Hub Personal both exists and has completed migration.
        /// Closing the prompt aborts with false. Afterwards IsNewHubPersonal decides between the
        /// free-user settings page and entry management.
        /// </summary>
        private void SetUpCloudDatasource()
        {
            preventNavigation = true;

            var success = ThreadManager.InvokeAndReturn((() =>
            {
                using var cloudForm = new OnboardingCloudDataSourceWindow();

                if (cloudForm.Run() != (int)ResponseType.Ok)
                {
                    return false;
                }

                ConnectionDataSource = new HubConnectionDataSource(true)
                {
                    Name = StaticResources.HubPersonal,
                    UserName = cloudForm.Username,
                    ID = Guid.NewGuid()
                };

                var hubPersonalDataSource = (HubConnectionDataSource)ConnectionDataSource;
                using var httpClient = new HttpClient(new HubClientDelegate(hubPersonalDataSource.WebAuthentication));
                var client = new HubClient(hubPersonalDataSource.HubHost, httpClient);
                bool exists;
                bool isMigrationCompleted = false;

                // Each pass asks the server again, so after the user sets things up in the
                // browser, a refresh can end the loop.
                do
                {
                    exists = client.HubPersonalExists();

                    if (exists)
                    {
                        isMigrationCompleted = client.HubPersonalIsMigrationCompleted();
                    }

                    // The prompt text and buttons depend on whether Hub Personal exists yet (an
                    // update is needed) or not (setup is needed).
                    if (!exists || !isMigrationCompleted)
                    {
                        using var busyForm = new Messages.ActionsMessageDialog(
                            ImageResources.GetRibbonLarge(SvgNames.HubPersonal),
                            exists ? MsgResources.YouAreCurrentlyUsingAnOlderVersionOfHubPersonalUpdateToProceedWithOnboarding : MsgResources.ToProceedFirstConfigureHubPersonalInYourBrowser,
                            false,
                            exists ? UIResources.lblUpdateInBrowser : UIResources.lblSetUpInBrowser,
                            UIResources.lblRefresh)
                        {
                            Deletable = true,
                            Title = exists ? UIResources.lblHubPersonalRequiresAnUpdate : UIResources.lblSetupRequired
                        };

                        var result = busyForm.Run();

                        if (result == (int)ResponseType.DeleteEvent)
                        {
                            return false;
                        }

                        // Response 0 opens the Hub Personal site. Any other response except
                        // closing the window simply runs the checks again.
                        if (result == 0)
                        {
                            TrackingManager.OpenUrl(HubConnectionDataSource.HubPersonalServer);
                        }
                    }
                } while (!exists || !isMigrationCompleted);

                return true;
            }), false, false);

            // The flag is reset before the result is checked, so a cancelled sign-in leaves
            // navigation enabled.
            preventNavigation = false;

            if (!success)
            {
                return;
            }

            isFreeUser = true;

            if (IsNewHubPersonal())
            {
                Navigate(OnboardingPage.UISettingsFreeUser);
            }
            else
            {
                Navigate(OnboardingPage.ManageEntries);
            }
        }

        /// <summary>
        /// Any page other than cloud, server or Hub Business, including LocalDataSource and
        /// TeamDataSource, creates a local data source.
        /// </summary>
        private void SetUpDatasource(OnboardingPage page)
        {
            switch (page)
            {
                case OnboardingPage.CloudDataSource:
                    SetUpCloudDatasource();
                    break;
                case OnboardingPage.BRAROVAN:
                    SetupDaldevelServer();
                    break;
                case OnboardingPage.HubBusinessDataSource:
                    SetupHubBusiness();
                    break;
                default:
                    SetUpLocalDatasource();
                    break;
            }
        }

        /// <summary>
        /// A non-OK dialog result returns from inside the try block. The finally block still resets
        /// the flag and disposes the dialog, and ConnectionDataSource keeps its previous value.
        /// </summary>
        private void SetupDaldevelServer()
        {
            preventNavigation = true;

            var daldevelServer = new OnboardingDaldevelServer();

            try
            {
                if (daldevelServer.Run() != (int) ResponseType.Ok)
                {
                    return;
                }

                ConnectionDataSource = new RDMSConnectionDataSource()
                {
                    Name = StaticResources.BRAROVAN,
                    Server = daldevelServer.Host,
                    UseWindowsAuthentication = false,
                    UserName = daldevelServer.Username,
                };
            }
            finally
            {
                preventNavigation = false;
                daldevelServer.Dispose();
            }

            // The ID is assigned only after OK, outside the object initializer.
            ConnectionDataSource.ID = Guid.NewGuid();
            preventNavigation = false;
            Navigate(OnboardingPage.ManageEntries);
        }

        private void SetupHubBusiness()
        {
            preventNavigation = true;
            var hubBusinessWindow = new OnboardingHubBusinessWindow();

            try
            {
                if (hubBusinessWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                ConnectionDataSource = new HubConnectionDataSource(true)
                {
                    Name = StaticResources.HubBusiness,
                    UserName = hubBusinessWindow.Username,
                    HubHost = hubBusinessWindow.SelectedHub.ToLowerInvariant().StartsWith("https://") ? hubBusinessWindow.SelectedHub : "https://" + hubBusinessWindow.SelectedHub,
                };
            }
            finally
            {
                preventNavigation = false;
                hubBusinessWindow.Dispose();
            }

            ConnectionDataSource.ID = Guid.NewGuid();
            preventNavigation = false;
            Navigate(OnboardingPage.ManageEntries);
        }

        /// <summary>
        /// Picks the first free database file name in the application directory. If Connections.db
        /// and Connections0.db exist, i goes from -1 to 0 to 1, the file becomes Connections1.db,
        /// and the name gets " 1" appended. For i of -1 or 0 the plain local name is used.
        /// </summary>
        private void SetUpLocalDatasource()
        {
            var fileName = System.IO.Path.GetFileNameWithoutExtension("Connections.db");
            var extenstion = System.IO.Path.GetExtension("Connections.db");
            
            var fileTemp = "Connections.db";
            var i = -1;
            while (File.Exists(System.IO.Path.Combine(FileManager.LocalApplicationDirectory, fileTemp)))
            {
                fileTemp = $"{fileName}{(++i)}{extenstion}";
            }

            ConnectionDataSource = new SQLiteConnectionDataSource()
            {
                Database = System.IO.Path.Combine(FileManager.LocalApplicationDirectory, fileTemp),
                Name = i is -1 or 0 ? UIResources.gbLocalDataSource : string.Join(" ", UIResources.gbLocalDataSource, i)
            };
            isFreeUser = true;
            ConnectionDataSource.ID = Guid.NewGuid();
            
            Navigate(OnboardingPage.ManageEntries);
        }

        private void SetupOtherDatasource()
        {
            preventNavigation = true;
            
            // Only data source types in the Shared category are offered. A null result means
            // nothing was created, and the page stays as it is.
            var result = ActionManager.NewDataSource(ds => ds.DataSourceCategory == DataSourceCategory.Shared);

            if (result == null)
            {
                preventNavigation = false;
                return;
            }
            
            ConnectionDataSource = result;
            // Default settings for the chosen type are applied before moving on to entry
            // management.
            DataSourceTypeManager.SetDefaultSettings(ConnectionDataSource);
            
            preventNavigation = false;
            Navigate(OnboardingPage.ManageEntries);
        }
        
        /// <summary>
        /// Each name is the message handler that page scripts post to, and each one is mapped to
        /// its callback.
        /// </summary>
        private void SetupWebView()
        {
            webView.Expand = true;
            webView.RegisterScriptMessageHandler("navigateListener", OnNavigate);
            webView.RegisterScriptMessageHandler("actionsListener", OnAction);
            webView.RegisterScriptMessageHandler("setupListener", OnSetupDataSource);
            webView.RegisterScriptMessageHandler("importEntriesListener", OnImport);
            webView.RegisterScriptMessageHandler("setupOtherDataSourceListener", OnSetupOtherDataSource);
            webView.RegisterScriptMessageHandler("joinUsMessageHandler", OnFinish);
            webView.Show();
        }

        /// <summary>
        /// The action names are matched case-insensitively against the messages that OnAction
        /// receives.
        /// </summary>
        private enum OnboardingAction
        {
            Navigate,
            Back,
            Skip,
            SetUpDatasource,
            SetUpOtherDatasource,
            ImportEntries,
            ImportRDD,
            Finish,
        }
    }
}
