/*
 * A native view class registered with the Objective-C runtime under its name so a nib can
 * instantiate it; its constructors only forward to the base.
 */
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("SelectVaultsView")]
    public class SelectVaultsView : BaseView
    {
        public SelectVaultsView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }
        [Foundation.Export("initWithCoder:")]
		public SelectVaultsView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
}
