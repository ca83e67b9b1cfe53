/*
 * Runs a two-step hub selection page, with the mustSelectHub flag deciding which step shows. In
 * step one the user types an email and OK (labelled Next) authenticates. A background task then
 * fetches that user's hub URLs from the RDMO address, and back on the UI thread the result fills
 * the popup and switches to step two. In step two OK (labelled Select) stores the chosen URL in
 * SelectedHub and returns true so the host can close; Back returns to step one. SetControlState
 * reads the grid and rows that LoadView creates, so LoadView must run first, and every change of
 * the flag is followed by a SetControlState call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Daldevel.Cloud.ApiWrapper.Helpers;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client
{
    public class OnBoardingHubBusinessViewController : BaseViewController
    {
        /// <summary>
        /// Wraps a UserService in an NSObject so the popup's bindings can hold it, and exports its
        /// Url for the contentValues key path.
        /// </summary>
        class UserServicePopUp : NSObject
        {
            public UserServicePopUp(UserService userService)
            {
                UserService = userService;
            }

            public UserService UserService { get; private set; }

            [Export("url")]
            public string Url
            {
                get => UserService.Url;
            }
        }

        /// <summary>
        /// Stays null until a lookup succeeds; the getter then hands the bindings an empty array
        /// instead of null.
        /// </summary>
        private NSObject[] availableHubServers;
        private UIGrid grid;
        private UIRow userNameRow;
        private UIRow hubHostRow;
        private UserServicePopUp selectedHub;
        private UserService[] userHubs;
        private string username;

        private NSButton butBack = new NSButton();
        /// <summary>
        /// False shows step one (email entry) and true shows step two (hub choice); the lookup sets
        /// it, and Back clears it.
        /// </summary>
        private bool mustSelectHub = false;

        /// <summary>
        /// The host shows this Back button beside its own buttons, and SetControlState hides it in
        /// step one.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { butBack };
        /// <summary>
        /// Set only on the step-two OK path; it is empty when no hub is selected.
        /// </summary>
        public string SelectedHub { get; private set; }

        [Export("username")]
        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                WillChangeValue("username");
                username = value;
                DidChangeValue("username");
            }
        }

        [Export("availableHubServers")]
        NSObject[] AvailableHubServers
        {
            get
            {
                if (availableHubServers == null)
                    return new NSObject[0];

                return availableHubServers;
            }
            set
            {
                WillChangeValue("availableHubServers");
                availableHubServers = value;
                DidChangeValue("availableHubServers");
            }
        }

        [Export("selectedHubServer")]
        UserServicePopUp SelectedHubServer
        {
            get
            {
                return selectedHub;
            }
            set
            {
                WillChangeValue("selectedHubServer");
                selectedHub = value;
                DidChangeValue("selectedHubServer");
            }
        }

        public override void LoadView()
        {
            View = new BaseView();
            HeaderView headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = Daldevel.RemoteDesktopManager.Properties.StaticResources.HubBusiness,
                Image = ImageResources.DataSourceHubLarge,
            };
            headerView.EmbedUnder(View);

            grid = new UIGrid(this.Class.Name);
            var standardBox = grid.CreateBox();
            var tfUsername = new UITextFieldCell(300);
            tfUsername.NativeTextField.Bind("value", this, "username", new BindingOptions { ContinuouslyUpdatesValue = true });
            userNameRow = standardBox.CreateStandardRow(new UILabelCell(UIResources.lblEmail, 200, true), tfUsername);
            userNameRow.Visible = true;

            var popupButton = new UIPopUpButtonCell(300);
            // Content supplies the wrapper objects, contentValues uses each wrapper's url as the
            // item title, and selectedObject writes the chosen wrapper back into
            // SelectedHubServer.
            popupButton.NativeButton.Bind("content", this, "self.availableHubServers");
            popupButton.NativeButton.Bind("contentValues", this, "self.availableHubServers.url");
            popupButton.NativeButton.Bind("selectedObject", this, "self.selectedHubServer");

            hubHostRow = standardBox.CreateStandardRow(new UILabelCell(UIResources.lblHost, 200, true), popupButton);
            // Step-two row starts hidden; SetControlState at the end of LoadView fixes visibility
            // from the flag.
            hubHostRow.Visible = false;

            grid.EmbedUnder(View, headerView);

            butBack.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butBack;
            butBack.BezelStyle = NSBezelStyle.Rounded;
            butBack.Bordered = true;
            butBack.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            butBack.SetButtonType(NSButtonType.MomentaryPushIn);
            EventSubscriptionHandler.RegisterEventHandler(ButBack_Activated, h => butBack.Activated += h, h => butBack.Activated -= h);

            // Runs with mustSelectHub false, so the first display shows the email row, hides Back
            // and labels OK as Next.
            SetControlState();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (string.IsNullOrEmpty(Username))
            {
                UIService.ShowErrorMessage(UIResources.lblUsernameRequired);
                return false;
            }

            // In step one OK never closes the dialog: false is returned while the lookup runs in
            // the background, and success moves to step two instead.
            if (!mustSelectHub)
            {
                ConfirmAuthentication();
                return false;
            }

            // A null selection gives an empty string and the error below; a selected hub whose url
            // is "h" sets SelectedHub to "h" and returns true.
            SelectedHub = SelectedHubServer?.Url ?? string.Empty;
            if (string.IsNullOrEmpty(SelectedHub))
            {
                UIService.ShowErrorMessage(UIResources.lblHostRequired);
                return false;
            }
            return true;
        }

        private void butAuthenticate_Click(object sender, EventArgs e)
        {
            ConfirmAuthentication();
        }

        private void ButBack_Activated(object sender, EventArgs e)
        {
            // Only the flag is reset; the fetched list and the selection stay until a later lookup
            // replaces them.
            this.mustSelectHub = false;
            SetControlState();
        }

        private void ConfirmAuthentication()
        {
            string accessToken = GetAccessToken(username);
            // An empty token means sign-in failed or was cancelled; GetAccessToken has already
            // shown any error other than a cancellation.
            if (string.IsNullOrEmpty(accessToken))
                return;
            // The task is not awaited, so OnBeforeOKClick returns before the hub list arrives.
            Task.Run(async () =>
            {
                // With no token the lookup is skipped.
                string lookupError = null;
                if (!string.IsNullOrEmpty(accessToken))
                {
                    (this.userHubs, var exception) = 
                        await HubClientUtils.GetPasswordHubUrls(OptionManager.Options.RDMOUrl, this.Username, accessToken);
                    lookupError = exception?.Message;
                }

                // The property setters below raise key-value notifications to bound controls, so
                // they run here on the UI thread and not on the task.
                ThreadManager.Invoke(() =>
                {
                    if (!string.IsNullOrEmpty(lookupError))
                    {
                        UIManager.ShowErrorMessage(lookupError);
                        SetControlState();
                        return;
                    }

                    // An empty or null result keeps the dialog on step one and shows an
                    // information message (a macOS alert has no caption; this runs on the UI thread).
                    if (this.userHubs == null || this.userHubs.Length == 0)
                    {
                        Daldevel.RemoteDesktopManager.Kernel.UIService.ShowMessage(UIResources.lblNoHubAvailableWithThisAccount);
                        SetControlState();
                        return;
                    }

                    var userServicePopUps = new List<UserServicePopUp>();

                    foreach (var userService in this.userHubs)
                    {
                        userServicePopUps.Add(new UserServicePopUp(userService));
                    }

                    this.AvailableHubServers = userServicePopUps.ToArray();
                    // Preselects the first hub so step two's OK has a value without a choice; the
                    // length check above keeps First from throwing.
                    SelectedHubServer = userServicePopUps.First();

                    this.mustSelectHub = true;
                    SetControlState();
                });
            });
        }

        private string GetAccessToken(string username)
        {
            try
            {
                var parameters = new LucidAuthenticationParams
                {
                    DefaultUser = username
                };

                var authenticatedUser = LucidAuthentication.Authenticate(parameters);

                return authenticatedUser.BearerToken;
            }
            catch (Exception exception)
            {
                // A user cancellation stays silent and any other exception shows its message; both
                // paths return an empty string.
                if (!(exception is UserCancelConnectionException))
                {
                    UIManager.ShowErrorMessage(exception.Message);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// One flag sets which row shows, whether Back shows and the OK title. The size is
        /// recomputed because hiding rows changes the grid's minimum size, again plus 75 points.
        /// </summary>
        private void SetControlState()
        {
            hubHostRow.Visible = mustSelectHub;
            userNameRow.Visible = !mustSelectHub;
            butBack.Hidden = !mustSelectHub;
            this.DialogHost.OKButton.Title = mustSelectHub ? UIResources.lblSelect : UIResources.lblNext;
            var size = grid.GetMinimumSize();
            this.View.PreferredSize = new CGSize(size.Width, size.Height + 75);
        }
    }
}
