/*
 * Embedded tab view that announces an available update. It lists the user feedback entries, shows
 * the new and current versions, and loads the version history page in a web view. The Skip action
 * stores the shown version as the one to skip. Skip and Remind me later both remove the view from
 * the main tab container and dispose it.
 */
using System;
using Client.Controls;
using Client.Helpers;
using Client.Managers;
using Client.Utils;
using Client.Views.Controls;
using RemoteDesktopManager.Business.Shared.UserFeedback;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
    public class EmbeddedUpdateAvailableView : Box
    {
        #region Private Fields

        [Builder.Object]
        private readonly Box boxWebView;

        [Builder.Object]
        private readonly FlowBox fbUserFeedback;

        [Builder.Object]
        private readonly Label lblNewVersion;

        [Builder.Object]
        private readonly Label lblCurrentVersion;

        [Builder.Object]
        private readonly SizeGroup sgNewVersion;

        /// <summary>
        /// Set only when the new-version section is shown. Otherwise it stays null.
        /// </summary>
        private Version version;

        private WebView webView;

        #endregion

        #region Constructors

        public EmbeddedUpdateAvailableView(Version version, string versionHistoryUrl, bool includeBeta) : this(version, versionHistoryUrl, includeBeta, BuilderHelper.CreateBuilder())
        {
        }

        private EmbeddedUpdateAvailableView(Version version, string versionHistoryUrl, bool includeBeta, Builder builder) : base(builder.GetRawOwnedObject("EmbeddedUpdateAvailableView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var feedbaackEntities = UserFeedbackManager.GetAvailableFeedbackEntities();
            if (feedbaackEntities != null)
            {
                foreach (FeedbackEntity feedbackEntity in feedbaackEntities)
                {
                    this.fbUserFeedback.Add(new UserFeedbackFrame(feedbackEntity, true));
                }

                if (this.fbUserFeedback.Children.Length > 0)
                {
                    // Setting the maximum to the child count keeps all the feedback frames on one
                    // line, so 3 frames allow 3 per line.
                    this.fbUserFeedback.MaxChildrenPerLine = (uint)this.fbUserFeedback.Children.Length;
                }
            }            

            // && binds tighter than ||, so the section is shown when the running version is older,
            // or when Ctrl and Shift are both held.
            if (new Version(SystemService.AssemblyVersion) < version || KeyboardManager.ControlPressed && KeyboardManager.ShiftPressed)
            {
                this.version = version;
                this.lblNewVersion.Text = version.ToString();
                this.lblCurrentVersion.Text = SystemService.AssemblyVersion;
            }
            else
            {
                // The whole size group holding the new-version widgets is hidden.
                WidgetUtils.SetVisible(this.sgNewVersion, false);
            }

            // The web view is created in code, because the builder definition provides only its
            // container box.
            webView = new WebView(false);
            webView.Open(versionHistoryUrl);

            webView.HeightRequest = 400;
            webView.Expand = true;

            this.boxWebView.Add(webView);
            this.boxWebView.ShowAll();
        }

        #endregion

        #region Event Handlers

        private void OnSkip(object sender, EventArgs args)
        {
            // The skip choice is saved to the options at once, before the view is removed.
            OptionManager.Options.CheckForUpdateVersionToSkip = this.version.ToString();
            OptionManager.SaveOptions();

            EmbeddedViewManager.MainTabContainer.Remove(this);
            Dispose();
        }

        private void OnVisitWebsite(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteDownload);
        }

        /// <summary>
        /// Closes the view without recording anything, so the same update can be offered again.
        /// </summary>
        private void OnRemindMeLater(object sender, EventArgs args)
        {
            EmbeddedViewManager.MainTabContainer.Remove(this);
            Dispose();
        }

        #endregion
    }
}
