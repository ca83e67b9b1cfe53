using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using WebKit;

namespace Client.Controls
{
    /// <summary>
    /// Load events of an embedded web page tab: the tab stops showing it is busy once the main frame has loaded or
    /// failed, and after the given delay (ms) the tab acts on the loaded page (its auto-fill); a failed load shows
    /// its error, as the base delegate does.
    /// </summary>
    public class EmbeddedWebBrowserFrameLoadDelegate : BaseWebFrameLoadDelegate
    {
        private readonly IEmbeddedWebBrowserPagerViewController _controller;
        private readonly int _delay;

        public EmbeddedWebBrowserFrameLoadDelegate(IEmbeddedWebBrowserPagerViewController controller, int delay) : base(controller.IgnoreCertificateErrors)
        {
            _controller = controller;
            _delay = delay;
        }

        public override void StartedProvisionalLoad(WebKit.WebView sender, WebFrame forFrame)
        {
            if (sender.MainFrame.IsSameWebFrameOrChild(forFrame) && _controller.EmbeddedContainer != null)
            {
                _controller.EmbeddedContainer.IsProcessing = true;
            }
        }

        public override void FailedProvisionalLoad(WebKit.WebView webView, NSError error, WebFrame frame)
        {
            base.FailedProvisionalLoad(webView, error, frame);

            if (_controller.EmbeddedContainer != null)
            {
                _controller.EmbeddedContainer.IsProcessing = false;
            }
        }

        public override void FinishedLoad(WebKit.WebView sender, WebFrame forFrame)
        {
            if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
            {
                if (_controller.EmbeddedContainer != null)
                {
                    _controller.EmbeddedContainer.IsProcessing = false;
                }

                Task.Delay(_delay).ContinueWith(t => ThreadManager.Invoke(() => _controller.ProcessAction(), false, false));
            }
        }
    }
}
