/*
 * Shows the macOS client's selection, prompt and settings dialogs, and forwards a few refresh and
 * message calls. Most methods build a view controller, configure it, and run it as a sheet through
 * DialogHelper.RunSheetForController, which hands back a DialogResult once the sheet closes. The
 * method then turns that result into its return value. When the result is OK, it reads the user's
 * choice from the controller's properties. Otherwise it returns null, false, or a result object
 * with Canceled set. Controller properties must be set before the sheet runs and read only after
 * it returns, and some methods call Release on the controller in a finally block once it has been
 * read.
 */
using AppKit;
using Core;
using Client;
using Client.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.CredentialResolverTypeDescriptors.Resolvers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Export;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper.Models.Pam.Dto;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        #region Interface methods

        /// <summary>
        /// Refreshes the selected data source.
        /// </summary>
        public void RefreshSelectedDataSource()
        {
            // When no main form exists yet, the refresh is skipped without any error.
            if (Program.MainForm != null)
            {
                Program.MainForm.RefreshSelectedDataSource();
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        public void RefreshView()
        {
            // Goes through Program's static RefreshView rather than through the main form
            // directly, as the overload below does.
            Program.RefreshView();
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        /// <param name="checkOnline">If set to <c>true</c> check online.</param>
        public void RefreshView(bool checkOnline)
        {
            // The flag is passed unchanged to the main form's overload.
            Program.MainForm.RefreshView(checkOnline);
        }

        /// <summary>
        /// Resets the labels size height.
        /// </summary>
        public void ResetLabels()
        {
            // Delegates fully to Program.
            Program.ResetLabels();
        }

        /// <summary>
        /// Restores the application and optionaly maximize it
        /// </summary>
        /// <param name="forceMaximize">True to maximize the app</param>
        public bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            // The bool comes straight from Program.RestoreApplication and is not changed here.
            return Program.RestoreApplication(mainForm, forceMaximize);
        }

        /// <summary>
        /// Shows the select credential.
        /// </summary>
        public Connection SelectCredential()
        {
            // The list of choices is taken from the current UI engine's credential and
            // credential-data entries at the moment of the call, so entries added later are not
            // shown.
            var vc = new SelectCredentialViewController(Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries, null, null, false, false);
            // The call returns the sheet's DialogResult only after the sheet has closed, so
            // SelectedConnection below already holds the user's final choice.
            var result = DialogHelper.RunSheetForController(vc);

            // Any result other than OK gives null, so the caller cannot tell a cancel from a
            // dialog closed some other way.
            return result == DialogResult.OK ? vc.SelectedConnection : null;
        }

        /// <summary>
        /// Selects the credential type.
        /// </summary>
        /// <returns>Returns the credential type.</returns>
        public ICredentialTypeResult SelectCredentialType()
        {
            // Reuses the add-connection picker but restricts it to credential types: AddOnly is
            // true and every other CanLoad and CanShow flag is false, so only credential types can
            // be chosen.
            var vc = new AddConnectionViewController(new ConnectionItemListViewModel()
            {
                AddOnly = true,
                CanLoadCredentialTypes = true,
                CanLoadDocumentTypes = false,
                CanLoadContactTypes = false,
                CanLoadDataEntryTypes = false,
                CanLoadDataEntryTemplates = false,
                CanLoadGroupTypes = false,
                CanLoadImportTypes = false,
                CanLoadSessionScriptToolTypes = false,
                CanLoadSessionTypes = false,
                CanLoadSyncTypes = false,
                CanLoadTemplates = false,
                CanLoadVPNTypes = false,
                CanShowGeneral = false,
                ImportOnly = false,
                IsChild = false
            });
            var resultDialog = DialogHelper.RunSheetForController(vc);
            // Only Cancel is tested here. Another non-OK result with at least one current
            // connection falls through and is reported as a success, while an empty
            // CurrentConnections array is treated as a cancel.
            if (resultDialog == DialogResult.Cancel || vc.CurrentConnections.Length == 0)
            {
                return new CredentialTypeResult()
                {
                    Canceled = true
                };
            }

            // Only the first current connection is used. For example, if two connections are
            // present, only index 0 supplies CredentialType and ConnectionSubType.
            return new CredentialTypeResult()
            {
                Canceled = false,
                CredentialType = vc.CurrentConnections[0].Credentials.CredentialType,
                ConnectionSubType = vc.CurrentConnections[0].Credentials.ConnectionSubType
            };
        }

        /// <summary>
        /// Shows the select dashlane entry.
        /// </summary>
        public PasswordManagerAccess.Dashlane.Account SelectDashlaneEntry(PasswordManagerAccess.Dashlane.Vault vault)
        {
            // The controller is built on the vault passed in, and the user picks one account from
            // it.
            SelectDashlaneEntryViewController vc = new SelectDashlaneEntryViewController(vault);
            try
            {
                // The selected account is read inside the try block, before the finally block
                // releases the controller.
                var resultDialog = DialogHelper.RunSheetForController(vc);
                if (resultDialog != DialogResult.OK)
                {
                    // Any non-OK result yields null, which the caller sees as no account chosen.
                    return null;
                }

                return vc.SelectedAccount;
            }
            finally
            {
                // Runs on every path, including an early return or an exception from the sheet, so
                // the controller is always released after its account has been read.
                vc.Release();
            }
        }

        /// <summary>
        /// Shows the select data source.
        /// </summary>
        public BaseConnectionDataSource SelectDataSource()
        {
            // The data source is read from the controller only when the user confirms with OK.
            var form = new SelectDataSourceViewController(true);
            var result = DialogHelper.RunSheetForController(form);
            return result == DialogResult.OK ? form.DataSource : null;
        }

        /// <summary>
        /// Shows the duo device selection.
        /// </summary>
        public DuoDevice SelectDuoDevice(DuoDevice[] duoDevices)
        {
            // The DialogResult is not inspected here.
            var vc = new DuoChooseDeviceViewController(duoDevices);
            DialogHelper.RunSheetForController(vc);

            // Whatever device the controller holds after the sheet closes is returned, whatever
            // the result was.
            return vc.SelectedDevice;
        }

        /// <summary>
        /// Selects the go to assist computer.
        /// </summary>
        public string SelectGoToAssistComputer(string companyId, string acessToken)
        {
            var vc = new SelectGoToAssistComputerViewController(companyId, acessToken);
            // Only an OK result with a selected machine returns its id; any other result returns
            // null.
            var resultDialog = DialogHelper.RunSheetForController(vc);

            // The null-conditional guards the case of OK with no machine selected, which also
            // returns null instead of throwing.
            return resultDialog == DialogResult.OK ? vc.SelectedMachine?.MachineUuid : null;
        }

        /// <summary>
        /// The optional window only chooses the sheet's parent; with no window, null is passed as
        /// the parent.
        /// </summary>
        public string SelectHost(IWindow window = null)
        {
            var vc = new SelectComputerViewController();
            // The computer name is returned only on OK. Any other result, or a null parent window,
            // still gives null only when the result is not OK.
            return DialogHelper.RunSheetForController(vc, window?.ToNSWindow()) == DialogResult.OK ? vc.Computer : null;
        }

        /// <summary>
        /// Show a modal that let the user select the desired daldevel hub business url.
        /// </summary>
        /// <param name="urls">A string array of urls to selectn from.</param>
        public string SelectDaldevelHubBusinessUrl(string[] urls)
        {
            // Not implemented on MacOS
            return string.Empty;
        }

        /// <summary>
        /// Opens a modal allowing the user to select the session list to import
        /// </summary>
        /// <param name="connections"> List of available connections to import</param>
        public void SelectImportSessionList(Connection[] connections, CsvPasswordImporter importer = null)
        {
            // The import itself, including the choice of which sessions to take, is handed to
            // SessionMenuManager. Its first argument is null here, and the importer defaults to
            // null when the caller omits it.
            bool shouldContinue = SessionMenuManager.SelectImportSessionList(null, connections, importer);
        }

        public ISelectPamEntry SelectPamEntry(BrokeringTreeItem pamCredentials)
        {
            // The controller presents the brokering tree passed in and records the chosen entry's
            // id and name.
            var selectPAMEntryViewController = new SelectPAMEntryViewController(pamCredentials);

            // Any non-OK result becomes a canceled selection with no id or name.
            if (DialogHelper.RunSheetForController(selectPAMEntryViewController) != DialogResult.OK)
            {
                return new PamEntrySelection()
                {
                    Canceled = true
                };
            }

            // Id and name are copied from the controller after the sheet closes and describe the
            // same selected entry.
            return new PamEntrySelection()
            {
                Canceled = false,
                EntryID = selectPAMEntryViewController.EntryID,
                EntryName = selectPAMEntryViewController.EntryName
            };
        }

        /// <summary>
        /// Shows the select PasswordSafe entry.
        /// </summary>
        public ISelectPasswordSafeEntryResult SelectPasswordSafeEntry(CredentialsConnection credentialsConnection)
        {
            // The controller opens the database held by the credential connection, so the
            // connection must be non-null and carry that database.
            SelectPasswordSafeEntryViewController selectPasswordSafeEntryViewController = new SelectPasswordSafeEntryViewController(credentialsConnection.PasswordSafeDatabase);
            if (DialogHelper.RunSheetForController(selectPasswordSafeEntryViewController) != DialogResult.OK)
            {
                // Even on cancel, the result carries a browse result built with false, so callers
                // can read the browse outcome without a null check.
                var selectPasswordSafeEntryResult = new PasswordSafeEntrySelection()
                {
                    Canceled = true,
                    CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(false)
                };
                return selectPasswordSafeEntryResult;
            }

            // The password and the user name are both looked up through the controller's reader
            // with the same selected UUID, so they belong to one entry. The browse result records
            // true, together with that UUID and the entry name, so the choice can be stored.
            var selectPasswordSafeEntryResultt = new PasswordSafeEntrySelection()
            {
                Canceled = false,
                Password = selectPasswordSafeEntryViewController.PasswordSafeReader.GetPassword(selectPasswordSafeEntryViewController.PasswordSafeUuid),
                Username = selectPasswordSafeEntryViewController.PasswordSafeReader.GetUserName(selectPasswordSafeEntryViewController.PasswordSafeUuid),
                CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(true, selectPasswordSafeEntryViewController.PasswordSafeUuid, selectPasswordSafeEntryViewController.PasswordSafeName)
            };
            return selectPasswordSafeEntryResultt;
        }

        /// <summary>
        /// Shows the select rebex target type.
        /// </summary>
        public IRebexTargetTypeResult SelectRebexTargetType()
        {
            // The controller lets the user choose the target connection type for a batch
            // conversion.
            var vc = new BatchActionConvertToPuttyRebexSetupViewController();
            var result = DialogHelper.RunSheetForController(vc);

            // A non-OK result gives a canceled result with no target type.
            if (result != DialogResult.OK)
            {
                return new RebexTargetTypeResult()
                {
                    Canceled = true
                };
            }
            else
            {
                // The target type is the controller's ConnectionType as it stood when the sheet
                // closed.
                return new RebexTargetTypeResult()
                {
                    Canceled = false,
                    TargetType = vc.ConnectionType
                };
            }
        }

        /// <summary>
        /// Shows no dialog and always reports a cancel, so callers take their cancel path.
        /// </summary>
        public ISelectRoboFormPasswordEntryResult SelectRoboFormPassword()
        {
            return new RoboFormEntrySelection()
            {
                Canceled = true // Not supported on MacOS
            };
        }

        /// <summary>
        /// Same fixed canceled result as the password variant, also without showing any dialog.
        /// </summary>
        public ISelectRoboFormPasswordEntryResult SelectRoboFormTwoFactorPassword()
        {
            return new RoboFormEntrySelection()
            {
                Canceled = true // Not supported on MacOS
            };
        }

        public ITerminalTargetTypeResult SelectTerminalTargetType()
        {
            // Uses the same pattern as the other batch conversion dialog, with a different setup
            // controller.
            var vc = new BatchActionConvertToDaldevelTerminalSetupViewController();
            var result = DialogHelper.RunSheetForController(vc);

            // Anything but OK gives a canceled result.
            if (result != DialogResult.OK)
            {
                return new TerminalTargetTypeResult()
                {
                    Canceled = true
                };
            }
            else
            {
                // The target type comes from the controller's ConnectionType.
                return new TerminalTargetTypeResult()
                {
                    Canceled = false,
                    TargetType = vc.ConnectionType
                };
            }
        }

        /// <summary>
        /// Shows the select variable selection.
        /// </summary>
        public string SelectVariable(SelectVariableParameter parameter)
        {
            // The parameter object is passed unchanged to the controller, which decides which
            // variables are listed.
            var vc = new SelectVariablesViewController(parameter);
            var dlg = DialogHelper.RunSheetForController(vc);
            // Only OK returns the chosen variable. Every other result falls through to null.
            if (dlg == DialogResult.OK)
            {
                return vc.SelectedVariable;
            }

            return null;
        }

        /// <summary>
        /// Shows the toolbar items visibility.
        /// </summary>
        public void SetToolbarItemsVisibility()
        {
            // Calls the main form directly.
            Program.MainForm.SetToolbarItemsVisibility();
        }

        /// <summary>
        /// Displays "ACCESS DENIED"
        /// </summary>
        public void ShowAccessDenied(CanSaveResult result)
        {
            // The save check result is passed on so Program can build the access-denied message.
            Program.ShowAccessDenied(result);
        }

        public void ShowAsteriskMessage(string message, IWindow inWindow = null)
        {
            // A null window passes a null parent to Program instead of calling ToNSWindow.
            Program.ShowAsteriskMessage(message, inWindow?.ToNSWindow());
        }

        /// <summary>
        /// Displays the Attachment view.
        /// </summary>
        public DialogResult ShowAttachment(AttachmentItem attachment, bool isNew, string filename = "")
        {
            // The raw DialogResult is returned so callers can tell OK from other outcomes
            // themselves.
            var vc = new AttachmentViewController(attachment, isNew, filename);
            try
            {
                // The result is computed first, and then the finally block releases the controller
                // before the method returns.
                return DialogHelper.RunSheetForController(vc);
            }
            finally
            {
                ((BaseViewController)vc).Release();
            }
        }

        /// <summary>
        /// Show the AuthAnvil Password Server credential's my account settings
        /// </summary>
        public AuthAnvilPasswordServerCredential ShowAuthAnvilPasswordServerMyAccountSettings(CredentialsConnection connection)
        {
            // The controller edits the account settings for the given credential connection.
            var vc = new AuthAnvilPasswordServerMyAccountSettingsViewController(connection);
            var resultDialog = DialogHelper.RunSheetForController(vc);

            // The credential is returned only on OK. Any other result gives null.
            return resultDialog != DialogResult.OK ? null : vc.Credential;
        }

        /// <summary>
        /// Show the Azure Key Vault credential's my account settings
        /// </summary>
        public bool ShowAzureKeyVaultMyAccountSettings()
        {
            // The controller edits account settings and returns no data to this method.
            AzureKeyVaultMyAccountSettingsViewController vc = new AzureKeyVaultMyAccountSettingsViewController();

            try
            {
                // The method's only output is whether the user confirmed with OK.
                var dlgResult = DialogHelper.RunSheetForController(vc);
                if (dlgResult != DialogResult.OK)
                {
                    return false;
                }
                return true;
            }
            finally
            {
                // Runs after either return and releases the controller.
                vc.Release();
            }
        }

        /// <summary>
        /// Displays the aws connection options view.
        /// </summary>
        public IAwsCreateConnectionOptionsResult ShowAwsCreateConnectionOptions(List<KeyValuePair<AwsHostType, string>> availableHostTypes)
        {
            // The controller offers the given pairs of host type and display text.
            var vc = new AwsCreateConnectionOptionsViewController(availableHostTypes);
            var result = DialogHelper.RunSheetForController(vc);

            // Unlike most methods here, SelectedHost is copied even when Canceled is true, so
            // callers must check Canceled before using it.
            return new AwsCreateConnectionOptionsResult()
            {
                Canceled = result != DialogResult.OK,
                SelectedHost = vc.SelectedHost
            };
        }

        /// <summary>
        /// Displays the AWS quick connect.
        /// </summary>
        public DialogResult ShowAwsQuickConnect(AwsInstance awsInstance, Connection connection)
        {
            // The DialogResult is returned unchanged to the caller.
            AwsQuickConnectViewController vc = new AwsQuickConnectViewController(awsInstance, connection);
            return DialogHelper.RunSheetForController(vc);
        }

        /// <summary>
        /// Shows the batch action result view.
        /// </summary>
        public void ShowBatchActionResults(Business.BatchActionResults batchActionResults)
        {
            // The sheet only displays the batch results, so its DialogResult is not used.
            BatchActionResultViewController vc = new BatchActionResultViewController(batchActionResults);
            DialogHelper.RunSheetForController(vc);
        }

        public bool ShowBitwardenMyAccountSettings()
        {
            var vc = new BitWardenMyAccountSettingsViewController();
            // The ternary gives the same value as comparing with OK directly, so true means OK.
            return DialogHelper.RunSheetForController(vc) == DialogResult.OK ? true : false;
        }

        /// <summary>
        /// Displays the change password form.
        /// </summary>
        public bool ShowChangePassword(SecuritySubDataSource securitySubDataSource, UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
        {
            // CanCancel is set in the object initializer so it takes effect before the sheet is
            // shown.
            var vc = new ChangePasswordViewController(securitySubDataSource, isCustomUser, user) { CanCancel = canCancel };
            var result = DialogHelper.RunSheetForController(vc);

            // Only OK counts as a changed password. Every other result returns false.
            if (result == DialogResult.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the Change Vault Master Password views.
        /// </summary>
        /// <returns>Information regarding if save has been clicked and if yes, the change vault master password values.</returns>
        public IChangeVaultPasswordResult ShowChangeVaultMasterPassword()
        {
            // The controller collects a new master password and its confirmation.
            ChangeMasterPasswordViewController vc = new ChangeMasterPasswordViewController();
            DialogResult result = DialogHelper.RunSheetForController(vc);

            // A non-OK result gives a canceled result and carries no password values.
            if (result != DialogResult.OK)
            {
                return new ChangeVaultPasswordResult()
                {
                    Canceled = true
                };
            }

            // Both the password and its confirmation are returned as entered, so any comparison
            // between them is left to the caller.
            return new ChangeVaultPasswordResult()
            {
                Password = vc.Password,
                ConfirmPassword = vc.PasswordConfirm,
                Canceled = false
            };
        }

        /// <summary>
        /// Shows the compare view.
        /// </summary>
        public DialogResult ShowCompareView(string html)
        {
            // The HTML is passed unchanged to the controller, and the raw DialogResult is
            // returned.
            var vc = new CompareViewController(html);
            return DialogHelper.RunSheetForController(vc);
        }

        public bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question)
        {
            // This overload has no window, so null is passed as the parent and only the message
            // and default button setting reach Program.
            return Program.ShowConfirmationMessage(message, null, defaultYesButton);
        }

        public bool ShowConfirmationMessage(string message, IWindow inWindow, bool defaultYesButton = false)
        {
            // A null window becomes a null parent, the same as in the overload above.
            return Program.ShowConfirmationMessage(message, inWindow?.ToNSWindow(), defaultYesButton);
        }

        public bool ShowConfirmationMessage(string message, string informativeText, IWindow inWindow, bool defaultYesButton = false)
        {
            // Adds informative text to the message and otherwise behaves like the window overload.
            return Program.ShowConfirmationMessage(message, informativeText, inWindow?.ToNSWindow(), defaultYesButton);
        }

        /// <summary>
        /// Show a Yes / No / Yes To All dialog
        /// </summary>
        /// <param name="message"></param>
        /// <returns>Yes = OK; No = Cancel; YesToAll = Continue</returns>
        public DialogResult ShowConfirmationMessageWithButtonYesAll(string message)
        {
            // Program supplies the three-way result.
            return Program.ShowConfirmationMessageWithButtonYesAll(message);
        }

        /// <summary>
        /// Prompts the connection already opened dialog.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="openedSince">Seconds the user is opened.</param>
        /// <returns>true continue connection false cancel launch</returns>
        public bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session)
        {
            // The controller is configured through properties, so every value must be assigned
            // before the sheet runs.
            var vc = new AlreadyOpenedConfirmationViewController();

            vc.UserName = userName;
            vc.MachineName = computerName;
            vc.OpenedSince = openedSince;
            vc.Comment = comment;
            vc.Connection = connection;

            // Only OK lets the launch continue. Any other result returns false and cancels it.
            var result = DialogHelper.RunSheetForController(vc);
            if (result != DialogResult.OK)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Show the connection editor in a window.
        /// </summary>
        /// <param name="connectionEditorParameters">Connection editor's parameters.</param>
        public IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters connectionEditorParameters)
        {
            // Only the concrete ConnectionEditorParameters type can be shown. Any other
            // implementation returns Edited = false without showing an editor.
            if (!(connectionEditorParameters is ConnectionEditorParameters editorParameters))
            {
                return new ConnectionEditorResult { Edited = false };
            }

            // ActionManager shows the editor, and an OK result is reported as Edited.
            var result = ActionManager.ShowConnectionEditor(editorParameters);
            return new ConnectionEditorResult { Edited = result == DialogResult.OK };
        }

        /// <summary>
        /// Show the connection log prompt window.
        /// </summary>
        /// <param name="connectionName"> The connection name.</param>
        /// <param name="startDate">The connection start date.</param>
        /// <param name="logTicketNumber">The log ticket number.</param>
        /// <param name="commentIsRequired">The comment required setting.</param>
        /// <param name="ticketNumberIsRequired">The ticket number required setting.</param>
        /// <returns>A tuple of strings containing the result of the connection closing comment and ticket number closing params. (closingComment, closingTicketNumber).
        /// Null value means that the comment or ticket number action was cancelled.
        /// </returns>
        public (string, string) ShowConnectionLogCloseConnectionCommentView(string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired)
        {
            var vc = new ConnectionLogCloseConnectionCommentViewController();
            // The end time is the current time when the prompt opens, so the displayed duration
            // runs from startDate to now.
            vc.LoadDataInControls(connectionName, startDate, DateTime.Now);

            // An existing ticket number is prefilled and locked so the user cannot change it at
            // close. Without one, the field stays editable.
            if (!string.IsNullOrEmpty(logTicketNumber))
            {
                vc.TicketNumber = logTicketNumber;
                vc.TicketNumberEnabled = false;
            }

            // The required flags are set before the sheet runs so the view can enforce them before
            // allowing OK.
            vc.IsRequired = commentIsRequired;
            vc.IsTicketRequired = ticketNumberIsRequired;

            var result = DialogHelper.RunSheetForController(vc);
            if (result != DialogResult.OK)
            {
                // On cancel the comment is null but the ticket number passed in is returned. For
                // example, cancelling with "T-1" returns (null, "T-1").
                return (null, logTicketNumber);
            }

            // On OK both values are read from the controller, so an unlocked ticket field returns
            // whatever the user typed.
            return (vc.Message, vc.TicketNumber);
        }


        /// <summary>
        /// Shows the connection log prompt when closing.
        /// </summary>
        /// <param name="connectionLog">The connection log.</param>
        public void ShowConnectionLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            // The same close-comment controller is reused to display a stored log entry instead of
            // asking for input.
            var vc = new ConnectionLogCloseConnectionCommentViewController();
            // The stored start and end times are used here, unlike the prompt above, which uses
            // the current time as the end.
            vc.LoadDataInControls(connectionLog.ConnectionName, connectionLog.StartDateTime, connectionLog.EndDateTime);
            vc.Message = connectionLog.ClosePrompt;
            vc.TicketNumber = connectionLog.TicketNumber;
            // ReadOnly is called after the fields are filled and before the sheet runs, so the
            // stored values are shown but cannot be edited.
            vc.ReadOnly();
            var result = DialogHelper.RunSheetForController(vc);
        }

        /// <summary>
        /// Displays the connection log entry form.
        /// </summary>
        public void ShowConnectionLogEntryView(ConnectionLogEntity connectionLogRow)
        {
            // The entry is only displayed, and the DialogResult is not used.
            var vc = new ConnectionLogEntryViewController(connectionLogRow);
            DialogResult dlgResult = DialogHelper.RunSheetForController(vc);
        }

        /// <summary>
        /// Show the connection log prompt window.
        /// </summary>
        /// <param name="connectionName"> The connection name.</param>
        /// <param name="commentIsRequired">The comment required setting.</param>
        /// <param name="ticketNumberIsRequired">The ticket number required setting.</param>
        /// <returns>The connection open comment and ticket number, or a canceled result.
        /// </returns>
        public ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment = false)
        {
            // The flag passed to the constructor chooses the controller's credential variant of
            // the open comment.
            var vc = new ConnectionLogOpenConnectionCommentViewController(isOpenCredentialComment);
            // The required flags and the name must be set before the sheet runs so the view can
            // show them and enforce them.
            vc.IsRequired = commentIsRequired;
            vc.IsTicketRequired = ticketNumberIsRequired;
            vc.ConnectionName = connectionName;

            var result = DialogHelper.RunSheetForController(vc);

            // Any non-OK result gives a canceled result with no message or ticket number.
            if (result != DialogResult.OK)
            {
                return new LogOpenConnectionComment()
                {
                    Canceled = true
                };
            }

            // The message and ticket number are read from the controller as the user left them.
            return new LogOpenConnectionComment()
            {
                Canceled = false,
                Message = vc.Message,
                TicketNumber = vc.TicketNumber
            };
        }

        /// <summary>
        /// Shows the connection log prompt when opening.
        /// </summary>
        /// <param name="connectionLog">The connection log.</param>
        public void ShowConnectionLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            // The open-comment controller is reused in its non-credential form to display a stored
            // log entry.
            var vc = new ConnectionLogOpenConnectionCommentViewController(false);
            vc.Message = connectionLog.Prompt;
            vc.TicketNumber = connectionLog.TicketNumber;
            // The controller is made read-only after the message and ticket number are filled in,
            // so the stored prompt is shown unchanged.
            vc.ReadOnly();
            vc.ConnectionName = connectionLog.ConnectionName;
            var result = DialogHelper.RunSheetForController(vc);
        }

        /// <summary>
        /// Shows the connection override view.
        /// </summary>
        public BaseConnectionOverride ShowConnectionOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode, bool supportPAMCredentials)
        {
            // The controller edits the given override in the context of the current connection,
            // with PAM credential support as requested.
            ConnectionOverrideViewController vc = new ConnectionOverrideViewController(connectionOverride, currentConnection, connectionOverrideMode, supportPAMCredentials);
            var result = DialogHelper.RunSheetForController(vc);

            // The edited override is returned only on OK. Otherwise the result is null, and the
            // caller keeps its existing override.
            return result == DialogResult.OK ? vc.ConnectionOverride : null;
        }

        public IStatusMessageResult ShowConnectionStatusMessage(Connection connection, string message)
        {
            // The header shows the connection's large image, converted to an NSImage for AppKit.
            var vc = new ConnectionStatusMessageViewController
            {
                Message = message,
                HeaderImage = Kernel.ImageService.GetLargeImage(connection).ToNSImage(),
            };

            // Any non-OK result gives a canceled result and drops the message.
            var result = DialogHelper.RunSheetForController(vc);
            if (result != DialogResult.OK)
            {
                return new StatusMessageResult()
                {
                    Canceled = true
                };
            }

            // The message is read back from the controller, so it is the text as the user left it,
            // not necessarily the message passed in.
            return new StatusMessageResult()
            {
                Canceled = false,
                Message = vc.Message
            };
        }

        /// <summary>
        /// Shows the credential override view.
        /// </summary>
        public BaseConnectionOverride ShowCredentialOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            // The controller takes the same arguments as the data-entry override below but is
            // wrapped in try/finally so it is released.
            var vc = new CredentialOverrideViewController(connectionOverride, currentConnection, connectionOverrideMode);
            try
            {
                var result = DialogHelper.RunSheetForController(vc);

                // On OK the edited override is returned. Otherwise the result is null.
                return result == DialogResult.OK ? vc.ConnectionOverride : null;
            }
            finally
            {
                // Runs after the result has been read and releases the controller on every path.
                vc.Release();
            }
        }

        /// <summary>
        /// Shows the Cyberark Aim My Account Settings from the Credential Manager form.
        /// </summary>
        public bool ShowCyberArkAimMyAccountSettings()
        {
            var vc = new CyberArkAimMyAccountSettingsViewController();
            // Only OK gives true.
            return DialogHelper.RunSheetForController(vc) == DialogResult.OK;
        }

        /// <summary>
        /// Shows the Cyberark My Account Settings from the Credential Manager form.
        /// </summary>
        public bool ShowCyberArkMyAccountSettings()
        {
            var vc = new CyberArkMyAccountSettingsViewController();
            // Same pattern as the settings method above, with a different controller.
            return DialogHelper.RunSheetForController(vc) == DialogResult.OK;
        }

        /// <summary>
        /// Shows the Dashlane My Account Settings from the Credential Manager form.
        /// </summary>
        public bool ShowDashlaneMyAccountSettings()
        {
            var vc = new DashlaneMyAccountSettingsViewController();

            try
            {
                // The comparison is evaluated before the finally block releases the controller.
                return DialogHelper.RunSheetForController(vc) == DialogResult.OK;
            }
            finally
            {
                // Releases the controller whether the sheet returned or threw.
                vc.Release();
            }
        }

        /// <summary>
        /// Displays the dashlane two factor login.
        /// </summary>
        public IDashlaneLoginResult ShowDashlaneTwoFactorLogin(DashlanePasscodeType passcodeType)
        {
            // The passcode type chooses which kind of validation code the controller asks for.
            DashlaneValidationCodeViewController vc = new DashlaneValidationCodeViewController(passcodeType);

            try
            {
                // The result is mapped three ways: OK gives a token, Retry gives Retry, and
                // anything else gives Canceled.
                var result = DialogHelper.RunSheetForController(vc);
                if (result != DialogResult.OK)
                {
                    // Retry is checked before the general cancel so the caller can ask for a new
                    // code instead of stopping.
                    if (result == DialogResult.Retry)
                    {
                        return new DashlaneLoginResult()
                        {
                            Retry = true
                        };
                    }

                    return new DashlaneLoginResult()
                    {
                        Canceled = true
                    };
                }

                // On OK, the token and the remember-me choice are read from the controller before
                // it is released.
                return new DashlaneLoginResult()
                {
                    Result = vc.Token,
                    Remember = vc.RememberMe
                };
            }
            finally
            {
                // Runs after any of the three returns.
                vc.Release();
            }
        }

        /// <summary>
        /// Shows the data entry override view.
        /// </summary>
        public BaseConnectionOverride ShowDataEntryOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            var vc = new DataEntryOverrideViewController(connectionOverride, currentConnection, connectionOverrideMode);

            var result = DialogHelper.RunSheetForController(vc);

            // The override is returned only on OK. Otherwise the result is null.
            return result == DialogResult.OK ? vc.ConnectionOverride : null;
        }

        /// <summary>
        /// Shows the diagnose MCDF offline cache.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        public void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource)
        {
            // The data source is set through the initializer before the sheet runs, and the sheet
            // only shows diagnostics.
            var vc = new DiagnoseMCDFOfflineCacheViewController()
            {
                DataSource = dataSource
            };

            DialogHelper.RunSheetForController(vc);
        }

        public void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool cache)
        {
            // Cache and DataSource are both set before the sheet runs. The DialogResult is not
            // used.
            DiagnoseSQLiteOfflineCacheViewController vc = new DiagnoseSQLiteOfflineCacheViewController()
            {
                Cache = cache,
                DataSource = dataSource
            };
            DialogResult result = DialogHelper.RunSheetForController(vc);
        }
        /// <summary>
        /// Shows the Download Msi Message.
        /// </summary>
        public bool ShowDownloadFreeEditionMessage()
        {
            DownloadFreeEditionMessageViewController vc = new DownloadFreeEditionMessageViewController();
            var result = DialogHelper.RunSheetForController(vc);
            // The return value is the controller's IsEnterprise flag after the sheet closes, not
            // the DialogResult.
            return vc.IsEnterprise;
        }

        /// <summary>
        /// Shows the Download progress.
        /// </summary>
        public bool ShowDownloadProgress(string sourceUrl, string destinationPath)
        {
            // The controller downloads from the source URL to the destination path while the sheet
            // is open.
            var vc = new DownloadProgressViewController(sourceUrl, destinationPath);
            var result = DialogHelper.RunSheetForController(vc);
            // Success is judged by the controller's Canceled flag rather than by the DialogResult.
            return !vc.Canceled;
        }

        public IDuo2FAResult ShowPasswordManagerAccessDuo2FA(PasswordManagerAccess.Duo.DuoDevice[] devices, bool showUsePasscode, bool showRememberMe, bool showPhone = true)
        {
            // The flags choose which options the dialog shows: using a passcode, remember me, and
            // the phone option, which is shown by default.
            var vc = new PasswordManagerAccessDuo2FAViewController(devices, showUsePasscode, showRememberMe, showPhone);
            var result = DialogHelper.RunSheetForController(vc);

            // On OK, the chosen factor, device and remember-me choice are copied from the
            // controller.
            if (result == DialogResult.OK)
            {
                return new Duo2FAResult()
                {
                    Canceled = false,
                    DuoFactor = vc.SelectedDuoFactor,
                    DuoDevice = vc.SelectedDuoDevice,
                    Remember = vc.RememberMe
                };
            }
            else
            {
                // Any other result gives a canceled result with no factor or device.
                return new Duo2FAResult()
                {
                    Canceled = true
                };
            }
        }

        #endregion

    }
}
