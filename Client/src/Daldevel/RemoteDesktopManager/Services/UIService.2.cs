/*
 * Implements the client's user-interface service. Some calls are passed straight to UIManager,
 * SessionMenuManager or the main form. Most other calls open a modal window in a using block, run
 * it, and turn the window's response code and properties into a plain value or result object. The
 * response that counts as success differs between windows: Accept, Ok or Close, as checked in each
 * method. A few calls also write shared static state, such as OptionManager options,
 * DataSourceManager flags and the offline state of an engine.
 */
using Client.Windows;
using Client.Windows.Messages;
using Client.Windows.Select;
using Client.Windows.TwoFactorAuthentication;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using HtmlAgilityPack;
using KeeperSecurity.Authentication;
using KeeperSecurity.Vault;
using PasswordManagerAccess.Bitwarden.Ui;
using PasswordManagerAccess.Dashlane;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Client.Views.Controls;
using Client.Views.Login;
using Core;
using VaultSharp.V1.SystemBackend;
using DPSEntrySummary = Daldevel.RemoteDesktopManager.Business.Models.DPS.EntrySummary;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        public void RefreshView()
        {
            UIManager.RefreshView();
        }

        /// <summary>
        /// Passes checkOnline through to UIManager unchanged. The parameterless overload above
        /// calls UIManager without this flag.
        /// </summary>
        public void RefreshView(bool checkOnline)
        {
            UIManager.RefreshView(checkOnline);
        }

        /// <summary>
        /// The body is empty, so every call returns at once whatever engine is passed, null
        /// included.
        /// </summary>
        public void ResetLabels(ConnectionEngine engine)
        {
        }

        /// <summary>
        /// Returns UIManager's result for restoring the main form, with forceMaximize passed
        /// through unchanged.
        /// </summary>
        public bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            return UIManager.RestoreApplication(mainForm, forceMaximize);
        }

        public void SavePamStates()
        {
            // Goes through UIManager.FrmMain, so the main form must be set before this is called;
            // otherwise the member access throws a NullReferenceException.
            UIManager.FrmMain.SavePamStates();
        }

        public void PromptVersionMismatchMessage()
        {
            using (DataSourceVersionMismatchMessageWindow window = new DataSourceVersionMismatchMessageWindow())
            {
                // The Run result is ignored; whatever button closes the window, its DontShowAgain
                // state is read afterwards and saved as the mismatch-prompt option.
                window.Run();
                OptionManager.OptionExtension.DontShowMajorVersionMismatchPrompt = window.DontShowAgain;
            }
        }

        public Connection SelectCredential(ConnectionEngine engine, Connection[] credentialsList = null, Connection[] privateCredentialList = null, string groupName = null, bool hideSharedCredentials = false, bool hideUseMyPersonalCredentials = false, bool hideUseMyPrivilegedAccountCredentials = false, bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false, bool hidePrivateVault = false)
        {
            // The shared list is null when hideSharedCredentials is set. Otherwise the caller's
            // list is used, falling back to the engine's combined credentials and credential-data
            // entries. Example: hideSharedCredentials false and credentialsList null gives
            // engine.CredentialsAndCredentialDataEntries.
            Connection[] shared = hideSharedCredentials ? null : credentialsList ?? engine.CredentialsAndCredentialDataEntries;
            // The personal list is null whenever PrivateConnectionManager reports no support for
            // this engine, even if privateCredentialList was passed. Otherwise the caller's list
            // is used, falling back to the user engine's entries.
            Connection[] personal = !PrivateConnectionManager.IsSupported(engine) ? null : privateCredentialList ?? engine.UserEngine.CredentialsAndCredentialDataEntries;

            // HideSharedCredentials is also set through the initializer, because the constructor
            // only takes the lists and the other hide flags.
            using (var window = new SelectCredentialWindow(engine, shared, personal, groupName, hideUseMyPersonalCredentials, hideUseSessionCredentials, hideUseDefaultCredentials, hideCustom){HideSharedCredentials = hideSharedCredentials})
            {
                // Only an Accept response returns the chosen connection. Closing or cancelling the
                // window returns null.
                return window.Run() == (int)Gtk.ResponseType.Accept ? window.SelectedConnection : null;
            }
        }

        public ICredentialTypeResult SelectCredentialType(ConnectionEngine engine)
        {

            // Limits the add-connection window to the credential type, so the user can only pick a
            // credential kind.
            using (var window = new AddConnectionWindow(engine)
                   {
                       AddConnectionTypes = new[]{ AddConnectionType.Credential }
                   }
                  )
            {
                // A response other than Accept gives a result with Canceled set. Otherwise the
                // credential type and sub-type are copied from the window's selected connection.
                return window.Run() != (int)Gtk.ResponseType.Accept ? new CredentialTypeResult() { Canceled = true } : new CredentialTypeResult() { Canceled = false, CredentialType = window.SelectedConnection.Credentials.CredentialType, ConnectionSubType = window.SelectedConnection.Credentials.ConnectionSubType };
            }
        }
        
        public Account SelectDashlaneEntry(ConnectionEngine engine, Vault vault)
        {
            // Returns null unless the window closed with Ok.
            using (var window = new SelectDashlaneEntryWindow(vault))
                return window.Run() != (int) Gtk.ResponseType.Ok ? null : window.SelectedAccount;
        }

        public BaseConnectionDataSource SelectDataSource()
        {
            // The flag is set before the window opens, so it stays set even if the user closes the
            // window without choosing.
            DataSourceManager.DataSourceSelectionPrompted = true;
            using (var window = new SelectDataSourceWindow(EngineCurrencyManager.CurrentUIEngine))
            {
                // The Run result is not checked, so the window's DataSource is returned however
                // the window was closed.
                window.Run();
                if (window.DataSourceConnectionOffline)
                {
                    // If the user chose to work offline, the selected data source's engine is
                    // switched offline first. StayDisconnected is then true only if the data
                    // source still reports that it is not offline.
                    OfflineManager.GoOffline(window.DataSource.Engine, false);
                    DataSourceManager.StayDisconnected = !window.DataSource.IsOffline;
                }

                return window.DataSource;
            }
        }

        public DuoDevice SelectDuoDevice(ConnectionEngine engine, DuoDevice[] duoDevices)
        {
            // The device array is copied into a new list for the window. The Run result is not
            // checked, so SelectedDevice is returned whatever button closed the window.
            using (var window = new DuoChooseDeviceWindow(new List<DuoDevice>(duoDevices)))
            {
                window.Run();
                return window.SelectedDevice;
            }
        }

        public MfaMethod SelectBitwardenMfaMethod(ConnectionEngine engine, MfaMethod[] availableMethods)
        {
            using (var window = new BitwardenChooseTwoFactorMethodWindow(availableMethods))
            {
                // Returns default(MfaMethod) when the window does not close with Ok, and the
                // current method otherwise.
                return window.Run() != (int)Gtk.ResponseType.Ok ? default(MfaMethod) : window.CurrentMethod;
            }
        }

        public Connection SelectSessionGlobal()
        {
            return UIManager.SelectSessionGlobal();
        }

        public int ShowActionsMessage(Image image, string message, params string[] buttons)
        {
            return UIManager.ShowActionsMessage(image, message, buttons);
        }

        public int ShowActionsMessageWithInformativeText(Daldevel.Drawing.Image image,
                                                          string message,
                                                          string informativeText,
                                                          params string[] buttons)
        {
            return UIManager.ShowActionsMessageWithInformativeText(image, message, informativeText, buttons);
        }

        public DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            return UIManager.ShowCancellableWaitProgress(message, action, cancelAction);
        }

        public IGoogleDriveAuthenticationResult ShowGoogleDriveAuthentication(GoogleDriveConnectionDataSource dataSource = null)
        {
            // Uses the given data source's engine. A null dataSource falls back to the current UI
            // engine.
            using (var window = new WaitingForGoogleDriveWindow(dataSource?.Engine ?? EngineCurrencyManager.CurrentUIEngine))
            {
                window.Run();
                // Item1 of the window's tuple becomes the refresh token and Item2 the success
                // flag. The Run result is not checked, so the outcome depends only on what the
                // window recorded.
                return new GoogleDriveAuthenticationResult() { RefreshToken = window.GoogleDriveAuthenticationResult.Item1, Success = window.GoogleDriveAuthenticationResult.Item2};
            }
        }

        public IHashiCorpVaultUnsealResult ShowHashiCorpVaultUnseal(ConnectionEngine engine, SealStatus sealStatus)
        {
            using (var window = new HashiCorpVaultUnsealWindow(sealStatus))
            {
                // Only an Ok response carries the entered key. Any other response gives a result
                // with Canceled set and no key.
                return window.Run() != (int) Gtk.ResponseType.Ok ? new HashiCorpVaultUnsealResult() { Canceled = true} : new HashiCorpVaultUnsealResult() { Key = window.Key };
            }
        }

        public (DialogResult Result, int SelectedButton) ShowGenericCommandLinkPrompt(Image icon, string message, params string[] buttons)
        {
            return UIManager.ShowGenericCommandLinkPrompt(icon, message, buttons);
        }

        public DialogResult ShowHelpYesNoMessage(string message, string helpUrl)
        {
            return UIManager.ShowHelpYesNoMessage(message, helpUrl);
        }

        public bool ShowMyAccountSettings(ConnectionEngine engine, MyAccountSettingsType myAccountSettingsType)
        {
            return UIManager.ShowMyAccountSettings(myAccountSettingsType, engine);
        }

        public (DialogResult Result, VaultOnline Vault, Exception Exception) ShowKeeperResolving(ConnectionEngine engine, KeeperLoginType loginType, string protectionName, string encryptionKey, string username, string password, bool useAlternatePassword, Connection connection)
        {
            using (var window = new KeeperResolvingWindow(loginType, protectionName, encryptionKey, username,
                       password, useAlternatePassword, connection))
            {
                // Ok maps to OK and None maps to None; every other response maps to Cancel. Vault
                // and Exception are returned in all three cases, so a caller can still inspect
                // them after a cancel.
                return window.Run() switch
                {
                    (int)Gtk.ResponseType.Ok => (DialogResult.OK, window.Vault, window.Exception),
                    (int)Gtk.ResponseType.None => (DialogResult.None, window.Vault, window.Exception),
                    _ => (DialogResult.Cancel, window.Vault, window.Exception)
                };
            }
        }

        public IKeeperTwoFactorResult ShowWaitingForKeeperTwoFactor(bool invalidCode, ITwoFactorChannelInfo[] channels)
        {
            using (var window = new KeeperTwoFactorWindow(channels, invalidCode))
            {
                // Ok and Reject both return the entered code, duration, channel and push action,
                // with Reject reported as Retry. Any other response returns Cancel with an empty
                // code, EveryLogin, no channel and a default push action.
                return window.Run() switch
                {
                    (int)Gtk.ResponseType.Ok => new KeeperTwoFactorResult()
                    {
                        DialogResult = DialogResult.OK, Code = window.Code, Duration = window.Duration,
                        ChannelInfo = window.ChannelInfo, PushAction = window.PushAction
                    },
                    (int)Gtk.ResponseType.Reject => new KeeperTwoFactorResult()
                    {
                        DialogResult = DialogResult.Retry, Code = window.Code, Duration = window.Duration,
                        ChannelInfo = window.ChannelInfo, PushAction = window.PushAction
                    },
                    _ => new KeeperTwoFactorResult()
                    {
                        DialogResult = DialogResult.Cancel, Code = string.Empty,
                        Duration = TwoFactorDuration.EveryLogin, ChannelInfo = null, PushAction = default(TwoFactorPushAction)
                    }
                };
            }
        }

        public ISelectBeyondTrustSafePasswordResult SelectBeyondTrustSafePassword(ConnectionEngine engine, BeyondTrustPasswordSafeConsoleReader reader)
        {
            using (var window = new SelectBeyondTrustSafePasswordWindow(reader))
            {
                // The selected safe account is only read when the window closes with Ok; otherwise
                // only Canceled is set.
                return window.Run() != (int) Gtk.ResponseType.Ok
                    ? new SelectedBeyondTrustSafePasswordResult() {Canceled = true}
                    : new SelectedBeyondTrustSafePasswordResult()
                    {
                        Canceled = false, Account = window.SelectedSafeAccount
                    };
            }
        }

        public DPSEntrySummary SelectDpsEntry(ConnectionEngine engine, RDMSConnectionDataSource datasource, Guid? repositoryId, Connection connection)
        {
            // The window is not wrapped in a using block here, because the paths below leave at
            // different points. Each path disposes the window once, either directly or through
            // using.
            var result = new SelectDPSCredentialEntryWindow(engine, datasource, repositoryId, connection);
            // When the window has filtered the entries, the match count decides what happens. Zero
            // matches: the window is disposed, an error is shown and UserCancelConnectionException
            // is thrown. One match: that entry is returned without showing the window. Any other
            // count falls through to the interactive window.
            if (result.IsFiltered)
            {
                switch (result.GetEntriesCount())
                {
                    case 0:
                        result.Dispose();
                        ShowErrorMessage(MsgResources.CannotFindAnyMatchingCredentials, false, false);
                        throw new UserCancelConnectionException();
                    case 1:
                        using (result)
                            return result.GetFilteredEntry();
                }
            }

            // Returns null unless the user closes the window with Ok.
            using (result)
                return result.Run() != (int)Gtk.ResponseType.Ok ? null : result.SelectedEntry;
        }

        public string SelectGroup(ConnectionEngine engine, string title, string group, Connection[] connections,
                                   bool showSessionGroupOnly, bool showCredentialGroupOnly,
                                   bool showCurrentGroupButton = true, ConnectionViewMode viewMode = ConnectionViewMode.Mixed)
        {
            return UIManager.SelectGroup(engine, title, group, connections, showSessionGroupOnly, showCredentialGroupOnly, showCurrentGroupButton, viewMode);
        }

        public string SelectHost(ConnectionEngine engine, IWindow window = null)
        {
            return UIManager.SelectHost(window);
        }

        public void SelectImportSessionList(ConnectionEngine engine, RDMImport rdmImport,
                                            Business.Importers.CsvPasswordImporter importer = null)
        {
            SessionMenuManager.SelectImportSessionList(engine, rdmImport, importer);
        }

        public string SelectDaldevelHubBusinessUrl(string[] urls)
        {
            return UIManager.SelectDaldevelHubBusinessUrl(urls);
        }

        public ISelectPamEntry SelectPamEntry(ConnectionEngine engine, BrokeringTreeItem pamCredentials)
        {
            using (var window = new SelectBRAROVANPamCredentialEntryWindow(pamCredentials, engine))
            {
                // EntryID and EntryName are only copied on an Ok response; otherwise only Canceled
                // is set.
                return window.Run() != (int) Gtk.ResponseType.Ok
                    ? new SelectPamEntryResult() {Canceled = true}
                    : new SelectPamEntryResult()
                    {
                        EntryID = window.EntryID, EntryName = window.EntryName
                    };
            }
        }

        public ISelectPasswordSafeEntryResult SelectPasswordSafeEntry(ConnectionEngine engine, CredentialsConnection credentialsConnection)
        {
            // The window is disposed by hand on both paths. Its record reader, uuid and name are
            // copied into locals before Dispose, and the result is built from those locals.
            var window = new SelectPasswordSafeEntryWindow(credentialsConnection.PasswordSafeDatabase);
            if (window.Run() != (int)Gtk.ResponseType.Ok)
            {
                window.Dispose();
                // Even on cancel, the result carries a browse result built with false, so
                // CredentialDynamicParameter is never null.
                return new SelectPasswordSafeEntryResult() { Canceled = true, CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(false)};
            }
            var passwordSafeRecord = window.PasswordSafeReader;
            var passwordSafeUuid = window.PasswordSafeUuid;
            var passwordSafeName = window.PasswordSafeName;
            window.Dispose();
            
            // The password and user name are looked up on the captured reader by uuid. The browse
            // result records true together with that uuid and name.
            return new SelectPasswordSafeEntryResult()
            {
                Canceled = false,
                Password = passwordSafeRecord.GetPassword(passwordSafeUuid),
                Username = passwordSafeRecord.GetUserName(passwordSafeUuid),
                CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(true, passwordSafeUuid, passwordSafeName)
            };
        }

        public string SelectVariable(ConnectionEngine engine, SelectVariableParameter parameter)
        {
            return UIManager.SelectVariable(parameter);
        }

        /// <summary>
        /// Only acts when the current tree source is a ConnectionTreeView. For any other source the
        /// as-cast gives null and the call does nothing.
        /// </summary>
        public void SetCurrentConnectionTreeLabel(string label, bool clearTree)
        {
            (UIManager.CurrentTreeConnectionSource as ConnectionTreeView)?.LoadEmptyTree(label, clearTree);
        }

        public SecretServerTokenInfo ShowSecretServerSSOLogin(Uri url)
        {
            // Returns null unless the login window closes with Ok.
            using (var window = new SecretServerSSOLoginView(url))
                return window.Run() != (int) Gtk.ResponseType.Ok ? null : window.AccessTokenInfo;
        }

        public (bool Canceled, BackupCleanUpOptions SelectedOption) ShowSelectBackupCleanUpOption()
        {
            // The buttons are Backup (index 0), Cleanup (index 1) and Cancel (index 2). Index 2,
            // or any other returned value, gives Canceled true, with Backup filled in only so the
            // tuple has a value.
            return ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.RDMOBackupExecute, ImagePaletteType.Context, ImageEffect.Default), UIResources.lblBackupHistoryEncryption, new string[]{LocalizationManager.GetEnumText(BackupCleanUpOptions.Backup), LocalizationManager.GetEnumText(BackupCleanUpOptions.Cleanup), UIResources.lblCancel}) switch
            {
                0 => (false, BackupCleanUpOptions.Backup),
                1 => (false, BackupCleanUpOptions.Cleanup),
                _ => (true, BackupCleanUpOptions.Backup)
            };
        }

        public ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry(ConnectionEngine engine)
        {
            // Not Ok gives Canceled true with a null account. Ok returns the window's selected
            // account.
            using (var window = new SelectBitwardenEntryWindow())
                return window.Run() != (int) Gtk.ResponseType.Ok ? new SelectedBitWardenEntry() {SelectedAccount = null, Canceled = true} : new SelectedBitWardenEntry() {SelectedAccount = window.SelectedAccount, Canceled = false};
        }

        public ISelectHashiCorpVaultEntryResult ShowSelectHashiCorpVaultEntry(ConnectionEngine engine, HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, string token, string mountPoint)
        {
            // The engine is not forwarded; the vault connection settings go to UIManager as given.
            return UIManager.ShowSelectHashiCorpVaultEntry(authenticationMethod, server, vaultNamespace, username,
                password, token, mountPoint);
        }

        public ISelectITPortalEntryResult ShowSelectITPortalEntry(string apiKey, string host)
        {
            // Not Ok gives Canceled true with a null credential. Ok returns the window's selected
            // account as the credential.
            using(var window = new SelectITPortalEntryWindow(apiKey, host))
                return window.Run() != (int) Gtk.ResponseType.Ok
                    ? new SelectITPortalEntryResult() {Canceled = true, ITPortalCredential = null}
                    : new SelectITPortalEntryResult()
                    {
                        Canceled = false,
                        ITPortalCredential = window.SelectedAccount
                    };
        }

        public void ShowCanEditResult(CanEditResult canEditResult)
        {
            // The window only displays the result; its Run return value is ignored.
            using (var window = new CanEditResultWindow(canEditResult))
                window.Run();
        }

        public bool ShowChangePassword(ConnectionEngine engine, SecuritySubDataSource securitySubDataSource, UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
        {
            // The engine is not forwarded; only the security sub-data source, user and flags reach
            // UIManager.
            return UIManager.ShowChangePassword(securitySubDataSource, user, isCustomUser, canCancel);
        }

        public DialogResult ShowCertificatePrompt(ConnectionEngine engine, X509Certificate2 certificate)
        {
            return UIManager.ShowCertificatePrompt(certificate);
        }

        public DialogResult ShowCertificatePrompt(X509Certificate2 certificate, X509Chain chain)
        {
            return UIManager.ShowCertificatePrompt(certificate, chain);
        }

        public DialogResult ShowCertificatePrompt(X509Certificate2Collection certificates, X509Chain chain)
        {
            return UIManager.ShowCertificatePrompt(certificates, chain);
        }

        public DialogResult ShowCompareView(ConnectionEngine engine,
                                            string html)
        {
            // Ok maps to DialogResult.OK, and every other response maps to Cancel.
            using (var window = new CompareWindow(html))
                return window.Run() == (int)Gtk.ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel;
        }

        public bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question)
        {
            return UIManager.ShowConfirmationMessage(message, defaultYesButton, messageBoxIcon);
        }

        public ITwoFactorConfigurationResult ShowTwoFactorConfiguration(TwoFactorAuthenticationType twoFactorAuthenticationType = TwoFactorAuthenticationType.None, BaseConnectionDataSource dataSource = null)
        {
            // Despite its name, engine holds a data source: the one passed in, or else the current
            // data-source engine's DataSource.
            var engine = dataSource ?? EngineCurrencyManager.DataSourceEngine.DataSource;
            // The window starts from the two-factor info in that data source's user settings. Only
            // a Close response counts as completion and returns the window's Info; any other
            // response gives Canceled.
            using (var window = new TwoFactorConfigurationWindow(engine, engine.Context.UserSettings.TwoFactorInfo))
                return window.Run() != (int) Gtk.ResponseType.Close
                    ? new TwoFactorConfigurationResult() { Canceled = true }
                    : new TwoFactorConfigurationResult() { Info = window.Info };
        }
    }
}
