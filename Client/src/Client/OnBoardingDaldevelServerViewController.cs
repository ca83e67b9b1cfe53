/*
 * Collects a self-hosted server's host URL and username through two key-value observable
 * properties that the text fields built in LoadView update on each keystroke. LoadView stacks a
 * header, a host row with a browse button and a username row, then sizes the view and retitles OK.
 * OnBeforeOKClick checks the fields in order (empty host, host format, empty username), shows the
 * first failure's message and stops there. IsValidWebUrl serves only that check.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.Cloud.ApiWrapper.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client
{
    /// <summary>
    /// Onboarding page for a self-hosted server. OK succeeds only with a non-empty http or https
    /// host and a non-empty username.
    /// </summary>
    public class OnBoardingDaldevelServerViewController : BaseViewController
    {
        private string host;
        private string username;

        /// <summary>
        /// The exported key is the name the Bind call in LoadView uses, so renaming one without the
        /// other breaks the binding.
        /// </summary>
        [Export("host")]
        public string Host
        {
            get
            {
                return host;
            }
            set
            {
                WillChangeValue("host");
                host = value;
                DidChangeValue("host");
            }
        }

        /// <summary>
        /// Bound under this key by tfUsername in LoadView.
        /// </summary>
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

        public override void LoadView()
        {
            View = new BaseView();
            HeaderView headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = Daldevel.RemoteDesktopManager.Properties.StaticResources.BRAROVAN,
                Image = ImageResources.DashboardDataSourcesLarge,
            };
            headerView.EmbedUnder(View);

            UIGrid grid = new UIGrid(this.Class.Name);
            var standardBox = grid.CreateBox();
            var tfHost = new UITextFieldCell(300);
            // Bound continuously so the host is current both for validation and for the browse
            // button.
            tfHost.NativeTextField.Bind("value", this, "host", new BindingOptions { ContinuouslyUpdatesValue = true });
            var butHost = new UIButtonCell(Daldevel.RemoteDesktopManager.Properties.Resources.NavWebTemplate, true);
            // One point of right padding keeps the text field from touching the browse button in
            // the same row.
            tfHost.RightPadding = 1;
            EventSubscriptionHandler.RegisterEventHandler(butHost_Activated, h => butHost.NativeButton.Activated += h, h => butHost.NativeButton.Activated -= h);

            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblHost, 200, true), tfHost, butHost);

            var tfUsername = new UITextFieldCell(300);
            tfUsername.NativeTextField.Bind("value", this, "username", new BindingOptions { ContinuouslyUpdatesValue = true });
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 200, true), tfUsername);

            // The minimum size is read only after the grid is embedded, and the height gets 75
            // points on top while the width stays as measured.
            grid.EmbedUnder(View, headerView);
            var grisSize = grid.GetMinimumSize();

            this.View.PreferredSize = new CGSize(grisSize.Width, grisSize.Height + 75);

            DialogHost.OKButton.Title = UIResources.lblConfirm;
        }

        public override bool OnBeforeOKClick()
        {
            // If the base check rejects, none of the field messages below are shown.
            if (!base.OnBeforeOKClick())
                return false;

            if (string.IsNullOrEmpty(Host))
            {
                UIService.ShowErrorMessage(UIResources.lblHostRequired);
                return false;
            }

            // Checked after the empty test, so IsValidWebUrl never receives null.
            if (!IsValidWebUrl(Host))
            {
                UIService.ShowErrorMessage(UIResources.lblTheUrlMustStartWithHttpOrHttps);
                return false;
            }

            if (string.IsNullOrEmpty(Username))
            {
                UIService.ShowErrorMessage(UIResources.lblUsernameRequired);
                return false;
            }

            // Returning true lets the dialog host finish its own OK handling, unlike pages that
            // close the dialog themselves.
            return true;
        }

        private void butHost_Activated(object sender, EventArgs e)
        {
            // This opens whatever text is in the field, even before it has been validated.
            WebBrowserService.OpenBrowser(Host);
        }

        private bool IsValidWebUrl(string uriString)
        {
            if (!uriString.StartsWith("http://") && !uriString.StartsWith("https://"))
            {
                return false;
            }

            if (Uri.IsWellFormedUriString(uriString, UriKind.Absolute))
            {
                return true;
            }

            return false;
        }

    }
}
