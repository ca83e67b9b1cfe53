/*
 * Builds the cloud sign-in page: a header, an email field bound through key-value coding, and a
 * link that starts creating a free account. On OK, the base checks run first, then a non-empty
 * email is required, then authentication is tried with that email as the default user and the
 * staging flag from CloudManager. OnBeforeOKClick returns false on every path, so the host never
 * closes the dialog by itself. Only ConfirmAuthentication closes it, with an OK result, and only
 * when a bearer token comes back.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.Cloud.ApiWrapper.Helpers;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

namespace Client
{
    public class OnBoardingCloudDataSourceViewController : BaseViewController
    {
        private string email;

        /// <summary>
        /// Exported so the text field binding in LoadView can read and write it by key; the
        /// WillChangeValue/DidChangeValue pair makes the bound field see changes made from code.
        /// </summary>
        [Export("email")]
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                WillChangeValue("email");
                email = value;
                DidChangeValue("email");
            }
        }

        public override void LoadView()
        {
            View = new BaseView();

            var headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = Daldevel.RemoteDesktopManager.Properties.StaticResources.HubPersonal,
                Image = ImageResources.DashboardHubPersonalLarge,
            };
            headerView.EmbedUnder(View);

            UIGrid grid = new UIGrid(this.Class.Name);
            var standardBox = grid.CreateBox();
            var tfEmail = new UITextFieldCell(300);
            // ContinuouslyUpdatesValue pushes each keystroke into Email, so OnBeforeOKClick sees
            // the typed text even while the field still has focus.
            tfEmail.NativeTextField.Bind("value", this, "email", new BindingOptions { ContinuouslyUpdatesValue = true });
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblEmail, 200, true), tfEmail);

            var wlFreeAccount = new UIWebLinkCell(UIResources.butCreateAFreeAccount);
            EventSubscriptionHandler.RegisterEventHandler(butFreeAccount_Activated, h => wlFreeAccount.NativeWebLink.Click += h, h => wlFreeAccount.NativeWebLink.Click -= h);
            standardBox.CreateStandardRow(new UISpaceCell(200), wlFreeAccount);


            grid.EmbedUnder(View, headerView);
            var grisSize = grid.GetMinimumSize();

            // Adds a fixed 75 points to the grid's minimum height; a grid 120 high gives a
            // preferred height of 195.
            this.View.PreferredSize = new CGSize(grisSize.Width, grisSize.Height + 75);

            DialogHost.OKButton.Title = UIResources.lblConnect;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (string.IsNullOrEmpty(Email))
            {
                UIService.ShowErrorMessage(UIResources.lblEmailIsRequired);
                return false;
            }

            // False is returned even after a successful sign-in, because ConfirmAuthentication has
            // already closed the dialog itself.
            ConfirmAuthentication();
            return false;
        }

        private void butFreeAccount_Activated(object sender, EventArgs e)
        {
            ActionManager.CreateRDMOAccount();
        }

        private void ConfirmAuthentication()
        {
            var accessToken = GetAccessToken(email);

            if (string.IsNullOrEmpty(accessToken))
                return;

            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        /// <summary>
        /// Yields null when Authenticate returns null (through ?.) or when the token is null; the
        /// caller treats null and empty the same way.
        /// </summary>
        private string GetAccessToken(string username)
        {
            var parameters = new LucidAuthenticationParams
            {
                DefaultUser = username,
                UseStaging = CloudManager.IsStaging
            };

            return LucidAuthentication.Authenticate(parameters)?.BearerToken;
        }
    }
}
