/*
 * Implements the client's UI service over GTK windows and WinForms result types. Most members
 * either pass straight through to a static manager (UIManager, ActionManager, EmbeddedViewManager,
 * ThreadManager and a few others) or open a modal window. A window-based member calls Run, turns
 * the returned Gtk.ResponseType code into a DialogResult, null, tuple or small result object, and
 * lets a using scope dispose the window, so every value a caller needs is copied out of the window
 * first. What counts as success differs per prompt: most accept only Ok, some need Accept, Close
 * or Yes, and several treat every response except Cancel as confirmation, so each mapping must be
 * read on its own. The private nested classes at the end are property bags for the result
 * interfaces, and most state is read from and written to UIManager rather than held here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Client.Managers;
using Client.Views.Controls;
using Client.Views.Embedded;
using Client.Views.Login;
using Client.Windows;
using Client.Windows.Overrides;
using Client.Windows.Select;
using Client.Windows.Messages;
using Client.Windows.DataSources;
using Client.Windows.Login;
using Client.Windows.Export;
using Client.Windows.MyAccountSettings;
using Client.Windows.Offboarding;
using Client.Windows.PMPro;
using Client.Windows.RDMO;
using Client.Windows.RepositoryAccess;
using Client.Windows.TemporaryAccess;
using Client.Windows.TrueKey;
using Client.Windows.TwoFactorAuthentication;
using Core;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Drawing;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using static Daldevel.RemoteDesktopManager.Business.ProductLicense;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Business.TwoFactorAuthentication;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Send.Dotnet;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.Managers.Pam.Enums;
using Dropbox.Api;
using Google.Apis.Util;
using KeeperSecurity.Authentication;
using KeeperSecurity.Vault;
using Newtonsoft.Json;
using PasswordManagerAccess.Bitwarden;
using PasswordManagerAccess.Bitwarden.Ui;
using PasswordManagerAccess.Dashlane;
using PasswordManagerAccess.Duo;
using PasswordManagerAccess.LastPass;
using PasswordManagerAccess.OnePassword;
using PasswordManagerAccess.OnePassword.Ui;
using PasswordManagerAccess.StickyPassword;
using PasswordManagerAccess.TrueKey;
using PasswordManagerAccess.ZohoVault;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Extensions;
using VaultSharp.V1.SystemBackend;
using Console = System.Console;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;
using DataTable = Core.DataTable;
using Image = Daldevel.Drawing.Image;
using ITreeList = Client.ITreeList;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;
using ResponseType = Gtk.ResponseType;
using PromptPAMCheckOutApprovalWindow = Client.Windows.PAM.PromptPAMCheckOutApprovalWindow;
using PromptPAMCheckOutSettingsWindow = Client.Windows.PAM.PromptPAMCheckOutSettingsWindow;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        /// <summary>
        /// Each of these read-only properties re-reads UIManager, KeyboardManager or the main form
        /// on every access; nothing is cached, so two reads in a row can disagree if that state
        /// changes in between.
        /// </summary>
        public bool AllPhasesInitialized => UIManager.AllPhasesInitialized;
        public bool ControlPressed => KeyboardManager.ControlPressed;
        /// <summary>
        /// CurrentConnections and CurrentTreeView dereference UIManager.FrmMain without a null
        /// check and throw before the main form exists; HasMainForm is the guard callers can test
        /// first. CurrentTreeView only tolerates a missing TreeSource, and then yields null.
        /// </summary>
        public Connection[] CurrentConnections => UIManager.FrmMain.CurrentConnections;
        public ITreeList CurrentTreeView => UIManager.FrmMain.TreeSource?.TreeView;
        public IMainForm FrmMain => UIManager.FrmMain;
        public bool HasMainForm => UIManager.FrmMain != null;
        /// <summary>
        /// Initialized is the constant false regardless of UIManager state; AllPhasesInitialized
        /// above is the member backed by UIManager.
        /// </summary>
        public bool Initialized => false;
        public bool IsShowGroupDetails => UIManager.IsShowGroupDetails;
        /// <summary>
        /// MainFormCreated, MainFormReady and MessageShown are plain auto-properties stored on this
        /// service object rather than in UIManager, with no logic behind them; they hold whatever
        /// callers last assigned and start at false.
        /// </summary>
        public bool MainFormCreated { get; set; }
        public bool MainFormReady { get; set; }
        public bool MessageShown { get; set; }
        /// <summary>
        /// Both accessors go through UIManager, so a value set here is the same flag every other
        /// reader of UIManager.DisablePromptGoOffline sees; the service keeps no copy of its own.
        /// </summary>
        public bool DisablePromptGoOffline
        {
            get => UIManager.DisablePromptGoOffline;
            set => UIManager.DisablePromptGoOffline = value;
        }
        public bool IsMinimized => UIManager.IsMinimized;
        public Theme Theme => UIManager.Theme;
        /// <summary>
        /// Like DisablePromptGoOffline, ViewMode is a pure pass-through: setting it assigns
        /// UIManager.ViewMode directly, and reading it returns UIManager's current value.
        /// </summary>
        public ViewMode ViewMode
        {
            get => UIManager.ViewMode;
            set => UIManager.ViewMode = value;
        }
        
        /// <summary>
        /// Shows the add-entry dialog under the given connection and hands back UIManager's
        /// DialogResult unchanged; no post-processing of the new entry happens at this level.
        /// </summary>
        public DialogResult AddEntryAsChild(Connection connection)
        {
            return UIManager.ShowAddEntryAsChild(connection);
        }

        /// <summary>
        /// BeginUpdate and EndUpdate forward to UIManager and keep no counter here, so balancing
        /// the two calls is left to the caller and UIManager; EndUpdate's checkOnline flag, false
        /// by default, is passed on as given.
        /// </summary>
        public void BeginUpdate()
        {
            UIManager.BeginUpdate();
        }

        /// <summary>
        /// CheckForUpdate always passes false to ActionManager.CheckForUpdate, and
        /// CheckRegistration always passes true to MainFormManager.CheckRegistration; these fixed
        /// flags are the only difference from calling the managers directly.
        /// </summary>
        public void CheckForUpdate()
        {
            ActionManager.CheckForUpdate(false);
        }

        public void CheckRegistration()
        {
            MainFormManager.CheckRegistration(true);
        }

        /// <summary>
        /// The two ConfigureDuo overloads differ in argument order and result: this one takes
        /// canConfigureLater and returns UIManager's bool, while the next takes enrollOnlyMode and
        /// returns a DialogResult.
        /// </summary>
        public bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater, TwoFactorUsageMode twoFactorUsageMode)
        {
            return UIManager.ConfigureDuo(info, canConfigureLater, twoFactorUsageMode);
        }

        public DialogResult ConfigureDuo(TwoFactorInfo twoFactorInfo, TwoFactorUsageMode twoFactorUsageMode, bool enrollOnlyMode)
        {
            return UIManager.ConfigureDuo(twoFactorInfo, twoFactorUsageMode, enrollOnlyMode);
        }
        
        public bool ConfigureGoogleAuthenticator(TwoFactorInfo info, bool canConfigureLater)
        {
            return UIManager.ConfigureGoogleAuthenticator(info, canConfigureLater);
        }
        
        /// <summary>
        /// accountName defaults to null and is forwarded as is; the Yubikey counterpart below takes
        /// only the TwoFactorInfo.
        /// </summary>
        public bool ConfigureGoogleAuthenticatorPreconfigured(TwoFactorInfo userTwoFactorInfo, string accountName = null)
        {
            return UIManager.ConfigureGoogleAuthenticatorPreconfigured(userTwoFactorInfo, accountName);
        }
        
        public bool ConfigureYubikey(TwoFactorInfo info, bool canConfigureLater)
        {
            return UIManager.ConfigureYubikey(info, canConfigureLater);
        }
        
        public bool ConfigureYubikeyPreconfigured(TwoFactorInfo userTwoFactorInfo)
        {
            return UIManager.ConfigureYubikeyPreconfigured(userTwoFactorInfo);
        }

        public void DisableSetControlStates()
        {
            UIManager.DisableSetControlStates();
        }

        public void DoPromptRefreshAllVaults()
        {
            ActionManager.DoPromptRefreshAllVaults();
        }
        
        /// <summary>
        /// Runs ContactCredentialsWindow modally and discards its response code; with nothing
        /// returned, any change made in the window can reach the caller only through the
        /// credentialInfo object or state the window updates itself.
        /// </summary>
        public void EditContactCredentials(CredentialInfo credentialInfo, bool isViewMode)
        {
            using var credentialsWindow = new ContactCredentialsWindow(credentialInfo, isViewMode);
            credentialsWindow.Run();
        }

        public void EnableSetControlStates(bool shouldSetControlStates = true)
        {
            UIManager.EnableSetControlStates();
        }

        public void EndUpdate(bool checkOnline = false)
        {
            UIManager.EndUpdate(checkOnline);
        }
        
        /// <summary>
        /// The caller's optional parameter is forwarded unchanged, and ActionManager.ExecuteEntry
        /// receives null as its fourth argument.
        /// </summary>
        public void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null)
        {
            ActionManager.ExecuteEntry(currentConnection, openConnectionMode, parameter, null);
        }

        public void ExecuteMacroScript(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode)
        {
            ActionManager.ExecuteMacroScript(currentConnection, sessionTool, mode);
        }

        public void ExitApplication()
        {
            ActionManager.QuitApplication();
        }

        public int GeneratePort(int[] excludedPorts = null, IWindow window = null)
        {
            return UIManager.GeneratePort(excludedPorts: excludedPorts);
        }
        /// <summary>
        /// The access-denied text is built by UIManager from the CanSaveResult;
        /// includeMissingGroups defaults to true here and is passed through.
        /// </summary>
        public string GetAccessDeniedMessage(CanSaveResult result, bool includeMissingGroups = true)
        {
            return UIManager.GetAccessDeniedMessage(result, includeMissingGroups);
        }
        
        /// <summary>
        /// Despite the getter-style name, this shows UIManager.ShowDropboxAuthenticator for the app
        /// key and returns whatever string that call yields.
        /// </summary>
        public string GetDropboxAccessToken(string appKey)
        {
            return UIManager.ShowDropboxAuthenticator(appKey);
        }

        /// <summary>
        /// There is no separate background indicator: this calls the parameterless
        /// HideWaitProgress, so it behaves exactly like that overload.
        /// </summary>
        public void HideBackgroundWaitProgress()
        {
            HideWaitProgress();
        }
        public void HideWaitProgress()
        {
            UIManager.HideWaitProgress();
        }

        public void HideWaitProgress(WaitProgressMode progressMode)
        {
            UIManager.HideWaitProgress(progressMode);
        }
        
        /// <summary>
        /// Runs the action through ThreadManager.Invoke, the same helper ShowCyberArkSSOLogin and
        /// ShowBRAROVANOauthAuthentication use for window work; whether the call blocks is decided
        /// by ThreadManager.
        /// </summary>
        public void Invoke(Action action)
        {
            ThreadManager.Invoke(action);
        }

        public void LoadRootDashboardOverView()
        {
            UIManager.LoadRootDashboardOverView();
        }
        
        /// <summary>
        /// LockUI and UnlockUI act on UIManager.FrmMain directly and throw if no main form exists;
        /// UnlockUI returns the form's own bool result.
        /// </summary>
        public void LockUI()
        {
            UIManager.FrmMain.Lock();
        }

        /// <summary>
        /// PromptBeforeConnectionMessage returns only UIManager's bool, while the WithVariable
        /// variant below also takes a prompt mode and returns a result object; both read the same
        /// ConnectionEvents.
        /// </summary>
        public bool PromptBeforeConnectionMessage(ConnectionEvents connectionEvents)
        {
            return UIManager.ShowBeforeConnectionPromptMessage(connectionEvents);
        }

        public IBeforeConnectionPromptResult PromptBeforeConnectionMessageWithVariable(ConnectionEvents connectionEvents, EventMessagePromptMode prompt)
        {
            return UIManager.PromptBeforeConnectionMessageWithVariable(connectionEvents, prompt);
        }
        
        /// <summary>
        /// Any response other than Ok yields Canceled true with a null Result; on Ok, Canceled
        /// keeps its default false and Result carries the reason typed in the window.
        /// </summary>
        public IPromptCyberArkAIMResult PromptCyberArkAIMReason()
        {
            using var secondWindow = new CyberArkAimReasonWindow();
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new PromptCyberArkAIMResult
                {
                    Canceled = true,
                };
            }

            return new PromptCyberArkAIMResult
            {
                Result = secondWindow.Reason,
            };
        }
        
        /// <summary>
        /// Both outcomes return the window's Fields dictionary, so on cancel the caller still
        /// receives whatever was entered; only Result, Cancel or OK, tells the two apart, and
        /// callers must check it before using the fields.
        /// </summary>
        public IPromptInMemoryFieldsResult PromptInMemoryFields(BaseInMemoryCredentials inMemoryCredentials)
        {
            using var secondWindow = new InMemoryCredentialWindow(inMemoryCredentials);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new PromptInMemoryFieldsResult
                {
                    Result = DialogResult.Cancel,
                    Fields = secondWindow.Fields
                };
            }

            return new PromptInMemoryFieldsResult
            {
                Result = DialogResult.OK,
                Fields = secondWindow.Fields
            };
        }

        /// <summary>
        /// The window is built with the current UI engine. A non-Ok response returns only Result
        /// Cancel with every other property at its default, and Ok copies approver, reason, ticket
        /// number and the duration settings out of the window before the using scope disposes it.
        /// </summary>
        public IPamCheckOutResult PromptPamCheckoutSetting(PamEntryNextAction entryNextAction, Guid? userID, DataSourceSettings settings, PamSubDataSource pamSubDataSource, bool isForGrantCheckout = false)
        {
            using var secondWindow = new PromptPAMCheckOutSettingsWindow(EngineCurrencyManager.CurrentUIEngine, entryNextAction, userID, pamSubDataSource, isForGrantCheckout);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new PamCheckOutResult
                {
                    Result = DialogResult.Cancel
                };
            }

            // JIT settings are produced only for a credential type with a group selection:
            // ActiveDirectory with non-null AdGroups gives PamAdCheckoutJitElevationSettings,
            // AzureAD with non-null AzureGroups gives the Azure variant, and anything else,
            // including those two types with a null group list, leaves JitSettings null.
            PamCredentialSettingsDto jitSettings = entryNextAction.CredentialType switch
            {
                PamCredentialType.ActiveDirectory when secondWindow.AdGroups is not null => new PamAdCheckoutJitElevationSettings { GroupsRequested = secondWindow.AdGroups },
                PamCredentialType.AzureAD when secondWindow.AzureGroups is not null => new PamAzureCheckoutJitElevationSettings { GroupsRequested = secondWindow.AzureGroups },
                 _ => null
            };

            return new PamCheckOutResult
            {
                Result = DialogResult.OK,
                PamUserAccountApprover = secondWindow.PamUserAccountApprover,
                Reason = secondWindow.Reason,
                TicketNumber = secondWindow.TicketNumber,
                Duration = secondWindow.Duration,
                DurationMode = secondWindow.DurationMode,
                EndTimeDuration = secondWindow.EndTimeDuration,
                StartTimeDuration = secondWindow.StartTimeDuration,
                JitSettings = jitSettings
            };
        }
        
        /// <summary>
        /// This prompt gets three outcomes from a single Run: Cancel returns a result holding only
        /// Cancel, Ok means approve, and any other response code means deny.
        /// </summary>
        public IPamCheckOutApprovalResult PromptPamCheckoutApproval(PamCheckout pamCheckout, bool isCheckIn, PamSubDataSource pamDatasource)
        {
            using var secondWindow = new PromptPAMCheckOutApprovalWindow(pamCheckout, isCheckIn);
            var response = secondWindow.Run();
            if (response == (int)ResponseType.Cancel)
            {
                return new PamCheckOutApprovalResult
                {
                    Result = DialogResult.Cancel
                };
            }

            // Ok maps to Yes and every remaining code to No; both carry the approver message,
            // duration fields and JIT settings read from the window, so a denial reports them too.
            return new PamCheckOutApprovalResult
            {
                Result = response == (int)ResponseType.Ok ? DialogResult.Yes : DialogResult.No,
                ApproverMessage = secondWindow.ApproverMessage,
                Duration = secondWindow.Duration,
                DurationMode = secondWindow.DurationMode,
                StartTimeDuration = secondWindow.StartTimeDuration,
                EndTimeDuration = secondWindow.EndTimeDuration,
                JitSettings = secondWindow.JitElevationSettings
            };
        }
        
        public string PromptForHostName()
        {
            return UIManager.PromptForHostName();
        }

        /// <summary>
        /// Returns the context and notification identifiers UIManager assigns;
        /// RemoveStatusNotification needs that same pair to take the notification down again.
        /// </summary>
        public (uint contextID, uint notificationID) PushStatusNotification(string message)
        {
            return UIManager.PushStatusNotification(message);
        }
        
        public void RemoveStatusNotification(uint contextID, uint notificationID)
        {
            UIManager.RemoveStatusNotification(contextID, notificationID);
        }

        public void ResetAdvancedSearchCombobox()
        {
            UIManager.ResetAdvancedSearchCombobox();
        }

        /// <summary>
        /// A non-Ok response yields (null, null) rather than an empty array, so callers must check
        /// the first element before touching the second.
        /// </summary>
        public (AccessRequestEntity, AccessRequestEntity[]) PromptTemporaryAccessRequestDialog(Guid connectionID, AccessRequestAction action, bool readOnlyPermission, ConnectionEngine engine)
        {
            using var secondWindow = new TemporaryAccessRequestWindow(connectionID, action, readOnlyPermission, engine);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return (null, null);
            }

            // ToArray copies the linked requests into a new array before the using scope disposes
            // the window.
            return (secondWindow.ParentRequest, secondWindow.LinkedRequests.ToArray());
        }

        /// <summary>
        /// Returns the window's Request only on Ok and null otherwise; the caller's request is
        /// handed to the window, and the result is whatever the window exposes as Request.
        /// </summary>
        public AccessRequestEntity PromptTemporaryAccessResponseDialog(AccessRequestEntity request, AccessRequestStatus action, ConnectionEngine engine)
        {
            using var secondWindow = new TemporaryAccessResponseWindow(engine, request, action);
            return secondWindow.Run() != (int)ResponseType.Ok ? null : secondWindow.Request;
        }

        /// <summary>
        /// Returns null on anything but Ok, so a null result is the only cancel signal for this
        /// request prompt.
        /// </summary>
        public RepositoryAccessRequestEntity ShowRepositoryAccessRequest(RepositoryEntity vault, RepositoryAccessRequestType accessRequestType)
        {
            using var secondWindow = new RepositoryAccessRequestWindow(vault, accessRequestType);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }

            return secondWindow.VaultAccessRequest;
        }

        /// <summary>
        /// On Ok, pairs the answered request with the PAM role chosen in the window; any other
        /// response returns null rather than a result object with a cancel flag.
        /// </summary>
        public IRepositoryAccessRequestEntityResult ShowRepositoryAccessResponse(RepositoryAccessRequestEntity request, AccessRequestStatus status)
        {
            using var secondWindow = new RepositoryAccessResponseWindow(request, status);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }

            return new RepositoryAccessRequestEntityResult
            {
                Request = secondWindow.Request,
                PamRoleToGrant = secondWindow.PamRoleToGrant
            };
        }

        /// <summary>
        /// A non-Ok response returns only Canceled true, leaving times, user and permissions at
        /// their defaults; on Ok, Canceled stays false and all seven fields are copied from the
        /// window.
        /// </summary>
        public IPromptGrantTemporaryAccessResult PromptGrantTemporaryAccess(Connection connection, Connection[] linkedConnections, ConnectionEngine engine)
        {
            using var secondWindow = new GrantTemporaryAccessWindow(connection, linkedConnections, engine);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new PromptGrantTemporaryAccessResult
                {
                    Canceled = true
                };
            }

            return new PromptGrantTemporaryAccessResult
            {
                EndTime = secondWindow.EndTime,
                Message = secondWindow.Message,
                StartTime = secondWindow.StartTime,
                User = secondWindow.User,
                Action = secondWindow.Action,
                PermissionSet = secondWindow.PermissionSet,
                HubEntryPermission = secondWindow.HubEntryPermission,
            };
        }

        /// <summary>
        /// RefreshDataSources, RefreshPamVaultAccount and SavePamStates each go straight to
        /// UIManager.FrmMain with no null check, so they need the main form to exist.
        /// </summary>
        public void RefreshDataSources()
        {
            UIManager.FrmMain.RefreshDataSources();
        }

        public void RefreshPamVaultAccount(IPamAccountViewModel account)
        {
            UIManager.FrmMain.RefreshPamAccount(account);
        }

        /// <summary>
        /// The parameterless RefreshView and the checkOnline overload are separate UIManager calls;
        /// this layer supplies no default value for checkOnline.
        /// </summary>
        public void RefreshView()
        {
            UIManager.RefreshView();
        }

        public void RefreshView(bool checkOnline)
        {
            UIManager.RefreshView(checkOnline);
        }
        
        public void ResetLabels()
        {
        }

        public bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            return UIManager.RestoreApplication(mainForm, forceMaximize);
        }

        public void SavePamStates()               
        {
            UIManager.FrmMain.SavePamStates();
        }
        
        /// <summary>
        /// Runs the mismatch window and then, whatever the response, stores its DontShowAgain state
        /// in OptionManager.OptionExtension.DontShowMajorVersionMismatchPrompt; an unticked box
        /// therefore writes false and replaces an earlier choice.
        /// </summary>
        public void PromptVersionMismatchMessage()
        {
            using var msg = new DataSourceVersionMismatchMessageWindow();
            msg.Run();
            OptionManager.OptionExtension.DontShowMajorVersionMismatchPrompt = msg.DontShowAgain;
        }
        
        /// <summary>
        /// Builds the shared and private credential lists for the selection window and returns the
        /// chosen connection, or null unless the window answers Accept.
        /// </summary>
        public Connection SelectCredential(Connection[] credentialsList = null, Connection[] privateCredentialList = null, string groupName = null, bool hideSharedCredentials = false, bool hideUseMyPersonalCredentials = false, bool hideUseMyPrivilegedAccountCredentials = false, bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false, bool hidePrivateVault = false)
        {
            // Shared credentials are suppressed entirely, as null, when hideSharedCredentials is
            // set; otherwise the caller's list wins and null falls back to every credential entry
            // of the current UI engine. The same flag is also set on the window's
            // HideSharedCredentials property.
            var credentialsConnections = hideSharedCredentials ? null
                : credentialsList ?? EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;

            // The private list is null whenever PrivateConnectionManager reports no support, even
            // if the caller passed privateCredentialList; with support, a null argument falls back
            // to the private vault engine's credential entries.
            var privateCredentialsConnections = !PrivateConnectionManager.IsSupported() ? null
                : privateCredentialList ?? EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;

            using var secondWindow = new SelectCredentialWindow(credentialsConnections, privateCredentialsConnections,
                                                           groupName, hideUseMyPersonalCredentials,
                                                           hideUseSessionCredentials, hideUseDefaultCredentials,
                                                           hideCustom)
            {
                HideSharedCredentials = hideSharedCredentials
            };
            // This window signals a pick with Accept, not Ok; an Ok or any other code returns
            // null.
            if (secondWindow.Run() != (int)ResponseType.Accept)
            {
                return null;
            }

            return secondWindow.SelectedConnection;
        }
        
        /// <summary>
        /// Opens the add-connection window restricted to the Credentials type; Accept returns the
        /// chosen credential type and subtype, anything else a result with Canceled true.
        /// </summary>
        public ICredentialTypeResult SelectCredentialType()
        {
            using var secondWindow = new AddConnectionWindow
            {
                AddConnectionTypes = new[] { AddConnectionType.Credentials }
            };
            // SelectedConnection.Credentials is read without a null check, so the Accept branch
            // requires the window to hold a selection whenever it returns Accept.
            if (secondWindow.Run() == (int)ResponseType.Accept)
            {
                return new CredentialTypeResult
                {
                    Canceled = false,
                    CredentialType = secondWindow.SelectedConnection.Credentials.CredentialType,
                    ConnectionSubType = secondWindow.SelectedConnection.Credentials.ConnectionSubType
                };
            }
            return new CredentialTypeResult
            {
                Canceled = true
            };
        }

        /// <summary>
        /// Returns the selected account only on Ok and null for any other response.
        /// </summary>
        public PasswordManagerAccess.Dashlane.Account SelectDashlaneEntry(PasswordManagerAccess.Dashlane.Vault vault)
        {
            using var secondWindow = new SelectDashlaneEntryWindow(vault);
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return secondWindow.SelectedAccount;
            }
            return null;
        }

        /// <summary>
        /// Raises DataSourceManager.DataSourceSelectionPrompted before the window opens and returns
        /// the window's DataSource whatever Run returned, so a cancel is not signalled separately.
        /// </summary>
        public BaseConnectionDataSource SelectDataSource()
        {
            DataSourceManager.DataSourceSelectionPrompted = true;

            using var secondWindow = new SelectDataSourceWindow(EngineCurrencyManager.CurrentUIEngine, true, true);
            secondWindow.Run();

            // When the user chose offline, OfflineManager.GoOffline runs first and
            // StayDisconnected is computed afterwards, so it reads IsOffline as GoOffline left it:
            // StayDisconnected ends up true only if the data source is still not offline.
            if (secondWindow.DataSourceConnectionOffline)
            {
                OfflineManager.GoOffline(secondWindow.DataSource.Engine, false);
                DataSourceManager.StayDisconnected = !secondWindow.DataSource.IsOffline;
            }

            return secondWindow.DataSource;
        }
        
        /// <summary>
        /// Copies the device array into a new List for the window, then returns SelectedDevice
        /// without checking the response, so a dismissed window yields whatever SelectedDevice
        /// holds at that point.
        /// </summary>
        public Business.DuoDevice SelectDuoDevice(Business.DuoDevice[] duoDevices)
        {
            using var secondWindow = new DuoChooseDeviceWindow(new List<Business.DuoDevice>(duoDevices));
            secondWindow.Run();
            return secondWindow.SelectedDevice;
        }
        
        /// <summary>
        /// Any response other than Ok returns default(MfaMethod) instead of the window's
        /// CurrentMethod.
        /// </summary>
        public MfaMethod SelectBitwardenMfaMethod(MfaMethod[] availableMethods)
        {
            using var secondWindow = new BitwardenChooseTwoFactorMethodWindow(availableMethods);
            if (secondWindow.Run() != (int) ResponseType.Ok)
            {
                return default;
            }

            return secondWindow.CurrentMethod;
        }

        public Connection SelectSessionGlobal()
        {
            return UIManager.SelectSessionGlobal();
        }

        /// <summary>
        /// Returns the zero-based index of the clicked button in buttons;
        /// ShowDuplicateActionMessage, ShowSelectBackupCleanUpOption and ShowXYZCancelMessage map
        /// that index back to a meaning.
        /// </summary>
        public int ShowActionsMessage(Image image, string message, params string[] buttons)
        {
            return UIManager.ShowActionsMessage(image, message, buttons);
        }
        
        public int ShowActionsMessageWithInformativeText(Image image, string message, string informativeText, params string[] buttons)
        {
            return UIManager.ShowActionsMessageWithInformativeText(image, message, informativeText, buttons);
        }

        public DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            return UIManager.ShowCancellableWaitProgress(message, action, cancelAction);
        }

        /// <summary>
        /// Uses the data source's engine when one is given and the current UI engine otherwise. The
        /// response code is ignored: the window's GoogleDriveAuthenticationResult tuple supplies
        /// the refresh token as Item1 and the success flag as Item2, so Success is what tells the
        /// caller whether sign-in worked.
        /// </summary>
        public IGoogleDriveAuthenticationResult ShowGoogleDriveAuthentication(GoogleDriveConnectionDataSource dataSource = null)
        {
            using var secondWindow = new WaitingForGoogleDriveWindow(dataSource?.Engine ?? EngineCurrencyManager.CurrentUIEngine);
            secondWindow.Run();
            return new GoogleDriveAuthenticationResult
            {
                RefreshToken = secondWindow.GoogleDriveAuthenticationResult.Item1,
                Success = secondWindow.GoogleDriveAuthenticationResult.Item2,
            };
        }
        
        /// <summary>
        /// Returns the unseal key typed in the window on Ok; any other response returns Canceled
        /// true and a null Key.
        /// </summary>
        public IHashiCorpVaultUnsealResult ShowHashiCorpVaultUnseal(SealStatus sealStatus)
        {
            using var secondWindow = new HashiCorpVaultUnsealWindow(sealStatus);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new HashiCorpVaultUnsealResult
                {
                    Canceled = true,
                };
            }

            return new HashiCorpVaultUnsealResult
            {
                Key = secondWindow.Key,
            };
        }
        
        public (DialogResult, int) ShowGenericCommandLinkPrompt(Image icon, string message, params string[] buttons)
        {
            return UIManager.ShowGenericCommandLinkPrompt(icon, message, buttons);
        }
        
        public DialogResult ShowHelpYesNoMessage(string message, string helpUrl)
        {
            return UIManager.ShowHelpYesNoMessage(message, helpUrl);
        }

        public bool ShowMyAccountSettings(MyAccountSettingsType myAccountSettingsType, ConnectionEngine engine)
        {
            return UIManager.ShowMyAccountSettings(myAccountSettingsType, engine);
        }

        /// <summary>
        /// All login inputs go to the resolving window, which does its work while Run is active;
        /// Vault and Exception are returned from the window on every outcome, so even a Cancel
        /// carries whatever exception the window recorded.
        /// </summary>
        public (DialogResult, VaultOnline, Exception) ShowKeeperResolving(KeeperLoginType loginType, string protectionName, string encryptionKey, string username, string password, bool useAlternatePassword, Connection connection)
        {
            using var secondWindow = new KeeperResolvingWindow(loginType, protectionName, encryptionKey, username, password, useAlternatePassword, connection);
            var response = secondWindow.Run();

            // Ok and None keep their own meaning as OK and None; every other code becomes Cancel.
            DialogResult dialogResult = response switch
            {
                (int)ResponseType.Ok => DialogResult.OK,
                (int)ResponseType.None => DialogResult.None,
                _ => DialogResult.Cancel
            };

            return (dialogResult, secondWindow.Vault, secondWindow.Exception);
        }

        /// <summary>
        /// Opens the two-factor window with the channel list and the invalidCode flag, then returns
        /// one of three result shapes depending on the response.
        /// </summary>
        public IKeeperTwoFactorResult ShowWaitingForKeeperTwoFactor(bool invalidCode, ITwoFactorChannelInfo[] channels)
        {
            using var secondWindow = new KeeperTwoFactorWindow(channels, invalidCode);
            var response = secondWindow.Run();

            // Ok and Reject copy the same five window values and differ only in DialogResult, OK
            // versus Retry; any other code returns Cancel with an empty code, a null channel and
            // default duration and push action.
            return response switch
            {
                (int)ResponseType.Ok => new KeeperTwoFactorResult
                {
                    DialogResult = DialogResult.OK,
                    Code = secondWindow.Code,
                    Duration = secondWindow.Duration,
                    ChannelInfo = secondWindow.ChannelInfo,
                    PushAction = secondWindow.PushAction
                },
                (int)ResponseType.Reject => new KeeperTwoFactorResult
                {
                    DialogResult = DialogResult.Retry,
                    Code = secondWindow.Code,
                    Duration = secondWindow.Duration,
                    ChannelInfo = secondWindow.ChannelInfo,
                    PushAction = secondWindow.PushAction
                },
                _ => new KeeperTwoFactorResult
                    {
                        DialogResult = DialogResult.Cancel,
                        Code = string.Empty,
                        Duration = default,
                        ChannelInfo = null,
                        PushAction = default
                    }
            };
        }
        
        /// <summary>
        /// Any non-Ok response returns Canceled true with no account; on Ok the selected safe
        /// account is copied out before disposal.
        /// </summary>
        public ISelectBeyondTrustSafePasswordResult SelectBeyondTrustSafePassword(BeyondTrustPasswordSafeConsoleReader reader)
        {
            using var secondWindow = new SelectBeyondTrustSafePasswordWindow(reader);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new SelectedBeyondTrustSafePasswordResult
                {
                    Canceled = true,
                };
            }

            return new SelectedBeyondTrustSafePasswordResult
            {
                Canceled = false,
                Account = secondWindow.SelectedSafeAccount
            };
        }
        
        /// <summary>
        /// Lets a filtered window answer without being shown: zero matches shows an error and
        /// aborts the connection, exactly one match is returned directly, and two or more fall
        /// through to the interactive list.
        /// </summary>
        public EntrySummary SelectDpsEntry(RDMSConnectionDataSource datasource, Guid? repositoryId, Connection connection, ConnectionEngine engine = null)
        {
            using var secondWindow = new SelectDPSCredentialEntryWindow(datasource, repositoryId, connection, null, engine);
            if (secondWindow.IsFiltered)
            {
                // GetEntriesCount is consulted only when the window reports IsFiltered; for an
                // unfiltered window no count is computed and Run always opens.
                var count = secondWindow.GetEntriesCount();

                switch (count)
                {
                    case 0:
                        // The error is shown before the throw, and UserCancelConnectionException
                        // then propagates to the caller instead of a null return.
                        ShowErrorMessage(MsgResources.CannotFindAnyMatchingCredentials);
                        throw new UserCancelConnectionException();
                    case 1:
                        return secondWindow.GetFilteredEntry();
                }
            }

            // With two or more filtered matches, or no filter at all, the entry comes from the
            // window on Ok; any other response returns null.
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return secondWindow.SelectedEntry;
            }
            return null;
        }
        
        /// <summary>
        /// Supplies the current UI engine as UIManager's first argument; every other argument is
        /// forwarded in the same order.
        /// </summary>
        public string SelectGroup(string title, string group, Connection[] connections, bool showSessionGroupOnly, bool showCredentialGroupOnly, bool showCurrentGroupButton = true, ConnectionViewMode viewMode = ConnectionViewMode.Unknown)
        {
            return UIManager.SelectGroup(EngineCurrencyManager.CurrentUIEngine, title, group, connections, showSessionGroupOnly, showCredentialGroupOnly, showCurrentGroupButton, viewMode);
        }

        public string SelectHost(IWindow window = null)
        {
            return UIManager.SelectHost(window);
        }
        
        /// <summary>
        /// Forwards to SessionMenuManager with the current UI engine added in front; importer
        /// defaults to null.
        /// </summary>
        public void SelectImportSessionList(RDMImport rdmImport, CsvPasswordImporter importer = null)
        {
            SessionMenuManager.SelectImportSessionList(EngineCurrencyManager.CurrentUIEngine, rdmImport, importer);
        }

        public string SelectDaldevelHubBusinessUrl(string[] urls)
        {
            return UIManager.SelectDaldevelHubBusinessUrl(urls);
        }

        /// <summary>
        /// A non-Ok response returns only Canceled true; on Ok the entry ID and name are copied
        /// from the window before disposal.
        /// </summary>
        public ISelectPamEntry SelectPamEntry(BrokeringTreeItem pamCredentials, ConnectionEngine engine)
        {
            using var secondWindow = new SelectBRAROVANPamCredentialEntryWindow(pamCredentials, engine);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new SelectPamEntryResult
                {
                    Canceled = true
                };
            }
            return new SelectPamEntryResult
            {
                EntryID = secondWindow.EntryID,
                EntryName = secondWindow.EntryName
            };
        }

        /// <summary>
        /// Opens the window on the credential's PasswordSafeDatabase. Cancel returns a browse
        /// result built with false, and Ok one built with true plus the chosen uuid and name.
        /// </summary>
        public ISelectPasswordSafeEntryResult SelectPasswordSafeEntry(CredentialsConnection credentialsConnection)
        {
            using var secondWindow = new SelectPasswordSafeEntryWindow(credentialsConnection.PasswordSafeDatabase);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                secondWindow.Dispose();
                return new SelectPasswordSafeEntryResult
                {
                    Canceled = true,
                    CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(false)
                };
            }

            // The reader, uuid and name are copied into locals before the explicit Dispose; the
            // reader object is kept past that point and asked for the password and user name of
            // that uuid while the result is built.
            var passwordList = secondWindow.PasswordSafeReader;
            var uuid = secondWindow.PasswordSafeUuid;
            var name = secondWindow.PasswordSafeName;
            secondWindow.Dispose();

            return new SelectPasswordSafeEntryResult
            {
                Canceled = false,
                Password = passwordList.GetPassword(uuid),
                Username = passwordList.GetUserName(uuid),
                CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(true, uuid, name)
            };
        }

        public string SelectVariable(SelectVariableParameter parameter)
        {
            return UIManager.SelectVariable(parameter);
        }

        /// <summary>
        /// Only a ConnectionTreeView source is handled: when UIManager's current tree source is any
        /// other type, or null, the as-cast yields null and the call does nothing.
        /// </summary>
        public void SetCurrentConnectionTreeLabel(string label, bool clearTree)
        {
            (UIManager.CurrentTreeConnectionSource as ConnectionTreeView)?.LoadEmptyTree(label, clearTree);
        }

        /// <summary>
        /// Shows three buttons in the order MoveToNextRange, UploadToCloud, Cancel, and the first
        /// tuple item is true only for a cancel. Index 1 returns (false, UploadToCloud); index 2 or
        /// any other value returns (true, MoveToNextRange).
        /// </summary>
        public (bool, BackupCleanUpOptions) ShowSelectBackupCleanUpOption()
        {
            switch (ShowActionsMessage(ImageResources.RibbonRDMOBackupExecuteLarge, UIResources.lblBackupHistoryEncryption, new []{ LocalizationManager.GetEnumText(BackupCleanUpOptions.MoveToNextRange), LocalizationManager.GetEnumText(BackupCleanUpOptions.UploadToCloud), UIResources.lblCancel}))
            {
                case 0:
                    return (false, BackupCleanUpOptions.MoveToNextRange);
                case 1:
                    return (false, BackupCleanUpOptions.UploadToCloud);
                default:
                    return (true, BackupCleanUpOptions.MoveToNextRange);
            }
        }
        
        /// <summary>
        /// Ok copies the selected account; any other response returns Canceled true with a null
        /// account.
        /// </summary>
        public ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry()
        {
            using var secondWindow = new SelectBitwardenEntryWindow();
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return new SelectedBitWardenEntry
                {
                    SelectedAccount = secondWindow.SelectedAccount,
                    Canceled = false
                };
            }
            return new SelectedBitWardenEntry
            {
                SelectedAccount = null,
                Canceled = true
            };
        }

        public ISelectHashiCorpVaultEntryResult ShowSelectHashiCorpVaultEntry(HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, string token, string mountPoint)
        {
            return UIManager.ShowSelectHashiCorpVaultEntry(authenticationMethod, server, vaultNamespace, username, password, token, mountPoint);
        }

        /// <summary>
        /// The window receives the API key and host; Ok returns its SelectedAccount as
        /// ITPortalCredential, and anything else Canceled true with a null credential.
        /// </summary>
        public ISelectITPortalEntryResult ShowSelectITPortalEntry(string apiKey, string host)
        {
            using var secondWindow = new SelectITPortalEntryWindow(apiKey, host);
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return new SelectITPortalEntryResult
                {
                    Canceled = false,
                    ITPortalCredential = secondWindow.SelectedAccount
                };
            }
            return new SelectITPortalEntryResult
            {
                Canceled = true,
                ITPortalCredential = null
            };
        }
        
        /// <summary>
        /// Only displays the CanEditResult; the response is discarded and nothing is returned.
        /// </summary>
        public void ShowCanEditResult(CanEditResult canEditResult)
        {
            using var resultsWindow = new CanEditResultWindow(canEditResult);
            resultsWindow.Run();
        }

        public bool ShowChangePassword(SecuritySubDataSource securitySubDataSource, UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
        {
            return UIManager.ShowChangePassword(securitySubDataSource, user, isCustomUser, canCancel);
        }

        /// <summary>
        /// The single-argument overload passes a null chain to the same UIManager call the
        /// two-argument overload uses.
        /// </summary>
        public DialogResult ShowCertificatePrompt(X509Certificate2 certificate)
        {
            return UIManager.ShowCertificatePrompt(certificate, null);
        }
        
        public DialogResult ShowCertificatePrompt(X509Certificate2 certificate, X509Chain chain)
        {
            return UIManager.ShowCertificatePrompt(certificate, chain);
        }
        
        /// <summary>
        /// Only Ok maps to DialogResult.OK; every other response code maps to Cancel.
        /// </summary>
        public DialogResult ShowCompareView(string html)
        {
            using var secondWindow = new CompareWindow(html);
            if (secondWindow.Run() == (int) ResponseType.Ok)
            {
                return DialogResult.OK;
            }
            return DialogResult.Cancel;
        }
        
        public bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question)
        {
            return UIManager.ShowConfirmationMessage(message, defaultYesButton, messageBoxIcon);
        }
        
        /// <summary>
        /// Falls back to the data source engine's current data source when none is given, and seeds
        /// the window with that data source's saved TwoFactorInfo from its user settings.
        /// </summary>
        public ITwoFactorConfigurationResult ShowTwoFactorConfiguration(TwoFactorAuthenticationType twoFactorAuthenticationType = TwoFactorAuthenticationType.None, BaseConnectionDataSource dataSource = null)
        {
            var selectedDataSource = dataSource ?? EngineCurrencyManager.DataSourceEngine.DataSource;
            using var secondWindow = new TwoFactorConfigurationWindow(selectedDataSource, selectedDataSource.Context.UserSettings.TwoFactorInfo);
            
            // For this window success is the Close response, not Ok: Close returns the window's
            // Info with Canceled false, and every other response returns Canceled true with a null
            // Info.
            if (secondWindow.Run() == (int)ResponseType.Close)
            {
                return new TwoFactorConfigurationResult
                {
                    Canceled = false,
                    Info = secondWindow.Info
                };
            }
            
            return new TwoFactorConfigurationResult
            {
                Canceled = true
            };
        }

        /// <summary>
        /// Reorders arguments for UIManager, which takes the engine first; the remaining values
        /// keep their order.
        /// </summary>
        public bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session, ConnectionEngine engine)
        {
            return UIManager.ShowConnectionAlreadyOpenedConfirmation(engine, connection, userName, databaseUsername, connectionUser, computerName, openedSince, comment, session);
        }
        
        /// <summary>
        /// Only the concrete ConnectionEditorParameters type can be edited: any other
        /// IConnectionEditorParameters implementation returns Edited false without opening the
        /// editor. Edited is true only when ActionManager reports DialogResult.OK.
        /// </summary>
        public IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters connectionEditorParameters)
        {
            if (connectionEditorParameters is not ConnectionEditorParameters connectionEditorParams)
            {
                return new ConnectionEditorResult { Edited = false }; 
            }
            return new ConnectionEditorResult {Edited = ActionManager.ShowConnectionEditor(connectionEditorParams) == DialogResult.OK};

        }

        public (string, string) ShowConnectionLogCloseConnectionCommentView(string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired)
        {
            return UIManager.ShowConnectionLogCloseConnectionCommentView(connectionName, startDate, logTicketNumber, commentIsRequired, ticketNumberIsRequired);
        }
        public void ShowConnectionLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            UIManager.ShowConnectionLogClosePrompt(connectionLog);
        }
        
        /// <summary>
        /// Shows the log row in its own window; the response is discarded and nothing is returned.
        /// </summary>
        public void ShowConnectionLogEntryView(ConnectionLogEntity connectionLogRow)
        {
            using var logWindow = new ConnectionLogEntryWindow(connectionLogRow);
            logWindow.Run();
        }
        public ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment = false, string comment = null, string ticketNumber = null)
        {
            return UIManager.ShowConnectionLogOpenConnectionCommentView(connectionName, commentIsRequired, ticketNumberIsRequired, isOpenCredentialComment, comment, ticketNumber);
        }

        public void ShowConnectionLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            UIManager.ShowConnectionLogOpenPrompt(connectionLog);
        }

        /// <summary>
        /// Returns true only for Ok; the approval type and connection only shape what the window is
        /// built with.
        /// </summary>
        public bool ShowConnectionApprovalConfirmationPrompt(ConnectionApprovalConfirmationType approvalType,
            Connection currentConnection)
        {
            using var secondWindow = new ConnectionApprovalConfirmationPromptWindow(approvalType, currentConnection);
            return secondWindow.Run() == (int)ResponseType.Ok;
        }

        /// <summary>
        /// Returns the window's ConnectionOverride on Ok and null otherwise;
        /// ShowDataEntryOverrideView and ShowGroupOverrideView follow the same pattern without the
        /// PAM flag.
        /// </summary>
        public BaseConnectionOverride ShowConnectionOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode, bool supportPAMCredentials)
        {
            using var secondWindow = new ConnectionOverrideSettingsWindow(connectionOverride, currentConnection, connectionOverrideMode, supportPAMCredentials);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }
            return secondWindow.ConnectionOverride;
        }

        /// <summary>
        /// Ok returns the message edited in the window; anything else returns Canceled true and a
        /// null Message.
        /// </summary>
        public IStatusMessageResult ShowConnectionStatusMessage(Connection connection, string message)
        {
            using var secondWindow = new ConnectionStatusMessageWindow(connection, message);

            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new StatusMessageResult
                {
                    Canceled = true
                };
            }

            return new StatusMessageResult
            {
                Canceled = false,
                Message = secondWindow.Message
            };
        }
        
        /// <summary>
        /// Starts from an empty SAML response, an empty token and an empty cookie collection, runs
        /// the login view inside ThreadManager.Invoke, and copies the view's outputs into those
        /// locals.
        /// </summary>
        public (string, string, CookieCollection) ShowCyberArkSSOLogin(string idpSignInURL)
        {
            var samlResponse = string.Empty;
            var accessToken = string.Empty;
            var cookies = new CookieCollection();
            using (var cyberArkSSOLoginWindow = new CyberArkSSOLoginView(idpSignInURL))
            {
                // The locals are read right after ThreadManager.Invoke returns, so the tuple
                // reflects the view only when Invoke has run the delegate to completion by then;
                // otherwise the initial empty values come back.
                ThreadManager.Invoke(() =>
                {
                    // A non-Ok response returns an empty SAML response and no token, without
                    // reading the view; the caller takes the empty response as a user cancel.
                    if (cyberArkSSOLoginWindow.Run() != (int)ResponseType.Ok)
                    {
                        samlResponse = string.Empty;
                        accessToken = null;
                        return;
                    }
                    samlResponse = cyberArkSSOLoginWindow.SAMLResponse;
                    cookies = cyberArkSSOLoginWindow.Cookies;
                    accessToken = cyberArkSSOLoginWindow.AccessToken;
                });
                // The return sits inside the using block, so the view is disposed only after the
                // tuple has been built from its values.
                return (samlResponse, accessToken, cookies);
            }
        }

        /// <summary>
        /// Ok returns both the chosen host string and the chosen connection; a cancel returns an
        /// empty host string rather than null, with SelectedConnection left null.
        /// </summary>
        public ICyberArkHostResult ShowCyberArkSelectHost(Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
        {
            using var secondWindow = new SelectCyberArkHostWindow(connections, remoteMachines, accessRestrictedToRemoteMachines);
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return new CyberArkHost
                {
                    Canceled = false,
                    SelectedHost = secondWindow.SelectedHost,
                    SelectedConnection = secondWindow.SelectedConnection
                };
            }
            return new CyberArkHost
            {
                Canceled = true,
                SelectedHost = string.Empty
            };
        }

        /// <summary>
        /// Three outcomes: Ok returns the token and the remember-me choice, Reject returns only
        /// Retry true, and every other response returns Canceled true.
        /// </summary>
        public IDashlaneLoginResult ShowDashlaneTwoFactorLogin(DashlanePasscodeType passcodeType)
        {
            using var secondWindow = new DashlaneValidationCodeWindow(passcodeType);
            var response = (ResponseType)secondWindow.Run();
            if (response == ResponseType.Ok)
            {
                return new DashlaneLoginResult
                {
                    Result = secondWindow.Token,
                    Remember = secondWindow.RememberMe
                };
            }
            if (response == ResponseType.Reject)
            {
                return new DashlaneLoginResult
                {
                    Retry = true
                };
            }
            return new DashlaneLoginResult
            {
                Canceled = true
            };
        }

        public BaseConnectionOverride ShowDataEntryOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            using var secondWindow = new DataEntryOverrideSettingsWindow(connectionOverride, currentConnection, connectionOverrideMode);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }
            return secondWindow.ConnectionOverride;
        }
        
        /// <summary>
        /// Both diagnose methods set the data source, and for SQLite the cache flag, through
        /// property initializers, then run the window and discard its response.
        /// </summary>
        public void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource)
        {
            using var mcdfOfflineCacheWindow = new DiagnoseMCDFOfflineCacheWindow { DataSource = dataSource };
            mcdfOfflineCacheWindow.Run();
        }
        
        public void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool cache)
        {
            using var sqliteOfflineCacheWindow = new DiagnoseSQLiteOfflineCacheWindow { DataSource = dataSource, Cache = cache };
            sqliteOfflineCacheWindow.Run();
        }
        
        /// <summary>
        /// Yes and Ok are separate outcomes: Yes returns DialogResult.Yes with an empty code, Ok
        /// returns DialogResult.OK with the window's Code, and anything else returns Cancel with an
        /// empty code.
        /// </summary>
        public IDropboxWaitingResult ShowWaitingForDropBox(PKCEOAuthFlow oAuthFlow, bool redirect)
        {
            using var secondWindow = new WaitingForDropboxWindow(oAuthFlow, redirect);
            var response = secondWindow.Run();
            if (response == (int)ResponseType.Yes) 
            {
                return new SelectWaitingDropboxResult
                {
                    Result = DialogResult.Yes,
                    Code = string.Empty
                };
            }
            
            if (response == (int)ResponseType.Ok)
            {
                return new SelectWaitingDropboxResult
                {
                    Result = DialogResult.OK,
                    Code = secondWindow.Code
                };
            }

            return new SelectWaitingDropboxResult
            {
                Result = DialogResult.Cancel,
                Code = string.Empty
            };

        }
        
        /// <summary>
        /// Ok maps to OK and every other response code to Cancel.
        /// </summary>
        public DialogResult ShowWaitingForLucid()
        {
            using var secondWindow = new WaitingForLucidWindow();
            return secondWindow.Run() == (int)ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel;
        }
        
        /// <summary>
        /// A non-Ok response returns Canceled true and IsAllowed false with no login info; on Ok,
        /// IsAllowed, the login info and the passcode come from the window, so Canceled false does
        /// not by itself mean access was allowed.
        /// </summary>
        public IDuoAuthenticationResult ShowDuoAuthenticationLogin(Business.DuoDevice device, string accountName, Func<DuoCapability, string, string, CancellationToken?, RDMSLoginInfo> getDuoAuthenticationChoice = null)
        {
            using var secondWindow = new DuoAuthenticationWindow(device) { AccountName = accountName };
            
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new DuoAuthenticationResult
                {
                    Canceled = true,
                    IsAllowed = false
                };
            }
            
            return new DuoAuthenticationResult
            {
                Canceled = false,
                IsAllowed = secondWindow.IsAllowed,
                LoginInfo = secondWindow.RDMSLoginInfo,
                Passcode = secondWindow.Passcode
            };
        }
        
        /// <summary>
        /// Runs the OAuth login on a worker task while the modal waiting view runs on the calling
        /// thread, and returns true only when the login produced tokens. The task closes the view
        /// with Ok on success; a Cancel or DeleteEvent from the view cancels the token and flags
        /// the web client. Any exception escaping the task surfaces through task.Result, is logged
        /// by the outer catch and turns into false, and refreshToken is replaced only on success.
        /// </summary>
        public bool ShowBRAROVANOauthAuthentication(RDMSWebClient webClient, ref string refreshToken, string loginHint = null,
            bool isWindowsAuth = false)
        {
            // source cancels both the Task.Run start and the LoginOAuth call; userCancel is
            // written on the calling thread after Run returns and read by the task's catch blocks
            // to choose between rethrowing and swallowing.
            var source = new CancellationTokenSource();
            // A ref parameter cannot be captured by a lambda, so the incoming refresh token is
            // copied into oldRefreshToken for the task to send.
            var oldRefreshToken = refreshToken;
            var userCancel = false;
            BRAROVANAuthenticationWaitingView brarovanWaitingView = new BRAROVANAuthenticationWaitingView();
            try
            {
                var task = Task.Run<(bool, string)>(async () =>
                {
                    try
                    {
                        // The existing refresh token is sent with null access and identity tokens,
                        // together with the login hint and the Windows-auth flag.
                        var tokens = await webClient.LoginOAuth(source.Token, 3, new OAuthTokens
                        {
                            AccessToken = null,
                            IdentityToken = null,
                            RefreshToken = oldRefreshToken
                        },
                            loginHint, isWindowsAuth);

                        // When the user has already cancelled, Run has already returned, so no Ok
                        // response is posted; otherwise BeginInvoke queues Respond(Ok) and Hide so
                        // that Run on the calling thread returns.
                        if (!source.IsCancellationRequested)
                        {
                            ThreadManager.BeginInvoke((Action)(() =>
                            {
                                brarovanWaitingView.Respond(ResponseType.Ok);
                                brarovanWaitingView.Hide();
                            }));
                        }

                        // A null token set gives (false, null); otherwise the new refresh token
                        // travels back as the second item.
                        return (tokens != null, tokens?.RefreshToken);
                    }
                    catch (OAuthAuthenticationException e)
                    {
                        // Before a user cancel this exception is rethrown and ends as false
                        // through task.Result and the outer catch; after a cancel it is shown in
                        // the view, logged at debug level and turned into (false, null).
                        if (!userCancel)
                        {
                            throw;
                        }

                        ThreadManager.BeginInvoke((Action)(() => { brarovanWaitingView.ProcessError(e.Message); }));
                        BusinessManager.LogService.LogDebug(e);
                        return (false, null);
                    }
                    catch (TaskCanceledException)
                    {
                        // A cancelled call becomes UserCancelConnectionException; it reaches this
                        // method only as an AggregateException from task.Result, which the outer
                        // catch logs and turns into false.
                        throw new UserCancelConnectionException();
                    }
                    catch (InvalidCredentialException e)
                    {
                        // A credential failure is reported in the view through the blocking
                        // ThreadManager.Invoke, not BeginInvoke, and the task ends with (false,
                        // null) without rethrowing.
                        ThreadManager.Invoke((Action)(() => { brarovanWaitingView.ProcessError(e.Message); }));
                        BusinessManager.LogService.LogDebug(e);
                        return (false, null);
                    }
                    catch (Exception e)
                    {
                        // Other failures follow the same rule as OAuthAuthenticationException:
                        // rethrown unless the user cancelled, in which case the view's Cancel is
                        // queued and the error logged.
                        if (!userCancel)
                        {
                            throw;
                        }

                        ThreadManager.BeginInvoke((Action)brarovanWaitingView.Cancel);
                        BusinessManager.LogService.LogError(e);
                        return (false, null);
                    }
                }, source.Token);
                // Blocks the calling thread in the view's modal loop until the view returns a
                // response, either from the task's posted Ok or from the user.
                var response = (ResponseType)brarovanWaitingView.Run();

                // Only Cancel and DeleteEvent count as a user cancel; the flag, the token
                // cancellation and webClient.UserCanceled are all set before waiting on
                // task.Result.
                if (response == ResponseType.Cancel || response == ResponseType.DeleteEvent)
                {
                    userCancel = true;
                    source.Cancel();
                    webClient.UserCanceled = true;
                }

                // task.Result blocks until the login finishes even after a cancel, so the method
                // returns only once the worker is done; a faulted task rethrows here as
                // AggregateException.
                var authentication = task.Result;
                if (authentication.Item1)
                {
                    refreshToken = authentication.Item2;
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                BusinessManager.LogService.LogError(e);
                return false;
            }
            finally
            {
                // The view is disposed in finally on every path, after task.Result has returned or
                // thrown.
                brarovanWaitingView.Dispose();
            }
        }

        /// <summary>
        /// Buttons and their actions are built in one list so the clicked index maps straight back
        /// to an action. Without addAllOptions the order is Cancel, Ignore, Add, Overwrite, so
        /// index 3 gives Overwrite; with it the order is Cancel, Ignore, Add, AddAll, Overwrite,
        /// OverwriteAll, so the same index gives AddAll.
        /// </summary>
        public DuplicateAction ShowDuplicateActionMessage(string message, bool addAllOptions)
        {
            var optionsToButton = new List<Tuple<string, DuplicateAction>>();
            optionsToButton.Add(new (UIResources.lblCancel, DuplicateAction.Cancel));
            optionsToButton.Add(new (UIResources.butIgnore, DuplicateAction.Ignore));
            optionsToButton.Add(new (UIResources.lblAdd, DuplicateAction.Add));

            if (addAllOptions)
            {
                optionsToButton.Add(new (UIResources.butAddAll, DuplicateAction.AddAll));
            }
            
            optionsToButton.Add(new (UIResources.lblOverwrite, DuplicateAction.Overwrite));

            if (addAllOptions)
            {
                optionsToButton.Add(new (UIResources.lblOverwriteAll, DuplicateAction.OverwriteAll));
            }

            var clickedIndex = ShowActionsMessage(ImageResources.RibbonInformationLarge, message, optionsToButton.Select(option => option.Item1).ToArray());
            // The index is used unchecked, so ShowActionsMessage must return a value inside the
            // list; any other value makes the List indexer throw ArgumentOutOfRangeException.
            return optionsToButton[clickedIndex].Item2;
        }
        
        public IConnectionLogResult ShowEditConnectionLogCloseConnectionCommentView(ConnectionLogEntity connectionLog)
        {
            return UIManager.ShowEditConnectionLogCloseConnectionComment(connectionLog);
        }
        
        /// <summary>
        /// A null log returns Canceled true without opening any window.
        /// </summary>
        public IConnectionLogResult ShowEditConnectionLogNote(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
            {
                return new ConnectionLogResult
                {
                    Canceled = true
                };
            }
            // The note window opens pre-filled with the log's current Comment; Ok returns the
            // edited text as Message, and the log entity itself is not modified here.
            using var secondWindow = new ConnectionLogNoteWindow(false) { Message = connectionLog.Comment };
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new ConnectionLogResult
                {
                    Canceled = true
                };
            }
            return new ConnectionLogResult
            {
                Canceled = false,
                Message = secondWindow.Message
            };
        }
        
        public IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(ConnectionLogEntity connectionLog)
        {
            return UIManager.ShowEditConnectionLogOpenConnectionComment(connectionLog);
        }

        public void ShowEmbeddedPing(string address, int port, int pingTimeout, bool pingUntilClosed, PingMode pingMode, Connection connection)
        {
        }
        
        public bool ShowErrorDetailMessage(Exception exception)
        {
            return UIManager.ShowErrorDetailMessage(exception);
        }

        /// <summary>
        /// Every ShowErrorMessage overload reaches UIManager.ShowErrorMessage; the overload taking
        /// only a message and a window passes null as the informative text.
        /// </summary>
        public bool ShowErrorMessage(string message, string informativeText, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message, informativeText);
        }

        public bool ShowErrorMessage(string message, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message);
        }

        public bool ShowErrorMessage(string message, IWindow inWindow, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message, null, inWindow);
        }

        public bool ShowErrorMessage(string message, string informativeText, IWindow inWindow, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message, informativeText, inWindow);
        }

        public bool ShowExpiredSubscriptionMessage()
        {
            return UIManager.ShowExpiredSubscriptionMessage();
        }

        public void ShowModuleNotLicensed(Business.ProductLicense.ProductTypes productType, ConnectionEngine engine)
        {
            UIManager.ShowModuleNotLicensed(productType, engine);
            
        }

        public bool ShowFeatureNotSupported()
        {
            return UIManager.ShowFeatureNotSupported();
        }

        public bool ShowFeatureNotSupported(string message)
        {
            return UIManager.ShowFeatureNotSupported(message);
        }

        public bool ShowFeatureNotSupported(string message, bool downloadPreviousVersion)
        {
            return UIManager.ShowFeatureNotSupported(message);
        }

        /// <summary>
        /// The params array arrives empty, not null, when the caller passes no exclusions, and is
        /// forwarded as is.
        /// </summary>
        public FileExistsResult ShowFileExists(string filename, params FileExistsResult[] exclude)
        {
            return UIManager.ShowFileExists(filename, exclude);
        }

        /// <summary>
        /// Ok returns OK with the token the SSO view collected; any other response returns Cancel
        /// and an empty string.
        /// </summary>
        public (DialogResult, string) ShowKeeperSSOLogin(string actionInfoSsoLoginUrl)
        {
            using var ssoLoginView = new KeeperSSOLoginView(actionInfoSsoLoginUrl);
            if (ssoLoginView.Run() != (int)ResponseType.Ok)
            {
                return (DialogResult.Cancel, string.Empty);
            }

            return (DialogResult.OK, ssoLoginView.Token);
        }

        public ISharePasswordResult ShowGoogleAuthenticatorLogin(string account)
        {
            return UIManager.ShowGoogleAuthenticatorLogin(account);
        }

        public BaseConnectionOverride ShowGroupOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            using var secondWindow = new ConnectionGroupOverrideSettingsWindow(connectionOverride, currentConnection, connectionOverrideMode);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }
            return secondWindow.ConnectionOverride;
        }

        public IHubOfflinePasswordResult ShowHubOfflinePassword(EncryptionContext lucidEncryptionContext)
        {
            return UIManager.ShowHubOfflinePassword(lucidEncryptionContext);
        }

        /// <summary>
        /// Ok returns the passphrase typed for the account; anything else returns Canceled true and
        /// a null Passphrase.
        /// </summary>
        public ISharePasswordResult ShowLastPassLogin(string accountName)
        {
            using var secondWindow = new LastPassPassphraseWindow(accountName);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new SharePasswordResult
                {
                    Canceled = true
                };
            }
            return new SharePasswordResult
            {
                Canceled = false,
                Passphrase = secondWindow.Passphrase
            };
        }
        
        /// <summary>
        /// Only Cancel counts as a cancel here: Ok or any other response code returns the
        /// validation code and remember-device choice with Canceled false.
        /// </summary>
        public IPasscodeResult ShowPasswordManagementTwoFactorLogin(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible = true)
        {
            using var secondWindow = new PasswordManagementTwoFactorLoginWindow(mode, rememberMeVisible);
            if (secondWindow.Run() == (int)ResponseType.Cancel)
            {
                return new PasscodeResult
                {
                    Canceled = true
                };
            }
            return new PasscodeResult
            {
                Canceled = false,
                Result = secondWindow.ValidationCode,
                Remember = secondWindow.RememberDevice
            };
        }
        
        public string ShowLoginPassword(string title = null, Image icon = null, string passwordLabel = null, string host = null, bool isHideResponse = true, bool isMasterPassword = false, bool silentOnStartup = false, bool promptForSecurityToken = false, bool enableDontAskAgain = false)
        {
            return UIManager.ShowLoginPassword(title, icon, passwordLabel, host, isHideResponse);
        }
        
        public (DialogResult, string[]) ShowPromptCmdParameter(CustomParameters customParameters)
        {
            return UIManager.ShowPromptCmdParameter(customParameters);
        }

        /// <summary>
        /// Cancel returns (Cancel, null); on Ok a new SoftwareContactItem is filled from the
        /// window's contact ID, name, license and description.
        /// </summary>
        public (DialogResult, SoftwareContactItem) ShowAssignLicense(string[] globalLicense, string id = "", string name = "", string license = "", string description = "")
        {
            using var secondWindow = new AssignLicenseWindow(globalLicense, id, name, license, description);
            if (secondWindow.Run() != (int) ResponseType.Ok)
            {
                return (DialogResult.Cancel, null);
            }

            return (DialogResult.OK, new SoftwareContactItem { ContactID = secondWindow.ContactID, Name = secondWindow.ContactName, License = secondWindow.ContactLicense, Description = secondWindow.Description });
        }

        public IDontAskAgainYesNoQuestionResult ShowDontAskAgainYesNoQuestion(string title, Image icon, string message)
        {
            // Title and icon are not forwarded. No (or closing the question) is reported as cancelled.
            var (dontAskAgain, dialogResult) = UIManager.ShowDontAskAgainYesNoQuestion(message);
            return new DontAskYesNoQuestionResult
            {
                DontAskAgain = dontAskAgain,
                Cancel = dialogResult == DialogResult.No
            };
        }

        public void ShowMigrateDODtoHubPersonnal(DaldevelOnlineDriveConnectionDataSource source)
        {
            using var secondWindow = new MigrateDODToHubPersonalWindow(source);
            secondWindow.Run();
        }

        public string ShowLoginUsername(string title = null, Image icon = null)
        {
            return UIManager.ShowLoginUsername(title, icon);
        }

        public IUserLoginResult ShowLoginUsernamePassword(string username = null, string password = null, string title = null, Image icon = null, bool hideClearButton = true, bool validate = false)
        {
            return UIManager.ShowLoginUsernamePassword(username, password, title, icon, hideClearButton, validate);
        }
        
        public ILogOpenConnectionComment ShowLogOpenConnectionComment(string connectionName, bool isRequired, bool isRequiredTicket, bool isOpenCredentialComment = false)
        {
            return UIManager.ShowLogOpenConnectionComment(connectionName, isRequired, isRequiredTicket, isOpenCredentialComment);
        }

        public void ShowMessage(string message) 
        {
            UIManager.ShowMessage(message);
        }
        
        /// <summary>
        /// Only Cancel counts as a cancel; any other code returns the folder chosen in the window,
        /// and Images stays null in this overload.
        /// </summary>
        public ISelectedImagesToMigrateResult ShowMigrateVaultCustomImages()
        {
            using var secondWindow = new MigrateCustomImagesWindow();
            if (secondWindow.Run() == (int)ResponseType.Cancel)
            {
                return new SelectedImagesToMigrateResult
                {
                    Canceled = true
                };
            }

            return new SelectedImagesToMigrateResult
            {
                Canceled = false,
                Folder = secondWindow.SelectedGroup
            };
        }

        /// <summary>
        /// Same Cancel-only rule as ShowMigrateVaultCustomImages, but the window starts from the
        /// given images and the result also carries the window's CurrentImages list.
        /// </summary>
        public ISelectedImagesToMigrateResult ShowMigrateCertainCustomImages(IReadOnlyCollection<byte[]> imageList)
        {
            using var secondWindow = new MigrateCustomImagesWindow(imageList);
            if (secondWindow.Run() == (int)ResponseType.Cancel)
            {
                return new SelectedImagesToMigrateResult
                {
                    Canceled = true
                };
            }

            return new SelectedImagesToMigrateResult
            {
                Canceled = false,
                Images = secondWindow.CurrentImages,
                Folder = secondWindow.SelectedGroup
            };
        }

        /// <summary>
        /// Passes the raw Run code through as an int rather than a DialogResult, together with the
        /// apply-to-all choice, so callers compare it against Gtk.ResponseType values themselves.
        /// </summary>
        public ISelectedDuplicateImageResult ShowMigrateDuplicateCustomImages(Image image, string destinationFolder)
        {
            using var secondWindow = new MigrateCustomImageDuplicateWindow(image, destinationFolder);
            var result = secondWindow.Run();
            return new SelectedDuplicateImageResult
            {
                Result = result,
                ApplyToAllDuplicates = secondWindow.ApplyToAllDuplicates
            };
        }

        /// <summary>
        /// Only Cancel counts as a cancel. Otherwise the owner IDs are turned from Guids into
        /// strings with ToString, in the window's order, next to the owner names.
        /// </summary>
        public IOffboardingResult ShowOffBoardingPrompt(UserEntity userEntity, bool isOffboardingSupported)
        {
            using var secondWindow = new OffboardingWindow(userEntity, isOffboardingSupported);
            if (secondWindow.Run() == (int)ResponseType.Cancel)
            {
                return new OffBoardingResult
                {
                    Canceled = true
                };
            }

            return new OffBoardingResult
            {
                Canceled = false,
                TransferVault = secondWindow.TransferUserVault,
                VaultName = secondWindow.VaultName,
                VaultOwnerID = secondWindow.VaultOwnerUsersAndRolesIDs.Select(guid => guid.ToString()).ToList(),
                VaultOwnerName = secondWindow.VaultOwnerUsersAndRoles
            };
        }

        public bool ShowOKCancelConfirmationMessage(string message)
        {
            return UIManager.ShowOkCancelConfirmationMessage(message);
        }

        public DialogResult ShowOKCancelWarningMessage(string message)
        {
            return UIManager.ShowOkCancelWarningMessage(message);
        }

        public ISharePasswordResult ShowOnePasswordLogin(string database)
        {
            return UIManager.ShowOnePasswordLogin(database);
        }

        public void ShowOpenPanel(string[] extensions, bool mutipleSelection, Action<string[]> action, bool asynchronous = true, bool resolveAliases = true)
        {
            UIManager.ShowOpenPanel(extensions, mutipleSelection, action);
        }

        /// <summary>
        /// Synchronous wrapper over the callback overload: it starts with an empty array and lets
        /// the callback overwrite it, so the selection is returned only if UIManager.ShowOpenPanel
        /// invokes the callback before returning; otherwise the result is the empty array.
        /// </summary>
        public string[] ShowOpenPanel(string[] extensions, bool multipleSelection, bool resolveAlias = true)
        {
            string[] files = Array.Empty<string>();
            ShowOpenPanel(extensions, multipleSelection, (strings => files = strings));
            return files;
        }

        /// <summary>
        /// A non-Ok response returns an empty string rather than null; on Ok the passphrase is
        /// copied before the explicit Dispose.
        /// </summary>
        public string ShowPassPortalOrganizationPassphrase()
        {
            using var secondWindow = new PassPortalOrganizationPassphraseWindow();
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return string.Empty;
            }
            var code = secondWindow.Passphrase;
            secondWindow.Dispose();
            return code;
        }

        /// <summary>
        /// A null connection returns without showing anything. The password-viewed message is
        /// looked up through ConnectionManager before the window opens and handed to it.
        /// </summary>
        public void ShowPasswordHistory(Connection connection, bool isEdit = false)
        {
            if (connection == null)
            {
                return;
            }
            var messagePasswordViewed = ConnectionManager.GetMessagePasswordViewed(connection);
            using var passwordHistoryWindow = new PasswordHistoryWindow(connection, messagePasswordViewed, isEdit);
            passwordHistoryWindow.Run();
        }
        
        /// <summary>
        /// The settings window opens in PleasantPasswordServer mode, and its CredentialsConnection
        /// is set after construction and before Run, to null when connection is null. Returns true
        /// only for Ok.
        /// </summary>
        public bool ShowPleasantPasswordServerMyAccountSettings(Connection connection, ConnectionEngine engine)
        {
            using var myAccountSettingWindow = new MyAccountSettingWindow(MyAccountSettingsType.PleasantPasswordServer, engine);
            myAccountSettingWindow.CredentialsConnection = connection?.Credentials;
            return myAccountSettingWindow.Run() == (int)ResponseType.Ok;
        }
        
        /// <summary>
        /// Returns the window's PMProToken on Ok and null otherwise; the token list, current token
        /// and flags only seed the editor.
        /// </summary>
        public PMProToken ShowPMProAccountEditor(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false)
        {
            using var secondWindow = new PMProAccountEditorWindow(tokens, currentToken, isNew, tokenOnly);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }
            return secondWindow.PMProToken;
        }

        public ISharePasswordResult ShowPrivateKeyPassphrase(string parametersKeyData, string interactiveHost)
        {
            return UIManager.ShowPrivateKeyPassphrase(parametersKeyData, interactiveHost);
        }

        public void ShowProfiler()
        {
            ActionManager.ShowProfiler();
        }
        
        /// <summary>
        /// Shows two buttons with the default first: index 0 maps to Yes and every other result,
        /// including the alternate button, maps to Cancel, never to No.
        /// </summary>
        public DialogResult ShowQuestionMessage(string message, string defaultButtonText, string alternateButtonText)
        {
            return UIManager.ShowActionsMessage(null, message, new[] { defaultButtonText, alternateButtonText }) == 0 ? DialogResult.Yes : DialogResult.Cancel;
        }

        public EmailInfo ShowRDMOSendDBSchemaMessageView(EmailInfo emailInfo, string body = null, IWindow window = null)
        {
            return UIManager.ShowRDMOSendDBSchemaMessageView(emailInfo, body, window);
        }

        /// <summary>
        /// Opens the support message window with includeInfo true; SaveFromControls runs only on
        /// Ok, inside the using scope, and any other response returns null.
        /// </summary>
        public EmailInfo ShowRDMOSendErrorMessageView(EmailInfo emailInfo, IWindow window = null)
        {
            using var sendMessageWindow = new RDMOSendSupportMessageWindow(emailInfo, true);
            return sendMessageWindow.Run() != (int)ResponseType.Ok ? null : sendMessageWindow.SaveFromControls();
        }

        /// <summary>
        /// Like ShowRDMOSendErrorMessageView, but the caller picks includeInfo and the result also
        /// carries the window's SendDataSourceInfo and SendDiagnostic flags.
        /// </summary>
        public ISupportMessageResult ShowRDMOSendSupportMessageView(EmailInfo emailInfo, bool includeInfo, IWindow window = null)
        {
            using var secondWindow = new RDMOSendSupportMessageWindow(emailInfo, includeInfo);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new SupportMessageResult
                {
                    Canceled = true
                };
            }
            return new SupportMessageResult
            {
                Canceled = false,
                EmailInfo = secondWindow.SaveFromControls(),
                SendDataSourceInfo = secondWindow.SendDataSourceInfo,
                SendDiagnostic = secondWindow.SendDiagnostic
            };
        }

        /// <summary>
        /// Returns the file name typed in the recording prompt on Ok and null otherwise.
        /// </summary>
        public string ShowRecordingFileNamePrompt(string customFileName)
        {
            using var sessionRecordingCustomPromptWindow = new SessionRecordingCustomPromptWindow(customFileName);
            if (sessionRecordingCustomPromptWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }
            return sessionRecordingCustomPromptWindow.FileName;
        }

        public void ShowSecureMessage(DataSourceMessage message, ConnectionEngine engine, bool isOnBoarding = false)
        {
            UIManager.ShowSecureMessage(message, engine, isOnBoarding);
        }

        public IRefactoringSelectParentResult ShowRefactoringSelectConnectionForParent(Connection[] availableParents)
        {
            return UIManager.ShowSelectParentConnection(availableParents);
        }

        /// <summary>
        /// On a non-Ok response OTP is set to an empty string alongside Canceled true; on Ok it
        /// carries the window's OTP.
        /// </summary>
        public IRSASecurIDOTPResult ShowRSASecurIDPrompt()
        {
            using var secondWindow = new RSASecurIDPromptWindow();
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new RSASecurIDOTPResult
                {
                    Canceled = true,
                    OTP = string.Empty
                };
            }
            return new RSASecurIDOTPResult
            {
                OTP = secondWindow.OTP
            };
        }

        public void ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, Action<string> fileSelected, bool asynchronous = true)
        {
            UIManager.ShowSavePanel(extensions, defaultFileName, fileSelected);
        }

        /// <summary>
        /// Same callback pattern as the array-returning ShowOpenPanel: fileSelected stays null
        /// unless UIManager.ShowSavePanel invokes the callback before returning.
        /// </summary>
        public string ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, bool asynchronous = true)
        {
            string fileSelected = null;
            UIManager.ShowSavePanel(extensions, defaultFileName, (file => fileSelected = file));
            return fileSelected;
        }

        public string ShowSelectFolder(string startingFolder = null)
        {
            return UIManager.ShowSelectFolder(startingFolder);
        }

        /// <summary>
        /// Ok returns reason, double-lock password and expiration date from the window; anything
        /// else returns Canceled true with those fields at their defaults.
        /// </summary>
        public ISecretServerSecurityPromptResult ShowSecretServerSecurityPrompt(SecretServerAPICode apiCode)
        {
            using var secondWindow = new SecretServerSecurityPromptWindow(apiCode);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new SecretServerSecurityPromptResult()
                {
                    Canceled = true
                };
            }
            return new SecretServerSecurityPromptResult()
            {
                Reason = secondWindow.Reason,
                DoubleLockPassword = secondWindow.DoubleLockPassword,
                ExpirationDate = secondWindow.ExpirationDate
            };
        }

        /// <summary>
        /// Returns the code on Ok and null for any other response.
        /// </summary>
        public string ShowSecretServerTwoFactorLogin()
        {
            using var secondWindow = new SecretServerTwoFactorWindow();
            return  secondWindow.Run() == (int)ResponseType.Ok ? secondWindow.Code : null;
        }
        
        /// <summary>
        /// Forwards with the current UI engine placed in front of the caller's arguments.
        /// </summary>
        public Connection ShowSelectCredentialsFromList(Connection[] credentials, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            return UIManager.ShowSelectCredentialsFromList(EngineCurrencyManager.CurrentUIEngine, credentials, groupName, promptFromPrivateVault, isPrivateVaultSearch);
        }
        
        /// <summary>
        /// Returns the chosen account on Ok and null for any other response.
        /// </summary>
        public CyberArkAccountV10 ShowSelectCyberArkAccount(CyberArkContext context)
        {
            using var secondWindow = new SelectCyberArkAccountWindow(context);
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return secondWindow.SelectedAccount;
            }
            return null;
        }

        /// <summary>
        /// Only Cancel yields the empty string; every other response returns the window's
        /// Component.
        /// </summary>
        public string ShowSelectCyberArkComponent((string, string)[] components, string defaultComponentID)
        {
            using var secondWindow = new CyberArkSelectComponentWindow(components, defaultComponentID);
            return  secondWindow.Run() == (int)ResponseType.Cancel ? string.Empty : secondWindow.Component;
        }

        /// <summary>
        /// Ok copies reason, ticketing system and ticket number; anything else returns only
        /// Canceled true.
        /// </summary>
        public ICyberArkAskOptionResult ShowCyberArkAskOptions(CyberArkPrerequisites prerequisites)
        {
            using var secondWindow = new CyberArkAskOptionsWindow(prerequisites);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return new CyberArkAskOptionResult
                {
                    Canceled = true
                };
            }
            return new CyberArkAskOptionResult
            {
                Canceled = false,
                Reason = secondWindow.Reason,
                TicketingSystem = secondWindow.TicketingSystem,
                TicketNumber = secondWindow.TicketNumber
            };
        }
        
        public Connection ShowSelectEntry(Connection[] connections, bool disableLoadSubConnectionInTreeView = false, string title = null)
        {
            return UIManager.ShowSelectEntry(EngineCurrencyManager.CurrentUIEngine, connections);
        }

        /// <summary>
        /// Delegates to the window overload with a null window; the other arguments keep their
        /// values.
        /// </summary>
        public void ShowSelectExportMode(SerializationFormat serializationFormat, string fileName, Action<IExportModeResult> processResult, bool canExcludeShortcuts = false, bool isAllVaultExport = false)
        {
            ShowSelectExportMode(serializationFormat, fileName, processResult, null, canExcludeShortcuts, isAllVaultExport);
        }

        /// <summary>
        /// Runs in two stages, the export options dialog and then a save panel, and reports through
        /// processResult exactly once on each path instead of returning a value.
        /// </summary>
        public void ShowSelectExportMode(SerializationFormat serializationFormat, string fileName, Action<IExportModeResult> processResult, IWindow window, bool canExcludeShortcuts = false, bool isAllVaultExport = false)
        {
            using var dialog = new SelectExportModeWindow
            {
                CanExcludeShortcuts = canExcludeShortcuts
            };
            // A non-Ok response from the options dialog reports Canceled and returns before any
            // save panel is shown.
            if (dialog.Run() != (int) ResponseType.Ok)
            {
                processResult.Invoke(new ExportModeResult
                {
                    Canceled = true
                });
                return;
            }
            // isAllVaultExport takes precedence and forces IMPORT_FILTER_RDX_ONLY whatever the
            // format; otherwise Json and Xml get their own filters and any other format the
            // application's default filter.
            var filters = isAllVaultExport ? FilterConsts.IMPORT_FILTER_RDX_ONLY : serializationFormat switch
            {
                SerializationFormat.Json => FilterConsts.JSON_FILTER,
                SerializationFormat.Xml => FilterConsts.XML_CONNECTION_FILTER,
                _ => ApplicationManager.Descriptor.DefaultFilter
            };

            // result starts as a canceled result, so a save panel that never calls back, or calls
            // back with a blank name, is reported as canceled.
            var result = new ExportModeResult
            {
                Canceled = true
            };
            UIManager.ShowSavePanel(filters, fileName,
                selectedFile =>
                {
                    // A null, empty or whitespace file name is treated as a cancel and leaves the
                    // canceled result in place.
                    if (string.IsNullOrWhiteSpace(selectedFile))
                    {
                        return;
                    }

                    // The export options are read from the dialog inside the callback, so the
                    // callback must run while the dialog is still within its using scope.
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
                        IncludeFavorite = dialog.IncludeFavorite
                    };
                });
            // processResult is invoked after ShowSavePanel returns; it sees the chosen file only
            // if the callback has already run by then.
            processResult.Invoke(result);
        }
        
        public void ShowSelectFolder(Action<string> action, string startingFolder = null)
        {
            UIManager.ShowSelectFolder(action, startingFolder);
        }

        /// <summary>
        /// Each alternate host becomes a pair with the same string on both sides; alternateHosts
        /// must not be null, since Select is called on it directly.
        /// </summary>
        public string ShowSelectFromAlternateHostList(string[] alternateHosts, bool alternateHostAllowCustomHost)
        {
            return UIManager.ShowSelectFromAlternateHostList(EngineCurrencyManager.CurrentUIEngine, alternateHosts.Select(host => (host, host)).ToList(), alternateHostAllowCustomHost);
        }

        /// <summary>
        /// Ok returns the selected secret properties together with the window's SecretClient;
        /// anything else returns Canceled true with both left null.
        /// </summary>
        public ISelectAzureKeyVaultResult ShowSelectAzureKeyVaultEntry(string url, string tenantID, string clientID, string clientSecret)
        {
            using var selectAzureKeyVaultEntryWindow = new SelectAzureKeyVaultEntryWindow(url, tenantID, clientID, clientSecret);
                if (selectAzureKeyVaultEntryWindow.Run() == (int)ResponseType.Ok)
                {
                    return new SelectedAzureKeyVaultEntry
                    {
                        Canceled = false,
                        SelectedItem = selectAzureKeyVaultEntryWindow.SelectedItem,
                        Client = selectAzureKeyVaultEntryWindow.Client
                    };
                }
                return new SelectedAzureKeyVaultEntry
                {
                    Canceled = true
                };
        }
        
        /// <summary>
        /// The two ShowSelectLastPassEntry overloads differ only in how the window is built, from
        /// an account list with an account name or from a credentials connection. On Ok the
        /// selected account is copied out before the explicit Dispose, and its Name and Id become
        /// Name and UuId.
        /// </summary>
        public ISelectLastPassResult ShowSelectLastPassEntry(IEnumerable<PasswordManagerAccess.LastPass.Account> accountList, string accountName)
        {
            using var secondWinow = new SelectLastPassEntryWindow(accountList, accountName);
            if (secondWinow.Run() != (int)ResponseType.Ok)
            {
                secondWinow.Dispose();
                return new SelectLastPassResult
                {
                    Canceled = true
                };
            }
            
            var account = secondWinow.SelectedAccount;
            secondWinow.Dispose();

            return new SelectLastPassResult
            {
                Canceled = false,
                Name = account.Name,
                UuId = account.Id
            };
        }

        public ISelectLastPassResult ShowSelectLastPassEntry(CredentialsConnection credentialsConnection)
        {
            using var secondWinow = new SelectLastPassEntryWindow( credentialsConnection);
            if (secondWinow.Run() != (int)ResponseType.Ok)
            {
                secondWinow.Dispose();
                return new SelectLastPassResult
                {
                    Canceled = true
                };
            }
            
            var account = secondWinow.SelectedAccount;
            secondWinow.Dispose();

            return new SelectLastPassResult
            {
                Canceled = false,
                Name = account.Name,
                UuId = account.Id
            };
        }
        
        /// <summary>
        /// On the Ok path SelectedAccount and SelectedVaultID are read while the window is still
        /// alive, and disposal is left to the using scope after the result is built.
        /// </summary>
        public ISelectOnePasswordWebEntryResult ShowSelectOnePasswordWebEntry(PasswordManagerAccess.OnePassword.VaultInfo[] vaults, PasswordManagerAccess.OnePassword.Session session)
        {
            using var secondWindow = new SelectOnePasswordWebEntryWindow(vaults, session);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                secondWindow.Dispose();
                return new SelectOnePasswordWebEntryResult
                {
                    Canceled = true
                };
            }

            return new SelectOnePasswordWebEntryResult
            {
                Canceled = false,
                Account = secondWindow.SelectedAccount,
                VaultID = secondWindow.SelectedVaultID
            };
        }
        
        /// <summary>
        /// On Ok the selected password entry is copied out before Dispose, and six of its fields
        /// fill the result; anything else returns Canceled true.
        /// </summary>
        public ISelectPassPortalEntryResult ShowSelectPassPortalEntry(string url, string username, string password, string passphrase, string MFApasscode, PassPortalRequestUserResult requestUserResult)
        {
            using var secondWindow = new SelectPassPortalPasswordEntryWindow(url, username, password, passphrase, requestUserResult);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                secondWindow.Dispose();
                return new SelectPassPortalEntryResult()
                {
                    Canceled = true
                };
            }
            var selectedPment = secondWindow.SelectedPassword;
            secondWindow.Dispose();

            return new SelectPassPortalEntryResult()
            {
                Canceled = false,
                ID = selectedPment.Id,
                Username = selectedPment.Username,
                Description = selectedPment.Description,
                ClientID = selectedPment.ClientId,
                ClientName = selectedPment.ClientName,
                CredentialName = selectedPment.CredentialName
            };
        }

        public ISelectPasswordListEntryResult ShowSelectPasswordListEntry(IEnumerable<PasswordListItem> passwords, Connection owner, Connection credential)
        {
            return UIManager.ShowSelectPasswordListEntry(passwords, owner, credential);
        }
        
        /// <summary>
        /// Ok copies the resource and account names and IDs from the window; anything else returns
        /// Canceled true with those fields null.
        /// </summary>
        public ISelectPMProEntry ShowSelectPMProEntry(CredentialsConnection connection)
        {
            using var secondWindow = new SelectPMProEntryWindow(connection);
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return new SelectPMProEntry
                {
                    Canceled = false,
                    ResourceName = secondWindow.ResourceName,
                    ResourceID = secondWindow.ResourceID,
                    AccountName = secondWindow.AccountName,
                    AccountID = secondWindow.AccountID
                };
            }
            return new SelectPMProEntry
            {
                Canceled = true
            };
        }
        
        public ReportDescriptor ShowSelectReport(ConnectionEngine engine = null)
        {
            return UIManager.ShowSelectReport(engine);
        }

        /// <summary>
        /// Opens the web report as an embedded server view on the current UI data source; the
        /// as-cast gives null when that data source is not an RDMSConnectionDataSource. The last
        /// argument is the negation of undocked, so the default call passes true.
        /// </summary>
        public void ShowBRAROVANWebBasedReport(string url, bool undocked = false)
        {
            EmbeddedViewManager.Open(EngineCurrencyManager.CurrentUIEngine, null, new EmbeddedDaldevelServerView(DataSourceManager.CurrentUIDataSource as RDMSConnectionDataSource, url), false, OpenConnectionMode.Default, false, ImageResources.GetSvgLargeImage(SvgNames.SharedLog, ImagePaletteType.Color), !undocked);
        }

        /// <summary>
        /// The repository marked Selected, or null when none is, becomes the preselection; the
        /// sequence is enumerated twice, by FirstOrDefault and ToArray, so a lazily produced
        /// sequence is evaluated twice.
        /// </summary>
        public ISelectRepositoryResult ShowSelectRepository(IEnumerable<RepositoryEntity> repositories)
        {
            var repository = ActionManager.SelectRepository(repositories.FirstOrDefault(entity => entity.Selected), 
                repositories.ToArray(), false, false);

            // A null from ActionManager.SelectRepository is the only cancel signal.
            if (repository == null)
            {
                return new SelectRepositoryResult { Canceled = true };
            }
            
                return new SelectRepositoryResult
                {
                    Canceled = false,
                    Repository = repository
                };
        }

        /// <summary>
        /// Returned by ShowSelectRepository; Canceled true always comes with a null Repository.
        /// </summary>
        private class SelectRepositoryResult : ISelectRepositoryResult
        {
            public bool Canceled { get; set; }
            public RepositoryEntity Repository { get; set; }
        }

        /// <summary>
        /// Returned by ShowWaitingForDropBox; Code is taken from the window only for the OK result,
        /// while Yes and Cancel carry an empty string.
        /// </summary>
        private class SelectWaitingDropboxResult : IDropboxWaitingResult
        {
            public DialogResult Result { get; set; }
            public string Code { get; set; }
        }

        /// <summary>
        /// Returned by ShowSystemMessage, wrapping UIManager's bool answer as DontShowMessageAgain.
        /// </summary>
        private class SystemMessageResult : ISystemMessageResult
        {
            public bool DontShowMessageAgain { get; set; }
        }

        public int ShowSelectScreenDisplay(DataTable dataTable)
        {
            return UIManager.ShowSelectScreenDisplay(dataTable);
        }

        /// <summary>
        /// Offers only Primary and Automatic, with the item equal to defaultValue preselected
        /// through the predicate passed to PromptComboWindow.
        /// </summary>
        public ISelectDisplayMonitorResult ShowSelectDisplayMonitor(string headerTitle, string labelText, DisplayMonitor defaultValue, DisplayMonitor[] excluded = null)
        {
            using var secondWindow = new PromptComboWindow<DisplayMonitor>(v => v == defaultValue, new[] {DisplayMonitor.Primary, DisplayMonitor.Automatic})
            {
                HeaderTitle = headerTitle,
                Label = labelText
            };
            // Ok returns the combo value; any other response returns Canceled true and
            // NetworkSettings as the monitor, a value the combo does not offer.
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return new SelectedDisplayMonitor
                {
                    Canceled = false,
                    SelectedMonitor = secondWindow.ComboValue
                };
            }
            return new SelectedDisplayMonitor
            {
                Canceled = true,
                SelectedMonitor = DisplayMonitor.NetworkSettings
            };
        }

        /// <summary>
        /// Ok returns the current secret's ID, name and template name through null-conditional
        /// reads, so an Ok with no current secret gives Canceled false and all three fields null.
        /// </summary>
        public ISelectSecretServerRestEntryResult ShowSelectSecretServerRestEntry(ISecretServerReader reader, SecretSummary[] secrets = null)
        {
            using var secondWindow = new SelectSecretServerRestEntryWindow(reader);
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return new SelectSecretServerRestEntryResult
                {
                    ID = secondWindow.CurrentSecret?.ID,
                    Name = secondWindow.CurrentSecret?.Name,
                    SecretTemplateName = secondWindow.CurrentSecret?.SecretTemplateName
                };
            }

            return new SelectSecretServerRestEntryResult
            {
                Canceled = true
            };
        }

        /// <summary>
        /// Chooses the engine from the first template, falling back to the current UI engine when
        /// that template is null or EngineOrDefault returns null; templates must hold at least one
        /// element, since index 0 is read unconditionally.
        /// </summary>
        public ISelectTemplateResult ShowSelectTemplate(Connection[] templates, bool addBlankTemplateButton = false, bool multiSelect = false, bool isOpenWithParameters = false)
        {
            var engine = (templates[0] != null ? EngineCurrencyManager.EngineOrDefault(templates[0]) : null) ?? EngineCurrencyManager.CurrentUIEngine;
            
            using var secondWindow = new SelectTemplateWindow(engine, false, isOpenWithParameters)
            {
                Templates = templates
            };

            // Local templates are hidden before Run whenever TemplateManager reports no local
            // template support.
            if (!TemplateManager.IsLocalTemplateSupported)
            {
                secondWindow.HideLocalTemplates();
            }

            // Three outcomes: Ok returns the chosen template ID and the credentials flag, Cancel
            // returns only Cancel, and any other code returns Yes with the credentials flag but no
            // template ID.
            switch (secondWindow.Run())
            {
                case (int)ResponseType.Ok:
                    return new SelectTemplateResult
                    {
                        Result = DialogResult.OK, TemplateId = secondWindow.TemplateID,
                        UseCredentialsFromTemplate = secondWindow.UseCredentialsFromTemplate
                    };
                case (int)ResponseType.Cancel:
                    return new SelectTemplateResult
                    {
                        Result = DialogResult.Cancel
                    };
                default:
                    return new SelectTemplateResult
                    {
                        Result = DialogResult.Yes, UseCredentialsFromTemplate = secondWindow.UseCredentialsFromTemplate
                    };
            }
        }
        
        /// <summary>
        /// A cancel also covers an Ok with no selected account, so Canceled false guarantees a
        /// non-null SelectedAccount.
        /// </summary>
        public ISelectTrueKeyEntryResult ShowSelectTrueKeyEntry(CredentialsConnection credentialsConnection)
        {
            using var secondWindow = new SelectTrueKeyEntryWindow(credentialsConnection);
            if (secondWindow.Run() != (int)ResponseType.Ok || secondWindow.SelectedAccount == null)
            {
                return new SelectTrueKeyEntryResult
                {
                    Canceled = true
                };
            }
            return new SelectTrueKeyEntryResult
            {
                Canceled = false,
                SelectedAccount = secondWindow.SelectedAccount
            };

        }

        /// <summary>
        /// On Ok the selected account is copied out before the explicit Dispose; anything else
        /// returns Canceled true with a null account.
        /// </summary>
        public ISelectedZohoVaultEntry ShowSelectZohoVaulEntry(string userName, string password, string passphrase)
        {
            using var selectZohoVaultEntryWindow = new SelectZohoVaultEntryWindow(userName, password, passphrase);
            if (selectZohoVaultEntryWindow.Run() != (int)ResponseType.Ok)
            {
                selectZohoVaultEntryWindow.Dispose();
                return new SelectedZohoVaultEntry
                {
                    Canceled = true,
                };
            }
            var account = selectZohoVaultEntryWindow.SelectedAccount;
            selectZohoVaultEntryWindow.Dispose();

            return new SelectedZohoVaultEntry
            {
                Canceled = false,
                Account = account
            };
        }

        /// <summary>
        /// The result object is created before the window and filled by one of two branches: Ok
        /// sets KeePassAccount and anything else sets Canceled, while the custom-credential
        /// properties stay at their defaults.
        /// </summary>
        public ISelectKeePassEntry ShowSelectKeePassEntry(KeePassSettings settings)
        {
            var result = new SelectKeepassEntry();
            using var selectKeePassEntryWindow = new SelectKeePassEntryWindow(settings);
            if (selectKeePassEntryWindow.Run() == (int)ResponseType.Ok)
            {
                result.KeePassAccount = selectKeePassEntryWindow.SelectedAccount;
            }
            else
            {
                result.Canceled = true;
            }

            return result;
        }

        /// <summary>
        /// All login inputs go to the window together with the records; Ok returns its
        /// KeeperRecordCredentials as SelectedEntry, anything else Canceled true with a null entry.
        /// </summary>
        public ISelectKeeperEntry ShowSelectKeeperEntry(VaultOnline vault, IKeeperRecord[] records, KeeperLoginType loginType, string userName, string password, bool useAlternatePassword, Connection credConnection)
        {
            using var secondWindow = new SelectKeeperCredentialsWindow(vault, records, loginType, userName, password, useAlternatePassword, credConnection);
            if (secondWindow.Run() == (int)ResponseType.Ok)
            {
                return new SelectKeeperEntry
                {
                    Canceled = false,
                    SelectedEntry = secondWindow.KeeperRecordCredentials
                };
            }
            return new SelectKeeperEntry
            {
                Canceled = true,
                SelectedEntry = null
            };
        }
        
        public ISelectDaldevelHubEntry ShowSelectDaldevelHubEntry(string server, string username, Daldevel.Hub.Clients.Vault vault, bool isHubPersonal, bool isPam = false, bool isHubPersonalV2 = false)
        {
            using var selectDaldevelHubEntryWindow = new SelectDaldevelHubEntryWindow(server, username, vault, isHubPersonal, isHubPersonalV2);
            if (selectDaldevelHubEntryWindow.Run() == (int)ResponseType.Ok)
            {
                return new SelectedDaldevelHubEntry
                {
                    Canceled = false,
                    SelectedEntry = selectDaldevelHubEntryWindow.SelectedEntry
                };
            }
            return new SelectedDaldevelHubEntry
            {
                Canceled = true
            };
        }

        private class SelectedDaldevelHubEntry : ISelectDaldevelHubEntry
        {
            public bool Canceled { get; set; }
            public Connection SelectedEntry { get; set; }
        }

        public ISharePasswordResult ShowSharePasswordPrompt(string sourceName = null)
        {
            return UIManager.ShowSharePasswordPrompt(sourceName);
        }

        /// <summary>
        /// Writes the message to the console with an ERROR SILENT prefix and shows no UI.
        /// </summary>
        public void ShowSilentErrorMessage(string message)
        {
            Console.WriteLine(@"ERROR SILENT: " + message);
        }

        public ISQLiteLoginResult ShowSQLiteChangePassword(bool hideNoPassword = false)
        {
            return UIManager.ShowSQLiteChangePassword(hideNoPassword);
        }

        public ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt = false, bool isUnlockMode = false, bool rememberCredentialsVisible = true)
        {
            return UIManager.ShowSQLServerLogin(userName, userNameEditable, database, domain, integratedSecurity, isOfflinePrompt, isUnlockMode, rememberCredentialsVisible);
        }

        /// <summary>
        /// The offline change list and the ShowGoOffline flag seed the window; true comes back only
        /// for Ok.
        /// </summary>
        public bool ShowSyncOfflineChanges(List<OfflineChange> changes, bool showGoOffline)
        {
            using var syncOfflineChangesWindow = new SyncOfflineChangesWindow(changes)
            {
                ShowGoOffline = showGoOffline
            };
            return syncOfflineChangesWindow.Run() == (int)ResponseType.Ok;
        }
        
        public void ShowSyncResult(string message)
        {
        }

        /// <summary>
        /// UIManager's bool answer becomes DontShowMessageAgain; no cancel state is reported.
        /// </summary>
        public ISystemMessageResult ShowSystemMessage(string message)
        {
            var response = UIManager.ShowSystemMessage(message);

            return new SystemMessageResult
            {
                DontShowMessageAgain = response
            };
        }
        
        /// <summary>
        /// With usePersonal the API key comes from DataSourceService.UserSettings.TeamPassApiKey
        /// and the apikey argument is not used; otherwise apikey is passed to the window.
        /// </summary>
        public ITeamPassCredentialSelectionResult ShowTeamPassCredentialsSelection(string host, string apikey, string username, bool usePersonal)
        {
            using var secondWindow = new SelectTeamPassEntryWindow(host, usePersonal ? DataSourceService.UserSettings.TeamPassApiKey : apikey, username);
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                secondWindow.Dispose();
                return new TeamPassCredentialSelectionResult
                {
                    Cancel = true
                };
            }
            // The selected item is copied before Dispose, and its Label, ID, Login and Password
            // fill the result; a cancel sets only Cancel true.
            var selectedItem = secondWindow.SelectedTeamPassItem;
            secondWindow.Dispose();
            return new TeamPassCredentialSelectionResult
            {
                Cancel = false,
                AccountName = selectedItem.Label,
                AccountID = selectedItem.ID,
                Login = selectedItem.Login,
                Password = selectedItem.Password
            };
        }
        
        /// <summary>
        /// The window starts from defaultValue with the rename header image; a non-empty title
        /// replaces the header title and sets Name to an empty string. Returns NewName on Ok and
        /// null otherwise.
        /// </summary>
        public string ShowTextFieldDialog(string title, string defaultValue = null, string label = null, IWindow window = null, bool hideCancelButton = false, string[] existingNames = null)
        {
            using var secondWindow = new NewNameWindow
            {
                HeaderImage = (Gdk.Pixbuf) ImageResources.RibbonRenameLarge,
                OldName = defaultValue,
                Label = label
            };
            
            if (!string.IsNullOrEmpty(title))
            {
                secondWindow.HeaderTitle = title;
                secondWindow.Name = "";
            }
            
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }
            return secondWindow.NewName;
        }

        /// <summary>
        /// Does not call Run: OpenVault is invoked directly, and a null Vault afterwards is the
        /// cancel signal; otherwise the opened vault is returned.
        /// </summary>
        public IOpenTrueKeyResult ShowTrueKeyUI(CredentialsConnection credentialsConnection)
        {
            using var trueKeyUIWindow = new TrueKeyUIWindow(credentialsConnection);

            trueKeyUIWindow.OpenVault();
            if (trueKeyUIWindow.Vault == null)
            {
                return new OpenTrueKeyResult
                {
                    Canceled = true,
                };
            }
            return new OpenTrueKeyResult
            {
                Canceled = false,
                Vault = trueKeyUIWindow.Vault
            };
        }

        /// <summary>
        /// Only Yes maps to DialogResult.Yes; every other response, a cancel included, maps to OK.
        /// </summary>
        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, string message, bool offlineModeAvailable = true)
        {
            using var secondWindow = new ConnectionErrorDialog(connectionDataSource, message, offlineModeAvailable);
            var response = secondWindow.Run();
            secondWindow.Dispose();
            return response == (int) ResponseType.Yes ? DialogResult.Yes : DialogResult.OK;
        }
        
        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false)
        {
            // Offline mode is withdrawn for BRAROVAN data sources set never to prompt for an offline
            // password. Other data sources keep the caller's value.
            offlineModeAvailable &= !connectionDataSource.IsBrarovan || connectionDataSource.Context.DataSourceSettings.PromptForOfflinePassword != PromptForOfflinePassword.Never;
            
            // A null or empty message is replaced by the data source's own error text for ex, and
            // the exception is also handed to the dialog; the result mapping matches the other
            // overload, Yes or OK.
            using var secondWindow = new ConnectionErrorDialog(connectionDataSource, string.IsNullOrEmpty(message) ? connectionDataSource.GetConnectionErrorMessage(ex) : message, 
                offlineModeAvailable, ex);
            return  secondWindow.Run() == (int)ResponseType.Yes ? DialogResult.Yes : DialogResult.OK;
        }
        
        /// <summary>
        /// NewVersionFound is set before the notice is shown, so it is already true while UIManager
        /// displays it.
        /// </summary>
        public void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta)
        {
            UpdateManager.NewVersionFound = true;
            UIManager.ShowUpdateAvailable(version, versionHistoryUrl, isBeta);
        }

        /// <summary>
        /// Picks one constructor by priority: data-key info first, then device-approval info, then
        /// two-factor info; when all three are null it returns (Cancel, null) without showing a
        /// window. invalidCode reaches only the device-approval and two-factor variants.
        /// </summary>
        public (DialogResult, string) ShowWaitingForKeeperCodeOrPush(bool isPush, bool invalidCode = false, IDataKeyChannelInfo dataKeyChannelInfo = null, IDeviceApprovalChannelInfo deviceApprovalChannelInfo = null, ITwoFactorChannelInfo twoFactorChannelInfo = null)
        {
            KeeperConfirmationWindow view;
            if (dataKeyChannelInfo != null)
            {
                view = new KeeperConfirmationWindow(dataKeyChannelInfo);
            }
            else if (deviceApprovalChannelInfo != null)
            {
                view = new KeeperConfirmationWindow(deviceApprovalChannelInfo, invalidCode);
            }
            else if (twoFactorChannelInfo != null)
            {
                view = new KeeperConfirmationWindow(twoFactorChannelInfo, invalidCode);
            }
            else
            {
                return (DialogResult.Cancel, null);
            }

            // The view is not in a using declaration; the finally below disposes it after the
            // result tuple has been built from PushCode.
            var response = view.Run();
            try
            {
                // Ok returns the PushCode, Reject maps to Retry and everything else to Cancel,
                // both of those with a null code.
                return response switch
                {
                    (int)ResponseType.Ok => (DialogResult.OK, view.PushCode),
                    (int)ResponseType.Reject => (DialogResult.Retry, null),
                    _ => (DialogResult.Cancel, null)
                };
            }
            finally
            {
                view.Dispose();
            }
        }
        
        /// <summary>
        /// The data-key and device-approval channel pickers share one rule: Ok returns the chosen
        /// channel info, anything else (Cancel, null).
        /// </summary>
        public (DialogResult, IDataKeyChannelInfo) ShowWaitingForKeeperDataKeyChannelInfo(IDataKeyChannelInfo[] channels)
        {
            using var keeperDataKeyWindow = new KeeperDataKeyWindow(channels);
            if (keeperDataKeyWindow.Run() == (int)ResponseType.Ok)
            {
                return (DialogResult.OK, keeperDataKeyWindow.ChannelInfo);
            }
            
            return (DialogResult.Cancel, null);
        }
        
        public (DialogResult, IDeviceApprovalChannelInfo) ShowWaitingForKeeperDeviceApprovalChannelInfo(IDeviceApprovalChannelInfo[]channels)
        {
            using var keeperDeviceApprovalWindow = new KeeperDeviceApprovalWindow(channels);
            if (keeperDeviceApprovalWindow.Run() == (int)ResponseType.Ok)
            {
                return (DialogResult.OK, keeperDeviceApprovalWindow.ChannelInfo);
            }
            return (DialogResult.Cancel, null);
        }
        
        public LogFilter ShowUserActivityReportOptions(string loggedUserName)
        {
            return UIManager.ShowUserActivityReportOptions(loggedUserName);
        }

        public IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password)
        {
            return UIManager.ShowSecretServerLogin(userName, domain, password);
        }

        public IUserLoginResult ShowUserLogin(string userName, string domain, string password)
        {
            return UIManager.ShowUserLogin(userName, domain, password);
        }

        public void ShowValidationMessage(string message)
        {
            UIManager.ShowValidationMessage(message);
        }

        public string ShowVaultLogin(string vaultName, Image vaultImage)
        {
            return UIManager.ShowVaultLogin(vaultName, vaultImage);
        }

        public void ShowKeyAgentManager()
        {
            UIManager.ShowKeyAgentManager();
        }
        
        private class UserLoginResult : IUserLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        public void ShowViewPamCertificate(IPamAccountViewModel account, PamCertificateInfo certificateInfo)
        {
            UIManager.ShowViewPamCertificate(account, certificateInfo);
        }

        /// <summary>
        /// ViewOTPWindow and ViewPasswordWindow both receive ConnectionManager's password-viewed
        /// message for the connection, and their responses are discarded.
        /// </summary>
        public void ShowViewPamOTPPassword(Connection connection, OTPInfo otpInfo)
        {
            using var secondWindow = new ViewOTPWindow(connection, ConnectionManager.GetMessagePasswordViewed(connection), otpInfo);
            secondWindow.Run();
        }
        
        public void ShowViewPamPassword(Connection connection, CredentialInfo credentialInfo)
        {
            using var secondWindow = new ViewPasswordWindow(connection, credentialInfo, ConnectionManager.GetMessagePasswordViewed(connection));
            secondWindow.Run();
        }
        
        /// <summary>
        /// The window is shown without a using scope and returned to the caller, which then owns it
        /// and has to dispose it. ShowDialogWithDelay receives a fixed 3000, while Delay holds the
        /// caller's value.
        /// </summary>
        public IWaitingForAgent ShowWaitingForAgent(int delay)
        {
            var waitingForAgent = new WaitingForAgentWindow { Delay = delay };
            waitingForAgent.ShowDialogWithDelay(3000);
            return waitingForAgent;
        }

        /// <summary>
        /// Only a non-Ok response calls PortKnockManager.EndSequence; Ok leaves the sequence
        /// running.
        /// </summary>
        public void ShowWaitingForPortKnock()
        {
            using var secondWindow = new WaitingForPortKnockWindow();
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                PortKnockManager.EndSequence();
            }
        }

        public void ShowWaitingForVPN(int waitTime, string customMessage = null)
        {
            UIManager.ShowWaitingForVPN(waitTime, customMessage);
        }
        public void ShowWaitProgress(string message)
        {
            UIManager.ShowWaitProgress(message);
        }
        public void ShowWaitProgress(string message, int delay)
        {
            
        }
        /// <summary>
        /// Runs the action synchronously on the calling thread without showing a progress window,
        /// so the method returns only after the action completes.
        /// </summary>
        public void ShowWaitProgress(string message, Action action, IWindow window = null)
        {
            action.Invoke();
        }
        
        /// <summary>
        /// The action is invoked at once with a FakeProgressWindow, whose SetMessage and
        /// SetProgress bodies are empty, so progress reported by the action is not displayed.
        /// </summary>
        public void ShowWaitProgress(string message, int maxProgress, Action<IWaitProgressWindow> action, IWindow window = null)
        {
            action.Invoke(new FakeProgressWindow());
            
        }
        private class FakeProgressWindow : IWaitProgressWindow
        {
            public void SetMessage(string message)
            {
                
            }

            public void SetProgress(int progress)
            {
                
            }
        }

        public void ShowWaitProgress(string message, WaitProgressMode progressMode)
        {
            ShowWaitProgress(message, 0);
        }

        public void ShowWarningMessage(string message, bool forceModal = false)
        {
            UIManager.ShowWarningMessage(message);
        }
        
        public IXmlMasterKeyResult ShowXmlMasteyKeyLogin()
        {
            return UIManager.ShowXmlDataSourceMasterKey();
        }

        /// <summary>
        /// Appends cancelText as the last button, so its index equals buttons.Length and the first
        /// item is true exactly for that index. With two buttons plus cancel the indices are 0 to
        /// 2, and a click on cancel returns (true, 2).
        /// </summary>
        public (bool, int) ShowXYZCancelMessage(Image largeImage, string message, string cancelText, params string[] buttons)
        {
            var result = UIManager.ShowActionsMessage(largeImage, message, buttons.Concat(new[] { cancelText }).ToArray());
            return (result == buttons.Length, result);
        }
        
        public DialogResult ShowYesNoCancelMessage(string message)
        {
            return UIManager.ShowYesNoCancelMessage(message);
        }

        /// <summary>
        /// These overloads convert the Image with ToPixbuf before calling UIManager; this one
        /// supplies the localized lblCancel text as the cancel label.
        /// </summary>
        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, UIResources.lblCancel);
        }
        
        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText);
        }

        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText, informativeText);
        }

        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText, IWindow window)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText, informativeText);
        }

        /// <summary>
        /// UIManager's bool answer becomes Yes or No; neither overload can return Cancel.
        /// </summary>
        public DialogResult ShowYesNoQuestionMessage(Image image, string message, string yesText, string noText)
        {
            return UIManager.ShowYesNoQuestionMessage(image, message, yesText, noText) ? DialogResult.Yes : DialogResult.No;
        }

        public DialogResult ShowYesNoQuestionMessage(string message)
        {
            return UIManager.ShowYesNoQuestionMessage(message) ? DialogResult.Yes : DialogResult.No;
        }
        
        public DialogResult ShowYesNoWarningMessage(string message)
        {
            return UIManager.ShowYesNoWarningMessage(message);
        }

        public ISharePasswordResult ShowYubikeyLogin()
        {
            return UIManager.ShowYubikeyLogin();
        }
        
        /// <summary>
        /// A non-Ok response returns only Cancel true; on Ok the password is copied before the
        /// explicit Dispose.
        /// </summary>
        public IZohoLoginResult ShowZohoLogin()
        {
            using var secondWindow = new ZohoLoginWindow();
            if (secondWindow.Run() != (int)ResponseType.Ok)
            {
                secondWindow.Dispose();
                return new ZohoLoginResult
                {
                    Cancel = true
                };
            }
            
            var password = secondWindow.Password;
            secondWindow.Dispose();

            return new ZohoLoginResult
            {
                Cancel = false,
                Password = password
            };
        }
        
        private class ZohoLoginResult : IZohoLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
        }
        
        public void Sleep(int sleepTime)
        {
            UIManager.Sleep(sleepTime);
        }
        
        /// <summary>
        /// Closes only the first embedded view whose connection ID matches and stops there; with no
        /// match nothing happens.
        /// </summary>
        public void TryClose(Guid connectionID)
        {
            foreach (var tabPage in EmbeddedViewManager.Children)
            {
                if (tabPage.Connection.ID == connectionID)
                {
                    EmbeddedViewManager.Close(tabPage);
                    return;
                }
            }
        }

        /// <summary>
        /// Focuses an embedded view only if it has a connection, that connection's ID matches and
        /// the view is connected; connection must be non-null, since its ID is read for each
        /// candidate that has a connection.
        /// </summary>
        public void TryFocus(Connection connection)
        {
            EmbeddedViewManager.FocusEmbeddedView(containerView => 
                containerView.EmbeddedView.Connection != null && 
                containerView.EmbeddedView.Connection.ID == connection.ID &&
                containerView.IsConnected);
        }
        
        public bool UnlockUI()
        {
            return UIManager.FrmMain.Unlock();
        }

        public void ShowProxyPreAuthenticationWaitingPanel(CancellationTokenSource cancellationTokenSource, CancellationToken cancellationToken)
        {
            UIManager.ShowProxyPreAuthenticationWaitingPanel(cancellationTokenSource, cancellationToken);
        }

        public IDaldevelSendResult ShowDaldevelSend(bool sendByEmailEnabled)
        {
            return UIManager.ShowDaldevelSend(sendByEmailEnabled);
        }

        /// <summary>
        /// The send helpers all pass the current UI engine as UIManager's first argument, ahead of
        /// the caller's values.
        /// </summary>
        public IDaldevelSendSecureMessageResult DaldevelSendSecureMessage(string password)
        {
            return UIManager.DaldevelSendSecureMessage(EngineCurrencyManager.CurrentUIEngine, password);
        }

        public bool DaldevelSendEmail(string password, Connection connection)
        {
            return UIManager.DaldevelSendEmail(EngineCurrencyManager.CurrentUIEngine, password, connection);
        }

        public void DaldevelSendShareableLink(string password, Connection connection)
        {
            UIManager.DaldevelSendShareableLink(EngineCurrencyManager.CurrentUIEngine, password, connection);
        }

        /// <summary>
        /// Static, unlike the other members, so it can be called without a UIService instance.
        /// </summary>
        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            UIManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }
        
        private class RepositoryAccessRequestEntityResult : IRepositoryAccessRequestEntityResult
        {
            public RepositoryAccessRequestEntity Request { get; set; }
            public PamRoleType PamRoleToGrant { get; set; }
        }

        /// <summary>
        /// Returned by PromptPamCheckoutSetting; it implements IPamCheckOutApprovalResult as well,
        /// but PromptPamCheckoutApproval builds the separate PamCheckOutApprovalResult.
        /// </summary>
        private class PamCheckOutResult : IPamCheckOutResult, IPamCheckOutApprovalResult
        {
            public PamCheckoutDurationMode DurationMode { get; set; }
            public DateTime? EndTimeDuration { get; set; }
            public PamUserSummary PamUserAccountApprover { get; set; }
            public string Reason { get; set; }
            public int Duration { get; set; }
            public PamCredentialSettingsDto JitSettings { get; set; }
            public DateTime? StartTimeDuration { get; set; }
            public string ApproverMessage { get; set; }
            public DialogResult Result { get; set; }
            public string TicketNumber { get; set; }
            public PamCredentialSettingsDto JitElevationSettings { get; set; }
        }

        /// <summary>
        /// Returned by PromptPamCheckoutApproval, with Result Yes for approve, No for deny and
        /// Cancel for a cancelled prompt.
        /// </summary>
        private class PamCheckOutApprovalResult : IPamCheckOutApprovalResult
        {
            public string ApproverMessage { get; set; }
            public int Duration { get; set; }
            public PamCheckoutDurationMode DurationMode { get; set; }
            public DateTime? EndTimeDuration { get; set; }
            public PamCredentialSettingsDto JitSettings { get; set; }
            public DialogResult Result { get; set; }
            public DateTime? StartTimeDuration { get; set; }
        }

        private class PasscodeResult : IPasscodeResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
			public bool Remember { get; set; }
        }

        private class PromptCyberArkAIMResult : IPromptCyberArkAIMResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
        }
        private class AuthAnvilEntryResult : IAuthAnvilEntryResult
        {
            public CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
            public bool IsConnected { get; set; }
        }

        private class ConnectionLogResult : IConnectionLogResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
            public string TicketNumber { get; set; }
        }

        private class CredentialTypeResult : ICredentialTypeResult
        {
            public bool Canceled { get; set; }
            public string ConnectionSubType { get; set; }
            public CredentialResolverConnectionType CredentialType { get; set; }

        }
        
        private class CyberArkAskOptionResult : ICyberArkAskOptionResult
        {
            public bool Canceled { get; set; }
            public string TicketNumber { get; set; }
            public string TicketingSystem { get; set; }
            public string Reason { get; set; }
        }
        
        private class CyberArkHost : ICyberArkHostResult
        {
            public bool Canceled { get; set; }
            public Connection SelectedConnection { get; set; }
            public string SelectedHost { get; set; }
        }

        private class DashlaneLoginResult : IDashlaneLoginResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
            public bool Remember { get; set; }
            public bool Retry { get; set; }
        }

        private class PromptInMemoryFieldsResult : IPromptInMemoryFieldsResult
        {
            public Dictionary<Guid, InMemoryCredentialField> Fields { get; set; }
            public DialogResult Result { get; set; }
        }

        private class SelectLastPassResult : ISelectLastPassResult
        {
            public bool Canceled { get; set; }
            public string Name { get; set; }
            public string UuId { get; set; }
        }
        
        private class SelectOnePasswordWebEntryResult : ISelectOnePasswordWebEntryResult
        {
            public PasswordManagerAccess.OnePassword.Account Account { get; set; }
            public string VaultID { get; set; }
            public bool Canceled { get; set; }
        }
        
        private class SelectPassPortalEntryResult : ISelectPassPortalEntryResult
        {
            public bool Canceled { get; set; }
            public string ClientID { get; set; }
            public string ClientName { get; set; }
            public string CredentialName { get; set; }
            public string Description { get; set; }
            public string ID { get; set; }
            public string Username { get; set; }
        }

        private class SelectedAzureKeyVaultEntry : ISelectAzureKeyVaultResult
        {
            public bool Canceled { get; set; }
            public Azure.Security.KeyVault.Secrets.SecretClient Client { get; set; }
            public Azure.Security.KeyVault.Secrets.SecretProperties SelectedItem { get; set; }
        }

        private class SelectedBitWardenEntry : ISelectBitwardenPasswordEntryResult
        {
            public PasswordManagerAccess.Bitwarden.Account SelectedAccount { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectedKasperskyEntry : ISelectKasperskyPasswordManagerEntryResult
        {
            public PasswordManagerAccess.Kaspersky.Account SelectedAccount { get; set; }
            public PasswordManagerAccess.Kaspersky.Credentials SelectedCredentials { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectedZohoVaultEntry : ISelectedZohoVaultEntry
        {
            public PasswordManagerAccess.ZohoVault.Account Account { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectTemplateResult : ISelectTemplateResult
        {
            public DialogResult Result { get; set; }
            public string TemplateId { get; set; }
            public Guid[] TemplateIds { get; set; }
            public bool UseCredentialsFromTemplate { get; set; }
        }

        private class SelectTrueKeyEntryResult : ISelectTrueKeyEntryResult
        {
            public bool Canceled { get; set; }
            public PasswordManagerAccess.TrueKey.Account SelectedAccount { get; set; }
        }

        private class SupportMessageResult : ISupportMessageResult
        {
            public bool Canceled { get; set; }
            public EmailInfo EmailInfo { get; set; }
            public bool SendDataSourceInfo { get; set; }
            public bool SendDiagnostic { get; set; }
        }


        private class TeamPassCredentialSelectionResult : ITeamPassCredentialSelectionResult
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public bool Cancel { get; set; }
            public string Login { get; set; }
            public string Password { get; set; }
        }

        private class SelectPasswordSafeEntryResult : ISelectPasswordSafeEntryResult
        {
            public bool Canceled { get; set; }
            public CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
            public string Password { get; set; }
            public string Username { get; set; }
        }

        private class SelectPamEntryResult : ISelectPamEntry
        {
            public bool Canceled { get; set; }
            public string EntryID { get; set; }
            public string EntryName { get; set; }
            public string RepositoryID { get; set; }
        }
        
        private class SelectSecretServerRestEntryResult : ISelectSecretServerRestEntryResult
        {
            public bool Canceled { get; set; }
            public int? ID { get; set; }
            public string Name { get; set; }
            public string SecretTemplateName { get; set; }
        }

        private class SelectPleasantPasswordServerEntry : ISelectPleasantPasswordServerEntry
        {
            public bool Canceled { get; set; }
            public string ID { get; set; }
            public string Name { get; set; }
        }

        private class ExportModeResult : IExportModeResult
        {
            public bool Canceled { get; set; }
            public bool ExcludeShortcuts { get; set; }
            public RDMExportVersion ExportFileVersion { get; set; }
            public string FileName { get; set; }
            public bool IncludeAttachments { get; set; }
            public bool IncludeCredentials { get; set; }
            public bool IncludeDocumentation { get; set; }
            public bool IncludeFavorite { get; set; }
            public bool IncludeSecurityGroups { get; set; }
            public string MasterKey { get; set; }
            public bool RemoveAllFolders { get; set; }
        }

        private class SelectPMProEntry : ISelectPMProEntry
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public bool Canceled { get; set; }
            public string ResourceID { get; set; }
            public string ResourceName { get; set; }
        }
        /// <summary>
        /// Returned by ShowWaitingForKeeperTwoFactor; the Cancel variant sets Code to an empty
        /// string and ChannelInfo to null.
        /// </summary>
        private class KeeperTwoFactorResult : IKeeperTwoFactorResult
        {
            public DialogResult DialogResult { get; set; }
            public string Code { get; set; }
            public TwoFactorDuration Duration { get; set; }
            public TwoFactorPushAction PushAction { get; set; }
            public ITwoFactorChannelInfo ChannelInfo { get; set; }
        }

        private class SelectKeepassEntry : ISelectKeePassEntry
        {
            public CredentialInfo CustomCredentials { get; set; }
            public bool IsCustomCredentials { get; set; }
            public KeePassAccount KeePassAccount { get; set; }
            public bool Canceled { get; set; }
        }
        
        private class SelectKeeperEntry : ISelectKeeperEntry
        {
            public bool Canceled { get; set; }
            public IKeeperRecord SelectedEntry { get; set; }
        }
        
        private class RSASecurIDOTPResult : IRSASecurIDOTPResult
        {
            public bool Canceled { get; set; }
            public string OTP { get; set; }
        }

        private class SecretServerSecurityPromptResult : ISecretServerSecurityPromptResult
        {
            public bool Canceled { get; set; }
            public string DoubleLockPassword { get; set; }
            public DateTime ExpirationDate { get; set; }
            public string Reason { get; set; }
        }
        
        private class SelectedBeyondTrustSafePasswordResult : ISelectBeyondTrustSafePasswordResult
        {
            public bool Canceled { get; set; }
            public BeyondTrustPasswordSafeConsoleAccount Account { get; set; }
        }
        
        private class GoogleDriveAuthenticationResult : IGoogleDriveAuthenticationResult
        {
            public string RefreshToken { get; set; }
            public bool Success { get; set; }
        }
        
        private class DuoAuthenticationResult : IDuoAuthenticationResult
        {
            public bool Canceled { get; set; }
            public bool IsAllowed { get; set; }
            public RDMSLoginInfo LoginInfo { get; set; }
            public string Passcode { get; set; }
        }
        
        private class OpenTrueKeyResult : IOpenTrueKeyResult
        {
            public bool Canceled { get; set; }
            public PasswordManagerAccess.TrueKey.Vault Vault { get; set; }
        }
        
        private class SelectedDisplayMonitor : ISelectDisplayMonitorResult
        {
            public bool Canceled { get; set; }
            public DisplayMonitor SelectedMonitor { get; set; }
        }
        
        private class SelectITPortalEntryResult : ISelectITPortalEntryResult
        {
            public bool Canceled { get; set; }
            public ITPortalCredential ITPortalCredential { get; set; }
        }
        
        private class SharePasswordResult : ISharePasswordResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
            public string Passphrase { get; set; }
            public bool TrustThisDevice { get; set; }
        }
        
        private class TwoFactorConfigurationResult : ITwoFactorConfigurationResult
        {
            public bool Canceled { get; set; }
            public TwoFactorInfo Info { get; set; }
        }
        
        private class HashiCorpVaultUnsealResult : IHashiCorpVaultUnsealResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
        }
        
        private class StatusMessageResult : IStatusMessageResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
        }

        private class DontAskYesNoQuestionResult : IDontAskAgainYesNoQuestionResult
        {
            public bool DontAskAgain { get; set; }
            public bool Cancel { get; set; }
        }

        private class OffBoardingResult : IOffboardingResult
        {
            public bool Canceled { get; set; }
            public bool TransferVault { get; set; }
            public string VaultName { get; set; }
            public List<string> VaultOwnerName { get; set; }
            public List<string> VaultOwnerID { get; set; }
        }

        private class PromptGrantTemporaryAccessResult : IPromptGrantTemporaryAccessResult
        {
            public AccessRequestAction Action { get; set; }
            public bool Canceled { get; set; }
            public DateTime EndTime { get; set; }
            public HubEntryPermission HubEntryPermission { get; set; }
            public string Message { get; set; }
            public PermissionSet PermissionSet { get; set; }
            public DateTime StartTime { get; set; }
            public UserEntity User { get; set; }
        }

        private class SelectedImagesToMigrateResult : ISelectedImagesToMigrateResult
        {
            public bool Canceled { get; set; }
            public List<CustomImageInfo> Images { get; set; }
            public string Folder { get; set; }
        }

        /// <summary>
        /// Result holds the raw Gtk response code from Run, not a DialogResult.
        /// </summary>
        private class SelectedDuplicateImageResult : ISelectedDuplicateImageResult
        {
            public int Result { get; set; }
            public bool ApplyToAllDuplicates { get; set; }
        }
    }
}
