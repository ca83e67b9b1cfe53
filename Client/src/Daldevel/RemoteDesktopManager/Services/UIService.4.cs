/*
 * Turns requests made through IUIService into modal dialogs, option updates and file imports. Most
 * methods either pass straight to UIManager or open a window in a using block, run it, compare the
 * int from Run() with a ResponseType value, and copy the window's properties into a result object.
 * A cancelled dialog gives a Canceled flag, null or an empty value. The theme, style and
 * usage-profile setters write into OptionManager.Options, and StartOnBoarding also rebuilds the
 * stored data source list and saves both option sets. The import methods collect file names
 * through an open-panel callback, pass them to an importer, and return an empty array rather than
 * null when nothing is selected or imported.
 */
using Avalonia.Styling;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.AdministrativePassword;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.ManagedExceptions;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Business.ShareData;
using Daldevel.RemoteDesktopManager.Client.Windows;
using Daldevel.RemoteDesktopManager.Client.Windows.DPS;
using Daldevel.RemoteDesktopManager.Client.Windows.DPS.MigrateVault;
using Daldevel.RemoteDesktopManager.Client.Windows.Import;
using Daldevel.RemoteDesktopManager.Client.Windows.MyAccountSettings;
using Daldevel.RemoteDesktopManager.Client.Windows.Offboarding;
using Daldevel.RemoteDesktopManager.Client.Windows.PassPortal;
using Daldevel.RemoteDesktopManager.Client.Windows.PMPro;
using Daldevel.RemoteDesktopManager.Client.Windows.RDMO;
using Daldevel.RemoteDesktopManager.Client.Windows.XPressSuggest;
using Daldevel.RemoteDesktopManager.Cloud.SSM.Responses.DPS;
using Daldevel.RemoteDesktopManager.Common.VaultManager;
using Daldevel.RemoteDesktopManager.Constants;
using Daldevel.RemoteDesktopManager.Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.ViewModels.XPressSuggest;
using Daldevel.Utils;
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Action = System.Action;
using DialogResult = System.Windows.Forms.DialogResult;
using Image = Daldevel.Drawing.Image;
using IWindow = Daldevel.RemoteDesktopManager.Core.IWindow;
using Theme = Daldevel.RemoteDesktopManager.Theme;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService
    {
        /// <summary>
        /// Passes the prompt values on to UIManager; the engine argument is not used in producing
        /// the result.
        /// </summary>
        public IUserLoginResult ShowLoginUsernamePassword(ConnectionEngine engine, string username = null, string password = null, string title = null,
                    Image icon = null, bool hideClearButton = true, bool validate = false)
        {
            return UIManager.ShowLoginUsernamePassword(username, password, title, icon, hideClearButton, validate);
        }

        public ILogOpenConnectionComment ShowLogOpenConnectionComment(ConnectionEngine engine, string connectionName, bool isRequired, bool isRequiredTicket, bool isOpenCredentialComment = false)
        {
            return UIManager.ShowLogOpenConnectionComment(connectionName, isRequired, isRequiredTicket, isOpenCredentialComment);
        }

        public void ShowMessage(string message)
        {
            UIManager.ShowMessage(message);
        }

        /// <summary>
        /// Only an explicit Cancel response counts as cancelled here; any other value from Run()
        /// goes down the success path and returns the folder picked in the window.
        /// </summary>
        public ISelectedImagesToMigrateResult ShowMigrateVaultCustomImages()
        {
            using (var window = new MigrateCustomImagesWindow())
            {
                if (window.Run() == (int)ResponseType.Cancel)
                {
                    return new SelectedImagesToMigrateResult { Canceled = true };
                }

                return new SelectedImagesToMigrateResult
                {
                    Canceled = false,
                    Folder = window.SelectedGroup
                };
            }
        }

        /// <summary>
        /// Same cancel rule as ShowMigrateVaultCustomImages, but the window starts from the given
        /// image bytes and also returns the images it holds when closed, along with the chosen
        /// folder.
        /// </summary>
        public ISelectedImagesToMigrateResult ShowMigrateCertainCustomImages(ConnectionEngine engine, IReadOnlyCollection<byte[]> imageList)
        {
            using (var window = new MigrateCustomImagesWindow(imageList))
            {
                if (window.Run() == (int)ResponseType.Cancel)
                {
                    return new SelectedImagesToMigrateResult { Canceled = true };
                }

                return new SelectedImagesToMigrateResult
                {
                    Canceled = false,
                    Images = window.CurrentImages,
                    Folder = window.SelectedGroup
                };
            }
        }

        /// <summary>
        /// No ResponseType check is made: the raw int from Run() is handed back as Result, with the
        /// window's ApplyToAllDuplicates flag, so the caller decides what each code means.
        /// </summary>
        public ISelectedDuplicateImageResult ShowMigrateDuplicateCustomImages(Image image, string destinationFolder)
        {
            using (var window = new MigrateCustomImageDuplicateWindow(image, destinationFolder))
            {
                int custom = window.Run();

                return new SelectedDuplicateImageResult
                {
                    Result = custom,
                    ApplyToAllDuplicates = window.ApplyToAllDuplicates
                };
            }
        }

        /// <summary>
        /// On any response other than Cancel, reads the offboarding choices from the window,
        /// including the transfer flag, vault name and the owner users and roles.
        /// </summary>
        public IOffboardingResult ShowOffBoardingPrompt(ConnectionEngine engine, UserEntity userEntity, bool isOffboardingSupported)
        {
            using (var window = new OffboardingWindow(userEntity, isOffboardingSupported))
            {
                if (window.Run() == (int)ResponseType.Cancel)
                {
                    return new OffBoardingResult() { Canceled = true };
                }

                return new OffBoardingResult
                {
                    Canceled = false,
                    TransferVault = window.TransferUserVault,
                    VaultName = window.VaultName,
                    VaultOwnerID = window.VaultOwnerUsersAndRolesIDs.Select(guid => guid.ToString()).ToList(),
                    VaultOwnerName = window.VaultOwnerUsersAndRoles
                };
            }
        }

        public bool ShowOKCancelConfirmationMessage(string message)
        {
            return UIManager.ShowOkCancelConfirmationMessage(message);
        }

        public DialogResult ShowOKCancelWarningMessage(string message)
        {
            return UIManager.ShowOkCancelWarningMessage(message);
        }

        public ISharePasswordResult ShowOnePasswordLogin(ConnectionEngine engine, string database)
        {
            return UIManager.ShowOnePasswordLogin(database);
        }

        public void ShowOpenPanel(string[] extensions, bool mutipleSelection, Action<string[]> action, bool asynchronous = true, bool resolveAliases = true)
        {
            UIManager.ShowOpenPanel(extensions, mutipleSelection, action);
        }

        /// <summary>
        /// Wraps the callback overload and returns whatever file list the callback assigned before
        /// ShowOpenPanel returned; if nothing was assigned, the empty array from the line below is
        /// returned.
        /// </summary>
        public string[] ShowOpenPanel(string[] extensions, bool multipleSelection, bool resolveAlias = true)
        {
            var files = Array.Empty<string>();
            ShowOpenPanel(extensions, multipleSelection, strings => { files = strings; });
            return files;
        }

        /// <summary>
        /// Any response other than Ok gives string.Empty, so callers get an empty passphrase rather
        /// than null when the dialog is dismissed.
        /// </summary>
        public string ShowPassPortalOrganizationPassphrase(ConnectionEngine engine)
        {
            using var window = new PassPortalOrganizationPassphraseWindow();
            if (window.Run() != (int)ResponseType.Ok)
            {
                return string.Empty;
            }

            return window.Passphrase;
        }

        public DialogResult ShowPasswordComplexityValidation(Image largeImage, string message, string details, bool canEdit, bool canContinue, bool canOK)
        {
            return UIManager.ShowPasswordComplexityValidation(largeImage, message, details, canEdit, canContinue, canOK);
        }

        public string ShowPasswordGenerator(ConnectionEngine engine, bool withSelectButton)
        {
            return UIManager.ShowPasswordGenerator(engine, withSelectButton);
        }

        /// <summary>
        /// Shows the history window only when a connection is given and
        /// ConnectionManager.TryGetMessagePasswordViewed succeeds; the comment it returns is passed
        /// into the window.
        /// </summary>
        public void ShowPasswordHistory(ConnectionEngine engine, Connection connection, bool isEdit = false)
        {
            if (connection == null)
                return;

            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out OpenSessionComment openSessionComment))
                return;

            using (var window = new PasswordHistoryWindow(engine, connection, openSessionComment, isEdit))
            {
                window.Run();
            }
        }

        public bool ShowPleasantPasswordServerMyAccountSettings(ConnectionEngine engine, Connection connection)
        {
            using (var dialog = new MyAccountSettingWindow(MyAccountSettingsType.PleasantPasswordServer, engine))
            {
                // A null connection leaves CredentialsConnection null through the null-conditional
                // operator; the method returns true only when the dialog ends with Ok.
                dialog.CredentialsConnection = connection?.Credentials;
                return dialog.Run() == (int)ResponseType.Ok;
            }
        }
        
        /// <summary>
        /// Returns null for any response other than Ok, otherwise the token held by the editor
        /// window.
        /// </summary>
        public PMProToken ShowPMProAccountEditor(ConnectionEngine engine, PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false)
        {
            using (var window = new PMProAccountEditorWindow(tokens, currentToken, isNew, tokenOnly))
            {
                if (window.Run() != (int)ResponseType.Ok) return null;
                return window.PMProToken;
            }
        }

        public ISharePasswordResult ShowPrivateKeyPassphrase(ConnectionEngine engine, string parametersKeyData, string interactiveHost)
        {
            return UIManager.ShowPrivateKeyPassphrase(parametersKeyData, interactiveHost);
        }

        public void ShowProfiler()
        {
            ActionManager.ShowProfiler();
        }

        public PasswordPwnedValidationResult ShowPwndMessage(bool dontShowAlwaysIgnore)
        {
            return UIManager.ShowPwndMessage(dontShowAlwaysIgnore);
        }

        /// <summary>
        /// ShowActionsMessage returns the index of the button pressed; index 0, the default button,
        /// maps to Yes, and every other value, including the alternate button at index 1, maps to
        /// Cancel.
        /// </summary>
        public DialogResult ShowQuestionMessage(string message, string defaultButtonText, string alternateButtonText)
        {
            return UIManager.ShowActionsMessage(null, message, new[] { defaultButtonText, alternateButtonText }) == 0 ? DialogResult.Yes : DialogResult.Cancel;
        }

        public EmailInfo ShowRDMOSendDBSchemaMessageView(ConnectionEngine engine, EmailInfo emailInfo, string body = null, IWindow window = null)
        {
            return UIManager.ShowRDMOSendDBSchemaMessageView(emailInfo, body, window);
        }

        public EmailInfo ShowRDMOSendErrorMessageView(ConnectionEngine engine, EmailInfo emailInfo, IWindow window = null)
        {
            // The diagnostic and log checkboxes start from the saved options.
            using (var dialog = new RDMOSendErrorMessageWindow(emailInfo) { ErrorIncludeDiagnostic = OptionManager.Options.ErrorIncludeDiagnostic, ErrorIncludeApplicationLogs = OptionManager.Options.ErrorIncludeApplicationLogs })
            {
                // On cancel the method returns null before the options are touched, so checkbox
                // changes are kept only when the dialog ends with Ok.
                if (dialog.Run() != (int)ResponseType.Ok)
                    return null;

                OptionManager.Options.ErrorIncludeDiagnostic = dialog.ErrorIncludeDiagnostic;
                OptionManager.Options.ErrorIncludeApplicationLogs = dialog.ErrorIncludeApplicationLogs;
                // The two choices are saved with validation turned off before the email data is
                // read back from the controls.
                OptionManager.SaveOptions(validation: false);
                return dialog.SaveFromControls();
            }
        }

        public ISupportMessageResult ShowRDMOSendSupportMessageView(ConnectionEngine engine, EmailInfo emailInfo, bool includeInfo, SupportMessageSubject supportMessageSubject, string message = "",
            bool isTicket = false, List<RDMOEmailAttachment> attachments = null, IWindow window = null)
        {
            // The initial message and attachments are set on the dialog before it runs.
            using (var dialog = new RDMOSendSupportMessageWindow(emailInfo, includeInfo, isTicket, supportMessageSubject) { Message = message, Attachments = attachments })
            {
                // Ticket mode replaces the dialog title with the submit-ticket text.
                if (isTicket)
                {
                    dialog.Title = UIResources.mnuSubmitTicket;
                }

                // A non-Ok response returns a result with only Canceled set; otherwise the
                // filled-in email and the three send flags come from the dialog.
                if (dialog.Run() != (int)ResponseType.Ok)
                    return new SupportMessageResult { Canceled = true };

                return new SupportMessageResult
                {
                    EmailInfo = dialog.SaveFromControls(),
                    SendDataSourceInfo = dialog.SendDataSourceInfo,
                    SendDiagnostic = dialog.SendDiagnostic,
                    SendApplicationLogs = dialog.SendApplicationLogs
                };
            }
        }

        public string ShowRecordingFileNamePrompt(ConnectionEngine engine, string customFileName)
        {
            using (var sessionRecordingCustomPromptWindow = new SessionRecordingCustomPromptWindow(customFileName))
            {

                // Returns null unless the prompt ends with Ok, then the file name typed in the
                // window.
                if (sessionRecordingCustomPromptWindow.Run() != (int)ResponseType.Ok)
                    return null;

                return sessionRecordingCustomPromptWindow.FileName;
            }
        }

        public void ShowSecureMessage(DataSourceMessage message, ConnectionEngine engine, bool isOnBoarding = false)
        {
            UIManager.ShowSecureMessage(message, engine, isOnBoarding);
        }

        public void SetUIStyle(WindowUIStyle style)
        {
            OptionManager.Options.Style = style;
        }

        /// <summary>
        /// The option is stored first; the two palette colours below are chosen from
        /// Kernel.UIService.Theme, while the Avalonia variant is chosen from the theme argument.
        /// </summary>
        public void SetUITheme(CommonUITheme theme)
        {
            OptionManager.Options.CommonUITheme = theme;
            // In the light theme the node colour returns to the palette default; in any other
            // theme it takes the ribbon colour.
            ImagePaletteManager.GetDefinition(ImagePaletteType.NodeBlue).Color = Kernel.UIService.Theme == Theme.Light ? ImagePaletteManager.DefaultColor : Color.RibbonColor;
            // The hover colour is near-white in the light theme and near-black otherwise.
            ImagePaletteManager.GetDefinition(ImagePaletteType.RibbonButtonHover).Color = Kernel.UIService.Theme == Theme.Light ? Color.FromArgb(245, 245, 245) : Color.FromArgb(10, 10, 10);

            // The Avalonia variant is set only when an Avalonia application exists; Dark maps to
            // Dark and every other theme value maps to Light.
            if (Avalonia.Application.Current != null)
            {
                Avalonia.Application.Current.RequestedThemeVariant =
                    theme == CommonUITheme.Dark ? ThemeVariant.Dark : ThemeVariant.Light;
            }
        }

        public void SetUsageProfile(UsageProfile usageProfile)
        {
            OptionManager.Options.UsageProfile = usageProfile;
        }

        public void StartOnBoarding()
        {
            // The onboarding dialog runs modally and its analytics are sent before the data source
            // it produced is looked at.
            var onboardingVM = new MainOnboardingViewModel();
            ViewLocator.ShowDialog(onboardingVM);
            onboardingVM.SendAnalytics();

            List<BaseConnectionDataSource> dataSourceList = new List<BaseConnectionDataSource>();
            // When PromptOnboardingOnStartUp is false, the stored list is replaced by exactly one
            // default data source.
            if (!OptionManager.Options.PromptOnboardingOnStartUp)
            {
                // If onboarding produced no data source, a local SQLite source named
                // Connections.db in the local application directory is created as a fallback.
                if (onboardingVM.ConnectionDataSource == null)
                {
                    onboardingVM.ConnectionDataSource = new SQLiteConnectionDataSource()
                    {
                        Database = Path.Combine(FileManager.LocalApplicationDirectory, "Connections.db"),
                        Name = UIResources.gbLocalDataSource
                    };

                    // A fresh Guid gives the fallback source its own identity before it is cloned
                    // into the list.
                    onboardingVM.ConnectionDataSource.ID = Guid.NewGuid();
                }

                OptionManager.OptionSensitive.DataSourceListClear();
                onboardingVM.ConnectionDataSource.IsDefault = true;
                // The list now holds only this clone, marked as default.
                dataSourceList.Add(onboardingVM.ConnectionDataSource.Clone(true));
            }
            else
            {
                // In the prompt-on-startup case, a chosen data source is added or updated in the
                // stored list and made the default by its ID; existing sources are kept.
                if (onboardingVM.ConnectionDataSource != null)
                {
                    OptionManager.OptionSensitive.AddOrUpdateDataSource(onboardingVM.ConnectionDataSource.Clone(true));
                    OptionManager.SetDataSourceToDefault(onboardingVM.ConnectionDataSource.ID);
                }

                // Snapshots the current stored sources so the list can be cleared and rebuilt
                // below.
                dataSourceList.AddRange(OptionManager.OptionSensitive.DataSources);
            }

            // The stored list is cleared and rebuilt from clones of the collected sources. In the
            // first branch that is the single default source; in the second it is every stored
            // source.
            OptionManager.OptionSensitive.DataSourceListClear();
            foreach (var dataSource in dataSourceList)
            {
                OptionManager.OptionSensitive.AddOrUpdateDataSource(dataSource.Clone(true));
            }
            
            // The startup prompts and last-data-source reopening are switched off so onboarding
            // does not run again on the next start, then both option sets are saved.
            OptionManager.Options.PromptOnboardingOnStartUp = false;
            OptionManager.Options.PromptDataSourceOnStartUp = false;
            OptionManager.Options.ReOpenLastDatasource = false;
            OptionManager.SaveOptions(persist: true);
            OptionManager.SaveOptionsSensitive();
        }

        /// <summary>
        /// Every non-success path returns an empty array and never null: a cancelled window, a null
        /// import result, an error message, which is shown first, or no connections, which shows a
        /// no-entry message.
        /// </summary>
        public Connection[] ImportGenericCSV(ConnectionEngine engine)
        {
            using (var window = new ImportGenericCsvWindow())
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return Array.Empty<Connection>();
                }

                var result = CsvImportManager.Import(engine, window.CsvImportSettingResults);

                if (result == null)
                {
                    return Array.Empty<Connection>();
                }

                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    UIManager.ShowErrorMessage(result.ErrorMessage);
                    return Array.Empty<Connection>();
                }

                if (!result.Connections.IsNullOrEmpty())
                {
                    return result.Connections;
                }

                UIManager.ShowMessage(MsgResources.NoEntryFound);
                return Array.Empty<Connection>();
            }
        }

        public Connection[] ImportRdcm()
        {
            var newFile = string.Empty;
            // Only the first selected file is used; if the callback runs with no files, newFile
            // stays empty and the method returns without any message.
            UIManager.ShowOpenPanel(FilterConsts.RDCM_FILTER, false,
                files =>
                {
                    if (files != null && files.Length > 0)
                    {
                        newFile = files[0];
                    }
                });

            if (string.IsNullOrEmpty(newFile))
            {
                return Array.Empty<Connection>();
            }

            // When the importer returns nothing, the message shows the file path after two blank
            // lines and an empty array is returned.
            var connections = RDCMImporter.Import(EngineCurrencyManager.Instance, newFile);

            if (connections.IsNullOrEmpty())
            {
                UIManager.ShowMessage(MsgResources.NoSessionFound + "\r\n\r\n" + newFile);
                return Array.Empty<Connection>();
            }

            return connections;
        }

        public Connection[] ImportRDM()
        {
            var newFiles = new string[0];
            // If no file is chosen, newFiles stays an empty array and is still passed to
            // GetConnectionFiles; a null result or an empty connection list becomes an empty
            // array.
            UIManager.ShowOpenPanel(FilterConsts.IMPORT_FILTER_RDM_ONLY, false,files =>
            {
                if (files != null && files.Length > 0)
                {
                    newFiles = files;
                }
            });

            var importedData = ImportExportManager.GetConnectionFiles(EngineCurrencyManager.Instance, newFiles);

            if (importedData?.Connections == null || importedData.Connections.Length == 0)
            {
                return Array.Empty<Connection>();
            }

            return importedData.Connections;
        }

        public Connection[] ImportRoyalTS()
        {
            var connections = new List<Connection>();
            var newFiles = new string[0];

            UIManager.ShowOpenPanel(FilterConsts.RTS_FILTER, false, files =>
            {
                if (files != null && files.Length > 0)
                {
                    newFiles = files;
                }
            });

            // Stops early with an empty array when the callback assigned no files.
            if (newFiles.IsNullOrEmpty())
            {
                return Array.Empty<Connection>();
            }

            foreach (var file in newFiles)
            {
                try
                {
                    // The importer is picked by a case-insensitive substring test on the
                    // extension: one containing "rtsx" goes to the V2 importer, "rtsz" to the V3
                    // importer, and anything else, including no extension, to the base importer.
                    var extension = FileUtils.GetExtension(file);

                    if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsx"))
                    {
                        connections.AddRange(RoyalTSV2Importer.Import(EngineCurrencyManager.Instance, file));
                    }
                    else if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsz"))
                    {
                        connections.AddRange(RoyalTSV3Importer.Import(EngineCurrencyManager.Instance, file));
                    }
                    else
                    {
                        connections.AddRange(RoyalTSImporter.Import(EngineCurrencyManager.Instance, file));
                    }
                }
                catch (Exception ex)
                {
                    UIManager.ShowMessage(MsgResources.UnableToLoadTheSessionFromFile + file);
                    LogManager.LogDebug(ex);
                    return Array.Empty<Connection>();
                }
            }

            return connections.ToArray();
        }

        public IRefactoringSelectParentResult ShowRefactoringSelectConnectionForParent(ConnectionEngine engine, Connection[] availableParents)
        {
            return UIManager.ShowSelectParentConnection(availableParents);
        }

        /// <summary>
        /// Prompts through ShowLoginPassword with the import-password title and the large ribbon
        /// icon, and returns its value.
        /// </summary>
        public string ShowRoyalTSPasswordDialog()
        {
            return ShowLoginPassword(UIResources.gbRoyalTSImportPassword, ImageResources.GetRibbonLarge(SvgNames.RoyalTS));
        }

        public IRSASecurIDOTPResult ShowRSASecurIDPrompt()
        {
            using (var window = new RSASecurIDPromptWindow())
            {
                // A non-Ok response returns Canceled set to true with an empty OTP; on Ok only the
                // OTP is set, so Canceled keeps its default.
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return new RSASecurIDOTPResult { Canceled = true, OTP = string.Empty };
                }

                return new RSASecurIDOTPResult
                {
                    OTP = window.OTP
                };
            }
        }
    }
}
