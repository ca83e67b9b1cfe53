using System.CodeDom.Compiler;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedReportViewerView")]
    public class EmbeddedReportViewerView : Client.BaseView
    {
        public EmbeddedReportViewerView(System.IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedReportViewerView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
