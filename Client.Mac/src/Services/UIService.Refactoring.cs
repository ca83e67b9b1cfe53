/*
 * Shows macOS sheets for authentication prompts, logins, support and error reports, and
 * entry-refactoring choices, and turns each sheet's outcome into the result type the shared UI
 * service interface expects. A typical method builds a view controller, fills it from its
 * arguments, and runs it modally through DialogHelper.RunSheetForController. On OK it copies the
 * controller's properties into a result; any other outcome becomes a canceled result, a null, a
 * sentinel value or a thrown cancellation. Several refactoring dialogs also write the confirmed
 * choices into OptionManager.OptionExtension. Some controllers are released in finally blocks, and
 * two sheets are shown through an Invoke helper, with the outcome passed back through captured
 * locals.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
using AppKit;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService
    {
        /// <summary>
        /// Turns each SSH authentication request item into a question, shows all of them in one
        /// sheet, and writes the answers back into the same item collection it received, so the
        /// caller reads the responses from Items. A null or empty collection returns a non-canceled
        /// result at once. For example, when the server sends zero prompts, authentication
        /// continues without the user seeing a sheet.
        /// </summary>
        public IPromptAuthenticationRequestResult ShowPromptAuthenticationRequest(Rebex.Net.SshAuthenticationRequestItemCollection items)
        {
            // Items is handed back unchanged here, including when it is null, so callers must
            // handle a null Items on a non-canceled result.
            if (items == null || items.Count == 0)
            {
                return new PromptAuthenticationRequestResult
                {
                    Cancel = false,
                    Items = items
                };
            }

            // The question array is index-aligned with items. That alignment is what the
            // write-back loop below relies on, and each question carries its item's IsSecret flag
            // as Secured.
            DynamicQuestion[] questions = new DynamicQuestion[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                questions[i] = new DynamicQuestion { Question = items[i].Prompt, Secured = items[i].IsSecret };
            }

            PromptAuthenticationViewController controller = new PromptAuthenticationViewController(questions);
            // Only Cancel counts as cancellation. Any other sheet result falls through and the
            // answers are read back. The canceled result leaves Items unset.
            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.Cancel)
            {
                return new PromptAuthenticationRequestResult
                {
                    Cancel = true
                };
            }

            // The questions are read back from the controller rather than from the local array, so
            // the loop bounds come from the returned length and each index is also checked against
            // items.Count.
            var response = controller.Questions.ToManagedArray<DynamicQuestion>();
            for (int i = 0; i < response.Length; i++)
            {
                // Answers are matched to items by position, since the questions were built in item
                // order, so items that share a prompt each get their own answer.
                var item = i < items.Count && items[i].Prompt == response[i].Question ? items[i] : null;
                // A pair is written only when the index exists in items and the prompts still
                // match; otherwise that item's Response keeps its earlier value. Example: items
                // ["Password:"] and response [{Question "Password:", Answer "abc"}] set
                // items[0].Response to "abc".
                if (item != null)
                {
                    item.Response = response[i].Answer;
                }
            }

            // Items is the caller's original collection, now carrying the responses filled in
            // above.
            return new PromptAuthenticationRequestResult
            {
                Cancel = false,
                Items = items
            };
        }

        public Task<string> ShowProxyPassword()
        {
            return null;
        }

        /// <summary>
        /// Forwards to Alert.Question and returns its DialogResult unchanged, so the caller decides
        /// which result means the default or the alternate button.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowQuestionMessage(string message, string defaultButtonText, string alternateButtonText)
        {
            return Alert.Question(message, defaultButtonText, alternateButtonText);
        }

        public void ShowRDMOExpiredSubscriptionMessage(string message)
        {
            Alert.RDMOExpiredSubscriptionMessage(message);
        }

        /// <summary>
        /// Pre-fills the login sheet from the arguments. On OK, Email, Password and AutomaticSignIn
        /// are read back from the controller, so edits made in the sheet are what gets returned.
        /// Any other result returns Canceled with no credentials.
        /// </summary>
        public IRDMOLoginResult ShowRDMOLogin(string email, string password, RDMOLoginMode mode, bool hideAutomaticSignIn = false)
        {
            var rmdoController = new RDMOLoginViewController { Email = email, Password = password, Mode = mode, HideAutomaticSignIn = hideAutomaticSignIn };
            var result = DialogHelper.RunSheetForController(rmdoController);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return new RDMOLoginResult
                {
                    Email = rmdoController.Email,
                    Password = rmdoController.Password,
                    AutomaticSignIn = rmdoController.AutomaticSignIn,
                    Canceled = false
                };
            }

            return new RDMOLoginResult
            {
                Canceled = true
            };
        }

        public void ShowRDMOMessage(string message)
        {
            Alert.RDMOMessage(message);
        }

        /// <summary>
        /// The sheet is attached to the NSWindow converted from window when one is given; otherwise
        /// null is passed on as the parent. On OK it returns the EmailInfo built by
        /// SaveFromControls; on any other result it returns null, so null means the user did not
        /// confirm.
        /// </summary>
        public Business.EmailInfo ShowRDMOSendDBSchemaMessageView(Business.EmailInfo emailInfo, string body = null, Core.IWindow window = null)
        {
            AppKit.NSWindow nsWindow = null;
            if (window != null)
            {
                nsWindow = window.ToNSWindow();
            }
            RDMOSendDBSchemaMessageViewController controller = new RDMOSendDBSchemaMessageViewController();
            // Loading the controls before running the sheet is what makes the sheet open showing
            // the caller's emailInfo and body.
            controller.LoadInControls(emailInfo, body);
            var result = DialogHelper.RunSheetForController(controller, nsWindow);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return controller.SaveFromControls();
            }

            return null;
        }

        /// <summary>
        /// Does the same as the schema-message sheet, but the whole build-and-show sequence runs
        /// inside ThreadManager.Invoke. The outcome is passed out through the captured
        /// reportBugInfo local, so the method returns whatever the delegate stored by the time
        /// Invoke returns. The value stays null when the sheet is not confirmed.
        /// </summary>
        public Business.EmailInfo ShowRDMOSendErrorMessageView(Business.EmailInfo emailInfo, Core.IWindow window = null)
        {
            Business.EmailInfo reportBugInfo = null;
            Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(() => {
            
                AppKit.NSWindow nsWindow = null;
                if (window != null)
                {
                    nsWindow = window.ToNSWindow();
                }
                RDMOSendErrorMessageViewController controller = new RDMOSendErrorMessageViewController();
                controller.LoadInControls(emailInfo);
                var result = DialogHelper.RunSheetForController(controller, nsWindow);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    reportBugInfo = controller.SaveFromControls();
                }
                
            }, false, false);
            return reportBugInfo;
        }

        public Core.ISupportMessageResult ShowRDMOSendSupportMessageView(Business.EmailInfo emailInfo, bool includeInfo, Core.IWindow window = null)
        {
            AppKit.NSWindow nsWindow = null;
            if (window != null)
            {
                nsWindow = window.ToNSWindow();
            }
            // The controller is created outside the try block so that the finally clause always
            // has an instance to release.
            var controller = new RDMOSendSupportMessageViewController();

            try
            {
                // IncludeInfo is set before LoadInControls, so the controls are filled with that
                // flag already in place.
                controller.IncludeInfo = includeInfo;
                controller.LoadInControls(emailInfo);
                var result = DialogHelper.RunSheetForController(controller, nsWindow);
                // The return expression, including SaveFromControls and the two Send flags, is
                // evaluated before the finally block runs. The controller is therefore still alive
                // when its values are read, and Release runs afterwards on every path, including
                // exceptions.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    return new SupportMessageResult
                    {
                        Canceled = false,
                        EmailInfo = controller.SaveFromControls(),
                        SendDataSourceInfo = controller.SendDataSourceInfo,
                        SendDiagnostic = controller.SendDiagnostic
                    };
                }

                return new SupportMessageResult
                {
                    Canceled = true
                };
            }
            finally
            {
                controller.Release();
            }

        }

        /// <summary>
        /// Returns true only when the sheet ends with OK; every other result gives false.
        /// </summary>
        public bool ShowRDMSChangePassword(Guid changePasswordID, Business.DataSources.SecuritySubDataSource securitySubDataSource, bool isCustomUser, Business.Models.DPS.CustomUserPasswordPolicy customUserPasswordPolicy)
        {
            var controller = new RDMSChangePasswordViewController(changePasswordID, isCustomUser, customUserPasswordPolicy);
            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the login options into the sheet, then maps three outcomes. OK returns the user
        /// name and password as edited in the sheet. Yes returns a non-canceled result that asks to
        /// go offline and carries no credentials. Any other result returns a canceled result.
        /// </summary>
        public IRDMSLoginResult ShowRDMSLogin(string userName, string password, bool canChangeUserName = true, bool offlinePromptMode = false, bool showGoOffline = false, bool unlockMode = false)
        {
            RDMSLoginViewController dialog = new RDMSLoginViewController
            {
                UserName = userName,
                Password = password,
                CanChangeUser = canChangeUserName,
                IsOfflinePrompt = offlinePromptMode,
                ShowGoOffline = showGoOffline,
                UnlockMode = unlockMode
            };

            var result = DialogHelper.RunSheetForController(dialog);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return new RDMSLoginResult
                {
                    Canceled = false,
                    GoOffline = false,
                    UserName = dialog.UserName,
                    Password = dialog.Password,
                };
            }
            else if (result == System.Windows.Forms.DialogResult.Yes)
            {
                return new RDMSLoginResult
                {
                    Canceled = false,
                    GoOffline = true
                };
            }
            else
            {
                return new RDMSLoginResult
                {
                    Canceled = true,
                    GoOffline = false
                };
            }
        }

        /// <summary>
        /// The offline and two-factor flags are set on the dialog before it runs. On OK, GoOffline,
        /// IsTwoFactor and ValidationCode are read back from the dialog, so a choice to go offline
        /// made inside the sheet comes back as a non-canceled result. Any other outcome is a cancel
        /// with GoOffline false.
        /// </summary>
        public IRDMS2FLoginResult ShowRDMSTwoFactorLogin(Business.TwoFactorInfo twoFactorInfo, bool showGoOffline, bool isTwoFactor, bool firstAttempt)
        {
            RDMS2FAViewController dialog = new RDMS2FAViewController(twoFactorInfo, firstAttempt);
            dialog.ShowGoOffline = showGoOffline;
            dialog.IsTwoFactor = isTwoFactor;

            var result = DialogHelper.RunSheetForController(dialog);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return new RDMS2FLoginResult
                {
                    Canceled = false,
                    GoOffline = dialog.GoOffline,
                    IsTwoFactor = dialog.IsTwoFactor,
                    ValidationCode = dialog.ValidationCode
                };
            }

            return new RDMS2FLoginResult
            {
                Canceled = true,
                GoOffline = false
            };
        }

        /// <summary>
        /// Returns the controller's FullFileName on OK and null otherwise. FullFileName is read
        /// before the finally block releases the controller.
        /// </summary>
        public string ShowRecordingFileNamePrompt(string customFileName)
        {
            var controller = new SessionRecordingFileNamePromptViewController(customFileName);

            try
            {
                var result = DialogHelper.RunSheetForController(controller);
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }

                return controller.FullFileName;
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// The credential variant starts KeepInTheSameGroup from
        /// DataSourceManager.MergeCredentials, while the data and web variants start from true.
        /// None of them reads the stored option as the initial value.
        /// </summary>
        public IRefactoringConvertToResult ShowRefactoringConvertToCredential(string connectionName)
        {
            RefactoringConvertEntryViewController convertEntryController = new RefactoringConvertEntryViewController();
            convertEntryController.Title = Properties.UIResources.FrmRefactoringConvertEntry_WizardTitle_Credential;
            convertEntryController.KeepInTheSameGroup = Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials;
            convertEntryController.EntryName = connectionName;
            if (DialogHelper.RunSheetForController(convertEntryController) != System.Windows.Forms.DialogResult.OK)
            {
                return new RefactoringConvertToResult
                {
                    Canceled = true
                };
            }

            // The option is written only after OK, so canceling leaves the stored
            // RefactoringConvertEntryKeepGroupFolder value as it was.
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringConvertEntryKeepGroupFolder = convertEntryController.KeepInTheSameGroup;

            return new RefactoringConvertToResult
            {
                Canceled = false,
                EntryName = convertEntryController.EntryName,
                KeepInTheSameGroup = convertEntryController.KeepInTheSameGroup
            };
        }

        /// <summary>
        /// Matches the credential conversion except for the title and the initial
        /// KeepInTheSameGroup of true. On OK it writes the same shared option, so all three
        /// conversions overwrite one setting.
        /// </summary>
        public IRefactoringConvertToResult ShowRefactoringConvertToDataEntry(string connectionName)
        {
            RefactoringConvertEntryViewController convertEntryController = new RefactoringConvertEntryViewController();
            convertEntryController.Title = Properties.UIResources.FrmRefactoringConvertEntry_WizardTitle_Data;
            convertEntryController.KeepInTheSameGroup = true;
            convertEntryController.EntryName = connectionName;
            if (DialogHelper.RunSheetForController(convertEntryController) != System.Windows.Forms.DialogResult.OK)
            {
                return new RefactoringConvertToResult
                {
                    Canceled = true
                };
            }

            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringConvertEntryKeepGroupFolder = convertEntryController.KeepInTheSameGroup;

            return new RefactoringConvertToResult
            {
                Canceled = false,
                EntryName = convertEntryController.EntryName,
                KeepInTheSameGroup = convertEntryController.KeepInTheSameGroup
            };
        }

        /// <summary>
        /// Same flow as the data-entry conversion, with the web title. On OK it also stores the
        /// checkbox in RefactoringConvertEntryKeepGroupFolder.
        /// </summary>
        public IRefactoringConvertToResult ShowRefactoringConvertToWebEntry(string connectionName)
        {
            RefactoringConvertEntryViewController convertEntryController = new RefactoringConvertEntryViewController();
            convertEntryController.Title = Properties.UIResources.FrmRefactoringConvertEntry_WizardTitle_Web;
            convertEntryController.KeepInTheSameGroup = true;
            convertEntryController.EntryName = connectionName;
            if (DialogHelper.RunSheetForController(convertEntryController) != System.Windows.Forms.DialogResult.OK)
            {
                return new RefactoringConvertToResult
                {
                    Canceled = true
                };
            }

            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringConvertEntryKeepGroupFolder = convertEntryController.KeepInTheSameGroup;

            return new RefactoringConvertToResult
            {
                Canceled = false,
                EntryName = convertEntryController.EntryName,
                KeepInTheSameGroup = convertEntryController.KeepInTheSameGroup
            };
        }

        /// <summary>
        /// On OK, each of the nine template options is persisted to OptionExtension, and the same
        /// nine values are returned together with TemplateID. A cancel writes nothing and returns
        /// only Canceled.
        /// </summary>
        public IConvertWithTemplateResult ShowRefactoringConvertWithTemplate()
        {
            RefactoringSelectTemplateViewController selectTemplateController = new RefactoringSelectTemplateViewController();
            if (DialogHelper.RunSheetForController(selectTemplateController) != System.Windows.Forms.DialogResult.OK)
            {
                return new ConvertWithTemplateResult
                {
                    Canceled = true
                };
            }
            // The option names do not match the property names one for one.
            // ClearCurrentSubConnections goes to RefactoringApplyTemplateClearSubConnections,
            // KeepCredentials to RefactoringApplyTemplateCredentials, and KeepGroup to
            // RefactoringApplyTemplateGroupFolder.
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateAddTemplateSubConnections = selectTemplateController.AddTemplateSubConnections;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateClearSubConnections = selectTemplateController.ClearCurrentSubConnections;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateCredentials = selectTemplateController.KeepCredentials;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateDescription = selectTemplateController.KeepDescription;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateGroupFolder = selectTemplateController.KeepGroup;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateHost = selectTemplateController.KeepHost;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateInformation = selectTemplateController.KeepInformation;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateVPN = selectTemplateController.KeepVPN;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringApplyTemplateCustomImage = selectTemplateController.KeepCustomImage;


            return new ConvertWithTemplateResult
            {
                Canceled = false,
                TemplateID = selectTemplateController.TemplateID,
                AddTemplateSubConnections = selectTemplateController.AddTemplateSubConnections,
                ClearCurrentSubConnections = selectTemplateController.ClearCurrentSubConnections,
                KeepHost = selectTemplateController.KeepHost,
                KeepCredentials = selectTemplateController.KeepCredentials,
                KeepDescription = selectTemplateController.KeepDescription,
                KeepGroup = selectTemplateController.KeepGroup,
                KeepVPN = selectTemplateController.KeepVPN,
                KeepInformation = selectTemplateController.KeepInformation,
                KeepCustomImage = selectTemplateController.KeepCustomImage
            };
        }

        /// <summary>
        /// Unlike the template choice, nothing is persisted here. OK returns the selected type
        /// descriptor and detail ID, and any other result returns only Canceled.
        /// </summary>
        public IConvertWithTypeResult ShowRefactoringConvertWithType()
        {
            RefactoringSelectTypeViewController selectTypeController = new RefactoringSelectTypeViewController();
            if (DialogHelper.RunSheetForController(selectTypeController) != System.Windows.Forms.DialogResult.OK)
            {
                return new ConvertWithTypeResult
                {
                    Canceled = true
                };
            }

            return new ConvertWithTypeResult
            {
                Canceled = false,
                SelectedTypeDescriptor = selectTypeController.SelectedConnectionTypeDescriptor,
                SelectedDetailID = selectTypeController.SelectedDetailID
            };
        }

        /// <summary>
        /// connection is dereferenced before the sheet opens, so it must be non-null. The suggested
        /// name is the connection's Name followed by the localized Copy resource text. On cancel
        /// the method returns null rather than a result with a Canceled flag, so callers must
        /// null-check.
        /// </summary>
        public IExtractCredentialResult ShowRefactoringExtractCredentialEntry(Business.Connection connection)
        {
            RefactoringExtractCredentialEntryViewController refactoringCredentialController = new RefactoringExtractCredentialEntryViewController();
            refactoringCredentialController.NewCedentialEntryName = connection.Name + Properties.UIResources.Copy;
            refactoringCredentialController.CreateCredentialInSameGroup = Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials;
            if (DialogHelper.RunSheetForController(refactoringCredentialController) != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            // ApplyToAllMatchingSession is stored under
            // RefactoringExtractCredentialShowMatchingSessions. Both options are written only
            // after OK.
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringExtractCredentialInSameGroup = refactoringCredentialController.CreateCredentialInSameGroup;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.RefactoringExtractCredentialShowMatchingSessions = refactoringCredentialController.ApplyToAllMatchingSession;

            return new ExtractCredentialResult
            {
                NewCredentialEntryName = refactoringCredentialController.NewCedentialEntryName,
                ApplyToAllMatchingSession = refactoringCredentialController.ApplyToAllMatchingSession,
                CreateCredentialInSameGroup = refactoringCredentialController.CreateCredentialInSameGroup
            };
        }

        /// <summary>
        /// Returns the controller's CheckedConnections on OK and null otherwise. A null therefore
        /// means the sheet was not confirmed, whatever CheckedConnections holds.
        /// </summary>
        public Business.Connection[] ShowRefactoringMatchingEntryList(Business.Connection[] matchingConnections)
        {
            var controller = new SelectConnectionsWithCheckBoxViewController(matchingConnections);
            controller.Title = Properties.UIResources.lblMatchingEntrieslist;

            if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            return controller.CheckedConnections;
        }

        /// <summary>
        /// connection must be non-null. The default name is the connection's Name followed by the
        /// localized Copy text. The method returns the name as edited on OK, and null on any other
        /// result.
        /// </summary>
        public string ShowRefactoringNewVPNEntry(Business.Connection connection)
        {
            RefactoringNewVPNEntryViewController refactoringVPNController = new RefactoringNewVPNEntryViewController();
            refactoringVPNController.NewVPNEntryName = connection.Name + Properties.UIResources.Copy;
            if (DialogHelper.RunSheetForController(refactoringVPNController) != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            return refactoringVPNController.NewVPNEntryName;
        }

        /// <summary>
        /// On OK the new parent is the controller's CurrentConnection, returned together with the
        /// two inheritance choices. Any other result returns only Canceled.
        /// </summary>
        public IRefactoringSelectParentResult ShowRefactoringSelectConnectionForParent(Business.Connection[] availableParents)
        {
            RefactoringSelectConnectionForParentViewController selectParentController = new RefactoringSelectConnectionForParentViewController(availableParents);

            if (DialogHelper.RunSheetForController(selectParentController) != System.Windows.Forms.DialogResult.OK)
            {
                return new RefactoringSelectParentResult
                {
                    Canceled = true
                };
            }

            return new RefactoringSelectParentResult
            {
                Canceled = false,
                NewParent = selectParentController.CurrentConnection,
                UseInheritedVPN = selectParentController.UseInheritedVPN,
                UseParentCredentials = selectParentController.UseParentCredentials
            };
        }


        public bool ShowRegistrationOption(out bool hasChanges)
        {
            RegistrationOptionViewController controller = new RegistrationOptionViewController();
            bool result = DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK;
            // hasChanges is assigned whatever the sheet result, so a canceled sheet can still
            // report changes while the return value is false.
            hasChanges = controller.HasChanged;

            return result;
        }

        public void ShowRequiredInstall(string message, string url, Core.Graphics.IImage image)
        {

        }

        /// <summary>
        /// Returns the password typed in the sheet on OK. Any other result gives Canceled with no
        /// password.
        /// </summary>
        public IResetPasswordResult ShowResetPassword()
        {
            ResetPasswordViewController controller = new ResetPasswordViewController();
            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                return new ResetPasswordResult
                {
                    Canceled = false,
                    Password = controller.Password
                };
            }

            return new ResetPasswordResult
            {
                Canceled = true
            };
        }

        /// <summary>
        /// Forwards to Alert.RetryMessage and returns its answer as is.
        /// </summary>
        public bool ShowRetryMessage(string message)
        {
            return Alert.RetryMessage(message);
        }

        /// <summary>
        /// Same as the overload above, but lets the caller choose whether the retry button is the
        /// default.
        /// </summary>
        public bool ShowRetryMessage(string message, bool defaultRetryButton)
        {
            return Alert.RetryMessage(message, defaultRetryButton);
        }

        /// <summary>
        /// Returns the entered password on OK and null for any other result, so null is the cancel
        /// signal.
        /// </summary>
        public string ShowRoyalTSPasswordDialog()
        {
            var controller = new RoyalTSImportPasswordViewController();
            if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }
            else
            {
                return controller.Password;
            }
        }

        /// <summary>
        /// True only on OK. The comparison is evaluated before the finally block releases the
        /// controller.
        /// </summary>
        public bool ShowRSASecurIDMyAccountSettings()
        {
            var controller = new RSASecurIDMyAccountSettingsViewController();
            try
            {
                return DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK;
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// On cancel OTP is set to string.Empty rather than null, so callers can read OTP without a
        /// null check and must use Canceled to tell the two cases apart.
        /// </summary>
        public IRSASecurIDOTPResult ShowRSASecurIDPrompt()
        {
            var controller = new RSASecurIDCredentialPromptViewController();
            try
            {
                if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
                {
                    return new RSASecurIDOTPResult
                    {
                        Canceled = true,
                        OTP = string.Empty
                    };
                }

                return new RSASecurIDOTPResult
                {
                    Canceled = false,
                    OTP = controller.OTP
                };
            }
            finally
            {
                controller.Release();
            }

        }

        /// <summary>
        /// Pre-fills the sheet with the given email and password and, on OK, returns the values as
        /// edited. Any other result returns Canceled only.
        /// </summary>
        public IS3LoginResult ShowS3Login(string email, string password)
        {
            var s3Controller = new S3LoginViewController { Email = email, Password = password };
            var result = DialogHelper.RunSheetForController(s3Controller);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return new S3LoginResult
                {
                    Email = s3Controller.Email,
                    Password = s3Controller.Password,
                    Canceled = false
                };
            }

            return new S3LoginResult
            {
                Canceled = true
            };
        }

        /// <summary>
        /// Passes every argument through to DialogHelper.ShowSavePanel unchanged and adds null as
        /// the final argument.
        /// </summary>
        public void ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, System.Action<string> fileSelected, bool asynchronous = true)
        {
            DialogHelper.ShowSavePanel(extensions, defaultFileName, allowOtherExtensions, canCreateDirectories, fileSelected, asynchronous, null);
        }

        /// <summary>
        /// Delegates to Alert.DBSchemaError and returns its DialogResult, so the caller reacts to
        /// the button chosen there.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowSchemaError(Exception ex)
        {
            return Alert.DBSchemaError(ex);
        }

        /// <summary>
        /// oneTimePasswordOnly goes to the controller's constructor. On OK, LoginName becomes
        /// Username and is returned with Password and OneTimePassword. Any other result returns
        /// Canceled only.
        /// </summary>
        public IScreenConnectLoginResult ShowScreenConnectLogin(bool oneTimePasswordOnly)
        {
            var dialog = new ScreenConnectLoginViewController(oneTimePasswordOnly);
            if (DialogHelper.RunSheetForController(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                return new ScreenConnectLoginResult
                {
                    Canceled = false,
                    Username = dialog.LoginName,
                    Password = dialog.Password,
                    OneTimePassword = dialog.OneTimePassword
                };
            }
            else
            {
                return new ScreenConnectLoginResult
                {
                    Canceled = true
                };
            }
        }

        /// <summary>
        /// Returns the controller's Credential on OK and null otherwise.
        /// </summary>
        public Business.PasswordManagers.SecretServer.SecretServerCredential ShowSecretServerPasswordView(string organization, string domain, string username, bool useRadius)
        {
            var controller = new SecretServerPasswordViewController(organization, domain, username, useRadius);
            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                return controller.Credential;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// IsConnected is reported on both paths, so the caller learns the connection state even
        /// after a cancel. OK builds the browse result with true plus the chosen password's GUID
        /// and name; any other result builds it with false alone.
        /// </summary>
        public IAuthAnvilEntryResult ShowSelectAuthAnvilEntry(Business.CredentialsConnection credentialsConnection)
        {
            var controller = new SelectAuthAnvilPasswordServerEntryViewController(credentialsConnection);
            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                var result = new AuthAnvilEntryResult
                {
                    IsConnected = controller.IsConnected,
                    CredentialDynamicParameter = new Business.CredentialDynamicParameterBrowseResult(true, controller.PasswordGuid, controller.PasswordName)
                };
                return result;
            }
            else
            {
                var result = new AuthAnvilEntryResult
                {
                    IsConnected = controller.IsConnected,
                    CredentialDynamicParameter = new Business.CredentialDynamicParameterBrowseResult(false)
                };
                return result;
            }
        }

        /// <summary>
        /// Client and SelectedItem are read into the result before the finally block releases the
        /// controller. A cancel returns Canceled only.
        /// </summary>
        public Business.ISelectAzureKeyVaultResult ShowSelectAzureKeyVaultEntry(string url, string tenantID, string clientID, string clientSecret)
        {
            var controller = new SelectAzureKeyVaultEntryViewController(url, tenantID, clientID, clientSecret);

            try
            {
                if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
                {
                    return new AzureKeyVaultSelection
                    {
                        Canceled = true
                    };
                }

                return new AzureKeyVaultSelection
                {
                    Canceled = false,
                    SelectedItem = controller.SelectedItem,
                    Client = controller.Client
                };
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// A cancel is reported as the MfaMethod.Cancel value rather than as null or an exception,
        /// so the return type stays a plain enum.
        /// </summary>
        public PasswordManagerAccess.Bitwarden.Ui.MfaMethod SelectBitwardenMfaMethod(PasswordManagerAccess.Bitwarden.Ui.MfaMethod[] availableMethods)
        {
            var controller = new BitwardenChooseTwoFactorMethodViewController(availableMethods);
            try
            {
                if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
                {
                    return PasswordManagerAccess.Bitwarden.Ui.MfaMethod.Cancel;
                }
                else
                {
                    // CurrentMfaMethod is nullable, and .Value throws InvalidOperationException
                    // when it holds no value. The cast converts the held value to the library's
                    // MfaMethod enum.
                    return (PasswordManagerAccess.Bitwarden.Ui.MfaMethod)controller.CurrentMfaMethod.Value;
                }
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// SelectedAccount is set to null explicitly on cancel. On OK it is read from the
        /// controller before the finally block releases it.
        /// </summary>
        public ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry()
        {
            var controller = new SelectBitWardenEntryViewController();

            try
            {
                if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
                {
                    return new BitwardenEntrySelection
                    {
                        SelectedAccount = null,
                        Canceled = true
                    };
                }

                return new BitwardenEntrySelection
                {
                    SelectedAccount = controller.SelectedAccount,
                    Canceled = false
                };
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Shows the credential picker through Kernel.UIService.Invoke and passes the outcome out
        /// through the captured resultConnection and cancel locals. OK and Abort return
        /// SelectedConnection, and Cancel throws. Any other result leaves resultConnection null, so
        /// null is returned without an exception.
        /// </summary>
        public Business.Connection ShowSelectCredentialsFromList(Business.Connection[] connections, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            Business.Connection resultConnection = null;
            bool cancel = false;

            Kernel.UIService.Invoke(new Action(() =>
            {
                // The personal-credentials button stands for the private vault choice, offered when
                // promptFromPrivateVault.
                SelectCredentialViewController dialog = new SelectCredentialViewController(connections, null, groupName, false, !promptFromPrivateVault);
                var result = DialogHelper.RunSheetForController(dialog);

                switch (result)
                {
                    // Abort still returns the highlighted credential.
                    case System.Windows.Forms.DialogResult.Abort:
                        resultConnection = dialog.SelectedConnection;
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        cancel = true;
                        break;
                    case System.Windows.Forms.DialogResult.OK:
                        // On OK, choosing the personal credentials returns the entry SelectedConnection builds
                        // for them (this version has no private-vault marker entry).
                        resultConnection = dialog.SelectedConnection;
                        break;
                }
            }));

            // The exception is thrown after Invoke returns and outside the delegate, so it reaches
            // this method's caller directly. Callers must catch UserCancelConnectionException to
            // handle a cancel.
            if (cancel)
            {
                throw new Business.UserCancelConnectionException();
            }

            return resultConnection;
        }

        public Business.Connection ShowSelectCredentialsFromListReturnConnection(string group, bool showCredentialsFromPrivateVault = false, bool isPrivateVaultSearch = false)
        {
            return null;
        }
    }
}
