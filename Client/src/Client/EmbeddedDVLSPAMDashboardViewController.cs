/*
 * Shows the privileged accounts of one chosen vault in a macOS table, and runs checkout, connect
 * and credential-reveal commands on the selected account. A background task fetches accounts from
 * the dashboard manager one page at a time and appends them to displayedAccounts. On the UI
 * thread, AddEntriesToTable then wraps them in mac models and pushes them into the acAccounts
 * array controller. Scrolling to the bottom, or a first page too short to fill the view, loads the
 * next page. The filter text, credential type and folder choice all rewrite the shared
 * accountsParameters and restart from page one through Refresh. After every checkout-related
 * command the account's checkouts are reloaded, and SetMenuStates recomputes the key-value
 * observed can* flags that the view binds its commands to.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Client.Controls;
using Foundation;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Timers;
using Daldevel.RemoteDesktopManager.Frames.Embedded.PAM;
using Client.Utility;
using Client;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Daldevel.RemoteDesktopManager.DialogResultModels.Pam;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Pam.Dto;
using Daldevel.Utils;
using Client.Interfaces;
using RemoteDesktopManager.AddOn;
using System.Threading.Tasks;
using System.Security;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Logging;

namespace Client {
    [Register("EmbeddedDVLSPAMDashboardViewController")]
    public partial class EmbeddedDVLSPAMDashboardViewController : BaseEmbeddedViewController, INSMenuDelegate, IPAMDashboard
    {
        #region Private Members 

        /// <summary>
        /// Performs every server call. It stays null when the controller is created from a native
        /// handle, which is why most commands check it first.
        /// </summary>
        private readonly IPamDashboardManager dashboardManager;
        /// <summary>
        /// A single query object shared by search, Refresh and LoadPage. While its VaultId is null,
        /// LoadPage does nothing.
        /// </summary>
        private readonly PamAccountQueryParameters accountsParameters = new();
        /// <summary>
        /// Query for team folders. GetTeamFolders resets its PageNumber to 1 and then advances it
        /// while it walks the pages.
        /// </summary>
        private readonly PamTeamFolderQueryParameters folderParameters = new();
        /// <summary>
        /// Accumulates accounts across every loaded page. Refresh replaces it with a new list,
        /// which drops earlier pages. It also holds JumpBox and ManagedWindowsAccount entries,
        /// which AddEntriesToTable leaves out of the table.
        /// </summary>
        private List<IPamAccountViewModel> displayedAccounts = new();
        /// <summary>
        /// Backing fields for the exported can* properties. Writes go through the properties so
        /// that bound controls are notified.
        /// </summary>
        private bool canApprove;
        private bool canCancel;
        private bool canCheckIn;
        private bool canCheckOut;
        private bool canConnect;
        private bool canConnectViaGateway;
        private bool canCopyOTP;
        private bool canCopyPassword;
        private bool canGrantCheckOut;
        private bool canView;
        private bool canViewOTP;
        private bool canViewPassword;
        /// <summary>
        /// Page number last reported by the server for accounts. LoadPage compares it with
        /// totalPage to decide whether more pages exist.
        /// </summary>
        private int currentAccountPage;
        /// <summary>
        /// Nullable because GetTeamFolders copies CurrentPage from a result that may itself be
        /// null, which ends its loop.
        /// </summary>
        private int? currentFolderPage;
        /// <summary>
        /// Checkout policies by account id, filled on demand by GetPamCheckoutPolicy. Repeated
        /// status updates for the same account reuse the first policy fetched.
        /// </summary>
        private readonly Dictionary<Guid, PamCheckoutPolicy> pamCheckoutPolicyCache = new();
        /// <summary>
        /// Lets SelectedFolderChanged refresh on only every other call. AddEntriesToTable sets it
        /// back to true after each table rebuild.
        /// </summary>
        private bool firstPopUpCall = true;
        private string filterValue;
        /// <summary>
        /// When this is null or empty, ConnectWithGateway returns at once and CanConnectViaGateway
        /// stays false.
        /// </summary>
        private DaldevelGateway[] gateways;
        /// <summary>
        /// Placeholder connection, built only for the static view. DashboardConnection falls back
        /// to it when there is no connection result.
        /// </summary>
        private readonly Connection mockupConnection;
        /// <summary>
        /// Set by Refresh so that the next LoadPage restarts at page 1 instead of advancing.
        /// </summary>
        private bool isFirstPage;
        /// <summary>
        /// Blocks overlapping loads. It is set on the UI thread and cleared in the finally block of
        /// the background task.
        /// </summary>
        private bool isLoading = false;
        private NSObject observer;
        /// <summary>
        /// Cached once first built. Each exported getter fills its field lazily on its first read.
        /// </summary>
        private NSArray availableCredentialTypes = null;
        private NSArray availableTeamFolders = null;
        private PamTeamFolderMacViewModel selectedTeamFolder;
        private PamConnectionType selectedCredentialType = PamConnectionType.All;
        /// <summary>
        /// A 250 ms debounce. Every FilterValue change restarts it, so the search runs only after
        /// typing has paused for 250 ms.
        /// </summary>
        private System.Timers.Timer searchTimer = new(250);
        /// <summary>
        /// Total page count from the most recent paged result. Both LoadPage and GetTeamFolders
        /// write it.
        /// </summary>
        private int? totalPage;

        #endregion Private Members

        #region Constructors
        /// <summary>
        /// Leaves dashboardManager and mockupConnection unset.
        /// </summary>
        public EmbeddedDVLSPAMDashboardViewController(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// With isStaticView, builds a placeholder connection that carries the PAM icon and the
        /// dashboard menu title, and uses that title as the view text.
        /// </summary>
        public EmbeddedDVLSPAMDashboardViewController(ConnectionEngine engine, IPamDashboardManager dashboardManager, bool isStaticView = false) : base(engine, "EmbeddedDVLSPAMDashboardView")
        {
            this.dashboardManager = dashboardManager;

            if (isStaticView)
            {
                mockupConnection = new()
                {
                    Image = ImageManager.GetImageBytes(ImageResources.GetSvgSmallImage("PAM", ImagePaletteType.Color1Dark)),
                    Name = UIResources.mnuViewPamDashboard,
                    UpdateDateTime = DateTime.Now
                };
                Text = UIResources.mnuViewPamDashboard;
            }
        }

        /// <summary>
        /// Same as the other constructor, but the base class also receives the embedded connection
        /// result.
        /// </summary>
        public EmbeddedDVLSPAMDashboardViewController(ConnectionEngine engine, IPamDashboardManager dashboardManager, EmbeddedConnectionResult embeddedConnectionResult,
            bool isStaticView = false) : base(engine, embeddedConnectionResult, "EmbeddedDVLSPAMDashboardView")
        {
            this.dashboardManager = dashboardManager;

            if (isStaticView)
            {
                mockupConnection = new()
                {
                    Image = ImageManager.GetImageBytes(ImageResources.GetSvgSmallImage("PAM", ImagePaletteType.Color1Dark)),
                    Name = UIResources.mnuViewPamDashboard,
                    UpdateDateTime = DateTime.Now
                };
                Text = UIResources.mnuViewPamDashboard;
            }
        }

        #endregion

        #region Getters & Setters

        /// <summary>
        /// Uses the real connection from ConnectionResult when there is one, else the placeholder.
        /// It is null when neither exists.
        /// </summary>
        public Connection DashboardConnection => ConnectionResult?.Connection ?? mockupConnection;

        public IPamDashboardManager DashboardManager => dashboardManager;

        /// <summary>
        /// Fixed identifier returned for the dashboard contract.
        /// </summary>
        public string ID => "{57B4173E-B9DD-44CD-BF51-F609A8AAFCD8}";

        public bool IsAvailable => true;

        public string MenuText
        {
            get
            {
                // A non-empty custom title takes precedence over the container's default title.
                var currentTitle = string.IsNullOrEmpty(EmbeddedContainer.CustomTitle)
                    ? EmbeddedContainer.Title
                    : EmbeddedContainer.CustomTitle;

                var selectedAccountMacModel = GetSelectedAccount();

                // Appends the selected username in parentheses. For example, title "PAM" with
                // username "svc" gives "PAM (svc)".
                return selectedAccountMacModel is not null ? $"{currentTitle} ({selectedAccountMacModel.Account.Username})" : currentTitle;
            }
        }

        public Connection MockUpConnection => mockupConnection;

        [Export("availableCredentialTypes")]
        private NSArray AvailableCredentialTypes
        {
            get
            {
                // Built on first read by UIHelper.GetEnumValues, with a localized label given for
                // the All value.
                availableCredentialTypes ??= UIHelper.GetEnumValues(new Dictionary<PamConnectionType, string>
                {
                    { PamConnectionType.All, string.Format(UIResources.lblAll) }
                });
    
                return availableCredentialTypes;
            }
        }

        [Export("availableTeamFolders")]
        private NSArray AvailableTeamFolders => availableTeamFolders ??= GetTeamFolders();

        [Export("canApprove")]
        private bool CanApprove
        {
            get => canApprove;
            set
            {
                // Each can* setter wraps the assignment in Will/DidChangeValue so that bindings
                // re-read the flag and update command enablement.
                WillChangeValue(@"canApprove");
                canApprove = value;
                DidChangeValue(@"canApprove");
            }
        }

        [Export("canCancel")]
        private bool CanCancel
        {
            get => canCancel;
            set
            {
                WillChangeValue(@"canCancel");
                canCancel = value;
                DidChangeValue(@"canCancel");
            }
        }

        [Export("canCheckIn")]
        private bool CanCheckIn
        {
            get => canCheckIn;
            set
            {
                WillChangeValue(@"canCheckIn");
                canCheckIn = value;
                DidChangeValue(@"canCheckIn");
            }
        }

        [Export("canCheckOut")]
        private bool CanCheckOut
        {
            get => canCheckOut;
            set
            {
                WillChangeValue(@"canCheckOut");
                canCheckOut = value;
                DidChangeValue(@"canCheckOut");
            }
        }

        [Export("canConnect")]
        private bool CanConnect
        {
            get => canConnect;
            set
            {
                WillChangeValue(@"canConnect");
                canConnect = value;
                DidChangeValue(@"canConnect");
            }
        }

        [Export("canConnectViaGateway")]
        private bool CanConnectViaGateway
        {
            get => canConnectViaGateway;
            set
            {
                WillChangeValue(@"canConnectViaGateway");
                canConnectViaGateway = value;
                DidChangeValue(@"canConnectViaGateway");
            }
        }

        [Export("canCopyOTP")]
        private bool CanCopyOTP
        {
            get => canCopyOTP;
            set
            {
                WillChangeValue(@"canCopyOTP");
                canCopyOTP = value;
                DidChangeValue(@"canCopyOTP");
            }
        }

        [Export("canCopyPassword")]
        private bool CanCopyPassword
        {
            get => canCopyPassword;
            set
            {
                WillChangeValue(@"canCopyPassword");
                canCopyPassword = value;
                DidChangeValue(@"canCopyPassword");
            }
        }

        [Export("canGrantCheckOut")]
        private bool CanGrantCheckOut
        {
            get => canGrantCheckOut;
            set
            {
                WillChangeValue(@"canGrantCheckOut");
                canGrantCheckOut = value;
                DidChangeValue(@"canGrantCheckOut");
            }
        }

        [Export("canView")]
        private bool CanView
        {
            get => canView;
            set
            {
                WillChangeValue(@"canView");
                canView = value;
                DidChangeValue(@"canView");
            }
        }

        [Export("canViewOTP")]
        private bool CanViewOTP
        {
            get => canViewOTP;
            set
            {
                WillChangeValue(@"canViewOTP");
                canViewOTP = value;
                DidChangeValue(@"canViewOTP");
            }
        }

        [Export("canViewPassword")]
        private bool CanViewPassword
        {
            get => canViewPassword;
            set
            {
                WillChangeValue(@"canViewPassword");
                canViewPassword = value;
                DidChangeValue(@"canViewPassword");
            }
        }

        [Export("filterValue")]
        private string FilterValue
        {
            get => filterValue;
            set
            {
                WillChangeValue(@"filterValue");
                filterValue = value;
                DidChangeValue(@"filterValue");
                // Stopping before starting resets the countdown, so each keystroke pushes the
                // search back by another 250 ms.
                searchTimer.Stop();
                searchTimer.Start();
            }
        }

        [Export("selectedCredentialType")]
        private EnumValueModel SelectedCredentialType
        {
            set
            {
                WillChangeValue(@"selectedCredentialType");

                // A null value, or a number outside PamConnectionType such as 999, falls back to
                // All.
                if (value is null || !Enum.IsDefined(typeof(PamConnectionType), value.Value))
                {
                    selectedCredentialType = PamConnectionType.All;
                }
                else
                {
                    selectedCredentialType = (PamConnectionType)value.Value;
                }

                DidChangeValue(@"selectedCredentialType");
                // Unlike the filter text, a credential type change searches at once without the
                // debounce.
                SearchValueChanged();
            }
        }

        /// <summary>
        /// True only when a manager exists, it reports a logged-in user, and a row is selected.
        /// </summary>
        public bool Ready => dashboardManager != null
            && dashboardManager.IsLogged
            && GetSelectedAccount() != null;

        [Export("selectedTeamFolder")]
        private PamTeamFolderMacViewModel SelectedTeamFolder
        {
            get => selectedTeamFolder;
            // The setter does not reload by itself. Refresh reads selectedTeamFolder.folderID when
            // it next runs.
            set
            {
                WillChangeValue(@"selectedTeamFolder");
                selectedTeamFolder = value;
                DidChangeValue(@"selectedTeamFolder");
            }
        }

        public PamAccountViewModel SelectedAccount
        {
            get
            {
                var selectedAccountMacModel = GetSelectedAccount();

                // Null when nothing is selected or the selection is not an account model.
                return selectedAccountMacModel?.Account;
            }
        }

        /// <summary>
        /// Get-only with no initializer or assignment here, so it keeps its default value, false.
        /// </summary>
        public bool SupportConnectFromTreeView { get; }

        public new EmbeddedDVLSPAMDashboardView View => (EmbeddedDVLSPAMDashboardView) base.View;

        #endregion

        #region Actions

        [Export("Approve:")]
        private void Approve(NSObject sender)
        {
            // Checkout commands go through ExecuteCheckoutAction, which reloads the account's
            // checkouts and menu states after the call.
            ExecuteCheckoutAction(dashboardManager.Checkout.StartApprovalProcess);
        }

        [Export("butRefresh_Click:")]
        private void butRefresh_Click(NSObject sender)
        {
            Refresh();
        }

        [Export("Cancel:")]
        private void Cancel(NSObject sender)
        {
            ExecuteCheckoutAction(dashboardManager.Checkout.CancelRequest);
        }

        [Export("CheckIn:")]
        private void CheckIn(NSObject sender)
        {
            ExecuteCheckoutAction(dashboardManager.Checkout.CheckIn);
        }

        [Export("Checkout:")]
        private void Checkout(NSObject sender)
        {
            // Requests a checkout for the current user. GrantCheckout uses the same path with the
            // grant flag set.
            DoCheckout(isForGrantCheckout: false);
        }

        [Export("Connect:")]
        private void Connect(NSObject sender)
        {
            Connect();
        }

        [Export("ConnectWithGateway:")]
        private void ConnectWithGateway(NSObject sender)
        {
            // Without configured gateways the command does nothing.
            if (ArrayUtils.IsNullOrEmpty(gateways))
            {
                return;
            }

            var viewController = new ConnectViaGatewayParametersViewController(Engine, gateways);

            try
            {
                // Runs the gateway parameters sheet modally. Anything but OK abandons the
                // connection.
                var result = DialogHelper.RunSheetForController(viewController);
                
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
            
                // Connect still applies its own permission and checkout checks to the chosen
                // gateway and protocol.
                Connect(viewController.Gateway.ID, viewController.Protocol);
            }
            finally
            {
                // The finally block releases the sheet controller whether the user confirmed,
                // cancelled, or an exception occurred.
                viewController.Release();
            }
        }

        [Export("CopyOTP:")]
        private void CopyOTP(NSObject sender)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var pam = GetSelectedAccount()?.Account;

            // Needs an account with an id and the sensitive-data read permission. The same gate
            // opens CopyPassword, ViewAccount, ViewOTP and ViewPassword.
            if (pam is not { Id: { } id } || !pam.Permissions.CanReadSensitiveData)
            {
                return;
            }

            // Runs the checkout process without granting. Only a next action of ReadSensitiveData
            // lets the command go on; any other result ends it silently.
            var pamCheckNextActionResult = dashboardManager.Checkout.StartCheckoutProcess(pam, dashboardManager.User?.ID, false);
            if (pamCheckNextActionResult is not { NextAction: PamEntryAction.ReadSensitiveData })
            {
                return;
            }

            // Generates the current code from the account's OTP info. An empty code is reported as
            // an error instead of being copied.
            var code = OtpHelper.Generate(Engine, dashboardManager.GetOTPInfo(id).OTPInfo).Code;

            if (string.IsNullOrEmpty(code))
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMOTP);
            }
            else if (ClipboardManager.Copy(Engine, code))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard,
                    ImageResources.GetSvgLargeImage(ImageResources.Clipboard), true);
            }
        }

        [Export("CopyPassword:")]
        private void CopyPassword(NSObject sender)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var pam = GetSelectedAccount()?.Account;

            if (pam is not { Id: { } id } || !pam.Permissions.CanReadSensitiveData)
            {
                return;
            }

            // Same checkout gate as the other reveal commands.
            var pamCheckNextActionResult = dashboardManager.Checkout.StartCheckoutProcess(pam, dashboardManager?.User?.ID, false);
            if (pamCheckNextActionResult is not { NextAction: PamEntryAction.ReadSensitiveData })
            {
                return;
            }

            // Converts the secure password to a plain string. A null or empty result shows an
            // error message.
            var password = dashboardManager.GetPamPassword(id).FromSecureString();

            if (string.IsNullOrEmpty(password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMPassword);
            }
            else
            {
                // Copies with secureCopy set. Unlike CopyOTP, the tooltip appears without checking
                // Copy's return value.
                ClipboardManager.Copy(Engine, password, secureCopy: true);
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard,
                    ImageResources.GetSvgLargeImage(ImageResources.Clipboard), false);
            }
        }

        [Export("GrantCheckout:")]
        private void GrantCheckout(NSObject sender)
        {
            DoCheckout(isForGrantCheckout: true);
        }

        [Export("ViewAccount:")]
        private void ViewAccount(NSObject sender)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var pam = GetSelectedAccount()?.Account;

            if (pam is not { Id: { } id } || !pam.Permissions.CanReadSensitiveData)
            {
                return;
            }

            var pamCheckNextActionResult = dashboardManager.Checkout.StartCheckoutProcess(pam, dashboardManager.User?.ID, false);
            if (pamCheckNextActionResult is not { NextAction: PamEntryAction.ReadSensitiveData })
            {
                return;
            }

            // Only client-certificate accounts are handled here. Every other credential type
            // passes the gate and then does nothing.
            switch (pam.CredentialType)
            {
                case PamConnectionType.ClientCertificate:
                    {
                        // A null certificate result shows an error instead of the viewer.
                        var certificateInfo = dashboardManager.GetPamCertificate(id);

                        if (certificateInfo == null)
                        {
                            UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMCertificate);
                        }
                        else
                        {
                            Kernel.UIService.ShowViewPamCertificate(Engine, pam, certificateInfo);
                        }
                    }

                    break;
            }
        }

        [Export("ViewOTP:")]
        private void ViewOTP(NSObject sender)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var pam = GetSelectedAccount()?.Account;

            if (pam is not { Id: { } id } || !pam.Permissions.CanReadSensitiveData)
            {
                return;
            }

            var pamCheckNextActionResult = dashboardManager.Checkout.StartCheckoutProcess(pam, dashboardManager.User?.ID, false);
            if (pamCheckNextActionResult is not { NextAction: PamEntryAction.ReadSensitiveData })
            {
                return;
            }

            // Hands the OTP info straight to the viewer together with the dashboard connection.
            Kernel.UIService.ShowViewPamOTPPassword(Engine, DashboardConnection, dashboardManager.GetOTPInfo(id).OTPInfo);
        }

        [Export("ViewPassword:")]
        private void ViewPassword(NSObject sender)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var pam = GetSelectedAccount()?.Account;

            if (pam is not { Id: { } id } || !pam.Permissions.CanReadSensitiveData)
            {
                return;
            }

            var pamCheckNextActionResult = dashboardManager.Checkout.StartCheckoutProcess(pam, dashboardManager.User?.ID, false);
            if (pamCheckNextActionResult is not { NextAction: PamEntryAction.ReadSensitiveData })
            {
                return;
            }

            var password = dashboardManager.GetPamPassword(id).FromSecureString();

            if (string.IsNullOrEmpty(password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMPassword);
            }
            else
            {
                // Builds the credential shown by the password viewer, starting from the username
                // and the plain password.
                var credentialInfo = new CredentialInfo
                {
                    UserName = pam.Username,
                    Password = password,
                };

                // OTP details are fetched and added only when the account has OTP configured. Code
                // size and hash algorithm are converted by OtpHelper into the viewer's int and
                // string forms.
                if (pam.IsOtpConfigured)
                {
                    var otpResult = dashboardManager.GetOTPInfo(id);
                    credentialInfo.OTPKey = otpResult.OTPInfo.Key;
                    credentialInfo.OTPAccountName = otpResult.OTPInfo.QRCodeAccountName;
                    credentialInfo.OTPApplicationName = otpResult.OTPInfo.QRCodeApplicationName;
                    credentialInfo.OTPCodeSize = OtpHelper.GetIntFromOTPCodeSize(otpResult.OTPInfo.CodeSize);
                    credentialInfo.OTPHashAlgorithm = OtpHelper.GetStringFromOTPHashAlgorithm(otpResult.OTPInfo.HashAlgorithm);
                    credentialInfo.OTPTimeStep = otpResult.OTPInfo.TimeStep;
                }

                Kernel.UIService.ShowViewPamPassword(Engine, DashboardConnection, credentialInfo);
            }
        }

        public void ConnectFromTreeView(Connection connection)
        {
            
        }
        #endregion

        #region Methods

        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
            
        }

        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            // ClickedRow is -1 when the menu opens outside any row, and then the selection is left
            // as it was.
            var clickedRow = tvAccounts.ClickedRow;

            if (clickedRow >= 0)
            {
                // Selects the right-clicked row so that menu commands, which all read the
                // selection, act on that row.
                acAccounts.SelectionIndexes = new NSIndexSet((UIntPtr)clickedRow);
            }
        }

        public override bool Release()
        {
            // The notification observer is removed only when the base release succeeds.
            if (!base.Release())
            {
                return false;
            }

            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);

            return true;
        }

        /// <summary>
        /// Rebuilds the whole table content from displayedAccounts on every call, and keeps the
        /// previous selection by matching account ids.
        /// </summary>
        private void AddEntriesToTable()
        {
            var selectedObject = acAccounts.SelectedObjects?.FirstOrDefault() as PamAccountViewMacModel;
            var selectedAccountId = selectedObject?.Account?.Id;
            // Cleared so that only a model from the new content can be reselected.
            selectedObject = null;
            var acAccountsContent = new NSMutableArray();

            foreach (PamAccountViewModel account in displayedAccounts)
            {
                var macModel = new PamAccountViewMacModel(account);

                if (account.Id == selectedAccountId)
                {
                    selectedObject = macModel;
                }

                // JumpBox and ManagedWindowsAccount accounts stay in displayedAccounts but get no
                // row and no status message.
                switch (account.CredentialType)
                {
                    case PamConnectionType.JumpBox:
                    case PamConnectionType.ManagedWindowsAccount:
                        continue;
                }

                UpdateCheckoutMessage(macModel);
                acAccountsContent.Add(macModel);
            }

            acAccounts.Content = acAccountsContent;

            if (selectedObject is not null)
            {
                // Restores the earlier selection. If no match is found, the first row is selected
                // when the table is not empty.
                acAccounts.SelectedObjects = new[]
                {
                    selectedObject
                };
            }
            else if (acAccountsContent.Count > 0)
            {
                acAccounts.SelectionIndex = 0;
            }

            // If the loaded rows do not yet fill the visible area, no scroll event can reach the
            // bottom. So another page is loaded, for example when the content is 250 high in a 400
            // high view and pages remain.
            var docRect = clipvAccounts.DocumentVisibleRect();
            var clipViewHeight = docRect.Height;
            var accountsHeight = clipvAccounts.DocumentRect.Height;
            firstPopUpCall = true;

            if (currentAccountPage < totalPage && clipViewHeight >= accountsHeight)
            {
                LoadPage();
            }
        }

        private void BoundsReached(NSNotification notification)
        {
            var docRect = clipvAccounts.DocumentVisibleRect();
            var posY = docRect.Y;
            var clipViewHeight = docRect.Height;
            var accountsHeight = clipvAccounts.DocumentRect.Height;

            // True at the bottom of the list. For example, a visible top of 600 plus a height of
            // 400 against a 1000 high document loads the next page.
            if (posY + clipViewHeight >= accountsHeight)
            {
                LoadPage();
            }
        }

        /// <summary>
        /// Opens a brokered session for the selected account, optionally through a gateway with a
        /// protocol.
        /// </summary>
        private void Connect(Guid? gatewayId = null, BRAROVANApplicationProtocol? applicationProtocol = null)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var selectedAccountMacModel = GetSelectedAccount();
            var pamAccount = selectedAccountMacModel?.Account;

            // Connecting needs the sensitive-data execute permission, not the read permission the
            // reveal commands check.
            if (pamAccount is not { Id: not null } || !pamAccount.Permissions.CanExecuteSensitiveData)
            {
                return;
            }

            var pamNextActionResult = dashboardManager.Checkout.StartCheckoutProcess(pamAccount, dashboardManager?.User?.ID, false);

            if (pamNextActionResult is not { NextAction: PamEntryAction.ReadSensitiveData })
            {
                return;
            }

            var sessions = EngineCurrencyManager.CurrentUIEngine.Sessions;

            // The user picks one of the current engine's session entries. Cancelling or an
            // unusable choice ends with an invalid-type error.
            var nextConnection = Kernel.UIService.ShowSelectEntry(Engine, sessions);

            if (nextConnection == null)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.InvalidConnectionType);
                return;
            }

            var pamBrokering = dashboardManager.GetPamAccountBrokering(pamAccount.Id.Value);
            // Opens a clone of the chosen entry. The password is fetched for the brokering
            // record's ID, not for the selected account id.
            PAMManager.OpenConnection(Engine, nextConnection.Clone(true), gatewayId, applicationProtocol, pamBrokering, dashboardManager.GetPamPassword(pamBrokering.ID).FromSecureString());
            // Connecting can change checkout state, so the row status and the command flags are
            // recomputed.
            UpdateCheckoutMessage(selectedAccountMacModel);
            SetMenuStates();
        }

        private void DoCheckout(bool isForGrantCheckout)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var selectedAccountMacModel = GetSelectedAccount();
            var pam = selectedAccountMacModel?.Account;

            if (pam == null)
            {
                return;
            }

            // The checkout result is not inspected. The account is reloaded from the server in
            // either case to pick up any new checkout.
            dashboardManager.Checkout.StartCheckoutProcess(pam, dashboardManager?.User?.ID, isForGrantCheckout);
            var pamReloaded = dashboardManager.GetPrivilegedAccount(pam.Id!.Value, pam.FolderId);

            if (pamReloaded == null)
            {
                return;
            }

            // Only Checkouts is copied onto the existing model, so the table row object and the
            // selection stay the same.
            pam.Checkouts = pamReloaded.Checkouts;
            UpdateCheckoutMessage(selectedAccountMacModel);
            SetMenuStates();
        }

        /// <summary>
        /// Runs a checkout-manager method on the selected account, then reloads its checkouts the
        /// same way DoCheckout does.
        /// </summary>
        private void ExecuteCheckoutAction(Action<PamAccountViewModel> actionFunction)
        {
            if (dashboardManager == null)
            {
                return;
            }

            var selectedAccountMacModel = GetSelectedAccount();
            var pam = selectedAccountMacModel?.Account;

            if (pam == null)
            {
                return;
            }

            actionFunction(pam);
            var pamReloaded = dashboardManager.GetPrivilegedAccount(pam.Id!.Value, pam.FolderId);

            if (pamReloaded == null)
            {
                return;
            }

            pam.Checkouts = pamReloaded.Checkouts;
            UpdateCheckoutMessage(selectedAccountMacModel);
            SetMenuStates();
        }

        private PamAccountViewMacModel GetSelectedAccount()
        {
            // Uses only the first selected object. It returns null when nothing is selected or the
            // object is not an account model.
            if (acAccounts.SelectedObjects is null || acAccounts.SelectedObjects.Length < 1)
            {
                return null;
            }

            if (acAccounts.SelectedObjects[0] is not PamAccountViewMacModel selectedAccount)
            {
                return null;
            }

            return selectedAccount;
        }

        private NSArray GetTeamFolders()
        {
            // Fetches page 1 first. The loop then requests pages until currentFolderPage passes
            // totalPage.
            folderParameters.PageNumber = 1;
            var result = dashboardManager?.GetTeamFolders(folderParameters);
            var nsArray = new NSMutableArray();

            if (result is not null)
            {
                var folders = result.Data.ToList();
                totalPage = result.TotalPage;
                currentFolderPage = 2;

                // With TotalPage 3, the loop fetches page 2, moving currentFolderPage from 2 to 3.
                // It then fetches page 3, moving it to 4, and stops. A null result sets both
                // counters to null, and the comparison then ends the loop.
                while (currentFolderPage <= totalPage)
                {
                    folderParameters.PageNumber++;

                    var newResult = dashboardManager?.GetTeamFolders(folderParameters);

                    if (newResult != null)
                    {
                        folders.AddRange(newResult.Data);
                    }

                    currentFolderPage = newResult?.CurrentPage;
                    totalPage = newResult?.TotalPage;
                    currentFolderPage++;
                }

                foreach (var item in folders)
                {
                    nsArray.Add(new PamTeamFolderMacViewModel(item));
                }
            }

            // Appends a placeholder with no folder, shown as the select-a-vault prompt. Choosing
            // it gives a null folderID, so Refresh sets a null VaultId and LoadPage loads nothing.
            nsArray.Add(new PamTeamFolderMacViewModel());
            return nsArray;
        }

        private void LoadPage()
        {
            // Returns without a vault, or while a page is already loading.
            if (accountsParameters.VaultId == null || isLoading )
            {
                return;
            }

            if (isFirstPage)
            {
                currentAccountPage = 1;
                accountsParameters.PageNumber = 1;
                isFirstPage = false;
            }
            else
            {
                // Once the last page is loaded, further scrolling does nothing. PageNumber
                // advances only while pages remain.
                if (currentAccountPage == totalPage)
                {
                    return;
                }

                if (currentAccountPage < totalPage)
                {
                    accountsParameters.PageNumber++;
                }
            }

            // Set before the task starts, so any LoadPage that arrives meanwhile returns early.
            isLoading = true;
            // The server call runs on the thread pool. The list append is marshalled to the UI
            // thread, and the page counters are written from the background thread.
            _ = Task.Run(() =>
            {
                try
                {
                    var result = dashboardManager.GetPrivilegedAccounts(accountsParameters);

                    // A null result ends the try block, but the finally block still clears
                    // isLoading and rebuilds the table.
                    if (result == null)
                    {
                        return;
                    }

                    ThreadManager.Invoke(() => displayedAccounts.AddRange(result.Data));

                    currentAccountPage = result.CurrentPage;
                    totalPage = result.TotalPage;
                }
                catch (Exception ex)
                {
                    BusinessManager.LogService.LogError(ex);
                }
                finally
                {
                    isLoading = false;

                    // The table is rebuilt on the UI thread even after an error. That rebuild can
                    // call LoadPage again to fill the view.
                    ThreadManager.Invoke(() =>
                        {
                            AddEntriesToTable();
                        }
                    );
                }
            });
        }

        private void Refresh()
        {
            // A refresh requested during a load is dropped, not queued.
            if (isLoading)
            {
                return;
            }

            // A new list discards all previously loaded pages. isFirstPage makes LoadPage restart
            // at page 1.
            displayedAccounts = new List<IPamAccountViewModel>();
            accountsParameters.VaultId = selectedTeamFolder.folderID;
            isFirstPage = true;
            LoadPage();
        }

        private void SearchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer fires on a thread-pool thread, so the search is marshalled to the UI
            // thread.
            ThreadManager.Invoke(() =>
            {
                SearchValueChanged();
            });
        }

        private void SearchValueChanged()
        {
            try
            {
                // Each search starts again from page 1 with the current filter text.
                accountsParameters.Filter = FilterValue;
                accountsParameters.PageNumber = 1;
                currentAccountPage = 1;
                var credentialType = selectedCredentialType != PamConnectionType.All
                    ? (PamConnectionType?)selectedCredentialType
                    : null;
                // All becomes an empty type array, and any other type becomes a one-element array,
                // for example ClientCertificate gives just that type.
                accountsParameters.CredentialTypes = credentialType.HasValue
                    ? new[] { credentialType.Value }
                    : Array.Empty<PamConnectionType>();

                Refresh();
            }
            catch (Exception ex)
            {
                BusinessManager.LogService.LogError(ex);
            }
        }

        private void SelectedFolderChanged()
        {
            // Ignored when no folder is chosen or a load is running.
            if (selectedTeamFolder == null || isLoading)
            {
                return;
            }

            // Alternates between calls: the first call refreshes and clears the flag, and the next
            // only sets it again. A table rebuild also sets the flag, so the call after it
            // refreshes.
            if (firstPopUpCall)
            {
                Refresh();
                firstPopUpCall = false;
            }
            else
            {
                firstPopUpCall = true;
            }
        }

        private void SetMenuStates()
        {
            var pam = GetSelectedAccount()?.Account;
            // Without a selection an empty policy is used. The policy comes straight from the
            // manager here, not from pamCheckoutPolicyCache.
            var checkoutPolicy = pam != null ? dashboardManager.GetPamCheckoutPolicy(pam.Id.GetValueOrDefault()) : new PamCheckoutPolicy();
            var isCheckoutRequired = pam != null && checkoutPolicy.IsCheckoutRequired;
            // When checkout is required, connecting also needs a checkout held by the current
            // user. Otherwise an account selection is enough.
            var canConnect = pam != null && (!isCheckoutRequired || dashboardManager.Checkout.IsCheckedOutByMe(pam.Checkouts));

            CanCheckIn = pam != null && dashboardManager.Checkout.CanCheckIn(pam);
            // Reads the canCheckIn field that the previous line just set, so these two assignments
            // must stay in this order. Check-out is offered only when check-in is not, no own
            // request is pending, and no checkout is in a revoking state.
            CanCheckOut = pam != null && isCheckoutRequired && !canCheckIn && pam.Permissions.CanReadAccount
                && !dashboardManager.Checkout.CurrentUserHasPendingCheckout(pam.Checkouts).Item1
                && !PamCheckoutManager.HasCheckoutInRekovingState(pam.Checkouts);
            CanGrantCheckOut = pam != null && isCheckoutRequired && pam.Permissions.CanApproveCheckoutRequest
                && !PamCheckoutManager.HasCheckoutInRekovingState(pam.Checkouts);
            // The first tuple item tells whether a pending request exists that the current user
            // may approve, or, for Cancel, a pending request of their own.
            CanApprove = pam != null && dashboardManager.Checkout.HasCheckoutPendingUserCanApprove(pam, checkoutPolicy).Item1;
            CanCancel = pam != null && dashboardManager.Checkout.CurrentUserHasPendingCheckout(pam.Checkouts).Item1;
            // Client-certificate accounts cannot connect. Gateway connect also needs configured
            // gateways and the manager's gateway availability.
            CanConnect = (pam is { CredentialType: not PamConnectionType.ClientCertificate }) && canConnect && pam.Permissions.CanExecuteSensitiveData;
            CanConnectViaGateway = pam is { CredentialType: not PamConnectionType.ClientCertificate } && !ArrayUtils.IsNullOrEmpty(gateways) && canConnect && pam.Permissions.CanExecuteSensitiveData && dashboardManager.IsConnectUsingGatewayAvailable;
            // Reveal commands need connect rights plus sensitive-data read. Certificates get only
            // View, and other types get password commands, plus OTP commands when OTP is
            // configured.
            var canReadSensitive = pam != null && canConnect && pam.Permissions.CanReadSensitiveData;
            var isCanReadNotCertificate = canReadSensitive && pam.CredentialType != PamConnectionType.ClientCertificate;
            var otpConfigured = canReadSensitive && pam is { CredentialType: not PamConnectionType.ClientCertificate } && pam.IsOtpConfigured;
            var isCanReadAndIsCert = canReadSensitive && pam.CredentialType == PamConnectionType.ClientCertificate;

            CanCopyPassword = isCanReadNotCertificate;
            CanCopyOTP = otpConfigured;
            CanView = isCanReadAndIsCert;
            CanViewPassword = isCanReadNotCertificate;
            CanViewOTP = otpConfigured;
        }

        private void UpdateCheckoutMessage(PamAccountViewMacModel macPa)
        {
            // A null account or an empty checkout array clears the message.
            if (macPa.Account?.Checkouts?.Length == 0 || macPa.Account == null)
            {
                macPa.CheckoutStatus = string.Empty;
            }
            else
            {
                // Message precedence: an active checkout, then the user's own pending request,
                // then a pending request they can approve, then no message.
                var (hasActiveCheckout, activeCheckout) = PamCheckoutManager.HasActiveCheckout(macPa.Account.Checkouts);

                if (hasActiveCheckout)
                {
                    // Shows "checked out by me" when the active checkout belongs to the current
                    // user, else names the user who holds it.
                    macPa.CheckoutStatus = activeCheckout.UserID == dashboardManager?.User?.ID
                        ? UIResources.lblCheckedOutByMe
                        : string.Format(UIResources.lblCheckedOutByX, activeCheckout.UserName);
                }
                else
                {
                    var (hasPendingCheckout, _) = dashboardManager.Checkout.CurrentUserHasPendingCheckout(macPa.Account.Checkouts);

                    if (hasPendingCheckout)
                    {
                        macPa.CheckoutStatus = MsgResources.YourCheckoutRequestIsPendingApproval;
                    }
                    else
                    {
                        // Uses the cached policy, since this runs for every row on each table
                        // rebuild.
                        var (pendingForCheckoutApproval, pamCheckout) = dashboardManager.Checkout.HasCheckoutPendingUserCanApprove(macPa.Account,
                            GetPamCheckoutPolicy(macPa.Account.Id.GetValueOrDefault()));

                        macPa.CheckoutStatus = pendingForCheckoutApproval
                            ? string.Format(MsgResources.CheckoutRequestByXPendingApproval, pamCheckout.UserName)
                            : string.Empty;
                    }
                }
            }
        }

        private PamCheckoutPolicy GetPamCheckoutPolicy(Guid id)
        {
            // Returns the stored policy for an id seen before. Otherwise it fetches the policy
            // once and stores it.
            if (pamCheckoutPolicyCache.TryGetValue(id, out var result))
            {
                return result;
            }

            var policyResult = dashboardManager.GetPamCheckoutPolicy(id);

            pamCheckoutPolicyCache.TryAdd(id, policyResult);

            return policyResult;
        }

        /// <summary>
        /// Compares the model's numeric value with the current credential type. For example, All
        /// matches only the value of (int)PamConnectionType.All.
        /// </summary>
        private bool IsSelectedCredentialType(EnumValueModel v) => v.Value == (int)selectedCredentialType;

        #endregion

        #region Models

        /// <summary>
        /// Key-value coded wrapper around one account. The exported properties feed the table
        /// bindings, and CheckoutStatus notifies them when it changes.
        /// </summary>
        private class PamAccountViewMacModel : NSObject
        {
            private string checkoutStatus;

            public PamAccountViewMacModel(PamAccountViewModel account)
            {
                this.Account = account;
            }

            public PamAccountViewModel Account { get; private set; }

            /// <summary>
            /// An account without a credential type shows an empty string instead of a translated
            /// enum name.
            /// </summary>
            [Export("accountType")]
            public string AccountType => this.Account.CredentialType.HasValue
                ? LocalizationManager.TranslateEnum<PamConnectionType?>(this.Account.CredentialType)
                : string.Empty;

            [Export("checkoutStatus")]
            public string CheckoutStatus
            {
                get => checkoutStatus;
                set
                {
                    // The notifications make the bound status column redraw when
                    // UpdateCheckoutMessage changes the text.
                    this.WillChangeValue(@"checkoutStatus");
                    checkoutStatus = value;
                    this.DidChangeValue(@"checkoutStatus");
                }
            }

            [Export("credentialType")]
            public PamConnectionType CredentialType
            {
                // A missing credential type is reported as All.
                get => Account.CredentialType.HasValue
                    ? Account.CredentialType.Value
                    : PamConnectionType.All;
            }

            [Export("folderPath")]
            private string FolderPath => this.Account.FolderName;

            [Export("name")]
            public string Name => Account.Label;

            [Export("username")]
            private string Username => this.Account.Username;
        }

        /// <summary>
        /// Popup item for one team folder. The parameterless form is the select-a-vault placeholder
        /// with no folder and a null folderID.
        /// </summary>
        private class PamTeamFolderMacViewModel : NSObject
        {
            private readonly PamTeamFolderViewModel folder;

            public PamTeamFolderMacViewModel(PamTeamFolderViewModel folder)
            {
                this.folder = folder;
            }
            public PamTeamFolderMacViewModel()
            {
                this.folder = null;
            }

            public Guid? folderID => folder?.Id;

            [Export("text")]
            private string Text
            {
                get
                {
                    if (folder is null)
                    {
                        // The placeholder shows the prompt text instead of a name and count.
                        return UIResources.lblSelectAPAMVault;
                    }

                    // Shows the name with its credential count, for example "Finance (12)".
                    return folder?.Name + " (" + folder.CredentialsCount.ToString() + ")";
                }
            }
        }

        #endregion
    }
}
