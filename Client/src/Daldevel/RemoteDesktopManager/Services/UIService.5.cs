/*
 * Implements the dialog and selection prompts of the UI service, mostly by opening a modal Gtk
 * window, calling Run, and turning the returned response code into a result object or a plain
 * value. The window-based methods share one pattern: a response other than Ok (or, in a few cases,
 * only Cancel) produces a result flagged as canceled, null, an empty string or -1, and otherwise
 * the window's selection properties are copied out before the window is disposed. Other methods
 * forward their arguments to UIManager, ActionManager or EmbeddedViewManager. This part of the
 * class reads or writes no instance fields, so the methods do not depend on each other's call
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.Export;
using Client.Windows.Select;
using Core;
using Daldevel.Hub.Clients;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using KeeperSecurity.Vault;
using PasswordManagerAccess.OnePassword;
using PasswordManagerAccess.ZohoVault;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        public void ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, Action<string> fileSelected, bool asynchronous = true)
        {
            // The selected path reaches the caller only through the fileSelected callback; this
            // overload returns nothing itself.
            UIManager.ShowSavePanel(extensions, defaultFileName, fileSelected);
        }

        /// <summary>
        /// Prompt the user to select a save path
        /// </summary>
        /// <param name="extensions">Extensions filter name1|*.ext1;*.ext2|name2|*.ext3|...</param>
        /// <param name="canCreateDirectories">Gets or sets whether the dialog box allows users to create new directories.</param>
        public string ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, bool asynchronous = true)
        {
            string result = null;
            // The lambda captures result, so the returned value is whatever path the callback last
            // stored. If the callback has not run by the time UIManager.ShowSavePanel returns, the
            // method returns null, the same value a caller would see for no selection.
            UIManager.ShowSavePanel(extensions, defaultFileName, file => { result = file; });
            return result;
        }

        public string ShowSelectFolder(string startingFolder = null)
        {
            return UIManager.ShowSelectFolder(startingFolder);
        }

        public ISecretServerSecurityPromptResult ShowSecretServerSecurityPrompt(SecretServerAPICode apiCode)
        {
            using (var prompt = new SecretServerSecurityPromptWindow(apiCode))
            {
                // Run returns the dialog response as an int, so it is compared with the Ok member
                // cast to int; any other response, including closing the window, is reported as a
                // canceled prompt with no reason, password or expiration date.
                if (prompt.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new SecretServerSecurityPromptResult
                    {
                        Canceled = true,
                    };
                }

                return new SecretServerSecurityPromptResult
                {
                    Reason = prompt.Reason,
                    DoubleLockPassword = prompt.DoubleLockPassword,
                    ExpirationDate = prompt.ExpirationDate,
                };
            }
        }

        public string ShowSecretServerTwoFactorLogin()
        {
            using (var prompt = new SecretServerTwoFactorWindow())
            {
                // Returns null for any non-Ok response, so callers cannot tell a cancel from a
                // window closed another way; on Ok the entered code is returned as typed.
                return prompt.Run() != (int)Gtk.ResponseType.Ok ? null : prompt.Code;
            }
        }

        public Connection ShowSelectCredentialsFromList(ConnectionEngine engine, Connection[] credentials,
            string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            return UIManager.ShowSelectCredentialsFromList(engine, credentials, groupName, promptFromPrivateVault, isPrivateVaultSearch);
        }

        public CyberArkAccountV10 ShowSelectCyberArkAccount(ConnectionEngine engine, CyberArkContext context)
        {
            // The window is built from the CyberArk context alone; engine is not passed to it.
            using (var account = new SelectCyberArkAccountWindow(context))
            {
                if (account.Run() != (int)Gtk.ResponseType.Ok)
                {
                    // Null is the only signal for a cancel here, since the return type is the
                    // account itself.
                    return null;
                }

                return account.SelectedAccount;
            }
        }

        public string ShowSelectCyberArkComponent((string id, string name)[] components, string defaultComponentID)
        {
            using (var window = new CyberArkSelectComponentWindow(components, defaultComponentID))
            {
                // Only an explicit Cancel response maps to the empty string. Any other response,
                // including Ok and other codes, falls through and returns window.Component, which
                // may itself be whatever the window holds at that moment.
                if (window.Run() == (int) Gtk.ResponseType.Cancel)
                {
                    return string.Empty;
                }

                return window.Component;
            }
        }

        public ICyberArkAskOptionResult ShowCyberArkAskOptions(CyberArkPrerequisites prerequisites)
        {
            using (var window = new CyberArkAskOptionsWindow(prerequisites))
            {
                // A non-Ok response yields a result with only Canceled set, so Reason,
                // TicketingSystem and TicketNumber keep their defaults.
                if (window.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return new CyberArkAskOptionResult
                    {
                        Canceled = true
                    };
                }

                // Canceled is set to false explicitly alongside the three values the user entered
                // in the window.
                return new CyberArkAskOptionResult
                {
                    Canceled = false,
                    Reason = window.Reason,
                    TicketingSystem = window.TicketingSystem,
                    TicketNumber = window.TicketNumber
                };
            }
        }

        public Connection ShowSelectEntry(ConnectionEngine engine, Connection[] connections,
            bool disableLoadSubConnectionInTreeView = false, string title = null)
        {
            return UIManager.ShowSelectEntry(engine, connections);
        }

        public void ShowSelectExportMode(ConnectionEngine engine, SerializationFormat serializationFormat,
            string fileName, Action<IExportModeResult> processResult, bool canExcludeShortcuts = false,
            bool isAllVaultExport = false)
        {
            // Delegates to the overload that also accepts an owner window, passing null for it and
            // keeping the remaining arguments unchanged.
            ShowSelectExportMode(engine, serializationFormat, fileName, processResult, null, canExcludeShortcuts,
                isAllVaultExport);
        }

        public void ShowSelectExportMode(ConnectionEngine engine, SerializationFormat serializationFormat,
            string fileName, Action<IExportModeResult> processResult, IWindow window,
            bool canExcludeShortcuts = false, bool isAllVaultExport = false)
        {
            // CanExcludeShortcuts is set through the object initializer, so the option is
            // configured before Run shows the dialog.
            using (var dialog = new SelectExportModeWindow(engine) { CanExcludeShortcuts = canExcludeShortcuts })
            {
                if (dialog.Run() != (int)Gtk.ResponseType.Ok)
                {
                    // Canceling the export options dialog reports a canceled result through
                    // processResult and returns before any save panel is shown.
                    processResult(new ExportModeResult
                    {
                        Canceled = true
                    });
                    return;
                }

                // isAllVaultExport takes priority over the format. Otherwise Json selects the JSON
                // filter, Xml the XML connection filter, and any other format the application's
                // default filter; for example a full vault export in Json still uses the RDX-only
                // filter.
                var extension = isAllVaultExport  ? FilterConsts.IMPORT_FILTER_RDX_ONLY: serializationFormat switch { SerializationFormat.Json => FilterConsts.JSON_FILTER, SerializationFormat.Xml => FilterConsts.XML_CONNECTION_FILTER, _ => ApplicationManager.Descriptor.DefaultFilter };

                // The result starts as canceled, so if the save panel never calls back or returns
                // a blank path, processResult still receives a canceled result rather than null.
                var result = new ExportModeResult
                {
                    Canceled = true
                };

                UIManager.ShowSavePanel(extension, fileName, selectedFile =>
                {
                    // Null, empty and whitespace-only paths leave the preset canceled result in
                    // place.
                    if (string.IsNullOrWhiteSpace(selectedFile))
                        return;

                    // The callback reads the export options from dialog, which stays usable only
                    // within the enclosing using block; the options are copied into the result
                    // together with the chosen file name.
                    result = new ExportModeResult
                    {
                        Canceled = false,
                        ExcludeShortcuts = dialog.ExcludeShortcuts,
                        FileName = selectedFile,
                        IncludeCredentials = dialog.IncludeCredentials,
                        IncludeDocumentation = dialog.IncludeDocumentation,
                        IncludeAttachments = dialog.IncludeAttachments,
                        MasterKey = dialog.MasterKey,
                        RemoveAllFolders = dialog.RemoveAllFolders,
                        ExportFileVersion = dialog.ExportFileVersion,
                        IncludeFavorite = dialog.IncludeFavorite,
                    };
                });

                // processResult is called once per invocation, after the save panel, with either
                // the canceled result or the filled one.
                processResult(result);
            }
        }

        public void ShowSelectFolder(ConnectionEngine engine, Action<string> action, string startingFolder = null)
        {
            UIManager.ShowSelectFolder(action, startingFolder);
        }

        public string ShowSelectFromAlternateHostList(ConnectionEngine engine,
            List<(string Name, string Value)> alternateHosts, bool alternateHostAllowCustomHost)
        {
            return UIManager.ShowSelectFromAlternateHostList(engine, alternateHosts, alternateHostAllowCustomHost);
        }

        public ISelectAzureKeyVaultResult ShowSelectAzureKeyVaultEntry(ConnectionEngine engine, string url,
            string tenantID, string clientID, string clientSecret)
        {
            // The Azure connection values are handed to the window, which exposes both the chosen
            // item and the client it used.
            using (var azureKeyVaultSelectAccountWindow =
                new SelectAzureKeyVaultEntryWindow(url, tenantID, clientID, clientSecret))
            {
                // Any non-Ok response returns a result with only Canceled set, leaving
                // SelectedItem and Client unset.
                if (azureKeyVaultSelectAccountWindow.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return new SelectedAzureKeyVaultEntry
                    {
                        Canceled = true
                    };
                }

                // The window's Client is returned with the selection so the caller can reuse it.
                return new SelectedAzureKeyVaultEntry
                {
                    Canceled = false,
                    SelectedItem = azureKeyVaultSelectAccountWindow.SelectedItem,
                    Client = azureKeyVaultSelectAccountWindow.Client
                };
            }
        }

        public ISelectLastPassResult ShowSelectLastPassEntry(ConnectionEngine engine,
            IEnumerable<PasswordManagerAccess.LastPass.Account> accountList, string accountName)
        {
            // This window is disposed explicitly on each path instead of through a using block.
            var selectWindow = new SelectLastPassEntryWindow(accountList, accountName);

            if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
            {
                // Disposal happens before the canceled result is built, since nothing more is read
                // from the window.
                selectWindow.Dispose();
                return new SelectLastPassResult
                {
                    Canceled = true
                };
            }

            // SelectedAccount is read before Dispose so the name and id can be copied afterwards;
            // this path reads Name and Id without a null check, so it assumes the window returns
            // Ok only with an account selected.
            var selectedAccount = selectWindow.SelectedAccount;
            selectWindow.Dispose();
            return new SelectLastPassResult
            {
                Canceled = false, Name = selectedAccount.Name, UuId = selectedAccount.Id
            };
        }

        public ISelectLastPassResult ShowSelectLastPassEntry(ConnectionEngine engine,
            CredentialsConnection credentialsConnection)
        {
            // Same flow as the account-list overload, but the window is built from a credentials
            // connection.
            var selectWindow = new SelectLastPassEntryWindow(credentialsConnection);

            if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
            {
                selectWindow.Dispose();
                return new SelectLastPassResult
                {
                    Canceled = true
                };
            }

            // As in the other overload, the selection is captured before the window is disposed.
            var selectedAccount = selectWindow.SelectedAccount;
            selectWindow.Dispose();
            return new SelectLastPassResult
            {
                Canceled = false, Name = selectedAccount.Name, UuId = selectedAccount.Id
            };
        }

        public ISelectOnePasswordWebEntryResult ShowSelectOnePasswordWebEntry(ConnectionEngine engine,
            VaultInfo[] vaults, Session session, bool sshKeyMode)
        {
            // The window receives the vault list and session; sshKeyMode is not passed to it.
            using (var selectWindow = new SelectOnePasswordWebEntryWindow(vaults, session))
            {
                if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
                {
                    selectWindow.Dispose();
                    return new SelectOnePasswordWebEntryResult() { Canceled = true };
                }

                // Both the chosen account and the id of the vault it came from are returned.
                return new SelectOnePasswordWebEntryResult()
                {
                    Canceled = false,
                    Account = selectWindow.SelectedAccount,
                    VaultID = selectWindow.SelectedVaultID
                };
            }
        }

        public ISelectPassPortalEntryResult ShowSelectPassPortalEntry(ConnectionEngine engine, string url,
            string username, string password, string passphrase, string MFApasscode, PassPortalRequestUserResult requestUserResult)
        {
            // The MFA passcode argument is not forwarded to the window; only the url, credentials,
            // passphrase and request user result are.
            var selectWindow =
                new SelectPassPortalPasswordEntryWindow(url, username, password, passphrase, requestUserResult);

            if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
            {
                selectWindow.Dispose();
                return new SelectPassPortalEntryResult
                {
                    Canceled = true
                };
            }

            // The selected password is captured before disposal; its six fields are then copied
            // into the result, with the selection not checked for null.
            var selectedPassword = selectWindow.SelectedPassword;
            selectWindow.Dispose();
            return new SelectPassPortalEntryResult
            {
                Canceled = false,
                ID = selectedPassword.Id,
                Username = selectedPassword.Username,
                Description = selectedPassword.Description,
                ClientID = selectedPassword.ClientId,
                ClientName = selectedPassword.ClientName,
                CredentialName = selectedPassword.CredentialName
            };
        }

        public ISelectPasswordListEntryResult ShowSelectPasswordListEntry(ConnectionEngine engine,
            IEnumerable<PasswordListItem> passwords, Connection owner, Connection credential)
        {
            return UIManager.ShowSelectPasswordListEntry(passwords, owner, credential);
        }

        public int ShowSelectPasswordstatePasswordListEntry(ConnectionEngine engine,
            CredentialsConnection credentialsConnection, bool showClear = false)
        {
            // showClear is applied to the window before Run so the option is in place when it is
            // shown.
            using (var selectWindow = new SelectPasswordStateListEntryWindow(engine, credentialsConnection))
            {
                selectWindow.ShowClear = showClear;

                if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
                {
                    // -1 stands for no selection here, since the method returns a plain list id.
                    return -1;
                }

                // An Ok response with no current list also yields -1, so callers receive the same
                // value for a cancel and for an empty selection.
                return selectWindow.CurrentPasswordList?.PasswordListID ?? -1;
            }
        }

        public ISelectPMProEntry ShowSelectPMProEntry(ConnectionEngine engine, CredentialsConnection connection)
        {
            // The window is built from the credentials connection; engine is not passed.
            using (var selectWindow = new SelectPMProEntryWindow(connection))
            {
                if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return new SelectPMProEntry
                    {
                        Canceled = true
                    };
                }

                // Resource and account are returned as separate name and id pairs taken from the
                // window.
                return new SelectPMProEntry
                {
                    Canceled = false,
                    ResourceName = selectWindow.ResourceName,
                    ResourceID = selectWindow.ResourceID,
                    AccountName = selectWindow.AccountName,
                    AccountID = selectWindow.AccountID
                };
            }
        }

        public ReportDescriptor ShowSelectReport(ConnectionEngine engine = null)
        {
            return UIManager.ShowSelectReport(engine);
        }

        public void ShowBRAROVANWebBasedReport(ConnectionEngine engine, string url, bool undocked = false)
        {
            // The embedded view is built from the current UI data source cast with as, so it
            // receives null when that source is not an RDMSConnectionDataSource. The final
            // argument is the negation of undocked, and the view opens with the shared log image.
            EmbeddedViewManager.Open(engine, null, new EmbeddedDaldevelServerView(DataSourceManager.CurrentUIDataSource as RDMSConnectionDataSource, url), false, OpenConnectionMode.Default, false, ImageResources.GetSvgLargeImage(SvgNames.SharedLog), !undocked);
        }

        public ISelectRepositoryResult ShowSelectRepository(ConnectionEngine engine,
            IEnumerable<RepositoryEntity> repositories)
        {
            // The preselected repository is the first entity whose Selected flag is true, or null
            // when none is; repositories is enumerated twice, once for that search and once for
            // the array.
            var repository = ActionManager.SelectRepository(engine,
                repositories.FirstOrDefault(entity => entity.Selected), repositories.ToArray());

            // A null choice from ActionManager is the only cancel signal, and it becomes a result
            // with Canceled set.
            if (repository == null)
            {
                return new SelectRepositoryResult
                {
                    Canceled = true
                };
            }

            return new SelectRepositoryResult
            {
                Canceled = false,
                Repository = repository
            };
        }

        public int ShowSelectScreenDisplay(ConnectionEngine engine, DataTable dataTable)
        {
            return UIManager.ShowSelectScreenDisplay(dataTable);
        }

        public ISelectDisplayMonitorResult ShowSelectDisplayMonitor(string headerTitle, string labelText, DisplayMonitor defaultValue, DisplayMonitor[] excluded = null)
        {
           // The C# using declaration disposes the window when the method exits. The predicate
           // marks the entry equal to defaultValue as the initial choice, and the two
           // DisplayMonitor values are passed as given to the window constructor.
           using var selectWindow = new PromptComboWindow<DisplayMonitor>(monitor => monitor == defaultValue, DisplayMonitor.AllMonitors, DisplayMonitor.MinusOne) { HeaderTitle = headerTitle, Label = labelText };

            if (selectWindow.Run() != (int)Gtk.ResponseType.Ok)
            {
                // A cancel still reports a concrete monitor, Monitor1, next to Canceled being
                // true, so callers should check Canceled before using SelectedMonitor.
                return new SelectedDisplayMonitor { Canceled = true, SelectedMonitor = DisplayMonitor.Monitor1 };
            }

            return new SelectedDisplayMonitor
            {
                Canceled = false,
                SelectedMonitor = selectWindow.ComboValue
            };
        }

        public ISelectSecretServerRestEntryResult ShowSelectSecretServerRestEntry(ConnectionEngine engine,
            ISecretServerReader reader, SecretSummary[] secrets = null)
        {
            using (var selectWindow = new SelectSecretServerRestEntryWindow(reader))
            {
                if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return new SelectSecretServerRestEntryResult
                    {
                        Canceled = true
                    };
                }

                // Each field is read through the null-conditional operator, so with no current
                // secret an Ok response returns null ID, Name and SecretTemplateName.
                return new SelectSecretServerRestEntryResult
                {
                    ID = selectWindow.CurrentSecret?.ID,
                    Name = selectWindow.CurrentSecret?.Name,
                    SecretTemplateName = selectWindow.CurrentSecret?.SecretTemplateName
                };
            }
        }

        public ISelectTemplateResult ShowSelectTemplate(ConnectionEngine engine, Connection[] templates,
            bool addBlankTemplateButton = false, bool multiSelect = false, bool isOpenWithParameters = false)
        {
            // When the caller passes null, the list is rebuilt from the engine's templates,
            // keeping only those marked for host entries that are also session types.
            if (templates == null)
            {
                templates = TemplateManager.Templates(engine).Where(t => t.Template.UseInHostEntry && ConnectionDefinitionManager.IsSessionType(t)).ToArray();
            }
            
            // MultiSelect and AllowBlankTemplate are set before Run, so the window's layout
            // reflects them.
            using var selectWindow = new SelectTemplateWindow(engine, templates, isOpenWithParameters) { MultiSelect = multiSelect, AllowBlankTemplate = addBlankTemplateButton };

            // Three outcomes are distinguished: Cancel maps to DialogResult.Cancel, Ok to
            // DialogResult.OK with the chosen ids, and any other response code to
            // DialogResult.Yes.
            switch (selectWindow.Run())
            {
                case (int)Gtk.ResponseType.Cancel:
                    return new SelectTemplateResult
                    {
                        Result = DialogResult.Cancel
                    };

                case (int)Gtk.ResponseType.Ok:
                    var selectTemplateResult = new SelectTemplateResult
                    {
                        Result = DialogResult.OK,
                        UseCredentialsFromTemplate = selectWindow.UseCredentialsFromTemplate
                    };

                    // Only one of the two id properties is filled, matching the selection mode:
                    // TemplateIds in multi-select mode, TemplateId otherwise.
                    if (multiSelect)
                    {
                        selectTemplateResult.TemplateIds = selectWindow.CurrentTemplateIDs;
                    }
                    else
                    {
                        selectTemplateResult.TemplateId = selectWindow.CurrentTemplateID;
                    }

                    return selectTemplateResult;
                // This branch carries the credentials flag but no template id, so callers must
                // treat Yes as a result without a selected template.
                default:
                    return new SelectTemplateResult
                    {
                        Result = DialogResult.Yes,
                        UseCredentialsFromTemplate = selectWindow.UseCredentialsFromTemplate
                    };
            }
        }

        public ISelectTrueKeyEntryResult ShowSelectTrueKeyEntry(ConnectionEngine engine,
            CredentialsConnection credentialsConnection)
        {
            using (var selectTrueKeyEntryWindow = new SelectTrueKeyEntryWindow(credentialsConnection))
            {
                // An Ok response with no selected account is treated the same as a cancel, so a
                // non-canceled result always carries an account.
                if ((selectTrueKeyEntryWindow.Run() != (int) Gtk.ResponseType.Ok) ||
                    (selectTrueKeyEntryWindow.SelectedAccount == null))
                {
                    return new SelectTrueKeyEntryResult
                    {
                        Canceled = true
                    };
                }

                return new SelectTrueKeyEntryResult
                {
                    Canceled = false, SelectedAccount = selectTrueKeyEntryWindow.SelectedAccount
                };
            }
        }

        public ISelectedZohoVaultEntry ShowSelectZohoVaulEntry(ConnectionEngine engine, string userName,
            string password, string passphrase)
        {
            // Like the LastPass prompts, this window is disposed by hand on both paths rather than
            // through using.
            var selectWindow = new SelectZohoVaultEntryWindow(userName, password, passphrase);

            if (selectWindow.Run() != (int) Gtk.ResponseType.Ok)
            {
                selectWindow.Dispose();
                return new SelectedZohoVaultEntry
                {
                    Canceled = true
                };
            }

            // The account is taken from the window before disposal and returned without a null
            // check.
            var selectedAccount = selectWindow.SelectedAccount;
            selectWindow.Dispose();
            return new SelectedZohoVaultEntry
            {
                Canceled = false, Account = selectedAccount
            };
        }

        public ISelectKeePassEntry ShowSelectKeePassEntry(ConnectionEngine engine,
            KeePassSettings settings)
        {
            // The result object is created first and then filled according to the response.
            var entry = new SelectKeepassEntry();

            var selectWindow = new SelectKeePassEntryWindow(settings);
            // On Ok only KeePassAccount is set, so Canceled keeps the default of
            // SelectKeepassEntry; on any other response Canceled is set to true and no account is
            // stored.
            if (selectWindow.Run() == (int) Gtk.ResponseType.Ok)
            {
                entry.KeePassAccount = selectWindow.SelectedAccount;
            }
            else
            {
                entry.Canceled = true;
            }

            // The window is disposed on both paths just before returning.
            selectWindow.Dispose();
            return entry;
        }

        public ISelectKeeperEntry ShowSelectKeeperEntry(ConnectionEngine engine, VaultOnline vault,
            IKeeperRecord[] records, KeeperLoginType loginType, string userName, string password, bool useAlternatePassword, Connection credConnection)
        {
            // All login details and the credential connection are handed to the window, which
            // produces the chosen record credentials.
            using (var window = new SelectKeeperCredentialsWindow(vault, records, loginType, userName, password, useAlternatePassword, credConnection))
            {
                if (window.Run() != (int) Gtk.ResponseType.Ok)
                {
                    // The canceled result also sets SelectedEntry to null explicitly.
                    return new SelectKeeperEntry
                    {
                        Canceled = true,
                        SelectedEntry = null
                    };
                }

                return new SelectKeeperEntry
                {
                    Canceled = false,
                    SelectedEntry = window.KeeperRecordCredentials
                };
            }
        }


        public ISelectDaldevelHubEntry ShowSelectDaldevelHubEntry(ConnectionEngine engine, string server, string username,
            Vault vault, bool isHubPersonal, bool isPam = false, bool isHubPersonalV2 = false)
        {
            // isPam is not passed to the window; the server, user, vault and both hub flags are.
            using (var selectWindow = new SelectDaldevelHubEntryWindow(engine ,server, username, vault, isHubPersonal, isHubPersonalV2))
            {
                // A non-Ok response yields only a Canceled flag, with no entry.
                if (selectWindow.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new SelectedDaldevelHubEntry
                    {
                        Canceled = true
                    };
                }

                return new SelectedDaldevelHubEntry
                {
                    Canceled = false,
                    SelectedEntry = selectWindow.SelectedEntry
                };
            }
        }


        public ISharePasswordResult ShowSharePasswordPrompt(ConnectionEngine engine, string sourceName = null)
        {
            return UIManager.ShowSharePasswordPrompt(sourceName);
        }

        public void ShowSilentErrorMessage(string message)
        {
            // A silent error only writes the message with an ERROR SILENT prefix to the console
            // and shows nothing to the user.
            System.Console.WriteLine($"ERROR SILENT: {message}");
        }

        public ISQLiteLoginResult ShowSQLiteChangePassword(ConnectionEngine engine, bool hideNoPassword = false)
        {
            return UIManager.ShowSQLiteChangePassword(hideNoPassword);
        }

        public ISQLServerLoginResult ShowSQLServerLogin(ConnectionEngine engine, string userName, bool userNameEditable, string database,
            string domain, bool integratedSecurity, bool isOfflinePrompt = false, bool isUnlockMode = false, bool rememberCredentialsVisible = true)
        {
            // engine is dropped; the remaining login settings are forwarded to UIManager in the
            // same order.
            return UIManager.ShowSQLServerLogin(userName, userNameEditable, database, domain, integratedSecurity, isOfflinePrompt, isUnlockMode, rememberCredentialsVisible);
        }

        public bool ShowSyncOfflineChanges(ConnectionEngine engine, List<OfflineChange> changes, bool showGoOffline)
        {
            using (var window = new SyncOfflineChangesWindow(changes))
            {
                // ShowGoOffline is set before Run so the window can show that option.
                window.ShowGoOffline = showGoOffline;
                // The method returns true only for an Ok response; every other response returns
                // false.
                if (window.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return false;
                }
            }

            // The window has already been disposed when true is returned, since the using block
            // ends first.
            return true;
        }

        public void ShowSyncResult(string message)
        {
        }

        public ISystemMessageResult ShowSystemMessage(string message)
        {
            // The value UIManager returns is stored as the don't-show-again choice in the result.
            var res = UIManager.ShowSystemMessage(message);
            return new SystemMessageResult { DontShowMessageAgain = res };
        }
    }
}
