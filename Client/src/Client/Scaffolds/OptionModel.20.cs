/*
 * Exposes application options to the macOS options screens as bindable members, each tagged with a
 * TcbAutoGenerate Signature that marks it as a list, enum choice, on/off switch or action. Most
 * properties read or write the shared Options object and wrap its items in NSObject models when
 * the UI needs them. Actions combine Options with Repository, DefaultsManager and the UI controls
 * passed in to test credentials, edit shortcut and variable lists, pick files, clear caches and
 * delete data sources. Some setters and actions save immediately through Options.Save or
 * DefaultsManager.Save, while others only change the in-memory Options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.RDMMac.MacClient;
using Foundation;
using System.Data.SQLite;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using System.Data;
using Client.Business;
using Daldevel.RemoteDesktopManager.Business.Proxy;
using StatusType = Daldevel.RemoteDesktopManager.Business.Proxy.StatusType;
using System.Web;
using Client.Utils;
using Client.Classes.Preferences;
using Newtonsoft.Json;
using Client.Classes;
using CredentialsType = Daldevel.RemoteDesktopManager.Business.Proxy.CredentialsType;
using Client.Classes.ApplicationItem;
using AddOn.Telemetry;
using System.Text.RegularExpressions;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// Builds a new list on every read, wrapping each available language in a LanguageInfoModel
        /// cast to NSObject.
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public IList<NSObject> AvailableLanguages => Utils.Utils.AvailableLanguages
            .Select(x => (NSObject)new LanguageInfoModel(x)).ToList();

        /// <summary>
        /// Values 0 and 1 pair with the normal and large toolbar labels and are matched to
        /// ToolBarSize through the Enum attribute.
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.Enum, Enum = nameof(ToolBarSize))]
        public EnumValueModel[] ToolBarSizes => new EnumValueModel[]
        {
            new EnumValueModel(0, Resources.Strings.OptionsTabInterfaceSubTabInterfaceConfigToolbarNormalItem),
            new EnumValueModel(1, Resources.Strings.OptionsTabInterfaceSubTabInterfaceConfigToolbarLargeItem),
        };
        
        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool GeneralSettingsInternetRdmStartAtLoginChecked
        {
            get
            {
                // Reading this switch can write: if the device may not modify startup items, the
                // setting is forced off and saved before it is returned.
                if (!DeviceCheckManager.CheckCurrentDevice(DeviceCheck.ModifyStartupItems))
                {
                    Options.GeneralSettingsInternetRdmStartAtLogin = false;
                    Options.Save();
                }
                return Options.GeneralSettingsInternetRdmStartAtLogin;
            }
        }


        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void GeneralSettingsInternetRdmStartAtLoginChecked_Click(OnOffModel sender)
        {
            // The new state is stored only when the device check passes; otherwise the switch is
            // pushed back to off, so it never shows on without permission.
            if (DeviceCheckManager.CheckCurrentDevice(DeviceCheck.ModifyStartupItems))
            {
                Options.GeneralSettingsInternetRdmStartAtLogin = sender.State;
            }
            else
            {
                sender.State = false;
            }
        }

        /// <summary>
        /// Offers three versions; only Custom uses a localized label, the other two are literal
        /// text.
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.Enum, Enum = nameof(SecretServerVersion), HiddenIfDisabled = nameof(DeviceCheck.SecretServerIntegration))]
        public EnumValueModel[] VaultSecretServerVersions => new EnumValueModel[]
        {
            new EnumValueModel((int)SecretServerVersion.V8, @"8.x"),
            new EnumValueModel((int)SecretServerVersion.Cloud, @"Cloud"),
            new EnumValueModel((int)SecretServerVersion.Custom, Resources.Strings.CustomText),
        };

        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public DataSourceWrapper[] DataSources
        {
            get
            {
                // Creates new wrappers on every read, so two reads never return the same wrapper
                // objects even when Repository.Sources is unchanged.
                return Repository.Sources.Select(x => new DataSourceWrapper(x)).ToArray();
            }
        }

        /// <summary>
        /// Falls back to the first source when none is marked default; with no sources at all, the
        /// index throws IndexOutOfRangeException. DataSources is built twice here.
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public DataSourceWrapper DataSourceDefault => DataSources.FirstOrDefault(x => x.DataSource.IsDefault) ?? DataSources[0];


        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void RestoreMappedShortcuts(MasterDetailModel sender)
        {
            // Replaces the whole list with the defaults through the MappedShortcuts setter, which
            // writes them back to Options before the detail list is redrawn.
            MappedShortcuts = Utils.Utils.GetDefaultMappedShortcuts().Select(x => new MappedShortcutModel(x)).ToArray();
            LoadListExist(sender);
        }

        /// <summary>
        /// Finds the shortcut detail controller through the sender's master-detail view and quietly
        /// returns when the sender, its MasterDetail or that controller is missing.
        /// </summary>
        private void LoadListExist(MasterDetailModel sender)
        {
            var mappedShortcutDetailVc = sender?.MasterDetail?.GetViewController(typeof(OptionsHotshortcutDetailViewController));
            if (mappedShortcutDetailVc == null) return;
            var detailVc = (OptionsHotshortcutDetailViewController)mappedShortcutDetailVc;

            detailVc.ListExistView.IsVisible = true;
            // Shows and reloads the existing-shortcut list with only the non-null shortcuts whose
            // TableView flag is false.
            detailVc.ListExistView.Reload(MappedShortcuts.Where(x => x != null && x.TableView == false).ToArray());
        }

        /// <summary>
        /// Used in core to fetch list - Do not remove!
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public MappedShortcutModel[] MappedShortcutList => MappedShortcuts.ToArray();

        [TcbAutoGenerate(Signature = EventSignature.Action, ShowIf = nameof(IsMappedShortcutSelected))]
        public void RemoveMappedShortcut(MasterDetailModel sender, MappedShortcutModel item)
        {
            // Removes every entry sharing the selected Id, so duplicates with that Id all go, then
            // stores the remainder back to Options through the setter.
            var mappedShortcutId = item.MappedShortcut.Id;
            var filteredMappedShortcuts = MappedShortcuts.Where(x => x.MappedShortcut.Id != mappedShortcutId);
            MappedShortcuts = filteredMappedShortcuts.ToArray();

            LoadListExist(sender);
        }

        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public MappedShortcutModel[] MappedShortcuts
        {
            get
            {
                // Each read wraps Options.MappedShortcuts in new models; a changed list reaches
                // Options only when it is assigned back through the setter.
                return Options.MappedShortcuts.Select(x => new MappedShortcutModel(x)).ToArray();
            }

            set
            {
                // Unwraps each model to its MappedShortcut and replaces the whole array in
                // Options.
                Options.MappedShortcuts = value.Select(x => x.MappedShortcut).ToArray();
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public OptionVariableModel[] OptionVariables
        {
            get
            {
                // Same wrap-on-read, replace-on-write pattern as MappedShortcuts, over
                // Options.OptionVariables.
                return Options.OptionVariables.Select(x => new OptionVariableModel(x)).ToArray();
            }
            set
            {
                Options.OptionVariables = value.Select(x => x.OptionVariable).ToArray();
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.Action, ShowIf = nameof(HasSelectedOptionVariables))]
        public void RemoveOptionVariable(OptionVariableModel item)
        {
            // Filters out all variables with the item's Id and writes the rest back through the
            // OptionVariables setter.
            var optionVariableId = item.OptionVariable.Id;
            var filteredOptionVariables = OptionVariables.Where(x => x.OptionVariable.Id != optionVariableId);
            OptionVariables = filteredOptionVariables.ToArray();
        }

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void AddOptionVariable(OptionVariableViewController vc)
        {
            var optionVariables = Options.OptionVariables;
            // A non-empty vc.Id means the view is editing an existing variable; Guid.Empty means a
            // new one is being added.
            if (vc.Id != Guid.Empty)
            {
                // Editing needs a non-blank name and at least one non-empty value; for example
                // values "a" and "" pass here but would fail the add rule below.
                if (!String.IsNullOrWhiteSpace(vc.Name) && !vc.Values.All(x => string.IsNullOrEmpty(x.Value)))
                {
                    // Looks the variable up by Id in the array read from Options.OptionVariables
                    // and changes that object in place.
                    OptionVariable optionVariable = optionVariables.FirstOrDefault(x => x.Id.Equals(vc.Id));
                    optionVariable.Name = vc.Name;

                    foreach (var value in vc.Values)
                    {
                        optionVariable.Values.Clear();
                        optionVariable.Values.AddRange(vc.Values.Select(x => x.Value));
                    }
                    OptionVariables.ToList().ForEach(x => { x.OptionVariable = optionVariable; });
                }

                // The edit path hides the view and closes it whether or not the edit was accepted,
                // then returns so the add path is skipped.
                vc.IsViewVisible = false;
                vc.ShouldCloseViewController();

                return;
            }
            
            // Adding needs a non-empty name, at least one value and no empty value; the two values
            // "a" and "" are rejected here.
            if (!string.IsNullOrEmpty(vc.Name) && vc.Values.Length > 0 && vc.Values.All(x => !String.IsNullOrEmpty(x.Value)))
            {
                var newOptionVariable = new OptionVariable();
                newOptionVariable.Name = vc.Name;
                newOptionVariable.Values.AddRange(vc.Values.Select(x => x.Value));
                // Appends by building a new array and assigning it, since Options.OptionVariables
                // is replaced as a whole.
                Options.OptionVariables = optionVariables.Concat(new[] { newOptionVariable }).ToArray();

            }

            // Closes the view even when the input was rejected and nothing was added.
            vc.ShouldCloseViewController();
        }
        /// <summary>
        ///     Gets a collection of ProxyConfigView.
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public ProxyConfigView[] ProxyConfigs => new[]
        {
            new ProxyConfigView(Options.HttpConfig, Options.HttpProxyMode, Strings.fullViewControllerOptions_HTTPProxyDescription, Strings.fullViewControllerOptions_HTTPProxyTested),
            new ProxyConfigView(Options.HttpsConfig, Options.HttpsProxyMode, Strings.fullViewControllerOptions_HTTPSProxyDescription, Strings.fullViewControllerOptions_HTTPSProxyTested),
            new ProxyConfigView(Options.FtpConfig, Options.FtpProxyMode, Strings.fullViewControllerOptions_FTPProxyDescription, Strings.fullViewControllerOptions_FTPProxyTested),
            new ProxyConfigView(Options.MessengerConfig, Options.MessengerProxyMode, Strings.fullViewControllerOptions_MessengerProxyDescription, Strings.fullViewControllerOptions_MessengerProxyTested),
            new ProxyConfigView(Options.RssConfig, Options.RssProxyMode, Strings.fullViewControllerOptions_RSSProxyDescription, Strings.fullViewControllerOptions_RSSProxyTested),
            new ProxyConfigView(Options.WebDocumentationConfig, Options.WebDocumentationMode, Strings.optionsProxy_WebDocumentation, Strings.fullViewControllerOptions_WebDocumentationProxyTested)
        };

        /// <summary>
        ///     Gets an enumerable collection of proxy modes.
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.Enum, Enum = nameof(ProxyMode))]
        public EnumValueModel[] ProxyModes => new[] { 0, 1, 2, 3, 5 }.Select(i => new EnumValueModel(i)).ToArray();

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void RefreshAutomaticProxyList(NSButton sender)
        {
            // The refresh runs on a background task that is not awaited, so it may still be
            // running while the settings below are saved.
            Task.Run(() =>
            {
                Options.RefreshAutomaticProxyList();
            });
            // The checkbox state becomes the automatic-detection flag in both Options and the
            // local defaults before both Options stores are saved.
            var value = sender.State == NSCellStateValue.On;
            Options.UseAutomaticProxyDetection = value;

            DefaultsManager.LocalDefaults.DetecteProxy = value;
            
            Options.Save();
            Options.SaveOptionsConfiguration();
        }

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void SelectDefaultBackground(NSButton sender)
        {
            // Restricts the open panel to a single file with one of the listed image extensions.
            var dialog = new NSOpenPanel
            {
                CanChooseFiles = true,
                CanChooseDirectories = false,
                CanCreateDirectories = false,
                AllowedFileTypes = new[]
                {
                        "jpg",
                        "png",
                        "bmp",
                        "jpeg",
                        "wmf",
                        "emf"
                },
                AllowsMultipleSelection = false
            };

            // A modal result of 1 is the panel's OK response; a cancel leaves DefaultBackground
            // unchanged.
            if (dialog.RunModal() == 1)
            {
                if (NSFileManager.DefaultManager.FileExists(dialog.Urls[0].Path))
                {
                    // Stores the URL's AbsoluteString, a file URL string, not the plain path that
                    // was checked for existence.
                    DefaultBackground = dialog.Urls[0].AbsoluteString;
                }
            }
            // The sender's value is set to the scale-to-fill setting whether or not a file was
            // picked.
            sender.IntValue = UserInterfaceAquaColors.ScaleToFillCell;
        }
        /// <summary>
        /// Returns the same mapped shortcuts as MappedShortcutList, as a new array of new models.
        /// </summary>
        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public MappedShortcutModel[] HotShortcuts => MappedShortcuts.ToArray();

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void CheckForUpdates(dynamic sender)
        {
            // A null sender gives false through the null-conditional, and App Store builds always
            // give false, so update checks stay off there.
            var checkForUpdate = sender?.State == NSCellStateValue.On && !DebugInfo.IsAppStore;

            Task.Run(() =>
            {
                // The flag is written to both Options and DefaultsManager on a background task,
                // not on the calling thread.
                Options.CheckForUpdates = checkForUpdate;
                DefaultsManager.IsCheckingUpdate = checkForUpdate;
            });
        }

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void TestCredentialsSecretServer(MasterDetailModel sender, VaultSettings data, SecretServerDetailModel detail)
        {
            var savedSettings = Options.VaultSettings;
            var vaultSettings = data.VaultSettings;

            // Without a URL there is nothing to validate, so the method returns before touching
            // the vault status.
            if (string.IsNullOrEmpty(vaultSettings.Url))
                return;

            // Reusing the connection is allowed only when a saved URL exists and matches the
            // tested one ignoring case; "ABC" and "abc" match.
            var allowSameConnection = !string.IsNullOrEmpty(savedSettings.Url) && vaultSettings.Url.Equals(savedSettings.Url, StringComparison.OrdinalIgnoreCase);

            // The Cloud branch is chosen from detail.VaultSettings, while the settings validated
            // come from data.VaultSettings.
            if (detail.VaultSettings.SecretServerVersion == SecretServerVersion.Cloud)
            {
                Repository.ValidateCloudCredentials(vaultSettings, true, allowSameConnection, TcbPasswordSource.Text);
            }
            else
            {
                Repository.ValidateCredentials(vaultSettings, true, allowSameConnection, TcbPasswordSource.Text);
            }

            // The status is refreshed from the repository after either validation call, whatever
            // that validation returned.
            TcbVaultInfo = new VaultStatus(Repository.IsDataSourceVaultAccessibleWithoutInteraction());
        }

        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public VaultStatus TcbVaultInfo { get; set; } = new VaultStatus(Repository.IsDataSourceVaultAccessibleWithoutInteraction());

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void TestCredentialsProxy(ProxyConfigView proxyConfigView)
        {
            var vaultSettings = Options.VaultSettings;

            var canSetAsDefaultResult = false;
            // Maps the proxy configuration to a test request: Windows credentials turn on default
            // credentials, a saved vault URL allows reusing the connection, and the ProxyNone mode
            // limits the test to local mode.
            var param = new ProxyRequestTestCredentialParam
            {
                Server = proxyConfigView.ProxyConfig.ServerName,
                Port = Convert.ToInt32(proxyConfigView.ProxyConfig.Port),
                UserName = proxyConfigView.ProxyConfig.UserName,
                UsePreferedCredentials = false,
                CredentialsType = (CredentialsType)proxyConfigView.ProxyConfig.CredentialsType,
                Password = proxyConfigView.ProxyConfig.Password,
                DomainName = proxyConfigView.ProxyConfig.DomainName,
                UseDefaultsCredentials = proxyConfigView.ProxyConfig.CredentialsType == (int)HttpProxyConfig.CredentialsTypes.WinCredentials ,
                AllowSameConnection = !String.IsNullOrEmpty(vaultSettings.Url),
                OnlyLocalProxyMode = proxyConfigView.TcbProxyMode.ProxyMode == (int)StatusType.ProxyNone
            };

            // On success an analytics event is logged; CanSetAsDefault is "True" only in
            // development builds.
            if (Repository.ValidateProxyCredentials(param, false, TcbPasswordSource.ProxyAuth, responseStatus: out var status))
            {
                var canSetAsDefault = DebugInfo.IsDevBuild ? "True" : "False";
                // Keeps only runs of letters and digits from the display name and joins them with
                // spaces; "HTTP/HTTPS proxy:" becomes "HTTP HTTPS proxy".
                var proxyName = Regex.Matches(proxyConfigView.DisplayName, @"[\p{L}\p{Nd}]+").Cast<Match>().Select(m => m.Value).Join(" ");
                Analytics.LogEvent(@"ProxyCredentialChanged", new UserParam[] { new UserParam(@"Type", proxyName), new UserParam(@"CanSetAsDefault", canSetAsDefault) });
                canSetAsDefaultResult = DebugInfo.IsDevBuild;
            }

            // Always replaces the credentials status, using the status returned by validation even
            // when the test failed.
            proxyConfigView.TcbCredentialsStatus = new ProxyStatus(false, status, canSetAsDefaultResult);
        }



        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool ProxyAvailable
        {
            get
            {
                // Plain pass-throughs to Options such as this one do not save; OnTopMainWindow and
                // DisplayHotShortcutSTC are the ones that persist in their setters.
                return Options.ProxyAvailable;
            }
            set
            {
                Options.ProxyAvailable = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool DisableProxy
        {
            get
            {
                return Options.DisableProxy;
            }
            set
            {
                Options.DisableProxy = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool UseAutomaticProxyDetection
        {
            get
            {
                return Options.UseAutomaticProxyDetection;
            }
            set
            {
                Options.UseAutomaticProxyDetection = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void LoadFavoriteTabs(NSTableView favoriteTabsTableView)
        {
            // An empty list is seeded with the default tags before sorting.
            if (!Options.FavoriteTabs.Any())
            {
                Options.FavoriteTabs = FavoriteTags.GetDefaultTags().ToArray();
            }
            
            favoriteTabsTableView.Tag = 0;

            // Writes the tabs back sorted by Order so the table reload below shows them in that
            // order.
            Options.FavoriteTabs = Options.FavoriteTabs.OrderBy(x => x.Order).ToArray();

            favoriteTabsTableView.ReloadData();
        }

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void ClearCaches()
        {
            // Clears the favorite tabs and the local repository synchronously before the slower
            // cache clear starts.
            Options.FavoriteTabs = null;
            Repository.ClearLocalRepository();

                Task.Factory.StartNew(() =>
                {
                    // The cache is cleared on a background task, and the continuation runs whether
                    // that task succeeded or threw.
                    Repository.ClearCache();
                }).ContinueWith((antecendent =>
                {
                    // Termination is routed through ThreadManager.Invoke, so quitting the
                    // application follows every cache clear.
                    ThreadManager.Invoke(() =>
                    {
                        AppKit.NSApplication.SharedApplication.Terminate(this);
                    });
                }));
                
        }

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void ClearLogs()
        {
            // Log files are looked for in an RDC folder under the user's Documents folder; with no
            // such folder nothing happens.
            var devLogLocation = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/RDC";
            if (!System.IO.Directory.Exists(devLogLocation))
                return;

            // Only .log files directly in that folder are matched, since GetFiles without a
            // SearchOption does not descend into subfolders.
            foreach (var file in System.IO.Directory.GetFiles(devLogLocation, @"*.log"))
            {
                // Each log is emptied in place rather than deleted, so the files themselves
                // remain.
                File.WriteAllText(file, "");
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool EnableDebuggerLogging
        {
            get
            {
                return Options.EnableDebuggerLogging;
            }
            set
            {
                Options.EnableDebuggerLogging = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool UseNativeClientPreferences
        {
            get
            {
                return Options.UseNativeClientPreferences;
            }
            set
            {
                Options.UseNativeClientPreferences = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool OnTopMainWindow
        {
            get
            {
                return Options.OnTopMainWindow;
            }
            set
            {
                Options.OnTopMainWindow = value;
                // This setter also saves Options, so the on-top choice for the main window is
                // persisted at once.
                Options.Save();
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool OnTopDetachedWindow
        {
            get
            {
                return Options.OnTopDetachedWindow;
            }
            set
            {
                Options.OnTopDetachedWindow = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)] 
        public bool OpenSingleTabAtStartup 
        { 
        	get
            { 
                return Options.OpenSingleTabAtStartup; 
            } 

            set { Options.OpenSingleTabAtStartup = value;} 
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool DisplayHotShortcutSTC
        {
            get
            {
                return Options.DisplayHotShortcutSTC;
            }
            set
            {
                Options.DisplayHotShortcutSTC = value;
                // Saves through DefaultsManager rather than Options.Save.
                DefaultsManager.Save();
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool EasyKeyboardEntryConfig
        {
            get
            {
                return Options.EasyKeyboardEntryConfig;
            }
            set
            {
                Options.EasyKeyboardEntryConfig = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.OnOff)]
        public bool ShowCommandStctConfig
        {
            get
            {
                return Options.ShowCommandStctConfig;
            }
            set
            {
                Options.ShowCommandStctConfig = value;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.NSObject)]
        public IList<SelectedTagModel> Tags
        {
            get
            {
                // Wraps each favorite tab in a new SelectedTagModel on every read.
                var favoriteTabs = FavoriteTabs.Select(x => new SelectedTagModel(x));
                return favoriteTabs.ToList();
            }
        }

        /// <summary>
        /// Wraps a DataSourceInfo in an NSObject so it can be handed to AppKit views; the reference
        /// is set once in the constructor and cannot change.
        /// </summary>
        public class DataSourceWrapper : NSObject
        {
            public DataSourceInfo DataSource { get; }

            public DataSourceWrapper(DataSourceInfo dataSource)
            {
                DataSource = dataSource;
            }
        }

        [TcbAutoGenerate(Signature = EventSignature.Action)]
        public void DeleteSelectedDataSourceCore(MasterDetailModel sender)
        {
            var item = sender.SelectedItem;
            // An exact type match is required, so a subclass of DataSourceWrapper would not be
            // deleted here.
            if (item?.GetType() == typeof(DataSourceWrapper))
            {
                DataSourceWrapper dsModel = (DataSourceWrapper) item;
                var ds = dsModel.DataSource;
                // Only in-process data sources can be deleted; any other selection is ignored
                // without a message.
                if (ds is DataSourceInProc dataSourceInProc)
                {
                    // Brings the application forward so the confirmation dialog appears in front.
                    NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);

                    string message = string.Format(Resources.Strings.DataSourceMessageDelete, ds.Name);

                    if (Utils.Utils.ShowMessageBox(message, Strings.ButtonDelete, Strings.ButtonCancel, MessageBoxStyle.Warning))
                    {
                        Repository.RemoveDataSource(ds);
                        DefaultsManager.Save();
                        // The local cache is cleaned only if the repository no longer lists the
                        // source, which confirms the removal took effect.
                        if (!Repository.Sources.Contains(ds))
                        {
                            // Passes the source's ActiveDataSource, cast to DataSourceInProc,
                            // rather than the removed source itself.
                            Options.DataSourceCleanupLocalCache((DataSourceInProc) dataSourceInProc.ActiveDataSource);
                        }
                    }
                }
            }
        }
    }
}
