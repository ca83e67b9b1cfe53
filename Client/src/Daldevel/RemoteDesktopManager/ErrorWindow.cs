/*
 * A window registered with the Objective-C runtime as ErrorWindow that always reports it can
 * become the key window. Both native constructors call SetEvent.
 */
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ErrorWindow")]
    public class ErrorWindow : BaseWindow
    {
        public ErrorWindow(System.IntPtr handle) : base(handle)
        {
            SetEvent();
        }

        [Export("initWithCoder:")]
        public ErrorWindow(NSCoder coder) : base(coder)
        {
            SetEvent();
        }

        public override bool CanBecomeKeyWindow => true;

        void SetEvent()
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
