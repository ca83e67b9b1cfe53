/*
 * Embedded panel that announces an available update. It is built from a builder definition and
 * shows user feedback frames, the new and current versions, and a web view of the version history.
 * Skipping records the offered version as the one to skip and saves the options. Skipping and
 * remind-me-later both remove the panel from the main tab container and dispose it.
 */
using System;
using System.Collections.Generic;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Shared.UserFeedback;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
  public class EmbeddedUpdateAvailableView : Box
  {
    #region UI Components
    [Builder.Object] private readonly Box boxWebView;
    [Builder.Object] private readonly FlowBox fbUserFeedback;
    [Builder.Object] private readonly Label lblNewVersion;
    [Builder.Object] private readonly Label lblCurrentVersion;
    [Builder.Object] private readonly SizeGroup sgNewVersion;
    #endregion

    #region Data Fields
    private Version version;
    global::Client.Controls.WebView webView;
    #endregion

    public EmbeddedUpdateAvailableView(Version version, string versionHistoryUrl, bool includeBeta)
      : this(version, versionHistoryUrl, includeBeta, global::Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private EmbeddedUpdateAvailableView(Version version, string versionHistoryUrl, bool includeBeta, Builder builder)
      : base(builder.GetRawOwnedObject("EmbeddedUpdateAvailableView"))
    {
      builder.Autoconnect(this);

      global::Client.Helpers.BuilderHelper.Translate(this);

      var feedbacks = UserFeedbackManager.GetAvailableFeedbackEntities();
      if (feedbacks != null)
      {
        foreach (var feedback in feedbacks)
        {
          this.fbUserFeedback.Add(new global::Client.Views.Controls.UserFeedbackFrame(feedback, true));
        }

        // The flow box allows as many children per line as there are frames, so all feedback
        // frames can sit on one row.
        if (fbUserFeedback.Children.Length > 0)
        {
          fbUserFeedback.MaxChildrenPerLine = (uint)this.fbUserFeedback.Children.Length;
        }
      }

      // The version rows are shown when the offered version is newer than the running one, or when
      // Control and Shift are both held; otherwise the size group's widgets are hidden, and the
      // version field is set only in the first branch.
      if (new Version(Kernel.SystemService.AssemblyVersion) < version ||
          global::Client.Managers.KeyboardManager.ControlPressed && global::Client.Managers.KeyboardManager.ShiftPressed)
      {
        this.version = version;
        this.lblNewVersion.Text = version.ToString();
        this.lblCurrentVersion.Text = Kernel.SystemService.AssemblyVersion;
      }
      else
      {
        Utils.WidgetUtils.SetVisible(this.sgNewVersion, false);
      }

      // The web view gets a fixed 400-pixel height request and expands to fill its box.
      webView = new global::Client.Controls.WebView(false);
      webView.Open(versionHistoryUrl);
      webView.HeightRequest = 400;
      webView.Expand = true;
      this.boxWebView.Add(webView);
      this.boxWebView.ShowAll();
    }

    #region Events

    private void OnSkip(object sender, EventArgs args)
    {
      OptionManager.Options.CheckForUpdateVersionToSkip = version.ToString();

      OptionManager.SaveOptions(false);

      EmbeddedViewManager.MainTabContainer.Remove(this);
        this.Dispose();
    }

    private void OnVisitWebsite(object sender, EventArgs args)
    {
      TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteDownload);
    }
    private void OnRemindMeLater(object sender, EventArgs args)
    {
      EmbeddedViewManager.MainTabContainer.Remove(this);
        this.Dispose();
    }

    #endregion
  }
}
