/*
 * Shows a dashboard of privileged accounts inside an embedded tab, backed by the dashboard manager
 * and its checkout manager. The constructor loads the team-folder combo from the server and builds
 * the action buttons. Choosing a folder or refreshing pulls every page of accounts into the list
 * store, which is shown through a search filter and a sort model. Selection changes recompute
 * which menu items and flow-box buttons appear. Checkout actions rewrite the selected row with
 * fresh server data, and the password, OTP, certificate and connect actions first require a
 * checkout step to allow continued use.
 */
namespace Client.Views.Embedded;

#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI.GtkSharp.AddOn;
using Daldevel.RemoteDesktopManager.UI.GtkSharp.Extensions;
using Daldevel.RemoteDesktopManager.UI.PanelHandlers.Interfaces;

using Daldevel.Utils;

using Gtk;

using global::RemoteDesktopManager.AddOn;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

#endregion

#pragma warning disable CS0649

public partial class EmbeddedBRAROVANPamDashboardView: BaseEmbeddedView, IPAMDashboard
{
    #region Private Constants

    /// <summary>
    /// Column indexes of the team-folder store, matching the AppendValues order in the constructor:
    /// name, credential count as text, then the folder view model.
    /// </summary>
    private const int COMBO_BOX_NAME = 0;
    private const int COMBO_BOX_NUMBER = 1;
    private const int COMBO_BOX_VALUE = 2;

    /// <summary>
    /// Column indexes of the accounts store, matching RefreshAccounts: label 0, folder 1, username
    /// 2, type 3, checkout text 4, view model 5.
    /// </summary>
    private const int TV_COLUMN_CHECKOUT = 4;
    private const int TV_COLUMN_VALUE = 5;
    
    #endregion
    
    #region Builder Components
    /// <summary>
    /// The builder fields are filled by Autoconnect in the constructor; they are null until then.
    /// </summary>
    [Builder.Object]
    private readonly ComboBox cbTeamFolder;
    [Builder.Object]
    private readonly ListStore storeTeamFolder;
    [Builder.Object]
    private readonly SearchEntry txtSearch;
    [Builder.Object]
    private readonly Button butRefresh;
    [Builder.Object]
    private readonly TreeView tvAccounts;
    [Builder.Object]
    private readonly TreeModelSort sortAccounts;
    [Builder.Object] 
    private readonly TreeModelFilter filterAccounts;
    [Builder.Object]
    private readonly ListStore storeAccounts;
    [Builder.Object]
    private readonly Label lblCount;
    [Builder.Object]
    private readonly FlowBox fbActions;
    [Builder.Object]
    private readonly Menu menuRightClick;
    [Builder.Object] 
    private readonly MenuItem mnuView;
    [Builder.Object]
    private readonly MenuItem mnuApprove;
    [Builder.Object]
    private readonly MenuItem mnuCancelRequest;
    [Builder.Object]
    private readonly MenuItem sprtrRequest;
    [Builder.Object]
    private readonly MenuItem mnuCheckIn;
    [Builder.Object]
    private readonly MenuItem mnuCheckOut;
    [Builder.Object]
    private readonly SeparatorMenuItem sprtrCheck;
    [Builder.Object]
    private readonly MenuItem mnuConnect;
    [Builder.Object]
    private readonly MenuItem mnuConnectViaGateway;
    [Builder.Object]
    private readonly SeparatorMenuItem sprtrConnect;
    [Builder.Object]
    private readonly MenuItem mnuCopyPassword;
    [Builder.Object]
    private readonly MenuItem mnuViewPassword;
    [Builder.Object]
    private readonly MenuItem mnuCopyOTP;
    [Builder.Object]
    private readonly MenuItem mnuViewOTP;
    [Builder.Object]
    private readonly MenuItem mnuGrantCheckOut;
    #endregion
    
    #region Private Fields

    /// <summary>
    /// Flow-box buttons created by LoadActions; SetControlStates dereferences them, so LoadActions
    /// must run before it.
    /// </summary>
    private FlowBoxChildButton? fbView;
    
    private FlowBoxChildButton? fbApprove;
    
    private FlowBoxChildButton? fbCancelRequest;

    private FlowBoxChildButton? fbConnect;

    private FlowBoxChildButton? fbConnectViaGateway;

    private FlowBoxChildButton? fbCopyPassword;
    
    private FlowBoxChildButton? fbCheckOut;

    private FlowBoxChildButton? fbCheckIn;

    private FlowBoxChildButton? fbViewPassword;
    
    private FlowBoxChildButton? fbCopyOTP;

    private FlowBoxChildButton? fbViewOTP;

    private FlowBoxChildButton? fbGrantCheckOut;

    private FlowBoxChildButton? fbRefresh;

