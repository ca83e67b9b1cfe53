namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.CodeDom.Compiler;

    using Foundation;

    using AppKit;


    using Client;

    
    [Register("EmbeddedRemoteServicesView")]
    public class EmbeddedRemoteServicesView : BaseView
    {
        public EmbeddedRemoteServicesView(IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public EmbeddedRemoteServicesView(NSCoder coder)
            : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }

    }
}
