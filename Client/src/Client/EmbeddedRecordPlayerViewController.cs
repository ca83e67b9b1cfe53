/*
 * Plays a session recording in an embedded web view. The constructor keeps the recording episode
 * and its URL. LoadView sets the container title from the episode's connection name and creation
 * date, fills the view with a web view pinned to all four edges and navigates to the stored URL.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using WebKit;

namespace Client
{
    public class EmbeddedRecordPlayerViewController : BaseEmbeddedViewController
    {
        private readonly SessionRecordingEpisodeEntity sessionRecordingEpisodeEntity;
        private readonly string url;

        public EmbeddedRecordPlayerViewController(ConnectionEngine engine, SessionRecordingEpisodeEntity sessionRecordingEpisodeEntity,
            string url)
            : base(engine)
        {
            this.sessionRecordingEpisodeEntity = sessionRecordingEpisodeEntity;
            this.url = url;

            System.Uri.TryCreate(url, System.UriKind.Absolute, out var _);
        }

        public override void LoadView()
        {
            View = new BaseView(Engine);
            // The title joins the recording label, the episode's connection name and its creation
            // date.
            EmbeddedContainer.Title = UIResources.lblRecording + " - " + sessionRecordingEpisodeEntity.ConnectionName + " " + sessionRecordingEpisodeEntity.CreationDate;
            
            // The empty frame is fine because the edge constraints below give the web view its
            // size.
            var web = Daldevel.Utils.WebViewUtils.CreateWebView(CGRect.Empty, new WKWebViewConfiguration());
            View.AddSubview(web);
            web.TranslatesAutoresizingMaskIntoConstraints = false;

            View.AddConstraints(
                NSLayoutConstraint.Create(web, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(web, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(web, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(web, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0));

            // Navigation starts only after the web view is in the hierarchy and constrained.
            web.Navigate(url);
        }
    }
}
