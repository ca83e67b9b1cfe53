/*
 * Registers a native view class under the name AdministrationDashBoardView so a nib can create it,
 * and passes both native construction paths, handle and coder, to BaseView.
 */
using Foundation;

using AppKit;

using ObjCRuntime;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdministrationDashBoardView")]
    public class AdministrationDashBoardView : BaseView
    {
        public AdministrationDashBoardView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AdministrationDashBoardView(NSCoder coder) : base(coder)
        {
        }
  
    }
}
