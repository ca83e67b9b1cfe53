namespace Daldevel.RemoteDesktopManager
{
    using Client;
    using Foundation;
    using ObjCRuntime;

    [Register("EmbeddedScriptDashboardView")]
    public class EmbeddedScriptDashboardView : BaseView
    {
        public EmbeddedScriptDashboardView(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedScriptDashboardView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
