/*
 * Implements the macOS picker dialogs of the UI service. Each method builds a view controller,
 * usually shows it as a sheet with RunSheetForController, and turns the dialog outcome plus the
 * controller's selection properties into a return value. Many methods report "no choice" through a
 * result object with Canceled or Cancel set. Others use null, an empty string or -1 for that case.
 * List pickers fill a DataTable, describe its columns with ColumnBinding entries, and map the
 * selected row back to their input. ShowSelectTemplate also writes the credentials-checkbox state
 * back to a stored option.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using PasswordManagerAccess.LastPass;
using PasswordManagerAccess.OnePassword;
using PasswordManagerAccess.StickyPassword;
using Client;
using Daldevel.RemoteDesktopManager.Business.Helpers.CyberArk;
using Daldevel.RemoteDesktopManager.Business.Helpers.GoToAssist;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Business.TeamDeskHelpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Platform;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        /// <summary>
        /// Returns the Tag of the first selected tree node, cast to Connection. Returns null when
        /// the sheet is cancelled or nothing is selected, so callers must handle null.
        /// </summary>
        public Connection ShowSelectEntry(Connection[] connections, bool disableLoadSubConnectionInTreeView = false)
        {
            var frm = new SelectEntryViewController();
            frm.DisableLoadSubConnectionInTreeView = disableLoadSubConnectionInTreeView;
            // ToArray hands the controller its own copy of the array rather than the caller's
            // instance.
            frm.LoadConnectionList(connections.ToArray());
            if (frm.RunSheetForController() == DialogResult.Cancel || frm.SelectedNodes.IsNullOrEmpty())
                return null;
            return (Connection) frm.SelectedNodes[0].Tag;
        }

        /// <summary>
        /// Convenience overload with no parent window, so the dialogs are not attached to a
        /// specific window.
        /// </summary>
        public void ShowSelectExportMode(bool isXml, string fileName, Action<IExportModeResult> processResult)
        {
            ShowSelectExportMode(isXml, fileName, processResult, null);
        }

        /// <summary>
        /// The outcome goes to processResult rather than being returned. A cancelled mode dialog
        /// calls it at once with Canceled set. After OK, it is called from the save panel's
        /// selection callback with the chosen file name.
        /// </summary>
        public void ShowSelectExportMode(bool isXml, string fileName, Action<IExportModeResult> processResult, IWindow window)
        {
            // A null window gives a null handler, which both RunSheetForController and
            // ShowSavePanel receive as their parent.
            var windowHandler = window?.ToNSWindow();

            var frm = new SelectExportModeViewController();
            // Any result other than OK, not only Cancel, counts as cancelled here.
            if (DialogHelper.RunSheetForController(frm, windowHandler) != DialogResult.OK)
            {
                processResult(new ExportModeResult() { Canceled = true });
                return;
            }

            // isXml picks the XML connection filter; otherwise the application's default filter is
            // used.
            var exportDescription = isXml ? FilterConsts.XML_CONNECTION_FILTER : ApplicationManager.Descriptor.DefaultFilter;
            DialogHelper.ShowSavePanel(exportDescription, fileName, true, false,
                selection => { processResult(new ExportModeResult() { Canceled = false, FileName = selection }); }, parentWindow: windowHandler);
        }

        public void ShowSelectFromObjectList(string title, System.Collections.Generic.IEnumerable<object> list, Action<object> result)
        {
        }

        /// <summary>
        /// Builds a one-column table from the host strings so the generic list picker can show
        /// them.
        /// </summary>
        public string ShowSelectFromAlternateHostList(string[] alternateHosts)
        {
            var data = new DataTable();
            data.Columns.Add(SelectEntryStrings.Host);
            foreach (var alternateHost in alternateHosts)
            {
                // Rows are added in array order, so a selection index maps straight back to
                // alternateHosts.
                data.Rows.Add(alternateHost);
            }

            var bindings = new[]
            {
                new ColumnBinding()
                {
                    DataPropertyName = SelectEntryStrings.Host,
                    HeaderText = UIResources.lblHost,
                    Name = SelectEntryStrings.Host,
                    Width = 600f
                }
            };

            var frm = new SelectFromListViewController(data, bindings);
            // A cancelled sheet, or OK with no row selected, returns an empty string rather than null.
            if (frm.RunSheetForController() == DialogResult.Cancel || frm.ListModel.SelectionIndexes.Count == 0)
                return string.Empty;
            // FirstIndex takes only the first selection. For example, selecting the second row
            // gives index 1, which returns alternateHosts[1].
            return alternateHosts[frm.ListModel.SelectionIndexes.FirstIndex];
        }

        /// <summary>
        /// Maps the credential chosen in the dialog into a result carrying its name, company ID and
        /// ID.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connectors.Results.SelectHuduEntryResult ShowSelectHuduEntry(string server, string apiKey, string companyID, string companyName)
        {
            // The controller gets the current UI engine plus the connection details it needs to
            // load credentials.
            var frm = new SelectHuduEntryViewController(EngineCurrencyManager.CurrentUIEngine, server, apiKey, companyID, companyName);
            try
            {
                // OK with no password selected is treated the same as a cancel.
                if (frm.RunSheetForController() != DialogResult.OK || frm.SelectedCredential == null)
                    return new Daldevel.RemoteDesktopManager.Business.Connectors.Results.SelectHuduEntryResult() { Cancel = true };

                var credential = frm.SelectedCredential;
                return new Daldevel.RemoteDesktopManager.Business.Connectors.Results.SelectHuduEntryResult() { Name = credential.Name, CompanyID = credential.CompanyID, ID = credential.ID };
            }
            finally
            {
                // Release runs on every path, including the early cancel return and any exception
                // thrown while building the result.
                frm.Release();
            }
        }

        /// <summary>
        /// Both overloads map OK to the entry title and UUID exposed by the controller. Any other
        /// result gives Canceled. The selected properties are not checked for null.
        /// </summary>
        public ISelectLastPassResult ShowSelectLastPassEntry(System.Collections.Generic.IEnumerable<PasswordManagerAccess.LastPass.Account> accountList, string accountName)
        {
            var frm = new SelectLastPassEntryViewController(accountList, accountName);
            if (frm.RunSheetForController() != DialogResult.OK)
                return new LastPassSelection() { Canceled = true };

            return new LastPassSelection() { Canceled = false, Name = frm.LastPassEntryTitle, UuId = frm.LastPassEntryUuid };
        }

        public ISelectLastPassResult ShowSelectLastPassEntry(CredentialsConnection credentialsConnection)
        {
            var frm = new SelectLastPassEntryViewController(credentialsConnection);
            if (frm.RunSheetForController() != DialogResult.OK)
                return new LastPassSelection() { Canceled = true };

            return new LastPassSelection() { Canceled = false, Name = frm.LastPassEntryTitle, UuId = frm.LastPassEntryUuid };
        }

        /// <summary>
        /// Both overloads treat OK with no selected keychain item the same as a cancel, so Name and
        /// UuId are read only from a non-null item.
        /// </summary>
        public ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(CredentialsConnection credentialsConnection)
        {
            var frm = new SelectOnePasswordEntryViewController(credentialsConnection);
            if (frm.RunSheetForController() != DialogResult.OK || frm.SelectedKeyChainItem == null)
                return new OnePasswordEntrySelection() { Canceled = true };

            return new OnePasswordEntrySelection() { Canceled = false, Name = frm.SelectedKeyChainItem.Name, UuId = frm.SelectedKeyChainItem.Id };
        }

        public ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(string database, OnePasswordManagement.Keychain keyChain)
        {
            var frm = new SelectOnePasswordEntryViewController(database, keyChain);
            if (frm.RunSheetForController() != DialogResult.OK || frm.SelectedKeyChainItem == null)
                return new OnePasswordEntrySelection() { Canceled = true };

            return new OnePasswordEntrySelection() { Canceled = false, Name = frm.SelectedKeyChainItem.Name, UuId = frm.SelectedKeyChainItem.Id };
        }

        public ISelectOnePasswordWebEntryResult ShowSelectOnePasswordWebEntry(VaultInfo[] vaults, Session session)
        {
            // The result is built inside the using block, so SelectedAccount and SelectedVaultID
            // are read before the controller is disposed.
            using (var frm = new SelectOnePasswordWebEntryViewController(vaults, session))
            {
                if (frm.RunSheetForController() != DialogResult.OK || frm.SelectedAccount == null)
                    return new OnePasswordWebEntrySelection() { Canceled = true };

                return new OnePasswordWebEntrySelection() { Canceled = false, Account = frm.SelectedAccount, VaultID = frm.SelectedVaultID };
            }
        }

        public ISelectPassPortalEntryResult ShowSelectPassPortalEntry(string url, string username, string password, string passphrase, PassPortalRequestUserResult requestUserResult)
        {
            // This picker uses ShowDialog rather than a sheet. The result is read inside the using
            // block, before disposal.
            using (var frm = new SelectPassPortalPasswordViewController(url, username, password, passphrase))
            {
                // The controller's RequestUserResult is replaced only when one is supplied;
                // otherwise its own value is kept.
                if (requestUserResult != null)
                    frm.RequestUserResult = requestUserResult;

                if (frm.ShowDialog() != DialogResult.OK)
                    return new PassPortalEntrySelection() { Canceled = true };

                // After OK, PassPortalPassword is dereferenced without a null check to copy its
                // Id, Username and Description.
                return new PassPortalEntrySelection() { Canceled = false, ID = frm.PassPortalPassword.Id, Username = frm.PassPortalPassword.Username, Description = frm.PassPortalPassword.Description };
            }
        }

        public ISelectPasswordListEntryResult ShowSelectPasswordListEntry(System.Collections.Generic.IEnumerable<PasswordListItem> passwords,
            Connection owner)
        {
            // A null sequence becomes an empty array, so the controller always receives an array.
            var frm = new SelectPasswordListEntryViewController(passwords == null ? new PasswordListItem[] { } : passwords.ToArray(), owner);
            if (frm.RunSheetForController() != DialogResult.OK)
                return new PasswordListEntrySelection() { Canceled = true };

            return new PasswordListEntrySelection()
            {
                Canceled = false,
                Result = frm.CurrentItem
            };
        }

        /// <summary>
        /// Returns the chosen password's ID. -1 stands for both a non-OK result and OK with no
        /// current password.
        /// </summary>
        public int ShowSelectPasswordstatePasswordEntry(CredentialsConnection credentialsConnection, bool showClear = false)
        {
            var frm = new SelectPasswordstatePasswordEntryViewController(credentialsConnection);
            frm.ShowClear = showClear;
            if (frm.RunSheetForController() == DialogResult.OK)
            {
                return frm.CurrentPassword?.PasswordID ?? -1;
            }
            return -1;
        }

        /// <summary>
        /// Same -1 convention as the password picker, but it returns the selected list's
        /// PasswordListID.
        /// </summary>
        public int ShowSelectPasswordstatePasswordListEntry(CredentialsConnection credentialsConnection, bool showClear = false)
        {
            var frm = new SelectPasswordstatePasswordListEntryViewController(credentialsConnection);
            frm.ShowClear = showClear;
            if (frm.RunSheetForController() == DialogResult.OK)
            {
                return frm.CurrentPasswordList?.PasswordListID ?? -1;
            }
            return -1;
        }

        public ISelectPleasantPasswordServerEntry ShowSelectPleasantPasswordServerEntry(CredentialsConnection connection)
        {
            // On OK, the server ID and name are copied from the controller without further checks.
            var frm = new SelectPleasantPasswordServerEntryViewController(connection);
            if (frm.RunSheetForController() != DialogResult.OK)
                return new PleasantPasswordServerEntrySelection() { Canceled = true };

            return new PleasantPasswordServerEntrySelection() { Canceled = false, ID = frm.PleasantPasswordServerId, Name = frm.PleasantPasswordServerName };
        }

        /// <summary>
        /// Returns null on a non-OK result or when no token holder is set. Otherwise it returns the
        /// inner PmProToken.
        /// </summary>
        public PMProToken ShowSelectPMProAccount()
        {
            var frm = new SelectPMProAccountViewController();
            if (frm.RunSheetForController() != DialogResult.OK || frm.PmProToken == null)
                return null;
            return frm.PmProToken?.PmProToken ?? null;
        }

        /// <summary>
        /// OK copies the resource and account names and IDs straight from the controller's
        /// properties.
        /// </summary>
        public ISelectPMProEntry ShowSelectPMProEntry(CredentialsConnection connection)
        {
            var frm = new SelectPMProEntryViewController(connection);
            if (frm.RunSheetForController() != DialogResult.OK)
                return new PMProEntrySelection { Canceled = true };

            return new PMProEntrySelection { Canceled = false, ResourceName = frm.ResourceName, ResourceID = frm.ResourceID, AccountName = frm.AccountName, AccountID = frm.AccountID };
        }

        /// <summary>
        /// Returns the first entry of CurrentReport. Returns null on a non-OK result or an empty
        /// array.
        /// </summary>
        public ReportDescriptor ShowSelectReport()
        {
            var frm = new ReportListViewController();
            if (frm.RunSheetForController() != DialogResult.OK)
                return null;
            if (frm.CurrentReport.Length > 0)
                return frm.CurrentReport[0];
            return null;
        }

        public ISelectRepositoryResult ShowSelectRepository(System.Collections.Generic.IEnumerable<RepositoryEntity> repositories)
        {
            // The sequence is materialized once; both the full array and its first element go to
            // the controller.
            var repos = repositories.ToArray();
            using (var frm = new SelectRepositoryViewController(repos, repos[0]))
            {
                if (frm.RunSheetForController() != DialogResult.OK)
                    return new RepositorySelection { Canceled = true };

                return new RepositorySelection { Canceled = false, Repository = frm.Current };
            }
        }

        public ISelectRoboFormPasswordEntryResult ShowSelectRobotoRepository(string roboFormEmail, string password, string roboFormUsernameKey)
        {
            return new RoboFormEntrySelection() { Canceled = true };
        }

        /// <summary>
        /// Shows the displays described by dataTable and returns a zero-based index, or -1 when
        /// nothing is chosen.
        /// </summary>
        public int ShowSelectScreenDisplay(DataTable dataTable)
        {
            // Each binding uses the same constant for Name and DataPropertyName, so the dataTable
            // must contain columns with those names.
            ColumnBinding[] bindings = new ColumnBinding[]
            {
                new ColumnBinding() {Name = LBLDisplayIndex, HeaderText = UIResources.gbDisplayNo, DataPropertyName = LBLDisplayIndex,  Width = 150 },
                new ColumnBinding() {Name = LBLDisplayPrimary, HeaderText = UIResources.gbIsPrimary, DataPropertyName = LBLDisplayPrimary, Width = 150 },
                new ColumnBinding() {Name = LBLDisplayHeight, HeaderText = UIResources.gbHeight, DataPropertyName = LBLDisplayHeight,  Width = 150 },
                new ColumnBinding() {Name = LBLDisplayWidth, HeaderText = UIResources.gbWidth, DataPropertyName = LBLDisplayWidth, Width = 150 },
            };

            var frm = new SelectScreenDisplayViewController(dataTable, bindings);
            if (frm.RunSheetForController() != DialogResult.OK)
                return -1;
            var row = frm.ListModel.CurrentRow;
            // OK with no current row is treated like a cancel.
            if (row == null)
                return -1;
            // The display-index cell is parsed from its string form and shifted down by one. For
            // example, a cell reading "2" returns 1. A value that cannot be parsed makes
            // Convert.ToInt32 throw.
            return Convert.ToInt32(row[LBLDisplayIndex].ToString()) - 1;
        }

        public ISelectStickyPasswordEntryResult ShowSelectStickyPasswordEntry(string username, string password,
            System.Collections.Generic.IEnumerable<PasswordManagerAccess.StickyPassword.Account> accountList, string accountName)
        {
            return null;
        }

        /// <summary>
        /// Lets the user pick one or more templates. The result carries the dialog outcome, a
        /// single template ID, a Guid array for multi-select, and the credentials-checkbox choice.
        /// </summary>
        public ISelectTemplateResult ShowSelectTemplate(Connection[] templates, bool addBlankTemplateButton = false, bool multiSelect = false, bool isOpenWithParameters = false)
        {
            DataTable data;
            // A null templates argument falls back to every template from TemplateService.
            if (templates == null)
                data = Client.UIHelper.GetTemplatesDataTable(TemplateService.Templates.ToArray());
            else
                data = Client.UIHelper.GetTemplatesDataTable(templates.ToArray());

            var bindings = new[]
            {
                new ImageColumnBinding()
                {
                    DataPropertyName = LBLTemplateIcon,
                    HeaderText = UIResources.gbType,
                    Name = LBLTemplateIcon,
                    Width = 50,
                },
                new ColumnBinding()
                {
                    DataPropertyName = LBLTemplateName,
                    HeaderText = UIResources.gbName,
                    Name = LBLFRMModalName,
                    Width = 450
                },
                new ColumnBinding()
                {
                    DataPropertyName = LBLSource,
                    HeaderText = UIResources.gbSource,
                    Name = LBLSource,
                    Width = 127,
                },
            };

            // The same list controller as the host picker, with multiSelect passed through to
            // allow several rows.
            var frm = new SelectFromListViewController(data, bindings, multiSelect);
            NSButton useTemplateCredentialsCheckBox = null;
            if (isOpenWithParameters)
            {
                // The checkbox is added only for open-with-parameters. It starts from the stored
                // option value that is written back below.
                useTemplateCredentialsCheckBox = frm.AddAdditionalCheckBox(UIResources.lblUseTemplateCredentials, OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate);
            }

            if (addBlankTemplateButton)
            {
                // The blank-template button clears the selection and then clicks OK. The sheet
                // then ends with OK, and TemplateId is null when no row is current.
                frm.AddAdditionalButton(UIResources.butBlankTemplate, delegate
                {
                    frm.SelectNone();
                    frm.OkButton.PerformClick();
                });
            }

            frm.Width = 695;

            // The sheet blocks until closed; everything below reads the controller's state
            // afterwards.
            var result = frm.RunSheetForController();

            var useCredentialsFromTemplate = false;
            // The checkbox state is saved to the option whatever button closed the sheet. It stays
            // false when the checkbox was not shown.
            if (useTemplateCredentialsCheckBox != null)
            {
                useCredentialsFromTemplate = useTemplateCredentialsCheckBox.State== NSCellStateValue.On;
                OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate = useCredentialsFromTemplate;
            }

            // TemplateId comes from the current row's ID cell on any result except Cancel,
            // including OK reached through the blank-template button.
            var selectTemplateResult=  new SelectTemplateResult()
            {
                Result = result,
                TemplateId = result != DialogResult.Cancel && frm.ListModel.CurrentRow != null ? frm.ListModel.CurrentRow[LBLID].ToString() : null,
                UseCredentialsFromTemplate = useCredentialsFromTemplate,
                TemplateIds = null
                
            };


            // TemplateIds is always set to an array, which stays empty when multiSelect is false.
            System.Collections.Generic.List<Guid> templateIds = new System.Collections.Generic.List<Guid>();

            if (multiSelect)
            {
                var rows = frm.ListModel.RowsReadOnly.ToArray();
                // Each selection index points into RowsReadOnly. For example, indexes {0, 3} add
                // the Guids from rows 0 and 3. An ID cell that is not in Guid format makes the
                // Guid constructor throw.
                for (var index = 0; index <= (int)frm.ListModel.SelectionIndexes.Count - 1; index++)
                {
                    templateIds.Add(new Guid(rows[frm.ListModel.SelectionIndexes.ElementAt(index)][LBLID].ToString()));
                }
            }
            selectTemplateResult.TemplateIds = templateIds.ToArray();

            return selectTemplateResult;
        }

        public ISelectTrueKeyEntryResult ShowSelectTrueKeyEntry(CredentialsConnection credentialsConnection)
        {
            SelectTrueKeyEntryViewController frm = null;
            // InvokeOnMainThread runs the constructor synchronously on the main thread, so frm is
            // assigned before RunSheetForController uses it.
            NSApplication.SharedApplication.InvokeOnMainThread(() => frm = new SelectTrueKeyEntryViewController(credentialsConnection));
            // OK without a selected account counts as a cancel, so SelectedAccount in a
            // non-cancelled result is never null.
            if (frm.RunSheetForController() != DialogResult.OK || frm.SelectedAccount == null)
                return new SelectTrueKeyEntryResult() { Canceled = true };
            return new SelectTrueKeyEntryResult() { Canceled = false, SelectedAccount = frm.SelectedAccount };
        }

        public ISelectedZohoVaultEntry ShowSelectZohoVaulEntry(string userName, string password, string passphrase)
        {
            // The controller receives the sign-in values. OK returns its CurrentAccount without a
            // null check.
            var frm = new SelectZohoVaultEntryViewController(userName, password, passphrase);
            if (frm.RunSheetForController() != DialogResult.OK)
                return new ZohoVaultEntrySelection() { Canceled = true };
            return new ZohoVaultEntrySelection() { Canceled = false, Account = frm.CurrentAccount };
        }

        public ISelectKeeperEntry ShowSelectKeeperEntry(string userName, string password)
        {
            // On OK, KeeperRecordCredentials from the controller becomes SelectedEntry; any other
            // result is a cancel.
            var frm = new SelectKeeperCredentialsViewController(userName, password);
            if (frm.RunSheetForController() != DialogResult.OK)
                return new KeeperEntrySelection() { Canceled = true };
            return new KeeperEntrySelection() { Canceled = false, SelectedEntry = frm.KeeperRecordCredentials };
        }
    }
}