    /// <summary>
    /// Set only for a static view; it stands in as the tab's connection when there is no connection
    /// result.
    /// </summary>
    private readonly Connection? mockupConnection;

    /// <summary>
    /// Shared query state for account loading: the folder handler sets VaultId, callers reset
    /// PageNumber to 1, and RefreshAccounts advances PageNumber page by page.
    /// </summary>
    private readonly PamAccountQueryParameters parameters = new();
    
    private readonly IPamDashboardManager dashboardManager;

    private readonly PamCheckoutManager checkoutManager;

    /// <summary>
    /// Gateways offered for gateway connections; stays null if the constructor returns early after
    /// a folder-loading failure.
    /// </summary>
    private DaldevelGateway[] gateways;
    
    /// <summary>
    /// Paging figures from the last account query, compared in RefreshAccounts to decide whether
    /// another page is fetched.
    /// </summary>
    private int? currentPage;

    private int? totalPage;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates the builder and chains to the private constructor, so one builder instance can give
    /// the base class its root widget and then connect this object.
    /// </summary>
    public EmbeddedBRAROVANPamDashboardView(EmbeddedConnectionResult embeddedConnectionResult, IPamDashboardManager dashboardManager, bool isStaticView = false) : this(embeddedConnectionResult, dashboardManager, isStaticView, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Embedded/EmbeddedBRAROVANPamDashboardView.cs"))
    {

    }

    private EmbeddedBRAROVANPamDashboardView(EmbeddedConnectionResult embeddedConnectionResult, IPamDashboardManager dashboardManager, bool isStaticView, Builder builder) : base(embeddedConnectionResult, builder.GetRawOwnedObject("EmbeddedBRAROVANPamDashboardView"))
    {
        // Autoconnect binds the builder objects to the attributed fields, so nothing below may
        // touch those fields before this call.
        builder.Autoconnect(this);

        // Translates this view's widgets, then the context menu, which is handled separately.
        BuilderHelper.Translate(this);
        BuilderHelper.Translate(menuRightClick);

        this.checkoutManager = dashboardManager.Checkout;
        this.dashboardManager = dashboardManager;

        // Without an argument the count label shows the no-results text until accounts are loaded.
        this.SetCount();

        // Hides rows that hold no view model. Otherwise it matches the search text against the
        // label or username without regard to case. An empty search matches every row, because
        // Contains with an empty string is true; e.g. "adm" keeps a row labelled "Admin".
        this.filterAccounts.VisibleFunc = (model, iter) =>
        {
            if (model.GetValue(iter, TV_COLUMN_VALUE) is not PamAccountViewModel account)
            {
                return false;
            }


            return account.Label.ToUpper().Contains(this.txtSearch.Text.ToUpper()) || account.Username.ToUpper().Contains(this.txtSearch.Text.ToUpper());
        };

        // Must run before SetControlStates below, which reads the flow-box buttons created here.
        this.LoadActions();

        try
        {
            // Fills the combo with every team folder; selecting one later fires the folder change
            // handler, which loads its accounts.
            PamTeamFolderViewModel[] vaults = this.GetPamVaultsFromServer();

            foreach (PamTeamFolderViewModel vault in vaults)
            {
                this.storeTeamFolder.AppendValues(vault.Name, vault.CredentialsCount.ToString(), vault);
            }
            
            this.SetControlStates();
        }
        catch (Exception e)
        {
            // On any failure the error is logged and shown, and the constructor stops. The
            // static-view flag, mockup connection and gateways are then left unset.
            LogManager.LogDebug(e, false, true);
            UIService.ShowErrorMessage($"{MsgResources.UnableToConnectToDaldevelPasswordServer}\n\n{e.Message}", false);
            return;
        }

        this.IsStaticView = isStaticView;

        if (isStaticView)
        {
            this.mockupConnection = new Connection 
            {
                Image = ImageManager.GetImageBytes(ImageResources.GetSvgSmallImage(SvgNames.PAM)),
                UpdateDateTime = DateTime.Now,
                TabTitle = UIResources.mnuViewPamDashboard
            };

            this.Connection = this.mockupConnection;
        }

        // Gateway list for the connect-via-gateway action; a null or empty result ends the
        // constructor here.
        this.gateways = this.dashboardManager?.GetDaldevelGateways();
        if (this.gateways.IsNullOrEmpty())
        {
            return;
        }

        // Renames default gateways in place, wrapping the name in the localized default label,
        // e.g. "Main" becomes "Default (Main)" in the chosen language.
        foreach (var gateway in this.gateways
                     .OrderBy(x => x.IsDefault ? 0 : 1)
                     .ThenBy(x => x.Name))
        {
            if (gateway.IsDefault)
            {
                gateway.Name = $"{UIResources.lblDefault} ({gateway.Name})";
            }
        }
    }

    #endregion

    #region Interface Properties

    public IPamDashboardManager DashboardManager => this.dashboardManager;

    public bool IsAvailable => true;

    public bool IsStaticView { get; set; }

    /// <summary>
    /// True only with a manager that is logged in and a row selected in the tree view.
    /// </summary>
    public bool Ready => this.dashboardManager != null && this.dashboardManager.IsLogged && this.CurrentAccount != null;

    /// <summary>
    /// Container title, with the selected account's username appended in parentheses when a row is
    /// selected.
    /// </summary>
    public string? MenuText
    {
        get
        {
            var text = this.EmbeddedContainer.Title;

            if (this.CurrentAccount != null)
            {
                return $"{text} ({this.CurrentAccount!.Username})";
            }

            return text;
        }
    }

    #endregion

    #region Public Properties
    
    public Connection? DashboardConnection => ((ConnectionResult?)base.ConnectionResult)?.Connection ?? this.mockupConnection;

    /// <summary>
    /// Reads the view model from column 5 of the selected row, through the selection's own model.
    /// Returns null when nothing is selected or the cell holds another type.
    /// </summary>
    public PamAccountViewModel? CurrentAccount
    {
        get
        {
            if (!this.tvAccounts.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                return null;
            }

            return model.GetValue(iter, TV_COLUMN_VALUE) as PamAccountViewModel;
        }
    }
    #endregion

   #region Private Methods

    /// <summary>
    /// Creates a flow-box button, subscribes the handler, aligns it to the top and appends it to
    /// the action box in call order.
    /// </summary>
    private FlowBoxChildButton AddFlowBoxButton(Gdk.Pixbuf image, string title, EventHandler? action)
    {
        var button = new FlowBoxChildButton(image, title);

        button.Clicked += action;
        button.Valign = Align.Start;
        this.fbActions.Add(button);

        return button;
    }

    /// <summary>
    /// Pages through team folders 1000 at a time until the collected count reaches the server's
    /// total. For example, a total of 2300 needs pages 1, 2 and 3.
    /// </summary>
    private PamTeamFolderViewModel[] GetPamVaultsFromServer()
    {
        PamTeamFolderQueryParameters getTeamFoldersParameters = new()
        {
            PageNumber = 1,
            PageSize = 1000,
        };
        var result = this.dashboardManager.GetTeamFolders(getTeamFoldersParameters);

        // A null result or a total below one yields an empty array, so the combo stays empty.
        if (result?.Data == null || result.TotalCount < 1)
        {
            return Array.Empty<PamTeamFolderViewModel>();
        }

        var list = result.Data.ToList();

        while (result.TotalCount > list.Count)
        {
            getTeamFoldersParameters.PageNumber++;

            var pageResult = this.dashboardManager.GetTeamFolders(getTeamFoldersParameters);
            // Just a security step to prevent a forever loop
            if (pageResult?.Data == null || pageResult.TotalCount < 1 || !pageResult.Data.Any())
            {
                break;
            }

            list.AddRange(pageResult.Data);
        }

        // Entries whose Id is the empty Guid sort first, since descending order on a bool puts
        // true first. The rest follow by name.
        return list.OrderByDescending(r => r.Id == Guid.Empty).ThenBy(r => r.Name).ToArray();
    }

    /// <summary>
    /// The order of these calls sets the order of the buttons in the flow box.
    /// </summary>
    private void LoadActions()
    {
        this.fbApprove = this.AddFlowBoxButton(ImageResources.GetSvgLargeImage(SvgNames.Accept), UIResources.lblApprove, this.OnApprove);
        this.fbCancelRequest = this.AddFlowBoxButton(ImageResources.GetSvgLargeImage(SvgNames.Cancel, ImagePaletteType.Color3), UIResources.lblCancelRequest, this.OnCancelRequest);
        this.fbConnect = this.AddFlowBoxButton(ImageResources.RibbonConnectLarge, UIResources.lblConnect, this.OnConnect);
        this.fbConnectViaGateway = this.AddFlowBoxButton(ImageResources.RibbonConnectLarge, UIResources.butConnectViaGateway, this.OnConnectViaGateway);
        this.fbView = this.AddFlowBoxButton(ImageResources.RibbonViewLarge, UIResources.lblView, this.OnView);
        this.fbViewPassword = this.AddFlowBoxButton(ImageResources.RibbonViewPasswordLarge, UIResources.lblViewPassword, this.OnViewPassword);
        this.fbViewOTP = this.AddFlowBoxButton(ImageResources.RibbonOTPLarge, UIResources.mnuViewOTP, this.OnViewOTP);
        this.fbCopyPassword = this.AddFlowBoxButton(ImageResources.RibbonCopyPasswordLarge, UIResources.lblCopyPassword, this.OnCopyPassword);
        this.fbCopyOTP = this.AddFlowBoxButton(ImageResources.RibbonCopyOTPLarge, UIResources.mnuClipboardOTP, this.OnCopyOTP);
        this.fbCheckOut = this.AddFlowBoxButton(ImageResources.RibbonCheckOutLarge, UIResources.lblCheckOut, this.OnCheckout);
        this.fbGrantCheckOut = this.AddFlowBoxButton(ImageResources.RibbonCheckOutLarge, UIResources.butGrantCheckout, this.OnGrantCheckout);
        this.fbCheckIn = this.AddFlowBoxButton(ImageResources.RibbonCheckInLarge, UIResources.butCheckIn, this.OnCheckin);
        this.fbRefresh = this.AddFlowBoxButton(ImageResources.RibbonRefreshLarge, UIResources.lblRefresh, this.OnRefresh);
    }

    /// <summary>
    /// Loads the accounts for the current query parameters into the list store; callers must reset
    /// PageNumber first, as it is advanced here.
    /// </summary>
    private void RefreshAccounts()
    {
        // Shows the loading notice and pumps pending events so it appears before the blocking
        // server calls.
        StatusNotificationManager.ShowTimedStatusNotification(MsgResources.LoadingConnections);
        ApplicationManager.DoEvents();

        this.storeAccounts.Clear();

        var accounts = new List<IPamAccountViewModel>();

        PamPagedResult<IPamAccountViewModel> queryResult;

        // Fetches pages until the server-reported current page exceeds the total page. A null
        // result ends the loop, because a comparison with a null int? is false. The count label is
        // overwritten on each page with the server total.
        do
        {
            queryResult = this.dashboardManager.GetPrivilegedAccounts(parameters);

            this.SetCount(queryResult?.TotalCount);

            accounts.AddRange(queryResult?.Data ?? Array.Empty<IPamAccountViewModel>());

            this.currentPage = queryResult?.CurrentPage;
            this.totalPage = queryResult?.TotalPage; 
            parameters.PageNumber++;

        } while (this.currentPage <= this.totalPage);

        // Each row fills the six columns in constant order. The type column is empty when no
        // credential type is set, and column 4 holds the text from GetCheckoutText.
        foreach (var account in accounts)
        {
            this.storeAccounts.AppendValues(account.Label, account.FolderName, account.Username, account.CredentialType.HasValue ? LocalizationManager.TranslateEnum<PamConnectionType>(account.CredentialType.Value) : string.Empty, this.GetCheckoutText(account), account);
        }
    }

    /// <summary>
    /// Both null and zero show the no-results text. Otherwise the localized format gets the number,
    /// e.g. 12.
    /// </summary>
    private void SetCount(int? count = null)
    {
        this.lblCount.Text = count.HasValue && count != 0 ? string.Format(UIResources.lblPrivilegedAccountX, count.Value) : UIResources.lblNoResults;
    }

    /// <summary>
    /// Recomputes, for the selected account, which actions are offered. Menu items and flow-box
    /// buttons are kept in step, except check-in, check-out and grant, whose buttons are disabled
    /// rather than hidden. With no selection, every item is hidden.
    /// </summary>
    private void SetControlStates()
    {
        var account = this.CurrentAccount;

        var isCheckOutVisible = account != null && this.dashboardManager.Checkout.CanCheckIn(account);
        this.mnuCheckIn.Visible = isCheckOutVisible;
        this.fbCheckIn.Sensitive = isCheckOutVisible;

        // Check-out is offered only when check-in is not, the account is readable, and the user
        // has no pending request of their own.
        this.mnuCheckOut.Visible = account != null && !this.mnuCheckIn.Visible && account.Permissions.CanReadAccount && !this.dashboardManager.Checkout.CurrentUserHasPendingCheckout(account.Checkouts).Item1;
        this.fbCheckOut.Sensitive = this.mnuCheckOut.Visible;

        this.mnuGrantCheckOut.Visible = account != null && account.Permissions.CanApproveCheckoutRequest;
        this.fbGrantCheckOut.Sensitive = this.mnuGrantCheckOut.Visible;

        this.mnuApprove.Visible = account != null && this.dashboardManager.Checkout.HasCheckoutPendingUserCanApprove(account).Item1;
        this.fbApprove.Visible = this.mnuApprove.Visible;

        this.mnuCancelRequest.Visible = account != null && this.dashboardManager.Checkout.CurrentUserHasPendingCheckout(account.Checkouts).Item1;
        this.fbCancelRequest.Visible = this.mnuCancelRequest.Visible;

        // Connect needs a non-certificate account that the user has checked out and may execute.
        this.mnuConnect.Visible = account is { CredentialType: not PamConnectionType.TLSCertificate } && this.dashboardManager.Checkout.IsCheckedOutByMe(account.Checkouts) && account.Permissions.CanExecuteSensitiveData;
        this.fbConnect.Visible = this.mnuConnect.Visible;

        // Like connect, but it also needs at least one gateway and the manager's gateway-connect
        // support.
        this.mnuConnectViaGateway.Visible = account is { CredentialType: not PamConnectionType.TLSCertificate } && !this.gateways.IsNullOrEmpty() && this.dashboardManager.Checkout.IsCheckedOutByMe(account.Checkouts) && account.Permissions.CanExecuteSensitiveData && this.dashboardManager.IsConnectUsingGatewayAvailable;
        this.fbConnectViaGateway.Visible = this.mnuConnectViaGateway.Visible;

        // Shared condition for the password and OTP actions: a non-certificate account checked out
        // by the user, with permission to read sensitive data.
        var isSensitiveDataAvailable = account is { CredentialType: not PamConnectionType.TLSCertificate } && this.dashboardManager.Checkout.IsCheckedOutByMe(account.Checkouts) && account.Permissions.CanReadSensitiveData;

        this.mnuCopyPassword.Visible = isSensitiveDataAvailable;
        this.fbCopyPassword.Visible = this.mnuCopyPassword.Visible;

        this.mnuViewPassword.Visible = isSensitiveDataAvailable;
        this.fbViewPassword.Visible = this.mnuViewPassword.Visible;

        // The null-forgiving access is reached only when the shared condition, which already
        // excludes a null account, is true.
        this.mnuCopyOTP.Visible = isSensitiveDataAvailable && account!.IsOtpConfigured;
        this.fbCopyOTP.Visible = this.mnuCopyOTP.Visible;

        this.mnuViewOTP.Visible = isSensitiveDataAvailable && account!.IsOtpConfigured;
        this.fbViewOTP.Visible = this.mnuViewOTP.Visible;

        // View is the certificate counterpart of the password actions: it requires the TLS
        // certificate type.
        this.mnuView.Visible = account is { CredentialType: PamConnectionType.TLSCertificate } && this.dashboardManager.Checkout.IsCheckedOutByMe(account.Checkouts) && account.Permissions.CanReadSensitiveData;
        this.fbView.Visible = this.mnuView.Visible;

        var isCheckedOut = account != null && this.dashboardManager.Checkout.IsCheckedOutByMe(account.Checkouts);

        // The check-in caption reads plain check-in for the user's own checkout, and force
        // check-in when check-in is allowed without one. Otherwise the previous caption is kept.
        if (isCheckedOut)
        {
            this.mnuCheckIn.Label = UIResources.butCheckIn;
            this.fbCheckIn.Title = UIResources.butCheckIn;
        }

        if (this.mnuCheckIn.Visible && !isCheckedOut)
        {
            this.mnuCheckIn.Label = UIResources.lblForceCheckin;
            this.fbCheckIn.Title = UIResources.lblForceCheckin;
        }

        // Runs last, once every item's visibility has been settled.
        this.menuRightClick.SetSeparatorStates();
    }

    /// <summary>
    /// Status text for column 4, checked in order: an active checkout (by the user or by someone
    /// else), then the user's own pending request, then a request the user may approve. An empty
    /// checkout array gives an empty string.
    /// </summary>
    private string GetCheckoutText(IPamAccountViewModel account)
    {
        if (account.Checkouts?.Length == 0)
        {
            return string.Empty;
        }

        var (hasOtherUserCheckout, pamCheckoutForOtherUser) = PamCheckoutManager.HasActiveCheckout(account.Checkouts);

        if (hasOtherUserCheckout)
        {
            // Compares the active checkout's user with the logged-in user to choose between the
            // named and the "by me" text.
            if (pamCheckoutForOtherUser.UserID != this.dashboardManager.User?.ID)
            {
                return string.Format(UIResources.lblCheckedOutByX, pamCheckoutForOtherUser.UserName);
            }

            return UIResources.lblCheckedOutByMe;

        }

        if (this.checkoutManager.CurrentUserHasPendingCheckout(account.Checkouts).Item1)
        {
            return MsgResources.YourCheckoutRequestIsPendingApproval;
        }

        var (hasCheckoutPendingUserApprove, pamCheckout) = this.checkoutManager.HasCheckoutPendingUserCanApprove(account);

        return hasCheckoutPendingUserApprove ? string.Format(MsgResources.CheckoutRequestByXPendingApproval, pamCheckout.UserName) : string.Empty;
    }

    /// <summary>
    /// Runs a checkout operation on the selected account, then reloads that account from the
    /// server. The new view model and checkout text are written back to the row, and the action
    /// states are recomputed.
    /// </summary>
    private void ExecuteCheckoutAction(Action<IPamAccountViewModel> actionFunction)
    {
        if (!this.tvAccounts.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
        {
            return;
        }

        if (model.GetValue(iter, TV_COLUMN_VALUE) is not IPamAccountViewModel account)
        {
            return;
        }

        // The operation gets the model read from the row, before any reload.
        actionFunction(account);

        if (account.Id != null)
        {
            // Reloads by Id and folder. The reload can return null, and then the row is left
            // unchanged.
            account = this.dashboardManager.GetPrivilegedAccount(account.Id.Value, account.FolderId);
        }

        if (account == null)
        {
            return;
        }

        // The selection iter belongs to the sort model, which wraps the filter, which wraps the
        // store. So it is converted twice to reach the store row that SetValue needs.
        var uiModel = this.filterAccounts.ConvertIterToChildIter(this.sortAccounts.ConvertIterToChildIter(iter));
        this.storeAccounts.SetValue(uiModel, TV_COLUMN_VALUE, account);
        this.storeAccounts.SetValue(uiModel, TV_COLUMN_CHECKOUT, this.GetCheckoutText(account));
        
        this.SetControlStates();
    }

    #endregion


    #region Action Handler

    private void OnRefresh(object? sender, EventArgs args)
    {
        this.parameters.PageNumber = 1;
        this.RefreshAccounts();
        if (this.mockupConnection != null)
        {
            this.mockupConnection!.UpdateDateTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Acts only when the selected account has a pending request this user may approve.
    /// </summary>
    private void OnApprove(object? sender, EventArgs args)
    {
        var account = this.CurrentAccount;

        if (account == null || !this.checkoutManager.HasCheckoutPendingUserCanApprove(account).Item1)
        {
            return;
        }

        this.ExecuteCheckoutAction(this.checkoutManager.StartApprovalProcess);
    }

    /// <summary>
    /// Acts only when the user has a pending request of their own on the selected account.
    /// </summary>
    private void OnCancelRequest(object? sender, EventArgs args)
    {
        var account = this.CurrentAccount;

        if (account == null || !this.checkoutManager.CurrentUserHasPendingCheckout(account.Checkouts).Item1)
        {
            return;
        }

        this.ExecuteCheckoutAction(this.checkoutManager.CancelRequest);
    }

    private void OnConnect(object? sender, EventArgs args)
    {
        this.Connect();
    }

    /// <summary>
    /// Asks for a gateway and protocol in a modal window; anything other than OK cancels, and the
    /// chosen values are passed to Connect.
    /// </summary>
    private void OnConnectViaGateway(object? sender, EventArgs args)
    {
        if (this.gateways.IsNullOrEmpty())
        {
            return;
        }

        using var connectViaGatewayParametersWindow = new ConnectViaGatewayParametersWindow(this.gateways);
        if (connectViaGatewayParametersWindow.Run() != (int)Gtk.ResponseType.Ok)
        {
            return;
        }

        this.Connect(connectViaGatewayParametersWindow.SelectedGateway?.ID, connectViaGatewayParametersWindow.SelectedProtocol);
    }

    /// <summary>
    /// Opens a session with the account's brokered credential. Null gateway and protocol arguments
    /// mean a direct connection.
    /// </summary>
    private void Connect(Guid? gatewayId = null, BRAROVANApplicationProtocol? applicationProtocol = null)
    {
        var dashboardManager = this.dashboardManager;

        if (dashboardManager == null)
        {
            return;
        }

        var account = this.CurrentAccount;

        // Repeats the visibility rules, so a stale button cannot connect without a checkout and
        // execute permission.
        if (account == null || !this.checkoutManager.IsCheckedOutByMe(account.Checkouts) || !account.Permissions.CanExecuteSensitiveData)
        {
            return;
        }

        // The checkout process must answer that consumption may continue; any other answer, or
        // null, stops here.
        var nextAction = this.checkoutManager.StartCheckoutProcess(account, this.dashboardManager?.User?.ID, this.dashboardManager?.GetDataSourceSettings());
        if (nextAction is not { NextAction: PamEntryAction.ContinueConsumption })
        {
            return;
        }

        // Sessions come from the private vault when it is the current source, and otherwise from
        // the data source.
        var sessions = PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.Sessions : EngineCurrencyManager.DataSourceEngine.Sessions;

        var pamCredentialForBrokering = this.dashboardManager.GetPamAccountBrokering(account.Id!.Value);

        // The user picks the entry to open; cancelling returns null and nothing is opened.
        var selectedConnection = UIService.ShowSelectEntry(sessions, false);
        if (selectedConnection == null)
        {
            return;
        }

        // The password is fetched by the brokering credential's ID, not the account's, and
        // converted from its secure form just before opening.
        PAMManager.OpenConnection(selectedConnection, gatewayId, applicationProtocol, pamCredentialForBrokering, this.dashboardManager.GetPamPassword(pamCredentialForBrokering.ID).FromSecureString());
    }

    /// <summary>
    /// Captures the selected account before the action runs; the lambda ignores the account passed
    /// to it and uses the captured one.
    /// </summary>
    private void OnCheckout(object? sender, EventArgs args)
    {
        var account = this.CurrentAccount;

        this.ExecuteCheckoutAction(_ => this.checkoutManager.StartCheckoutProcess(account, this.dashboardManager?.User?.ID, this.dashboardManager?.GetDataSourceSettings()));
    }

    /// <summary>
    /// Check-in goes ahead only if the checkout manager allows it for the selected account.
    /// </summary>
    private void OnCheckin(object? sender, EventArgs args)
    {
        var account = this.CurrentAccount;

        if (account == null || !this.checkoutManager.CanCheckIn(account))
        {
            return;
        }

        this.ExecuteCheckoutAction(this.checkoutManager.CheckIn);
    }

    /// <summary>
    /// Copies the account password after the checkout and permission checks, and the checkout step
    /// must allow continued use.
    /// </summary>
    private void OnCopyPassword(object? sender, EventArgs args)
    {
        var account = this.CurrentAccount;

        if (account == null || !this.checkoutManager.IsCheckedOutByMe(account.Checkouts) || !account.Permissions.CanReadSensitiveData)
        {
            return;
        }

        if (account.Id == null || !account.Permissions.CanReadSensitiveData)
        {
            return;
        }

        var nextAction = this.checkoutManager.StartCheckoutProcess(account, this.dashboardManager?.User?.ID, this.dashboardManager?.GetDataSourceSettings());
        if (nextAction is not { NextAction: PamEntryAction.ContinueConsumption })
        {
            return;
        }

        var password = this.dashboardManager?.GetPamPassword(account.Id!.Value).FromSecureString();

        // A null or empty password shows an error and leaves the clipboard unchanged.
        if (string.IsNullOrEmpty(password))
        {
            UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMPassword);
            return;
        }

        // The tray notice here is shown whatever Copy returns, unlike the OTP copy below.
        ClipboardManager.Copy(password);
        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.Clipboard, Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Color2), false);
    }

    /// <summary>
    /// Generates the current one-time code from the account's OTP settings and copies it.
    /// </summary>
    private void OnCopyOTP(object? sender, EventArgs args)
    {
        var dashboardManager = this.dashboardManager;

        if (dashboardManager == null)
        {
            return;
        }

        var account = this.CurrentAccount;

        if (account?.Id == null || !account.Permissions.CanReadSensitiveData)
        {
            return;
        }

        var nextAction = dashboardManager.Checkout.StartCheckoutProcess(account, dashboardManager.User?.ID, dashboardManager.GetDataSourceSettings());
        if (nextAction is not { NextAction: PamEntryAction.ContinueConsumption })
        {
            return;
        }

        var otp = OtpHelper.Generate(dashboardManager.GetOTPInfo(account.Id!.Value).OTPInfo).Code;

        if (string.IsNullOrEmpty(otp))
        {
            UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMOTP);
            return;
        }

        // The tray notice appears only when the copy reports success.
        if (ClipboardManager.Copy(otp))
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.Clipboard, Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Color2), true);
        }
    }

    /// <summary>
    /// Same as check-out but with an extra true argument to the checkout process; the lambda uses
    /// the account captured before the action runs.
    /// </summary>
    private void OnGrantCheckout(object? sender, EventArgs args)
    {
        var account = this.CurrentAccount;

        this.ExecuteCheckoutAction(_ => this.checkoutManager.StartCheckoutProcess(account, this.dashboardManager?.User?.ID, this.dashboardManager?.GetDataSourceSettings(), true));
    }

    /// <summary>
    /// Loads the chosen folder's accounts from page 1. A folder whose Id has no value is ignored
    /// and the list is kept.
    /// </summary>
    private void OnTeamFolderChange(object? sender, EventArgs args)
    {
        if (!this.cbTeamFolder.GetActiveIter(out var team))
        {
            return;
        }

        // Column 2 holds the folder view model appended in the constructor.
        var data = (PamTeamFolderViewModel)this.storeTeamFolder.GetValue(team, COMBO_BOX_VALUE);

        if (!data.Id.HasValue)
        {
            return;
        }

        this.parameters.VaultId = data.Id.Value;
        this.parameters.PageNumber = 1;
        this.RefreshAccounts();
    }

    /// <summary>
    /// Re-evaluates the filter function for every row after the search text changes.
    /// </summary>
    private void OnSearchChange(object? sender, EventArgs args)
    {
        this.filterAccounts.Refilter();
    }

    private void OnSelectedChange(object? sender, EventArgs args)
    {
        this.SetControlStates();
    }

    /// <summary>
    /// Marks every button release as handled. The context menu opens only for button 3, the right
    /// button, and only when a row is selected.
    /// </summary>
    private void OnButtonReleased(object o, ButtonReleaseEventArgs args)
    {
        args.RetVal = true;
        if (args.Event.Button != 3)
        {
            return;
        }

        if (this.CurrentAccount == null)
        {
            return;
        }

        this.menuRightClick.Popup();
    }

    /// <summary>
    /// Shows the certificate of a TLS certificate account after the checkout step. Other credential
    /// types get through the checks but nothing is shown.
    /// </summary>
    private void OnView(object? sender, EventArgs args)
    {
        if (this.dashboardManager == null)
        {
            return;
        }

        var account = this.CurrentAccount;

        if (account?.Id == null || !account.Permissions.CanReadSensitiveData)
        {
            return;
        }

        var nextAction = this.dashboardManager.Checkout.StartCheckoutProcess(account, this.dashboardManager?.User?.ID, this.dashboardManager?.GetDataSourceSettings());
        if (nextAction is not { NextAction: PamEntryAction.ContinueConsumption })
        {
            return;
        }

        if (account.CredentialType is PamConnectionType.TLSCertificate)
        {
            var cert = this.dashboardManager.GetPamCertificate(account.Id.Value);

            if (cert == null)
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMCertificate);
                return;
            }

            UIManager.ShowViewPamCertificate(account, cert);
        }
    }

    /// <summary>
    /// Opens a modal OTP window for the account, with the dashboard connection and its
    /// password-viewed message; the window is disposed when the method returns.
    /// </summary>
    private void OnViewOTP(object? sender, EventArgs args)
    {
        if (this.dashboardManager == null)
        {
            return;
        }

        var account = this.CurrentAccount;

        if (account?.Id == null || !account.Permissions.CanReadSensitiveData)
        {
            return;
        }

        var nextAction = this.dashboardManager.Checkout.StartCheckoutProcess(account, this.dashboardManager?.User?.ID, this.dashboardManager?.GetDataSourceSettings());
        if (nextAction is not { NextAction: PamEntryAction.ContinueConsumption })
        {
            return;
        }

        using var viewOtpWindow = new ViewOTPWindow(this.DashboardConnection, ConnectionManager.GetMessagePasswordViewed(this.DashboardConnection),
            this.dashboardManager.GetOTPInfo(account.Id!.Value).OTPInfo);
        viewOtpWindow.Run();
    }

    /// <summary>
    /// Shows the username and password in a modal window after the checkout step; a missing
    /// password shows an error instead.
    /// </summary>
    private void OnViewPassword(object? sender, EventArgs args)
    {
        if (this.dashboardManager == null)
        {
            return;
        }

        var account = this.CurrentAccount;

        if (account?.Id == null || !account.Permissions.CanReadSensitiveData)
        {
            return;
        }

        var nextAction = this.dashboardManager.Checkout.StartCheckoutProcess(account, this.dashboardManager?.User?.ID, this.dashboardManager?.GetDataSourceSettings());
        if (nextAction is not { NextAction: PamEntryAction.ContinueConsumption })
        {
            return;
        }

        var username = account.Username;
        var password = this.dashboardManager.GetPamPassword(account.Id.Value).FromSecureString();

        if (string.IsNullOrEmpty(password))
        {
            UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorObtainingThePAMPassword);
            return;
        }

        var credentialInfo = new CredentialInfo
                             {
                                 UserName = username,
                                 Password = password
                             };

        // For accounts with OTP set up, the key, names, code size, hash algorithm and time step
        // are added so the window can show the code as well.
        if (account!.IsOtpConfigured)
        {
            var resultOTPInfo = this.dashboardManager.GetOTPInfo(account.Id.Value);

            credentialInfo.OTPKey = resultOTPInfo.OTPInfo.Key;
            credentialInfo.OTPAccountName = resultOTPInfo.OTPInfo.QRCodeAccountName;
            credentialInfo.OTPApplicationName = resultOTPInfo.OTPInfo.QRCodeApplicationName;
            credentialInfo.OTPCodeSize = OtpHelper.GetIntFromOTPCodeSize(resultOTPInfo.OTPInfo.CodeSize);
            credentialInfo.OTPHashAlgorithm = OtpHelper.GetStringFromOTPHashAlgorithm(resultOTPInfo.OTPInfo.HashAlgorithm);
            credentialInfo.OTPTimeStep = resultOTPInfo.OTPInfo.TimeStep;
        }

        using var viewPasswordWindow = new ViewPasswordWindow(this.DashboardConnection, credentialInfo, ConnectionManager.GetMessagePasswordViewed(this.DashboardConnection));
        viewPasswordWindow.Run();
    }
    
    #endregion
}

#pragma warning restore CS0649
