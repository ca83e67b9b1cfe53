using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view of an embedded session controller: it holds the session's own view, filling it.
    /// </summary>
    public class BaseEmbeddedView : BaseView
    {
        private BaseView connectionControl;

        public BaseEmbeddedView()
        {
        }

        public BaseEmbeddedView(IntPtr handle) : base(handle)
        {
        }

        public BaseView ConnectionControl
        {
            get => connectionControl;
            set
            {
                connectionControl?.RemoveFromSuperview();
                connectionControl = value;
                if (value != null)
                {
                    value.Frame = Bounds;
                    value.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    AddSubview(value);
                }
            }
        }
    }
}
